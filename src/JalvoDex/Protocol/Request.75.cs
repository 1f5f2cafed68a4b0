/*
 * Request repeats the targetUserId and tempMessageId from FriendChatRegister. The response holds a
 * Status, with Success at zero, and a comment.
 */
namespace JalvoDex.Protocol {
	public class FriendChatVerify {

		public class Request {
			public string targetUserId;
			public string tempMessageId;
		}

		public class Response{
			public enum Status{
				Success,
				Checking,
				Error,
				BanWord,
				TooLongWord
			}
			public Status status;
			public string comment;
		}
	}
}
