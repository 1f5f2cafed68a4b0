/*
 * Request and response containers for the LowCarExchangeCarLineup call, keyed by a car id.
 */
using JalvoDex;
using LitJson;

namespace JalvoDex.Protocol
{
    // LowCarExchangeCarLineupスキーマを使用。
    public class LowCarExchangeCarLineup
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
            public JalvoDex.JsonSchema.Response.LowCarExchangeCarLineup raw;
        }
    }
}
