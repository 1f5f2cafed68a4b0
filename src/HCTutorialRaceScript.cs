/*
 * Prepares a tutorial race once the WebView reports it is ready, by running three server requests
 * in a fixed chain: GetBase, then UserCarsGetGarageCars, then StoryMissionReady for the configured
 * world, stage and mission. Each step opens the sending screen through openSendPacket and sends in
 * its send method. On success its callback closes the screen and starts the next step; any error
 * goes to handleRequestError and ends the chain. The race result parameter created at the start is
 * shared state on GARRIREXRacing.instance, read and filled by later steps. The last response
 * decides whether a pre-race story plays or the race scene starts directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JalvoDex.Protocol;

// チュートリアルレースシーン制御
public class HCTutorialRaceScript : htmlControllerBase {
	// カテゴリ：WebView→ネイティブ
	// メソッド：OnTutorialRaceReady
	private const string eventIDRaceReady = "OnTutorialRaceReady";
	// ワールドID
	private const int worldID = 0;

	// ステージID
	[SerializeField]
	private int stageID;
	// ミッションID
	[SerializeField]
	private int missionID;


	//----------------------------------------
	// イベントハンドラ(WebView→ネイティブ)
	//----------------------------------------
	// レース開始通知イベントハンドラ
	private void OnRaceReady(IDictionary<string, object> args)
	{
		// 共通要素解析
		OnUIEventHandlerBase(args, true);

		// 保存データ作成
		GARRIREXRacing.instance.raceResultParameter = new GARRIREXRacing.RaceResultParameter();
		// The TutorialRace type set here is read back at the end, where it is passed to the
		// pre-race story setup.
		GARRIREXRacing.instance.raceResultParameter.raceType	= GARRIREXRacing.RaceType.TutorialRace;

		// Starts the request chain; this handler does nothing after it.
		requestGetBase ();
	}
	// データ同期（「トータル獲得金額が通る前まで」とか、「強化の通過報告」とか。
	private void requestGetBase()
	{
		JalvoDex.Protocol.GetBase.Request request = new JalvoDex.Protocol.GetBase.Request();
		// The request carries the locally saved user ID and the shared player data object as its
		// reference.
		request.user_id		= GARRIREXRacing.service.localSaveData.data.userID;
		request.reference	= GARRIREXRacing.instance.playerData;

		// 送信中画面を開き、変換後にプロトコルを送信
		openSendPacket<JalvoDex.Protocol.GetBase.Request>(request, sendGetBasePacket);
	}
	// GetBaseプロトコル送信
	private void sendGetBasePacket(JalvoDex.Protocol.GetBase.Request request)
	{
		GARRIREXRacing.service.bsConnection.GetBase(request, callbackGetBasePacket);
	}
	// GetBaseコールバック
	private void callbackGetBasePacket(JalvoDex.Protocol.GetBase.Response response, AsyncRequestError err)
	{
		// パケット送信成功
		if(err == AsyncRequestError.SUCCESS)
		{
			// The sending screen is closed before the next request opens it again through
			// openSendPacket.
			closeSendPacket();

			// PlayerDataが更新されたので送信
			requestGetCarList();
		}
		// パケット送信失敗
		else
		{
			// エラー処理
			handleRequestError(err, null);
		}
	}
	// 車一覧取得
	private void requestGetCarList()
	{
		JalvoDex.Protocol.UserCarsGetGarageCars.Request request = new JalvoDex.Protocol.UserCarsGetGarageCars.Request();
		// The car list request also uses the shared player data as its reference.
		request.reference = GARRIREXRacing.instance.playerData;

		openSendPacket<JalvoDex.Protocol.UserCarsGetGarageCars.Request>(request, sendGetCarListPacket);
	}
	// 車一覧取得 送信
	private void sendGetCarListPacket(JalvoDex.Protocol.UserCarsGetGarageCars.Request request)
	{
		GARRIREXRacing.service.bsConnection.UserCarsGetGarageCars(request, callbackGetCarListPacket); ;
	}
	// 車一覧取得 受信
	private void callbackGetCarListPacket(JalvoDex.Protocol.UserCarsGetGarageCars.Response response, AsyncRequestError err)
	{
		// パケット送信成功
		if (err == AsyncRequestError.SUCCESS)
		{
			// The car list response is not read here; success alone moves on to the mission-ready
			// request, which is given the race result parameter created in OnRaceReady.
			closeSendPacket();

			//車リストの取得に成功

			// レースリザルト構造体を保存
			requestTutorialRaceReady(GARRIREXRacing.instance.raceResultParameter);
		}
		// パケット送信失敗
		else
		{
			// エラー処理
			handleRequestError(err, null);
		}
	}
	// チュートリアルレース開始前通知リクエスト作成
	private void requestTutorialRaceReady(GARRIREXRacing.RaceResultParameter resultParam)
	{
		JalvoDex.Protocol.StoryMissionReady.Request request = new JalvoDex.Protocol.StoryMissionReady.Request();
		// worldID is the constant 0, while stageID and missionID come from the serialized fields
		// set on this component.
		request.world_id	= worldID;
		request.stage_id	= stageID;
		request.mission_id	= missionID;

		// リザルト送信用にリクエスト保存
		resultParam.savedRequest = request;

		// 送信中画面を開き、変換後にプロトコルを送信
		openSendPacket<JalvoDex.Protocol.StoryMissionReady.Request>(request, sendTutorialRaceReadyPacket);
	}
	// チュートリアルレース開始前通知送信
	private void sendTutorialRaceReadyPacket(JalvoDex.Protocol.StoryMissionReady.Request request)
	{
		GARRIREXRacing.service.bsConnection.StoryMissionsReady(request, callbackTutorialRaceReadyPacket);
	}
	// チュートリアルレース開始前通知コールバック
	private void callbackTutorialRaceReadyPacket(JalvoDex.Protocol.StoryMissionReady.Response response, AsyncRequestError err)
	{
		// パケット送信成功
		if(err == AsyncRequestError.SUCCESS)
		{
			closeSendPacket();

			GARRIREXRacing.NextRaceParameter	nextRaceParam = response.nextRaceParameter;
			// The next race parameter from the server is stored on GARRIREXRacing.instance before
			// branching, and its scenario ID feeds the story setup below.
			GARRIREXRacing.instance.nextRaceParameter = nextRaceParam;

			// ミッションの場合ストーリ表示確認
			if (HCStoryScript.CheckStoryScenarioEnable(nextRaceParam))
			{
				// ストーリ表示
				webController.SetupStoryScenario(HCStoryScript.Mode.PreRace, nextRaceParam.scenarioId, GARRIREXRacing.instance.raceResultParameter.raceType, false);
				// The scenario is set up before the scene switches to Story. When no story
				// applies, the race scene is started directly instead.
				webController.NextScene (WebController.Scene.Story);
			} else {
				// メインゲームシーンへ
				webController.StartRaceScene ();
			}
		}
		// パケット送信失敗
		else
		{
			// エラー処理
			handleRequestError(err, null);
		}
	}

	//---------------------------
	// オーバーライド
	//---------------------------
	// イベントハンドラを追加する
	public override void AddEventHandler(){
		// UIManager参照を取得
		UIManagerScript uim = UIManagerScript.Instance;

		// イベントハンドラを追加
		uim.AddEventHandler (eventIDRaceReady, OnRaceReady);
	}
	// イベントハンドラを削除する
	public override void RemoveEventHandler(){
		// UIManager参照を取得
		UIManagerScript uim = UIManagerScript.Instance;

		// イベントハンドラを削除
		uim.RemoveEventHandler (eventIDRaceReady, OnRaceReady);
	}
}
