using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game through the host's player on a fresh save folder, as a player would.
/// </summary>
public static class Play
{
	public static Player Start(string name, bool clean = true)
	{
		Engine.RethrowErrors = true;
		return Player.Start(Path.Combine(Path.GetTempPath(), "game-tests", name), clean);
	}

	// Starts a new game from the main menu and lands on the map.
	public static Player NewGame(string name)
	{
		Player player = Start(name);
		player.Tap("UIRoot/ScreenSystem/MainMenu", "OnPlay", null);
		return player;
	}
}
