/*
 * Request names a carId with a PlayerDataScript, and the response holds typed
 * TutorialSelectInitCar data.
 */
namespace JalvoDex.Protocol {
	public class TutorialSelectInitCar {

		public class Request{
			public int carId;
			public PlayerDataScript reference;
		}

		public class Response {
			public JalvoDex.JsonSchema.Response.TutorialSelectInitCar raw;
			}
		}
}
