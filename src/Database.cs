using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The game's tables: locations, products, recipes, prices, homestead levels, quick boosts and
/// quests. It lives on the prefab "Game/Database", which Gameplay instantiates in OnEnable. Prices
/// (but a location's) and production times include the boost, upgrade and princess modifiers, so
/// callers use them as they are.
/// </summary>
public class Database : MonoBehaviour
{
	public static Database Instance = null;

	/// <summary>
	/// None must stay 0 and the values contiguous: saves, cloud strings ('A' + value) and loops
	/// over 0..sLocationCount-1 depend on the order.
	/// </summary>
	public enum LocationTypes
	{
		None,
		Lumberyard,
		Farm,
		Mine,
		Quarry,
		Furnace,
		Blacksmith,
		Workshop,
		Jeweler,
		City,
		Castle,
		Princess,
		Homestead
	}

	/// <summary>
	/// Grouped by location in purchase order, so every ingredient comes before the products made
	/// from it. None is 0 and Invalid (gold in homestead prices) is last; both are in the storage
	/// arrays but never produced. The order is part of the save format.
	/// </summary>
	public enum Products
	{
		None,
		Logs, Planks, Beams, Crate,
		Grain, Flour, Bread, Wool,
		Coal, IronOre, SilverOre, GoldOre,
		Salt, Stone, Bricks, Marble,
		Metal, Glass, SilverBar, GoldBar,
		MetalParts, Tools, Sword, Armor,
		Fabric, Belt, Clothes, Furniture,
		Pot, Ring, Necklace, Crown,
		Invalid
	}

	public enum Notifications
	{
		ProductionStopped,
		PrincessAlert
	}

	public static int sProductCount = Enum.GetValues(typeof(Products)).Length;
	public static int sLocationCount = Enum.GetValues(typeof(LocationTypes)).Length;

	[Header("Icons")]
	public string m_StorageIconName = "icon_storage";
	public string m_PriceIconName = "icon_price";
	public string m_AutomationIconName = "icon_automation";
	public string m_QuickBoostIconName = "icon_quickboost";
	public string m_TimeSpeedIconName = "icon_timespeed";
	public string m_BuildingIconName = "icon_building";

	private int m_AutomationDurationInSecs = 10 * 60;
	private int m_BoostDurationInMin = 10;

	//-------------------------------------------------
	// Tables

	private class LocationInfo
	{
		public LocationTypes m_Location;
		public int m_Price;
		public int m_BuildingPrice;		// the next building, grows by sPriceGrowth per building owned
		public int m_AutomationPrice;	// the next automation, grows by sPriceGrowth per automated building
	}

	private class ProductInfo
	{
		public Products m_Product;
		public LocationTypes m_Location;
		public int m_SalePrice;
		public int m_RecipePrice;		// 0 for base products, whose recipe is owned from the start
		public float m_ProductionTime;	// seconds per unit
		public List<Products> m_Ingredients = new List<Products>();
		public List<int> m_IngredientCounts = new List<int>();
	}

	private const float sPriceGrowth = 1.5f;

	private static LocationInfo[] sLocations = {
		L(LocationTypes.Lumberyard,        500,       400,       600),
		L(LocationTypes.Farm,             5000,      2500,      4000),
		L(LocationTypes.Mine,            25000,     10000,     15000),
		L(LocationTypes.Quarry,         100000,     40000,     60000),
		L(LocationTypes.Furnace,        400000,    150000,    250000),
		L(LocationTypes.Blacksmith,    1500000,    600000,   1000000),
		L(LocationTypes.Workshop,      6000000,   2500000,   4000000),
		L(LocationTypes.Jeweler,      25000000,  10000000,  15000000),
	};

