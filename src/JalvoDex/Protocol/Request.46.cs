/*
 * Request sends a birthday string. The response lists productId strings beside typed
 * ShopsGetGoldsInfo data.
 */
namespace JalvoDex.Protocol {
	public class ShopsGetGoldsInfo {

		public class Request {
			public string birthday;
		}

		public class Response {
			public string[] productId;
			public JalvoDex.JsonSchema.Response.ShopsGetGoldsInfo raw;
		}
	}
}
