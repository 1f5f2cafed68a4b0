/*
 * Request lists part have ids in one array with a PlayerDataScript, and the response holds typed
 * SalesSaleParts data.
 */
namespace JalvoDex.Protocol {
	public class SalesSaleParts {

		public class Request {
			public int[] haveId;
			public PlayerDataScript reference;
		}

		public class Response{
			public JalvoDex.JsonSchema.Response.SalesSaleParts raw;
		}
	}
}
