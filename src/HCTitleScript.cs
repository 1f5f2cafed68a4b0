/*
 * Handles the title page's events. The start-page event returns device support, terms acceptance
 * and initial-download flags to the page. Game start runs a chain of callbacks: terms of service,
 * push-notification confirmation, the API URL request, and then either the tutorial (no saved user
 * ID) or a login with the saved credentials. The login result picks normal entry, the story
 * tutorial or a forced tutorial end by tutorial_phase. A retry-transfer result stores the saved
 * credentials on the transfer controller and goes back to the tutorial at phase -100.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;

public class HCTitleScript : htmlControllerBase {
	private const string eventIDGameStart = "OnGameStart";
	private const string eventIDTutorialStart = "OnTutorialStart";
	private const string eventIDStartPage = "OnStartTitlePage";
	
	private const int TutorialEndPhase = 1000;	// チュートリアル完了フェーズ（サーバーから返ってくる）
	private const int Tutorial2LimitPhase = 30;	// ストーリーチュートリアルで強制終了させるフェーズ。これ以下でフェーズ送信
	private const int RetryTransferPhase = -100;	// 引き継ぎ時の中止時のフェーズ

	private void OnGameStart(IDictionary<string,object> args)
	{
		OnUIEventHandlerBase(args, true);

		// 規約承認->通知確認->API取得->ログイン
		GARRIREXRacing.service.termsOfService.CheckTermsOfService((bool accept) =>
			{
				// Refusing the terms returns to the title and ends the chain; later steps run only
				// after acceptance.
				if (accept)
				{
					checkPushNotification();
				}
				else
				{
					webController.TitlePage();
				}
			}
		);
	}

	void OnTutorialStart(IDictionary<string,object> args)
	{
		OnUIEventHandlerBase(args, true);
		webController.NextPage();
	}

	void OnStartPage(IDictionary<string,object> args)
	{
		OnUIEventHandlerBase(args, true);
		webController.SetInReview(GARRIREXRacing.instance.inReview);

		var support = DeviceCheck.isSupport();
		var accepted = OutGamePlayerPrefs.acceptedTermsOfService;
		var need_download = OutGamePlayerPrefs.needInitialDownload;

		// A hand-built object with single-quoted keys. Each value is the ToJsonString form of one
		// flag.
		var sb = new StringBuilder();
		sb.Append("{");
		sb.Append("'support':").Append(support.ToJsonString()).Append(",");
		sb.Append("'accepted':").Append(accepted.ToJsonString()).Append(",");
		sb.Append("'need_download':").Append(need_download.ToJsonString());
		sb.Append("}");

		webController.NextPage(sb.ToString());
	}
	
	void startGame()
	{
		var userid = GARRIREXRacing.service.localSaveData.data.userID;
		// Only a null user ID counts as no account and starts the tutorial at phase -1; any other
		// value, even empty, goes to login.
		if (userid == null)
		{
			// みんなの腕試しから始める
			GoToTutorial(-1);
		}
		else
		{
			var pass = GARRIREXRacing.service.localSaveData.data.passPhrase;
			requestLogin(userid, pass);
		}
	}
	
	void checkPushNotification()
	{
		GARRIREXRacing.service.notificationService.InitialConfirm(()=>
			{
				requestGetApiUrl();
			}
		);
	}
	
	void requestGetApiUrl()
	{
		var request = new JalvoDex.Protocol.TopGetApiUrl.Request();
		openSendPacket(request, sendGetApiUrlPacket);
	}

	void sendGetApiUrlPacket(JalvoDex.Protocol.TopGetApiUrl.Request request)
	{
		GARRIREXRacing.service.bsConnection.TopGetApiUrl(request, callbackGetApiUrlPacket);
	}

	void callbackGetApiUrlPacket(JalvoDex.Protocol.TopGetApiUrl.Response response, AsyncRequestError err)
	{
		// Closed before branching, since the success path may open the login packet right away
		// through startGame.
		closeSendPacket();

		switch (err)
		{
		default:
			handleTitleError(err);
			break;
		case AsyncRequestError.Success:
			startGame();
			break;
		}
	}

	void requestLogin(string userid, string passPhrase)
	{
		var request = new JalvoDex.Protocol.Login.Request();
		request.user_id = userid;
		request.passphrase = passPhrase;
		request.reference = GARRIREXRacing.instance.playerData;
		// Fills the jailbreak and crack flags from the native status before the request is sent.
		setupCrackStatus(ref request);
		request.crashReports = GARRIREXRacing.instance.GetAndRemoveCrashReports();
		request.country = NativeLib.getCountryCode();
		request.bank_id = NativeLib.getBankID();

		openSendPacket(request, sendLoginPacket);
	}

	void sendLoginPacket(JalvoDex.Protocol.Login.Request request)
	{
		GARRIREXRacing.service.bsConnection.Login(request, callbackLoginPacket);
	}

	void callbackLoginPacket(JalvoDex.Protocol.Login.Response response, AsyncRequestError err)
	{
		closeSendPacket();

		switch (err)
		{
		default:
			handleTitleError(err);
			break;
		case AsyncRequestError.RetryTransfer:
			{
				// 引き継ぎ中止時はチュートリアルに戻す
				setupRetryTransfer();
				GoToTutorial(RetryTransferPhase);	// フェーズを圧縮できないので、-100に戻しておく
			}
			break;
		case AsyncRequestError.Success:
			{
				// 成功した時のみ、サーバーからフェーズ受信
				var phase = response.tutorial_phase;
				// Worked cases: phase 1000 or more logs in and moves to the next page; phase 12 is
				// below 30 and starts the story tutorial at 12; phase 45 falls between and forces
				// the tutorial to end.
				if (phase >= TutorialEndPhase)
				{
					webController.Login = true;
					webController.NextPage();
				}
				else if (phase < Tutorial2LimitPhase)
				{
					// ストーリーチュートリアルを開始（ストーリーチュートリアルは30記録からなので終了はしない）
					GoToTutorial(phase);
				}
				else
				{
					// レースチュートリアルを強制終了してプレイヤーを作る
					webController.SetTutorialForceEnd();
				}
				// Runs for all three phase branches, but not for error results.
				GARRIREXRacing.service.advertiseService.SendLogin();
				
				// ビデオ広告を初期化
				webController.InitVideoAds();
			}
			break;
		}
	}

	void handleTitleError(AsyncRequestError err)
	{
		webController.ShowAsyncRequestErrorDialogCancelButton(err, () =>
			{
				// Returns to the title only when CheckMaintenancePage returns false for this
				// error.
				if (!CheckMaintenancePage(err))
				{
					webController.TitlePage();
				}
			}
		);
	}

	void GoToTutorial(int phase)
	{
		// Records the starting phase before navigating, so the next page can read it.
		webController.SetTutorialStartPhase(phase);
		webController.ErrorPage();
	}

	void setupRetryTransfer()
	{
		var script = webController.GetTransferScript();
		// The saved ID and passphrase are copied only when a transfer controller exists; otherwise
		// nothing is kept.
		if (script != null)
		{
			var data = GARRIREXRacing.service.localSaveData.data;
			script.createTransferInfo(data.userID, data.passPhrase);
		}
	}
	
	// Webビューからログインパケット生成に使っているのでpublicで
	public static void setupCrackStatus(ref JalvoDex.Protocol.Login.Request request)
	{
		// Bit value 2 sets jailbreak and bit value 1 sets crack. For example, status 3 sets both
		// and 0 sets neither.
		var st = NativeLib.checkCrackStatus();
		request.jailbreak = ((st & 2u) != 0);
		request.crack = ((st & 1u) != 0);
	}
	
	void OnEnable()
	{
		// 初回起動でも、タイトル起動時でも、まずタイトルが開かれるはずなので。（来ない時は他で対応）
		webController.displayCarGarage(false);
		webController.StopBGM();
		var eventManager = UIManagerScript.Instance;
		eventManager.AddEventHandler(eventIDGameStart, OnGameStart);
		eventManager.AddEventHandler(eventIDTutorialStart, OnTutorialStart);
		eventManager.AddEventHandler(eventIDStartPage, OnStartPage);
		
		GARRIREXRacing.service.tapjoyService.ReloadAnnouncement();
	}
	
	void OnDisable()
	{
		var eventManager = UIManagerScript.Instance;
		// Removes exactly the three delegates added in OnEnable.
		eventManager.RemoveEventHandler(eventIDGameStart, OnGameStart);
		eventManager.RemoveEventHandler(eventIDTutorialStart, OnTutorialStart);
		eventManager.RemoveEventHandler(eventIDStartPage, OnStartPage);
	}
}
