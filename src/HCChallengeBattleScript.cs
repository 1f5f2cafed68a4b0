/*
 * Starts a challenge race from a web view event. OnRaceReady reads user_id, mst_car_id and rp from
 * the event arguments, resets the shared race result parameter to a Challenge race, and sends a
 * ChallengeBattleReady request. The request is opened with openSendPacket and sent by
 * sendChallengeBattleReadyPacket. callbackChallengeBattleReadyPacket answers it: on a successful
 * request it closes the packet and then readies or cancels the next race according to the response
 * status. AddEventHandler and RemoveEventHandler bind and unbind OnRaceReady under the
 * OnChallengeBattleReady event name.
 */
using System;
using System.Collections.Generic;
using JalvoDex.Protocol.ChallengeBattleReady;

public class HCChallengeBattleScript : htmlBattleControllerBase
{
	const string eventIDRaceReady = "OnChallengeBattleReady";

	void OnRaceReady(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, true);
		string userId;
		int targetMstCarId;
		int targetRp;

		// Each field gets its own error codes for a missing key and a wrong type, plus overflow
		// for the integers. Any exception ends the handler here, before the shared race result
		// parameter is replaced.
		try
		{
			ParseStringErrCodes pErr1 = new ParseStringErrCodes();
			pErr1.KeyNotFound = WebViewErrorCode.ChallengeBattleReadyUserIdNotFound;
			pErr1.InvalidCast = WebViewErrorCode.ChallengeBattleReadyUserIdInvalidCast;
			userId = ParseString(args, "user_id", pErr1);

			ParseIntErrorCodes pErr2 = new ParseIntErrorCodes();
			pErr2.KeyNotFound = WebViewErrorCode.ChallengeBattleReadyMstCarIdNotFound;
			pErr2.InvalidCast = WebViewErrorCode.ChallengeBattleReadyMstCarIdInvalidCast;
			pErr2.Overflow = WebViewErrorCode.ChallengeBattleReadyMstCarIdOverflow;
			targetMstCarId = ParseInt(args, "mst_car_id", pErr2);

			ParseIntErrorCodes pErr3 = new ParseIntErrorCodes();
			pErr3.KeyNotFound = WebViewErrorCode.ChallengeBattleReadyRpNotFound;
			pErr3.InvalidCast = WebViewErrorCode.ChallengeBattleReadyRpInvalidCast;
			pErr3.Overflow = WebViewErrorCode.ChallengeBattleReadyRpOverflow;
			targetRp = ParseInt(args, "rp", pErr3);
		}
		catch (Exception)
		{
			return;
		}

		// 通信状態を初期化
		GARRIREXRacing.instance.raceResultParameter = new GARRIREXRacing.RaceResultParameter();
		GARRIREXRacing.instance.raceResultParameter.raceType = GARRIREXRacing.RaceType.Challenge;

		// サーバにChallengeBattleの開始を通知
		requestChallengeBattleReady(userId, targetMstCarId, targetRp, GARRIREXRacing.instance.raceResultParameter);
	}

	private void requestChallengeBattleReady(string userid, int carid, int rp, GARRIREXRacing.RaceResultParameter resultParam)
	{
		// パケットを開く
		var request = new Request();
		request.user_id = userid;
		request.targetMstCarId = carid;
		request.targetRp = rp;

		// The sent request is kept on the race result parameter created in OnRaceReady, so it
		// stays reachable through GARRIREXRacing.instance.raceResultParameter after this call
		// returns.
		resultParam.savedRequest = request;

		this.openSendPacket(request, sendChallengeBattleReadyPacket);
	}

	// パケットを送る
	private void sendChallengeBattleReadyPacket(Request request)
	{
		// レスポンスのコールバックを登録してパケットを送る
		GARRIREXRacing.service.bsConnection.ChallengeBattleReady(
			request,
			callbackChallengeBattleReadyPacket
			);
	}

	private void callbackChallengeBattleReadyPacket(Response response, AsyncRequestError err)
	{
		// 成功
		if (err == AsyncRequestError.None)
		{
			this.closeSendPacket();

			// エラーがなければレース開始準備する
			// ステータスが0なら成功
			if (response.status == 0)
			{
				this.readyNextRaceBattle(response.nextRaceParameter);
			}
			else
			{
				// Any nonzero status goes to cancelNextRaceBattle, and no race parameters are read
				// from the response.
				cancelNextRaceBattle(response.status);
			}
		}
		// API リクエストエラー
		else
		{
			this.handleRequestError(err);
		}
	}

	public override void AddEventHandler()
	{
		var instance = UIManagerScript.Instance;
		instance.AddEventHandler(eventIDRaceReady, OnRaceReady);
	}

	public override void RemoveEventHandler()
	{
		var instance = UIManagerScript.Instance;
		instance.RemoveEventHandler(eventIDRaceReady, OnRaceReady);
	}
}
