// Garage pages: garage, battle car list, car box, grade-up, dress-up, tune-up, parts power-up, selling.
// Each test starts at Boot, registers and logs in through the page events, then types the job's page events.
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test builds its own Game inside a using block, so each starts from a fresh save folder
/// that is deleted on Dispose. Game works through static HostLoop state, which is why the assembly
/// turns off xUnit's parallel runs; two games at once would share that state.
/// </summary>
public class GarageTests
{
	// Fresh start → title → terms (Accept) → registration, first avatar and car → logged in on the garage page.
	// The tutorial race between the first car and the tutorial's end needs the Race scene, which has no objects yet:
	// only that step is the service call (set-up), everything else goes through the page events.
	static Game LoggedIn()
	{
		// The defaults start at the Boot scene, run 2 frames, and use a fresh temporary save
		// folder, so every LoggedIn call registers a brand-new user.
		var game = new Game();
		// The commands run one by one, in order, through HostProgram.Execute. The nickname field
		// carries Base64 text, as in OptionTests' B64 helper, and the avatar and car ids chosen
		// here decide the starting garage that later assertions count on (the first car is car 6).
		game.Type("frames 5", "wait 3", "page OnStartTitlePage", "page OnGameStart", "click Accept", "wait 2",
			"page OnTutorialStart {\"nextScene\":\"Tutorial\"}", "page OnUserRegist {\"nickname\":\"dGVzdA==\"}",
			"page OnWaitUserRegist", "wait 8", "page OnStartAvatarRegist {\"select_avatar_id\":1}",
			"page OnStartCarRegist {\"select_car_id\":6}");
		// The callback throws away both the response and the error, so if this set-up step fails
		// it shows up only as later page assertions failing.
		GARRIREXRacing.service.bsConnection.TutorialTutorialEnd(
			new JalvoDex.Protocol.TutorialTutorialEnd.Request { reference = GARRIREXRacing.instance.playerData }, (r, e) => { });
		// Starting again from the title with reserveScene Garage is what puts the logged-in player
		// on the garage page that each test expects.
		game.Type("page OnReturnTitle", "page OnStartTitlePage", "page OnGameStart {\"reserveScene\":\"Garage\"}", "wait 1");
		return game;
	}

	// The presents of a new user (coins, parts 201 and 601, two activation tickets, an exchange item) taken from the present box.
	static Game WithPresents()
	{
		// One bulk receive with category All and page 1 takes the whole present box. The tests
		// built on this start with 13000 coins: PartsPowerUpErrorPages checks that figure, and
		// every later coin number is worked out from it.
		return LoggedIn().Type("page OnShowPresentBox {\"nextScene\":\"PresentBox\"}",
			"page OnReceivePresentBoxBulk {\"category\":\"All\",\"page\":1}", "page OnShowGaragePage {\"nextScene\":\"Garage\"}");
	}

	// The JSON of the last PageTransition.Next the page got.
	static JObject Next(Game game)
	{
		// Last returns null if the page never got a PageTransition.Next, and then Substring
		// throws, so a missing page reply fails the test here.
		string line = game.Last("[js] PageTransition.Next(");
		// Removing the prefix and then trimming any trailing run of ';' and ')' leaves only the
		// JSON. For example, "[js] PageTransition.Next({\"a\":1});" becomes "{\"a\":1}". The
		// object's closing '}' stops the trim.
		return JObject.Parse(line.Substring("[js] PageTransition.Next(".Length).TrimEnd(';', ')'));
	}

	/// <summary>
	/// Car lists keep their entries under "cars" and parts lists under "parts". An entry without a
	/// have_id makes the int cast throw.
	/// </summary>
	static int[] HaveIds(JObject page, string list = "cars")
	{
		return page[list].Select(c => (int)c["have_id"]).ToArray();
	}

