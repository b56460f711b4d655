using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The game's save. Each part is kept as JSON in its own file in Application.persistentDataPath,
/// so a part's Save() writes only that part. saveGame is loaded as soon as the class is first used.
/// A new SaveGame holds no parts until Reset or LoadAll.
/// </summary>
public class SaveGame
{
	public static SaveGame saveGame;

	static SaveGame()
	{
		saveGame = new SaveGame();
		saveGame.LoadAll();
	}

	const string kLowFrequencyFile = "PlayerData_LowFrequency.json";
	const string kHighFrequencyFile = "PlayerData_HighFrequency.json";
	const string kTutorialFile = "TutorialData.json";
	const string kBoostFile = "BoostData.json";
	const string kLocationFile = "LocationData.json";
	static readonly string[] sAllFiles = { kLowFrequencyFile, kHighFrequencyFile, kTutorialFile, kBoostFile, kLocationFile };

	static readonly JsonSerializerOptions sOptions = new JsonSerializerOptions { IncludeFields = true };

	public PlayerData_LowFrequency playerData_LowFrequency;
	public PlayerData_HighFrequency playerData_HighFrequency;
	public TutorialData tutorialData;
	public BoostData boostData;
	// One entry per Database.LocationTypes value
	public List<LocationData> locationData;

	//-------------------------------------------------
	// The parts

	[Serializable]
	public class PlayerData_LowFrequency
	{
		public bool m_HasActiveGame = false;
		public string m_TimeOfLastSave = string.Empty; // DateTime.ToBinary().ToString(), empty = never saved
		public int m_AdFree = 0;
		public int m_SuppressRateAppScreen = 0;
		public int m_Storage = 100;
		public int m_StoragePerExtension = 100;
		public int m_QuickBoostsUsed = 0;
		public int m_TreasureChestOpenedCount = 0;
		public int m_BuildingsAutomated = 0;
		public int m_GameResetCounter = 0;
		public int m_CurrentEstateLevel = -1; // no homestead level built
		public List<bool> m_LocationOwned = new List<bool>();
		public List<int> m_QuestStates = new List<int>(); // Quest.QuestState per quest, in table order
		public int m_PrincessLevel = 0;
		public string m_PrincessLastVisit = string.Empty; // DateTime.ToBinary().ToString(), empty = never visited

		public void Save() { Write(kLowFrequencyFile, this); }
	}

	[Serializable]
	public class PlayerData_HighFrequency
	{
		public ulong m_Money = 1000; // Gameplay.m_StartingMoney
		public float m_ChestTimer = -1f; // Gameplay picks a new chest time when negative
		public List<int> m_ProductsInStorage = new List<int>();
		public List<int> m_ProductsSold = new List<int>();
		public List<bool> m_RecipeOwned = new List<bool>();

		public void Save() { Write(kHighFrequencyFile, this); }
	}

	[Serializable]
	public class TutorialData
	{
		public bool m_FirstGameEver_Shown;
		public bool m_HasTriedBoosts;
		public bool m_HasAutomatedBuildings;
		public bool m_MarketHallTip_Shown;
		public bool m_HasSoldSomething;
		public bool m_TimeToClaimQuests_Shown;
		public bool m_HowToHarvest_Shown;
		public bool m_CastleScreen_Shown;
		public bool m_UpgradesScreen_Shown;
		public bool m_Princess_Shown;
		public bool m_Homestead_Shown;

		// Enums stored as int
		public int m_CurrentHelpArrowTutorialId = (int)TutorialWindow.ETutorialID.None;
		public int m_CurrentHelpArrowScreen = (int)ScreenSystem.ScreenId.None;
		public int m_CurrentHelpArrowTarget = (int)TutorialWindow.EHelpArrowTargetId.None;

		public List<TipsManagement.SQueuedTip> m_QueuedTips = new List<TipsManagement.SQueuedTip>();

		public void Save() { Write(kTutorialFile, this); }
	}

	[Serializable]
	public class BoostSlotData
	{
		public bool b;		// has a boost
		public string id;	// boost id
		public float d;		// duration
		public float rd;	// duration remaining
		public bool m;		// receives money over time
		public uint rm;		// money remaining

		public BoostSlotData() { }

		public BoostSlotData(bool b, string id, float d, float rd, bool m, uint rm)
		{
			this.b = b;
			this.id = id;
			this.d = d;
			this.rd = rd;
			this.m = m;
			this.rm = rm;
		}
	}

