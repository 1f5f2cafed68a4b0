// Stand-in for the Twitter / Facebook posting service ContributionServiceAndroid (Prime31; not the real SDK): nobody is
// signed in, so each composer is cancelled (result false) and nothing is posted.
using UnityEngine;
using ContributionService.Protocol;

public class ContributionServiceAndroid : MonoBehaviour, IContributionService
{
	public bool IsSupportTweet() { return true; }
	public bool IsSupportFacebook() { return true; }

	public void ShowTweetComposer(ShowTweetComposer.Request req, AsyncCallback<ShowTweetComposer.Response> callback)
	{
		HostLoop.Print("[sns] Twitter: not signed in, nothing posted");
		callback(new ShowTweetComposer.Response { result = false }, AsyncRequestError.Success);
	}

	public void ShowFacebookComposer(ShowFacebookComposer.Request req, AsyncCallback<ShowFacebookComposer.Response> callback)
	{
		HostLoop.Print("[sns] Facebook: not signed in, nothing posted");
		callback(new ShowFacebookComposer.Response { result = false }, AsyncRequestError.Success);
	}

	public void LogoutTwitter() {}
	public void LogoutFacebook() {}
}
