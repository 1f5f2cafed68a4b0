/*
 * Request lists carIds, not have ids, with a PlayerDataScript. The response holds typed
 * SalesBuyMedalCars data.
 */
namespace JalvoDex.Protocol {
	public class SalesBuyMedalCars {

		public class Request{
			public int[] carIds;
			public PlayerDataScript reference;
		}

		public class Response{
			public JalvoDex.JsonSchema.Response.SalesBuyMedalCars raw;
			}
		}
}
