/*
 * Request carries a PlayerDataScript, and the response holds typed TutorialRookieEnd data.
 */
namespace JalvoDex.Protocol {
	public class TutorialRookieEnd {
		public class Request{
			public PlayerDataScript reference;
		}

		public class Response {
			public JalvoDex.JsonSchema.Response.TutorialRookieEnd raw;
			}
	}
}
