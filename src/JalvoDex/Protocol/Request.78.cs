/*
 * Request sends a comment plus register and verify api names. The response returns a tempMessageId
 * and apiNameVerify for TeamStringVerify.
 */
namespace JalvoDex.Protocol {
	public class TeamStringRegister {

		public class Request{
			public string comment;
			public string apiNameRegister;
			public string apiNameVerify;
		}

		public class Response{
			public string tempMessageId;
			public string apiNameVerify;
		}
	}
}