	[Fact]
	public void GarageSetsMyCarAndFavouriteAndShowsTheCar()
	{
		using (var game = LoggedIn()) {
			game.Type("page OnShowGaragePage {\"width\":1280,\"height\":720}");
			Assert.Equal("car_name_6", (string)Next(game)["name_id"]);
			// The filter [1] keeps only maker 1. The next assertion checks the ascending power
			// order by comparing the list with a sorted copy of its own powers.
			game.Type("page OnGarageCarSelectList {\"sort\":\"Power\",\"order\":\"Ascending\",\"maker_id\":[1]}");
			var list = Next(game);
			Assert.All(list["cars"], c => Assert.Equal(1, (int)c["maker_id"]));
			Assert.Equal(list["cars"].Select(c => (int)c["power"]).OrderBy(p => p), list["cars"].Select(c => (int)c["power"]));
			// Because the order is ascending, the last entry has the highest power.
			int top = (int)list["cars"].Last()["have_id"];	// the strongest car of maker 1 (car 40401)
			game.Type("page OnGarageSelectCar {\"have_id\":" + top + "}");
			Assert.Equal("car_name_40401", (string)Next(game)["name_id"]);
			// The list is read again after the favourite flag is set, so the flags checked below
			// are the ones the page gets back, not the ones it sent. mycar being true shows that
			// selecting the car also made it the player's car.
			game.Type("page OnSetFavoriteCar {\"have_id\":" + top + ",\"favorite\":true}", "page OnGarageCarSelectList");
			var car = Next(game)["cars"].Single(c => (int)c["have_id"] == top);
			Assert.True((bool)car["mycar"]);
			Assert.True((bool)car["favorite_flag"]);
			Assert.StartsWith("Car060501", Object.FindObjectOfType<GarageManager>().getNormalCar().name);

			// Viewing a car hides the web view and hands control to the 3D view. A press and
			// release of Back brings the web view back.
			game.Type("page OnGarageViewCar {\"car_name\":\"GT-X\"}");
			Assert.False(UIWebViewScript.Instance.IsVisible);
			Assert.Equal("GT-X", Object.FindObjectOfType<ViewCarUIScript>().carName);
			game.Type("press Back", "release Back");
			Assert.True(UIWebViewScript.Instance.IsVisible);
		}
	}

	// A maker sort lists each maker's cars together, in the makers' order (their sort_no in the master data).
	[Fact]
	public void AMakerSortListsEachMakersCarsTogether()
	{
		using (var game = LoggedIn()) {
			game.Type("page OnGarageCarSelectList {\"sort\":\"Maker\",\"order\":\"Ascending\"}");
			var makers = Next(game)["cars"].Select(c => (int)c["maker_id"]).ToArray();
			// The starting garage holds cars from three makers. The comparison uses maker_id
			// order, so it passes only while the sort_no order of the master data ranks makers the
			// same way as their ids.
			Assert.Equal(3, makers.Distinct().Count());
			Assert.Equal(makers.OrderBy(m => m), makers);
		}
	}

	[Fact]
	public void BattleCarListHoldsFavouritesAndMyCar()
	{
		using (var game = LoggedIn()) {
			// have_id 12 is marked as a favourite first. The battle list then holds exactly that
			// car and the player's car. The descending power sort puts the favourite first, so its
			// power is above that of the player's car.
			game.Type("page OnSetFavoriteCar {\"have_id\":12,\"favorite\":true}",
				"page OnBattleCarSelectList {\"sort\":\"Power\",\"order\":\"Descending\"}");
			var cars = Next(game)["cars"];
			Assert.Equal(2, cars.Count());
			Assert.True((bool)cars[0]["favorite_flag"]);
			Assert.True((bool)cars[1]["mycar"]);
		}
	}

	[Fact]
	public void CarBoxSwapMovesACarOutOfTheGarage()
	{
		using (var game = LoggedIn()) {
			// request:true loads the car-box list before the swap page's counts are read.
			game.Type("page OnCarBoxCarList {\"request\":true}", "page OnShowCarBoxSwapTop");
			int before = (int)Next(game)["have_cars_num"];
			game.Type("page OnShowSwapGarageList");
			// The current player's car is skipped, so the swap moves some other garage car.
			int id = HaveIds(Next(game)).First(h => h != GARRIREXRacing.instance.playerData.myCarHaveId);
			game.Type("page OnCarBoxSwap {\"car_box_cars\":[],\"garage_cars\":[" + id + "]}");
			var swap = Next(game);
			// Moving one car takes the garage count down by one and leaves exactly one car in the
			// box. For example, 4 before becomes 3 after, with 1 in the box.
			Assert.Equal(before - 1, (int)swap["have_cars_num"]);
			Assert.Equal(1, (int)swap["car_box_cars_num"]);
			game.Type("page OnShowSwapCarBoxList");
			Assert.Equal(new[] { id }, HaveIds(Next(game)));
			game.Type("page OnCarBoxViewCar {\"have_id\":" + id + "}");
			// Viewing a boxed car loads that have_id into WebController.
			Assert.Equal(id, UnityEngine.Object.FindObjectOfType<WebController>().GetLoadCarHaveId());
			// After leaving the car box, the garage list must no longer hold the moved car.
			game.Type("page OnExitCarBox", "page OnGarageCarSelectList");
			Assert.DoesNotContain(id, HaveIds(Next(game)));
		}
	}

