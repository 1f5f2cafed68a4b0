/*
 * Request and response containers for LowCarExchangeInfo; the request carries only a
 * PlayerDataScript reference.
 */
using JalvoDex;
using LitJson;

namespace JalvoDex.Protocol
{
    // LowCarExchangeInfoスキーマを使用。
    public class LowCarExchangeInfo
    {
        public class Request
        {
            public PlayerDataScript reference;
        }
        public class Response
        {
            public JalvoDex.JsonSchema.Response.LowCarExchangeInfo raw;
        }
    }
}
