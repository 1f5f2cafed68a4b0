/*
 * Request sends an avatarId and a facebookUserId with a PlayerDataScript. The response holds typed
 * TutorialSelectInitAvatar data.
 */
namespace JalvoDex.Protocol {
	public class TutorialSelectInitAvatar {

		public class Request {
			public int avatarId;
			public string facebookUserId;
			public PlayerDataScript reference;
		}

		public class Response {
			public JalvoDex.JsonSchema.Response.TutorialSelectInitAvatar raw;
			}
		}
}
