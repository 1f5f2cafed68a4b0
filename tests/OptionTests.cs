// Profile and option pages: profile, avatar, team, friends, ranking, codes, transfer, options, sign-in, contact, downloads, quit.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit makes a new instance for each test, so each test gets its own keptSave path. Dispose
/// removes that folder if a test created it.
/// </summary>
public class OptionTests : IDisposable
{
	/// <summary>
	/// Passing this folder as save makes Game keep it after Dispose. A second Game on it acts as a
	/// restart of the program.
	/// </summary>
	readonly string keptSave = Path.Combine(Path.GetTempPath(), "garrirex-options-" + Guid.NewGuid().ToString("N"));

	public void Dispose()
	{
		// The folder exists only for tests that used it, hence the check.
		if (Directory.Exists(keptSave)) Directory.Delete(keptSave, true);
	}

	/// <summary>
	/// This reads the dummy server's user record, so tests can check what the server stored. The
	/// cast throws if the connection is not the dummy service.
	/// </summary>
	static BsConnectionDummyServiceDatabase.UserRecord User { get { return ((BsConnectionDummyService)GARRIREXRacing.service.bsConnection).db.user; } }

	/// <summary>
	/// Free text goes into page events as Base64 of its UTF-8 bytes.
	/// </summary>
	static string B64(string s) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(s)); }

	/// <summary>
	/// The prefix matches both Next and Error replies, so this returns whichever came last.
	/// </summary>
	static string Page(Game game) { return game.Last("[js] PageTransition"); }

	// Fresh start: terms accepted, nickname "Taro" registered and logged in; then the page opens the scene (its "nextScene").
	static Game At(string scene, string save = null)
	{
		// A null save gives a fresh folder that is deleted at the end. keptSave is kept for the
		// restart done by Again.
		var game = new Game(save: save);
		game.Type("frames 20", "page OnGameStart", "click Accept", "page OnTutorialStart {\"nextScene\":\"Tutorial\"}",
			"page OnUserRegist {\"nickname\":\"" + B64("Taro") + "\"}", "page OnWaitUserRegist", "wait 3");
		// OnStartTutorialPage's nextScene picks which scene the test starts in.
		return game.Type("page OnStartTutorialPage {\"nextScene\":\"" + scene + "\"}");
	}

	// Restart of the program on the same save: log in from the title and open the scene.
	static Game Again(string scene, string save)
	{
		// Unlike At, no Accept click or registration is typed, because the kept save already holds
		// the terms and the account.
		return new Game(save: save).Type("frames 20", "page OnGameStart", "page OnTutorialStart {\"nextScene\":\"Tutorial\"}",
			"page OnStartTutorialPage {\"nextScene\":\"" + scene + "\"}");
	}

	[Fact]
	public void OptionPagesShowTheNewSettingsAfterARestart()
	{
		using (var game = At("Option", keptSave)) {
			// Only BGM changed, so SE stays at its default of 100.
			game.Type("page OnSetSoundVolume {\"type\":\"BGM\",\"volume\":35}");
			Assert.Equal("[js] PageTransition.Next({\"volume_bgm\":35,\"volume_se\":100});", Page(game));
			// These are the settings the restart must show: an SE of -5 comes back as 0, and the
			// ratio sent as the string "0.75" comes back as the number 0.75.
			game.Type("page OnSetSoundVolume {\"type\":\"SE\",\"volume\":-5}", "page OnSetNotificationConfig {\"type\":\"LOGIN\",\"notification\":false}",
				"page OnSetDistanceUnit {\"unit\":\"Mile\"}", "page OnSetSkipLoadAvatar {\"skip\":true}",
				"page OnSetPartsPowerUpAutoSelect {\"auto_select\":true,\"under_base_size\":false}",
				"page OnSetVideoQualitySettings {\"headlight\":false,\"resolution\":2,\"resolution_ratio\":\"0.75\"}", "page OnSetVideoAdsOption {\"battle\":false}");
		}
		// A second Game on the same save starts with a new output list, so only this session's
		// page replies are read.
		using (var game = Again("Option", keptSave)) {
			string[] shown = { "OnShowSoundOption", "OnShowNotificationOption", "OnShowDistanceUnit", "OnShowSkipLoadAvatar",
				"OnShowPartsPowerUpAutoSelect", "OnShowVideoQualitySettings", "OnShowVideoAdsOption" };
			Assert.Equal(new[] {
				"{\"volume_bgm\":35,\"volume_se\":0}",
				"{\"notification_gasoline\":true,\"notification_login\":false,\"notification_announce\":true,\"notification_boss\":true,\"notification_boss2\":true}",
				"{\"unit\":\"Mile\"}", "{\"skip\":true}", "{\"auto_select\":true,\"under_base_size\":false}",
				"{\"headlight\":false,\"tail_blur\":true,\"share\":false,\"race_start_video_quality_confirm\":true,\"resolution\":2,\"resolution_ratio\":0.75}",
				"{\"battle\":false}" },
				shown.Select(e => { game.Type("page " + e); return Page(game).Substring("[js] PageTransition.Next(".Length).TrimEnd(')', ';'); }));
		}
		// A device whose locale writes decimals with a comma reads and shows the page's dotted ratio as it is.
		var culture = CultureInfo.CurrentCulture;
		// de-DE writes decimals with a comma. The dotted "0.5" must still be read and shown back
		// as 0.5. The finally block restores the culture so later tests are not affected.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try {
			using (var game = Again("Option", keptSave)) {
				game.Type("page OnSetVideoQualitySettings {\"resolution_ratio\":\"0.5\"}", "page OnShowVideoQualitySettings");
				Assert.EndsWith("\"resolution_ratio\":0.5});", Page(game));
			}
		} finally {
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void CloudBackupAndSnsLogoutWorkWithoutSignIn()
	{
		using (var game = At("Option")) {
			game.Type("page OnShowTransferCloudBackup");
			// With no sign-in, the status_code is 1602. Turning the backup on changes only enable.
			Assert.Equal("[js] PageTransition.Next({\"enable\":false,\"status\":0,\"status_code\":1602});", Page(game));
			game.Type("page OnSetTransferCloudBackup {\"enable\":true}", "page OnShowTransferCloudBackup");
			Assert.Equal("[js] PageTransition.Next({\"enable\":true,\"status\":0,\"status_code\":1602});", Page(game));
			// A Facebook logout with no sign-in still answers with an empty Next.
			game.Type("page OnResetSnsSetting {\"type\":\"facebook\"}");
			Assert.Equal("[js] PageTransition.Next();", Page(game));
		}
	}

	[Fact]
	public void GreetingAndBoardCommentsAreVerifiedThenStored()
	{
		using (var game = At("Profile")) {
			// wait 2 gives the server call time to answer. The server stores the decoded text.
			game.Type("page OnCommentRegist {\"comment\":\"" + B64("Hello racers") + "\"}", "wait 2");
			Assert.Equal("[js] PageTransition.Next();", Page(game));
			Assert.Equal("Hello racers", User.greetingComment);
			game.Type("page OnBoardCommentRegist {\"comment\":\"" + B64("nice run") + "\",\"user_id\":\"100000002\"}", "wait 2");
			// A board comment is stored as "user_id:text", and Single checks that exactly one was
			// stored.
			Assert.Equal("100000002:nice run", User.chats.Single());
			// a word the server bans: an error dialog, the page's error, the greeting kept
			game.Type("page OnCommentRegist {\"comment\":\"" + B64("my ngword") + "\"}", "wait 2", "click OK");
			// The banned word gives dialog 20167. After OK the page gets Error, and the stored
			// greeting does not change.
			Assert.Contains("[dialog 20167]  (buttons: OK, Retry)", game.output);
			Assert.Equal("[js] PageTransition.Error();", Page(game));
			Assert.Equal("Hello racers", User.greetingComment);
		}
	}

	[Fact]
	public void SelectingAnAvatarTheServerKnows()
	{
		using (var game = At("Avatar")) {
			// Avatar 3 is accepted. Avatar 9 gives dialog 10000 and a return to the title, with
			// the stored avatar still 3.
			game.Type("page OnSelectAvatar {\"avatar_id\":3}");
			Assert.Equal("[js] PageTransition.Next();", Page(game));
			Assert.Equal(3, User.avatarId);
			game.Type("page OnSelectAvatar {\"avatar_id\":9}", "click OK");
			Assert.Contains("[dialog 10000] サーバーでエラーが発生しました。 (buttons: OK, Retry)", game.output);
			Assert.EndsWith("/title.html", game.Last("[webview]"));
			Assert.Equal(3, User.avatarId);
		}
	}

	[Fact]
	public void FacebookAvatarAsksForASignInThatIsNotThere()
	{
		using (var game = At("Avatar")) {
			// Asking for the Facebook avatar with no sign-in gives dialog 1401 and then an Error
			// page.
			game.Type("page OnGetSNSAvatarInfo", "click OK");
			Assert.Contains("[dialog 1401]  (buttons: OK, Retry)", game.output);
			Assert.Equal("[js] PageTransition.Error();", Page(game));
		}
	}

	[Fact]
	public void CreatingATeamAndItsTextsThenSortsComeBack()
	{
		using (var game = At("Team")) {
			game.Type("page OnTeamRegist {\"text\":\"" + B64("Speedsters") + "\",\"theme_ids\":[1,3]}", "wait 2");
			Assert.Equal("[js] PageTransition.Next({\"status\":0});", Page(game));
			Assert.Equal("Speedsters", User.teamText);
			Assert.Equal(new[] { 1, 3 }, User.teamThemeIds);
			game.Type("page OnTeamIntroductionCommentRegist {\"comment\":\"" + B64("we race") + "\"}", "wait 2");
			// The regex accepts only digits, 'T', ':', 'Z' and '-' in date, for example
			// "2020-01-02T03:04:05Z".
			Assert.Matches("^\\[js\\] PageTransition.Next\\(\\{\"status\":0,\"date\":\"[0-9T:Z-]+\",\"team_error_id\":0\\}\\);$", Page(game));
			// The server keeps team texts keyed by the path of the call.
			Assert.Equal("we race", User.teamStrings["team_option/introduction_comment_verify"]);
			// an empty chat line is refused before the server
			game.Type("page OnTeamChatRegist {\"comment\":\"" + B64(" ") + "\"}", "click OK");
			Assert.Equal("[js] PageTransition.Error();", Page(game));
			Assert.False(User.teamStrings.ContainsKey("team_chat/verify"));
			// The member sort is saved without an order, so loading it gives Descending.
			game.Type("page OnSaveTeamSearchSort {\"sort\":\"MemberNum\",\"order\":\"Ascending\"}", "page OnSaveTeamMemberSort {\"sort\":\"RP\"}",
				"page OnLoadTeamSearchSort");
			Assert.Equal("[js] PageTransition.Next({\"sort\":\"MemberNum\",\"order\":\"Ascending\"});", Page(game));
			game.Type("page OnLoadTeamMemberSort");
			Assert.Equal("[js] PageTransition.Next({\"sort\":\"RP\",\"order\":\"Descending\"});", Page(game));
		}
	}

	[Fact]
	public void FriendSortsComeBackAfterARestart()
	{
		using (var game = At("Friend", keptSave)) {
			// The battle sort is saved with only a sort, so after the restart its order loads as
			// Descending.
			game.Type("page OnSaveFriendSort {\"sort\":\"Investment\",\"order\":\"Ascending\"}", "page OnSaveFriendBattleSort {\"sort\":\"Level\"}");
			Assert.Equal("[js] PageTransition.Next();", Page(game));
		}
		using (var game = Again("Friend", keptSave)) {
			game.Type("page OnLoadFriendSort");
			Assert.Equal("[js] PageTransition.Next({\"sort\":\"Investment\",\"order\":\"Ascending\"});", Page(game));
			game.Type("page OnLoadFriendBattleSort");
			Assert.Equal("[js] PageTransition.Next({\"sort\":\"Level\",\"order\":\"Descending\"});", Page(game));
			// the battle list has no investment sort: it falls back to the last login
			game.Type("page OnSaveFriendBattleSort {\"sort\":\"Investment\"}", "page OnLoadFriendBattleSort");
			Assert.Equal("[js] PageTransition.Next({\"sort\":\"LastLogin\",\"order\":\"Descending\"});", Page(game));
		}
	}

	[Fact]
	public void RankingIsAccessedOnlyTheFirstTime()
	{
		// The first visit reports accessed false. The restart on the same save reports true, so
		// the flag lives in the save.
		using (var game = At("Battle", keptSave)) {
			game.Type("page OnRankingTop");
			Assert.Equal("[js] PageTransition.Next({\"accessed\":false});", Page(game));
		}
		using (var game = Again("Battle", keptSave)) {
			game.Type("page OnRankingTop");
			Assert.Equal("[js] PageTransition.Next({\"accessed\":true});", Page(game));
		}
	}

	[Fact]
	public void InvitationCodeGivesPresentsOnceAndInvitesAreSentOnlyByMail()
	{
		using (var game = At("Option")) {
			// Present counts are checked against this starting value.
			int presents = User.presents.Count;
			game.Type("page OnShowInvitationCodePage");
			Assert.Equal("[js] PageTransition.Next({\"can_post_twitter\":1,\"can_post_facebook\":1});", Page(game));
			// The code given with full-width digits is accepted and adds exactly one present.
			game.Type("page OnInputInvitationCode {\"code\":\"１２345678\"}");
			Assert.Contains("\"status\":0,\"presents\":[{\"object_type\":5,", Page(game));
			Assert.Equal(presents + 1, User.presents.Count);
			// A malformed code is answered with status 3 and no dialog.
			game.Type("page OnInputInvitationCode {\"code\":\"12ab\"}");
			Assert.Equal("[js] PageTransition.Next({\"status\":3});", Page(game));
			game.Type("page OnPostInvitationCode {\"post\":\"mail\",\"title\":\"Join me\",\"message\":\"code 12345678\"}");
			// The mail link percent-encodes the spaces of title and message, so "Join me" becomes
			// "Join%20me".
			Assert.Equal("[openurl] mailto:?subject=Join%20me&body=code%2012345678", game.Last("[openurl]"));
			Assert.Equal("[js] PageTransition.Next();", Page(game));
			// Posting to Twitter gives an Error page even though the page reported
			// can_post_twitter 1.
			game.Type("page OnPostInvitationCode {\"post\":\"twitter\",\"message\":\"code 12345678\"}");
			Assert.Equal("[js] PageTransition.Error();", Page(game));
			// A second code after the success gives dialog 10000, and the present count stays at
			// one more than at the start.
			game.Type("page OnInputInvitationCode {\"code\":\"12345678\"}", "click OK");
			Assert.Contains("[dialog 10000] サーバーでエラーが発生しました。 (buttons: OK, Retry)", game.output);
			Assert.Equal(presents + 1, User.presents.Count);
		}
	}

	[Fact]
	public void SerialCodeIsCheckedForItsCampaignTermAndUse()
	{
		using (var game = At("Option")) {
			int presents = User.presents.Count;
			// Campaign 1 takes its code once. A second use gives dialog 12035, campaign 2 gives
			// dialog 12033, and a malformed code gives status 3. Only the first use adds a
			// present.
			game.Type("page OnInputSerialCode {\"id\":1,\"code\":\"GARRIREX2016\"}");
			Assert.Contains("{\"status\":0,\"presents\":[{\"object_type\":7,\"object_id\":0,\"num\":30,", Page(game));
			game.Type("page OnInputSerialCode {\"id\":1,\"code\":\"GARRIREX2016\"}", "click OK");
			Assert.Contains("[dialog 12035]  (buttons: OK, Retry)", game.output);
			Assert.Equal("[js] PageTransition.Error();", Page(game));
			game.Type("page OnInputSerialCode {\"id\":2,\"code\":\"OLDCAMPAIGN\"}", "click OK");
			Assert.Contains("[dialog 12033]  (buttons: OK, Retry)", game.output);
			game.Type("page OnInputSerialCode {\"id\":1,\"code\":\"bad-code\"}");
			Assert.Equal("[js] PageTransition.Next({\"status\":3});", Page(game));
			Assert.Equal(presents + 1, User.presents.Count);
		}
	}

	static string KantanNumber(Game game)
	{
		// This takes the 16 letters and digits after kantan_number. If nothing matches,
		// Groups[1].Value is an empty string.
		return Regex.Match(Page(game), "\"kantan_number\":\"([0-9A-Za-z]{16})\"").Groups[1].Value;
	}

	[Fact]
	public void TransferIdIsShownAndRenewed()
	{
		using (var game = At("Option")) {
			game.Type("page OnShowTransferID", "wait 2");
			Assert.StartsWith("[js] PageTransition.Next({\"player_id\":\"100000001\",\"name\":\"Taro\",\"kantan_number\":\"", Page(game));
			string first = KantanNumber(game);
			game.Type("page OnShowTransferID", "wait 2");
			// Showing the page again keeps the number. Renewing it changes the number and also the
			// server's stored copy.
			Assert.Equal(first, KantanNumber(game));
			game.Type("page OnRenewTransferID", "wait 2");
			Assert.NotEqual(first, KantanNumber(game));
			Assert.Equal(User.kantanNumber, KantanNumber(game));
		}
	}

	[Fact]
	public void AnotherDeviceTakesOverTheAccountWithItsTransferId()
	{
		string kantan;
		using (var game = At("Option", keptSave)) {
			game.Type("page OnShowTransferID", "wait 2");
			kantan = KantanNumber(game);
		}
		// the new device: no local save nor settings, the same server
		File.Delete(Path.Combine(keptSave, "localsave.dat"));
		File.Delete(Path.Combine(keptSave, "PlayerPrefs.json"));
		using (var game = new Game(save: keptSave)) {
			game.Type("frames 20", "page OnGameStart", "click Accept", "page OnTutorialStart {\"nextScene\":\"Tutorial\"}",
				"page OnInputTransferIDFromCloudBackup {\"name\":\"" + B64("Taro") + "\"}");
			Assert.Equal("[js] PageTransition.Next({\"status\":1,\"player_id\":\"\",\"kantan_number\":\"\"});", Page(game));
			// A wrong number is refused with Error(1). The right one makes the local save take the
			// server user's id.
			game.Type("page OnInputTransferID {\"player_id\":\"100000001\",\"kantan_number\":\"0000000000000000\"}", "wait 4");
			Assert.Equal("[js] PageTransition.Error(1);", Page(game));
			game.Type("page OnInputTransferID {\"player_id\":\"100000001\",\"kantan_number\":\"" + kantan + "\"}", "wait 3");
			Assert.Equal("[js] PageTransition.Next();", Page(game));
			Assert.Equal(User.userId, GARRIREXRacing.service.localSaveData.data.userID);
			game.Type("page OnStartTransfer", "wait 3");
			Assert.Equal("[js] PageTransition.Next({\"player_id\":\"100000001\",\"name\":\"Taro\"});", Page(game));
			// After the transfer, the server keeps no number for the user.
			Assert.Null(User.kantanNumber);
			game.Type("page OnReturnTitle", "page OnGameStart");
			Assert.Contains("[advertise] login (not sent)", game.output);
		}
	}

	[Fact]
	public void PlayGamesAndAchievementsStaySignedOut()
	{
		using (var game = At("Option")) {
			// Asking for auth true still gets auth false back. The achievements page fails to sign
			// in and ends in Error.
			game.Type("page OnAuthGooglePlayGames {\"auth\":true}");
			Assert.Equal("[js] PageTransition.Next({\"auth\":false});", Page(game));
			game.Type("page OnShowAchievementUI");
			Assert.Equal("[gpgs] sign-in failed: not signed in", game.Last("[gpgs]"));
			Assert.Equal("[js] PageTransition.Error();", Page(game));
		}
	}

	[Fact]
	public void ContactPageShowsAndCopiesThePlayerId()
	{
		using (var game = At("Option")) {
			game.Type("page OnShowPlayerID");
			Assert.Equal("[js] PageTransition.Next({\"name\":\"Taro\",\"player_id\":\"100000001\"});", Page(game));
			game.Type("page OnCopyClipboardPlayerID");
			Assert.Equal("[clipboard] 100000001", game.Last("[clipboard]"));
		}
	}

	static int Downloading(Game game)
	{
		// Counts progress lines whose third argument starts with a digit from 1 to 9. Repeating a
		// download adds no such lines when everything is cached.
		return game.output.Count(l => Regex.IsMatch(l, "^\\[js\\] System\\.setProgressValues\\(\\d+,\\d+,[1-9]"));
	}

	[Fact]
	public void AssetBundlesDownloadWithProgressUntilTheCacheIsCleared()
	{
		using (var game = At("Option")) {
			game.Type("page OnStartDownloadAssetBundle {\"first_time\":false}", "wait 2");
			int downloading = Downloading(game);
			// \1 makes the first two numbers equal. The third must be 90 to 99 and the fourth 100.
			// For example, "System.setProgressValues(12,12,95,100);" matches.
			Assert.Matches("^\\[js\\] System\\.setProgressValues\\((\\d+),\\1,9\\d,100\\);$", game.Last("[js] System.setProgressValues"));
			Assert.Equal("[js] System.closeDownloadingWindow();System.setupResultWindow(1);", game.Last("[js] System."));
			// all cached: nothing more to download
			game.Type("page OnStartDownloadAssetBundle {\"first_time\":false}", "wait 2");
			Assert.Equal(downloading, Downloading(game));
			Assert.Equal("[js] System.closeDownloadingWindow();System.setupResultWindow(1);", game.Last("[js] System."));
			game.Type("page OnClearAssetBundleCache", "page OnStartDownloadAssetBundle {\"first_time\":false}", "wait 2");
			// After the cache is cleared, the download prints new progress lines again.
			Assert.True(Downloading(game) > downloading);
			Assert.Matches("^\\[js\\] System\\.setProgressValues\\((\\d+),\\1,9\\d,100\\);$", game.Last("[js] System.setProgressValues"));
		}
	}

	[Fact]
	public void QuitAndReturnToTitleAskFirst()
	{
		using (var game = At("Option")) {
			game.Type("page OnGetPageName {\"nextScene\":\"BuyHistory\"}");
			// Opening BuyHistory plays the menu BGM.
			Assert.Equal("[sound] play BGM/BGM_MENU01", game.Last("[sound]"));
			game.Type("page OnApplicationQuit", "click Cancel");
			// Cancel closes the quit question without any "[quit]" line.
			Assert.Equal("[dialog ] アプリを終了しますか？ (buttons: OK, Cancel)", game.Last("[dialog"));
			Assert.DoesNotContain("[quit]", game.output);
			bool quit = false;
			// The replaced quit handler records the OK answer.
			HostLoop.quit = () => quit = true;
			game.Type("page OnApplicationQuit", "click OK");
			Assert.True(quit);
			game.Type("page OnReturnTitle", "click OK");
			Assert.Equal("[dialog ] タイトルに戻りますか？ (buttons: OK, Cancel)", game.Last("[dialog"));
			Assert.EndsWith("/title.html", game.Last("[webview]"));
		}
	}

	// WebCheckURL asks for the maintenance page on a .NET thread (real time): frames run until it is loaded the n-th time
	static int Maintenance(Game game, int n)
	{
		Func<int> loads = () => game.output.Count(l => l.StartsWith("[webview] load ") && l.EndsWith("/Maintenance/maintenance.html"));
		// Each try sleeps 5 ms and then runs one frame, for at most 1000 tries (about five
		// seconds). The count is returned even if it stays below n, so a missing load fails the
		// assertion instead of hanging.
		for (int i = 0; i < 1000 && loads() < n; i++) {
			System.Threading.Thread.Sleep(5);
			game.Type("frames 1");
		}
		return loads();
	}

	[Fact]
	public void MaintenancePageRestartsTheApplication()
	{
		// the server's settings say it is in maintenance
		string assets = Path.Combine(keptSave, "assets"), masters = Path.Combine(assets, "Debug", "DebugResources");
		Directory.CreateDirectory(masters);
		// This copies every master file, changing "maintenance": 0 to 1 where that exact text
		// appears. The source is read from the old path before streamingAssetsPath is moved to the
		// copies.
		Action setup = () => {
			foreach (var f in Directory.GetFiles(Path.Combine(Application.streamingAssetsPath, "Debug", "DebugResources"))) {
				File.WriteAllText(Path.Combine(masters, Path.GetFileName(f)), File.ReadAllText(f).Replace("\"maintenance\": 0", "\"maintenance\": 1"));
			}
			Application.streamingAssetsPath = assets;
		};
		// No save is passed, but the assets copies sit in keptSave, so this class's Dispose
		// removes them.
		using (var game = new Game(setup: setup)) {
			// Dialog 10002 has only a Cancel button.
			game.Type("frames 20", "page OnGameStart", "click Accept", "click Cancel");
			Assert.Contains("[dialog 10002]  (buttons: Cancel)", game.output);
			Assert.Equal(1, Maintenance(game, 1));
			// The restart loads the maintenance page again and prints the TitleLogo scene a second
			// time.
			game.Type("page OnRestartApplication");
			Assert.Equal(2, Maintenance(game, 2));
			Assert.Equal(2, game.output.Count(l => l == "[scene] TitleLogo"));
		}
	}
}