	[Fact]
	public void GradeUpMergesBaseAndMaterialIntoTheNextCar()
	{
		using (var game = LoggedIn()) {
			game.Type("page OnCarGradeUpBaseCarList");
			// The first car that is not the player's car is the base. result.before below shows it
			// is a car 6.
			var base0 = Next(game)["cars"].First(c => !(bool)c["mycar"]);
			int baseId = (int)base0["have_id"];
			game.Type("page OnCarGradeUpSelectBaseCar {\"have_id\":" + baseId + "}");
			var material = Next(game);
			// use_coin is the grade-up price.
			Assert.Equal(1000, (int)material["use_coin"]);
			int materialId = (int)material["cars"].Single()["have_id"];	// car 54, the material of car 6
			game.Type("page OnCarGradeUpSelectMaterialCar {\"have_id\":" + materialId + "}", "page OnGradeUpCar");
			var result = Next(game);
			Assert.Equal("car_name_6", (string)result["before"]["name_id"]);
			Assert.Equal("car_name_30201", (string)result["after"]["name_id"]);
			game.Type("page OnCloseGradeUpCarResultWindow", "page OnGarageCarSelectList");
			var cars = HaveIds(Next(game));
			Assert.DoesNotContain(baseId, cars);
			Assert.DoesNotContain(materialId, cars);
			// The start of 10000 coins minus the 1000 use_coin checked above leaves 9000. The base
			// and the material both disappear from the garage.
			Assert.Equal(9000, GARRIREXRacing.instance.playerData.serverRawPlayerBase.coin);
		}
	}

	[Fact]
	public void GradeUpWithAWrongMaterialIsRefused()
	{
		using (var game = LoggedIn()) {
			// have_id 16 does not fit as material for base 10.
			game.Type("page OnCarGradeUpBaseCarList", "page OnCarGradeUpSelectBaseCar {\"have_id\":10}",
				"page OnCarGradeUpSelectMaterialCar {\"have_id\":16}", "page OnGradeUpCar");
			// The dialog must be the very last printed line, and no result with "after" may be
			// printed.
			Assert.StartsWith("[dialog 10000]", game.output.Last());
			Assert.DoesNotContain(game.output, l => l.Contains("\"after\""));
			// Clicking OK on this dialog reloads the title page.
			game.Type("click OK");
			Assert.EndsWith("title.html", game.Last("[webview] load"));
		}
	}

	[Fact]
	public void DressUpIsStoredAndChangesTheGarageCar()
	{
		using (var game = LoggedIn()) {
			// have_id 14 is a car 40401, which the dress_up_car_id assertion below confirms.
			game.Type("page OnGarageSelectCar {\"have_id\":14}", "page OnCarDressUp");
			Assert.Equal(40401, (int)Next(game)["dress_up_car_id"]);
			// The events cover each kind of dress-up. The wing/aero event also switches the garage
			// camera to Aero, and the alignment event gives align.shakou its positive value.
			game.Type("page OnDressUpTabSelected {\"type\":\"Wheel\"}", "page OnWheelSelected {\"id\":1002}", "page OnNeonSelected {\"id\":1}",
				"page OnStickerRemoved {\"remove\":true}", "page OnDisplayVehicleHeight {\"level\":2}",
				"page OnWingAeroSelected {\"dress_up_car_id\":40401,\"color_index\":3,\"wing_aero_index\":1,\"remove_sticker\":false,\"camera_type\":\"Aero\"}",
				"page OnSendAlignment {\"height\":2,\"front_offset\":1,\"front_camber\":2,\"rear_offset\":0,\"rear_camber\":1}");
			var garage = Object.FindObjectOfType<GarageManager>();
			Assert.Equal(GarageCameraController.CameraMode.Aero, garage.cameraMode);
			// The front-left suspension is found by its tag, and its first child is the wheel
			// model that was just chosen.
			var sus = garage.getNormalCar().GetComponentsInChildren<Transform>().First(t => t.gameObject.tag == "CarParts_SusFrontL");
			Assert.StartsWith("Wheel001002", sus.GetChild(0).name);
			Assert.True(garage.carWheels.align.shakou > 0);
			// OnMoveDressUp followed by OnCarDressUp opens the page again. The camera goes back to
			// Color, and the values read back are the ones sent above: color 3, wing 1, height
			// level 2, rear camber 1.
			game.Type("page OnMoveDressUp", "page OnCarDressUp");
			var info = Next(game);
			Assert.Equal(GarageCameraController.CameraMode.Color, garage.cameraMode);
			Assert.Equal(3, (int)info["color_index"]);
			Assert.Equal(1, (int)info["wing_aero_index"]);
			Assert.Equal(2, (int)info["vehicle_height_level"]);
			Assert.Equal(1, (int)info["rear_camber_angle_level"]);
			Assert.True((bool)info["wheels"].Single(w => (int)w["id"] == 1002)["is_set"]);
		}
	}

