/*
 * Request and response containers for the LowCarExchangeExecute call, which takes a car id.
 */
using JalvoDex;
using LitJson;

namespace JalvoDex.Protocol
{
    // LowCarExchangeExecuteスキーマを使用。
    public class LowCarExchangeExecute
    {
        public class Request
        {
            public int car_id;
            /// <summary>
            /// PlayerDataScript instance passed along with the request.
            /// </summary>
            public PlayerDataScript reference;
        }
        public class Response
        {
            public JalvoDex.JsonSchema.Response.LowCarExchangeExecute raw;
        }
    }
}
