/*
 * Drives the game through a Player that taps UI objects by hierarchy path and runs commands such
 * as wait, pause and quit, then checks the text dump from Show and the fields of
 * SaveGame.saveGame. Lumberyard builds the shared starting state, and Kept turns the export string
 * into comparable JSON, so a save taken before a reload can be matched against one taken after.
 * The tests that seed a save write its fields directly, call SaveAll, then Continue so the game
 * loads that file. Each test passes its own save name to Play.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Progress is kept: quitting, pausing and autosave, offline catch-up, old saves, export and import.
public class SaveTests
{
	/// <summary>
	/// Path prefix of the first building slot on the location screen; child object names are
	/// appended to it.
	/// </summary>
	const string Building = "UIRoot/ScreenSystem/LocationScreen/m_BuildingGrid/Building_0/";

	// A new game: the Lumberyard bought, its building making logs, worked by hand `logs` times.
	static Player Lumberyard(string name, int logs)
	{
		// The location has to be bought before its enter button leads into it.
		Player player = Play.NewGame(name);
		Play.BuyLumberyard(player);
		player.Tap(Play.Map + "Lumberyard/m_EnterLocationButton", null, null);
		player.Tap(Building + "m_ArrowTarget_EnterBuilding", null, null);
		// Product_1 sets the building's product, which the continue test later sees as Logs.
		player.Tap("UIRoot/ScreenSystem/BuildingInfoWindow/Product_1", "ProductButtonClicked", null);
		// The info window is closed first so that the manual production arrow can be tapped.
		player.Tap("UIRoot/ScreenSystem/BuildingInfoWindow", "Close", null);
		for (int i = 0; i < logs; i++)
		{
			// Each tap makes one log, and the 2-second wait lets it finish before the next tap, so
			// logs = 3 leaves storage at 3/100.
			player.Tap(Building + "m_ArrowTarget_ManualProduction", null, null);
			player.Command("wait 2");
		}
		return player;
	}

	// The whole save, without the clocks that run on by themselves.
	static string Kept()
	{
		// The export string is Base64 of UTF-8 JSON, so decoding it gives the raw save text.
		string json = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(SaveGame.saveGame.SaveToExportString()));
		// Each "name":value pair is cut up to the next comma or brace, leaving a stray comma
		// behind; both saves get the same cut, so they still compare equal.
		return Regex.Replace(json, "\"(m_TimeOfLastSave|m_ChestTimer|m_ProductionTimer|m_MachineTimeLeft|rd)\":[^,}]*", "");
	}

	[Fact]
	public void ProgressIsKeptAfterQuittingAndContinuing()
	{
		Player player = Lumberyard("keep", 12);
		player.Tap("UIRoot/BottomMenu", "OnBack", null);
		player.Tap(Play.Map + "City/m_EnterLocationButton", null, null);
		// Sells ten of the twelve logs; the "10" is the argument passed with OnSellTen.
		player.Tap("UIRoot/ScreenSystem/MarketScreen/m_ProductGrid/MarketProductButton", "OnSellTen", "10");
		player.Tap("UIRoot/BottomMenu", "OnBack", null);
		player.Tap(Play.Map + "Lumberyard/m_EnterLocationButton", null, null);
		player.Tap(Building + "m_ArrowTarget_EnterBuilding", null, null);
		player.Tap("UIRoot/ScreenSystem/BuildingInfoWindow", "OnAutomationButtonPressed", null);
		Gameplay.m_NextBoostID = "Boost_StoragePrices";
		Gameplay.Instance.m_BoostsAndUpgrades.GetBoostSlot(0).ActivateBoost("Boost_StoragePrices");
		player.Command("wait 3");
		player.Command("quit");
		// Both values are read after quit and before Continue reloads, so they describe exactly
		// what was written.
		string kept = Kept(), storage = Gameplay.Instance.GetStorageUsageString();

		player = Play.Continue("keep");
		player.Tap(Play.Map + "Lumberyard/m_EnterLocationButton", null, null);
		string screen = player.Show();
		Assert.Contains("UIRoot/TopMenu/m_MoneyLabel: 0", screen);
		Assert.Contains("UIRoot/TopMenu/m_StorageLabel: " + storage, screen);
		Assert.Contains(Building + "m_ProductLabel: Logs", screen);
		Assert.Contains("m_LocationStatsLabel: Buildings: 1, automated: 1", screen);
		Assert.Contains(Building + "m_StateLabel: Automated", screen);
		// Pause writes the save again, so equality with the earlier snapshot means that loading
		// and re-saving changed nothing but the cut timers.
		player.Command("pause");
		Assert.Equal(kept, Kept());
	}

	// Without quitting (the app killed), what a pause or the 15-second autosave wrote is there on continue.
	[Theory]
	[InlineData("pause")]
	[InlineData("wait 16")]
	public void APauseOrTheAutosaveKeepsProgress(string save)
	{
		Player player = Lumberyard("autosave", 3);
		// Only the save command differs; "wait 16" runs just past the 15-second autosave interval.
		player.Command(save);
		// Resetting the engine drops the running game without the quit path, so Continue can only
		// find what was already written.
		Engine.Reset();

		player = Play.Continue("autosave");
		// 3 logs from the three manual taps in Lumberyard.
		Assert.Contains("UIRoot/TopMenu/m_StorageLabel: 3/100", player.Show());
	}

	[Fact]
	public void AnHourAwayIsProducedWhileTheCatchupScreenShows()
	{
		Play.Start("away");
		SaveGame save = SaveGame.saveGame;
		// The seeded save has an active game, an owned Lumberyard with one machine that has 600
		// seconds left, and a last save one hour ago.
		save.playerData_LowFrequency.m_HasActiveGame = true;
		save.playerData_LowFrequency.m_LocationOwned[(int)Database.LocationTypes.Lumberyard] = true;
		save.locationData[(int)Database.LocationTypes.Lumberyard].buildingData.Add(
			new SaveGame.BuildingData { m_Product = Database.Products.Logs, m_IsMachine = true, m_MachineTimeLeft = 600f });
		save.playerData_LowFrequency.m_TimeOfLastSave = DateTime.Now.AddHours(-1).ToBinary().ToString();
		save.SaveAll();

		Player player = Play.Continue("away");
		Assert.Contains("UIRoot/ScreenSystem/m_TimeCatchupScreen: Welcome back!", player.Show());
		player.Command("wait 2");
		Assert.DoesNotContain("m_TimeCatchupScreen", player.Show());
		// The hour fills storage to its 100 cap.
		Assert.Contains("UIRoot/TopMenu/m_StorageLabel: 100/100", player.Show());
		player.Tap(Play.Map + "Lumberyard/m_EnterLocationButton", null, null);
		// The machine's 600 seconds run out within the hour, so it no longer counts as automated.
		Assert.Contains("m_LocationStatsLabel: Buildings: 1, automated: 0", player.Show());

		// The catch-up was saved: starting again does not credit the hour twice
		Play.Start("away", false);
		// The false argument reopens the existing save; had the hour been credited a second time,
		// the assertion would still read 100 only because of the cap, so the timestamp check below
		// is what proves the catch-up was saved.
		Assert.Equal(100, SaveGame.saveGame.playerData_HighFrequency.m_ProductsInStorage[(int)Database.Products.Logs]);
		Assert.True(DateTime.Now - DateTime.FromBinary(long.Parse(SaveGame.saveGame.playerData_LowFrequency.m_TimeOfLastSave)) < TimeSpan.FromMinutes(1));
	}

	[Fact]
	public void TheCatchupStopsAt24Hours()
	{
		Play.Start("away24");
		SaveGame save = SaveGame.saveGame;
		save.playerData_LowFrequency.m_LocationOwned[(int)Database.LocationTypes.Lumberyard] = true;
		save.locationData[(int)Database.LocationTypes.Lumberyard].buildingData.Add(
			new SaveGame.BuildingData { m_Product = Database.Products.Logs, m_IsMachine = true, m_MachineTimeLeft = 100 * 3600f });
		// Thirty hours away, but at most 24 of them count.
		save.playerData_LowFrequency.m_TimeOfLastSave = DateTime.Now.AddHours(-30).ToBinary().ToString();
		save.SaveAll();

		Play.Continue("away24").Command("wait 5");
		// 100 hours of machine time minus the 24-hour cap leaves 76 hours.
		Assert.Equal(76 * 3600f, SaveGame.saveGame.locationData[(int)Database.LocationTypes.Lumberyard].buildingData[0].m_MachineTimeLeft);
	}

	[Fact]
	public void AnOldSaveIsConvertedOnContinue()
	{
		Play.Start("legacy");
		// Each key=value pair is split at '=' and written through LoadAndSave, and SaveFile then
		// stores them as an old-format save.
		foreach (string pair in new[] { "HasActiveGame=1", "MoneyString=12345", "MarketHall=150", "Logs=20", "Planks_Recipe=1",
			"Homestead_CurrentLevel=0", "Lumberyard_Purchased=1", "Lumberyard_BuildingCount=2", "Lumberyard_Building_0_Product=1", "Lumberyard_MachineCount=1" })
			LoadAndSave.SaveValue(pair.Split('=')[0], pair.Split('=')[1]);
		LoadAndSave.SaveFile();

		// Passing false keeps that file, so the start has to find and convert it.
		Player player = Play.Start("legacy", false);
		Assert.Contains("MainMenu/m_PlayLabel: Continue", player.Show());
		player.Tap(Play.Menu, "OnPlay", null);
		// 12345 is shown with a thousands separator.
		Assert.Contains("UIRoot/TopMenu/m_MoneyLabel: 12,345", player.Show());
		Assert.Contains("UIRoot/TopMenu/m_StorageLabel: 20/220", player.Show());
		Assert.True(Gameplay.Instance.HasRecipe(Database.Products.Planks));
		player.Tap(Play.Map + "Lumberyard/m_EnterLocationButton", null, null);
		// Lumberyard_BuildingCount=2 and Lumberyard_MachineCount=1 become two buildings, one of
		// them automated.
		Assert.Contains("m_LocationStatsLabel: Buildings: 2, automated: 1", player.Show());
		// Lumberyard_Building_0_Product=1 becomes Logs.
		Assert.Contains(Building + "m_ProductLabel: Logs", player.Show());

		// A new-format save was written, so the next start continues from it
		player = Play.Start("legacy", false);
		Assert.True(SaveGame.saveGame.HasLocalSaveGame());
		Assert.Contains("MainMenu/m_PlayLabel: Continue", player.Show());
	}

	[Fact]
	public void AnExportedGameImportsBackAndADamagedStringIsRefused()
	{
		Player player = Lumberyard("export", 3);
		player.Command("pause");
		// The export is taken at 3 logs, and a fourth is made afterwards so a rollback can be
		// seen.
		string exported = SaveGame.saveGame.SaveToExportString();
		player.Command("resume");
		player.Tap(Building + "m_ArrowTarget_ManualProduction", null, null);
		player.Command("wait 2");
		player.Command("pause");

		// A string cut in half is refused.
		Assert.False(SaveGame.saveGame.LoadFromImportString(exported.Substring(0, exported.Length / 2)));
		// Valid Base64 holding an empty JSON object is refused as well.
		Assert.False(SaveGame.saveGame.LoadFromImportString(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("{}"))));
		// Both failed imports left the live state at 4 logs.
		Assert.Equal(4, SaveGame.saveGame.playerData_HighFrequency.m_ProductsInStorage[(int)Database.Products.Logs]);

		Assert.True(SaveGame.saveGame.LoadFromImportString(exported));
		// An accepted import exports back to the identical string.
		Assert.Equal(exported, SaveGame.saveGame.SaveToExportString());
		Assert.Contains("UIRoot/TopMenu/m_StorageLabel: 3/100", Play.Continue("export").Show());
	}
}
