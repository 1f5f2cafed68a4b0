// Stand-in for the Google Play Games achievement service AchievementServiceImpl (not the real SDK): never signed in;
// Authenticate answers result=false (sign-in failed), the other calls report NotSupportPlatform (no Play Games here).
using UnityEngine;
using AchievementService.Protocol;

public class AchievementServiceImpl : MonoBehaviour, IAchievementService
{
	public bool authenticated { get { return false; } }

	public void Authenticate(Authenticate.Request req, AsyncCallback<Authenticate.Response> callback)
	{
		HostLoop.Print("[gpgs] sign-in failed: not signed in");
		callback(new Authenticate.Response { result = false }, AsyncRequestError.Success);
	}

	public void SignOut(SignOut.Request req, AsyncCallback<SignOut.Response> callback)
	{
		callback(new SignOut.Response(), AsyncRequestError.Success);
	}

	public void ReportProgress(ReportProgress.Request req, AsyncCallback<ReportProgress.Response> callback)
	{
		callback(new ReportProgress.Response(), AsyncRequestError.NotSupportPlatform);
	}

	public void ShowAchievementsUI(ShowAchievementsUI.Request req, AsyncCallback<ShowAchievementsUI.Response> callback)
	{
		callback(new ShowAchievementsUI.Response(), AsyncRequestError.NotSupportPlatform);
	}

	public void LoadAchievementDescriptions(LoadAchievementDescriptions.Request req, AsyncCallback<LoadAchievementDescriptions.Response> callback)
	{
		callback(new LoadAchievementDescriptions.Response(), AsyncRequestError.NotSupportPlatform);
	}
}
