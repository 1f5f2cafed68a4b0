/*
 * Receives two web-page events through UIManagerScript and turns them into native actions: a
 * server API request whose query path comes from the page, and the display of a cached
 * announcement. An API call flows requestApiCall → openSendPacket in the base class →
 * sendApiCallPacket → server connection → callbackApiCallPacket, which on success forwards the
 * response JSON to the shared web controller's NextPage. Handlers are registered only while the
 * component is enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/*
 * WebviewのApi呼び出しクラス
 */
public class HCApiCallScript : htmlControllerBase {
	private const string eventIDApiCall = "OnApiCall";

	private const string eventIDTapjoyAnnouncement = "OnShowTapjoyAnnouncement";

	/// <summary>
	/// Api呼び出しのイベント
	/// </summary>
	/// <param name="args">Arguments.</param>
	void OnApiCall(IDictionary<string, object> args) {
		OnUIEventHandlerBase (args);

		String query_path;
		// A missing or wrongly typed query_path throws; the exception is swallowed here and no
		// request is sent.
		try
		{
			var accidentalErrCodes = new ParseStringErrCodes {
				KeyNotFound = WebViewErrorCode.ApiCallQueryPathNotFound,
				InvalidCast = WebViewErrorCode.ApiCallQueryPathInvalidCast };
			query_path = ParseString(args, "query_path", accidentalErrCodes);
		}
		catch (Exception) {
			return;
		}

		requestApiCall ( query_path );
	}

	private void OnShowTapjoyAnnouncement(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, false);

		TapjoyService.AnnouncementID aid;
		// An id that is missing or doesn't parse into the enum drops the event the same way.
		try {
			var errCodes = new ParseEnumErrorCodes {
				KeyNotFound = WebViewErrorCode.TapjoyAnnouncementIdNotFound,
				InvalidCast = WebViewErrorCode.TapjoyAnnouncementIdInvalidCast,
				Argument = WebViewErrorCode.TapjoyAnnouncementIdArgument };
			aid = ParseEnum<TapjoyService.AnnouncementID> (args, "id", errCodes, false);
		}
		catch (Exception) {
			return;
		}

		StartCoroutine(showTapjoyAnnouncement(aid));
	}
		
	/// <summary>
	/// Api呼び出しのリクエスト
	/// </summary>
	/// <param name="path">パス</param>
	private void requestApiCall(String path) {
		var request = new JalvoDex.Protocol.ViewApiCall.Request ();
		request.urlQuery = path;
		// The send itself is handed to the base class as a callback, not called directly.
		base.openSendPacket (request, sendApiCallPacket);
	}
		
	private void sendApiCallPacket(JalvoDex.Protocol.ViewApiCall.Request request) {
		GARRIREXRacing.service.bsConnection.ViewApiCall(request, callbackApiCallPacket);
	}

	private void callbackApiCallPacket(JalvoDex.Protocol.ViewApiCall.Response response, AsyncRequestError err) {
		// On success the pending send is closed before the page transition; on any error the
		// shared request-error handler takes over and no transition happens.
		if (err == AsyncRequestError.None) {
			// 送信完了
			this.closeSendPacket();
			// 次へ遷移
			htmlControllerBase.webController.NextPage(response.responseJson);
		} else {
			// 通信エラー
			handleRequestError(err);
		}
	}

	private IEnumerator showTapjoyAnnouncement(TapjoyService.AnnouncementID aid)
	{
		TapjoyService ts = GARRIREXRacing.service.tapjoyService;
		TapjoyService.AnnouncementCacheStatus status;
		// Polls once per frame while the cache is still loading; any status other than READY after
		// loading ends the coroutine without showing anything.
		while (TapjoyService.AnnouncementCacheStatus.LOADING == (status = ts.IsReadyAnnouncement(aid))) {
			yield return null;
		}
		if (TapjoyService.AnnouncementCacheStatus.READY == status) {
			ts.ShowAnnouncement(aid);
		}
	}

	void OnEnable() {
		this.AddEventHandler();
	}
		
	void OnDisable() {
		this.RemoveEventHandler();
	}

	public override void AddEventHandler() {
		UIManagerScript ui = UIManagerScript.Instance;
		ui.AddEventHandler (eventIDApiCall, OnApiCall);
		ui.AddEventHandler (eventIDTapjoyAnnouncement, OnShowTapjoyAnnouncement);
	}

	public override void RemoveEventHandler() {
		UIManagerScript ui = UIManagerScript.Instance;
		ui.RemoveEventHandler (eventIDApiCall, OnApiCall);
		ui.RemoveEventHandler (eventIDTapjoyAnnouncement, OnShowTapjoyAnnouncement);
	}
}