	// Four products per location; the first is the base product (Gameplay.IsBaseProduct).
	private static ProductInfo[] sProducts = {
		P(Products.Logs,       LocationTypes.Lumberyard,   10,        0,  2f),
		P(Products.Planks,     LocationTypes.Lumberyard,   30,     1500,  3f, Products.Logs, 2),
		P(Products.Beams,      LocationTypes.Lumberyard,   45,     4000,  4f, Products.Logs, 3),
		P(Products.Crate,      LocationTypes.Lumberyard,  120,    10000,  6f, Products.Planks, 3),

		P(Products.Grain,      LocationTypes.Farm,         25,        0,  3f),
		P(Products.Flour,      LocationTypes.Farm,         70,     8000,  4f, Products.Grain, 2),
		P(Products.Bread,      LocationTypes.Farm,        175,    20000,  6f, Products.Flour, 2, Products.Logs, 1),
		P(Products.Wool,       LocationTypes.Farm,        100,    40000,  5f, Products.Grain, 3),

		P(Products.Coal,       LocationTypes.Mine,         60,        0,  4f),
		P(Products.IronOre,    LocationTypes.Mine,        110,    30000,  5f, Products.Beams, 1),
		P(Products.SilverOre,  LocationTypes.Mine,        180,    60000,  6f, Products.Beams, 1, Products.Coal, 1),
		P(Products.GoldOre,    LocationTypes.Mine,        260,   120000,  8f, Products.Beams, 2, Products.Coal, 1),

		P(Products.Salt,       LocationTypes.Quarry,      150,        0,  5f),
		P(Products.Stone,      LocationTypes.Quarry,      100,    80000,  5f, Products.Planks, 1),
		P(Products.Bricks,     LocationTypes.Quarry,      320,   200000,  7f, Products.Stone, 2, Products.Coal, 1),
		P(Products.Marble,     LocationTypes.Quarry,      450,   400000,  9f, Products.Stone, 3, Products.Planks, 1),

		P(Products.Metal,      LocationTypes.Furnace,     380,        0,  6f),
		P(Products.Glass,      LocationTypes.Furnace,     350,   300000,  6f, Products.Stone, 2, Products.Coal, 1),
		P(Products.SilverBar,  LocationTypes.Furnace,     500,   600000,  8f, Products.SilverOre, 2, Products.Coal, 1),
		P(Products.GoldBar,    LocationTypes.Furnace,     700,  1200000, 10f, Products.GoldOre, 2, Products.Coal, 1),

		P(Products.MetalParts, LocationTypes.Blacksmith,  500,        0,  5f),
		P(Products.Tools,      LocationTypes.Blacksmith, 1200,  1000000,  8f, Products.MetalParts, 2, Products.Planks, 1),
		P(Products.Sword,      LocationTypes.Blacksmith, 1000,  2000000,  8f, Products.Metal, 2, Products.Beams, 1),
		P(Products.Armor,      LocationTypes.Blacksmith, 2400,  4000000, 12f, Products.Metal, 3, Products.MetalParts, 2),

		P(Products.Fabric,     LocationTypes.Workshop,    300,        0,  5f),
		P(Products.Belt,       LocationTypes.Workshop,   1000,  4000000,  6f, Products.Fabric, 1, Products.MetalParts, 1),
		P(Products.Clothes,    LocationTypes.Workshop,   1100,  8000000,  8f, Products.Fabric, 3),
		P(Products.Furniture,  LocationTypes.Workshop,    900, 15000000, 10f, Products.Planks, 3, Products.MetalParts, 1),

		P(Products.Pot,        LocationTypes.Jeweler,     800,        0,  6f),
		P(Products.Ring,       LocationTypes.Jeweler,    1100, 15000000,  8f, Products.GoldBar, 1),
		P(Products.Necklace,   LocationTypes.Jeweler,    1800, 30000000, 10f, Products.SilverBar, 1, Products.GoldBar, 1),
		P(Products.Crown,      LocationTypes.Jeweler,    5000, 60000000, 15f, Products.GoldBar, 3, Products.Necklace, 1),
	};

	// Homestead.m_Levels has 5 levels. Invalid is gold, 10 per unit.
	private static HomesteadLevels[] sHomesteadLevels = {
		H(Products.Planks, 50,  Products.Grain, 50,     Products.Invalid, 100),
		H(Products.Bread, 50,   Products.Stone, 100,    Products.Invalid, 1000),
		H(Products.Bricks, 150, Products.Glass, 100,    Products.Invalid, 10000),
		H(Products.Tools, 100,  Products.Furniture, 50, Products.Invalid, 100000),
		H(Products.Crown, 20,   Products.Marble, 150,   Products.Invalid, 1000000),
	};

	private static LocationInfo L(LocationTypes location, int price, int buildingPrice, int automationPrice)
	{
		LocationInfo data = new LocationInfo();
		data.m_Location = location;
		data.m_Price = price;
		data.m_BuildingPrice = buildingPrice;
		data.m_AutomationPrice = automationPrice;
		return data;
	}

