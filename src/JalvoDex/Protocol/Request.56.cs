/*
 * Request carries a PlayerDataScript, and the response holds typed TutorialGetInitAvatar data.
 */
namespace JalvoDex.Protocol {
	public class TutorialGetInitAvatar {

		public class Request{
			public PlayerDataScript reference;
		}

		public class Response {
			public JalvoDex.JsonSchema.Response.TutorialGetInitAvatar raw;
			}
		}
}
