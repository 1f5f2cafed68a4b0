/*
 * Request sends the same avatarId and facebookUserId as TutorialSelectInitAvatar but without a
 * PlayerDataScript. The response is empty.
 */
namespace JalvoDex.Protocol {
	public class AvatarsSelectAvatar {

		public class Request {
			public int avatarId;
			public string facebookUserId;
		}

		public class Response {
		}
	}
}
