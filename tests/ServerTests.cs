/*
 * Drives the dummy game server directly through IBsConnectionService calls, with no pages in
 * between. Each test starts a Game, and may register and verify a user through Registered. It then
 * sends requests through Ask and checks the answer, the dummy's database and the client's player
 * data. Ask works only because the dummy calls its callback before returning. Ready and Run wrap
 * the story-mission ready, start and result calls that several tests chain. Server, Db and Player
 * are properties, so each use reads the live objects of the current Game rather than a cached
 * copy.
 */
using System;
using System.IO;
using System.Linq;
using JalvoDex.Protocol;
using Xunit;

// The game server (the project's in-process dummy behind GARRIREXRacing.service.bsConnection): the story loop from
// registration to a race result, and the rules and refusals it computes from its database.
public class ServerTests
{
	/// <summary>
	/// The service the game is using at the moment, read again on each use so that each new Game's
	/// service is the one called.
	/// </summary>
	static IBsConnectionService Server { get { return GARRIREXRacing.service.bsConnection; } }
	/// <summary>
	/// The cast assumes the dummy is the running service; with any other implementation it throws
	/// InvalidCastException. The database is reached through the service's db field.
	/// </summary>
	static BsConnectionDummyServiceDatabase Db { get { return ((BsConnectionDummyService)Server).db; } }
	/// <summary>
	/// The client-side player data that requests carrying reference = Player update when they
	/// succeed.
	/// </summary>
	static PlayerDataScript Player { get { return GARRIREXRacing.instance.playerData; } }

	// Calls the server and returns its answer (the dummy answers at once).
	static (T res, AsyncRequestError err) Ask<T>(Action<AsyncCallback<T>> call)
	{
		// Starts as default so that a callback that never runs leaves a recognisable answer.
		T res = default(T);
		// If the callback is not called before call returns, err stays Uninitialized and every
		// Success assertion on it fails, so an asynchronous answer shows up as a failure rather
		// than passing by chance.
		AsyncRequestError err = AsyncRequestError.Uninitialized;
		call((r, e) => { res = r; err = e; });
		return (res, err);
	}

	// A game whose dummy server has read its database, with a registered user (as the registration page does).
	static Game Registered(out UsersVerify.Response user, string save = null)
	{
		// Twenty frames let the game start and the dummy read its database before any request is
		// sent.
		var game = new Game(save: save).Type("frames 20");
		// Registration returns a verifyId, which verification then trades for the userId and
		// passphrase that Login needs.
		var reg = Ask<UsersRegister.Response>(cb => Server.UsersRegister(new UsersRegister.Request { name = "Taro", language = 1 }, cb));
		Assert.Equal(AsyncRequestError.Success, reg.err);
		var ver = Ask<UsersVerify.Response>(cb => Server.UsersVerify(new UsersVerify.Request { verifyId = reg.res.verifyId }, cb));
		Assert.Equal(UsersVerify.Response.Status.Success, ver.res.status);
		user = ver.res;
		return game;
	}