	[Fact]
	public void NeonOnACarWithoutNeonIsRefused()
	{
		using (var game = LoggedIn()) {
			// Neon selected on the starting car is refused, and the refusal appears as dialog
			// 10000, the last line printed.
			game.Type("page OnCarDressUp", "page OnNeonSelected {\"id\":1}");
			Assert.StartsWith("[dialog 10000]", game.output.Last());
		}
	}

	[Fact]
	public void TuneUpAttachedPartShowsOnTheSlot()
	{
		using (var game = WithPresents()) {
			// The Transmission slot lists exactly one part, the present part 201.
			game.Type("page OnTuneUp", "page OnTuneUpPartsList {\"slot_type\":\"Transmission\"}");
			var part = Next(game)["parts"].Single();
			Assert.Equal(201, (int)part["id"]);
			game.Type("page OnSetParts {\"slot_type\":\"Transmission\",\"have_id\":" + (int)part["have_id"] + "}");
			var top = Next(game);
			Assert.Equal(201, (int)top["parts_slot"].Single(s => (string)s["type"] == "Transmission")["parts"]["id"]);
			// Attaching the part gives a dash of 3300 and starts a 600 attachment time, which the
			// page gets through PartsAttachmentTime.
			Assert.Equal(3300, (int)top["dash"]);
			Assert.Contains("[js] PartsAttachmentTime.updatePartsAttachmentTime(600);", game.output);

			game.Type("page OnPartsActivateRightNowWindow");
			// The presents brought two activation tickets. Using one ends the wait at once, so
			// activate_time reads 0.
			Assert.Equal(2, (int)Next(game)["ticket_num"]);
			game.Type("page OnUsePartsActivateTicket", "page OnTuneUp");
			Assert.Equal(0, (int)Next(game)["activate_time"]);
			game.Type("page OnRemoveParts {\"have_id\":" + (int)part["have_id"] + "}");
			// After the removal, the parts of every slot is JSON null, not missing.
			Assert.All(Next(game)["parts_slot"], s => Assert.Equal(JTokenType.Null, s["parts"].Type));
			// Max tuning fills two slots, one for each present part (201 and 601). Removing all
			// brings the count back to 0.
			game.Type("page OnSetMaxTuningParts");
			Assert.Equal(2, (int)Next(game)["used_slot_size"]);
			game.Type("page OnRemoveAllParts");
			Assert.Equal(0, (int)Next(game)["used_slot_size"]);
		}
	}

	[Fact]
	public void PartsPowerUpUsesTheMaterialAndMarksFavourites()
	{
		using (var game = WithPresents()) {
			// have_id 17 is the base and have_id 18 the material, the two present parts.
			game.Type("page OnPartsPowerUpTop", "page OnBasePartsList", "page OnSelectBaseParts {\"have_id\":17}",
				"page OnMaterialPartsList", "page OnChangeMaterialPartsSelect {\"have_id\":18,\"selected\":true}");
			Assert.Equal(100, (int)Next(game)["use_coin"]);
			game.Type("page OnFinishMaterialParts", "page OnPowerUpParts");
			var result = Next(game);
			Assert.Equal(0, (int)result["status"]);
			Assert.Equal(50, (int)result["after"]["kyoka_do"]);
			game.Type("page OnFinishPowerUpResult");
			// 13000 coins minus the 100 use_coin leaves 12900.
			Assert.Equal(12900, (int)Next(game)["coin"]);
			game.Type("page OnSetFavoriteParts {\"have_id\":17,\"favorite\":true}", "page OnPartsList");
			var parts = Next(game)["parts"];
			// The material is used up, so only the base, now marked as a favourite, is left in the
			// list.
			Assert.Equal(17, (int)parts.Single()["have_id"]);
			Assert.True((bool)parts.Single()["favorite_flag"]);
		}
	}

