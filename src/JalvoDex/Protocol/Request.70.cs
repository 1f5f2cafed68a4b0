/*
 * Request lists carHaveIds with a PlayerDataScript. The response returns lostCarHaveId beside
 * typed SalesSaleMedalCars data.
 */
namespace JalvoDex.Protocol {
	public class SalesSaleMedalCars {

		public class Request{
			public int[] carHaveIds;
			public PlayerDataScript reference;
		}

		public class Response{
			public int[] lostCarHaveId;
			public JalvoDex.JsonSchema.Response.SalesSaleMedalCars raw;
			}
		}
}
