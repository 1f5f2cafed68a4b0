/*
 * Request carries a PlayerDataScript, and the response holds typed TutorialTutorialEnd data.
 */
namespace JalvoDex.Protocol {
	public class TutorialTutorialEnd {

		public class Request {
			public PlayerDataScript reference;
		}

		public class Response {
			public JalvoDex.JsonSchema.Response.TutorialTutorialEnd raw;
			}
		}
}
