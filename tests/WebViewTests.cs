using System.Linq;
using UnityEngine.SceneManagement;
using Xunit;

// The web-view layer: page events (typed `page <Event> [json]`) reach the HC handlers through UIManagerScript, and the
// answers go back to the page as JavaScript (PageTransition.Next) or as error dialogs.
public class WebViewTests
{
	/// <summary>
	/// This is the exact line the page receives, single quotes included.
	/// </summary>
	const string TitleStatus = "[js] PageTransition.Next({'support':true,'accepted':true,'need_download':false});";

	static int Count(Game game, string line) { return game.output.Count(l => l == line); }

	static int TitleLoads(Game game) { return game.output.Count(l => l.StartsWith("[webview] load") && l.EndsWith("/title.html")); }

	[Fact]
	public void TheTitlePageGetsItsStatus()
	{
		using (var game = new Game()) {
			game.Type("frames 10", "page OnStartTitlePage");
			Assert.Equal(new[] { "[js] setInReview(false);", TitleStatus }, game.output.Where(l => l.StartsWith("[js]")));
		}
	}

	[Theory]
	[InlineData("{}", WebViewErrorCode.ApiCallQueryPathNotFound)]
	[InlineData("{\"query_path\": 5}", WebViewErrorCode.ApiCallQueryPathInvalidCast)]
	public void AMissingOrMistypedArgumentShowsItsErrorAndReturnsToTheTitle(string args, WebViewErrorCode code)
	{
		using (var game = new Game()) {
			game.Type("frames 10", "page OnApiCall " + args);
			// The dialog code is 20000 plus the WebViewErrorCode. Only the bracketed code is
			// compared.
			Assert.Equal(new[] { "[dialog " + (20000 + (int)code) + "]" }, game.output.Where(l => l.StartsWith("[dialog")).Select(l => l.Substring(0, l.IndexOf(']') + 1)));
			// The error reloads the title page once on its own and once more after OK.
			Assert.Equal(1, TitleLoads(game));
			game.Type("click OK");
			Assert.Equal(2, TitleLoads(game));
			// The page never gets a PageTransition answer.
			Assert.DoesNotContain(game.output, l => l.StartsWith("[js] PageTransition"));
		}
	}

	[Fact]
	public void AnApiCallAnswersTheServersJson()
	{
		using (var game = new Game()) {
			game.Type("frames 20");
			// Two cars exist after 20 frames. The second car's have_id is used.
			var car = ((BsConnectionDummyService)GARRIREXRacing.service.bsConnection).db.user.cars[1];
			game.Type("page OnApiCall {\"query_path\": \"user_cars/set_favorite_car?have_id=" + car.possession.have_id + "&is_favorite=true\"}");
			Assert.Equal("[js] PageTransition.Next({\"have_id\":" + car.possession.have_id + ",\"is_favorite\":true});", game.Last("[js]"));
			Assert.True(car.possession.favorite_flag);
		}
	}

	// The server refuses a path it doesn't know: Retry sends it again, OK returns to the title.
	[Fact]
	public void AnUnknownApiPathIsRefusedAndRetrySendsItAgain()
	{
		using (var game = new Game()) {
			game.Type("frames 20", "page OnApiCall {\"query_path\": \"user_cars/unknown?have_id=1\"}");
			string refused = "[dialog " + (int)AsyncRequestError.HttpProtocolNotFound + "]";
			Assert.StartsWith(refused, game.Last("[dialog"));
			game.Type("click Retry");
			// Retry sends the same path again and is refused again, so the dialog appears twice.
			Assert.Equal(2, game.output.Count(l => l.StartsWith(refused)));
			game.Type("click OK");
			Assert.Equal(2, TitleLoads(game));
		}
	}

	// A page event whose JSON is broken or whose handler throws is logged (as Unity logs a message's exception) and the
	// next event is answered.
	[Fact]
	public void APageEventThatThrowsIsLoggedAndTheNextIsAnswered()
	{
		using (var game = new Game()) {
			game.Type("frames 20", "page OnGetVersion {broken", "page OnOpenBrowser {\"url\":\"help/index.html\"}", "page OnGetVersion");
			// Broken JSON and a handler exception are each logged once. The third event is still
			// answered.
			Assert.Equal(2, game.output.Count(l => l.StartsWith("[error] Newtonsoft.Json.JsonReaderException") || l.StartsWith("[error] System.UriFormatException")));
			Assert.Equal("[js] PageTransition.Next(\"" + GARRIREXRacingBuildInfomation.bundleVersion + "\");", game.Last("[js]"));
		}
	}

	// UIManagerScript and UIWebViewScript are kept over scene loads and made anew after a reset (a new game): the
	// title's handler is registered once each time.
	[Fact]
	public void PageEventsReachTheTitleOnceAfterARaceSceneAndInANewGame()
	{
		using (var game = new Game()) {
			game.Type("frames 10");
			SceneManager.LoadScene("Race");
			game.Type("frames 5");
			SceneManager.LoadScene("OutGame");
			game.Type("frames 10", "page OnStartTitlePage");
			// The title page loads twice, yet its status is answered once, so its handler is
			// registered once and not once per load.
			Assert.Equal(2, TitleLoads(game));
			Assert.Equal(1, Count(game, TitleStatus));
		}
		using (var game = new Game()) {
			game.Type("frames 10", "page OnStartTitlePage");
			// A new game registers the handler afresh, with no second copy left over from the
			// previous game.
			Assert.Equal(1, Count(game, TitleStatus));
		}
	}
}
