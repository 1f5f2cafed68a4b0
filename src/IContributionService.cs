/*
 * Contract for sharing to Twitter and Facebook: capability checks, asynchronous composer dialogs
 * that report through a callback, and logout from each.
 */
using ContributionService.Protocol;

// Twitter / Facebook 投稿サービス
public interface IContributionService
{
	bool IsSupportTweet();
	bool IsSupportFacebook();
	void ShowTweetComposer(ShowTweetComposer.Request req, AsyncCallback<ShowTweetComposer.Response> callback);
	void ShowFacebookComposer(ShowFacebookComposer.Request req, AsyncCallback<ShowFacebookComposer.Response> callback);
	void LogoutTwitter();
	void LogoutFacebook();
}
