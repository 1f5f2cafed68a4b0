/*
 * Request carries a PlayerDataScript, and the response holds typed SalesGetCarInfo data.
 */
namespace JalvoDex.Protocol {
	public class SalesGetCarInfo {

		public class Request {
			public PlayerDataScript reference;
		}

		public class Response{
			public JalvoDex.JsonSchema.Response.SalesGetCarInfo raw;
		}
	}
}
