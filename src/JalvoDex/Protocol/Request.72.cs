/*
 * Request sends a comment. The response returns a tempMessageId, which
 * ProfileGreetingCommentVerify.Request sends back.
 */
namespace JalvoDex.Protocol {
	public class ProfileGreetingCommentRegister {

		public class Request {
			public string comment;
		}

		public class Response {
			public string tempMessageId;
		}
	}
}
