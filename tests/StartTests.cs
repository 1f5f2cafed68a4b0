/*
 * Boots real games and checks the scene path from Boot to the title page, the refusal of a
 * mismatched asset-bundle version table, and save data that outlives a restart. Each save-data
 * test gives Game its own temp folder, starts a second Game on it, and deletes the folder in
 * finally.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Start-up (Boot -> TitleLogo -> OutGame), the engine's frame loop as the project's services rely on it, save data.
public class StartTests
{
	[Fact]
	public void BootReachesTheTitlePageWithTextsLoaded()
	{
		using (var game = new Game()) {
			game.Type("frames 10");
			// Exactly these three scenes, in this order, are loaded in ten frames.
			Assert.Equal(new[] { "[scene] Boot", "[scene] TitleLogo", "[scene] OutGame" }, game.output.Where(l => l.StartsWith("[scene]")));
			Assert.EndsWith("/title.html", game.Last("[webview] load"));
			// the text list's load callback reached TitleLogo as success, and its texts are there
			Assert.Equal(AsyncRequestError.Success, GARRIREXRacing.service.textList.lastLoadError);
			Assert.NotEqual("", GARRIREXRacing.service.textList.GetText("901100000"));
		}
	}

	[Fact]
	public void AVersionTableOfAnotherBundleVersionIsRefused()
	{
		// A temp folder acts as the asset-bundle server, reached through a file URL.
		string server = Path.Combine(Path.GetTempPath(), "garrirex-abver-" + Guid.NewGuid().ToString("N"));
		string sub = Path.Combine(server, GARRIREXRacingServerPath.assetBundleSubDir);
		Directory.CreateDirectory(sub);
		// The version table names bundle version 2005000 with no entries, which the game refuses
		// as a mismatch.
		File.WriteAllText(Path.Combine(sub, "abver.unity3d"), "{\"bundleVersion\": 2005000, \"table\": {}}");
		try {
			// setup runs before the game starts, so Boot already reads from the temp folder.
			using (var game = new Game(setup: () => GARRIREXRacingServerPath.assetBundleBase = "file://" + server + "/")) {
				game.Type("frames 10");
				Assert.StartsWith("[dialog " + (int)AsyncRequestError.AssetBundleVersionCheckBundleVersionMissmatch + "]", game.Last("[dialog"));
				Assert.DoesNotContain("[scene] OutGame", game.output);
				// OK goes back to Boot, which checks again: still refused
				game.Type("click OK");
				// Two Boot scenes and two dialogs with code 306, one per check.
				Assert.Equal(2, game.output.Count(l => l == "[scene] Boot"));
				Assert.Equal(2, game.output.Count(l => l.StartsWith("[dialog 306]")));
				Assert.DoesNotContain("[scene] OutGame", game.output);
			}
		} finally {
			Directory.Delete(server, true);
		}
	}

	[Fact]
	public void WaitingCarsAreSavedOnTheNextSecondTickAndLoadedAtTheNextStart()
	{
		string save = Path.Combine(Path.GetTempPath(), "garrirex-save-" + Guid.NewGuid().ToString("N"));
		try {
			using (var game = new Game(save: save)) {
				var prefs = GARRIREXRacing.service.playerPrefs;
				// Half a second is before the next one-second tick, so nothing is saved yet.
				GARRIREXRacing.service.waitingCars.Register(7, 1234);
				game.Type("wait 0.5");
				Assert.False(prefs.HasKey("V2FpdENhcgo="));
				game.Type("wait 1");
				// After 1.5 s the tick has passed and the key is stored.
				Assert.True(prefs.HasKey("V2FpdENhcgo="));
			}
			using (new Game(save: save)) {
				// A new game on the same folder loads the activation time 1234 for car 7.
				Assert.Equal(1234, GARRIREXRacing.service.waitingCars.GetActivateTime(7));
			}
		} finally {
			Directory.Delete(save, true);
		}
	}

	[Fact]
	public void TheSavedUserIsFoundAtTheNextStartAndIsNotStoredInPlainText()
	{
		string save = Path.Combine(Path.GetTempPath(), "garrirex-save-" + Guid.NewGuid().ToString("N"));
		try {
			using (new Game(save: save)) {
				var local = GARRIREXRacing.service.localSaveData;
				// A new save folder starts with no user id.
				Assert.Null(local.data.userID);
				local.data.userID = "user-4711";
				local.data.passPhrase = "secret";
				AsyncRequestError err = AsyncRequestError.Uninitialized;
				local.Request(new LocalSaveDataService.RequestContext(LocalSaveDataService.RequestType.Save), (r, e) => err = e);
				Assert.Equal(AsyncRequestError.Success, err);
			}
			// The user id must not appear as plain text in the save file.
			Assert.DoesNotContain("user-4711", File.ReadAllText(Path.Combine(save, "localsave.dat")));
			using (new Game(save: save)) {
				Assert.Equal("user-4711", GARRIREXRacing.service.localSaveData.data.userID);
				Assert.Equal("secret", GARRIREXRacing.service.localSaveData.data.passPhrase);
			}
		} finally {
			Directory.Delete(save, true);
		}
	}
}