	[Fact]
	public void RegisterLoginGarageAndAStoryMissionRoundTrip()
	{
		UsersVerify.Response user;
		using (Registered(out user)) {
			var login = Ask<Login.Response>(cb => Server.Login(new Login.Request { user_id = user.userId, passphrase = user.passphrase, reference = Player }, cb));
			Assert.Equal(AsyncRequestError.Success, login.err);
			// A freshly registered user has tutorial phase 0.
			Assert.Equal(0, login.res.tutorial_phase);
			Assert.Equal(AsyncRequestError.Success, Ask<GetBase.Response>(cb => Server.GetBase(new GetBase.Request { reference = Player }, cb)).err);
			Assert.Equal("Taro", Player.serverRawPlayerBase.name);
			Assert.Equal(AsyncRequestError.Success, Ask<UserCarsGetGarageCars.Response>(cb => Server.UserCarsGetGarageCars(new UserCarsGetGarageCars.Request { reference = Player }, cb)).err);
			// The client's car array must hold exactly as many cars as the database keeps for the
			// user.
			Assert.Equal(Db.user.cars.Count, Player.GetHaveCarArray().Length);
			// The same car id is expected as the player's car in the readied race below.
			Assert.Equal(30204, Player.myCar.common.id);
			// each answer sets the client's server clock
			HostProgram.Frames(1);
			// One frame lets the answer's time reach the clock service; the server time must then
			// be within a minute of the machine's UTC clock.
			Assert.InRange((GARRIREXRacing.service.clockService.serverTime - DateTime.UtcNow).TotalSeconds, -60, 60);
			// Kept so the reward and the gasoline cost can be checked as differences.
			int coin = Player.serverRawPlayerBase.coin, gasoline = Player.serverRawPlayerBase.gasoline;

			var ready = Ask<StoryMissionReady.Response>(cb => Server.StoryMissionsReady(new StoryMissionReady.Request { world_id = 1, stage_id = 1, mission_id = 0 }, cb));
			Assert.Equal(AsyncRequestError.Success, ready.err);
			Assert.Equal(0, ready.res.status);
			// Readying mission 1-1-0 costs 10 gasoline, taken at ready time, before the race
			// starts.
			Assert.Equal(gasoline - 10, ready.res.gasoline);
			var race = ready.res.nextRaceParameter;
			Assert.Equal(30204, race.player.car.id);
			Assert.Equal(50, race.enemy.car.id);
			string raceId = race.raceId;
			Assert.Equal(AsyncRequestError.Success, Ask<StoryMissionsStart.Response>(cb => Server.StoryMissionsStart(new StoryMissionsStart.Request { raceId = raceId, reference = Player }, cb)).err);
			// Passing the race id from ready links start and result to the same race.
			var result = Ask<StoryMissionsResult.Response>(cb => Server.StoryMissionsResult(new StoryMissionsResult.Request { race_id = raceId, is_win = true }, cb));
			Assert.Equal(AsyncRequestError.Success, result.err);
			Assert.True((bool)result.res.raw["is_win"]);
			// A win on mission 0 pays 500 coin, and the client's base is updated to match, e.g.
			// 10000 becomes 10500.
			Assert.Equal(500, result.res.raw["race_reward"]);
			Assert.Equal(coin + 500, Player.serverRawPlayerBase.coin);
			// Winning the current mission moves the story on by one mission.
			Assert.Equal(1, Db.user.lastStoryMissionMissionCount);
		}
	}

	[Theory]
	[InlineData(true, false)]
	[InlineData(false, true)]
	public void LoginIsRefusedForAnotherUserOrPassPhrase(bool rightUser, bool rightPass)
	{
		UsersVerify.Response user;
		using (Registered(out user)) {
			// One theory row sends an unknown user id with the right passphrase, the other the
			// right user with a passphrase prefixed by "x"; both must be refused the same way.
			var req = new Login.Request { user_id = rightUser ? user.userId : "0000001", passphrase = rightPass ? user.passphrase : "x" + user.passphrase, reference = Player };
			Assert.Equal(AsyncRequestError.GarrirexIdLoginUserNotFound, Ask<Login.Response>(cb => Server.Login(req, cb)).err);
			// A refused login records no login time.
			Assert.Null(Db.user.lastLoginDateUtc);
		}
	}

	// A full item fills the tank, a half item adds half of it (up to full); an item you don't have is refused.
	[Fact]
	public void GasolineItemsRefillAndOneYouDontHaveIsRefused()
	{
		using (new Game().Type("frames 20")) {
			// Emptying the tank makes the full item's effect visible as 0 → 100.
			Db.user.gasoline = 0;
			Assert.Equal(AsyncRequestError.Success, Ask<UserItemsUseGasoline.Response>(cb => Server.UserItemsUseGasoline(new UserItemsUseGasoline.Request { reference = Player }, cb)).err);
			Assert.Equal(100, Db.user.gasoline);
			// Using one full tank leaves 9 in the item list, so each use removes exactly one item.
			Assert.Equal(9, Db.Count(BsConnectionDummyServiceDatabase.ItemType.Gasoline));
			// 80 plus half a tank (50) would be 130, which the dummy caps at 100.
			Db.user.gasoline = 80;
			Assert.Equal(AsyncRequestError.Success, Ask<UserItemsUseGasolineHalf.Response>(cb => Server.UserItemsUseGasolineHalf(new UserItemsUseGasolineHalf.Request { reference = Player }, cb)).err);
			Assert.Equal(100, Db.user.gasoline);

			// Without any full tank left, the request must fail and change nothing.
			Db.user.itemList.RemoveAll(i => i.type == BsConnectionDummyServiceDatabase.ItemType.Gasoline);
			Db.user.gasoline = 0;
			Assert.Equal(AsyncRequestError.Game_Execute_Failed, Ask<UserItemsUseGasoline.Response>(cb => Server.UserItemsUseGasoline(new UserItemsUseGasoline.Request { reference = Player }, cb)).err);
			Assert.Equal(0, Db.user.gasoline);
			// The half tank used above also left 9 items, and the refused request took none.
			Assert.Equal(9, Db.Count(BsConnectionDummyServiceDatabase.ItemType.GasolineHalf));
		}
	}

