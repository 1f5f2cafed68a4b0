// Out-game pages: title, registration, tutorial, story, main page, my page, timers, API call, sound control.
using System.Linq;
using Xunit;

public class OutGameTests : System.IDisposable
{
	string keptSave;

	public void Dispose()
	{
		if (keptSave != null) System.IO.Directory.Delete(keptSave, true);
	}

	/// <summary>
	/// Reaches the user record through the connection's db so that tests can check what the server
	/// side stored. The cast throws InvalidCastException if bsConnection is not a
	/// BsConnectionDummyService.
	/// </summary>
	static BsConnectionDummyServiceDatabase Db { get { return ((BsConnectionDummyService)GARRIREXRacing.service.bsConnection).db; } }

	// Title -> terms accepted -> tutorial page -> nickname "Taro" registered and logged in.
	static Game Registered(string save = null)
	{
		// A null save path is passed on to Game as it is. WithCar and AtMainPage pass a temp
		// folder so that a later Game can reopen the same save.
		var game = new Game(save: save);
		// "frames 20" lets startup run before the first page event. The events then follow the
		// page order: start, accept the terms, begin the tutorial, register, the wait page, and 3
		// seconds for the login to finish.
		game.Type("frames 20", "page OnGameStart", "click Accept", "page OnTutorialStart {\"nextScene\":\"Tutorial\"}",
			"page OnUserRegist {\"nickname\":\"VGFybw==\"}", "page OnWaitUserRegist", "wait 3");
		// The game is returned still open, and the caller's using block disposes it.
		return game;
	}

	// A registered user who picked avatar 2 and car 54.
	static Game WithCar(string save = null)
	{
		// Type returns the same Game, so the calls chain. The avatar and car ids chosen here are
		// the values that later tests assert (2 and 54).
		return Registered(save).Type("page OnStartAvatarRegist {\"select_avatar_id\":2}", "page OnStartCarRegist {\"select_car_id\":54}");
	}

	// The tutorial race as the Race scene runs it against the server (ready, start, result won).
	static void RunTutorialRace()
	{
		// Calls the connection directly, the way the Race scene does, with no page events in
		// between.
		var bs = GARRIREXRacing.service.bsConnection;
		string raceId = null;
		// Start and result both use the raceId captured here, so they depend on this callback
		// having run by the time StoryMissionsReady returns.
		bs.StoryMissionsReady(new JalvoDex.Protocol.StoryMissionReady.Request { world_id = 0, stage_id = Scenes.TutorialStageID, mission_id = Scenes.TutorialMissionID },
			(res, err) => raceId = res.nextRaceParameter.raceId);
		// The assertion sits inside the callback, so it is checked only when the callback runs.
		bs.StoryMissionsStart(new JalvoDex.Protocol.StoryMissionsStart.Request { raceId = raceId }, (res, err) => Assert.Equal(AsyncRequestError.Success, err));
		bs.StoryMissionsResult(new JalvoDex.Protocol.StoryMissionsResult.Request { race_id = raceId, is_win = true }, (res, err) => Assert.Equal(AsyncRequestError.Success, err));
	}

