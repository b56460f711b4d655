/*
 * Tests for the production loop in the Lumberyard: buying locations and buildings, choosing and
 * unlocking products, manual and automated work, storage limits, ingredients and failed purchases.
 * Most tests start from the Lumberyard helper, which uses the debug window to add thousands of
 * gold before buying and entering the Lumberyard. The expected money in each test comes from that
 * budget minus fixed prices. The other helpers open a building's info window by index and read
 * live state from Gameplay, so assertions can check both screen text and the underlying model.
 */
using UnityEngine;
using Xunit;
using P = Database.Products;

// Production: buying locations and buildings, products, recipes, automation, storage.
public class ProductionTests
{
	/// <summary>
	/// Screen is the location view. Info is the building window opened by OnEnterBuilding with a
	/// building index passed as a string.
	/// </summary>
	const string Screen = "UIRoot/ScreenSystem/LocationScreen";
	const string Info = "UIRoot/ScreenSystem/BuildingInfoWindow";

	// A new game with 1000 gold plus the debug menu's extra thousands, Lumberyard bought and entered.
	static Player Lumberyard(string name, int extraThousands = 0)
	{
		// The starting 1000 gold, plus one thousand for each AddMoney tap, minus the Lumberyard's
		// 500. For example, with extraThousands = 1 the player enters the Lumberyard with 1500.
		Player player = Play.Start(name);
		player.Tap(Play.Menu, "OnDebug", null);
		for (int i = 0; i < extraThousands; i++)
			player.Tap("UIRoot/ScreenSystem/DebugWindow", "AddMoney", null);
		player.Tap("UIRoot/ScreenSystem/DebugWindow", "CloseWindow", null);
		player.Command("wait 1");
		player.Tap(Play.Menu, "OnPlay", null);
		Play.BuyLumberyard(player);
		player.Tap(Play.Map + "Lumberyard/m_EnterLocationButton", null, null);
		player.Command("wait 1");
		return player;
	}

	// Opens a building, taps a product button (1-4) and closes the window.
	static void Choose(Player player, int building, int button)
	{
		// The building index goes through as the handler's string argument. The one-second wait
		// lets the choice take effect before the test reads state.
		player.Tap(Screen, "OnEnterBuilding", building.ToString());
		player.Tap(Info + "/Product_" + button, null, null);
		player.Tap(Info, "Close", null);
		player.Command("wait 1");
	}

	// The first building's window: unlock the second product (Planks), which it then makes.
	static void UnlockPlanks(Player player)
	{
		// Selecting Product_2 before the unlock press makes the unlock apply to that product. The
		// unlocked product then becomes what building 0 makes.
		player.Tap(Screen, "OnEnterBuilding", "0");
		player.Tap(Info + "/Product_2", null, null);
		player.Tap(Info, "OnUnlockButtonPressed", null);
		player.Tap(Info, "Close", null);
	}

	static Building Building(int index)
	{
		return Gameplay.Instance.GetLocation(Database.LocationTypes.Lumberyard).GetBuilding(index);
	}

	static float Stored(P product)
	{
		return Gameplay.Instance.GetProductCountInStorage(product);
	}

	[Fact]
	public void BuyingALocationTakesItsPriceAndOwnsItWithOneBuilding()
	{
		Player player = Play.NewGame("buy-location");
		player.Tap(Play.Map + "Lumberyard/m_BuyLocationButton", null, null);
		// The purchase window shows the 500 price. After buying, 1000 - 500 = 500 gold remains,
		// and the location starts with one slot.
		Assert.Contains("BuyLocationWindow/m_LocationCost: 500", player.Show());
		player.Tap("UIRoot/ScreenSystem/BuyLocationWindow", "OnBuy", null);
		player.Command("wait 2");

		Assert.Equal(500ul, Gameplay.Instance.GetMoney());
		Assert.True(Gameplay.Instance.OwnsLocation(Database.LocationTypes.Lumberyard));
		Assert.Equal(1, Gameplay.Instance.GetLocation(Database.LocationTypes.Lumberyard).GetSlotCount());
		Assert.Contains(Play.Map + "Lumberyard/m_LocationName: Lumberyard", player.Show());
		Assert.DoesNotContain("BuyLocationWindow", player.Show());
	}

	[Fact]
	public void AddingABuildingTakesItsPriceAndAddsAnEntry()
	{
		Player player = Lumberyard("add-building");
		// The first extra building costs 400, which leaves 500 - 400 = 100. The next one is
		// offered at 600.
		Assert.Contains(Screen + "/AddBuildingButton/m_PriceLabel: 400", player.Show());
		player.Tap(Screen + "/AddBuildingButton/m_BuyButton", null, null);

		Assert.Equal(100ul, Gameplay.Instance.GetMoney());
		string screen = player.Show();
		Assert.Contains("m_LocationStatsLabel: Buildings: 2, automated: 0", screen);
		// A new building has no product yet and asks for one.
		Assert.Contains(Screen + "/m_BuildingGrid/Building_1/m_ProductLabel: Choose a product", screen);
		Assert.Contains(Screen + "/AddBuildingButton/m_PriceLabel: 600", screen);
	}

