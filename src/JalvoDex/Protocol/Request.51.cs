/*
 * Request picks a PlayerDataScript.UserPresentsCategory, and the response holds typed
 * UserPresentsGetPresentsInfo data.
 */
namespace JalvoDex.Protocol {
	public class UserPresentsGetPresentsInfo {

		public class Request {
			public PlayerDataScript.UserPresentsCategory category;
		}

		public class Response{
			public JalvoDex.JsonSchema.Response.UserPresentsGetPresentsInfo raw;
			}
		}
}
