/*
 * Message shapes for posting through IContributionService: each request carries message text and a
 * URL, and each response reports a single success flag.
 */
namespace ContributionService.Protocol
{
	public class ShowTweetComposer
	{
		public class Request
		{
			public string message;
			public string url;
		}
		public class Response
		{
			public bool result;	// 投稿できたか
		}
	}

	public class ShowFacebookComposer
	{
		public class Request
		{
			public string message;
			public string url;
		}
		public class Response
		{
			public bool result;	// 投稿できたか
		}
	}
}