	[Fact]
	public void AChosenProductIsWhatTheBuildingMakes()
	{
		Player player = Lumberyard("choose");
		player.Tap(Screen, "OnEnterBuilding", "0");
		player.Tap(Info + "/Product_2", null, null);
		// Tapping Product_1 after Product_2 switches the selection back, so Product_2 shows as
		// off.
		player.Tap(Info + "/Product_1", null, null);
		Assert.Contains(Info + "/m_ProductName: Logs", player.Show());
		Assert.Contains(Info + "/Product_2 (off)", player.Show());
		player.Tap(Info, "Close", null);
		player.Command("wait 1");

		Assert.Equal(P.Logs, Building(0).GetProduct());
		Assert.Contains("Building_0/m_ProductLabel: Logs", player.Show());
		Assert.DoesNotContain("BuildingInfoWindow", player.Show());
	}

	[Fact]
	public void AnUnlockedRecipeCostsItsPriceAndCanBeChosen()
	{
		Player player = Lumberyard("recipe", 1);
		player.Tap(Screen, "OnEnterBuilding", "0");
		player.Tap(Info + "/Product_2", null, null);
		// 1000 + 1000 - 500 = 1500 gold, exactly the Planks unlock price, so the unlock leaves 0.
		Assert.Contains(Info + "/m_UnlockInlay/m_UnlockPrice: 1,500", player.Show());
		player.Tap(Info, "OnUnlockButtonPressed", null);

		Assert.Equal(0ul, Gameplay.Instance.GetMoney());
		Assert.True(Gameplay.Instance.HasRecipe(P.Planks));
		// After the unlock, the following product's button shows the Beams texture.
		Assert.Contains(Info + "/Product_3/m_ProductTexture [Product_Beams]", player.Show());
		player.Tap(Info, "Close", null);
		// Closing the window leaves building 0 making Planks.
		Assert.Equal(P.Planks, Building(0).GetProduct());
	}

	[Fact]
	public void AMachineProducesOnItsOwnUntilItsTimeEnds()
	{
		Player player = Lumberyard("automate", 1);
		player.Tap(Screen, "OnEnterBuilding", "0");
		player.Tap(Info + "/Product_1", null, null);
		player.Tap(Info, "OnAutomationButtonPressed", null);
		// Automation costs 600 here: 1500 - 600 = 900. It runs for ten minutes.
		Assert.Equal(900ul, Gameplay.Instance.GetMoney());
		Assert.Contains(Info + "/m_AutomationTime: 10m 00s", player.Show());
		player.Tap(Info, "Close", null);

		player.Command("wait 10");
		Assert.Contains("Building_0/m_StateLabel: Automated 09m 50s", player.Show());
		// Ten seconds of automation yields between 4 and 5 logs. The range allows for frame
		// timing.
		Assert.InRange(Stored(P.Logs), 4f, 5f);

		// Waiting 600 seconds passes the end of the automation time, so the building becomes
		// manual again and the automated count drops to 0.
		player.Command("wait 600");
		Assert.True(Building(0).IsManual());
		Assert.Contains("automated: 0", player.Show());
	}

	[Fact]
	public void AManualBuildingProducesOnlyWhenWorkedByHand()
	{
		Player player = Lumberyard("manual");
		Choose(player, 0, 1);
		Assert.Contains("Building_0/m_StateLabel: Tap to work", player.Show());
		player.Command("wait 5");
		// Without a tap, five seconds pass and nothing is stored.
		Assert.Equal(0f, Stored(P.Logs));

		player.Tap(Screen, "OnWorkBuilding", "0");
		Assert.Contains("Building_0/m_StateLabel: Working", player.Show());
		player.Command("wait 5");
		// A single tap of work gives one log within five seconds. The building then asks to be
		// tapped again.
		Assert.Equal(1f, Stored(P.Logs));
		Assert.Contains("Building_0/m_StateLabel: Tap to work", player.Show());
	}

