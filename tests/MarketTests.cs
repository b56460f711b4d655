/*
 * Drives market selling, storage extension, treasure chests and the homestead through the game's
 * own UI. Each test starts a new game with Play.NewGame, reaches a location by tapping objects
 * named by their hierarchy paths, and lets game time pass with wait commands. It then checks lines
 * of player.Show() together with values read from Gameplay.Instance. The path constants name the
 * screens and the first product row of the market grid. The helpers City and EnterHomestead leave
 * a fresh game in the right place before a test acts.
 */
using System.Globalization;
using UnityEngine;
using Xunit;
using P = Database.Products;

// Selling at the market, extending storage, the treasure chest and the homestead.
public class MarketTests
{
	const string Market = "UIRoot/ScreenSystem/MarketScreen";
	const string Row = Market + "/m_ProductGrid/MarketProductButton";
	const string Storage = "UIRoot/ScreenSystem/ExtendStorageWindow";
	const string Homestead = "UIRoot/ScreenSystem/HomesteadScreen";

	// A new game with some products in storage, in the City.
	static Player City(string name, int logs)
	{
		Player player = Play.NewGame(name);
		Gameplay.Instance.AddProduct(P.Logs, logs);
		player.Tap(Play.Map + "City/m_EnterLocationButton", null, null);
		player.Command("wait 1");
		return player;
	}

	static Player EnterHomestead(string name)
	{
		Player player = Play.NewGame(name);
		player.Tap(Play.Map + "Homestead/m_EnterLocationButton", null, null);
		return player;
	}

	/// <summary>
	/// Invariant culture writes a fractional chest timer such as 345.5 with a dot, whatever the
	/// machine's culture, so the wait command gets the same text everywhere.
	/// </summary>
	static void Wait(Player player, float seconds)
	{
		player.Command("wait " + seconds.ToString(CultureInfo.InvariantCulture));
	}

	[Fact]
	public void SellingOneTenFiftyAndAllPaysThePriceAndUpdatesTheRowAndTopBar()
	{
		// Ten gold a log follows from the sell-nothing test, where 10 logs turn 1,000 into 1,100,
		// and it gives every number below.
		Player player = City("sell", 100);
		Assert.Contains(Row + "/m_CurrentProductAmount: 100", player.Show());
		player.Tap(Row + "/SellButton3", null, null);
		player.Tap(Row + "/SellButton2", null, null);
		player.Tap(Row + "/SellButton1", null, null);
		// The three buttons together sell 61 of the 100 logs, leaving 39, and 61 × 10 on top of
		// 1,000 shows 1,610, while the 50-log sale shows a reward of 500.
		player.Command("wait 1");

		string screen = player.Show();
		Assert.Contains(Row + "/m_CurrentProductAmount: 39", screen);
		Assert.Contains(Row + "/m_SaleSlider/RewardPopup2D#2/Label: 500", screen);
		Assert.Contains(Market + "/m_StorageUsageLabel: 39/100", screen);
		Assert.Contains("UIRoot/TopMenu/m_MoneyLabel: 1,610", screen);
		Assert.Contains("UIRoot/TopMenu/m_StorageLabel: 39/100", screen);
		Assert.Equal(61, Gameplay.Instance.GetProductSold(P.Logs));
		TipsManagement.Instance.Save(ref SaveGame.saveGame);
		Assert.True(SaveGame.saveGame.tutorialData.m_HasSoldSomething);

		// Selling the remaining 39 logs adds 390, which brings the money to exactly 2,000.
		player.Tap(Row + "/SellButton0", null, null);
		player.Command("wait 1");
		Assert.Contains(Row + "/m_CurrentProductAmount: 0", player.Show());
		Assert.Contains("UIRoot/TopMenu/m_MoneyLabel: 2,000", player.Show());
	}

	[Fact]
	public void ReleasingTheSliderSellsItsShareAndTheListKeepsUpdating()
	{
		Player player = City("slider", 40);
		player.Tap(Row + "/m_SliderThumb", "OnPress", "True");
		// A quarter of 40 logs is 10, so the row shows 100 gold for sale and 30 logs left before
		// the thumb is released.
		player.Tap(Row + "/m_SaleSlider", "set_value", "0.25");
		Assert.Contains(Row + "/m_CurrentSalesAmount: 100", player.Show());
		Assert.Contains(Row + "/m_CurrentProductAmount: 30", player.Show());
		player.Tap(Row + "/m_SliderThumb", "OnPress", "False");
		player.Command("wait 1");

		Assert.Equal(30f, Gameplay.Instance.GetProductCountInStorage(P.Logs));
		Assert.Contains("UIRoot/TopMenu/m_MoneyLabel: 1,100", player.Show());
		Assert.Contains(Row + "/m_SaleSlider = 0.00", player.Show());

		// A product that comes in after the drag gets its row.
		Gameplay.Instance.AddProduct(P.Grain, 5);
		player.Command("wait 1");
		Assert.Contains(Row + "#1/m_ProductName: Grain", player.Show());
	}