	private static ProductInfo P(Products product, LocationTypes location, int salePrice, int recipePrice, float productionTime,
		Products i1 = Products.None, int c1 = 0, Products i2 = Products.None, int c2 = 0)
	{
		ProductInfo data = new ProductInfo();
		data.m_Product = product;
		data.m_Location = location;
		data.m_SalePrice = salePrice;
		data.m_RecipePrice = recipePrice;
		data.m_ProductionTime = productionTime;
		if (i1 != Products.None) { data.m_Ingredients.Add(i1); data.m_IngredientCounts.Add(c1); }
		if (i2 != Products.None) { data.m_Ingredients.Add(i2); data.m_IngredientCounts.Add(c2); }
		return data;
	}

	private static HomesteadLevels H(Products p1, int c1, Products p2, int c2, Products p3, int c3)
	{
		return new HomesteadLevels(new Products[] { p1, p2, p3 }, new int[] { c1, c2, c3 });
	}

	//-------------------------------------------------

	void Awake()
	{
		Instance = this;
	}

	private static LocationInfo GetLocationInfo(LocationTypes location)
	{
		foreach (LocationInfo data in sLocations)
		{
			if (data.m_Location == location)
				return data;
		}
		return null;
	}

	private static ProductInfo GetProductInfo(Products product)
	{
		foreach (ProductInfo data in sProducts)
		{
			if (data.m_Product == product)
				return data;
		}
		return null;
	}

	/// <summary>
	/// The location's own modifier times the general one (LocationTypes.None), as UpgradesScreen
	/// shows them.
	/// </summary>
	private static float GetModifier(BoostBase.RewardType type, LocationTypes location)
	{
		BoostManagement boosts = Gameplay.Instance.m_BoostsAndUpgrades;
		float modifier = boosts.GetPercentageModifier(type, LocationTypes.None, false);
		if (location != LocationTypes.None)
			modifier *= boosts.GetPercentageModifier(type, location, false);
		return modifier;
	}

	//-------------------------------------------------
	// Names

	public static string GetLocationName(LocationTypes location)
	{
		return Localization.Get(location.ToString());
	}

	public static string GetLocationDescription(LocationTypes location)
	{
		return Localization.Get("FlavorText_" + location.ToString());
	}

	public string GetProductName(Products product)
	{
		return Localization.Get("Product_" + product.ToString());
	}

	public string GetProductSpriteName(Products product)
	{
		if (product == Products.None)
			return string.Empty;
		return "Product_" + product.ToString();
	}

	//-------------------------------------------------
	// Prices

	/// <summary>
	/// Keeps two significant digits: 1234 becomes 1300 when rounding up, 1200 otherwise.
	/// </summary>
	public static int RoundPrice(int price, bool roundUp)
	{
		int step = 1;
		while (price / step >= 100)
			step *= 10;

		if (roundUp)
			return (price + step - 1) / step * step;
		return (price + step / 2) / step * step;
	}

	private static int ScaledPrice(int basePrice, int count, float modifier)
	{
		double price = basePrice * Math.Pow(sPriceGrowth, count) * modifier;
		return RoundPrice((int)Math.Round(Math.Min(price, 2000000000.0)), true);
	}

	public int GetLocationPrice(LocationTypes location)
	{
		LocationInfo data = GetLocationInfo(location);
		return data != null ? data.m_Price : 0;
	}

	/// <summary>
	/// The price of the location's next building; it grows with each building owned.
	/// </summary>
	public int GetBuildingPrice(LocationTypes location)
	{
		LocationInfo data = GetLocationInfo(location);
		if (data == null)
			return 0;

		int owned = Mathf.Max(Gameplay.Instance.GetSlotCountForLocation(location) - 1, 0);
		return ScaledPrice(data.m_BuildingPrice, owned, GetModifier(BoostBase.RewardType.BuildingCosts, location));
	}

	/// <summary>
	/// The price of automating one more building; it grows with each automated building.
	/// </summary>
	public uint GetAutomationPrice(LocationTypes location)
	{
		LocationInfo data = GetLocationInfo(location);
		if (data == null)
			return 0;

		int automated = Gameplay.Instance.GetAutomationCount(location);
		return (uint)ScaledPrice(data.m_AutomationPrice, automated, GetModifier(BoostBase.RewardType.AutomationCosts, location));
	}

	/// <summary>
	/// Recipe price less the RecipeCost discounts (flat percentages, product plus general).
	/// </summary>
	public uint GetProductRecipePrice(Products product)
	{
		ProductInfo data = GetProductInfo(product);
		if (data == null || data.m_RecipePrice == 0)
			return 0;

		BoostManagement boosts = Gameplay.Instance.m_BoostsAndUpgrades;
		int discount = boosts.GetFlatModifier(BoostBase.RewardType.RecipeCost, product) + boosts.GetFlatModifier(BoostBase.RewardType.RecipeCost, Products.None);
		discount = Mathf.Min(discount, 100);

		return (uint)RoundPrice(Mathf.RoundToInt(data.m_RecipePrice * ((100 - discount) / 100f)), true);
	}

