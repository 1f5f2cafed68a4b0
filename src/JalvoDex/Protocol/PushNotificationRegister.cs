/*
 * Request and response types for registering a device token; the response has no fields.
 */
using JalvoDex;
using LitJson;

namespace JalvoDex.Protocol
{
    public class PushNotificationRegister
    {
        public class Request
        {
            public string deviceToken;
        }
        public class Response
        {
        }
    }
}
