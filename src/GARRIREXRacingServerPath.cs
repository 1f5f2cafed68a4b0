/*
 * Keeps the content-delivery, web-view, game-server and maintenance-page bases as static strings.
 * assetBundle and webView join a base and a subdirectory on every read.
 */
using UnityEngine;

// 配信サーバや、ゲームサーバのパスをまとめている
// アセットバンドルのパスは直接FactoryServiceに書いている
public static class GARRIREXRacingServerPath {
	
	// バンドルベース
	public static string assetBundleBase = "http://cdn.example/bundles/";

	// 配布用ルート
	public static string assetBundleSubDir = "N9jUi5tm";
	
	// 配信用パス
	public static string assetBundle {
		get {
			return assetBundleBase + assetBundleSubDir;
		}
	}

	// ゲーム開始以降
	// 配信場所をWebViewベースに変更したもの
	
	// WebViewベース
	public static string webViewBase = "http://cdn.example/bundles/";
	
	// 配布用ルート
	public static string webViewSubDir = "d0e9663e24f43e384b0a440df8025e07c42d6fed/";
	public static string viewHackSubDir;
	
	// 配信用パス
	public static string webView {
		get {
			// Any non-null viewHackSubDir replaces webViewSubDir, and an empty string still counts
			// as set.
			if (viewHackSubDir != null) {
				return webViewBase + viewHackSubDir;
			}
			return webViewBase + webViewSubDir;
		}
	}
	
	// ゲームサーバ
	public static string game = "https://game.example/game_server/";

	// メンテナンスページ
	public static string maintenanceView = "http://maintenance.example/html/";

}
