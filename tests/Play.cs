using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game through the host's player on a fresh save folder, as a player would.
/// </summary>
public static class Play
{
	public const string Map = "UIRoot/GameWorld/m_Container/m_MapScrollView/m_MapTexture/";
	public const string Menu = "UIRoot/ScreenSystem/MainMenu";

	public static Player Start(string name, bool clean = true)
	{
		Engine.RethrowErrors = true;
		return Player.Start(Path.Combine(Path.GetTempPath(), "game-tests", name), clean);
	}

	// Starts a new game from the main menu and lands on the map.
	public static Player NewGame(string name)
	{
		Player player = Start(name);
		player.Tap(Menu, "OnPlay", null);
		return player;
	}

	// Starts the host again on the same save folder and continues.
	public static Player Continue(string name)
	{
		Player player = Start(name, false);
		player.Tap(Menu, "OnPlay", null);
		return player;
	}

	// On the map: buys the Lumberyard through its window.
	public static void BuyLumberyard(Player player)
	{
		player.Tap(Map + "Lumberyard/m_BuyLocationButton", null, null);
		player.Tap("UIRoot/ScreenSystem/BuyLocationWindow", "OnBuy", null);
		player.Command("wait 2");
	}

	// From the open reset window: confirm, watch the rewards, OK; back on the main menu. Returns what the rewards screen showed.
	public static string ConfirmReset(Player player)
	{
		player.Tap("UIRoot/ScreenSystem/ResetGameWindow", "OnOKClicked", null);
		player.Tap("UIRoot/ScreenSystem/ConfirmationWindow", "OnOK", null);
		player.Command("wait 6");
		string rewards = player.Show();
		player.Command("wait 3");
		rewards += player.Show();
		player.Tap("UIRoot/ScreenSystem/RestartRewardsScreen", "OkButton", null);
		player.Command("wait 2");
		return rewards;
	}
}