	/// <summary>
	/// Sale price with the SalesPrice boosts and the princess bonus.
	/// </summary>
	public uint GetProductSalePrice(Products product)
	{
		ProductInfo data = GetProductInfo(product);
		if (data == null)
			return 0;

		float modifier = GetModifier(BoostBase.RewardType.SalesPrice, data.m_Location) * Gameplay.Instance.m_DailyPunchCard.GetPunchCardRewardModifier();

		return (uint)Mathf.Max(Mathf.RoundToInt(data.m_SalePrice * modifier), 1);
	}

	public HomesteadLevels GetHomesteadLevelPrice(int level)
	{
		return sHomesteadLevels[level];
	}

	//-------------------------------------------------
	// Products

	/// <summary>
	/// Seconds per unit, with the ProductionSpeed boosts applied (below 1 is faster).
	/// </summary>
	public float GetProductionTime(Products product)
	{
		ProductInfo data = GetProductInfo(product);
		if (data == null)
			return 0f;

		return data.m_ProductionTime * GetModifier(BoostBase.RewardType.ProductionSpeed, data.m_Location);
	}

	/// <summary>
	/// Empty for base products, null for None and Invalid. A copy each call.
	/// </summary>
	public List<Products> GetIngredientsForProduct(Products product)
	{
		ProductInfo data = GetProductInfo(product);
		return data != null ? new List<Products>(data.m_Ingredients) : null;
	}

	public List<int> GetIngredientsCountForProduct(Products product)
	{
		ProductInfo data = GetProductInfo(product);
		return data != null ? new List<int>(data.m_IngredientCounts) : null;
	}

	/// <summary>
	/// A fresh list each call, because callers append to it. Empty for City, Castle and the like.
	/// </summary>
	public List<Products> GetProductListForDepartment(LocationTypes location)
	{
		List<Products> products = new List<Products>();
		foreach (ProductInfo data in sProducts)
		{
			if (data.m_Location == location)
				products.Add(data.m_Product);
		}
		return products;
	}

	public LocationTypes GetProductLocation(Products product)
	{
		ProductInfo data = GetProductInfo(product);
		return data != null ? data.m_Location : LocationTypes.None;
	}

	public int GetDefaultBuildingCount(LocationTypes location)
	{
		return 1;
	}

	//-------------------------------------------------
	// Automation and boosts

	/// <summary>
	/// 10 minutes plus the AutomationDuration upgrades (flat, in minutes).
	/// </summary>
	public int GetAutomationDurationInSecs()
	{
		int extraMinutes = Gameplay.Instance.m_BoostsAndUpgrades.GetFlatModifier(BoostBase.RewardType.AutomationDuration, Products.None);
		return m_AutomationDurationInSecs + extraMinutes * 60;
	}

	public int GetBoostDurationInMin()
	{
		return m_BoostDurationInMin;
	}

	// The boosts offered on the Boosts screen. The ID is saved in the boost slots and is the
	// localization key of the name (ID + "_Description" for the text).
	private static QuickBoost[] sQuickBoosts = {
		new QuickBoost("Boost_BagOfGold",       BoostBase.RewardType.InstantMoney,         0),	// pays out Gameplay.GetBagOfGoldBoostValue per minute
		new QuickBoost("Boost_ProductionSpeed", BoostBase.RewardType.ProductionSpeed,    100),
		new QuickBoost("Boost_SalesPrice",      BoostBase.RewardType.SalesPrice,          50),
		new QuickBoost("Boost_TreasureChest",   BoostBase.RewardType.TreasureChestValue, 100),
		new QuickBoost("Boost_StoragePrices",   BoostBase.RewardType.StoragePrices,       30),
		new QuickBoost("Boost_BuildingCosts",   BoostBase.RewardType.BuildingCosts,       25),
	};

	public List<QuickBoost> GetQuickBoosts()
	{
		return new List<QuickBoost>(sQuickBoosts);
	}

	/// <summary>
	/// Null for an unknown ID.
	/// </summary>
	public QuickBoost GetQuickBoostByID(string id)
	{
		foreach (QuickBoost boost in sQuickBoosts)
		{
			if (boost.m_ID == id)
				return boost;
		}
		return null;
	}

