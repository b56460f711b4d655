/*
 * Tests for the castle: quest progress and states, quick boosts started from boost slots, the
 * ad-free purchase through PaymentSystem, upgrade percentages and the reset flow with its rewards.
 * Quest states are read by index from Database.Instance.GetQuests(), so the tests depend on the
 * order of the quest list. Boosts start through StartBoost, which watches a video in slot 0, and
 * their effects are checked on sale prices, top-menu indicators and money over time. The reset
 * tests rely on Play.ConfirmReset, whose returned screen text holds the rewards screen.
 */
using UnityEngine;
using Xunit;

// Quests, quick boosts, the ad-free purchase, upgrades and the reset with rewards.
public class QuestTests
{
	const string Castle = "UIRoot/ScreenSystem/QuestsScreen";

	/// <summary>
	/// Starts a new game and enters the castle, where the quests screen opens.
	/// </summary>
	static Player InCastle(string name)
	{
		Player player = Play.NewGame(name);
		player.Tap(Play.Map + "Castle/m_EnterLocationButton", null, null);
		return player;
	}

	/// <summary>
	/// Starts the named boost in slot 0 by watching a video. The two-second wait lets the screen
	/// return to the quests view.
	/// </summary>
	static void StartBoost(Player player, string boost)
	{
		player.Tap(Castle + "/BoostButton0", "OnBoostButtonClick", null);
		player.Tap("UIRoot/ScreenSystem/BoostsScreen/m_BoostGrid/" + boost, "BoostSlected", null);
		player.Tap("UIRoot/ScreenSystem/BoostConfirmationWindow", "OnWatchVideo", null);
		player.Command("wait 2");
	}

	/// <summary>
	/// Quests are read by their position in the database list.
	/// </summary>
	static Quest.QuestState State(int quest)
	{
		return Database.Instance.GetQuests()[quest].GetQuestState();
	}

	[Fact]
	public void CastleListsQuestsAndOneIsDoneSoonAfterItsRequirementIsMet()
	{
		Player player = InCastle("quests");
		Assert.Contains(Castle + "/m_QuestGrid/QuestButton/m_QuestDescriptionLabel: Own Lumberyard", player.Show());
		Assert.Contains("m_QuestProgressTextLabel: 0/1", player.Show());
		player.Tap(Castle + "/m_QuestGrid/QuestButton", "OnButtonClick", null);
		Assert.Contains("QuestInfoWindow/m_QuestStatusLabel: Not yet completed", player.Show());
		player.Tap("UIRoot/ScreenSystem/QuestInfoWindow", "CloseWindow", null);
		player.Tap("UIRoot/BottomMenu", "OnBack", null);
		player.Command("wait 2");

		Play.BuyLumberyard(player);
		// Buying the Lumberyard completes quest 0 at once. The castle then shows progress 1/1 with
		// its reward ready.
		Assert.Equal(Quest.QuestState.Done, State(0));
		player.Tap(Play.Map + "Castle/m_EnterLocationButton", null, null);
		player.Command("wait 1");
		Assert.Contains("QuestButton/m_QuestProgressTextLabel: 1/1", player.Show());
		player.Tap(Castle + "/m_QuestGrid/QuestButton", "OnButtonClick", null);
		Assert.Contains("QuestInfoWindow/m_QuestStatusLabel: Completed! Reward ready.", player.Show());
	}

	[Fact]
	public void CountedRequirementsShowProgressAndCompleteAtTheirCount()
	{
		Player player = InCastle("counted");
		Gameplay.Instance.TreasureChestOpened();
		player.Command("wait 2");
		Assert.Equal(Quest.QuestState.Active, State(2));
		// Quest 2 counts chest openings: one of three is still Active and shows "1/3". The third
		// opening makes it Done.
		Assert.Equal("1/3", Database.Instance.GetQuests()[2].GetProgressString());
		Gameplay.Instance.TreasureChestOpened();
		Gameplay.Instance.TreasureChestOpened();
		player.Command("wait 2");
		Assert.Equal(Quest.QuestState.Done, State(2));
		Assert.Equal(Quest.QuestState.Active, State(4)); // three boosts: none used yet
	}

