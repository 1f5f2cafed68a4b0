// Debug build: the debug menu, the old debug main menu and the test scenes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test drives a Game host with typed commands and checks the lines it prints, or the objects
/// and the dummy server's data behind them. Tests that need save data across two runs share
/// keptSave.
/// </summary>
public class DebugTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance of the class for each test, so each test gets its own temporary
	/// save folder. Two Game runs within one test see each other's data, but separate tests do not.
	/// </summary>
	readonly string keptSave = Path.Combine(Path.GetTempPath(), "garrirex-debug-" + Guid.NewGuid().ToString("N"));

	public void Dispose()
	{
		// The folder exists only if a run used it. Deleting recursively removes the cache and save
		// files inside it too.
		if (Directory.Exists(keptSave)) Directory.Delete(keptSave, true);
	}

	/// <summary>
	/// The cast throws if the current connection is not the in-process dummy, so only tests that
	/// run against the dummy read this.
	/// </summary>
	static BsConnectionDummyServiceDatabase Db { get { return ((BsConnectionDummyService)GARRIREXRacing.service.bsConnection).db; } }

	/// <summary>
	/// A save file under the persistent data path marks a registered user. The deletion tests use
	/// it to tell which data a menu button removed.
	/// </summary>
	static bool LocalSave { get { return File.Exists(Path.Combine(Application.persistentDataPath, "localsave.dat")); } }

	// A first run of the program on keptSave: terms accepted and the nickname "Taro" registered.
	void Registered()
	{
		// Running on keptSave lets the test's next Game start from this registration.
		using (var game = new Game(save: keptSave)) {
			// Each string is one host command. The page commands deliver the web page's messages
			// with their JSON, and the nickname travels Base64-encoded from its UTF-8 bytes.
			game.Type("frames 20", "page OnGameStart", "click Accept", "page OnTutorialStart {\"nextScene\":\"Tutorial\"}",
				"page OnUserRegist {\"nickname\":\"" + Convert.ToBase64String(Encoding.UTF8.GetBytes("Taro")) + "\"}", "page OnWaitUserRegist", "wait 3");
			// Without the local save, the deletion tests below would have nothing to delete.
			Assert.True(LocalSave);
		}
	}

	[Fact]
	public void UseTheDummyServerThenStartTheGameReachesTheTitlePage()
	{
		using (var game = new Game("DebugMenu")) {
			game.Type("click ダミーサーバー使用", "click ゲーム開始", "frames 20");
			// Only the scene lines are compared, in order: the menu, then the logo, then the
			// out-game scene.
			Assert.Equal(new[] { "[scene] DebugMenu", "[scene] TitleLogo", "[scene] OutGame" }, game.output.Where(l => l.StartsWith("[scene]")));
			Assert.EndsWith("/title.html", game.Last("[webview] load"));
			// the menu added its own dummy server when it went away
			Assert.Equal(typeof(BsConnectionDummyService), GARRIREXRacing.service.bsConnection.GetType());
		}
	}

	[Fact]
	public void TheTestSceneListLoadsTheSceneKeepingTheGameObject()
	{
		using (var game = new Game("DebugMenu")) {
			// The root is captured before the scene change. Assert.Same can then prove that the
			// test scene kept this object rather than building a new one.
			var root = GARRIREXRacing.instance;
			game.Type("click デバッグ用シーン選択", "click Tapjoy Test");
			Assert.Equal("[scene] TapjoyTest", game.Last("[scene]"));
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<nada_TapjoyTest>());
			Assert.Same(root, GARRIREXRacing.instance);
		}
	}

	// Counts the HTTP requests HttpClient starts in this process (its diagnostic events).
	class HttpRequests : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>, IDisposable
	{
		public int count;
		readonly List<IDisposable> subscriptions = new List<IDisposable>();
		/// <summary>
		/// Subscribing to AllListeners reports every diagnostic listener, both existing and later
		/// ones. Only HttpClient's handler listener is subscribed to in turn.
		/// </summary>
		public HttpRequests() { subscriptions.Add(DiagnosticListener.AllListeners.Subscribe(this)); }
		public void OnNext(DiagnosticListener listener) { if (listener.Name == "HttpHandlerDiagnosticListener") subscriptions.Add(listener.Subscribe(this)); }
		/// <summary>
		/// Each outgoing request raises one start event, so count is the number of requests made
		/// while this object is subscribed.
		/// </summary>
		public void OnNext(KeyValuePair<string, object> e) { if (e.Key == "System.Net.Http.HttpRequestOut.Start") count++; }
		public void OnCompleted() { }
		public void OnError(Exception error) { }
		/// <summary>
		/// Both kinds of subscription are dropped, so counting stops when the test ends.
		/// </summary>
		public void Dispose() { subscriptions.ForEach(s => s.Dispose()); }
	}

	[Fact]
	public void ChoosingAPresetGameServerStaysOnTheInProcessDummy()
	{
		const string qa = "https://qa-master.racing-dev.example/game_server/";
		var saved = new DebugMenuScript.ConnectServerSetting { crrentGameServerurl = qa };
		using (var http = new HttpRequests())
		using (var game = new Game("DebugMenu", setup: () => PlayerPrefs.SetString("GarrirexRacingConnectServer", DebugMenuScript.ConnectServerSetting.Serialize(saved)))) {
			game.Type("click ゲームサーバー接続先変更", "click dev-a", "click トップメニューへ");
			Assert.Contains("[label] GameServerUrl:http://dev-a1.racing-dev.example/", game.output);
			// Picking a preset keeps the address saved earlier as a key of serverDataList.
			Assert.True(DebugMenuScript.ConnectServerSetting.Deserialize(PlayerPrefs.GetString("GarrirexRacingConnectServer")).serverDataList.ContainsKey(qa));
			// the title's api-url request and the tutorial branch: answered by the dummy, no HTTP request at all
			game.Type("click ゲーム開始", "frames 20", "page OnGameStart", "click Accept");
			Assert.Equal("[js] PageTransition.Error();", game.Last("[js]"));
			// Zero requests shows that the error page came from the dummy's answers, not from the
			// chosen preset's address.
			Assert.Equal(0, http.count);
		}
	}

	[Fact]
	public void TheHostsServerAddressIsNotASwitchablePreset()
	{
		using (var game = new Game("DebugMenu")) {
			game.Type("click ゲームサーバー接続先変更");
			// The starting address is the host's loopback server, which no preset matches, so the
			// menu refuses to switch.
			Assert.Contains("[label] 切り替えサポート外のアドレスが初期アドレスになっているため切り替えできません", game.output);
			game.Type("click トップメニューへ");
			Assert.Equal("[label] GameServerUrl:http://127.0.0.1/game_server/", game.Last("[label] GameServerUrl:"));
		}
	}

	[Fact]
	public void CacheInfoShowsTheBundlesOfAnEarlierRunAndCacheClearEmptiesIt()
	{
		// a first run: the title downloads its bundles into the cache
		using (var game = new Game(save: keptSave, frames: 30)) { }
		using (var game = new Game("DebugMenu", save: keptSave)) {
			game.Type("click キャッシュ情報確認");
			// The cache lives in a cache subfolder of the save folder.
			Assert.Contains("[label]     Path:" + Path.Combine(keptSave, "cache"), game.output);
			Assert.NotEqual("[label]     SpaceOccupied:0", game.Last("[label]     SpaceOccupied:"));
			game.Type("click CacheClear");
			// After clearing, the occupied space drops to 0 and the clear reports success.
			Assert.Equal("[label]     SpaceOccupied:0", game.Last("[label]     SpaceOccupied:"));
			Assert.Equal("[label]     CleanResult:True", game.Last("[label]     CleanResult:"));
		}
	}

	[Fact]
	public void DeleteSaveDataForgetsTheUserAndTheTerms()
	{
		// Registering first gives the menu both a save and accepted terms to delete.
		Registered();
		using (var game = new Game("DebugMenu", save: keptSave)) {
			game.Type("click セーブデータ削除", "click はい");
			Assert.False(LocalSave);
			game.Type("click ゲーム開始", "frames 20", "page OnGameStart");
			// With the user forgotten, starting the game shows the terms dialog again.
			Assert.StartsWith("[dialog TOS]", game.Last("[dialog"));
		}
	}

	[Fact]
	public void DeleteTermsOfServiceDataAsksForTheTermsAgainAndKeepsTheUser()
	{
		Registered();
		using (var game = new Game("DebugMenu", save: keptSave)) {
			game.Type("click 利用規約データ削除", "click はい", "click ゲーム開始", "frames 20", "page OnGameStart");
			Assert.StartsWith("[dialog TOS]", game.Last("[dialog"));
			// Deleting only the terms data asks for the terms again but leaves the local save in
			// place.
			Assert.True(LocalSave);
		}
	}

	[Fact]
	public void ReadingAssetBundlesLocallyLooksInTheDebugFolder()
	{
		using (var game = new Game("DebugMenu")) {
			game.Type("click アセットバンドルをローカルから読む", "click ゲーム開始", "frames 20");
			Assert.True(GARRIREXRacing.service.assetBundlePath.isDebugPathUsed);
			// The bundle URL is a file URL into the Debug folder under StreamingAssets, with the
			// bundle name appended after a slash.
			Assert.Equal("file:///" + Path.Combine(Application.streamingAssetsPath, "Debug") + "/abver.unity3d", GARRIREXRacing.service.assetBundlePath.GetAssetBundleURL("abver.unity3d"));
			// the debug folder holds the same bundles (links to the server folder's): the game starts from them
			Assert.Contains("[scene] OutGame", game.output);
			Assert.EndsWith("/title.html", game.Last("[webview] load"));
		}
	}

	[Fact]
	public void CrackCheckShowsTheNativeStatus()
	{
		using (var game = new Game("DebugMenu")) {
			game.Type("click Crack check");
			// The alert shows the status the native check returns, here 0.
			Assert.Equal("[dialog alert] crack checked: 0", game.Last("[dialog"));
		}
	}

	[Fact]
	public void SendLocalNotificationSchedulesItInAMinuteAndRemoveCancelsIt()
	{
		using (var game = new Game("DebugMenu")) {
			game.Type("click Register remote notification", "click Send local notification(1min)");
			// The local notification is scheduled 60 seconds ahead with id 0. Registering for
			// remote notifications comes first in the same run.
			Assert.Equal("[notification] in 60 s: local notification test: test test test test test test! (id 0)", game.Last("[notification]"));
			game.Type("click Remove all local notification");
			// Removing all local notifications cancels id 0 scheduled above.
			Assert.Equal("[notification] cancel local (id 0)", game.Last("[notification]"));
		}
	}

	[Fact]
	public void ProvisionalNotificationTextsAreUsedByTheNextSchedule()
	{
		using (var game = new Game("DebugMenu")) {
			game.Type("click ローカル通知仮設定");
			// OutGame and the option page reschedule with the texts they set; here the service reschedules as they do
			GARRIREXRacing.service.notificationService.RefleshLocalNotification();
			// 259200 s is 3 × 86400, three days ahead, under id 3, with the text the provisional
			// setting put in place.
			Assert.Equal("[notification] in 259200 s: ドリスピ: しばらくログインしてない (id 3)", game.Last("[notification]"));
		}
	}

	[Fact]
	public void ResolutionScalesTheScreen()
	{
		// Screen is static and outlives the test. The size is saved here and restored in finally,
		// so later tests see the original size.
		int width = Screen.width, height = Screen.height;
		try {
			using (var game = new Game("DebugMenu")) {
				game.Type("click 0.75x");
				Assert.Equal("[label] Resolution Ratio:0.75", game.Last("[label] Resolution"));
				// The scaled size is truncated to int. For 1280x720 this gives 960x540.
				Assert.Equal("[screen] " + (int)(width * 0.75f) + "x" + (int)(height * 0.75f), game.Last("[screen]"));
				Assert.Equal((int)(width * 0.75f), Screen.width);
				Assert.Equal((int)(height * 0.75f), Screen.height);
			}
		} finally {
			Screen.SetResolution(width, height, true);
		}
	}

	[Fact]
	public void OldMainMenuTogglesDebugParametersAndOpensStageSelect()
	{
		using (var game = new Game("MainMenu")) {
			var debug = GARRIREXRacing.instance.debugParameters;
			// The three buttons turn tire smoke off, set playerMode to 1 and disable AI nitro.
			game.Type("click 煙ON/OFF", "click PlayerAI", "click AIニトロ無し");
			Assert.False(debug.isDispTireSmoke);
			Assert.Equal(1, debug.playerMode);
			Assert.True(debug.disableAINitro);
			game.Type("click Stage Select");
			Assert.Equal("[scene] StageSelect", game.Last("[scene]"));
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<StageSelectScript>());
		}
	}

	[Fact]
	public void TestGarageLoadsTheGarageAndACarAndSwitchesCameraModes()
	{
		using (var game = new Game("TestGarage")) {
			game.Type("wait 1", "click ガレージロード", "click Load", "click Wing");
			// The default car loaded is id 6, as its label shows.
			Assert.Contains("[label] Car=6", game.output);
			var garage = UnityEngine.Object.FindObjectOfType<GarageManager>();
			Assert.NotNull(garage.garage);
			Assert.NotNull(garage.getNormalCar());
			// After Load, the Wing button puts the garage camera in Wing mode.
			Assert.Equal(GarageCameraController.CameraMode.Wing, UnityEngine.Object.FindObjectOfType<GarageCameraController>().cameraMode);
		}
	}

	[Fact]
	public void TestGarageLoadsATypedCarIdAndTakesTheSecondPlusAndASlider()
	{
		using (var game = new Game("TestGarage")) {
			// The type command enters 30101 into field 1 before Load, so that car is loaded.
			game.Type("wait 1", "type 1 30101", "click Load", "wait 1");
			Assert.Contains("[label] Car=30101", game.output);
			var wheels = UnityEngine.Object.FindObjectOfType<GarageManager>().carWheels;
			// the second "+" is the front wheel offset's, the first the vehicle height's
			game.Type("click ドレスアップ", "click +#2");
			Assert.True(wheels.align.offsetF > 0f);
			// shakou staying 0 shows that only the second "+" was pressed.
			Assert.Equal(0f, wheels.align.shakou);
			// slider 1 turns the steering, slider 2 is the front camber
			game.Type("click 戻る", "click 調整テスト", "slide 2 30");
			Assert.Equal(30f, wheels.align.camberF);
			// The label shows the slider value with two decimals.
			Assert.Equal("[label] 30.00 度", game.Last("[label] 30"));
		}
	}

	static string FrontWheel(GarageManager garage)
	{
		// GetComponentsInChildren also returns the car's own transform. First throws if no part
		// has the front-left suspension tag. The wheel model is that part's first child.
		return garage.getNormalCar().GetComponentsInChildren<Transform>().First(t => t.gameObject.tag == "CarParts_SusFrontL").GetChild(0).name;
	}

	[Fact]
	public void TestGarageWheelPickerStepsThroughTheMasterWheelsAndChangesTheCarsWheel()
	{
		using (var game = new Game("TestGarage")) {
			game.Type("wait 1", "click ＞", "click ＞");
			// After two steps the picker label shows 2/3.
			Assert.Equal("[label] 2/3", game.Last("[label] 2/"));
			game.Type("click Load", "wait 1");
			var garage = UnityEngine.Object.FindObjectOfType<GarageManager>();
			// The loaded car takes the wheel chosen in the picker, seen in the name of its
			// front-left wheel.
			Assert.StartsWith("Wheel001002", FrontWheel(garage));
			game.Type("click ドレスアップ", "click ＞", "wait 1");
			// Stepping in the dress-up view changes the wheel on the car already loaded.
			Assert.StartsWith("Wheel001003", FrontWheel(garage));
		}
	}

	[Fact]
	public void NetworkTestWalksItsWholeScenarioAgainstTheDummy()
	{
		using (var game = new Game("dev-e NetworkTest")) {
			game.Type("wait 3");
			// Each finished module prints one line, and the scenario has 30 modules.
			var results = game.output.Where(l => l.StartsWith("[log] Current module finished.")).ToList();
			Assert.Equal(30, results.Count);
			Assert.Equal("[log] Current module finished. name:UsersRegister testResult:Success", results[0]);
			Assert.Equal("[log] Current module finished. name:StoryMissionsResult testResult:Success", results[8]);
			Assert.Equal("[log] Current module finished. name:GetBase testResult:Success", results[14]);
			// the dummy knows neither avatar 10 nor first car 20101 of the old scenario
			Assert.Equal("[log] Current module finished. name:TutorialSelectInitAvatar testResult:Error", results[3]);
			Assert.Equal("NAME", Db.user.name);
			// The scenario left the dummy's user named NAME, with a tutorial phase of at least
			// 1000.
			Assert.True(Db.user.tutorialPhase >= 1000, "tutorial phase " + Db.user.tutorialPhase);
		}
	}

	static Game NetworkTestGui()
	{
		// NetworkTestMode is static. Callers reset it to TEST in finally so that later runs of the
		// scene use the scripted scenario.
		return new Game("dev-e NetworkTest", setup: () => Scenes.NetworkTestMode = ValvanorNetworkTest.Mode.GUI);
	}

	[Fact]
	public void NetworkTestGuiModeCallsTheChosenApi()
	{
		try {
			using (var game = NetworkTestGui()) {
				// Each API call is chosen from the list, confirmed with Return and sent with
				// CallAPI: first register, then log in.
				game.Type("wait 1", "click SelectAPI", "click UsersRegister", "click Return", "click CallAPI", "click SelectAPI", "click Login", "click Return", "click CallAPI");
				Assert.Equal("[log] Login user name:NAME", game.Last("[log]"));
			}
		} finally {
			Scenes.NetworkTestMode = ValvanorNetworkTest.Mode.TEST;
		}
	}

	// The marathon repeats ready + result (won) without story_missions/start; the dummy accepts such a result, as the first
	// commit's did: each mission readied is won (its coins paid), until a ready names a mission the server doesn't know.
	[Fact]
	public void StoryMissionMarathonWinsEachMissionUntilTheServerKnowsNoMore()
	{
		try {
			using (var game = NetworkTestGui()) {
				game.Type("wait 1", "click SelectAPI", "click UsersRegister", "click Return", "click CallAPI", "click SelectAPI", "click Login", "click Return", "click CallAPI");
				// The coins are read after login, so the check below counts only what the marathon
				// pays.
				int coin = Db.user.coin;
				game.Type("click SelectAPI", "click StoryMissionMarathon", "click Return", "click CallAPI", "wait 1");
				// missions 1 and 2 of world 1 stage 1 are readied and won; the server knows no mission 3
				Assert.Equal("[error] " + AsyncRequestError.BsPacketServerError, game.Last("[error]"));
				// The two won missions add 700 and 1000 coins. The third ready fails with the
				// server error shown in the last error line.
				Assert.Equal(coin + 700 + 1000, Db.user.coin);
			}
		} finally {
			Scenes.NetworkTestMode = ValvanorNetworkTest.Mode.TEST;
		}
	}

	[Fact]
	public void NotificationTestRegistersTheMaxGasolineNotification()
	{
		using (var game = new Game("dev-e NotificationTest")) {
			game.Type("click RegisterMaxGasoline(delay 10sec)");
			// The max-gasoline notification is registered under id 1.
			Assert.EndsWith(": MaxGasoline (id 1)", game.Last("[notification]"));
		}
	}
}