	[Fact]
	public void SellingACarPaysItsPriceAndRemovesItButMyCarIsNotForSale()
	{
		using (new Game().Type("frames 20")) {
			// A car other than the user's own car, picked by its car id.
			var sold = Db.user.cars.Find(c => c.common.id == 40401);
			int coin = Db.user.coin, count = Db.user.cars.Count;
			var sale = Ask<SalesSaleCar.Response>(cb => Server.SalesSaleCar(new SalesSaleCar.Request { haveId = new[] { sold.possession.have_id }, reference = Player }, cb));
			Assert.Equal(AsyncRequestError.Success, sale.err);
			// This car sells for 9000 coin; both the database and the client's player base get the
			// new total.
			Assert.Equal(coin + 9000, Db.user.coin);
			Assert.Equal(coin + 9000, Player.serverRawPlayerBase.coin);
			Assert.DoesNotContain(sold, Db.user.cars);
			// The client drops the sold car from its own garage as well.
			Assert.Null(Player.GetHaveCar(sold.possession.have_id));

			var mine = new SalesSaleCar.Request { haveId = new[] { Db.user.myCar.possession.have_id }, reference = Player };
			// Selling the user's own car is refused as a server error; the car count and coin
			// after it equal those after the first sale.
			Assert.Equal(AsyncRequestError.BsPacketServerError, Ask<SalesSaleCar.Response>(cb => Server.SalesSaleCar(mine, cb)).err);
			Assert.Equal(count - 1, Db.user.cars.Count);
			Assert.Equal(coin + 9000, Db.user.coin);
		}
	}

	static StoryMissionReady.Response Ready(int world, int stage, int mission, AsyncRequestError expected = AsyncRequestError.Success)
	{
		// Checks the error against the expected one and still returns the response, which may be
		// null when refused.
		var ready = Ask<StoryMissionReady.Response>(cb => Server.StoryMissionsReady(new StoryMissionReady.Request { world_id = world, stage_id = stage, mission_id = mission }, cb));
		Assert.Equal(expected, ready.err);
		return ready.res;
	}

	static AsyncRequestError Run(string raceId, bool win)
	{
		// The result is only sent after a successful start, so a refused start is returned as is
		// and the race gets no result.
		var start = Ask<StoryMissionsStart.Response>(cb => Server.StoryMissionsStart(new StoryMissionsStart.Request { raceId = raceId }, cb)).err;
		return start != AsyncRequestError.Success ? start : Ask<StoryMissionsResult.Response>(cb => Server.StoryMissionsResult(new StoryMissionsResult.Request { race_id = raceId, is_win = win }, cb)).err;
	}

	[Fact]
	public void AStoryMissionIsRefusedWhenUnknownOrWithoutGasolineAndARaceRunsOnce()
	{
		using (new Game().Type("frames 20")) {
			// Mission 9 does not exist in stage 1-1, so readying it is refused outright.
			Ready(1, 1, 9, AsyncRequestError.BsPacketServerError);
			// Nine is one short of the 10 that mission 1-1-0 costs: status 1, no race, and no
			// gasoline taken.
			Db.user.gasoline = 9;
			var empty = Ready(1, 1, 0);
			Assert.Equal(1, empty.status);
			Assert.Null(empty.nextRaceParameter);
			Assert.Equal(9, Db.user.gasoline);

			Db.user.gasoline = 100;
			string raceId = Ready(1, 1, 0).nextRaceParameter.raceId;
			// A race id that was never issued is refused.
			Assert.Equal(AsyncRequestError.BsPacketServerError, Run(raceId + "0", true));
			Assert.Equal(AsyncRequestError.Success, Run(raceId, true));
			// The same race id cannot be run twice; the story advanced only once.
			Assert.Equal(AsyncRequestError.BsPacketServerError, Run(raceId, true));
			Assert.Equal(1, Db.user.lastStoryMissionMissionCount);
		}
	}