	[Fact]
	public void QuickBoostStartsFromAFreeSlotRaisesPricesCountsDownAndEnds()
	{
		Player player = InCastle("boost");
		player.Tap(Castle + "/BoostButton1", "OnBoostButtonClick", null);
		// Only slot 0 is open at the start. Slot 1 answers with a locked message.
		Assert.Contains("ConfirmationWindow/m_TextLabel: Complete more quests to unlock this slot.", player.Show());
		player.Tap("UIRoot/ScreenSystem/ConfirmationWindow", "OnOK", null);

		uint price = Database.Instance.GetProductSalePrice(Database.Products.Logs);
		player.Tap(Castle + "/BoostButton0", "OnBoostButtonClick", null);
		Assert.Contains("BoostsScreen/m_BoostGrid/Boost_SalesPrice/m_BoostDescription: Sale prices +50% for 10 minutes", player.Show());
		StartBoost(player, "Boost_SalesPrice");
		string screen = player.Show();
		Assert.Contains("screen: Quests", screen);
		// The countdown starts at ten minutes and has reached "09m 5x" after the two-second wait
		// in StartBoost.
		Assert.Contains(Castle + "/BoostButton0/m_ActiveLayer/m_RemainingDurationLabel: 09m 5", screen);
		Assert.True(Database.Instance.GetProductSalePrice(Database.Products.Logs) > price);
		// An active boost tints its top-menu indicator: the red channel drops below 1 and returns
		// to 1 when the boost ends.
		Assert.True(ScreenSystem.Instance.m_TopMenu.m_BoostIndicators[0].color.r < 1f);
		Assert.Equal(1, Gameplay.Instance.GetUsedQuickBoostCount());

		player.Command("wait 600");
		Assert.Contains(Castle + "/BoostButton0/m_EnabledLayer [rewards]", player.Show());
		Assert.DoesNotContain("m_RemainingDurationLabel", player.Show());
		// Once the 600-second boost has ended, the Logs sale price is back to its value before the
		// boost.
		Assert.Equal(price, Database.Instance.GetProductSalePrice(Database.Products.Logs));
		Assert.Equal(1f, ScreenSystem.Instance.m_TopMenu.m_BoostIndicators[0].color.r);
	}

	[Fact]
	public void BagOfGoldPaysItsGoldOutOverTheBoost()
	{
		Player player = InCastle("bagofgold");
		StartBoost(player, "Boost_BagOfGold");
		player.Command("wait 300");
		ulong half = Gameplay.Instance.GetMoney();
		// Starting from 1000 gold, the bag pays 2000 evenly over ten minutes. At the halfway point
		// the money is near 2000, and the range allows for frame timing.
		Assert.InRange(half, 1800UL, 2200UL);
		player.Command("wait 300");
		// At the end of the boost the money is exactly 1000 + 2000 = 3000.
		Assert.Equal(3000UL, Gameplay.Instance.GetMoney());
	}

	[Fact]
	public void AdFreePurchaseRefusedByTheStoreShowsItsErrorAndUnlocksNothing()
	{
		Player player = InCastle("adfree");
		player.Tap(Castle + "/BoostButton0", "OnBoostButtonClick", null);
		player.Tap("UIRoot/ScreenSystem/BoostsScreen/m_BoostGrid/Boost_SalesPrice", "BoostSlected", null);
		Assert.Contains("BoostConfirmationWindow/m_TextLabelHeader1: Quick boost", player.Show());
		Assert.Contains("BoostConfirmationWindow/m_TextLabel: Watch a video", player.Show());
		// With no approval hook set, the store refuses the purchase. That shows an error, and
		// leaves one slot and no boost in it.
		player.Tap("UIRoot/ScreenSystem/BoostConfirmationWindow", "OnPurchaseAdFree", null);
		Assert.Contains("ConfirmationWindow/m_HeadingLabel: Error", player.Show());
		Assert.False(Gameplay.GetAFB());
		Assert.Equal(1, Gameplay.Instance.GetQuickBoostSlotCount());
		Assert.Null(Gameplay.Instance.m_BoostsAndUpgrades.GetBoostSlot(0).GetQuickBoost());
	}

	[Fact]
	public void ApprovedPurchaseUnlocksAllSlotsDropsSlotQuestsAndStartsTheBoost()
	{
		Player player = InCastle("adfreepaid");
		player.Tap(Castle + "/BoostButton0", "OnBoostButtonClick", null);
		player.Tap("UIRoot/ScreenSystem/BoostsScreen/m_BoostGrid/Boost_SalesPrice", "BoostSlected", null);
		// The hook approves only the "adfreeboosts" product. It is cleared in finally so later
		// tests keep the refusing default.
		PaymentSystem.testPurchaseApproves = id => id == "adfreeboosts";
		try
		{
			player.Tap("UIRoot/ScreenSystem/BoostConfirmationWindow", "OnPurchaseAdFree", null);
		}
		finally
		{
			PaymentSystem.testPurchaseApproves = null;
		}
		player.Command("wait 2");
		Assert.True(Gameplay.GetAFB());
		// The approved purchase opens all four slots, makes the slot quest Inactive and starts the
		// boost that was selected.
		Assert.Equal(4, Gameplay.Instance.GetQuickBoostSlotCount());
		Assert.Equal(Quest.QuestState.Inactive, State(3)); // +1 boost slot
		Assert.Contains(Castle + "/BoostButton3/m_EnabledLayer [rewards]", player.Show());
		Assert.Equal("Boost_SalesPrice", Gameplay.Instance.m_BoostsAndUpgrades.GetBoostSlot(0).GetQuickBoost().m_ID);
	}

