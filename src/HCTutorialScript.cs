/*
 * Drives the tutorial pages in the WebView: starting the tutorial, then choosing an initial avatar
 * and an initial car. Five WebView events are handled. The list events fetch the choices from the
 * server and pass them to the next page as JSON. The register events read the chosen ID from the
 * event arguments and send the selection. Every server call follows the same pattern:
 * openSendPacket, a send method, then a callback that closes the sending screen and calls NextPage
 * on success or handleRequestError on failure. OnEnable and OnDisable call
 * AddAllEventHandlersInChildren and RemoveAllEventHandlersInChildren.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JalvoDex.Protocol;

// チュートリアルシーン制御
public class HCTutorialScript : htmlControllerBase {
	// カテゴリ：WebView→ネイティブ
	// メソッド：OnStartTutorial 
	private const string eventIDStartTutorial = "OnStartTutorialPage";
	// メソッド：OnAvatarList 
	private const string eventIDAvatarList = "OnStartAvatarList";
	// メソッド：OnAvatarRegist 
	private const string eventIDAvatarRegist = "OnStartAvatarRegist";
	// メソッド：OnCarList 
	private const string eventIDCarList = "OnStartCarList";
	// メソッド：OnCarRegist 
	private const string eventIDCarRegist = "OnStartCarRegist";


    // デバッグ用
	// 開始フェーズ（デバッグ用）
	[HideInInspector]
	public int startPhase = -1;
    
	// デモ用シナリオID 3戦目(踏切イベント実行可能レース)
	[SerializeField]
	private string scenarioIdDemo3 = null;
    



	//----------------------------------------
	// イベントハンドラ(WebView→ネイティブ)
	//----------------------------------------
	// チュートリアル開始通知イベントハンドラ
	private void OnStartTutorial(IDictionary<string, object> args)
	{
		// 共通要素解析
		OnUIEventHandlerBase(args, true);

		// シーンにリクエスト情報格納
		webController.SetInReview(GARRIREXRacing.instance.inReview);

		// BGMを再生する
		// 動画チュートリアル以降からBGM再生
		if(startPhase < 20)
		{
			// With the default startPhase of -1 the menu BGM is played; phases of 20 or more skip
			// it here.
			webController.PlayBGM(WebController.BGM.MenuBattle);
		}

        // The start phase reaches the page as JSON text; the default of -1 gives {'scene':-1}. It
        // is built by string concatenation with single quotes as written.
        string json = "{'scene':" + startPhase + "}";
        webController.NextPage(json);
	}
	// アバター一覧イベントハンドラ
	private void OnAvatarList(IDictionary<string, object> args)
	{
		// 共通要素解析
		OnUIEventHandlerBase(args, true);

		// This only requests the avatar choices; the list reaches the page later, in
		// callbackGetInitAvatarPacket.
		requestGetInitAvatar();
	}
	// アバター選択イベントハンドラ
	private void OnAvatarRegist(IDictionary<string, object> args)
	{
		// 共通要素解析
		OnUIEventHandlerBase(args, true);

		int avatarid;
		try
		{
			ParseIntErrorCodes errCodes;
			// These codes choose which WebView error is reported for a missing key, a value of the
			// wrong type, or a number that overflows an int.
			errCodes.KeyNotFound = WebViewErrorCode.StartAvatarRegistSelectIDNotFound;
			errCodes.InvalidCast = WebViewErrorCode.StartAvatarRegistSelectIDInvalidCast;
			errCodes.Overflow    = WebViewErrorCode.StartAvatarRegistSelectIDOverflow;
			avatarid = ParseInt(args, "select_avatar_id", errCodes, true);
		}
		catch (System.Exception)
		{
			// If the ID cannot be parsed, the handler ends without sending any request; the caught
			// exception is not examined here.
			return;
		}

		//任意のFacebookユーザIDが必要なので取得に失敗しても処理を止めない
		string facebookId = null;
		// The return value is not checked, so the selection is sent even when no Facebook ID could
		// be read.
		this.TryParseString (args, "facebook_user_id", null, out facebookId);

		// The Facebook ID may be null here, and it is passed on to the request unchanged.
		requestSelectInitAvatar(avatarid, facebookId);
	}
	// 車一覧イベントハンドラ
	private void OnCarList(IDictionary<string, object> args)
	{
		// 共通要素解析
		OnUIEventHandlerBase(args, true);

		requestGetInitCar();
	}
	// 車選択イベントハンドラ
	private void OnCarRegist(IDictionary<string, object> args)
	{
		// 共通要素解析
		OnUIEventHandlerBase(args, true);

		int selectid;
		try
		{
			ParseIntErrorCodes errCodes;
			errCodes.KeyNotFound = WebViewErrorCode.StartCarRegistSelectIDNotFound;
			errCodes.InvalidCast = WebViewErrorCode.StartCarRegistSelectIDInvalidCast;
			errCodes.Overflow    = WebViewErrorCode.StartCarRegistSelectIDOverflow;
			// Same parsing as for the avatar selection, using the select_car_id key and the
			// car-specific error codes.
			selectid = ParseInt(args, "select_car_id", errCodes, true);
		}
		catch (System.Exception)
		{
			// If the ID cannot be parsed, no car selection is sent.
			return;
		}

		requestSelectInitCar(selectid);
	}



	//----------------------------------------
	// APIリクエスト
	//----------------------------------------
	// アバター選択リクエストA
	private void requestGetInitAvatar()
	{
		JalvoDex.Protocol.TutorialGetInitAvatar.Request request = new JalvoDex.Protocol.TutorialGetInitAvatar.Request();
		// Each tutorial request carries the shared player data object as its reference.
		request.reference = GARRIREXRacing.instance.playerData;

		// 送信中画面を開き、変換後にプロトコルを送信
		openSendPacket<JalvoDex.Protocol.TutorialGetInitAvatar.Request>(request, sendGetInitAvatarPacket);
	}
	// アバター選択リクエストA 送信
	private void sendGetInitAvatarPacket(JalvoDex.Protocol.TutorialGetInitAvatar.Request request)
	{
		GARRIREXRacing.service.bsConnection.TutorialGetInitAvatar(request, callbackGetInitAvatarPacket);
	}
	// アバター選択リクエストA 受信
	private void callbackGetInitAvatarPacket(JalvoDex.Protocol.TutorialGetInitAvatar.Response response, AsyncRequestError err)
	{
		// パケット送信成功
		if(err == AsyncRequestError.SUCCESS)
		{
			closeSendPacket();

			// The avatar page JSON is built from both the current player data and the server
			// response.
			string json = ViewJson.Converter.ToTutorialInitAvatar(GARRIREXRacing.instance.playerData, response);
            webController.NextPage(json);
		}
		// パケット送信失敗
		else
		{
			// エラー処理
			handleRequestError(err, null);
		}
	}
	// アバター選択リクエストB
	private void requestSelectInitAvatar(int avatarid, string fbid)
	{
		JalvoDex.Protocol.TutorialSelectInitAvatar.Request request = new JalvoDex.Protocol.TutorialSelectInitAvatar.Request();
		request.avatarId = avatarid;
		request.facebookUserId = fbid;
		request.reference = GARRIREXRacing.instance.playerData;

		// 送信中画面を開き、変換後にプロトコルを送信
		openSendPacket<JalvoDex.Protocol.TutorialSelectInitAvatar.Request>(request, sendSelectInitAvatarPacket);
	}
	// アバター選択リクエストB 送信
	private void sendSelectInitAvatarPacket(JalvoDex.Protocol.TutorialSelectInitAvatar.Request request)
	{
		GARRIREXRacing.service.bsConnection.TutorialSelectInitAvatar(request, callbackSelectInitAvatarPacket);
	}
	// アバター選択リクエストB 受信
	private void callbackSelectInitAvatarPacket(JalvoDex.Protocol.TutorialSelectInitAvatar.Response response, AsyncRequestError err)
	{
		// パケット送信成功
		if(err == AsyncRequestError.SUCCESS)
		{
			closeSendPacket();

            // After the avatar is registered, the next page gets no data, only the page change.
            webController.NextPage(null);
		}
		// パケット送信失敗
		else
		{
			// エラー処理
			handleRequestError(err, null);
		}
	}
	
	// 車選択リクエストA
	private void requestGetInitCar()
	{
		JalvoDex.Protocol.TutorialGetInitCar.Request request = new JalvoDex.Protocol.TutorialGetInitCar.Request();
		request.reference = GARRIREXRacing.instance.playerData;

		// 送信中画面を開き、変換後にプロトコルを送信
		openSendPacket<JalvoDex.Protocol.TutorialGetInitCar.Request>(request, sendGetInitCarPacket);
	}
	// 車選択リクエストA 送信
	private void sendGetInitCarPacket(JalvoDex.Protocol.TutorialGetInitCar.Request request)
	{
		GARRIREXRacing.service.bsConnection.TutorialGetInitCar(request, callbackGetInitCarPacket);
	}
	// 車選択リクエストA 受信
	private void callbackGetInitCarPacket(JalvoDex.Protocol.TutorialGetInitCar.Response response, AsyncRequestError err)
	{
		// パケット送信成功
		if(err == AsyncRequestError.SUCCESS)
		{
			closeSendPacket();

			// The car page JSON is built from the player data and the response, in the same way as
			// the avatar list.
			string json = ViewJson.Converter.ToTutorialInitCar(GARRIREXRacing.instance.playerData, response);
            webController.NextPage(json);
		}
		// パケット送信失敗
		else
		{
			// エラー処理
			handleRequestError(err, null);
		}
	}
	// 車選択リクエストB
	private void requestSelectInitCar(int carid)
	{
		JalvoDex.Protocol.TutorialSelectInitCar.Request request = new JalvoDex.Protocol.TutorialSelectInitCar.Request();
		request.carId = carid;
		request.reference = GARRIREXRacing.instance.playerData;

		// 送信中画面を開き、変換後にプロトコルを送信
		openSendPacket<JalvoDex.Protocol.TutorialSelectInitCar.Request>(request, sendSelectInitCarPacket);
	}
	// 車選択リクエストB 送信
	private void sendSelectInitCarPacket(JalvoDex.Protocol.TutorialSelectInitCar.Request request)
	{
		GARRIREXRacing.service.bsConnection.TutorialSelectInitCar(request, callbackSelectInitCarPacket);
	}
	// 車選択リクエストB 受信
	private void callbackSelectInitCarPacket(JalvoDex.Protocol.TutorialSelectInitCar.Response response, AsyncRequestError err)
	{
		// パケット送信成功
		if(err == AsyncRequestError.SUCCESS)
		{
			closeSendPacket();

            // After the car is registered, the next page gets no data, only the page change.
            webController.NextPage(null);
		}
		// パケット送信失敗
		else
		{
			// エラー処理
			handleRequestError(err, null);
		}
	}



	//---------------------------
	// Unity 
	//---------------------------
	private void OnEnable(){
		// Handlers are attached on enable and removed on disable, so they are active only while
		// this object is enabled.
		AddAllEventHandlersInChildren ();
	}

	private void OnDisable(){
		RemoveAllEventHandlersInChildren ();
	}

	// イベントハンドラを追加する
	public override void AddEventHandler(){
		// UIManager参照を取得
		UIManagerScript uim = UIManagerScript.Instance;

		// イベントハンドラを追加
		uim.AddEventHandler (eventIDStartTutorial, OnStartTutorial);
		// Each event ID added here has a matching removal in RemoveEventHandler, so a new event
		// needs entries in both places.
		uim.AddEventHandler (eventIDAvatarList, OnAvatarList);
		uim.AddEventHandler (eventIDAvatarRegist, OnAvatarRegist);
		uim.AddEventHandler (eventIDCarList, OnCarList);
		uim.AddEventHandler (eventIDCarRegist, OnCarRegist);
	}
	// イベントハンドラを削除する
	public override void RemoveEventHandler(){
		// UIManager参照を取得
		UIManagerScript uim = UIManagerScript.Instance;

		// イベントハンドラを削除
		uim.RemoveEventHandler (eventIDStartTutorial, OnStartTutorial);
		// Removal mirrors the additions one for one, by the same event IDs and methods.
		uim.RemoveEventHandler (eventIDAvatarList, OnAvatarList);
		uim.RemoveEventHandler (eventIDAvatarRegist, OnAvatarRegist);
		uim.RemoveEventHandler (eventIDCarList, OnCarList);
		uim.RemoveEventHandler (eventIDCarRegist, OnCarRegist);
	}
}
