/*
 * Empty request whose response holds typed UserPresentsGetReceivedInfo data in raw.
 */
namespace JalvoDex.Protocol {
	public class UserPresentsGetReceivedInfo {

		public class Request {
		}

		public class Response {
            public JalvoDex.JsonSchema.Response.UserPresentsGetReceivedInfo raw;
        }
    }
}
