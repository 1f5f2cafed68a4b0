/*
 * Draws a debug-build-only IMGUI menu whose current screen is whichever method OnGUIFunction
 * holds. Awake restores the saved game server and opens the top screen, and buttons move between
 * screens by swapping the delegate. The top screen launches scenes, toggles debug flags, calls
 * native and notification functions and rescales the resolution. The other screens list test
 * scenes, show cache state or wipe saved data. The server screen switches
 * GARRIREXRacingServerPath.game within a fixed table and, through ChangeServerUrl, keeps each
 * server's user id and passphrase in one player-prefs JSON entry, so each server keeps its own
 * account.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.SceneManagement;
using System;

public class DebugMenuScript : MonoBehaviour
{
	#region ConnectServer

	/// <summary>
	/// Player-prefs key holding the JSON from ConnectServerSetting.Serialize; the save-data wipe
	/// keeps it, and the server screen's reset deletes only it.
	/// </summary>
	private const string ConnectServerSavePref = "GarrirexRacingConnectServer";

	/// <summary>
	/// Persisted server choice plus stored credentials for each server URL switched away from,
	/// round-tripped through JsonHelper.
	/// </summary>
	public class ConnectServerSetting 
	{
		/// <summary>
		/// URL chosen on the last switch; LoadServerSetting applies it only if it appears in
		/// connectServerArray.
		/// </summary>
		public string crrentGameServerurl;

		/// <summary>
		/// Keyed by game server URL; ChangeServerUrl writes the entry of the URL being left and
		/// reads the entry of the URL being entered.
		/// </summary>
		public Dictionary<string, ServerData> serverDataList = new Dictionary<string ,ServerData>();

		public class ServerData
		{
			public string gameServerUrl;
			public string userId;
			public string passphrase;
		}

		public static string Serialize (ConnectServerSetting s)
		{
			return JsonHelper.Serialize (s, false);
		}

		public static ConnectServerSetting Deserialize (string s)
		{
			return JsonHelper.Deserialize<ConnectServerSetting> (s);
		}
	}

	/// <summary>
	/// One selectable server: description is the button text, gameServerUrl is the value compared
	/// and assigned.
	/// </summary>
	public class ConnectServerGridElement 
	{
		public string description;
		public string gameServerUrl;

		public ConnectServerGridElement (string description, string gameServerUrl)
		{
			this.description = description;
			this.gameServerUrl = gameServerUrl;
		}
	}

	/// <summary>
	/// Order here is the button order and defines connectServerIndex; URLs are matched by exact
	/// string equality, so a saved or default URL that differs even by a trailing slash is not
	/// found.
	/// </summary>
	private ConnectServerGridElement[] connectServerArray = { 
        new ConnectServerGridElement ("Staging3", "https://staging-feature2.racing-dev.example/game_server/"), 
		new ConnectServerGridElement ("Staging2", "https://staging-feature1.racing-dev.example/game_server/"), 
        new ConnectServerGridElement ("Staging", "https://staging-master.racing-dev.example/game_server/"), 
        new ConnectServerGridElement("QA3", "https://qa-feature2.racing-dev.example/game_server/"), 
        new ConnectServerGridElement("QA2", "https://qa-feature1.racing-dev.example/game_server/"),
        new ConnectServerGridElement ("QA", "https://qa-master.racing-dev.example/game_server/"), 
        new ConnectServerGridElement ("PreProduction", "https://pre-production.racing-dev.example/game_server/"),
		new ConnectServerGridElement ("dev-a", "http://dev-a1.racing-dev.example/"),
		new ConnectServerGridElement ("dev-b", "http://dev-b1.racing-dev.example/"),
		new ConnectServerGridElement ("dev-c", "http://dev-c1.racing-dev.example/"),
		new ConnectServerGridElement ("dev-d", "http://dev-d1.racing-dev.example/"),
        new ConnectServerGridElement("production-test", "https://production-test.racing-dev.example/game_server/"),
	};

	/// <summary>
	/// Index into connectServerArray of the URL in use, or -1 when that URL is not in the table,
	/// which blocks switching on the server screen.
	/// </summary>
	private int connectServerIndex = -1;

    #endregion ConnectServer

    /// <summary>
    /// Restores the saved server before any OnGUI call, so the top screen already shows the
    /// selected URL.
    /// </summary>
    void Awake() { 
		LoadServerSetting ();
		OnGUIFunction = OnGUITop;
	}

	// Use this for initialization
	void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
    }

    private delegate void MenuOnGUI();

	/// <summary>
	/// Current screen; each screen method reassigns it to navigate, and the new screen is drawn
	/// from the next OnGUI call.
	/// </summary>
	private MenuOnGUI OnGUIFunction;//今描画しているsceneを格納する
    void OnGUI()
    {
		// Outside debug builds only a notice is drawn, so none of the screens or their actions can
		// be reached.
		if (Debug.isDebugBuild == false) {
			GUILayout.BeginVertical ();
			GUILayout.Label ("This scene is debug build only!");
			GUILayout.EndVertical ();
		} else {
			if (OnGUIFunction != null) {
				OnGUIFunction ();
			}
		}
	}

	void ReturnTop ()
	{
		OnGUIFunction = OnGUITop;
	}

    private void OnGUITop()
    {
		// Shared by the button rows below; the fixed 200 px width keeps those buttons equal.
		GUILayoutOption[] layoutOption = {
			GUILayout.MinHeight(100),
			GUILayout.MinWidth(200),
			GUILayout.MaxWidth(200),
		};

		// The area spans the whole screen, and the scroll view inside keeps the long list of
		// controls reachable on small displays.
		GUILayout.BeginArea (new Rect (0, 0, Screen.width, Screen.height)); 

        GUILayout.BeginHorizontal ();
        GUILayout.Label("GARRIREXRacing");
		GUILayout.Label(" BuildDate:"+GARRIREXRacingBuildInfomation.date);
		GUILayout.Label(" BuildUser:"+GARRIREXRacingBuildInfomation.buildUser);
		GUILayout.Label(" BuildProgile:"+GARRIREXRacingBuildInfomation.buildProfile);
		GUILayout.Label(" Region:"+GARRIREXRacingBuildInfomation.region);
        GUILayout.EndHorizontal ();

        GUILayout.BeginHorizontal ();
        GUILayout.Label("AppVersion:"+GARRIREXRacingBuildInfomation.bundleVersion);
		GUILayout.EndHorizontal ();

		GUILayout.BeginHorizontal ();
		GUILayout.Label ("GameServerUrl:" + GARRIREXRacingServerPath.game);
		GUILayout.EndHorizontal ();

		// scrolPosition is a field so the offset survives between frames; a local would reset on
		// every OnGUI call.
		scrolPosition = GUILayout.BeginScrollView (scrolPosition);

        GUILayout.BeginHorizontal ();
		{
			GUILayoutOption[] opt = {
				GUILayout.MinHeight(100),
				GUILayout.MinWidth(200),
			};
			if (GUILayout.Button ("ゲーム開始", opt)) {
	            SceneManager.LoadScene ("TitleLogo");
			}
			GUILayout.Space (20);
			if (GUILayout.Button ("デバッグ用シーン選択", opt)) {
				OnGUIFunction = OnGUIDebugScenes;
			}
		}
		GUILayout.EndHorizontal ();

		GUILayout.Space (20);

		GUILayout.BeginHorizontal ();
		if (GUILayout.Button ("ゲームサーバー接続先変更", layoutOption)) {
			OnGUIFunction = OnGUIConnectServer;
		}
		GUILayout.Space (15);
		if (GUILayout.Button ("キャッシュ情報確認", layoutOption)) {
			OnGUIFunction = OnGUICacheInfo;
		}
		GUILayout.Space (15);
		if (GUILayout.Button ("セーブデータ削除", layoutOption)) {
			OnGUIFunction = OnGUIDeleteSaveData;
		}
		GUILayout.Space (15);
		if (GUILayout.Button ("利用規約データ削除", layoutOption)) {
			OnGUIFunction = OnGUIDeleteToSdata;
		}
		GUILayout.EndHorizontal ();
		GUILayout.Space (15);

		// Only stored here; it is acted on in OnDisable.
		useDummyServer = GUILayout.Toggle (useDummyServer, "ダミーサーバー使用");

		GUILayout.Space (15);
		// Writes straight into the asset bundle path service every frame, so the flag follows the
		// toggle immediately.
		GARRIREXRacing.service.assetBundlePath.isDebugPathUsed = GUILayout.Toggle(GARRIREXRacing.service.assetBundlePath.isDebugPathUsed, "アセットバンドルをローカルから読む");
		
        GUILayout.Space(15);

        // Shown only in the editor; the value is copied to debugParameters only when that object
        // exists, otherwise the toggle changes just the local field.
        if(Application.isEditor == true)
        {
            GUILayout.Label("WebView:");
            webviewLocal = GUILayout.Toggle(webviewLocal, "LOCAL file");
            if (GARRIREXRacing.instance.debugParameters != null)
                GARRIREXRacing.instance.debugParameters.webviewUseEditorLocal = webviewLocal;
        }
        GUILayout.Space(15);

        GUILayout.BeginHorizontal ();

        if (GUILayout.Button("Crack check", layoutOption))
        {
            // The native check result is shown as a raw number in an alert.
            uint result = NativeLib.checkCrackStatus();
            NativeLib.showAlertDialog("crack checked", result.ToString(), "ok", null, null, null);
        }

		GUILayout.Space (15);
		if (GUILayout.Button ("Register remote notification", layoutOption))
        {
            // The registration id is read from the app manifest metadata under a fixed key before
            // registering.
            string notificationId = NativeLib.GetApplicationManifestMetaData("com.elrira.driftspirits.gcm.regid");
            NotificationHandler.RegisterRemoteNotification(notificationId);
        }

		GUILayout.Space (15);
		if (GUILayout.Button ("Unregister remote notification", layoutOption))
        {
            NotificationHandler.UnregisterRemoteNotification();
		}

		GUILayout.Space (15);
		if (GUILayout.Button ("Send local notification(1min)", layoutOption))
        {
            // Schedules a test notification 60 seconds ahead, matching the button's 1 min label.
            NotificationHandler.SendLocalNotification(60, "local notification test", "test test test test test test!", 0);
        }

		GUILayout.Space (15);
		if (GUILayout.Button ("Remove all local notification", layoutOption)) {
			NotificationHandler.CancelLocalNotification(0);
		}
		GUILayout.Space (15);

		GUILayout.EndHorizontal ();

		GUILayout.BeginHorizontal ();
		// Sets the title and body text of three notification kinds to fixed test strings.
		if (GUILayout.Button ("ローカル通知仮設定", layoutOption))
		{
			GARRIREXRacing.service.notificationService.SetMaxGasolineNotificationMessage("ドリスピ","ガソリンが最大までたまりました");
			GARRIREXRacing.service.notificationService.SetNextLoginBonusNotificationMessage("ドリスピ", "今ログインするとログインボーナスがもらえます");
			GARRIREXRacing.service.notificationService.SetNotLoginNotificationMessage("ドリスピ", "しばらくログインしてない");
		}
		GUILayout.EndHorizontal ();

		GUILayout.Label ("Resolution Ratio:" + resolutionRatio);

		GUILayout.BeginHorizontal ();
		// Each button scales the current screen size: at 1920x1080, 0.75x requests 1440x810, and
		// pressing 0.75x again then requests 1080x607 after int truncation of 607.5; fullscreen
		// mode is kept.
		if (GUILayout.Button ("1x", layoutOption)) {
			resolutionRatio = 1.0f;
			int width = (int)((float)Screen.width * resolutionRatio);
			int height = (int)((float)Screen.height * resolutionRatio);
			Screen.SetResolution (width, height, Screen.fullScreen);
		}
		if (GUILayout.Button ("0.75x", layoutOption)) {
			resolutionRatio = 0.75f;
			int width = (int)((float)Screen.width * resolutionRatio);
			int height = (int)((float)Screen.height * resolutionRatio);
			Screen.SetResolution (width, height, Screen.fullScreen);
		}
		if (GUILayout.Button ("0.5x", layoutOption)) {
			resolutionRatio = 0.5f;
			int width = (int)((float)Screen.width * resolutionRatio);
			int height = (int)((float)Screen.height * resolutionRatio);
			Screen.SetResolution (width, height, Screen.fullScreen);
		}
        GUILayout.EndHorizontal();

		GUILayout.FlexibleSpace ();

		GUILayout.EndScrollView ();

		GUILayout.EndArea ();
    }

	/// <summary>
	/// Lists test scenes in three columns; each button loads its scene by name, replacing the
	/// current scene.
	/// </summary>
	private void OnGUIDebugScenes()
	{
		GUILayoutOption[] layoutOption = {
			GUILayout.MinHeight(100),
			GUILayout.MinWidth(200),
		};
		if (GUILayout.Button ("トップメニューへ", layoutOption)) {
			ReturnTop ();
		}
		GUILayout.BeginVertical ();

		GUILayout.BeginHorizontal ();
		
		GUILayout.BeginVertical ();
		if (GUILayout.Button ("TestDrive", layoutOption))
		{
			SceneManager.LoadScene("TestDrive");
		}
		if (GUILayout.Button ("TestGarage", layoutOption))
		{
			SceneManager.LoadScene("TestGarage");
		}
		if (GUILayout.Button ("NetworkTest", layoutOption))
		{
			SceneManager.LoadScene("dev-e NetworkTest");
		}
		if (GUILayout.Button ("InGameStoreTest", layoutOption)) {
			SceneManager.LoadScene ("dev-e InGameStoreTest");
		}
		if (GUILayout.Button ("InstallTest", layoutOption))
		{
			SceneManager.LoadScene("dev-e AssetBundleInstallTest");
		}
		if (GUILayout.Button ("FacebookEventTest", layoutOption))
		{
			SceneManager.LoadScene("dev-e FacebookEventTest");
		}
		GUILayout.EndVertical ();

		GUILayout.BeginVertical ();
		if (GUILayout.Button ("AchievementTest", layoutOption))
		{
			SceneManager.LoadScene("dev-e AchievementTest");
		}
		if (GUILayout.Button ("NotificationTest", layoutOption))
		{
			SceneManager.LoadScene("dev-e NotificationTest");
		}
		if (GUILayout.Button ("AdvertiseTest", layoutOption))
		{
			SceneManager.LoadScene("dev-e AdvertiseTest");
		}
		if (GUILayout.Button("CloudBackupTest", layoutOption)) {
			SceneManager.LoadScene ("dev-e CloudBackupTest");
		}
		GUILayout.EndVertical ();

		GUILayout.BeginVertical ();
		if (GUILayout.Button ("Tapjoy Test", layoutOption))
		{
			SceneManager.LoadScene("TapjoyTest");
		}
		GUILayout.EndVertical ();

		GUILayout.EndHorizontal ();

		GUILayout.EndVertical ();
	}

	private void OnGUICacheInfo()
	{
		GUILayoutOption[] layoutOption = {
			GUILayout.MinHeight(100),
			GUILayout.MinWidth(200),
		};
		if (GUILayout.Button ("トップメニューへ", layoutOption)) {
			ReturnTop ();
		}
		GUILayout.Label ("CacheInfo");
		GUILayout.Label ("    Path:" + Application.temporaryCachePath);
		GUILayout.Label ("    SpaceFree:" + Caching.spaceFree.ToString ("X"));
		GUILayout.Label ("    SpaceOccupied:" + Caching.spaceOccupied);
		GUILayout.Label ("    MaximumAvailableDiskSpace:" + Caching.maximumAvailableDiskSpace);
		GUILayout.Label ("    ExpirationDelay:" + Caching.expirationDelay);
		GUILayout.Label ("    Enabled:" + Caching.enabled);
		GUILayout.Label ("    Ready:" + Caching.ready);
		GUILayout.Label ("    CleanResult:" + cacheCleanResult);
        // Stores CleanCache's boolean result so the CleanResult label above shows it from the next
        // frame on.
        if (GUILayout.Button("CacheClear", layoutOption))
        {
            cacheCleanResult = Caching.CleanCache();
        }
    }

	private void OnGUIDeleteSaveData()
	{
		GUILayoutOption[] layoutOption = {
			GUILayout.MinHeight(100),
			GUILayout.MinWidth(200),
		};
		GUILayout.Label ("セーブデータを消して大丈夫ですか？");
		GUILayout.BeginHorizontal ();
		if (GUILayout.Button ("はい", layoutOption)) {
            // The server-setting entry is read before DeleteAll and written back after it, so the
            // chosen server and per-server credentials survive the wipe; SaveData then persists
            // that.
            string save = GARRIREXRacing.service.playerPrefs.GetString(ConnectServerSavePref);

			GARRIREXRacing.service.playerPrefs.DeleteAll ();

            GARRIREXRacing.service.playerPrefs.SetString(ConnectServerSavePref, save);
            GARRIREXRacing.service.playerPrefs.SaveData ();

			// Terms-of-service state is reset, then local save data is deleted asynchronously; the
			// screen returns to the top only in the callback, whatever error that callback
			// reports.
			GARRIREXRacing.service.termsOfService.Init ();

            GARRIREXRacing.service.localSaveData.Request(new LocalSaveDataService.RequestContext(LocalSaveDataService.RequestType.Delete), (context, error) =>
            {
                OnGUIFunction = OnGUITop;
            });
        }
		if (GUILayout.Button ("いいえ", layoutOption)) {
			OnGUIFunction = OnGUITop;
		}
		GUILayout.EndHorizontal ();
	}

	private void OnGUIDeleteToSdata()
	{
		GUILayoutOption[] layoutOption = {
			GUILayout.MinHeight(100),
			GUILayout.MinWidth(200),
		};
		GUILayout.Label ("利用規約/年齢確認のセーブデータを削除します");
		GUILayout.BeginHorizontal ();
		if (GUILayout.Button ("はい", layoutOption)) {
			// Resets only the terms-of-service and age-check state; player prefs and local save
			// data are left untouched.
			GARRIREXRacing.service.termsOfService.Init ();
			OnGUIFunction = OnGUITop;
		}
		if (GUILayout.Button ("いいえ", layoutOption)) {
			OnGUIFunction = OnGUITop;
		}
		GUILayout.EndHorizontal ();
	}

	/// <summary>
	/// Starts from the current GARRIREXRacingServerPath.game and replaces it with the saved URL
	/// only if that URL is in connectServerArray.
	/// </summary>
	private void LoadServerSetting()
	{
		string usingServer = GARRIREXRacingServerPath.game;
		if (GARRIREXRacing.service.playerPrefs.HasKey (ConnectServerSavePref)) {
			// A corrupt or unreadable saved value is ignored, and the current path is kept.
			try {
				ConnectServerSetting sersetting = null;
				sersetting = ConnectServerSetting.Deserialize (GARRIREXRacing.service.playerPrefs.GetString (ConnectServerSavePref));
				if (sersetting != null) {
					foreach (ConnectServerGridElement server in connectServerArray) {
						if (sersetting.crrentGameServerurl == server.gameServerUrl) {
							usingServer = sersetting.crrentGameServerurl;
						}
					}
				}
			} catch (System.Exception) {
			}
		}

		// Reset first so a URL missing from the table leaves -1; for example, a default URL
		// outside the list yields -1 and the server screen then offers only its reset button.
		connectServerIndex = -1;
		for (int i = 0; i < connectServerArray.Length; i++) {
			if (usingServer == connectServerArray [i].gameServerUrl) {
				connectServerIndex = i;
				break;
			}
		}

		// The path is reassigned only on a match, so an unknown URL is left as it was.
		if (connectServerIndex >= 0) {
			GARRIREXRacingServerPath.game = usingServer;
        }
	}

	/// <summary>
	/// Called after the caller has already set the new path and index; it records the switch from
	/// beforeUrl to afterUrl in player prefs.
	/// </summary>
	private void ChangeServerUrl (string beforeUrl, string afterUrl)
	{
		ConnectServerSetting setting = null;
		if (GARRIREXRacing.service.playerPrefs.HasKey (ConnectServerSavePref)) {
			try {
				setting = ConnectServerSetting.Deserialize (GARRIREXRacing.service.playerPrefs.GetString (ConnectServerSavePref));
			} catch (System.Exception) {
			}
		}
		// Missing or undeserializable settings start from an empty record, which drops any
		// previously stored credentials.
		if (setting == null) {
			setting = new ConnectServerSetting ();
		}

		//LocalSaveDataServiceを新URLに変更するので、先にUserIdやpassを読み込んでおく
		setting.crrentGameServerurl = afterUrl;
		// Everything after this runs in the load callback, so the settings are written only once
		// the load completes.
		GARRIREXRacing.service.localSaveData.Request (new LocalSaveDataService.RequestContext (LocalSaveDataService.RequestType.Load), (loadResult, loadErr) => {
			string beforUserId = null;
			string beforPassphrase = null;
			// On load failure the old server's credentials are recorded as null, and a fresh data
			// object replaces the one that failed.
			if (loadErr == AsyncRequestError.None) {
				beforUserId = GARRIREXRacing.service.localSaveData.data.userID;
				beforPassphrase = GARRIREXRacing.service.localSaveData.data.passPhrase;
			} else {
				GARRIREXRacing.service.localSaveData.data = new LocalSaveDataService.Data ();
			}

			//今のサーバーの情報作成
			ConnectServerSetting.ServerData saveServerData = new ConnectServerSetting.ServerData ();
			// Reuses the existing entry object when there is one, so it is updated in place; the
			// Add below runs only for a new URL.
			if (setting.serverDataList.ContainsKey (beforeUrl)) {
				saveServerData = setting.serverDataList [beforeUrl];
			}
			saveServerData.gameServerUrl = beforeUrl;
			saveServerData.userId = beforUserId;
			saveServerData.passphrase = beforPassphrase;
			if (!setting.serverDataList.ContainsKey (beforeUrl)) {
				setting.serverDataList.Add (beforeUrl, saveServerData);
			}

			//接続先情報にあれば切り替え後のサーバーのユーザー情報を適用してローカルセーブ、なければローカルセーブのユーザー情報を削除する
			if (setting.serverDataList.ContainsKey (afterUrl)) {
				// Known target: its stored id and passphrase are saved as local data, and data is
				// set to null once the save callback runs.
				GARRIREXRacing.service.localSaveData.data.userID = setting.serverDataList [afterUrl].userId;
				GARRIREXRacing.service.localSaveData.data.passPhrase = setting.serverDataList [afterUrl].passphrase;
				GARRIREXRacing.service.localSaveData.Request (new LocalSaveDataService.RequestContext (LocalSaveDataService.RequestType.Save), (saveResult, saveError) => {
					GARRIREXRacing.service.localSaveData.data = null;
				});
			} else {
                // Unknown target: data is set to null without issuing a save.
                GARRIREXRacing.service.localSaveData.data = null;
            }
			
			//接続先情報保存
			GARRIREXRacing.service.playerPrefs.SetString (ConnectServerSavePref, ConnectServerSetting.Serialize (setting));
			// The setting, with its updated serverDataList and new current URL, is persisted
			// whichever branch ran.
			GARRIREXRacing.service.playerPrefs.SaveData ();
		});
	}

	/// <summary>
	/// Lists the servers when connectServerIndex is valid; otherwise it offers only a reset.
	/// </summary>
	private void OnGUIConnectServer()
	{
		GUILayoutOption[] layoutOption = {
			GUILayout.MinHeight(100),
			GUILayout.MinWidth(200),
		};
		if (GUILayout.Button ("トップメニューへ", layoutOption)) {
			ReturnTop ();
		}
		if (connectServerIndex < 0) {
			GUILayout.Space (15);
			GUILayout.Label ("切り替えサポート外のアドレスが初期アドレスになっているため切り替えできません");
			if (GUILayout.Button ("切り替えセーブデータを初期化する(セーブされてるユーザーデータも消えます)", layoutOption)) {
                // Deleting the key and reloading makes LoadServerSetting fall back to the current
                // path; if that path is still not in the table, the index stays -1.
                GARRIREXRacing.service.playerPrefs.DeleteKey (ConnectServerSavePref);
				LoadServerSetting();
			}
		} else {
			GUILayout.Space (15);
			connectServerScroll = GUILayout.BeginScrollView (connectServerScroll);
			for (int i = 0; i < connectServerArray.Length; i++) {
				GUILayout.BeginHorizontal ();
				if (GUILayout.Button (connectServerArray [i].description, layoutOption)) {
					// beforeUrl is read before the index changes; clicking the current server
					// still runs ChangeServerUrl with equal URLs.
					string beforeUrl = connectServerArray [connectServerIndex].gameServerUrl;
					string afterUrl = connectServerArray [i].gameServerUrl;
					connectServerIndex = i;

                    // The global path changes at once, while ChangeServerUrl's prefs update waits
                    // for the async load.
                    GARRIREXRacingServerPath.game = afterUrl;

					ChangeServerUrl (beforeUrl, afterUrl);
				}
				// Marks the row whose index is current.
				if (connectServerIndex == i) {
					GUILayout.Label ("←いまココに接続中");
				}
				GUILayout.EndHorizontal ();
			}
			GUILayout.EndScrollView ();
		}
	}

	//仮でDummyServerを利用できるようにする
	private bool useDummyServer;

    //ResolutionRatio
    private float resolutionRatio = 1.0f;

    //WebView
    private bool webviewLocal = true;

    //キャッシュクリア
    private bool cacheCleanResult;

	/// <summary>
	/// Acts only if the toggle is on at the moment of disabling: a dummy component is added to the
	/// game instance's object and assigned as bsConnection.
	/// </summary>
	void OnDisable()
	{
		//DebugMenuが無効になったときに、DummyServerが有効になってたらBsConnectionDummyServiceをAddComponentしておく
		if (useDummyServer) {
            GARRIREXRacing.service.bsConnection = GARRIREXRacing.instance.gameObject.AddComponent<BsConnectionDummyService> ();
		}
	}

	/// <summary>
	/// Scroll offset for the top screen, kept across frames.
	/// </summary>
	private Vector2 scrolPosition = Vector2.zero;

	/// <summary>
	/// Scroll offset for the server list, kept across frames.
	/// </summary>
	private Vector2 connectServerScroll = Vector2.zero;
}