	[Serializable]
	public class BoostData
	{
		// QuickBoostSlot.SaveBoostSlot appends, so the list is cleared before the slots save
		public List<BoostSlotData> m_BoostSlots = new List<BoostSlotData>();

		public void Save() { Write(kBoostFile, this); }
	}

	[Serializable]
	public class BuildingData
	{
		public Database.Products m_Product = Database.Products.None;
		public bool m_IsMachine;
		public float m_ProductionTimer;
		public float m_MachineTimeLeft; // remaining automation seconds
	}

	[Serializable]
	public class LocationData
	{
		public List<BuildingData> buildingData = new List<BuildingData>();

		// All locations share one file
		public void Save() { Write(kLocationFile, saveGame.locationData); }
	}

	//-------------------------------------------------

	/// <summary>
	/// A new game's values, in memory only.
	/// </summary>
	public void Reset()
	{
		playerData_LowFrequency = new PlayerData_LowFrequency();
		playerData_HighFrequency = new PlayerData_HighFrequency();
		tutorialData = new TutorialData();
		boostData = new BoostData();
		locationData = new List<LocationData>();

		for(int i = 0; i < Database.sProductCount; i++) {
			playerData_HighFrequency.m_ProductsInStorage.Add(0);
			playerData_HighFrequency.m_ProductsSold.Add(0);
			// Base products need no recipe, as Gameplay.HasRecipe says
			playerData_HighFrequency.m_RecipeOwned.Add(Gameplay.IsBaseProduct((Database.Products)i));
		}

		for(int i = 0; i < Database.sLocationCount; i++) {
			playerData_LowFrequency.m_LocationOwned.Add(false);
			locationData.Add(new LocationData());
		}
	}

	public void SaveAll()
	{
		playerData_LowFrequency.Save();
		playerData_HighFrequency.Save();
		tutorialData.Save();
		boostData.Save();
		Write(kLocationFile, locationData);
	}

	/// <summary>
	/// Reads the parts on disk; a part with no file keeps a new game's values.
	/// </summary>
	public void LoadAll()
	{
		Reset();
		playerData_LowFrequency = Read(kLowFrequencyFile, playerData_LowFrequency);
		playerData_HighFrequency = Read(kHighFrequencyFile, playerData_HighFrequency);
		tutorialData = Read(kTutorialFile, tutorialData);
		boostData = Read(kBoostFile, boostData);
		locationData = Read(kLocationFile, locationData);
	}

	public bool HasLocalSaveGame()
	{
		foreach(string file in sAllFiles) {
			if(!File.Exists(GetPath(file))) {
				return false;
			}
		}
		return true;
	}

	public void RemoveSaveGame()
	{
		foreach(string file in sAllFiles) {
			File.Delete(GetPath(file));
		}
		Reset();
	}

	//-------------------------------------------------
	// Export and import: the whole save as one base64 line

	public string SaveToExportString()
	{
		string json = JsonSerializer.Serialize(this, sOptions);
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
	}

	public bool LoadFromImportString(string data)
	{
		SaveGame imported;
		try {
			string json = Encoding.UTF8.GetString(Convert.FromBase64String(data));
			imported = JsonSerializer.Deserialize<SaveGame>(json, sOptions);
		}
		catch(Exception e) {
			Debug.LogWarning("Could not read save game string: " + e.Message);
			return false;
		}

		if(imported == null || imported.playerData_LowFrequency == null || imported.playerData_HighFrequency == null ||
			imported.tutorialData == null || imported.boostData == null || imported.locationData == null) {
			return false;
		}

		playerData_LowFrequency = imported.playerData_LowFrequency;
		playerData_HighFrequency = imported.playerData_HighFrequency;
		tutorialData = imported.tutorialData;
		boostData = imported.boostData;
		locationData = imported.locationData;
		SaveAll();
		return true;
	}

	//-------------------------------------------------
	// Files

	static string GetPath(string file)
	{
		return Path.Combine(Application.persistentDataPath, file);
	}

	static void Write<T>(string file, T part)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(GetPath(file), JsonSerializer.Serialize(part, sOptions));
	}

	static T Read<T>(string file, T fallback)
	{
		string path = GetPath(file);
		if(!File.Exists(path)) {
			return fallback;
		}
		return JsonSerializer.Deserialize<T>(File.ReadAllText(path), sOptions);
	}
}
