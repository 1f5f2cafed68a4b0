/*
 * Request carries a PlayerDataScript, and the response holds typed TutorialGetInitCar data.
 */
namespace JalvoDex.Protocol {
	public class TutorialGetInitCar {

		public class Request{
			public PlayerDataScript reference;
		}

		public class Response {
			public JalvoDex.JsonSchema.Response.TutorialGetInitCar raw;
			}
		}
}
