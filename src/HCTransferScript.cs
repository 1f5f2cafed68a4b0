/*
 * Runs account transfer from the web view in two server phases, each a request followed by
 * polling. Verify checks the player ID and 16-character easy-transfer code locally, then sends
 * them. It polls until the server reports Success, and then saves the returned user ID and
 * passphrase locally and keeps them in transferInfo. The later start-transfer event sends
 * transferInfo in a transfer request and polls again until the result page data can be passed on.
 * A cloud-backup path fetches the ID and code and gives the page a numeric status. numVerifyFailed
 * counts wrong entries for the error page.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class HCTransferScript : htmlControllerBase {
	private const string eventIDInput = "OnInputTransferID";
	private const string eventIDTransfer = "OnStartTransfer";
	private const string eventIDReturnTitle = "OnReturnTitle";
	private const string eventIDInputTransferIDFromCloudBackup = "OnInputTransferIDFromCloudBackup";
	
	private const int KantanIDLength = 16;		// お手軽引継ぎID文字列長
	/// <summary>
	/// Delay before the first poll after a request is accepted, passed to startRecordDelayExec.
	/// </summary>
	private const float timeWaitStart = 2.0f;
	/// <summary>
	/// Delay between polls while the server is still working.
	/// </summary>
	private const float timeWaitInterval = 2.5f;

	/// <summary>
	/// Passed to the error page as text; reset only in OnEnable.
	/// </summary>
	int numVerifyFailed = 0;
	/// <summary>
	/// Null until a verify ends in a successful local save or HCTitleScript's retry-transfer path
	/// calls createTransferInfo; startTransferTransfer sends nothing while it is null.
	/// </summary>
	TransferInfo transferInfo = null;
	
	private class TransferInfo
	{
		public string UserID;
		public string Pass;
	}

	void OnInput(IDictionary<string,object> args)
	{
		OnUIEventHandlerBase(args, true);

		string player_id;
		string kantan_number;
		// ParseString reports the given error code for a missing key or wrong type. Any exception
		// ends the handler with no request sent. The codes struct is reused, so its fields are set
		// again before the second key.
		try
		{
			ParseStringErrCodes codes;
			codes.KeyNotFound = WebViewErrorCode.TransferInputPlayerIdNotFound;
			codes.InvalidCast = WebViewErrorCode.TransferInputPlayerIdInvalidCast;
			player_id = ParseString(args, "player_id", codes);
			
			codes.KeyNotFound = WebViewErrorCode.TransferInputKantanNumberNotFound;
			codes.InvalidCast = WebViewErrorCode.TransferInputKantanNumberInvalidCast;
			kantan_number = ParseString(args, "kantan_number", codes);
		}
		catch (Exception)
		{
			return;
		}

		if (checkString(player_id, kantan_number))
		{
			requestTransferVerify(player_id, kantan_number);
		}
		else{
			// A bad local check sends nothing to the server. The count grows only when the delayed
			// callback runs, so a second bad entry shows "2" on the error page.
			startDelayExec (5.0f, () =>
				{
					numVerifyFailed++;
					webController.ErrorPage(numVerifyFailed.ToString());
				});
		}
	}

	void OnStartTransfer(IDictionary<string,object> args)
	{
		OnUIEventHandlerBase(args, false);
		startTransferTransfer();
	}

	void OnReturnTitle(IDictionary<string,object> args)
	{
		OnUIEventHandlerBase(args, true);
		webController.TitlePage();
	}

	void OnInputTransferIDFromCloudBackup(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, true);

		string name;
		try
		{
			ParseStringErrCodes codes;
			codes.KeyNotFound = WebViewErrorCode.TransferInputCloudBackupNameNotFound;
			codes.InvalidCast = WebViewErrorCode.TransferInputCloudBackupNameInvalidCast;
			name = ParseString(args, "name", codes);
		}
		catch (Exception)
		{
			return;
		}

		// The name arrives in base64 and is decoded before it is compared with the backup's stored
		// name.
		name = CheckString.DecodeBase64(name);

		if (GARRIREXRacing.service.cloudBackupService.authenticated)
		{
			DownloadTransferIDFromCloud(name);
		}
		else
		{
			// ログインしてなかったらログインしてから読み込み
			var req = new CloudBackupService.Protocol.Authenticate.Request();
			// The callback ignores the authentication result and downloads anyway; an
			// unauthenticated download then reports status 1.
			GARRIREXRacing.service.cloudBackupService.Authenticate(req, (res, err) =>
				{
					DownloadTransferIDFromCloud(name);
				}
			);
		}
	}

	void DownloadTransferIDFromCloud(string checkName)
	{
		var req = new CloudBackupService.Protocol.Download.Request();
		GARRIREXRacing.service.cloudBackupService.Download(req, (res, err) =>
			{
				// ステータス決定
				// 0:正常 1:ログインしてない 2:ダウンロードエラー 3:名前不一致 4:バックアップなし
				int status = 0;
				string player_id = string.Empty;
				string kantan_number = string.Empty;
				if (err == AsyncRequestError.Success)
				{
					// 成功
					status = 0;
					// On a name mismatch the ID and code are still filled in, with status 3.
					if (checkName != res.name)
					{
						status = 3;
					}
					player_id = res.playerId;
					kantan_number = res.transferId;
				}
				else if (err == AsyncRequestError.CloudBackupServiceDownloadNotAuthenticate)
				{
					// ログインしてなかったのは、ログインボタン出してる時の遷移はないので無いハズ
					// ここで飛んでくるのは再起動せずにバックアップ読みに行ったケースだと思う。
					status = 1;
				}
				else if (err == AsyncRequestError.CloudBackupServiceDownloadNotDownloaded)
				{
					// 未ダウンロード
					status = 4;
				}
				else{
					// メンテ来たらここ飛んでくると思うけど、メンテはログイン後に取れてるハズなのでないはず
					status = 2;
				}
				
				// For example, success with a matching name gives
				// {"status":0,"player_id":"123","kantan_number":"..."}; error statuses carry empty
				// strings.
				var sb = new StringBuilder();
				sb.Append("{");
				sb.Append("\"status\":").Append(status).Append(",");
				sb.Append("\"player_id\":\"").Append(player_id).Append("\",");
				sb.Append("\"kantan_number\":\"").Append(kantan_number).Append("\"");
				sb.Append("}");
				webController.NextPage(sb.ToString());
			}
		);
	}

	/// <summary>
	/// Three checks in order: the player ID must be digits only, the code must be exactly
	/// KantanIDLength characters, and its characters must pass IsKantanIDString.
	/// </summary>
	private bool checkString(string player_id, string kantan_number)
	{
		// プレイヤーIDチェック
		if (!CheckString.IsDigitString(player_id))
		{
			return false;
		}

		// お手軽引継ぎID
		if (kantan_number.Length != KantanIDLength)
		{
			return false;
		}
		return CheckString.IsKantanIDString(kantan_number);
	}

	void requestTransferVerify(string player_id, string kantan_number)
	{
		var request = new JalvoDex.Protocol.TransferVerify.Request();
		request.playerId = player_id;
		request.kantanNumber = kantan_number;
		openSendPacket(request, sendTransferVerifyPacket);
	}

	void sendTransferVerifyPacket(JalvoDex.Protocol.TransferVerify.Request request)
	{
		GARRIREXRacing.service.bsConnection.TransferVerify(request, callbackTransferVerifyPacket);
	}

	void callbackTransferVerifyPacket(JalvoDex.Protocol.TransferVerify.Response response, AsyncRequestError err)
	{
		// 検証はエラー発生しても継続
		if (isTransferInputError(err))
		{
			// IDを間違えた
			closeSendPacket ();
			numVerifyFailed++;
			// The count grows at once, but the error page waits for the delay.
			startDelayExec(3.5f, () =>
				{
					webController.ErrorPage(numVerifyFailed.ToString());
				});
		}
		else if (isTransferShortPeriod(err))
		{
			// 短期間での複数回引き継ぎ
			closeSendPacket ();
			// "-1" tells the error page this is the short-period case rather than a failure count.
			webController.ErrorPage("-1");
		}
		else if (err != AsyncRequestError.Success)
		{
			// Other errors leave closing to handleRequestError.
			handleRequestError(err);
			return;
		}
		else
		{
			closeSendPacket();
			startRecordDelayExec(timeWaitStart, () =>
				{
					// The player and request IDs from this response identify the server's pending
					// verification for polling.
					requestTransferWaitVerify(response.playerId, response.requestId);
				});
		}
	}

	void requestTransferWaitVerify(string player_id, string request_id)
	{
		var request = new JalvoDex.Protocol.TransferWaitVerify.Request();
		request.playerId = player_id;
		request.requestId = request_id;
		openSendPacket(request, sendTransferWaitVerifyPacket);
	}

	void sendTransferWaitVerifyPacket(JalvoDex.Protocol.TransferWaitVerify.Request request)
	{
		GARRIREXRacing.service.bsConnection.TransferWaitVerify(request, callbackTransferWaitVerifyPacket);
	}

	void callbackTransferWaitVerifyPacket(JalvoDex.Protocol.TransferWaitVerify.Response response, AsyncRequestError err)
	{
		if (isTransferInputError(err))
		{
			// IDを間違えた
			closeSendPacket();
			
			numVerifyFailed++;
			webController.ErrorPage(numVerifyFailed.ToString());
			return;
		}
		else if (isTransferShortPeriod(err))
		{
			// 短期間での複数回引き継ぎ
			closeSendPacket ();
			webController.ErrorPage("-1");
			return;
		}
		else if (err != AsyncRequestError.Success)
		{
			handleRequestError(err);
			return;
		}
		
		switch (response.result)
		{
		case JalvoDex.Protocol.TransferWaitVerify.Response.Result.Process:
			// The packet stays open here, and retrySendPacket is scheduled to send the same
			// request again after the interval.
			startRecordDelayExec(timeWaitInterval, retrySendPacket);
			break;
		case JalvoDex.Protocol.TransferWaitVerify.Response.Result.Success:
			closeSendPacket();
			saveUserData(response.userId, response.passphrase);
			break;
		}
	}

	/// <summary>
	/// The credentials are written to save data before the save runs. If the save fails, userID is
	/// set back to null, so HCTitleScript.startGame treats the device as having no account; every
	/// dialog button then returns to the title.
	/// </summary>
	void saveUserData(string userid, string pass)
	{
		var saveService = GARRIREXRacing.service.localSaveData;
		saveService.data.userID = userid;
		saveService.data.passPhrase = pass;
		saveService.Request(new LocalSaveDataService.RequestContext(LocalSaveDataService.RequestType.Save), (result, err) => {
			if (err == AsyncRequestError.Success)
			{
				createTransferInfo(userid, pass);
				webController.NextPage();
			}
			else{
				saveService.data.userID = null;
				
				webController.ShowAsyncRequestErrorDialog(err, (btn) => {
					webController.TitlePage();
				});
			}
		});
	}

	static bool isTransferInputError(AsyncRequestError err)
	{
		return err == AsyncRequestError.TransferInputError;
	}

	static bool isTransferShortPeriod(AsyncRequestError err)
	{
		return err == AsyncRequestError.TransferShortPeriod;
	}

	/// <summary>
	/// Public so HCTitleScript.setupRetryTransfer can fill in the credentials for a retried
	/// transfer.
	/// </summary>
	public void createTransferInfo(string userid, string pass)
	{
		transferInfo = new TransferInfo();
		transferInfo.UserID = userid;
		transferInfo.Pass = pass;
	}
	
	/// <summary>
	/// Returns false and sends nothing when transferInfo is null; OnStartTransfer ignores the
	/// return value.
	/// </summary>
	bool startTransferTransfer()
	{
		if (transferInfo != null)	// もしかしたら、ダブルクリックでインスタンス削除？されてるかもしれない。in-gameレベルの連打防止してるからないとは思いますが
		{
			requestTransferTransfer(transferInfo.UserID, transferInfo.Pass);
			return true;
		}
		return false;
	}

	void requestTransferTransfer(string userid, string pass)
	{
		var request = new JalvoDex.Protocol.TransferTransfer.Request();
		request.userId = userid;
		request.passphrase = pass;
		openSendPacket(request, sendTransferTransferPacket);
	}

	void sendTransferTransferPacket(JalvoDex.Protocol.TransferTransfer.Request request)
	{
		GARRIREXRacing.service.bsConnection.TransferTransfer(request, callbackTransferTransferPacket);
	}

	void callbackTransferTransferPacket(JalvoDex.Protocol.TransferTransfer.Response response, AsyncRequestError err)
	{
		if (err != AsyncRequestError.Success)
		{
			handleRequestError(err);
			return;
		}
		
		closeSendPacket();
		startRecordDelayExec(timeWaitStart, () =>
			{
				requestTransferWaitTransfer(response.userId, response.requestId);
			});
	}

	void requestTransferWaitTransfer(string userid, string request_id)
	{
		var request = new JalvoDex.Protocol.TransferWaitTransfer.Request();
		request.userId = userid;
		request.requestId = request_id;
		openSendPacket(request, sendTransferWaitTransferPacket);
	}

	void sendTransferWaitTransferPacket(JalvoDex.Protocol.TransferWaitTransfer.Request request)
	{
		GARRIREXRacing.service.bsConnection.TransferWaitTransfer(request, callbackTransferWaitTransferPacket);
	}

	void callbackTransferWaitTransferPacket(JalvoDex.Protocol.TransferWaitTransfer.Response response, AsyncRequestError err)
	{
		if (err != AsyncRequestError.Success)
		{
			handleRequestError(err);
			return;
		}

		closeSendPacket();
		// The packet is already closed, so each new poll opens a fresh request with the same IDs,
		// unlike verify polling. Any result other than Success polls again.
		switch (response.result)
		{
		case JalvoDex.Protocol.TransferWaitTransfer.Response.Result.Success:
			// 生年月日
			if (!String.IsNullOrEmpty(response.birthday))
			{
				GARRIREXRacing.service.termsOfService.SetBirthday(response.birthday);
			}

			webController.NextPage(ViewJson.Converter.ToTransferTransfer(response));
			break;
		default:
			startRecordDelayExec(timeWaitInterval, () =>
				{
					requestTransferWaitTransfer(response.userId, response.requestId);
				});
			break;
		}
	}

	void OnEnable()
	{
		// Each time the component is enabled, the failure count shown on the error page starts
		// again from zero.
		numVerifyFailed = 0;
	}

	public override void AddEventHandler()
	{
		var eventManager = UIManagerScript.Instance;
		eventManager.AddEventHandler(eventIDInput, OnInput);
		eventManager.AddEventHandler(eventIDTransfer, OnStartTransfer);
		eventManager.AddEventHandler(eventIDReturnTitle, OnReturnTitle);
		eventManager.AddEventHandler(eventIDInputTransferIDFromCloudBackup, OnInputTransferIDFromCloudBackup);
	}

	public override void RemoveEventHandler()
	{
		var eventManager = UIManagerScript.Instance;
		eventManager.RemoveEventHandler(eventIDInput, OnInput);
		eventManager.RemoveEventHandler(eventIDTransfer, OnStartTransfer);
		eventManager.RemoveEventHandler(eventIDReturnTitle, OnReturnTitle);
		eventManager.RemoveEventHandler(eventIDInputTransferIDFromCloudBackup, OnInputTransferIDFromCloudBackup);
	}
}
