/*
 * Request carries a PlayerDataScript, and the response holds typed SalesGetBuyMedalCarInfo data.
 */
namespace JalvoDex.Protocol {
	public class SalesGetBuyMedalCarInfo {

		public class Request {
			public PlayerDataScript reference;
		}

		public class Response {
			public JalvoDex.JsonSchema.Response.SalesGetBuyMedalCarInfo raw;
            }
    }
}
