/*
 * Request sends back the tempMessageId from ProfileGreetingCommentRegister. The response gives a
 * Status, with Success at zero, and a comment.
 */
namespace JalvoDex.Protocol {
	public class ProfileGreetingCommentVerify {

		public class Request {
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
