/*
 * Request sends a requestId. The response reports a Result, with Process at zero, beside typed
 * ShopsAfterVerifyBuyGold data.
 */
namespace JalvoDex.Protocol {
	public class ShopsAfterVerifyBuyGold {

		public class Request {
			public string requestId;
		}

		public class Response {
			public enum Result{
				Process,
				Success,
				Faild
			}

			public Result result;
			public JalvoDex.JsonSchema.Response.ShopsAfterVerifyBuyGold raw;
		}
	}
}
