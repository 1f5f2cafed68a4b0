/*
 * Starts a week mission race from the OnWeekMissionReady event. Four integers are read from the
 * event arguments, and the shared race result parameter is replaced with one typed WeekMission. A
 * WeekMissionReady request is then built, stored on that parameter and sent. The callback closes
 * the packet on a successful request, readies the next race when status is 0 and cancels it with
 * the status when nonzero. Request errors go to handleRequestError.
 */
using System;
using System.Collections.Generic;
using JalvoDex.Protocol.WeekMissionReady;

public class HCWeekMissionScript : htmlBattleControllerBase
{
	const string eventIDRaceReady = "OnWeekMissionReady";
	
	void OnRaceReady(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args,true);
		int week_index;
		int day_of_week;
		int difficulty;
		int missionId;
		
		// Each value needs its key, an integer type and no overflow. The first failure throws, and
		// the handler returns before any race state is replaced.
		try
		{
			ParseIntErrorCodes pErr1 = new ParseIntErrorCodes();
			pErr1.KeyNotFound    = WebViewErrorCode.WeekMissionReadyWeekIndexNotFound;
			pErr1.InvalidCast    = WebViewErrorCode.WeekMissionReadyWeekIndexInvalidCast;
			pErr1.Overflow		 = WebViewErrorCode.WeekMissionReadyWeekIndexOverflow;
			week_index = ParseInt(args, "week_index", pErr1);

			ParseIntErrorCodes pErr2 = new ParseIntErrorCodes();
			pErr2.KeyNotFound    = WebViewErrorCode.WeekMissionReadyDayOfWeekNotFound;
			pErr2.InvalidCast    = WebViewErrorCode.WeekMissionReadyDayOfWeekInvalidCast;
			pErr2.Overflow		 = WebViewErrorCode.WeekMissionReadyDayOfWeekOverflow;
			day_of_week = ParseInt(args, "day_of_week", pErr2);

			ParseIntErrorCodes pErr3 = new ParseIntErrorCodes();
			pErr3.KeyNotFound    = WebViewErrorCode.WeekMissionReadyDifficultyNotFound;
			pErr3.InvalidCast    = WebViewErrorCode.WeekMissionReadyDifficultyInvalidCast;
			pErr3.Overflow		 = WebViewErrorCode.WeekMissionReadyDifficultyOverflow;
			difficulty = ParseInt(args, "difficulty", pErr3);

			ParseIntErrorCodes pErr4 = new ParseIntErrorCodes();
			pErr4.KeyNotFound    = WebViewErrorCode.WeekMissionReadyDifficultyNotFound;
			pErr4.InvalidCast    = WebViewErrorCode.WeekMissionReadyDifficultyInvalidCast;
			pErr4.Overflow		 = WebViewErrorCode.WeekMissionReadyDifficultyOverflow;
			missionId = ParseInt(args, "mission_id", pErr4);
		}
		catch (Exception)
		{
			return;
		}
		
		// 通信状態を初期化
		GARRIREXRacing.instance.raceResultParameter = new GARRIREXRacing.RaceResultParameter();
		// The new parameter must exist before the request is built, because
		// requestWeekMissionReady writes the request into it.
		GARRIREXRacing.instance.raceResultParameter.raceType = GARRIREXRacing.RaceType.WeekMission;
		
		// サーバにWeekMissionの開始を通知
		this.requestWeekMissionReady(week_index,
		                             day_of_week,
		                             difficulty,
		                             missionId,
		                             GARRIREXRacing.instance.raceResultParameter);
	}

	private void requestWeekMissionReady(int weekIndex, int dayOfWeek, int difficulty, int missionId,  GARRIREXRacing.RaceResultParameter resultParam)
	{
		// パケットを開く
		var request = new Request();
		request.weekIndex = weekIndex;
		request.dayOfWeek = dayOfWeek;
		request.difficulty = difficulty;
		request.missionId = missionId;

		// The stored request is the same object handed to openSendPacket.
		resultParam.savedRequest = request;

		this.openSendPacket(request, sendWeekMissionReadyPacket);
	}

	// パケットを送る
	private void sendWeekMissionReadyPacket(Request request)
	{
		// レスポンスのコールバックを登録してパケットを送る
		GARRIREXRacing.service.bsConnection.WeekMissionReady(
			request,
			callbackWeekMissionReadyPacket
			);
	}

	private void callbackWeekMissionReadyPacket(Response response, AsyncRequestError err)
	{
		// 成功
		if (err == AsyncRequestError.None)
		{
			this.closeSendPacket();
			
			// エラーがなければレース開始準備する
			// ステータスが0なら成功
			if (response.status == 0)
			{
				// Status 0 is the only value that starts the race, and only then is
				// nextRaceParameter read from the response.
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
