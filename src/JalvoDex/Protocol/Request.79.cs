/*
 * Request repeats the tempMessageId and apiNameVerify from TeamStringRegister. The response gives
 * a Status, with Success at zero, and untyped raw data.
 */
namespace JalvoDex.Protocol {
	public class TeamStringVerify {

		public class Request {
			public string tempMessageId;
			public string apiNameVerify;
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
			public object raw;
		}
	}
}
