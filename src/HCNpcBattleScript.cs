/*
 * Starts an NPC race from the OnNpcBattleReady web view event. It reads npc_id, replaces the
 * shared race result parameter with a fresh one typed NPCBattle, and sends an NpcBattleReady
 * request that is also stored on that parameter. The callback closes the packet on success, then
 * readies the next race when status is 0 or cancels it with the status otherwise. Request errors
 * go to handleRequestError.
 */
using System;
using System.Collections.Generic;
using JalvoDex.Protocol.NpcBattleReady;

public class HCNpcBattleScript : htmlBattleControllerBase
{
	const string eventIDRaceReady = "OnNpcBattleReady";

	void OnRaceReady(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args,true);
		string npcId;

		// A missing or non-string npc_id ends the handler before any shared race state changes.
		try
		{
			ParseStringErrCodes pErr1 = new ParseStringErrCodes();
			pErr1.KeyNotFound    = WebViewErrorCode.NpcBattleReadyNpcIdNotFound;
			pErr1.InvalidCast    = WebViewErrorCode.NpcBattleReadyNpcIdInvalidCast;
			npcId = ParseString(args, "npc_id", pErr1);
		}
		catch (Exception)
		{
			return;
		}

		// 通信状態を初期化
		GARRIREXRacing.instance.raceResultParameter = new GARRIREXRacing.RaceResultParameter();
		GARRIREXRacing.instance.raceResultParameter.raceType = GARRIREXRacing.RaceType.NPCBattle;

		// サーバにNpcBattleの開始を通知
		requestNpcBattleReady(npcId, GARRIREXRacing.instance.raceResultParameter);
	}

	private void requestNpcBattleReady(string npcid, GARRIREXRacing.RaceResultParameter resultParam)
	{
		// パケットを開く
		var request = new Request();
		request.npcId = npcid;

		// The request is stored before it is sent, so it is on the parameter whatever the send
		// outcome.
		resultParam.savedRequest = request;

		this.openSendPacket(request, sendNpcBattleReadyPacket);
	}

	// パケットを送る
	private void sendNpcBattleReadyPacket(Request request)
	{
		// レスポンスのコールバックを登録してパケットを送る
		GARRIREXRacing.service.bsConnection.NpcBattleReady(
			request,
			callbackNpcBattleReadyPacket
			);
	}

	private void callbackNpcBattleReadyPacket(Response response, AsyncRequestError err)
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
