/*
 * Empty request and response types for the PushNotificationUnregister call.
 */
using JalvoDex;
using LitJson;

namespace JalvoDex.Protocol
{
    public class PushNotificationUnregister
    {
        public class Request
        {
        }
        public class Response
        {
        }
    }
}