	//-------------------------------------------------
	// Quests

	// Quests on the Castle list at a time (Active or Done); FillQuestList tops it up.
	private const int kMaxActiveQuests = 6;

	private List<Quest> m_Quests = null;

	// Set once ad-free boosts unlock all slots, so the boost slot quests are no longer offered
	private bool m_NoBoostSlotQuests = false;

	private static BoostBase.SRequirement Own(LocationTypes location)
	{
		return new BoostBase.SRequirement { m_Requirement = BoostBase.RequirementType.HaveDepartment, m_Department = location };
	}

	private static BoostBase.SRequirement Recipe(Products product)
	{
		return new BoostBase.SRequirement { m_Requirement = BoostBase.RequirementType.HaveRecipe, m_Product = product };
	}

	private static BoostBase.SRequirement Count(BoostBase.RequirementType type, int value)
	{
		return new BoostBase.SRequirement { m_Requirement = type, m_Value = value };
	}

	private static BoostBase.SRequirement Completed(Quest quest)
	{
		return new BoostBase.SRequirement { m_Requirement = BoostBase.RequirementType.QuestCompleted, m_Quest = quest };
	}

	private static void AddQuest(List<Quest> quests, BoostBase.RewardType reward, LocationTypes location, Products product, int value,
		params BoostBase.SRequirement[] requirements)
	{
		Quest quest = new Quest(reward, location, product, value);
		quest.m_Requirements.AddRange(requirements);
		quests.Add(quest);
	}

	/// <summary>
	/// The quest table, offered in this order. The index is the quest's save ID, so only append.
	/// Reward values: see BoostBase.RewardType.
	/// </summary>
	private static List<Quest> CreateQuests()
	{
		const BoostBase.RequirementType Boosts = BoostBase.RequirementType.MinQuickBoostsUsed;
		const BoostBase.RequirementType Chests = BoostBase.RequirementType.MinTreasureChestsFound;
		const BoostBase.RequirementType Automations = BoostBase.RequirementType.MinAutomationCount;

		List<Quest> q = new List<Quest>();
		//         reward                                   location                  product         value  requirements
		AddQuest(q, BoostBase.RewardType.SalesPrice,         LocationTypes.Lumberyard, Products.None,   10, Own(LocationTypes.Lumberyard));
		AddQuest(q, BoostBase.RewardType.ProductionSpeed,    LocationTypes.Lumberyard, Products.None,   20, Recipe(Products.Planks));
		AddQuest(q, BoostBase.RewardType.TreasureChestValue, LocationTypes.None,       Products.None,   25, Count(Chests, 3));
		AddQuest(q, BoostBase.RewardType.QuickBoostSlot,     LocationTypes.None,       Products.None,    1, Count(Automations, 1));
		AddQuest(q, BoostBase.RewardType.QuickBoostSlot,     LocationTypes.None,       Products.None,    1, Count(Boosts, 3));
		AddQuest(q, BoostBase.RewardType.BuildingCosts,      LocationTypes.None,       Products.None,   10, Own(LocationTypes.Farm));
		AddQuest(q, BoostBase.RewardType.RefreshAll,         LocationTypes.Lumberyard, Products.None,    0, Recipe(Products.Flour));
		AddQuest(q, BoostBase.RewardType.QuickBoostSlot,     LocationTypes.None,       Products.None,    1, Count(Boosts, 10));
		AddQuest(q, BoostBase.RewardType.StoragePrices,      LocationTypes.None,       Products.None,   20, Own(LocationTypes.Mine));
		AddQuest(q, BoostBase.RewardType.AutomationDuration, LocationTypes.None,       Products.None,    5, Count(Automations, 5));
		AddQuest(q, BoostBase.RewardType.RecipeCost,         LocationTypes.None,       Products.None,   10, Recipe(Products.Bread));
		AddQuest(q, BoostBase.RewardType.InstantMoney,       LocationTypes.None,       Products.None,   50, Completed(q[8]), Own(LocationTypes.Quarry));
		AddQuest(q, BoostBase.RewardType.ProductionOutput,   LocationTypes.None,       Products.Logs,    1, Count(Chests, 10));
		AddQuest(q, BoostBase.RewardType.AutomationCosts,    LocationTypes.None,       Products.None,   15, Own(LocationTypes.Furnace));
		return q;
	}

	public List<Quest> GetQuests()
	{
		if (m_Quests == null)
			m_Quests = CreateQuests();
		return m_Quests;
	}

