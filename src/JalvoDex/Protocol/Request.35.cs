/*
 * Request carries a PlayerDataScript, and the response holds typed SalesGetPartsInfo data.
 */
namespace JalvoDex.Protocol {
	public class SalesGetPartsInfo {

		public class Request {
			public PlayerDataScript reference;
		}

		public class Response{
			public JalvoDex.JsonSchema.Response.SalesGetPartsInfo raw;
		}
	}
}