	[Fact]
	public void PartsPowerUpErrorPages()
	{
		using (var game = WithPresents()) {
			// This test skips the list events and goes straight to the selections. is_campaign
			// true is answered with an Error page carrying status 1, not a dialog.
			game.Type("page OnPartsPowerUpTop", "page OnSelectBaseParts {\"have_id\":17}",
				"page OnChangeMaterialPartsSelect {\"have_id\":18,\"selected\":true}", "page OnPowerUpParts {\"is_campaign\":true}");
			Assert.Equal("[js] PageTransition.Error({\"status\":1});", game.output.Last());
			// With no material left, power-up shows dialog 20139, and no coins are taken.
			game.Type("page OnRemoveAllMaterialParts", "page OnPowerUpParts");
			Assert.StartsWith("[dialog 20139]", game.output.Last());	// PartsPowerUpWrongExec: no material
			Assert.Equal(13000, GARRIREXRacing.instance.playerData.serverRawPlayerBase.coin);
		}
	}

	[Fact]
	public void SoldCarsAreGoneAndMedalsBuyAndExchangeCars()
	{
		using (var game = WithPresents()) {
			// Selling have_id 8 for coins pays 500, so 13000 becomes 13500.
			game.Type("page OnSellTop", "page OnSellCarList", "page OnChangeSellCarSelect {\"have_id\":8,\"selected\":true}", "page OnSellCarConfirm");
			Assert.Equal(500, (int)Next(game)["sale_coin"]);
			game.Type("page OnSellCar {\"type\":\"coin\"}");
			var list = Next(game);
			Assert.Equal(13500, (int)list["coin"]);
			Assert.DoesNotContain(8, HaveIds(list));
			// Selling have_id 14 for medals gives 10 medals. Buying car 30101 below spends all of
			// them.
			game.Type("page OnChangeSellCarSelect {\"have_id\":14,\"selected\":true}", "page OnSellCar {\"type\":\"medal\"}");
			list = Next(game);
			Assert.Equal(10, (int)list["medal"]);
			Assert.DoesNotContain(14, HaveIds(list));

			game.Type("page OnBuyCarList", "page OnBuyCar {\"id\":30101}");
			Assert.Equal(0, (int)Next(game)["medal"]);
			// Rarity 30204 lists one low car, id 50. Buying it uses the only exchange item.
			game.Type("page OnBuyLowCarList", "page OnBuyLowCarRarityList {\"id\":30204}");
			Assert.Equal(50, (int)Next(game)["cars"].Single()["id"]);
			game.Type("page OnBuyLowCar {\"id\":50}");
			Assert.Equal(0, (int)Next(game)["exchange_item_num"]);
			game.Type("page OnGarageCarSelectList");
			var names = Next(game)["cars"].Select(c => (string)c["name_id"]).ToList();
			// One car 30101 was bought here, so the count of two means the garage already held
			// one.
			Assert.Equal(2, names.Count(n => n == "car_name_30101"));
			Assert.Single(names, "car_name_50");	// the one sold first (have_id 8) was a car 50 too
		}
	}

	[Fact]
	public void BuyingAMedalCarWithoutMedalsIsRefused()
	{
		using (var game = LoggedIn()) {
			// Without presents or sales the player has no medals, and the purchase ends in dialog
			// 10009.
			game.Type("page OnBuyCarList", "page OnBuyCar {\"id\":30101}");
			Assert.StartsWith("[dialog 10009]", game.output.Last());
		}
	}

	[Fact]
	public void SoldPartsAreGoneFromTheNextList()
	{
		using (var game = WithPresents()) {
			// have_id 18 sells for 100 coins: 13000 becomes 13100, and only part 17 is left.
			game.Type("page OnSellPartsList", "page OnChangeSellPartsSelect {\"have_id\":18,\"selected\":true}", "page OnSellPartsConfirm");
			Assert.Equal(100, (int)Next(game)["sale_coin"]);
			game.Type("page OnSellParts");
			var list = Next(game);
			Assert.Equal(13100, (int)list["coin"]);
			Assert.Equal(new[] { 17 }, HaveIds(list, "parts"));
			// The sell top page shows the same coin total as the parts list.
			game.Type("page OnSellTop");
			Assert.Equal(13100, (int)Next(game)["coin"]);
		}
	}
}
