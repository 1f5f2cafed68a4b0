// Shop and battle pages: gasha, shops, items, presents, ads, missions, battles, result. Each test starts at Boot, reaches the
// main page through the title, registration and tutorial pages (typed page events), then types the job's events and
// checks what the page gets and what the dummy server's database keeps.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test reaches the main page through MainPage, then types page events; User re-finds the
/// dummy database each time it is read, so assertions see the values after the last event.
/// </summary>
public class ShopTests
{
	/// <summary>
	/// The registration event carries the nickname as Base64 of its UTF-8 bytes, so the page JSON
	/// below embeds this form.
	/// </summary>
	static readonly string Nickname = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("Taro"));

	// Title → tutorial → registration → first avatar and car → main page.
	static Game MainPage()
	{
		var game = new Game();
		// The "wait" steps leave time for the server's answers between events. The avatar and car
		// picked here decide the starting garage the other tests rely on.
		game.Type("frames 5", "wait 2", "page OnStartTitlePage", "page OnGameStart", "click Accept", "wait 2",
			"page OnTutorialStart {\"nextScene\":\"Tutorial\"}", "page OnStartTutorialPage",
			"page OnUserRegist {\"nickname\":\"" + Nickname + "\"}", "wait 10",
			"page OnStartAvatarList", "page OnStartAvatarRegist {\"select_avatar_id\":1}", "page OnStartCarList",
			"page OnStartCarRegist {\"select_car_id\":6,\"nextScene\":\"MyPage\"}", "wait 2", "page OnStartMainPage");
		// The main page's transition carries the registered name, proving registration went
		// through.
		Assert.Contains("\"name\":\"Taro\"", game.Last("[js] PageTransition.Next("));
		return game;
	}

	static BsConnectionDummyServiceDatabase.UserRecord User
	{
		// Looked up in the scene on each read, so every value is current; if no database object
		// exists this throws.
		get { return UnityEngine.Object.FindObjectOfType<BsConnectionDummyServiceDatabase>().user; }
	}

	// The last page transition, and its JSON.
	static string Page(Game game) { return game.Last("[js] PageTransition."); }

	static JObject Json(Game game)
	{
		var page = Page(game);
		// Takes the argument of the page call: for "[js]
		// PageTransition.Next({\"accessed\":false});" the text after '(' with trailing ';' and ')'
		// trimmed is {"accessed":false}. An empty argument, as in Error(), cannot be parsed.
		return JObject.Parse(page.Substring(page.IndexOf('(') + 1).TrimEnd(';', ')'));
	}

	/// <summary>
	/// Counts item records, so each item the user holds is one entry.
	/// </summary>
	static int Items(BsConnectionDummyServiceDatabase.ItemType type) { return User.itemList.Count(i => i.type == type); }

	// The present box's gold present (100 gold) is received through the box page.
	static void ReceiveGold(Game game)
	{
		// Present 2 is the gold one; the user starts with 0 gold.
		game.Type("page OnShowPresentBox {\"nextScene\":\"PresentBox\"}", "page OnReceivePresentBox {\"present_id\":2}");
		Assert.Equal(100, User.gold);
	}

	[Fact]
	public void CoinGashaShowsRatesAndInfoAndTheDrawnCarsGoToTheGarage()
	{
		using (var game = MainPage()) {
			var cars = User.cars.Count;
			game.Type("page OnShowAgentPage {\"nextScene\":\"Agent\"}", "page OnGashaShowItemRate {\"gasha_id\":1}");
			// Car 50 appears in the coin gasha's rate list with a 10.0 rate.
			Assert.Contains("\"object_id\":50,\"num\":1,\"name_id\":\"car_name_50\",\"icon_path\":\"car/50.png\",\"rate\":10.0", Page(game));
			game.Type("page OnGashaShowInfo {\"gasha_id\":1}");
			// Each draw costs 1000 coin and the new user has 10000, so ten draws spend it all.
			Assert.Contains("\"price\":1000,\"free_flag\":false,\"coin\":10000", Page(game));
			game.Type("page OnTakeGasha {\"gasha_id\":1,\"num\":10}");
			var results = Json(game)["results"];
			// 10000 − 10 × 1000 leaves 0 coin.
			Assert.Equal(0, (int)Json(game)["coin"]);
			Assert.Equal(10, results.Count());
			// Only results of object_type 1 are cars; other results are left out.
			var drawnCars = results.Where(r => (int)r["object_type"] == 1).Select(r => (int)r["object_id"]).ToArray();
			// Drawn cars are appended to the end of the garage in the order drawn.
			Assert.Equal(drawnCars, User.cars.Skip(cars).Select(c => c.common.id));
		}
	}

	[Fact]
	public void GoldGashaIsRefusedWithoutGoldThenDrawsWithIt()
	{
		using (var game = MainPage()) {
			game.Type("page OnShowAgentPage {\"nextScene\":\"Agent\"}", "page OnGashaShowInfo {\"gasha_id\":2}",
				"page OnTakeGasha {\"gasha_id\":2,\"num\":1}", "click OK");
			// Without gold the draw is refused with this payment error dialog, and after OK the
			// page gets the error object.
			Assert.StartsWith("[dialog " + (int)AsyncRequestError.EXTERNAL_PAYMENT_EXECUTE_FAILED + "]", game.output.Last(l => l.StartsWith("[dialog")));
			Assert.Equal("[js] PageTransition.Error({\"error\":1});", Page(game));
			ReceiveGold(game);
			var cars = User.cars.Count;
			game.Type("page OnShowAgentPage {\"nextScene\":\"Agent\"}", "page OnGashaShowInfo {\"gasha_id\":2}", "page OnTakeGasha {\"gasha_id\":2,\"num\":2}");
			// Two draws use up all 100 gold received.
			Assert.Equal(0, (int)Json(game)["gold"]);
			// The garage grows by exactly the cars among the results.
			Assert.Equal(cars + Json(game)["results"].Count(r => (int)r["object_type"] == 1), User.cars.Count);
		}
	}

	[Fact]
	public void ShopBuysAnItemWithGoldAndShowsTheRefreshedList()
	{
		using (var game = MainPage()) {
			ReceiveGold(game);
			var tanks = Items(BsConnectionDummyServiceDatabase.ItemType.Gasoline);
			game.Type("page OnShowShopPage {\"nextScene\":\"Shop\"}");
			// The shop page reports the 100 received gold.
			Assert.Equal(100, (int)Json(game)["gold"]);
			game.Type("page OnShopBuyItem {\"shop_item_pack_id\":1}");
			// Pack 1 costs 10 gold (100 → 90) and adds one gasoline tank.
			Assert.Equal(90, (int)Json(game)["gold"]);
			Assert.Equal(tanks + 1, Items(BsConnectionDummyServiceDatabase.ItemType.Gasoline));
		}
	}

	[Fact]
	public void ShopRefusesAnItemThatCostsMoreGoldThanTheUserHas()
	{
		using (var game = MainPage()) {
			var tanks = Items(BsConnectionDummyServiceDatabase.ItemType.Gasoline);
			game.Type("page OnShowShopPage {\"nextScene\":\"Shop\"}", "page OnShopBuyItem {\"shop_item_pack_id\":1}", "click OK");
			// With 0 gold the purchase shows a refusal dialog, and the page gets an error carrying
			// the user's gold.
			Assert.Contains(game.output, l => l.StartsWith("[dialog 10009]"));
			Assert.StartsWith("[js] PageTransition.Error({\"gold\":0,", Page(game));
			// A refused purchase adds no item.
			Assert.Equal(tanks, Items(BsConnectionDummyServiceDatabase.ItemType.Gasoline));
		}
	}

	[Fact]
	public void GoldShopRefusesPaymentAndAPurchaseWithoutBirthday()
	{
		using (var game = MainPage()) {
			game.Type("page OnShowGoldShop {\"nextScene\":\"Shop\"}", "click OK");
			// Opening the gold shop is refused with a dialog; after OK the page gets an empty
			// error.
			Assert.Contains(game.output, l => l.StartsWith("[dialog 20084]"));
			Assert.Equal("[js] PageTransition.Error();", Page(game));
			game.Type("page OnGoldShopBuyGold {\"product_id\":\"gold_100\"}");
			// A gold purchase needs a stored birthday; the new user has none.
			Assert.Contains("[dialog Purchase] No birthday stored: purchase refused", game.output);
			Assert.Equal("[js] PageTransition.Error();", Page(game));
			Assert.Equal(0, User.gold);
			// Neither step grants gold or records a transaction.
			Assert.Empty(User.transactions);
		}
	}

	[Fact]
	public void FreeGoldOfferWallIsUnavailableAndTheAccessedFlagIsKept()
	{
		using (var game = MainPage()) {
			// The offer wall is unavailable, so the page gets an error after a second.
			game.Type("page OnShowTapjoyOffers {\"nextScene\":\"Shop\"}", "wait 1");
			Assert.Equal("[js] PageTransition.Error();", Page(game));
			game.Type("page OnGetTapjoyAccessed");
			// The first query answers false and marks the wall as accessed, so the next query
			// answers true.
			Assert.Equal("[js] PageTransition.Next({\"accessed\":false});", Page(game));
			game.Type("page OnGetTapjoyAccessed");
			Assert.Equal("[js] PageTransition.Next({\"accessed\":true});", Page(game));
		}
	}

	[Fact]
	public void VideoAdsAreUnavailableAndGrantNothing()
	{
		using (var game = MainPage()) {
			// Kept to show the ad grants no activation ticket.
			var tickets = Items(BsConnectionDummyServiceDatabase.ItemType.PartsActivateTicket);
			game.Type("page OnGetVideoAdClientStatus");
			// The page is told video ads are unavailable, yet the ad events are still answered
			// below.
			Assert.Equal("[js] PageTransition.Next({\"video_ads\":false});", Page(game));
			game.Type("page OnViewVideoAdActivateTicket", "wait 1");
			Assert.Equal("[js] PageTransition.Error();", Page(game));
			Assert.Equal(tickets, Items(BsConnectionDummyServiceDatabase.ItemType.PartsActivateTicket));
			game.Type("page OnViewVideoAdRaceBonus", "wait 1");
			Assert.Equal("[js] PageTransition.Error();", Page(game));
		}
	}

	[Fact]
	public void GasolineItemWindowUsesHalfAndFullTanksAndSharingNeedsSignIn()
	{
		using (var game = MainPage()) {
			game.Type("page OnUseItemWindow");
			// Item counts are read from the window so the decrements can be checked after use.
			var halves = (int)Json(game)["item_gasoline_half_num"];
			var tanks = (int)Json(game)["item_gasoline_num"];
			// GasTankS is the half tank and GasTankL the full one; after both the tank is full.
			game.Type("page OnUseItem {\"item\":\"GasTankS\"}", "page OnUseItem {\"item\":\"GasTankL\"}");
			Assert.Equal("[js] PageTransition.Next({\"gasoline\":100});", Page(game));
			game.Type("page OnUseItemWindow");
			Assert.Equal(halves - 1, (int)Json(game)["item_gasoline_half_num"]);
			Assert.Equal(tanks - 1, (int)Json(game)["item_gasoline_num"]);
			// The database also lost one half-tank item.
			Assert.Equal(halves - 1, Items(BsConnectionDummyServiceDatabase.ItemType.GasolineHalf));
			game.Type("page OnPostSocialNetwork {\"post\":\"twitter\",\"message\":\"hello\"}");
			Assert.Contains("[sns] Twitter: not signed in, nothing posted", game.output);
			// Posting without a signed-in account posts nothing, and the page gets Error(1).
			Assert.Equal("[js] PageTransition.Error(1);", Page(game));
		}
	}

	[Fact]
	public void PresentBoxReceivesOneAndInBulkAndKeepsTheHistory()
	{
		using (var game = MainPage()) {
			game.Type("page OnShowPresentBox {\"nextScene\":\"PresentBox\"}");
			// A new user's present box holds 6 presents.
			Assert.Equal(6, (int)Json(game)["num"]);
			game.Type("page OnReceivePresentBox {\"present_id\":1}");
			Assert.Equal(5, (int)Json(game)["num"]);
			Assert.DoesNotContain(Json(game)["items"], p => (int)p["present_id"] == 1);
			// Present 1 is coin: the starting 10000 becomes 13000.
			Assert.Equal(13000, User.coin);
			game.Type("page OnShowPresentBoxHistory");
			// History holds the one received present, the coin one.
			Assert.Equal("object_name_coin", (string)Json(game)["items"].Single()["name_id"]);
			game.Type("page OnShowPresentBox {\"category\":\"Parts\"}", "page OnPagePresentBox {\"page\":1}");
			// Page 1 of the Parts category lists these two parts.
			Assert.Equal(new[] { "parts_name_201", "parts_name_601" }, Json(game)["items"].Select(p => (string)p["name_id"]));
			game.Type("page OnReceivePresentBoxBulk {\"category\":\"Parts\",\"page\":1}");
			Assert.Empty(Json(game)["items"]);
			// Bulk receiving took presents 3 and 4, so with present 1 gone only 2, 5 and 6 remain.
			Assert.Equal(new[] { 2, 5, 6 }, User.presents.Select(p => p.present_no));
			game.Type("page OnShowPresentBoxHistory");
			// History now has the coin present and the two parts.
			Assert.Equal(3, Json(game)["items"].Count());
		}
	}

	[Fact]
	public void PresentBoxShowsTheFailWindowForAPresentAlreadyReceived()
	{
		using (var game = MainPage()) {
			game.Type("page OnShowPresentBox {\"nextScene\":\"PresentBox\"}", "page OnReceivePresentBox {\"present_id\":1}",
				"page OnReceivePresentBox {\"present_id\":1}");
			// Receiving present 1 a second time is refused.
			Assert.StartsWith("[js] PageTransition.Error(", Page(game));
			// The coin was paid once: still 13000.
			Assert.Equal(13000, User.coin);
			game.Type("page OnClosePresentBoxFailWindow");
			// Closing the fail window shows the box with the 5 presents left.
			Assert.Equal(5, (int)Json(game)["num"]);
		}
	}

	// WebController.StartRaceScene loads the Race scene once the ignition sound has ended.
	static void RaceSceneLoads(Game game)
	{
		// The race scene waits for the ignition sound; one more second lets it load.
		Assert.Contains("[sound] play /SE01_IGNITION_START_ENGINE", game.output);
		game.Type("wait 1");
		Assert.Equal("[scene] Race", game.Last("[scene]"));
	}

	[Fact]
	public void StoryMissionSelectsStageAndMissionAndReadiesTheRace()
	{
		using (var game = MainPage()) {
			game.Type("page OnStoryMissionStageSelect {\"nextScene\":\"Battle\"}");
			var stages = Json(game)["stages"];
			// The first stage is open (clear status 1).
			Assert.Equal(1, (int)stages[0]["clear_status"]);
			Assert.Equal(new[] { 2, 0 }, new[] { (int)stages[1]["clear_status"], (int)stages[1]["mission_clear_ratio"] });	// locked, nothing cleared
			game.Type("page OnStoryMissionMissionSelect {\"world_id\":1,\"stage_id\":1}");
			var mission = Json(game)["missions"][0];
			Assert.Equal(1, (int)mission["clear_status"]);
			game.Type("page OnStoryMissionReady {\"world_id\":1,\"stage_id\":1,\"mission_id\":0}");
			var next = GARRIREXRacing.instance.nextRaceParameter;
			Assert.Equal((int)mission["course_id"], next.stageId);
			Assert.Equal((string)mission["npc_name_id"], next.enemy.nameId);
			// The user starts with a full tank of 100, and readying takes the mission's
			// use_gasoline.
			Assert.Equal(100 - (int)mission["use_gasoline"], User.gasoline);
			// The race type set at ready time is what RaceEnds later uses to choose the start
			// call.
			Assert.Equal(GARRIREXRacing.RaceType.StoryMission, GARRIREXRacing.instance.raceResultParameter.raceType);
			RaceSceneLoads(game);
		}
	}

	[Fact]
	public void VsBattleSelectListsRivalsAndRaceGenericReadiesARaceWithOne()
	{
		using (var game = MainPage()) {
			game.Type("page OnVsBattleSelect {\"nextScene\":\"Battle\"}");
			// The third opponent listed is the first boss.
			var rival = Json(game)["opponents"][2];
			Assert.Equal("npc_name_boss_1", (string)rival["name"]);
			game.Type("page OnRaceGenericReady {\"api_ready\":\"vs_battles/ready\",\"api_start\":\"vs_battles/start\",\"api_result\":\"vs_battles/result\",\"param\":{\"user_id\":\"" + rival["user_id"] + "\"}}");
			var next = GARRIREXRacing.instance.nextRaceParameter;
			Assert.Equal("npc_name_boss_1", next.enemy.nameId);
			// A generic race carries no story data.
			Assert.Null(next.story);
			Assert.Equal(100 - (int)rival["use_gasoline"], User.gasoline);
			Assert.Equal(GARRIREXRacing.RaceType.RaceGeneric, GARRIREXRacing.instance.raceResultParameter.raceType);
			RaceSceneLoads(game);
		}
	}

	[Fact]
	public void BattlePageSchedulesTheEventEnemyLeaveNotificationOnly()
	{
		using (var game = MainPage()) {
			// Leave time one hour ahead, end time one hour past.
			string leave = DateTime.Now.AddHours(1).ToString("yyyy-MM-dd HH:mm:ss"), end = DateTime.Now.AddHours(-1).ToString("yyyy-MM-dd HH:mm:ss");
			game.Type("page OnReceiveEventEnemyLeaveTime {\"nextScene\":\"Battle\",\"message\":\"Boss leaves soon\",\"message2\":\"Event over\",\"leave_time\":\"" + leave
				+ "\",\"end_time\":\"" + end + "\",\"offset_seconds\":600,\"offset_seconds2\":60}");
			var line = game.Last("[notification]");
			Assert.EndsWith(" s: GARRIREX Racing: Boss leaves soon (id 4)", line);
			// 3600 s to leave minus the 600 s offset is 3000 s; the third space-separated field
			// must lie in 2990–3000, allowing for time that passed.
			Assert.InRange(int.Parse(line.Split(' ')[2]), 2990, 3000);
			// The end time has already passed, so no end notification is scheduled.
			Assert.DoesNotContain(game.output, l => l.Contains("Event over"));
			game.Type("page OnReceiveEventEnemyLeaveTime {\"nextScene\":\"Battle\",\"message\":\"Boss leaves at once\",\"leave_time\":\"" + leave
				+ "\",\"end_time\":\"" + end + "\",\"offset_seconds\":600,\"offset_seconds2\":60}");
			// A message without message2 still schedules the leave notification under the same id
			// 4.
			Assert.EndsWith(": Boss leaves at once (id 4)", game.Last("[notification]"));	// without a second message
		}
	}

	// The race's part, which the Race scene does: RaceControllerSceneInitScript.StateRaceStart tells the server the race
	// started, RaceControllerGoalScript.SetupRaceResultParameter fills GARRIREXRacing.instance.raceResultParameter at the
	// goal, then the goal script loads OutGame, whose start page is the result page. The Race scene is skipped here.
	static void RaceEnds(Game game, bool win)
	{
		// Both the result holder and the race id were set when the race was readied.
		var race = GARRIREXRacing.instance.raceResultParameter;
		var raceId = GARRIREXRacing.instance.nextRaceParameter.raceId;
		// Generic races are started through RaceStart with their start API; story missions through
		// StoryMissionsStart.
		if (race.raceType == GARRIREXRacing.RaceType.RaceGeneric) {
			GARRIREXRacing.service.bsConnection.RaceStart(new JalvoDex.Protocol.RaceStart.Request { raceId = raceId, apiName = "vs_battles/start" }, (r, e) => Assert.Equal(AsyncRequestError.None, e));
		} else {
			GARRIREXRacing.service.bsConnection.StoryMissionsStart(new JalvoDex.Protocol.StoryMissionsStart.Request { raceId = raceId }, (r, e) => Assert.Equal(AsyncRequestError.None, e));
		}
		// These stand in for what the goal script would record.
		race.isWin = win;
		race.useNitro = 2;
		race.goalTime = 61.5f;
		UnityEngine.SceneManagement.SceneManager.LoadScene("OutGame");
		// Thirty frames let OutGame load and its result page open.
		game.Type("frames 30");
	}

	[Fact]
	public void StoryMissionResultIsSentShownAndEnds()
	{
		using (var game = MainPage()) {
			game.Type("page OnStoryMissionReady {\"nextScene\":\"Battle\",\"world_id\":1,\"stage_id\":1,\"mission_id\":0}");
			RaceEnds(game, true);
			Assert.EndsWith("/result.html", game.Last("[webview] load"));
			game.Type("page OnStartResult");
			var result = Json(game);
			Assert.True((bool)result["is_win"]);
			// Mission 0's reward of 500 takes the coin from 10000 to 10500.
			Assert.Equal(500, (int)result["race_reward"]);
			Assert.Equal(10500, User.coin);
			Assert.Equal(1, User.lastStoryMissionMissionCount);
			game.Type("page OnEndResult {\"nextScene\":\"Battle\"}");
			Assert.Equal("[js] PageTransition.Next();", Page(game));
			// Ending the result page clears the race result holder.
			Assert.Null(GARRIREXRacing.instance.raceResultParameter);
		}
	}

	[Fact]
	public void LostRaceGenericResultIsSentAndTheRaceRestarts()
	{
		using (var game = MainPage()) {
			// npc-1-1-0 is passed as the opponent's user id.
			game.Type("page OnRaceGenericReady {\"nextScene\":\"Battle\",\"api_ready\":\"vs_battles/ready\",\"api_start\":\"vs_battles/start\",\"api_result\":\"vs_battles/result\",\"param\":{\"user_id\":\"npc-1-1-0\"}}");
			RaceEnds(game, false);
			game.Type("page OnStartResult");
			Assert.False((bool)Json(game)["is_win"]);
			// A lost race pays nothing: coin stays 10000.
			Assert.Equal(10000, User.coin);
			game.Type("page OnRestartRace");
			// The restart readies the race again and takes gasoline again: 80 left of the 100.
			Assert.Equal(80, User.gasoline);
			// The saved ready request counts the restart as revenge 1.
			Assert.Equal(1, (int)((JalvoDex.Protocol.RaceReady.Request)GARRIREXRacing.instance.raceResultParameter.savedRequest).parameters["revenge_num"]);
			RaceSceneLoads(game);
		}
	}
}
