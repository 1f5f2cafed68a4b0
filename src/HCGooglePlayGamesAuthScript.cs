/*
 * Connects web-view events to the achievement service's sign-in state. OnGet returns the current
 * state as JSON. OnAuth, on Android only, signs in or out according to the "auth" argument,
 * records a successful change in OutGamePlayerPrefs.googleServiceSignout, and then returns the
 * state. Every path ends by passing MakeResponseJson's output to NextPage.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AchievementService.Protocol;

public class HCGooglePlayGamesAuthScript : htmlControllerBase {
	private const string eventIDGet  = "OnGetGooglePlayGamesAuth";
	private const string eventIDAuth  = "OnAuthGooglePlayGames";
	public HCGooglePlayGamesAuthScript() {
	}


	private void OnGet(IDictionary<string, object> args) {
		OnUIEventHandlerBase(args, true);
		var json = MakeResponseJson();
		webController.NextPage(json);
	}
	
	private void OnAuth(IDictionary<string, object> args) {
		OnUIEventHandlerBase(args, true);
		// On non-Android platforms the argument is not parsed, and the current state is returned
		// unchanged.
		if(UnityEngine.Application.platform != UnityEngine.RuntimePlatform.Android) {
			webController.NextPage(MakeResponseJson());
			return;
		}

		bool auth;
		try {
			var keyErrors = new ParseBoolErrorCodes() {
				KeyNotFound = WebViewErrorCode.AuthGPGamesAuthNotFound,
				InvalidCast = WebViewErrorCode.AuthGPGamesAuthInvalidCast,
			};
			auth = ParseBool(args, "auth", keyErrors);
		}
		catch ( Exception ) {
			// if catch exception on ParseXXX()
			return;
		}

		if(auth) {
			authenticateGPGames();
		}
		else {
			signoutGPGames();
		}
	}

	/// <summary>
	/// Builds a one-key object, {"auth":…}, whose value is the service's authenticated flag as
	/// written by BooleanExtention.ToJsonString.
	/// </summary>
	private string MakeResponseJson() {
		bool auth = GARRIREXRacing.service.achievementService.authenticated;
		
		var builder = new StringBuilder(64);
		builder.Append("{");
		builder.Append("\"auth\":" ).Append(BooleanExtention.ToJsonString(auth));
		builder.Append("}");

		return builder.ToString();
	}

	private void authenticateGPGames() {
		AchievementService.Protocol.Authenticate.Request request = new AchievementService.Protocol.Authenticate.Request();
		GARRIREXRacing.service.achievementService.Authenticate(request, delegate(AchievementService.Protocol.Authenticate.Response response, AsyncRequestError err) {
			// The sign-out preference is cleared only when the call succeeds and reports a true
			// result. The page is refreshed either way, so a failure shows the unchanged state.
			if(err == AsyncRequestError.Success && response.result) {
				OutGamePlayerPrefs.googleServiceSignout = false;
			}
			webController.NextPage(MakeResponseJson());
		});
	}

	private void signoutGPGames() {
		AchievementService.Protocol.SignOut.Request request = new AchievementService.Protocol.SignOut.Request();
		GARRIREXRacing.service.achievementService.SignOut(request, delegate(AchievementService.Protocol.SignOut.Response response, AsyncRequestError err) {
			if(err == AsyncRequestError.Success) {
				// The preference is set only on success; the page is still refreshed after a
				// failure.
				OutGamePlayerPrefs.googleServiceSignout = true;
			}
			webController.NextPage(MakeResponseJson());
		});
	}

	/////////////////////////////////////////////////
	// Override htmlControllerBase
	/////////////////////////////////////////////////
	public override void AddEventHandler() {
		var manager = UIManagerScript.Instance;
		manager.AddEventHandler( eventIDGet, OnGet );
		manager.AddEventHandler( eventIDAuth, OnAuth );
	}
	public override void RemoveEventHandler() {
		var manager = UIManagerScript.Instance;
		manager.RemoveEventHandler( eventIDGet, OnGet );
		manager.RemoveEventHandler( eventIDAuth, OnAuth );
	}
}