	private int CountQuests(Quest.QuestState state)
	{
		int count = 0;
		foreach (Quest quest in GetQuests())
		{
			if (quest.GetQuestState() == state)
				count++;
		}
		return count;
	}

	/// <summary>
	/// Marks the active quests whose requirements are met as done. Gameplay calls it every 2 s and
	/// after a boost ad.
	/// </summary>
	public void UpdateQuestProgess()
	{
		foreach (Quest quest in GetQuests())
			quest.UpdateProgress();
	}

	/// <summary>
	/// Before a reset: the done quests' rewards become permanent (BoostManagement counts them).
	/// </summary>
	public void GrandfatherQuests()
	{
		foreach (Quest quest in GetQuests())
		{
			if (quest.GetQuestState() == Quest.QuestState.Done)
				quest.SetQuestState(Quest.QuestState.Grandfathered);
		}
	}

	/// <summary>
	/// Activates the next inactive quests, in table order, until kMaxActiveQuests are on the list.
	/// </summary>
	public void FillQuestList()
	{
		int count = GetActiveQuestCount();
		foreach (Quest quest in GetQuests())
		{
			if (count >= kMaxActiveQuests)
				break;
			if (quest.GetQuestState() != Quest.QuestState.Inactive)
				continue;
			if (m_NoBoostSlotQuests && quest.m_RewardType == BoostBase.RewardType.QuickBoostSlot)
				continue;

			quest.SetQuestState(Quest.QuestState.Active);
			count++;
		}
	}

	/// <summary>
	/// One state (as int) per quest, in table order.
	/// </summary>
	public void SaveQuestData(ref SaveGame saveGame, bool saveToFile)
	{
		List<int> states = saveGame.playerData_LowFrequency.m_QuestStates;
		states.Clear();
		foreach (Quest quest in GetQuests())
			states.Add((int)quest.GetQuestState());

		if (saveToFile)
			saveGame.playerData_LowFrequency.Save();
	}

	public void LoadQuestData(ref SaveGame saveGame)
	{
		List<int> states = saveGame.playerData_LowFrequency.m_QuestStates;
		List<Quest> quests = GetQuests();
		for (int i = 0; i < quests.Count; i++)
			quests[i].SetQuestState(i < states.Count ? (Quest.QuestState)states[i] : Quest.QuestState.Inactive);
	}

	/// <summary>
	/// The old save: key "Quest_" + index, the state as int.
	/// </summary>
	public void LoadQuestStates_Legacy()
	{
		List<Quest> quests = GetQuests();
		for (int i = 0; i < quests.Count; i++)
			quests[i].SetQuestState((Quest.QuestState)LoadAndSave.LoadValue<int>("Quest_" + i.ToString("0"), 0));
	}

	/// <summary>
	/// The quest section of the old cloud string: one digit per quest, its state, in table order.
	/// Written to the old save's "Quest_" + index keys, which LoadQuestStates_Legacy reads.
	/// </summary>
	public static void SaveQuestStatesFromCloudSaveString(string questStates)
	{
		for (int i = 0; i < questStates.Length; i++)
		{
			int state = questStates[i] - '0';
			if (state < (int)Quest.QuestState.Inactive || state > (int)Quest.QuestState.Grandfathered)
				state = (int)Quest.QuestState.Inactive;
			LoadAndSave.SaveValue<int>("Quest_" + i.ToString("0"), state);
		}
	}

	/// <summary>
	/// The quests on the Castle list: active or done.
	/// </summary>
	public int GetActiveQuestCount()
	{
		return CountQuests(Quest.QuestState.Active) + CountQuests(Quest.QuestState.Done);
	}

	/// <summary>
	/// Done quests whose rewards wait for the next reset.
	/// </summary>
	public int GetUnclaimedQuestCount()
	{
		return CountQuests(Quest.QuestState.Done);
	}

	public int GetGrandfatheredQuestCount()
	{
		return CountQuests(Quest.QuestState.Grandfathered);
	}

	/// <summary>
	/// Ad-free boosts unlock all slots, so the quests that reward a slot are taken off the list
	/// (unless already claimed) and the list is topped up with others.
	/// </summary>
	public void DeactivateBoostSlotQuests()
	{
		m_NoBoostSlotQuests = true;
		foreach (Quest quest in GetQuests())
		{
			if (quest.m_RewardType == BoostBase.RewardType.QuickBoostSlot && quest.GetQuestState() != Quest.QuestState.Grandfathered)
				quest.SetQuestState(Quest.QuestState.Inactive);
		}
		FillQuestList();
	}
}
