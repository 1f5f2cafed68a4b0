/*
 * Request lists presentNo values with a PlayerDataScript, and the response holds typed
 * UserPresentsReceive data.
 */
namespace JalvoDex.Protocol {
	public class UserPresentsReceive {

		public class Request {
			public int[] presentNo;
			public PlayerDataScript reference;
		}

		public class Response{
			public JalvoDex.JsonSchema.Response.UserPresentsReceive raw;
			}
		}
}