	[Fact]
	public void UpgradesChangeAfterAResetThatGrandfathersARewardedQuest()
	{
		Player player = Play.NewGame("upgrades");
		Play.BuyLumberyard(player);
		player.Tap(Play.Map + "Castle/m_EnterLocationButton", null, null);
		player.Tap(Castle, "GoToViewUpgrades", null);
		player.Command("wait 2");
		const string Sales = "UIRoot/ScreenSystem/UpgradesScreen/m_UpgradeTable/UpgradeButton/m_Container/Entry1/Text: ";
		Assert.Contains("UpgradeButton/m_TitleLabel: Lumberyard", player.Show());
		// Before the reset, the Lumberyard's sale entry shows 100%.
		Assert.Contains(Sales + "100%", player.Show());

		player.Tap("UIRoot/ScreenSystem/UpgradesScreen", "ResetGameButtonClicked", null);
		Play.ConfirmReset(player);
		player.Tap(Play.Menu, "OnPlay", null);
		player.Tap(Play.Map + "Castle/m_EnterLocationButton", null, null);
		player.Tap(Castle, "GoToViewUpgrades", null);
		player.Command("wait 2");
		Assert.False(Gameplay.Instance.OwnsLocation(Database.LocationTypes.Lumberyard));
		// After the reset the Lumberyard is no longer owned, and its upgrade reads 110% in green.
		Assert.Contains(Sales + "[00FF00]110%[-]", player.Show());
	}

	[Fact]
	public void ResetListsRewardsCancelKeepsAllAndConfirmStartsOverKeepingWhatLasts()
	{
		Player player = Play.Start("reset");
		player.Tap(Play.Menu, "OnOptions", null);
		// Music is turned off before playing, so the last assert can check that the option
		// survives the reset.
		player.Tap("UIRoot/OptionsMenu/m_MusicEnabled", null, null);
		player.Tap("UIRoot/OptionsMenu", "OnClose", null);
		player.Tap(Play.Menu, "OnPlay", null);
		Play.BuyLumberyard(player);
		for (int i = 0; i < 3; i++)
			Gameplay.Instance.TreasureChestOpened();
		Gameplay.Instance.AddProduct(Database.Products.Planks, 50);
		Gameplay.Instance.AddProduct(Database.Products.Grain, 50);
		Gameplay.Instance.ReceiveInvestment(500);
		Gameplay.Instance.m_Homestead.UnlockNextLevel();
		player.Command("wait 2");
		player.Tap(Play.Map + "Castle/m_EnterLocationButton", null, null);

		player.Tap(Castle, "GoToResetProgress", null);
		Assert.Contains("ResetGameWindow/m_RewardGrid/RestartListEntry/m_RewardDescription: +10% sale prices for Lumberyard", player.Show());
		Assert.Contains("ResetGameWindow/m_RewardGrid/RestartListEntry#1/m_RewardDescription: +25% treasure chest value", player.Show());
		player.Tap("UIRoot/ScreenSystem/ResetGameWindow", "OnOKClicked", null);
		// Cancelling in the confirmation dialog leaves the quests screen with the reset window
		// destroyed, not just hidden, and with nothing lost.
		player.Tap("UIRoot/ScreenSystem/ConfirmationWindow", "OnCancel", null);
		player.Command("wait 2");
		Assert.Contains("screen: Quests", player.Show());
		Assert.DoesNotContain("ResetGameWindow", player.Show());
		Assert.Empty(ScreenSystem.Instance.GetComponentsInChildren<ResetGameWindow>(true));
		Assert.Equal(Quest.QuestState.Done, State(2));
		Assert.True(Gameplay.Instance.OwnsLocation(Database.LocationTypes.Lumberyard));

		player.Tap(Castle, "GoToResetProgress", null);
		// ConfirmReset returns the screen text of the rewards screen, which closes when play
		// starts. The rewards are asserted from that captured text.
		string rewards = Play.ConfirmReset(player);
		player.Tap(Play.Menu, "OnPlay", null);
		Assert.Contains("RestartRewardsScreen/RewardPopup2D/Label: +10% sale prices for Lumberyard", rewards);
		Assert.Contains("RestartRewardsScreen/m_OKButtonContainer/m_OkButton/Label: OK", rewards);
		string map = player.Show();
		Assert.Contains("UIRoot/TopMenu/m_MoneyLabel: 1,000", map);
		// The reset restores 1,000 gold and removes the Lumberyard and the Homestead level.
		// Storage capacity rises to 110.
		Assert.Contains("UIRoot/TopMenu/m_StorageLabel: 0/110", map);
		Assert.False(Gameplay.Instance.OwnsLocation(Database.LocationTypes.Lumberyard));
		Assert.Equal(0, Gameplay.Instance.m_Homestead.GetCurrentLevel());
		// What lasts through the reset: quest 2 becomes Grandfathered, the three chest finds and
		// the reset count are kept, and music stays off.
		Assert.Equal(Quest.QuestState.Grandfathered, State(2));
		Assert.Equal(3, Gameplay.Instance.GetTreasureChestFoundCount());
		Assert.Equal(1, Gameplay.Instance.GetTotalResetCount());
		Assert.False(GameAudio.m_MusicEnabled);
	}
}