	[Fact]
	public void ProductionStopsWhenStorageIsFullAndTheCityShowsIt()
	{
		Player player = Lumberyard("storage", 2);
		Choose(player, 0, 1);
		player.Tap(Screen, "OnEnterBuilding", "0");
		player.Tap(Info, "OnAutomationButtonPressed", null);
		player.Tap(Info, "Close", null);
		// 250 seconds of automation fills storage to its limit of 100 logs, and production stops
		// there.
		player.Command("wait 250");
		Assert.Equal(100f, Stored(P.Logs));
		Assert.Contains("Building_0/m_StateLabel: Storage full", player.Show());

		// Full storage holds a product with ingredients too: no logs are used up
		UnlockPlanks(player);
		player.Command("wait 20");
		// Switching to Planks while storage is full consumes nothing, so the log count stays at
		// 100.
		Assert.Equal(100f, Stored(P.Logs));

		player.Tap("UIRoot/BottomMenu", "OnBack", null);
		player.Command("wait 2");
		string map = player.Show();
		Assert.Contains("UIRoot/TopMenu/m_StorageLabel: 100/100", map);
		// The full-storage warning icon appears on the City marker, not on the Lumberyard marker.
		Assert.Contains(Play.Map + "City/m_StatusIcon", map);
		Assert.DoesNotContain(Play.Map + "Lumberyard/m_StatusIcon", map);
	}

	[Fact]
	public void IngredientsAreTakenAndMissingOnesShowOnTheMap()
	{
		Player player = Lumberyard("ingredients", 1);
		Choose(player, 0, 1);
		// Three rounds of one tap and a 2.5-second wait build up logs for the Planks recipe.
		for (int i = 0; i < 3; i++)
		{
			player.Tap(Screen, "OnWorkBuilding", "0");
			player.Command("wait 2.5");
		}
		UnlockPlanks(player);
		player.Tap(Screen, "OnWorkBuilding", "0");
		player.Command("wait 4");

		// One log and one plank are left after the final work. The label then reports missing
		// ingredients for the next plank.
		Assert.Equal(1f, Stored(P.Logs));
		Assert.Equal(1f, Stored(P.Planks));
		Assert.Contains("Building_0/m_StateLabel: Missing ingredients", player.Show());
		player.Tap("UIRoot/BottomMenu", "OnBack", null);
		player.Command("wait 2");
		// Missing ingredients raise a status icon on the Lumberyard marker, unlike full storage,
		// which shows on the City marker.
		Assert.Contains(Play.Map + "Lumberyard/m_StatusIcon", player.Show());
	}

	[Fact]
	public void PausingWithAMachineSchedulesTheProductionStoppedNotification()
	{
		Player player = Lumberyard("notify", 1);
		Choose(player, 0, 1);
		player.Tap(Screen, "OnEnterBuilding", "0");
		player.Tap(Info, "OnAutomationButtonPressed", null);

		// The notification is scheduled one hour ahead, and its heading comes from the
		// localization key, so the assert does not depend on the language.
		Assert.Contains("notification in 01:00:00: " + Localization.Get("Notification_ProductionStopped_Heading"), player.Command("pause"));
		player.Command("resume");
		// Resuming removes the scheduled notification.
		Assert.DoesNotContain("notification", player.Show());
	}

	[Fact]
	public void TooLittleMoneyBuysNothingAndShakes()
	{
		Player player = Lumberyard("no-money");
		player.Tap(Screen + "/AddBuildingButton/m_BuyButton", null, null);
		player.Tap(Screen + "/AddBuildingButton/m_BuyButton", null, null);
		// Only 100 gold remains after the first add, so the second add buys nothing and the slot
		// count stays at 2. The jiggle tween marks the failed purchase.
		Assert.Equal(2, Gameplay.Instance.GetLocation(Database.LocationTypes.Lumberyard).GetSlotCount());
		Assert.True(GameObject.Find(Screen + "/AddBuildingButton").GetComponent<AddBuildingButton>().m_NoMoneyTweenJiggle.enabled);

		player.Tap(Screen, "OnEnterBuilding", "0");
		player.Tap(Info, "OnAutomationButtonPressed", null);
		player.Tap(Info + "/Product_2", null, null);
		player.Tap(Info, "OnUnlockButtonPressed", null);
		BuildingInfoWindow info = GameObject.Find(Info).GetComponent<BuildingInfoWindow>();
		// Both failed purchases in the window start their not-enough-money tweens, and they change
		// nothing: the building stays manual and Planks stays locked.
		Assert.True(info.m_NotEnoughMoneyTween.enabled && info.m_UnlockNotEnoughMoneyTween.enabled);
		Assert.True(Building(0).IsManual());
		Assert.False(Gameplay.Instance.HasRecipe(P.Planks));
		player.Tap(Info, "Close", null);

		player.Tap("UIRoot/BottomMenu", "OnBack", null);
		player.Command("wait 2");
		player.Tap(Play.Map + "Farm/m_BuyLocationButton", null, null);
		player.Tap("UIRoot/ScreenSystem/BuyLocationWindow", "OnBuy", null);
		Assert.True(GameObject.Find("UIRoot/ScreenSystem/BuyLocationWindow").GetComponent<BuyLocationWindow>().m_NotEnoughMoneyTween.enabled);
		Assert.False(Gameplay.Instance.OwnsLocation(Database.LocationTypes.Farm));
		// Buying the Farm fails in the same way, and the money stays at 100.
		Assert.Equal(100ul, Gameplay.Instance.GetMoney());
	}
}
