using UnityEngine;
using Xunit;

// Issue 3: the game starts, and the player finds their way around it.
public class StartTests
{
	const string Map = "UIRoot/GameWorld/m_Container/m_MapScrollView/m_MapTexture/";

	[Fact]
	public void NewGameShowsTheMapAndQuittingComesBackToContinue()
	{
		Player player = Play.Start("start");
		Assert.Contains("screen: Main", player.Show());
		Assert.Contains("MainMenu/m_PlayLabel: New game", player.Show());

		player.Tap("UIRoot/ScreenSystem/MainMenu", "OnPlay", null);
		string screen = player.Show();
		Assert.Contains("screen: MapView", screen);
		Assert.Contains("UIRoot/TopMenu/m_MoneyLabel: 1,000", screen);
		Assert.Contains("UIRoot/TopMenu/m_StorageLabel: 0/100", screen);
		Assert.Equal(12, GameWorld.Instance.GetComponentsInChildren<LocationButton>().Length);

		player.Command("quit");
		player = Play.Start("start", false);
		Assert.Contains("MainMenu/m_PlayLabel: Continue", player.Show());
	}

	[Theory]
	[InlineData("City", "screen: Market")]
	[InlineData("Castle", "screen: Quests")]
	[InlineData("Princess", "screen: Princess")]
	[InlineData("Homestead", "screen: Homestead")]
	public void EnteringALocationOpensItsScreenAndBackReturnsToTheMap(string location, string expected)
	{
		Player player = Play.NewGame("move");
		player.Tap(Map + location + "/m_EnterLocationButton", null, null);
		Assert.Contains(expected, player.Show());
		Assert.DoesNotContain("m_ScreenNameLabel: World map", player.Show());

		player.Tap("UIRoot/BottomMenu", "OnHelp", null);
		Assert.Contains("HelpWindow/m_Header: " + Localization.Get(location), player.Show());
		if (location != "City")
			Assert.Contains("HelpWindow/m_LocationDescription: " + Localization.Get("FlavorText_" + location), player.Show());

		player.Tap("UIRoot/BottomMenu", "OnBack", null);
		player.Command("wait 2");
		Assert.Contains("screen: MapView", player.Show());
		Assert.Contains("m_ScreenNameLabel: World map", player.Show());
	}

	[Fact]
	public void TheFirstTutorialAndItsArrowShowAndClosingLetsPlayGoOn()
	{
		Player player = Play.NewGame("tutorial");
		player.Command("wait 1");
		Assert.Contains("UIRoot/ScreenSystem/TutorialWindow", player.Show());

		player.Tap("UIRoot/ScreenSystem/TutorialWindow", "Close", null);
		player.Command("wait 2");
		string screen = player.Show();
		Assert.DoesNotContain("TutorialWindow", screen);
		Assert.Contains("m_MapTexture/HelpArrow", screen);

		player.Tap("UIRoot/BottomMenu", "OnHelp", null);
		Assert.Contains("UIRoot/ScreenSystem/HelpWindow/m_Header: World map", player.Show());
		player.Tap("UIRoot/ScreenSystem/HelpWindow", "CloseWindow", null);
		player.Command("wait 2");
		Assert.DoesNotContain("HelpWindow", player.Show());
	}

	[Fact]
	public void OptionsAndMoreGamesOpenFromTheMainMenuAndClose()
	{
		Player player = Play.Start("menu");
		player.Tap("UIRoot/ScreenSystem/MainMenu", "OnOptions", null);
		Assert.Contains("UIRoot/OptionsMenu/m_MusicEnabled (on)", player.Show());
		player.Tap("UIRoot/OptionsMenu", "OnClose", null);
		player.Command("wait 2");
		Assert.DoesNotContain("OptionsMenu", player.Show());

		player.Tap("UIRoot/ScreenSystem/MainMenu", "OnMoreGames", null);
		Assert.Contains("screen: MoreGames", player.Show());
		player.Tap("UIRoot/ScreenSystem/MoreGamesScreen", "OnBack", null);
		player.Command("wait 2");
		Assert.Contains("screen: Main", player.Show());
	}
}