	[Fact]
	public void SellingWithNothingInStorageDoesNothing()
	{
		Player player = City("sell-nothing", 10);
		// All 10 logs sell here for 100 gold, so every tap below works on an empty storage and
		// must leave the money at 1,100 and the sold count at 10.
		player.Tap(Market, "SellAllProducts", null);
		player.Command("wait 1");
		Assert.Equal(1100ul, Gameplay.Instance.GetMoney());

		player.Tap(Row + "/SellButton3", null, null);
		player.Tap(Row, "OnSellFifty", "50");
		player.Tap(Market, "SellAllProducts", null);
		player.Tap(Row + "/m_SliderThumb", "OnPress", "True");
		player.Tap(Row + "/m_SaleSlider", "set_value", "1");
		player.Tap(Row + "/m_SliderThumb", "OnPress", "False");
		player.Command("wait 1");
		Assert.Equal(1100ul, Gameplay.Instance.GetMoney());
		Assert.Equal(10, Gameplay.Instance.GetProductSold(P.Logs));
		Assert.Contains("UIRoot/TopMenu/m_StorageLabel: 0/100", player.Show());
	}

	[Fact]
	public void ExtendingStorageTakesThePriceAndCountsUpToTheNewTotal()
	{
		Player player = City("storage", 0);
		// The investment lifts the money to 2,000, so the 1,800 extension leaves 200, doubles
		// storage to 200 and shows the next price of 2,800.
		Gameplay.Instance.ReceiveInvestment(1000);
		player.Tap(Market, "BuyExtraStorage", null);
		string window = player.Show();
		Assert.Contains(Storage + "/m_CurrentStorage: 100", window);
		Assert.Contains(Storage + "/m_Extenstion: +100", window);
		Assert.Contains(Storage + "/m_UpdradeCost: 1,800", window);

		player.Tap(Storage, "OnBuy", null);
		player.Command("wait 5");
		string screen = player.Show();
		Assert.Contains(Storage + "/m_CurrentStorage: 200", screen);
		Assert.Contains(Storage + "/m_UpdradeCost: 2,800", screen);
		Assert.Contains("UIRoot/TopMenu/m_MoneyLabel: 200", screen);
		Assert.Contains("UIRoot/TopMenu/m_StorageLabel: 0/200", screen);
	}

	[Fact]
	public void WithTooLittleMoneyBuyingStorageShakesAndChangesNothing()
	{
		Player player = City("storage-poor", 0);
		// With only the starting 1,000 the 1,800 extension cannot be paid, so the test expects the
		// no-money tweens to be enabled instead of any change.
		player.Tap(Market, "BuyExtraStorage", null);
		player.Tap(Storage, "OnBuy", null);
		Assert.True(GameObject.Find(Storage).GetComponent<ExtendStorageWindow>().m_NoMoneyTween.enabled);

		player.Tap(Market, "BuyStorage_Small", null);
		Assert.True(GameObject.Find(Market).GetComponent<MarketScreen>().m_Buy50NoMoneyTween.enabled);
		player.Command("wait 5");
		Assert.Contains(Storage + "/m_CurrentStorage: 100", player.Show());
		Assert.Equal(1000ul, Gameplay.Instance.GetMoney());
		Assert.Equal(100, Gameplay.Instance.GetStorage());
	}

	[Fact]
	public void AChestComesAndGoesOnTheMapAndTappingOnePaysItsGold()
	{
		Player player = Play.NewGame("chest");
		// The test holds the first chest timer to between 290 and 420 seconds. It waits one second
		// past the timer for the chest to appear, and 65 seconds later the chest is gone again.
		Assert.InRange(Gameplay.Instance.m_ChestTimer, 290f, 420f);
		Wait(player, Gameplay.Instance.m_ChestTimer + 1f);
		Assert.Contains(Play.Map + "TreasureChest/m_ClosedChest [chest_closed]", player.Show());
		player.Command("wait 65");
		Assert.DoesNotContain("TreasureChest", player.Show());

		Wait(player, Gameplay.Instance.m_ChestTimer + 1f);
		player.Tap(Play.Map + "TreasureChest", null, null);
		ulong gold = Gameplay.Instance.GetMoney() - 1000;
		Assert.InRange(gold, 850ul, 1200ul); // 85-115% of 1000, rounded up to two digits
		Assert.Equal(1, Gameplay.Instance.GetTreasureChestFoundCount());
		// After opening, the chest shows on the overlay camera for a few seconds with its gold in
		// the popup, and it has gone within eight more seconds.
		player.Command("wait 3");
		string screen = player.Show();
		Assert.Contains("m_OverlayCamera/TreasureChest/m_OpenedChest [chest_open]", screen);
		Assert.Contains("TreasureChest/TreasureChestRewardPopup2D/Label: " + Gameplay.FormatMoneyString(gold), screen);
		player.Command("wait 8");
		Assert.DoesNotContain("TreasureChest", player.Show());
	}

