/*
 * Request sends text with themeIds. The response returns a tempMessageId and themeIds for
 * TeamVerify.
 */
namespace JalvoDex.Protocol {
	public class TeamRegister {

		public class Request{
			public string text;
			public int[] themeIds;
		}

		public class Response{
			public string tempMessageId;
			public int[] themeIds;
		}
	}
}
