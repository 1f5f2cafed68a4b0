/*
 * Starts a generic race from a web-view event. It reads three API names and a "param" dictionary,
 * creates fresh race-result state marked as RaceGeneric, and sends a RaceReady request carrying
 * them. The request is also kept in that result state so it can be resent after a mid-race
 * disconnect. A reply with status 0 passes nextRaceParameter to readyNextRaceBattle; any other
 * status goes to cancelNextRaceBattle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using JalvoDex.Protocol;

public class HCRaceGenericScript : htmlBattleControllerBase
{
	private const string eventIDRaceReady = "OnRaceGenericReady";

#region 自由レース、エンジンかぶせレース公示
	private void OnRaceReady(IDictionary<string, object> args) {
		// パラメータ取得
		string api_ready;
		string api_start;
		string api_result;
		IDictionary<string, object> param;
		try {
			ParseStringErrCodes err;
			err.KeyNotFound = WebViewErrorCode.RaceGenericReadyApiReadyNotFound;
			err.InvalidCast = WebViewErrorCode.RaceGenericReadyApiReadyInvalidCast;
			// Each API name has its own error-code pair, so a missing or wrongly typed key reports
			// which field failed. Any exception aborts before any race state changes.
			api_ready = this.ParseString(args, "api_ready", err, true);

			err.KeyNotFound = WebViewErrorCode.RaceGenericReadyApiStartNotFound;
			err.InvalidCast = WebViewErrorCode.RaceGenericReadyApiStartInvalidCast;
			api_start = this.ParseString(args, "api_start", err, true);

			err.KeyNotFound = WebViewErrorCode.RaceGenericReadyApiResultNotFound;
			err.InvalidCast = WebViewErrorCode.RaceGenericReadyApiResultInvalidCast;
			api_result = this.ParseString(args, "api_result", err, true);

			param = this.parseParameter(args);
		}
		catch (Exception) {
			return;	// パラメータ取得失敗時、ここからは抜ける...
		}

		// レース結果の引数保持
		GARRIREXRacing.instance.raceResultParameter = new GARRIREXRacing.RaceResultParameter();
		// The result state is replaced on every ready event, so values from a previous race are
		// dropped before the new request is built.
		GARRIREXRacing.instance.raceResultParameter.raceType = GARRIREXRacing.RaceType.RaceGeneric;

		// リクエスト
		this.requestRaceGenericReady(api_ready, api_start, api_result, param, GARRIREXRacing.instance.raceResultParameter);

		// The rewarded-video preload is started after the ready request has been queued, and only
		// when the battle-ads preference is on.
		if (OutGamePlayerPrefs.showBattleAds) {
			GARRIREXRacing.service.fyberService.LoadRewardedVideo();
		}
	}
	
	// ReadyAPI 送信
	private void requestRaceGenericReady(string api_ready , string api_start, string api_result, IDictionary<string, object> param, GARRIREXRacing.RaceResultParameter resultParam) {
		// The page's dictionary is changed in place and stored in the request, so revenge_num is
		// always sent as 0, whatever the page supplied.
		param ["revenge_num"] = 0;
		RaceReady.Request request = new RaceReady.Request();
		request.apiName = api_ready;
		request.savedApiNameStart = api_start;
		request.savedApiNameResult = api_result;
		request.parameters = param;

		resultParam.savedRequest = request;	// レース中なのに切断されて通信できなかった時に再送する用...

		openSendPacket(request, sendRaceGenericReadyPacket);
	}

	private void sendRaceGenericReadyPacket(RaceReady.Request request) {
		GARRIREXRacing.service.bsConnection.RaceReady(request, callbackRaceGenericReadyPacket);
	}
	
	private void callbackRaceGenericReadyPacket(RaceReady.Response response, AsyncRequestError err) {
		// ここを抜けたら閉じる...
		if (err == AsyncRequestError.None) {
			this.closeSendPacket();

			// Zero is the only status treated as ready; any nonzero value is handed to
			// cancelNextRaceBattle as the reason.
			if (response.status == 0) {
				this.readyNextRaceBattle(response.nextRaceParameter);
			}
			else {
				this.cancelNextRaceBattle(response.status);
			}
		}
		else {
			// fatal.
			this.handleRequestError(err);
		}
	}

	// webview で入力したパラメータを読み込む
	private IDictionary<string, object> parseParameter(IDictionary<string, object> args) {
		IDictionary<string, object> ret = null;
		try {
			// The "as" cast turns a present but non-dictionary value into null rather than
			// throwing. Only a missing key reports RaceGenericReadyParamNotFound, and it is
			// rethrown so OnRaceReady's catch stops the flow.
			ret = args["param"] as IDictionary<string, object>;
		}catch (KeyNotFoundException) {
			webController.WebViewFatalError(WebViewErrorCode.RaceGenericReadyParamNotFound, true);
			throw;
		}catch (Exception) {
			throw;
		}
		return ret;
	}
#endregion
	
	public override void AddEventHandler() {
		var ui = UIManagerScript.Instance;
		ui.AddEventHandler(eventIDRaceReady, OnRaceReady);
	}
	public override void RemoveEventHandler() {
		var ui = UIManagerScript.Instance;
		ui.RemoveEventHandler(eventIDRaceReady, OnRaceReady);
	}
}
