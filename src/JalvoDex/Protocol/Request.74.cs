/*
 * Request sends a comment for a targetUserId. The response returns targetUserId and a
 * tempMessageId for FriendChatVerify.
 */
namespace JalvoDex.Protocol {
	public class FriendChatRegister {

		public class Request {
			public string targetUserId;
			public string comment;
		}

		public class Response{
			public string targetUserId;
			public string tempMessageId;
		}
	}
}
