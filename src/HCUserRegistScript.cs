/*
 * Registers a new user from a nickname entered in the WebView. The nickname is Base64-decoded and
 * checked locally. The page then moves on while UsersRegister sends a provisional registration.
 * Its verify ID is polled with UsersVerify until the server reports Success, after which the user
 * ID and passphrase are saved locally and a Login request is sent. The acceptNext flag links this
 * to the waiting page: OnWaitUserRegist sets it after waitMinSec, and the page change after login
 * waits in a coroutine until it is set. Nickname errors show a dialog and then the error page;
 * other request errors go to the title page unless a maintenance page applies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JalvoDex.Protocol;

// ユーザ登録シーン制御
public class HCUserRegistScript : htmlControllerBase {
	// カテゴリ：WebView→ネイティブ
	// メソッド：OnUserRegist 
	private const string eventIDUserRegist = "OnUserRegist";
	// メソッド：OnWaitUserRegist 
    private const string eventIDWaitUserRegist = "OnWaitUserRegist";
    // ニックネームの最大長
    private const int MaxNicknameLength = 10;
    // usersVerifyの開始インターバル
    private const float timeVerifyStart = 2.0f;
    // usersVerifyのリトライ間隔
    private const float timeVerifyInterval = 2.5f;


    // 最小待機時間
	[SerializeField]
	private float waitMinSec = 2.0f;

	// 同期フラグ
	private bool acceptNext = false;



	//----------------------------------------
	// イベントハンドラ(WebView→ネイティブ)
	//----------------------------------------
	// ユーザ登録通知イベントハンドラ
	private void OnUserRegist(IDictionary<string, object> args)
	{
		// 共通要素解析
		OnUIEventHandlerBase(args, true);

		string nickname;
		try
		{
			ParseStringErrCodes errCodes;
			errCodes.KeyNotFound = WebViewErrorCode.UserRegistNicknameNotFound;
			errCodes.InvalidCast = WebViewErrorCode.UserRegistNicknameInvalidCast;
			nickname = ParseString(args, "nickname", errCodes, true);
		}
		catch (System.Exception)
		{
			// If the nickname cannot be read, the handler ends here with no dialog of its own.
			return;
		}


		// Base64をデコード
		nickname = CheckString.DecodeBase64 (nickname);

		// クライアントチェックで登録情報が異常か確認

		// nullか全角スペースか確認
		if (CheckString.IsNullOrWhiteSpace (nickname)) {
			// A nickname of only whitespace is reported with the same zero-length code as an empty
			// one.
			showNicknameErrorDialog (WebViewErrorCode.UserRegistNicknameLengthZero);
			return;
		}

        // 半角チェック
        if (CheckString.IsInvalidString (nickname)) {
			showNicknameErrorDialog (WebViewErrorCode.UserRegistNicknameInvalidText);
            return;
		}
			
		// 文字数が1〜10文字か
		int length = nickname.Length;
		// Length is string.Length, counted in UTF-16 code units. For example, a 10-character name
		// passes, while an 11-character name gets the length-over dialog.
		if (length > 0) {
			if (length <= MaxNicknameLength) {
				// 画面遷移
				acceptNext = false;
				// acceptNext is cleared before the waiting page opens, so a flag left over from an
				// earlier wait cannot release the later page change early. Registration starts
				// only after the page change.
				webController.NextPage (null);

				//ユーザ名仮登録要求開始
				requestUsersRegister(nickname);
			}
			else {
				// エラーダイアログを表示
				showNicknameErrorDialog (WebViewErrorCode.UserRegistNicknameLengthOver);
			}
		}
		else {
			// エラーダイアログを表示
			showNicknameErrorDialog (WebViewErrorCode.UserRegistNicknameLengthZero);
		}
	}
	// 待機イベントハンドラ
	private void OnWaitUserRegist(IDictionary<string, object> args)
	{
		// 共通要素解析
        OnUIEventHandlerBase(args, false);

		// 一定時間待機したら アバター選択シーンへ
		startDelayExec (waitMinSec,()=> {
			// This only sets the flag; the actual page change happens in callbackLoginPacket once
			// login succeeds.
			acceptNext = true;
		});
	}
	

	//----------------------------------------
	// APIリクエスト
	//----------------------------------------
	// ユーザ名仮登録要求
	private void requestUsersRegister(string nickname) {
		JalvoDex.Protocol.UsersRegister.Request request = new JalvoDex.Protocol.UsersRegister.Request();
		request.name = nickname;

		// 送信中画面を開き、変換後にプロトコルを送信 
		openSendPacket<JalvoDex.Protocol.UsersRegister.Request>(request, sendUsersRegisterPacket);
	}
	// プロトコル送信
	private void sendUsersRegisterPacket(JalvoDex.Protocol.UsersRegister.Request request)
	{
		// The callback closes the sending screen for every outcome. On success, UsersVerify starts
		// after timeVerifyStart, 2 seconds, with the returned verify ID. A name error from the
		// server is shown with the length-over code.
		GARRIREXRacing.service.bsConnection.UsersRegister(request, callbackUsersRegistPacket);
	}
	// 通信結果処理
	private void callbackUsersRegistPacket(JalvoDex.Protocol.UsersRegister.Response response, AsyncRequestError err)
	{
		// 通信中画面を閉じる
		closeSendPacket();

		// プロトコル送信成功
		if(err == AsyncRequestError.SUCCESS)
		{
			//何秒かディレイさせる
			startDelayExec (timeVerifyStart, () => {
				//ユーザ名本登録開始
				requestUsersVerify (response.verifyId);
			});
		}
		else if (err == AsyncRequestError.APP_USER_NAME_ERROR) {
			//ユーザ名のチェック
			// エラーダイアログを表示
			showNicknameErrorDialog (WebViewErrorCode.UserRegistNicknameLengthOver);
		}
		// プロトコル送信失敗
		else
		{
			//その他エラー
			errorUserRegistRequest (err);
		}
	}
	// ユーザ名本登録要求
	private void requestUsersVerify(string verifyid) {
		JalvoDex.Protocol.UsersVerify.Request request = new JalvoDex.Protocol.UsersVerify.Request();
		request.verifyId = verifyid;
		// Country and bank ID come from NativeLib and are sent again with Login.
		request.country = NativeLib.getCountryCode();
        request.bank_id = NativeLib.getBankID();

        // 送信中画面を開き、変換後にプロトコルを送信 
        openSendPacket<JalvoDex.Protocol.UsersVerify.Request>(request, sendUsersVerifyPacket);
	}
	// プロトコル送信
	private void sendUsersVerifyPacket(JalvoDex.Protocol.UsersVerify.Request request)
	{
		// recordCurrentTime is called right before the request goes out; the retry path in the
		// callback uses startRecordDelayExec with timeVerifyInterval.
		recordCurrentTime ();
		GARRIREXRacing.service.bsConnection.UsersVerify(request, callbackUsersVerifyPacket);
	}
	// 通信結果処理
	private void callbackUsersVerifyPacket(JalvoDex.Protocol.UsersVerify.Response response, AsyncRequestError err)
	{
		// プロトコル送信成功
		if(err == AsyncRequestError.SUCCESS)
		{
			// A call that succeeds but returns a status other than Success is not treated as a
			// failure. The sending screen stays open and a retry is scheduled after
			// timeVerifyInterval, 2.5 seconds.
			if (response.status == UsersVerify.Response.Status.Success) {
				//確認OKなのでリクエスト終了
				// 通信中画面を閉じる
				closeSendPacket();

				//データの更新
				requestSaveData (response.userId, response.passphrase);
			} else {
				//確認できていないのでディレイして何回かチェックする
				startRecordDelayExec (timeVerifyInterval, retrySendPacket);
			}
		}
		// プロトコル送信失敗
		else
		{
			// 通信中画面を閉じる
			closeSendPacket();

			// A duplicate or NG-word error from the server is shown as a nickname error; the
			// sending screen has already been closed for every failure.
			if (err == AsyncRequestError.APP_USER_DUPLICATION_TEXT_ERROR) {
				// エラーダイアログを表示
				showNicknameErrorDialog (WebViewErrorCode.UserRegistNicknameNGWord);
			} else {
				//その他エラー
				errorUserRegistRequest (err);
			}
		}
	}
	// データ初期化
	private void requestSaveData(string userid, string pass)
	{
		LocalSaveDataService saveService = GARRIREXRacing.service.localSaveData;
		// The IDs are written into the save data before the save request runs, so that save
		// includes them.
		saveService.data.userID = userid;
		saveService.data.passPhrase = pass;

		saveService.Request(
			new LocalSaveDataService.RequestContext(LocalSaveDataService.RequestType.Save),
			(LocalSaveDataService.ResultContext result, AsyncRequestError err) =>
			{
				if(err != AsyncRequestError.SUCCESS)
				{
					// If the save fails, the user ID is cleared again, while the passphrase stays
					// set in memory.
					saveService.data.userID = null;
					errorUserRegistRequest(err);
					return;
				}
				// Login uses the values passed in rather than reading the save data back.
				requestLogin(userid, pass);
			});
	}
	//ログインAPI リクエスト
	private void requestLogin(string userid, string passPhrase)
	{
		JalvoDex.Protocol.Login.Request request = new JalvoDex.Protocol.Login.Request();
		request.user_id = userid;
		request.passphrase = passPhrase;
		request.reference = GARRIREXRacing.instance.playerData;
		// The request is passed by ref, so setupCrackStatus can change its fields before it is
		// sent.
		HCTitleScript.setupCrackStatus (ref request);
		request.crashReports = GARRIREXRacing.instance.GetAndRemoveCrashReports ();
		request.country = NativeLib.getCountryCode ();
        request.bank_id = NativeLib.getBankID();

        openSendPacket<JalvoDex.Protocol.Login.Request>(request, sendLoginPacket);
	}
	//ログインAPI 送信
	private void sendLoginPacket(JalvoDex.Protocol.Login.Request request)
	{
		GARRIREXRacing.service.bsConnection.Login(request, callbackLoginPacket);
	}
	//ログインAPI コールバック
	private void callbackLoginPacket(JalvoDex.Protocol.Login.Response response, AsyncRequestError err)
	{
		if (err == AsyncRequestError.SUCCESS) {
			//ログインに成功したので送信中画面を閉じる
			closeSendPacket();

			// アバター選択シーンに画面遷移
			StartCoroutine (waitAcceptNext (() => {
				// The login flag and the page change wait for acceptNext, so the waiting page
				// stays up for at least waitMinSec even when login finishes sooner.
				webController.Login = true;
				webController.NextPage (null);
			}));

			//広告を送信する
			GARRIREXRacing.service.advertiseService.SendLogin();
            webController.InitVideoAds();
        } else {
			//ログイン失敗なので送信中画面をエラー画面に切り替える
			handleRequestError(err, null);
		}
	}



	// ニックネーム不正エラーダイアログ
	private void showNicknameErrorDialog(WebViewErrorCode err)
	{
		webController.ShowWebViewErrorDialog(err, (ErrorDialogService.ButtonResult btn)=>{
			// Whichever button is pressed, the error page follows the dialog.
			webController.ErrorPage(null);
		});
	}
	//ブリッジ通信エラーが起こったら、タイトルへ行く（簡易対応）
	private void errorUserRegistRequest(AsyncRequestError err)
	{
		// エラーダイアログを表示
		webController.ShowAsyncRequestErrorDialog(err, (ErrorDialogService.ButtonResult btn) => {
			// The title page is shown only when CheckMaintenancePage returns false for this error.
			if (!CheckMaintenancePage(err))
			{
				webController.TitlePage();
			}
		});
	}
	// 遷移許可が出るまで待機する
	private IEnumerator waitAcceptNext(System.Action action)
	{
		// Checks once per frame; if acceptNext never becomes true, the action never runs.
		while (!acceptNext) {
			yield return null;
		}
		action ();
	}

	//---------------------------
	// オーバーライド
	//---------------------------
	// イベントハンドラを追加する
	public override void AddEventHandler(){
		// UIManager参照を取得
		UIManagerScript uim = UIManagerScript.Instance;

		// イベントハンドラを追加
		uim.AddEventHandler (eventIDUserRegist, OnUserRegist);
		// The waiting event has to be registered as well, or acceptNext is never set and the
		// post-login page change never happens.
		uim.AddEventHandler (eventIDWaitUserRegist, OnWaitUserRegist);
	}
	// イベントハンドラを削除する
	public override void RemoveEventHandler(){
		// UIManager参照を取得
		UIManagerScript uim = UIManagerScript.Instance;

		// イベントハンドラを削除
		uim.RemoveEventHandler (eventIDUserRegist, OnUserRegist);
		uim.RemoveEventHandler (eventIDWaitUserRegist, OnWaitUserRegist);
	}
}
