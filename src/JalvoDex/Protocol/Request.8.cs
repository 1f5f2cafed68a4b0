/*
 * Request sends an invitationCode, and the response keeps the reply untyped in raw.
 */
namespace JalvoDex.Protocol {
	public class UsersInputInvitationCode {

		public class Request{
			public string invitationCode;
		}

		public class Response{
			public object raw;
		}
	}
}
