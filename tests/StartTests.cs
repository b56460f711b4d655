/*
 * Each test opens a named save through Play, moves around by tapping UI paths, and checks lines of
 * the Show dump. A plain Start shows "New game", while Start with false reopens the save already
 * on disk, which the quit test relies on. The waits after closing a window or going back let the
 * transition finish before the next dump is read.
 */
using UnityEngine;
using Xunit;

// The game starts, and the player finds their way around it.
public class StartTests
{
	[Fact]
	public void NewGameShowsTheMapAndQuittingComesBackToContinue()
	{
		Player player = Play.Start("start");
		Assert.Contains("screen: Main", player.Show());
		Assert.Contains("MainMenu/m_PlayLabel: New game", player.Show());

		player.Tap(Play.Menu, "OnPlay", null);
		string screen = player.Show();
		Assert.Contains("screen: MapView", screen);
		// A new game begins with 1,000 money and an empty store of capacity 100.
		Assert.Contains("UIRoot/TopMenu/m_MoneyLabel: 1,000", screen);
		Assert.Contains("UIRoot/TopMenu/m_StorageLabel: 0/100", screen);
		// Counts every LocationButton under the game world, bought or not.
		Assert.Equal(12, GameWorld.Instance.GetComponentsInChildren<LocationButton>().Length);
		// The map keeps its drag helper while the screen reader is off
		Assert.True(GameWorld.Instance.m_MapScrollView.centerOnChild != null);

		player.Command("quit");
		// Reopening with false must find the save that quit wrote.
		player = Play.Start("start", false);
		Assert.Contains("MainMenu/m_PlayLabel: Continue", player.Show());
	}

	[Fact]
	public void EachLocationOpensItsScreenWithItsNameAndBackReturnsToTheMap()
	{
		Player player = Play.NewGame("move");
		Play.BuyLumberyard(player);
		// Each map location is paired with the screen it opens. The Lumberyard is bought first so
		// that its enter button leads to the generic Location screen.
		foreach (var (location, screen) in new[] { ("City", "Market"), ("Castle", "Quests"), ("Princess", "Princess"),
			("Homestead", "Homestead"), ("Lumberyard", "Location") })
		{
			player.Tap(Play.Map + location + "/m_EnterLocationButton", null, null);
			Assert.Contains("screen: " + screen, player.Show());
			// The bottom label shows the localized location name, looked up by using the location
			// name itself as the key.
			Assert.Contains("UIRoot/BottomMenu/m_ScreenNameLabel: " + Localization.Get(location), player.Show());

			player.Tap("UIRoot/BottomMenu", "OnBack", null);
			player.Command("wait 2");
			Assert.Contains("screen: MapView", player.Show());
			Assert.Contains("UIRoot/BottomMenu/m_ScreenNameLabel: World map", player.Show());
		}
	}

	[Fact]
	public void HelpShowsTheCurrentScreensTextAndCloses()
	{
		Player player = Play.NewGame("help");
		player.Tap("UIRoot/BottomMenu", "OnHelp", null);
		// On the map, help shows the World map header and the Help_WorldMap text.
		Assert.Contains("UIRoot/ScreenSystem/HelpWindow/m_Header: World map", player.Show());
		Assert.Contains("HelpWindow/m_Content_WorldMap/Text: " + Localization.Get("Help_WorldMap"), player.Show());
		player.Tap("UIRoot/ScreenSystem/HelpWindow", "CloseWindow", null);
		player.Command("wait 2");
		Assert.DoesNotContain("HelpWindow", player.Show());

		player.Tap(Play.Map + "Castle/m_EnterLocationButton", null, null);
		player.Tap("UIRoot/BottomMenu", "OnHelp", null);
		Assert.Contains("HelpWindow/m_Header: Castle", player.Show());
		// Inside a location, help shows that location's flavor text.
		Assert.Contains("HelpWindow/m_LocationDescription: " + Localization.Get("FlavorText_Castle"), player.Show());
	}

	[Fact]
	public void TheFirstTutorialAndItsArrowShowAndClosingLetsPlayGoOn()
	{
		Player player = Play.NewGame("tutorial");
		// The first tutorial window appears only after a short wait.
		player.Command("wait 1");
		Assert.Contains("TutorialWindow/m_Tut_01_WorldMap/Text: " + Localization.Get("Tut_01_WorldMap"), player.Show());

		player.Tap("UIRoot/ScreenSystem/TutorialWindow", "Close", null);
		player.Command("wait 2");
		string screen = player.Show();
		Assert.DoesNotContain("TutorialWindow", screen);
		// The help arrow on the map stays after the tutorial window has closed.
		Assert.Contains("m_MapTexture/HelpArrow", screen);
		player.Tap(Play.Map + "City/m_EnterLocationButton", null, null);
		Assert.Contains("screen: Market", player.Show());
	}

	[Fact]
	public void OptionsAndMoreGamesOpenFromTheMainMenuAndClose()
	{
		Player player = Play.Start("menu");
		player.Tap(Play.Menu, "OnOptions", null);
		// Music is listed as on in the options of a fresh start.
		Assert.Contains("UIRoot/OptionsMenu/m_MusicEnabled (on)", player.Show());
		player.Tap("UIRoot/OptionsMenu", "OnClose", null);
		player.Command("wait 2");
		Assert.DoesNotContain("OptionsMenu", player.Show());

		player.Tap(Play.Menu, "OnMoreGames", null);
		Assert.Contains("screen: MoreGames", player.Show());
		player.Tap("UIRoot/ScreenSystem/MoreGamesScreen", "OnBack", null);
		player.Command("wait 2");
		Assert.Contains("screen: Main", player.Show());
	}
}
