/*
 * Request carries a PlayerDataScript, and the response holds a payment_no plus an untyped raw
 * reply.
 */
namespace JalvoDex.Protocol {
	public class ShopsItemsInfo {

		public class Request {
			public PlayerDataScript reference;
		}

		public class Response{
			public int payment_no;
			public object raw;
		}
	}
}
