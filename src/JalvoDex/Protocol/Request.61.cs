/*
 * Request carries a PlayerDataScript, and the response holds typed TutorialTakeGasha data.
 */
namespace JalvoDex.Protocol {
	public class TutorialTakeGasha {

		public class Request {
			public PlayerDataScript reference;
		}

		public class Response {
			public JalvoDex.JsonSchema.Response.TutorialTakeGasha raw;
			}
		}
}
