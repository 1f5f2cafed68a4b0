/*
 * Request repeats the tempMessageId and themeIds from TeamRegister. The response gives a Status,
 * with Success at zero, and untyped raw data.
 */
namespace JalvoDex.Protocol {
	public class TeamVerify {

		public class Request {
			public string tempMessageId;
			public int[] themeIds;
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
