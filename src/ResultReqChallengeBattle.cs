/*
 * Sends the outcome of a challenge race and can restart it. RequestResult fills a
 * ChallengeBattleResult request from the race result parameter plus the race id in
 * GARRIREXRacing.instance.nextRaceParameter. Its callback hands JSON, or null on error, to
 * callbackResultCommon. RequestRestart resends a ChallengeBattleReady request with revengeNum
 * raised by one. Its callback passes the status and, on success, the next race parameter to
 * callbackRestartCommon.
 */
using JalvoDex.Protocol.ChallengeBattleResult;

public class ResultReqChallengeBattle : ResultReqBase
{
	override public void RequestResult(GARRIREXRacing.RaceResultParameter raceResult)
	{
		// The race id comes from the shared next race parameter, not from raceResult. maxSpeed is
		// cast to int, which drops the fraction, so 187.9 is sent as 187.
		base.requestResultCommon();

		// レース結果を送る

		var request = new Request();

		//---------------------------
		// プレイヤーの結果
		//---------------------------

		// レースID
		request.race_id = GARRIREXRacing.instance.nextRaceParameter.raceId;
		// 勝敗フラグ 勝ち：true 負け：false
		request.is_win = raceResult.isWin;
		// Nitroを使ったかどうか
		request.use_nitro = raceResult.useNitro;
		// ロケットスタート成功判定
		request.rocket_start_succeed = raceResult.isRocketStart;
		// アルティメット数
		request.ultimate = raceResult.numUltimate;
		// エクセレント数
		request.excellent = raceResult.numExcellent;
		// グッド数
		request.good = raceResult.numGood;
		// オールアルティメットの最大繋げた時のアルティメット数
		request.max_ultimate_combo = raceResult.maxUltimateCombo;
		// 最高速度
		request.max_speed = (int)raceResult.maxSpeed;
		// 100Km/hまで直線での達成時間
		request.max_speed_time_100 = raceResult.timeTo100;
		// ゴールするまでの時間(秒)
		request.time = raceResult.goalTime;

		this.openSendPacket(request, sendResultPacket);
	}

	private void sendResultPacket(Request request)
	{
		GARRIREXRacing.service.bsConnection.ChallengeBattleResult(
			request,
			callbackResultPacket
			);
	}

	private void callbackResultPacket(Response response, AsyncRequestError err)
	{
		string resultJson = null;

		if (err == AsyncRequestError.None)
		{
			resultJson = ViewJson.Converter.ToChallengeBattleResult(response);
		}

		callbackResultCommon(resultJson, err);
	}

	override public void RequestRestart(object request)
	{
		var newRequest = request as JalvoDex.Protocol.ChallengeBattleReady.Request;
		// The as cast does not copy, so the caller's request object is raised too; restarting the
		// same object twice raises revengeNum by 2.
		newRequest.revengeNum += 1;
		this.openSendPacket(newRequest, sendRestartPacket);

	}

	private void sendRestartPacket(JalvoDex.Protocol.ChallengeBattleReady.Request request)
	{
		GARRIREXRacing.service.bsConnection.ChallengeBattleReady(
			request,
			callbackRestartPacket
			);
	}

	private void callbackRestartPacket(JalvoDex.Protocol.ChallengeBattleReady.Response response, AsyncRequestError err)
	{
		// nextRaceParam stays null unless the request succeeded and status is 0;
		// callbackRestartCommon receives status and err in every case.
		GARRIREXRacing.NextRaceParameter nextRaceParam = null;
		int status = response.status;

		// 成功した場合のみ次のレース情報を渡す
		if (err == AsyncRequestError.None && status == 0)
		{
			nextRaceParam = response.nextRaceParameter;
		}

		callbackRestartCommon(status, nextRaceParam, err);
	}
}
