/*
 * Shows the achievements screen when the WebView asks for it. If the achievement service is
 * already authenticated, the screen opens at once; otherwise the code authenticates first and
 * opens the screen only if that succeeds. Both paths report back to the page through
 * webController: NextPage once the screen is shown, ErrorPage on any failure. The handler is
 * registered and removed under a single event ID through UIManagerScript.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AchievementService.Protocol;

public class HCAchievementUIScript : htmlControllerBase {
	// カテゴリ：WebView→ネイティブ
	// メソッド：OnShow 
	private const string eventIDShow = "OnShowAchievementUI";

	//----------------------------------------
	// イベントハンドラ(WebView→ネイティブ)
	//----------------------------------------
	// 実績/リーダーボード一覧通知イベントハンドラ
	private void OnShow(IDictionary<string, object> args)
	{
		// 共通要素解析
		OnUIEventHandlerBase(args, true);

		// 認証できているかチェック
		if (GARRIREXRacing.service.achievementService.authenticated) {
			// 認証済みの場合は画面表示
			ShowAchievementUI();
		} else {
			// 未認証の場合はログインを試みる
			AchievementLogin();
		}
	}

	// ログイン
	private void AchievementLogin() {
		Authenticate.Request request = new Authenticate.Request();

		GARRIREXRacing.service.achievementService.Authenticate(request,
				(Authenticate.Response response, AsyncRequestError err) =>
				{
					// Login counts as successful only when the call returns SUCCESS and the
					// response's result flag is true. If either check fails, the error page is
					// shown instead.
					if( err == AsyncRequestError.SUCCESS  && response.result ){
						// すでにGoogle Play Gamesのサインアウト中にならなくなったとする
						OutGamePlayerPrefs.googleServiceSignout = false;

						//ログインに成功したので画面表示
						ShowAchievementUI();
					}
					else{
						// エラー表示
						webController.ErrorPage(null);
					}
				}
		);

	}

	// 画面表示
	private void ShowAchievementUI() {
		ShowAchievementsUI.Request request = new ShowAchievementsUI.Request ();

		GARRIREXRacing.service.achievementService.ShowAchievementsUI(request,
				(ShowAchievementsUI.Response response, AsyncRequestError err) =>
				{
					// Only the error code decides the outcome here; the response content is not
					// read.
					if( err == AsyncRequestError.SUCCESS ){
						// 画面表示成功
						webController.NextPage(null);
					}
					else{
						// エラー表示
						webController.ErrorPage(null);
					}
				}
		);
	}
	
	//---------------------------
	// オーバーライド
	//---------------------------
	// イベントハンドラを追加する
	public override void AddEventHandler(){
		// UIManager参照を取得
		UIManagerScript uim = UIManagerScript.Instance;

		// イベントハンドラを追加
		uim.AddEventHandler (eventIDShow, OnShow);
	}
	// イベントハンドラを削除する
	public override void RemoveEventHandler(){
		// UIManager参照を取得
		UIManagerScript uim = UIManagerScript.Instance;

		// イベントハンドラを削除
		uim.RemoveEventHandler (eventIDShow, OnShow);
	}
}
