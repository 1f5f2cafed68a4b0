/*
 * Boots the out-game screen. A coroutine sets local notification texts, applies stored volumes to
 * the WebController, picks its start scene and launches the web view. A pause handler refreshes an
 * announcement on resume. The order in Start matters: notification messages are set before Init,
 * and the start scene is set before StartWebView.
 */
using UnityEngine;
using System.Collections;

public class OutGameScript : MonoBehaviour
{
	const string textIDMaxGasoline = "100100001";
	const string textIDNextLoginBonus= "100100002";
	const string textIDNotLogin = "100100003";

	IEnumerator Start()
	{
		UIUtil.StartLoadSpinner();
		SetupLocalNotification();

		GameObject gameObj;
		WebController controller;

		// Waits one frame before looking up the WebController object.
		yield return null;

		gameObj = GameObject.Find("WebController");
		controller = gameObj.GetComponent<WebController>();

		SetupSoundVolume(controller);

		// Maintenance takes priority. Otherwise a pending race result leads to the Result scene,
		// and no result leads to Title.
		if( GARRIREXRacing.instance.inMaintenance ){
			controller.startScene = WebController.Scene.Maintenance;
		}else{
			controller.startScene
				= ( GARRIREXRacing.instance.raceResultParameter == null )
				? WebController.Scene.Title
				: WebController.Scene.Result;
		}

		if( ! controller.IsInitCompleted() ){
			// Waits up to 2000 ms of wall-clock time, checking once per frame. After that the web
			// view starts whether or not init has completed.
			System.DateTime timeout = System.DateTime.Now.AddMilliseconds( 2000 );
			while( System.DateTime.Now < timeout ){
				if( controller.IsInitCompleted() ){
					break;
				}
				yield return null;
			}
		}
		controller.StartWebView();
	}


	void OnApplicationPause( bool pause )
	{
		// pause is false when the app returns to the foreground.
		if( ! pause ) {
			GARRIREXRacing.service.tapjoyService.ReloadAnnouncement();
		}
	}


	void SetupSoundVolume( WebController controller )
	{
		controller.SetupVolumeBGM( OutGamePlayerPrefs.soundVolumeBGM );
		controller.SetupVolumeSE( OutGamePlayerPrefs.soundVolumeSE );
	}
	

	void SetupLocalNotification()
	{
		var notificationService = GARRIREXRacing.service.notificationService;
		var textService = GARRIREXRacing.service.textList;
		string title = GetNotificationTitle();

		notificationService.SetMaxGasolineNotificationMessage( title, textService.GetText( textIDMaxGasoline ));
		notificationService.SetNextLoginBonusNotificationMessage( title, textService.GetText( textIDNextLoginBonus ));
		notificationService.SetNotLoginNotificationMessage( title, textService.GetText( textIDNotLogin ));

		notificationService.Init();
	}

	string GetNotificationTitle()
	{
		return NativeLib.GetDisplayApplicationName();
	}
}
