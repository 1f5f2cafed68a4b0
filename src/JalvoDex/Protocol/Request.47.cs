/*
 * Request names one productId, and the response echoes a productId together with a payload string.
 */
namespace JalvoDex.Protocol {
	public class ShopsBeforeBuyGold {

		public class Request {
			public string productId;
		}

		public class Response {
			public string productId;
			public string payload;
		}
	}
}