	// After the tutorial race the program restarts; the login ends the tutorial and opens the main page (battle).
	Game AtMainPage()
	{
		// The 32-hex-digit GUID ("N" format) gives each test its own folder. Storing the path lets
		// Dispose delete it.
		keptSave = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "garrirex-og1-" + System.Guid.NewGuid().ToString("N"));
		// Disposing the first Game ends that run. The save folder stays behind, so the next Game
		// starts as the same registered user.
		using (WithCar(keptSave)) RunTutorialRace();
		return new Game(save: keptSave).Type("frames 20", "page OnGameStart", "page OnStartMainPage");
	}

	[Fact]
	public void DecliningTheTermsReturnsToTitleWithoutLogin()
	{
		using (var game = new Game()) {
			// OnGameStart is typed twice, once before Decline and once after, which is why each
			// count below is 2.
			game.Type("frames 20", "page OnGameStart", "click Decline", "page OnGameStart");
			Assert.Equal(2, game.output.Count(l => l.StartsWith("[dialog TOS] Terms of service, version")));
			Assert.Equal(2, game.output.Count(l => l.EndsWith("/title.html")));
			Assert.False(game.Printed("PageTransition.Error"));
			// No registration happened, so the user record still has no name.
			Assert.Null(Db.user.name);
		}
	}

	[Fact]
	public void NewPlayerLoginGoesToTutorialStart()
	{
		using (var game = new Game()) {
			// OnStartTutorialPage is sent before any registration.
			game.Type("frames 20", "page OnGameStart", "click Accept", "page OnTutorialStart {\"nextScene\":\"Tutorial\"}", "page OnStartTutorialPage");
			Assert.Contains("[js] PageTransition.Error();", game.output);
			// Last("[js]") returns the most recent output line with that prefix, so this checks
			// the final answer only.
			Assert.Equal("[js] PageTransition.Next({'scene':-1});", game.Last("[js]"));
		}
	}

	[Fact]
	public void NicknameRegistrationSavesTheUserAndLogsInAfterTheWait()
	{
		using (var game = new Game()) {
			game.Type("frames 20", "page OnGameStart", "click Accept", "page OnTutorialStart {\"nextScene\":\"Tutorial\"}",
				"page OnUserRegist {\"nickname\":\"VGFybw==\"}", "wait 3");
			// The base64 nickname is stored decoded.
			Assert.Equal("Taro", Db.user.name);
			// The local save must hold the same id and passphrase that the server record has, or a
			// restart could not log in again.
			Assert.Equal(Db.user.userId, GARRIREXRacing.service.localSaveData.data.userID);
			Assert.Equal(Db.user.passphrase, GARRIREXRacing.service.localSaveData.data.passPhrase);
			Assert.Contains("[advertise] login (not sent)", game.output);
			Assert.Equal(2, game.output.Count(l => l == "[js] PageTransition.Next();"));   // logged in, held until the page's wait
			// Only after the page's own wait event and 2 more seconds does the third Next appear.
			game.Type("page OnWaitUserRegist", "wait 2");
			Assert.Equal(3, game.output.Count(l => l == "[js] PageTransition.Next();"));
		}
	}

	[Fact]
	public void TutorialOffersAvatarsAndCarsAndKeepsTheChoice()
	{
		using (var game = Registered()) {
			game.Type("page OnStartAvatarList");
			// The avatar list answer carries the registered name first, and its list starts at
			// avatar 1.
			Assert.StartsWith("[js] PageTransition.Next({\"name\":\"Taro\",\"avatars\":[{\"avatar_id\":1,", game.Last("[js]"));
			game.Type("page OnStartAvatarRegist {\"select_avatar_id\":2}", "page OnStartCarList");
			Assert.Contains("\"cars\":[{\"select_car_id\":6,", game.Last("[js]"));
			game.Type("page OnStartCarRegist {\"select_car_id\":54}");
			Assert.Equal("[js] PageTransition.Next();", game.Last("[js]"));
			Assert.Equal(2, Db.user.avatarId);
			Assert.Equal(54, Db.user.myCar.common.id);
			Assert.Equal(20, Db.user.tutorialPhase);
		}
	}

	[Fact]
	public void TutorialRaceReadyLoadsTheRaceWithTheChosenCar()
	{
		using (var game = WithCar()) {
			// Ending the story scene is what switches to the Race scene.
			game.Type("page OnTutorialRaceReady", "page OnStorySceneEnd");
			Assert.Equal("[scene] Race", game.Last("[scene]"));
			var next = GARRIREXRacing.instance.nextRaceParameter;
			Assert.Equal(54, next.player.car.id);
			Assert.Equal("Taro", next.player.name);
			Assert.Equal("npc_name_tutorial", next.enemy.nameId);
			Assert.Equal(54, next.enemy.car.id);   // world 0 stage 1 mission 1's rival car
			Assert.True(next.story.isTutorial);
			// The result parameter is typed for the tutorial before the race starts.
			Assert.Equal(GARRIREXRacing.RaceType.TutorialRace, GARRIREXRacing.instance.raceResultParameter.raceType);
		}
	}

	[Fact]
	public void LoginAfterTheTutorialRaceEndsTheTutorialAndOpensTheMainPage()
	{
		using (var game = AtMainPage()) {
			// A restart with a saved login never shows the terms dialog.
			Assert.False(game.Printed("[dialog TOS]"));
			Assert.EndsWith("/mainpage.html", game.Last("[webview] load"));
			Assert.Equal(1000, Db.user.tutorialPhase);
			Assert.StartsWith("[js] PageTransition.Next({\"name\":\"Taro\",\"level\":1,", game.Last("[js] PageTransition"));
		}
	}

	[Fact]
	public void RegistrationRefusesTooLongAndNgNicknames()
	{
		using (var game = new Game()) {
			game.Type("frames 20", "page OnGameStart", "click Accept", "page OnTutorialStart {\"nextScene\":\"Tutorial\"}",
				"page OnUserRegist {\"nickname\":\"QUJDREVGR0hJSks=\"}", "click OK",      // "ABCDEFGHIJK": 11 characters
				"page OnUserRegist {\"nickname\":\"bmd3b3Jk\"}", "wait 3", "click OK",    // "ngword"
				"page OnUserRegist {\"nickname\":\"Taro!\"}", "click OK");                 // not base64: no name
			// The dialog tag is 20000 plus the WebViewErrorCode value. "Taro!" fails base64
			// decoding, so it reaches the page as an empty name and raises LengthZero.
			Assert.Equal(1, game.output.Count(l => l.StartsWith("[dialog " + (20000 + (int)WebViewErrorCode.UserRegistNicknameLengthZero) + "]")));
			Assert.Equal(1, game.output.Count(l => l.StartsWith("[dialog " + (20000 + (int)WebViewErrorCode.UserRegistNicknameLengthOver) + "]")));
			Assert.Equal(1, game.output.Count(l => l.StartsWith("[dialog " + (20000 + (int)WebViewErrorCode.UserRegistNicknameNGWord) + "]")));
			// The last rejection still answers the page with Error.
			Assert.Equal("[js] PageTransition.Error();", game.Last("[js]"));
			Assert.Null(Db.user.name);
			// No userID is written locally when every registration fails.
			Assert.Null(GARRIREXRacing.service.localSaveData.data.userID);
		}
	}

	[Fact]
	public void RookieTipsAreReadAndTheRewardClaimedOnce()
	{
		using (var game = AtMainPage()) {
			// Count taken before the tips, so the reward is measured as a difference.
			int presents = Db.user.presents.Count;
			game.Type("page OnReadKnowledge {\"category\":\"Garage\",\"index\":2}");
			// Only index 2 of the three Garage tips is marked read, and no reward has been taken
			// yet.
			Assert.Equal("[js] PageTransition.Next({\"is_read\":[false,false,true],\"is_recieved\":false});", game.Last("[js]"));
			game.Type("page OnCompleteKnowledge {\"category\":\"Garage\"}", "page OnGetKnowledgeStatus {\"category\":\"Garage\"}");
			Assert.Equal("[js] PageTransition.Next({\"is_read\":[false,false,true],\"is_recieved\":true});", game.Last("[js]"));
			// One completion adds two presents.
			Assert.Equal(presents + 2, Db.user.presents.Count);
			// Completing the same category again answers Error and adds nothing, so the reward can
			// be claimed only once.
			game.Type("page OnCompleteKnowledge {\"category\":\"Garage\"}");
			Assert.Equal("[js] PageTransition.Error();", game.Last("[js]"));
			Assert.Equal(presents + 2, Db.user.presents.Count);
		}
	}

	[Fact]
	public void StorySceneStartsWithThePlayerNameAndEndsInTheRace()
	{
		using (var game = WithCar()) {
			// Passing nextScene "Story" loads the story page instead of the race.
			game.Type("page OnStartTutorialPage {\"nextScene\":\"Story\"}");
			Assert.EndsWith("/story-scene.html", game.Last("[webview] load"));
			game.Type("page OnStorySceneStart", "page OnStorySceneLoadEnd");
			// The answer names the story file and puts the registered name in as playername.
			Assert.Equal("[js] PageTransition.Next({\"story\":\"_s.json\",\"playername\":\"Taro\"});", game.Last("[js] PageTransition"));
			game.Type("page OnStorySceneEnd");
			Assert.Equal("[scene] Race", game.Last("[scene]"));
		}
	}

	// The story's file is looked for on a .NET thread (real time): frames run until the story page is loaded the n-th time,
	// then the page starts the story and the story's name is returned.
	static string Story(Game game, int n)
	{
		// Up to 1000 rounds of a 5 ms sleep plus one frame, about 5 s of real time at most. The
		// count is cumulative, so n = 2 waits for the second load of the story page. If the limit
		// runs out, the loop just stops and the caller's assertion fails.
		for (int i = 0; i < 1000 && game.output.Count(l => l.EndsWith("/story-scene.html")) < n; i++) {
			System.Threading.Thread.Sleep(5);
			game.Type("frames 1");
		}
		// The answer to this event is taken as the story's name, so the page must already be
		// loaded when it is sent.
		game.Type("page OnStorySceneStart");
		return game.Last("[js] PageTransition.Next(");
	}

	/// <summary>
	/// Builds the exact Next line expected for a story file, with the name fixed to Taro.
	/// </summary>
	static string StoryJs(string file) { return "[js] PageTransition.Next({\"story\":\"" + file + "\",\"playername\":\"Taro\"});"; }

	// The race with no input but Skip, the result page, and its end.
	static readonly string[] RaceToResultEnd = { "wait 3", "press Skip", "wait 70", "press Return", "wait 3", "page OnStartResult", "page OnEndResult" };

	// The tutorial mission's scenario: its story before the race, its story after the result, and that story's end ends the tutorial.
	[Fact]
	public void TheTutorialRaceHasItsStoriesAndTheLastEndsTheTutorial()
	{
		using (var game = WithCar()) {
			game.Type("page OnTutorialRaceReady");
			// The story before the tutorial race is the file ending in "_s".
			Assert.Equal(StoryJs("tutorial_s.json"), Story(game, 1));
			game.Type("page OnStorySceneEnd");
			Assert.Equal("[scene] Race", game.Last("[scene]"));
			game.Type(RaceToResultEnd);
			Assert.Equal(StoryJs("tutorial_w.json"), Story(game, 2));	// won in this run
			// Between the race result and the story's end, the phase stays at 30.
			Assert.Equal(30, Db.user.tutorialPhase);
			game.Type("page OnStorySceneEnd");
			// Ending the last story is what moves the phase to 1000.
			Assert.Equal(1000, Db.user.tutorialPhase);
			Assert.Contains("[advertise] finish tutorial (not sent)", game.output);
			Assert.EndsWith("/mainpage.html", game.Last("[webview] load"));
		}
	}

	// World 1, stage 1, mission 1 has a scenario whose story files the page checks for before and after the race.
	[Fact]
	public void AStoryMissionWithAScenarioShowsItsStoriesBeforeAndAfterTheRace()
	{
		using (var game = AtMainPage()) {
			// Readies a story mission from the main page rather than the tutorial.
			game.Type("page OnStoryMissionReady {\"world_id\":1,\"stage_id\":1,\"mission_id\":1}");
			Assert.Equal(StoryJs("w1s1m1_s.json"), Story(game, 1));
			game.Type("page OnStorySceneEnd");
			Assert.Equal("[scene] Race", game.Last("[scene]"));
			game.Type(RaceToResultEnd);
			// After this race the page finds a file ending in "_l".
			Assert.Equal(StoryJs("w1s1m1_l.json"), Story(game, 2));
			game.Type("page OnStorySceneEnd");
			Assert.EndsWith("/mainpage.html", game.Last("[webview] load"));
		}
	}

	// The page's event-boss times come in the server's format (yyyy-MM-ddTHH:mm:ssZ) and stay strings until the
	// notification service reads them.
	[Fact]
	public void EventBossTimesInTheServersFormatScheduleTheirNotifications()
	{
		using (var game = AtMainPage()) {
			// One day ahead, so both notification times lie in the future.
			var t = System.DateTime.UtcNow.AddDays(1);
			// The literal 'T' and 'Z' in the format match the server's string. UtcNow is used so
			// that the 'Z' suffix is true.
			game.Type("page OnReceiveEventEnemyLeaveTime {\"message\":\"leaving\",\"message2\":\"closing\",\"leave_time\":\"" + t.ToString("yyyy-MM-ddTHH:mm:ssZ") +
				"\",\"end_time\":\"" + t.AddHours(1).ToString("yyyy-MM-ddTHH:mm:ssZ") + "\",\"offset_seconds\":3600,\"offset_seconds2\":600}");
			// The notification line ends with its message text and id. Here the leave time uses id
			// 4 and the end time id 5.
			Assert.Contains(game.output, l => l.StartsWith("[notification] in ") && l.EndsWith(": leaving (id 4)"));
			Assert.Contains(game.output, l => l.StartsWith("[notification] in ") && l.EndsWith(": closing (id 5)"));
		}
	}

	[Fact]
	public void MainPageAnswersItsPageQuestions()
	{
		using (var game = AtMainPage()) {
			game.Type("page OnGetPageName");
			// The main page reports its page name as 0.
			Assert.Equal("[js] PageTransition.Next(0);", game.Last("[js]"));
			game.Type("page OnShowBattlePage");
			Assert.StartsWith("[js] PageTransition.Next({\"profile\":{\"name\":\"Taro\",", game.Last("[js]"));
			game.Type("page OnShowTermsOfService", "click Close", "page OnCopyClipboard {\"text\":\"player 100000001\"}");
			Assert.Contains("[dialog TOS] Terms of service: legal_a/TOS/TOS.html (buttons: Close)", game.output);
			// The clipboard line is one line before the last output, because the copy event prints
			// one more line after it.
			Assert.Equal("[clipboard] player 100000001", game.output[game.output.Count - 2]);
			game.Type("page OnEnableUpdateFromUnity {\"enable\":false}", "page OnRecommendTransferDialog {\"is_opened\":true}");
			Assert.True(UnityEngine.Object.FindObjectOfType<HCGasolineScript>().enabled);   // only Android before API 19 stops the pushes
			// The answer pairs the player's level with the is_opened flag that the page sent.
			Assert.Equal("[js] PageTransition.Next({\"player_level\":1,\"is_opened\":true});", game.Last("[js]"));
		}
	}

	[Fact]
	public void LoginBonusOnMyPageSchedulesTheNextBonusNotification()
	{
		using (var game = AtMainPage()) {
			game.Type("page OnShowMyPage {\"nextScene\":\"MyPage\"}");
			// Opening My Page switches the music to the menu BGM.
			Assert.Equal("[sound] play BGM/BGM_MENU01", game.Last("[sound]"));
			// The output length is marked here so that the checks below see only lines printed
			// afterwards.
			int n = game.output.Count;
			game.Type("page OnRecieveLoginBonus", "page OnShowMypageTapjoyAnnouncement");
			// The login-bonus notification uses id 2 and its Japanese text.
			Assert.Contains(game.output.Skip(n), l => l.StartsWith("[notification] in ") && l.EndsWith("ログインボーナスを受け取れます！ (id 2)"));
			// Neither event sends any JS back to the page.
			Assert.DoesNotContain(game.output.Skip(n), l => l.StartsWith("[js]"));
		}
	}

	[Fact]
	public void RecoveredGasolineIsPushedToThePage()
	{
		using (var game = AtMainPage()) {
			// a story race readied from the battle page spent 10 (that race is another job); the item window syncs the player
			GARRIREXRacing.service.bsConnection.StoryMissionsReady(new JalvoDex.Protocol.StoryMissionReady.Request { world_id = 1, stage_id = 1, mission_id = 0 }, (r, e) => { });
			game.Type("page OnUseItemWindow");
			// The item window sync alone pushes no gasoline update.
			Assert.False(game.Printed("setUpGasoline"));
			// Moving the last server update back by 65 s is worth 2 whole litres at 30 s a litre.
			GARRIREXRacing.instance.playerData.lastServerGasolineUpdateTime -= System.TimeSpan.FromSeconds(65);   // 65 s later (30 s a litre)
			game.Type("frames 1");
			// 100 − 10 spent + 2 recovered = 92, pushed on the next frame.
			Assert.Equal("[js] setUpGasoline({\"gasoline\":92,\"gasoline_max\":100});", game.Last("[js]"));
		}
	}

	[Fact]
	public void PartsActivationTimesArePushedAndTheReadyCarAnnounced()
	{
		using (var game = AtMainPage()) {
			// The present box is emptied first and the garage then opened, so the tune-up page is
			// ready for parts.
			game.Type("page OnShowPresentBox {\"nextScene\":\"PresentBox\"}", "page OnReceivePresentBoxBulk {\"category\":\"All\",\"page\":1}",
				"page OnTuneUp {\"nextScene\":\"Garage\"}", "page OnEnterTuneUpTop");
			// Takes the first owned part with type 2 and sets it in the Transmission slot.
			var parts = Db.user.parts.First(p => p.type == 2);
			game.Type("page OnSetParts {\"slot_type\":\"Transmission\",\"have_id\":" + parts.possession.have_id + "}");
			// Splitting on '(' and ')' leaves the call's argument at index 1. For example,
			// "…Time(57);" gives "57".
			var left = game.Last("[js] PartsAttachmentTime.updatePartsAttachmentTime(").Split('(', ')')[1];
			Assert.InRange(int.Parse(left), parts.possession.activate_time - 1, parts.possession.activate_time);   // the server clock counts whole seconds
			game.Type("page OnGarageCarSelectList {\"sort\":\"Rarity\",\"order\":\"Descending\",\"maker_id\":0,\"system\":0}", "page OnEnterGarageCarList",
				"page OnUsePartsActivateTicket");
			// After the activate ticket, the attachment time is pushed as 0.
			Assert.Equal("[js] PartsAttachmentTime.updatePartsAttachmentTime(0);", game.Last("[js] PartsAttachmentTime"));
			Assert.StartsWith("[js] GarageCarList.updateCarListActivateTime([{index:", game.Last("[js] GarageCarList"));
			// The announcement names the ready car by its name id, which is car 54 here.
			Assert.Contains("[js] PartsActivateResultWindow.showPartsActivateResultWindow({'car_name_id':'car_name_54'});", game.output);
		}
	}

	[Fact]
	public void SoundControlVersionLanguageAndBrowserSchemes()
	{
		using (var game = new Game()) {
			// "frames 20" lets startup finish. Three SE names, version, language and two URLs are
			// then sent in one go.
			game.Type("frames 20", "page OnControlSound {\"SE\":\"Decide\"}", "page OnControlSound {\"SE\":\"Check\"}", "page OnControlSound {\"SE\":\"Fanfare\"}",
				"page OnGetVersion", "page OnGetLanguage",
				"page OnOpenBrowser {\"url\":\"https://example.com/help\"}", "page OnOpenBrowser {\"url\":\"file:///etc/passwd\"}");
			// The names the page sends are mapped to differently named sound files, for example
			// Check to SE01_CHECKBOX.
			Assert.Contains("[sound] play /SE01_DECIDE", game.output);
			Assert.Contains("[sound] play /SE01_CHECKBOX", game.output);
			Assert.Contains("[sound] play /JNG01_RESULT_ITEM_GET", game.output);
			Assert.Contains("[js] PageTransition.Next(\"" + GARRIREXRacingBuildInfomation.bundleVersion + "\");", game.output);
			Assert.Contains("[js] PageTransition.Next(\"ja\");", game.output);
			// Only the https URL reaches openurl. The file: URL is never opened.
			Assert.Equal(new[] { "[openurl] https://example.com/help" }, game.output.Where(l => l.StartsWith("[openurl]")));
		}
	}
}
