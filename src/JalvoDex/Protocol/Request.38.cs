/*
 * Request lists car have ids with a PlayerDataScript. The response returns lostCarHaveId beside
 * typed SalesSaleCar data.
 */
namespace JalvoDex.Protocol {
	public class SalesSaleCar {

		public class Request {
			public int[] haveId;
			public PlayerDataScript reference;
		}

		public class Response{
			public int[] lostCarHaveId;
			public JalvoDex.JsonSchema.Response.SalesSaleCar raw;
		}
	}
}
