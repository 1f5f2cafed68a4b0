/*
 * Request carries a PlayerDataScript, and the response holds typed TutorialRaceEnd data.
 */
namespace JalvoDex.Protocol {
	public class TutorialRaceEnd {

		public class Request {
			public PlayerDataScript reference;
		}

		public class Response {
			public JalvoDex.JsonSchema.Response.TutorialRaceEnd raw;
			}
		}
}