	[Fact]
	public void WinningTheCurrentMissionAdvancesTheStoryAndALossDoesNot()
	{
		using (new Game().Type("frames 20")) {
			int coin = Db.user.coin;
			// A lost race still succeeds but pays nothing.
			Assert.Equal(AsyncRequestError.Success, Run(Ready(1, 1, 0).nextRaceParameter.raceId, false));
			Assert.Equal(coin, Db.user.coin);
			// Mission 1 pays its reward (700) but is not the current mission, so the story
			// position stays at mission 0.
			Assert.Equal(AsyncRequestError.Success, Run(Ready(1, 1, 1).nextRaceParameter.raceId, true));	// not the current one
			Assert.Equal(0, Db.user.lastStoryMissionMissionCount);
			// Winning missions 0, 1 and 2 in order clears stage 1-1 and moves the story to world
			// 1, stage 2, mission 0.
			for (int m = 0; m < 3; m++) Assert.Equal(AsyncRequestError.Success, Run(Ready(1, 1, m).nextRaceParameter.raceId, true));
			Assert.Equal(new[] { 1, 2, 0 }, new[] { Db.user.lastStoryMissionWorld, Db.user.lastStoryMissionStage, Db.user.lastStoryMissionMissionCount });
			// 700 from the early mission 1 win, then 500, 700 and 1000 for missions 0 to 2.
			Assert.Equal(coin + 700 + 500 + 700 + 1000, Db.user.coin);
			Assert.Equal(2, Db.user.level);
		}
	}

	// The dummy's database is kept in the game's save folder: a restart with it finds the user, its sale and its own
	// car again; a game with another (fresh) save folder starts unregistered.
	[Fact]
	public void TheDummyDatabaseIsKeptInItsSaveFolderOnly()
	{
		// A unique temp folder per run keeps saves from earlier runs or other tests out.
		string save = Path.Combine(Path.GetTempPath(), "garrirex-server-" + Guid.NewGuid().ToString("N"));
		try {
			UsersVerify.Response user;
			int coin;
			using (Registered(out user, save)) {
				// The last car in the list is sold so that the restart can tell the sale was kept.
				var sold = new SalesSaleCar.Request { haveId = new[] { Db.user.cars.Last().possession.have_id } };
				Assert.Equal(AsyncRequestError.Success, Ask<SalesSaleCar.Response>(cb => Server.SalesSaleCar(sold, cb)).err);
				// Read after the sale, so the restart must show this very total.
				coin = Db.user.coin;
			}
			var login = new Login.Request { user_id = user.userId, passphrase = user.passphrase };
			using (new Game(save: save).Type("frames 20")) {
				Assert.Equal(AsyncRequestError.Success, Ask<Login.Response>(cb => Server.Login(login, cb)).err);
				Assert.Equal(coin, Db.user.coin);
				// The new database holds 8 cars, so 7 after one sale shows the sale was reloaded.
				Assert.Equal(7, Db.user.cars.Count);
				var mine = new SalesSaleCar.Request { haveId = new[] { Db.user.myCar.possession.have_id } };
				// The reloaded own car is still refused for sale.
				Assert.Equal(AsyncRequestError.BsPacketServerError, Ask<SalesSaleCar.Response>(cb => Server.SalesSaleCar(mine, cb)).err);
			}
			using (new Game().Type("frames 20")) {
				// A Game without the save folder starts a fresh database, which neither knows this
				// user nor the sale.
				Assert.Equal(AsyncRequestError.GarrirexIdLoginUserNotFound, Ask<Login.Response>(cb => Server.Login(login, cb)).err);
				Assert.Equal(8, Db.user.cars.Count);
			}
		} finally {
			Directory.Delete(save, true);
		}
	}
}
