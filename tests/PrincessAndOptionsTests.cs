/*
 * End-to-end tests that drive the game through a Player handle and then check both the printed
 * screen text and the live singletons (Gameplay, Database, GameAudio, the accessibility manager).
 * Most tests get a Player from Play.NewGame, Play.Start or Play.Continue, tap UI paths and named
 * handlers, and advance time with "wait" commands. Assertions that match screen text therefore
 * depend on the exact labels and formatting the game prints. Some tests change static or
 * file-backed state: accessibility mode, the cloud save file on disk, and the list of opened URLs.
 * Those tests reset that state themselves, either in finally blocks or by clearing it before they
 * assert.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The princess, the options (audio, notifications, language, accessibility), cloud save, rate app,
// more games and the debug window.
public class PrincessAndOptionsTests
{
	/// <summary>
	/// Shared UI paths. Options is the options menu, which every options test taps into. Confirm is
	/// the generic confirmation dialog, which the cloud and accessibility flows answer with OnOK.
	/// </summary>
	const string Options = "UIRoot/OptionsMenu";
	const string Confirm = "UIRoot/ScreenSystem/ConfirmationWindow";

	/// <summary>
	/// Starts a fresh game, waits one second and closes the tutorial window, so the map can take
	/// taps when the test begins.
	/// </summary>
	static Player NewGame(string name)
	{
		Player player = Play.NewGame(name);
		player.Command("wait 1");
		player.Tap("UIRoot/ScreenSystem/TutorialWindow", "Close", null);
		return player;
	}

	[Fact]
	public void GainingThePrincessFavourRaisesSalePricesOncePerVisit()
	{
		// The Crown sale price is read before any favour is gained, so it can be compared with the
		// price after the princess level rises.
		Player player = NewGame("princess");
		DailyPunchCard card = Gameplay.Instance.m_DailyPunchCard;
		uint price = Database.Instance.GetProductSalePrice(Database.Products.Crown);
		player.Tap(Play.Map + "Princess/m_EnterLocationButton", null, null);

		// Two presses happen during the same visit, but the level asserted below is 1. A second
		// press within one visit does not raise her favour again.
		player.Tap("UIRoot/ScreenSystem/PrincessScreen", "OnGainFavourButtonPressed", null);
		player.Tap("UIRoot/ScreenSystem/PrincessScreen", "OnGainFavourButtonPressed", null);
		string screen = player.Show();

		// Level 1 prints as a 2% bonus. The 23h 59m countdown shows that her next visit is a day
		// away.
		Assert.Contains("m_CurrentBonusLabel: 2% higher sale prices", screen);
		Assert.Contains("m_TimeRemainingLabel: 23h 59m", screen);
		Assert.Equal(1, card.GetPrincessLevel());
		Assert.Equal("BlowKiss", Gameplay.Instance.m_PrincessAnimator.lastTrigger);
		// The bonus is applied to the stored price with integer arithmetic, for example a price of
		// 250 becomes 250 * 102 / 100 = 255.
		Assert.Equal(price * 102 / 100, Database.Instance.GetProductSalePrice(Database.Products.Crown));

		// Her next visit
		card.m_HoursBetweenVisits = 0f;
		// With zero hours between visits, one second of waiting is enough for her to return. The
		// countdown label is then gone and the next press raises her to level 2.
		player.Command("wait 1");
		Assert.DoesNotContain("m_TimeRemainingLabel", player.Show());
		player.Tap("UIRoot/ScreenSystem/PrincessScreen", "OnGainFavourButtonPressed", null);
		Assert.Equal(2, card.GetPrincessLevel());
	}

	[Fact]
	public void AudioAndNotificationOptionsAreSavedAndKeptAfterARestart()
	{
		// All three toggles start on, so a single tap turns each one off.
		Player player = Play.Start("options");
		player.Tap(Play.Menu, "OnOptions", null);
		foreach (string toggle in new[] { "m_MusicEnabled", "m_SFXEnabled", "m_NotificationsEnabled" })
			player.Tap(Options + "/" + toggle, null, null);

		// Turning music off stops the playing track, and turning effects off sets the NGUI sound
		// volume to 0. The choice is saved in PlayerPrefs under Option_MusicEnabled.
		Assert.False(GameAudio.m_Music.isPlaying);
		Assert.Equal(0f, NGUITools.soundVolume);
		Assert.Equal(0, PlayerPrefs.GetInt("Option_MusicEnabled", 1));

		// The second Start uses the same save name and passes false. The asserts expect all three
		// toggles to still be off, and the music to stay silent after the restart.
		player = Play.Start("options", false);
		player.Tap(Play.Menu, "OnOptions", null);
		string screen = player.Show();
		Assert.Contains("m_MusicEnabled (off)", screen);
		Assert.Contains("m_SFXEnabled (off)", screen);
		Assert.Contains("m_NotificationsEnabled (off)", screen);
		Assert.False(GameAudio.m_Music.isPlaying);
	}

	[Fact]
	public void WithNotificationsOffPausingSchedulesNone()
	{
		// Gaining favour gives the princess a timed return, which is what the first pause
		// schedules as a notification.
		Player player = NewGame("notifications");
		player.Tap(Play.Map + "Princess/m_EnterLocationButton", null, null);
		player.Tap("UIRoot/ScreenSystem/PrincessScreen", "OnGainFavourButtonPressed", null);
		// The pause command returns a description of the notifications it scheduled. With
		// notifications on, it includes the princess message.
		Assert.Contains("The princess is here!", player.Command("pause"));
		player.Command("resume");

		// "Game" is the in-game root. ToggleOptionsMenu opens the same options menu from gameplay
		// rather than from the main menu.
		player.Tap("Game", "ToggleOptionsMenu", null);
		player.Tap(Options + "/m_NotificationsEnabled", null, null);

		// After notifications are turned off, pausing schedules nothing, so the text "notification
		// in" never appears.
		Assert.DoesNotContain("notification in", player.Command("pause"));
	}

	[Fact]
	public void ChoosingGermanRelabelsTheScreenAtOnceAndIsKept()
	{
		Player player = Play.Start("language");
		player.Tap(Play.Menu, "OnOptions", null);
		// Tapping the language button relabels the open menu straight away, with no restart
		// needed.
		player.Tap(Options + "/m_LanguageButtonContainer/Language_German", null, null);
		Assert.Contains("m_OptionsLabel: Optionen", player.Show());

		// After a restart the options label is still in German. Only the German button is on, and
		// English is off.
		player = Play.Start("language", false);
		player.Tap(Play.Menu, "OnOptions", null);
		string screen = player.Show();
		Assert.Contains("m_OptionsLabel: Optionen", screen);
		Assert.Contains("Language_German (on)", screen);
		Assert.Contains("Language_English (off)", screen);
	}

	[Fact]
	public void AccessibilityAsksFirstThenReadsMoneyInWords()
	{
		// Accessibility mode is static state held by UAP_AccessibilityManager. The finally block
		// turns it off so later tests do not run with screen-reader behaviour.
		try
		{
			Player player = Play.Start("accessibility");
			player.Tap(Play.Menu, "OnOptions", null);
			// The toggle only opens a confirmation dialog. The manager stays disabled until OnOK
			// is pressed and a second has passed.
			player.Tap(Options + "/m_AccesibilityEnabled", null, null);
			Assert.Contains("Turn on the mode for screen readers?", player.Show());
			Assert.False(UAP_AccessibilityManager.IsEnabled());
			player.Tap(Confirm, "OnOK", null);
			player.Command("wait 1");
			Assert.True(UAP_AccessibilityManager.IsEnabled());

			player.Tap(Options, "OnClose", null);
			player.Tap(Play.Menu, "OnPlay", null);
			// 100000 gold is added so the chest's contents are read aloud in the thousands, which
			// the word pattern below matches.
			Gameplay.Instance.DEBUG_AddMoney(100000);
			// A chest timer of 0.05 seconds makes the treasure chest appear within the next
			// one-second wait.
			Gameplay.Instance.m_ChestTimer = 0.05f;
			player.Command("wait 1");
			// With accessibility on, the map scroll view has no child to centre on when the test
			// taps the chest.
			Assert.True(GameWorld.Instance.m_MapScrollView.centerOnChild == null);
			player.Tap(Play.Map + "TreasureChest", null, null);
			// The amount is spoken in words ("thousand") rather than as digits, so the regex only
			// accepts lowercase letters, spaces and hyphens around that word.
			Assert.Matches("say: The treasure chest holds [a-z -]*thousand[a-z -]* gold", player.Show());
		}
		finally
		{
			UAP_AccessibilityManager.EnableAccessibility(false);
		}
	}

	// Login, save, buy the Lumberyard, then load: a damaged cloud string is refused and the game goes on;
	// the whole one brings the money back and the Lumberyard is gone
	[Fact]
	public void LoadingTheCloudSaveRestoresTheGameAsSavedAndRefusesADamagedOne()
	{
		// Login comes before save, and the save is confirmed before the Lumberyard is bought. The
		// cloud copy therefore holds the 1000 gold and no Lumberyard.
		Player player = NewGame("cloud");
		player.Tap("Game", "ToggleOptionsMenu", null);
		player.Tap(Options, "OnLoginButton", null);
		player.Tap(Options, "OnSaveGameFromCloud", null);
		player.Tap(Confirm, "OnOK", null);
		player.Command("wait 1");
		Assert.Contains("Your game was saved to the cloud.", player.Show());
		player.Tap(Confirm, "OnOK", null);
		Play.BuyLumberyard(player);
		player.Command("wait 20");
		Assert.Contains("m_MoneyLabel: 500", player.Show());

		// The cloud save is a text file in the persistent data path. The test rewrites it directly
		// to simulate damage.
		string cloud = Path.Combine(Application.persistentDataPath, "cloud.txt");
		string saved = File.ReadAllText(cloud);
		// Keeping only the first half of the saved string damages it. The load must be refused
		// with an error, not applied partly.
		File.WriteAllText(cloud, saved.Substring(0, saved.Length / 2));
		player.Tap("Game", "ToggleOptionsMenu", null);
		player.Tap(Options, "OnLoadGameFromCloud", null);
		player.Tap(Confirm, "OnOK", null);
		player.Command("wait 1");
		// After the refusal the game returns to the map with nothing changed: 500 gold, empty
		// storage, and the Lumberyard still owned.
		Assert.Contains("Cloud error / The cloud save is damaged", player.Show());
		player.Tap(Confirm, "OnOK", null);
		player.Command("wait 20");
		Assert.Contains("screen: MapView", player.Show());
		Assert.Contains("m_MoneyLabel: 500", player.Show());
		Assert.Contains("m_StorageLabel: 0/100", player.Show());
		Assert.True(Gameplay.Instance.OwnsLocation(Database.LocationTypes.Lumberyard));
		// The intact string is written back, so the second load reads the save made before the
		// purchase.
		File.WriteAllText(cloud, saved);

		player.Tap("Game", "ToggleOptionsMenu", null);
		player.Tap(Options, "OnLoadGameFromCloud", null);
		player.Tap(Confirm, "OnOK", null);
		player.Command("wait 20");
		player.Tap(Confirm, "OnOK", null);
		player.Command("wait 1");
		player.Tap(Play.Menu, "OnPlay", null);

		// 1,000 gold and no Lumberyard match the state saved before the Lumberyard was bought, so
		// the load replaced the current game.
		Assert.Contains("m_MoneyLabel: 1,000", player.Show());
		Assert.False(Gameplay.Instance.OwnsLocation(Database.LocationTypes.Lumberyard));
	}

	[Fact]
	public void NoCloudSaveSaysSoAndALegacyCloudStringLoads()
	{
		// The "cloud-legacy" name starts a save with no cloud file, so the first load attempt
		// reports that no cloud save exists.
		Player player = Play.Start("cloud-legacy");
		player.Tap(Play.Menu, "OnOptions", null);
		player.Tap(Options, "OnLoadGameFromCloud", null);
		Assert.Contains("No cloud save was found.", player.Show());
		player.Tap(Confirm, "OnOK", null);

		// Money 5000, storage 200, princess level 5 (the last three chars: resets, level, ad-free)
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "cloud.txt"), "1-1388#C8#0#0#0####1##005A");
		// The legacy string is accepted by the same load path, with two confirmations before play
		// resumes.
		player.Tap(Options, "OnLoadGameFromCloud", null);
		player.Tap(Confirm, "OnOK", null);
		player.Command("wait 1");
		player.Tap(Confirm, "OnOK", null);
		player.Command("wait 1");
		player.Tap(Play.Menu, "OnPlay", null);

		Assert.Contains("m_MoneyLabel: 5,000", player.Show());
		Assert.Equal(5, Gameplay.Instance.m_DailyPunchCard.GetPrincessLevel());
	}

	[Fact]
	public void AfterTheSecondResetContinuingAsksForARating()
	{
		// Each pass plays, opens the castle's quests and confirms a reset. Two passes make two
		// resets.
		Player player = Play.Start("rate");
		for (int reset = 0; reset < 2; reset++)
		{
			player.Tap(Play.Menu, "OnPlay", null);
			player.Tap(Play.Map + "Castle/m_EnterLocationButton", null, null);
			player.Tap("UIRoot/ScreenSystem/QuestsScreen", "GoToResetProgress", null);
			Play.ConfirmReset(player);
		}
		player.Tap(Play.Menu, "OnPlay", null);
		Assert.Contains("RateAppWindow/m_Text: Do you enjoy the game?", player.Show());
		// Choosing "rate later" leaves the suppression flag at 0, so the window is offered again
		// on the next Continue.
		player.Tap("UIRoot/ScreenSystem/RateAppWindow", "OnRateLater", null);
		Assert.Equal(0, SaveGame.saveGame.playerData_LowFrequency.m_SuppressRateAppScreen);

		player = Play.Continue("rate");
		// The URL list is cleared first, so Assert.Single sees only the store page opened by
		// OnRate.
		Application.openedURLs.Clear();
		player.Tap("UIRoot/ScreenSystem/RateAppWindow", "OnRate", null);
		Assert.StartsWith("market://details?id=", Assert.Single(Application.openedURLs));

		// After rating, the next Continue does not show the window again.
		player = Play.Continue("rate");
		Assert.DoesNotContain("RateAppWindow", player.Show());
	}

	[Fact]
	public void MoreGamesShowsTheLogoAndOpensTheStore()
	{
		Player player = Play.Start("more-games");
		player.Tap(Play.Menu, "OnMoreGames", null);
		Assert.Contains("screen: MoreGames", player.Show());
		// The logo texture is printed with brackets after its path, which shows that a texture is
		// assigned.
		Assert.Contains("MoreGamesScreen/m_LogoTexture [", player.Show());

		Application.openedURLs.Clear();
		player.Tap("UIRoot/ScreenSystem/MoreGamesScreen", "GoToAppStore", null);
		// Two seconds after the store opens, the screen has returned to the main menu.
		player.Command("wait 2");
		Assert.StartsWith("market://details?id=", Assert.Single(Application.openedURLs));
		Assert.Contains("screen: Main", player.Show());
	}

	[Fact]
	public void TheDebugWindowSetsMoneyAndStampLevelAndResetsEverything()
	{
		Player player = Play.Start("debug");
		player.Tap(Play.Menu, "OnDebug", null);
		string window = "UIRoot/ScreenSystem/DebugWindow";
		// Starting from 1000 gold: two adds and one remove are expected to leave 2,900. Two level
		// increases and one decrease leave a punch card level of 1. ToggleDebugLabel activates the
		// first child of DebugCanvas.
		foreach (string button in new[] { "AddMoney", "AddMoney", "RemoveMoney", "IncreasePunchCardLevel", "IncreasePunchCardLevel", "DecreasePunchCardLevel", "ToggleDebugLabel" })
			player.Tap(window, button, null);

		string screen = player.Show();
		Assert.Contains("DebugWindow/m_MoneyLabel: 2,900", screen);
		Assert.Contains("DebugWindow/m_PunchCardDaysLabel: 1", screen);
		Assert.True(GameObject.Find("DebugCanvas").transform.GetChild(0).gameObject.activeSelf);

		// After the window closes, the same money and princess level appear in play, so the debug
		// changes reach the real game state.
		player.Tap(window, "CloseWindow", null);
		player.Command("wait 2");
		player.Tap(Play.Menu, "OnPlay", null);
		Assert.Contains("m_MoneyLabel: 2,900", player.Show());
		Assert.Equal(1, Gameplay.Instance.m_DailyPunchCard.GetPrincessLevel());

		player = Play.Start("debug", false);
		player.Tap(Play.Menu, "OnDebug", null);
		// ResetAll, run in a restarted game, brings back the starting 1,000 gold and princess
		// level 0.
		player.Tap(window, "ResetAll", null);
		player.Tap(Play.Menu, "OnPlay", null);
		Assert.Contains("m_MoneyLabel: 1,000", player.Show());
		Assert.Equal(0, Gameplay.Instance.m_DailyPunchCard.GetPrincessLevel());
	}
}