	[Fact]
	public void BuildingTheHomesteadTakesThePriceRaisesStorageAndSurvivesAReset()
	{
		Player player = EnterHomestead("homestead");
		Gameplay.Instance.AddProduct(P.Planks, 50);
		Gameplay.Instance.AddProduct(P.Grain, 50);
		// The first level costs 50 Planks, 50 Grain and 1,000 gold, so building spends all the
		// money and the storage label grows from 100 to 110.
		player.Command("wait 1");
		Assert.Contains(Homestead + "/m_LevelLabel: Level 0 of 5", player.Show());
		Assert.Contains(Homestead + "/m_PriceLabel: Next level needs: / Planks: 50/50 / Grain: 50/50 / 1,000 gold coins", player.Show());
		player.Tap(Homestead + "/m_BuildButton", null, null);
		player.Command("wait 1");

		string screen = player.Show();
		Assert.Contains(Homestead + "/m_LevelLabel: Level 1 of 5", screen);
		Assert.Contains("UIRoot/TopMenu/m_MoneyLabel: 0", screen);
		Assert.Contains("UIRoot/TopMenu/m_StorageLabel: 0/110", screen);

		player.Tap("UIRoot/BottomMenu", "OnBack", null);
		player.Command("wait 2");
		player.Tap(Play.Map + "Castle/m_EnterLocationButton", null, null);
		player.Tap("UIRoot/ScreenSystem/QuestsScreen", "GoToResetProgress", null);
		// After the reset the level returns to 0, while the storage total of 110 is still shown.
		Play.ConfirmReset(player);
		player.Tap(Play.Menu, "OnPlay", null);
		Assert.Equal(0, Gameplay.Instance.m_Homestead.GetCurrentLevel());
		Assert.Contains("UIRoot/TopMenu/m_StorageLabel: 0/110", player.Show());
	}

	[Fact]
	public void WithoutTheProductsNothingIsBuilt()
	{
		Player player = EnterHomestead("homestead-poor");
		Gameplay.Instance.AddProduct(P.Planks, 50);
		player.Command("wait 1");
		player.Tap(Homestead + "/m_BuildButton", null, null);
		// Neither the button nor a direct OnBuildNextLevel call builds without the Grain, so the
		// 50 Planks and the 1,000 gold stay.
		player.Tap(Homestead, "OnBuildNextLevel", null);
		player.Command("wait 1");
		Assert.Contains(Homestead + "/m_LevelLabel: Level 0 of 5", player.Show());
		Assert.Equal(50f, Gameplay.Instance.GetProductCountInStorage(P.Planks));
		Assert.Equal(1000ul, Gameplay.Instance.GetMoney());
	}

	[Fact]
	public void BuildingTheLastLevelWinsTheGame()
	{
		Player player = EnterHomestead("homestead-won");
		Gameplay.Instance.ReceiveInvestment(20000000);
		Gameplay.Instance.BuyStorage();
		Gameplay.Instance.BuyStorage();
		for (int level = 0; level < 5; level++)
		{
			HomesteadLevels price = Database.Instance.GetHomesteadLevelPrice(level);
			// A price has three product slots, and a slot holding P.Invalid is unused and skipped.
			// One second of waiting then lets the screen update before the build button is tapped.
			for (int i = 0; i < 3; i++)
				if (price.m_Products[i] != P.Invalid)
					Gameplay.Instance.AddProduct(price.m_Products[i], price.m_ProductCount[i]);
			player.Command("wait 1");
			player.Tap(Homestead + "/m_BuildButton", null, null);
		}
		player.Command("wait 3");

		string screen = player.Show();
		Assert.Contains(Homestead + "/m_LevelLabel: Level 5 of 5", screen);
		Assert.Contains(Homestead + "/m_PriceLabel: " + Localization.Get("Homestead_Completed"), screen);
		Assert.Contains("ConfirmationWindow/m_TextLabel: " + Localization.Get("GameWon"), screen);
	}
}
