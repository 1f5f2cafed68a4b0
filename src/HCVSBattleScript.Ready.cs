// The "Ready" half of HCVSBattleScript, from an older version of the program whose VsBattleReady protocol,
// IBsConnectionService.VsBattleReady and RaceType.VSBattle are gone; left out of the build (see README).
using System;
using System.Collections.Generic;
using JalvoDex.Protocol.VsBattleReady;

public partial class HCVSBattleScript
{
	//-------------------------------------------------------------
	void OnRaceReady(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args,true);
		string userId;
		int mstCarId;
		int rp;
		
		// Each field gets its own error codes for a missing key, a wrong type and, for ints,
		// overflow, which are passed to ParseString and ParseInt. Any exception ends the handler
		// before race state is touched.
		try
		{
			ParseStringErrCodes pErr1 = new ParseStringErrCodes();
			pErr1.KeyNotFound    = WebViewErrorCode.VsBattleReadyUserIdNotFound;
			pErr1.InvalidCast    = WebViewErrorCode.VsBattleReadyUserIdInvalidCast;
			userId = ParseString(args, "user_id", pErr1);
			
			ParseIntErrorCodes pErr2 = new ParseIntErrorCodes();
			pErr2.KeyNotFound    = WebViewErrorCode.VsBattleReadyMstCarIdNotFound;
			pErr2.InvalidCast    = WebViewErrorCode.VsBattleReadyMstCarIdInvalidCast;
			pErr2.Overflow		 = WebViewErrorCode.VsBattleReadyMstCarIdOverflow;
			mstCarId = ParseInt(args, "mst_car_id", pErr2);

			ParseIntErrorCodes pErr3 = new ParseIntErrorCodes();
			pErr3.KeyNotFound    = WebViewErrorCode.VsBattleReadyRpNotFound;
			pErr3.InvalidCast    = WebViewErrorCode.VsBattleReadyRpInvalidCast;
			pErr3.Overflow		 = WebViewErrorCode.VsBattleReadyRpOverflow;
			rp = ParseInt(args, "rp", pErr3);
		}
		catch (Exception)
		{
			return;
		}
		
		// 通信状態を初期化
		GARRIREXRacing.instance.raceResultParameter = new GARRIREXRacing.RaceResultParameter();
		GARRIREXRacing.instance.raceResultParameter.raceType = GARRIREXRacing.RaceType.VSBattle;
		
		// サーバにVsBattleの開始を通知
		this.requestVsBattleReady(userId, mstCarId, rp, GARRIREXRacing.instance.raceResultParameter);
	}
	//--------------------------------------
	/**
	 * Vsバトルスタートを送信。
	 */
	private void requestVsBattleReady(string userid, int carid, int rp, GARRIREXRacing.RaceResultParameter resultParam)
	{
		// パケットを開く
		var request = new Request();
		request.user_id = userid;
		request.targetMstCarId = carid;
		request.targetRp = rp;
		
		// The request is kept on the result parameter, so it stays reachable with the race result
		// state after sending.
		resultParam.savedRequest = request;
		
		// The send method is passed as a delegate together with the request rather than called
		// directly.
		this.openSendPacket(request, sendVsBattleReadyPacket);
	}
	//-------------------------------------------------------------
	// パケットを送る
	private void sendVsBattleReadyPacket(Request request)
	{
		// レスポンスのコールバックを登録してパケットを送る
		GARRIREXRacing.service.bsConnection.VsBattleReady(
			request,
			callbackVsBattleReadyPacket
			);
	}
	//-------------------------------------------------------------
	private void callbackVsBattleReadyPacket(Response response, AsyncRequestError err)
	{
		// 成功
		if (err == AsyncRequestError.None)
		{
			// closeSendPacket runs on every successful reply, before the status is inspected.
			this.closeSendPacket();
			
			// エラーがなければレース開始準備する
			// ステータスが0なら成功
			if (response.status == 0)
			{
				// Status 0 moves on to race setup with the server's nextRaceParameter; any other
				// status goes to cancelNextRaceBattle with that code.
				this.readyNextRaceBattle(response.nextRaceParameter);
			}
			else
			{
				cancelNextRaceBattle(response.status);
			}
		}
		// API リクエストエラー
		else
		{
			// Request errors skip the status handling, and closeSendPacket is not called on this
			// path.
			this.handleRequestError(err);
		}
	}	
	//-------------------------------------------------------------
	// the registration lines of the Ready half (they stood in AddEventHandler / RemoveEventHandler)
	void AddReadyEventHandler()
	{
		var instance = UIManagerScript.Instance;
		instance.AddEventHandler(eventIDRaceReady, OnRaceReady);
		instance.RemoveEventHandler(eventIDRaceReady, OnRaceReady);
	}
}
