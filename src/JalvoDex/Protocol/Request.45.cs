/*
 * Request sends a paymentNo and a shopItemPackId, and the response has no fields.
 */
namespace JalvoDex.Protocol {
	public class ShopsBuyItem2 {

		public class Request {
			public int paymentNo;
			public int shopItemPackId;
		}

		public class Response{
		}
	}
}
