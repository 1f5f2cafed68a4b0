// The race: a story mission race started from the main page with typed buttons, the tutorial race, and the
// way back to the result page. The rival of world 1, stage 1, mission 0 is the dummy's AI in car 50 (ai_level 40).
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class RaceTests : IDisposable
{
	/// <summary>
	/// The temp save created by MissionRace. It is null when no test used one.
	/// </summary>
	string keptSave;

	public void Dispose()
	{
		// Deletes the save folder and everything in it, but only when MissionRace created one.
		if (keptSave != null) Directory.Delete(keptSave, true);
	}

	/// <summary>
	/// Registration and the avatar and car choice as one list, the same steps as OutGameTests'
	/// WithCar.
	/// </summary>
	static readonly string[] RegisterWithCar = { "frames 20", "page OnGameStart", "click Accept", "page OnTutorialStart {\"nextScene\":\"Tutorial\"}",
		"page OnUserRegist {\"nickname\":\"VGFybw==\"}", "page OnWaitUserRegist", "wait 3", "page OnStartAvatarRegist {\"select_avatar_id\":2}",
		"page OnStartCarRegist {\"select_car_id\":54}" };
	/// <summary>
	/// Readies a mission of world 1, stage 1 from the main page. Only the mission id changes.
	/// </summary>
	static string Mission(int mission) { return "page OnStoryMissionReady {\"world_id\":1,\"stage_id\":1,\"mission_id\":" + mission + "}"; }
	// a VS (generic) race against the NPC of mission 1 (whose mission has a story: a VS race shows none), on the same course as mission 0
	const string VsRace = "page OnRaceGenericReady {\"nextScene\":\"Battle\",\"api_ready\":\"vs_battles/ready\",\"api_start\":\"vs_battles/start\","
		+ "\"api_result\":\"vs_battles/result\",\"param\":{\"user_id\":\"npc-1-1-1\"}}";

	// no input but Skip (which starts the countdown)
	static readonly string[] Plain = { "press Skip", "wait 40" };
	// Accel pressed 0.8 s before GO (the engine is then in the rocket-start window), two nitros, one drift through the curve
	static readonly string[] RocketNitroDrift = { "press Skip", "wait 3.2", "press Accel", "wait 1", "release Accel", "press Nitro", "release Nitro",
		"wait 3", "press Nitro", "release Nitro", "wait 3", "press Drift", "wait 2.3", "release Drift", "wait 40" };

	// A registered player past the tutorial (its race reported to the server), restarted, on the main page; the story
	// mission's race (or the `ready` page event's race) loaded and waiting for Skip.
	Game MissionRace(int mission = 0, string ready = null)
	{
		// Each call makes a new GUID-named folder. A test that calls MissionRace several times
		// keeps only the last path, so only that folder is deleted.
		keptSave = Path.Combine(Path.GetTempPath(), "garrirex-race-" + Guid.NewGuid().ToString("N"));
		// The first Game registers, and the tutorial race is reported while it is still open.
		using (new Game(save: keptSave).Type(RegisterWithCar)) {
			var bs = GARRIREXRacing.service.bsConnection;
			string raceId = null;
			bs.StoryMissionsReady(new JalvoDex.Protocol.StoryMissionReady.Request { world_id = 0, stage_id = Scenes.TutorialStageID, mission_id = Scenes.TutorialMissionID },
				(res, err) => raceId = res.nextRaceParameter.raceId);
			// Unlike OutGameTests, these callbacks do not check for errors.
			bs.StoryMissionsStart(new JalvoDex.Protocol.StoryMissionsStart.Request { raceId = raceId }, (res, err) => { });
			bs.StoryMissionsResult(new JalvoDex.Protocol.StoryMissionsResult.Request { race_id = raceId, is_win = true }, (res, err) => { });
		}
		// The restart with the same save logs in to the main page. "wait 3" gives the race scene
		// time to load after the ready event.
		return new Game(save: keptSave).Type("frames 20", "page OnGameStart", "page OnStartMainPage", ready ?? Mission(mission), "wait 3");
	}

	static RaceDatabase Race { get { return RaceDatabase.instance; } }
	static CarScript Player { get { return Race.playerCar.GetComponent<CarScript>(); } }
	static RaceCarInformation PlayerInfo { get { return Race.playerCar.GetComponent<RaceCarInformation>(); } }
	static RaceCarInformation EnemyInfo { get { return Race.enemyCar.GetComponent<RaceCarInformation>(); } }
	/// <summary>
	/// One string per JustPosDataList entry, in list order. The tests expect two entries for these
	/// races.
	/// </summary>
	static string[] Drifts(RaceCarInformation info) { return info.JustPosDataList.Select(j => j.driftTiming.ToString()).ToArray(); }

	// the result page's answer, after Return and the page's OnStartResult
	static Newtonsoft.Json.Linq.JObject ResultPage(Game game)
	{
		// Return leaves the race, and 3 seconds later the result page's start event is answered.
		game.Type("press Return", "wait 3", "page OnStartResult");
		string next = game.Last("[js] PageTransition.Next(");
		// Cuts off the prefix, then TrimEnd drops the trailing ';' and ')' so that only the JSON
		// object remains. For example, "…Next({…});" becomes "{…}".
		return Newtonsoft.Json.Linq.JObject.Parse(next.Substring("[js] PageTransition.Next(".Length).TrimEnd(';', ')'));
	}

	[Fact]
	public void StoryMissionLoadsTheRaceAndSkipStartsTheCountdown()
	{
		using (var game = MissionRace()) {
			Assert.Equal("[scene] Race", game.Last("[scene]"));
			Assert.Equal("Player", Race.playerCar.tag);
			Assert.Equal("Enemy", Race.enemyCar.tag);
			Assert.NotNull(Race.enemyCar.GetComponent<CarMoveAI>());
			// The player's car starts just behind the line, at 0.02 to two decimals.
			Assert.Equal(0.02f, PlayerInfo.nowNosePosRate, 2);
			game.Type("wait 5");
			// Without Skip the race does not start, even after 5 s.
			Assert.False(Race.raceStarted);
			game.Type("press Skip", "wait 5");
			// The countdown sound plays 3 times before the start sound. The file name is spelled
			// as it stands here.
			Assert.Equal(3, game.output.Count(l => l == "[sound] play /SE01_SIGNAl_COUNTDOWN"));
			Assert.Contains("[sound] play /SE01_SIGNAL_START", game.output);
			Assert.True(Race.raceStarted);
		}
	}

	[Fact]
	public void AcceleratorBeforeGoDecidesRocketStartNormalOrWheelSpin()
	{
		using (var game = MissionRace()) {
			game.Type("press Skip", "wait 3.2", "press Accel", "wait 1");
			Assert.InRange(PlayerInfo.startRpm, Player.rocketStartMinRpm, Player.rocketStartMaxRpm);
			Assert.True(PlayerInfo.rocketStartResult);
			Assert.Contains("[sound] play /SE01_ROCKET_START", game.output);
		}
		using (var game = MissionRace()) {
			game.Type("press Skip", "wait 6");
			// With no Accel at all, the start rpm is recorded as 1000.
			Assert.Equal(1000f, PlayerInfo.startRpm, 0);
			Assert.False(PlayerInfo.rocketStartResult);
		}
		using (var game = MissionRace()) {
			// Accel pressed 2 s after Skip revs past the rocket-start maximum.
			game.Type("press Skip", "wait 2", "press Accel", "wait 3");
			Assert.True(PlayerInfo.startRpm > Player.rocketStartMaxRpm);
			Assert.False(PlayerInfo.rocketStartResult);
		}
	}

	[Fact]
	public void OnTheStraightTheGearboxShiftsUpAsSpeedRises()
	{
		using (var game = MissionRace()) {
			game.Type("press Skip", "wait 6");
			int gear1 = Player.engine.ShiftPos; float speed1 = Player.speed;
			game.Type("wait 3");
			int gear2 = Player.engine.ShiftPos; float speed2 = Player.speed;
			// The failure message prints both gear/speed pairs.
			Assert.True(gear2 > gear1 && speed2 > speed1, gear1 + "/" + speed1 + " -> " + gear2 + "/" + speed2);
		}
	}

	[Fact]
	public void DriftTimedToTheCurveIsRatedAndGivesMiniNitro()
	{
		using (var game = MissionRace()) {
			game.Type(RocketNitroDrift);
			Assert.Equal(new[] { "Good", "Good" }, Drifts(PlayerInfo));
			Assert.Equal(2, game.output.Count(l => l == "[sound] play /SE01_DRIFT_GOOD"));
			Assert.Equal(2, GARRIREXRacing.instance.raceResultParameter.numGood);
		}
		// mission 2: the ultimate lottery (10 %) draws a hit for the drift-off
		using (var game = MissionRace(2)) {
			// Mission 2 with a drift pressed at 13.77 s and held for 3 s.
			game.Type("press Skip", "wait 13.77", "press Drift", "wait 3", "release Drift", "wait 40");
			Assert.Equal(new[] { "Excellent", "Ultimate" }, Drifts(PlayerInfo));
			Assert.Contains("[sound] play /SE01_DRIFT_EXCELENT", game.output);
			Assert.Contains("[sound] play /SE01_DRIFT_ULTIMATE", game.output);
			Assert.Equal(1, GARRIREXRacing.instance.raceResultParameter.numUltimate);
		}
		using (var game = MissionRace()) {
			// A press at 13.5 s is rated Early on both entries.
			game.Type("press Skip", "wait 13.5", "press Drift", "wait 2", "release Drift", "wait 40");
			Assert.Equal(new[] { "Early", "Early" }, Drifts(PlayerInfo));
			// No drift rating sound plays. Skid sounds share the prefix, so they are left out of
			// the check.
			Assert.DoesNotContain(game.output, l => l.StartsWith("[sound] play /SE01_DRIFT_") && !l.Contains("_SKID_"));
		}
	}

	[Fact]
	public void NitroButtonSpendsOneNitroAtATime()
	{
		using (var game = MissionRace()) {
			game.Type("press Skip", "wait 6", "press Nitro", "release Nitro");
			Assert.True(Player.isInUseNitro);
			// Each press spends one nitro, so 2 of the 3 are left.
			Assert.Equal(2, Player.nitroRemainingCount);
			Assert.Contains("[sound] play /SE01_NITRO_ON_3D", game.output);
			game.Type("wait 3", "press Nitro", "release Nitro");
			Assert.Equal(1, Player.nitroRemainingCount);
			// Each use is appended to the history.
			Assert.Equal(2, PlayerInfo.nitroUseHistory.Count);
		}
	}

	[Fact]
	public void CheckPointRefillsTheNitro()
	{
		using (var game = MissionRace()) {
			game.Type("press Skip", "wait 6", "press Nitro", "release Nitro", "wait 3", "press Nitro", "release Nitro");
			Assert.Equal(1, Player.nitroRemainingCount);
			game.Type("wait 40");
			// After 40 s on the course the count is back to 3.
			Assert.Equal(3, Player.nitroRemainingCount);
		}
	}

	[Fact]
	public void WithTheSameDriftNoAcceleratorLosesAndRocketStartWithNitroWins()
	{
		using (var game = MissionRace()) {
			// The same drift timing as the winning run, but without the rocket start or nitro.
			game.Type("press Skip", "wait 13.71", "press Drift", "wait 2.7", "release Drift", "wait 40");
			Assert.Equal(new[] { "Good", "Good" }, Drifts(PlayerInfo));
			Assert.True(Race.enemyGoalTime < Race.playerGoalTime);
			Assert.False(Race.playerWon);
			Assert.False(GARRIREXRacing.instance.raceResultParameter.isWin);
			// The reported goal time is the player's even when the player loses.
			Assert.Equal(Race.playerGoalTime, GARRIREXRacing.instance.raceResultParameter.goalTime);
			Assert.Contains("[sound] play /JNG01_GOAL_LOSE", game.output);
		}
		using (var game = MissionRace()) {
			game.Type(RocketNitroDrift);
			Assert.Equal(new[] { "Good", "Good" }, Drifts(PlayerInfo));
			Assert.True(Race.playerGoalTime < Race.enemyGoalTime);
			Assert.True(Race.playerWon);
			Assert.True(GARRIREXRacing.instance.raceResultParameter.isWin);
			Assert.Contains("[sound] play /JNG01_GOAL_WIN", game.output);
		}
	}

	[Fact]
	public void CloseToTheRivalTheStagesGoalCameraTurnsOnItsSlowMotion()
	{
		using (var game = MissionRace()) {
			game.Type(RocketNitroDrift);
			Assert.Equal("Camera_goal", Race.mainCamera.name);
			Assert.Contains("[sound] play /SE01_SLOW_MODE", game.output);
			// The slow motion has ended by the finish, so timeScale is back to 1.
			Assert.Equal(1f, Time.timeScale);
		}
	}

	[Fact]
	public void TypedLabelsShowTheRaceTimeNitroTankAndResult()
	{
		using (var game = MissionRace()) {
			game.Type("press Skip", "wait 6");
			game.output.Clear();
			// Two label dumps, one before and one after a single nitro use.
			game.Type("labels", "press Nitro", "release Nitro", "wait 3", "labels");
			// 3 tank sprites in the first dump and 2 in the second.
			Assert.Equal(3 + 2, game.output.Count(l => l.StartsWith("[sprite] NitroTank/")));
			Assert.Equal(new[] { "[sprite] Time/Sec1: num1", "[sprite] Time/Sec1: num5" }, game.output.Where(l => l.StartsWith("[sprite] Time/Sec1:")));
			game.Type("wait 40");
			game.output.Clear();
			game.Type("labels");
			// The goal time shows whole seconds with two digits. For example, 17.4 s becomes
			// "0'17''".
			Assert.Contains("[label] resultPlayer/objectTime: 0'" + ((int)Race.playerGoalTime).ToString("00") + "''", game.Last("[label] resultPlayer/objectTime"));
			Assert.DoesNotContain(game.output, l => l.StartsWith("[sprite] NitroTank/"));
		}
	}

	[Fact]
	public void ThePlayersDriveIsRecordedAsGhost()
	{
		using (var game = MissionRace()) {
			game.Type(RocketNitroDrift);
			var ghost = new CarGhostData();
			// The result's ghost must import back, and it keeps the recorded start rpm, 2 nitro
			// ratings and 2 corners.
			Assert.True(ghost.ImportBase64(GARRIREXRacing.instance.raceResultParameter.ghostData));
			Assert.Equal(PlayerInfo.startRpm, ghost.internalData.startRpm);
			Assert.Equal(2, ghost.internalData.nitroRatings.Count());
			Assert.Equal(2, ghost.internalData.corners.Length);
			// A base64 string that is not ghost data fails to import.
			Assert.False(new CarGhostData().ImportBase64("bm90IGEgZ2hvc3Q="));
		}
	}

	[Fact]
	public void TheAiRivalDrivesItselfAndAGhostRivalReplaysARecordedDrive()
	{
		using (var game = MissionRace()) {
			game.Type(RocketNitroDrift);
			Assert.NotNull(Race.enemyCar.GetComponent<CarMoveAI>());
			Assert.Equal(new[] { "Good", "Good" }, Drifts(EnemyInfo));
			// The AI rival finishes in 17 to 18 s.
			Assert.InRange(Race.enemyGoalTime, 17f, 18f);
			string ghost = GARRIREXRacing.instance.raceResultParameter.ghostData;
			float recorded = Race.playerGoalTime;
			ResultPage(game);
			// Back to the battle page, then the same mission is readied again.
			game.Type("page OnEndResult {\"nextScene\":\"Battle\"}", Mission(0));
			var next = GARRIREXRacing.instance.nextRaceParameter;
			// Edited before "wait 3" loads the race, so the rival replays the recorded ghost with
			// the player's car and race parameters.
			next.enemy.ghostData = ghost;
			next.enemy.car = next.player.car;
			next.enemy.raceParameter = next.player.raceParameter;
			game.Type("wait 3");
			Assert.NotNull(Race.enemyCar.GetComponent<CarMoveGhostAI>());
			// The player only presses Skip, so the ghost replays the earlier winning drive.
			game.Type(Plain);
			Assert.True(EnemyInfo.rocketStartResult);
			Assert.Equal(2, EnemyInfo.nitroUseHistory.Count);
			Assert.Equal(new[] { "Good", "Good" }, Drifts(EnemyInfo));
			// The ghost finishes within 0.2 s of the recorded time.
			Assert.InRange(Race.enemyGoalTime, recorded - 0.2f, recorded + 0.2f);
			Assert.False(Race.playerWon);
		}
	}

	[Fact]
	public void AGenericRaceReplaysTheLastGhostTheDummyKeptForItsCourse()
	{
		using (var game = MissionRace(ready: VsRace)) {
			Assert.NotNull(Race.enemyCar.GetComponent<CarMoveAI>());
			game.Type(RocketNitroDrift);
			ResultPage(game);
			// The second VS race on the course gets the ghost kept from the first.
			game.Type("page OnEndResult {\"nextScene\":\"Battle\"}", VsRace, "wait 3");
			Assert.NotNull(Race.enemyCar.GetComponent<CarMoveGhostAI>());
			game.Type(Plain);
			Assert.True(EnemyInfo.rocketStartResult);
			Assert.Equal(2, EnemyInfo.nitroUseHistory.Count);
			Assert.Equal(new[] { "Good", "Good" }, Drifts(EnemyInfo));
			// a story mission on the same course keeps its AI rival
			ResultPage(game);
			game.Type("page OnEndResult {\"nextScene\":\"Battle\"}", Mission(0), "wait 3");
			Assert.NotNull(Race.enemyCar.GetComponent<CarMoveAI>());
		}
	}

	[Fact]
	public void BackInTheOutGameTheResultIsSentAndThePageGetsIt()
	{
		using (var game = MissionRace()) {
			game.Type(Plain);
			var lost = ResultPage(game);
			Assert.Equal("[scene] OutGame", game.Last("[scene]"));
			Assert.False((bool)lost["is_win"]);
			// The lost plain run earns no rocket bonus.
			Assert.Equal(0, (int)lost["rocket_bonus"]);
		}
		using (var game = MissionRace()) {
			game.Type(RocketNitroDrift);
			var won = ResultPage(game);
			Assert.True((bool)won["is_win"]);
			// The winning run reports a race reward of 500.
			Assert.Equal(500, (int)won["race_reward"]);
		}
	}

	// the tutorial message on screen, or null
	static string Message()
	{
		var label = GameObject.Find("MessageLabel");
		// GameObject.Find returns null when no active object has that name, so no message means
		// null.
		return label == null ? null : label.GetComponent<UILabel>().text;
	}

	static void Until(Game game, Func<bool> done)
	{
		// At most 600 × 5 = 3000 frames, stopping as soon as done() is true. A timeout does not
		// fail here; the assertions that follow do.
		for (int i = 0; i < 600 && !done(); i++) game.Type("frames 5");
	}

	[Fact]
	public void TutorialRaceShowsItsMessagesAndDrivesTheSecondCurveOnAutopilot()
	{
		using (var game = new Game()) {
			game.Type(RegisterWithCar);
			// Registers, readies the tutorial race, skips its story, loads the race and starts the
			// countdown.
			game.Type("page OnTutorialRaceReady", "page OnStorySceneEnd", "wait 3", "press Skip");
			Assert.Equal("GOの直前にアクセルでロケットスタート！", Message());
			Until(game, () => Message() == "ハンドルを押してドリフト！");
			Assert.True(Race.raceStarted);
			// While the drift message is shown, the game runs below half speed.
			Assert.True(Time.timeScale < 0.5f);
			game.Type("press Drift");
			Assert.Null(Message());
			// Pressing Drift clears the message and restores normal speed.
			Assert.Equal(1f, Time.timeScale);
			Until(game, () => Message() == "離してドリフト終了！");
			game.Type("release Drift");
			Until(game, () => GameObject.Find("TutorialAutopilot") != null);
			// During the autopilot the player's car is driven by its AI.
			Assert.True(Race.playerCar.GetComponent<CarMoveRaceScript>().aiEnabled);
			game.Type("wait 30");
			Assert.Null(GameObject.Find("TutorialAutopilot"));
			Assert.False(Race.playerCar.GetComponent<CarMoveRaceScript>().aiEnabled);
			// The third drift entry comes from the autopilot's curve and is rated at least Good.
			Assert.Contains(Drifts(PlayerInfo)[2], new[] { "Good", "Excellent", "Ultimate" });
			// The result page reports the race as the tutorial.
			Assert.True((bool)ResultPage(game)["story_mission"]["is_tutorial"]);
		}
	}
}
