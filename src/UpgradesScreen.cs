/*
 * Builds a scrollable summary of the upgrades in effect, with one button per location group. Start
 * and OnEnable only set a flag; the next Update with a UI root rebuilds the list via
 * UpdateUpgrades, which clears the table, walks every location type except four, and fills a list
 * of SUpgrade rows for either the general group (None) or one location. A group's button is
 * created only when the location is owned or one of its rows beats its baseline. After building,
 * the table is repositioned and a coroutine repositions it again and resets the scroll view.
 * OnBack records Quests as the next screen and starts the fade-out; GoToNextScreen performs the
 * switch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UpgradesScreen : GameScreen
{
	public TweenAlpha m_FadeInTween;

	public TweenAlpha m_FadeOutTween;

	public UITable m_UpgradeTable;

	public UIScrollView m_UpgradesScrollView;

	/// <summary>
	/// Set by Start and OnEnable and cleared after one rebuild, so the list is rebuilt once per
	/// activation.
	/// </summary>
	private bool m_NeedsUpdate;

	/// <summary>
	/// Stays None until OnBack sets it, so GoToNextScreen before that passes None.
	/// </summary>
	private ScreenSystem.ScreenId m_NextScreen = ScreenSystem.ScreenId.None;

	/// <summary>
	/// Buttons from the latest rebuild only; cleared at the start of each.
	/// </summary>
	public BetterList<UpgradeButton> m_AllUpgrades = new BetterList<UpgradeButton>();

	public override void Start()
	{
		base.Start();
		this.m_NeedsUpdate = true;
		TipsManagement.Instance.UpgradesScreenEntered();
		ScreenSystem.ShowBackground(true);
	}

	private void OnEnable()
	{
		this.m_NeedsUpdate = true;
		ScreenSystem.ShowBackground(true);
	}

	public void Update()
	{
		if (this.m_NeedsUpdate)
		{
			// Returns with the flag still set, so the rebuild is retried next frame.
			if (ScreenSystem.GetUIRoot() == null)
			{
				return;
			}
			ScreenSystem.ShowTopAndBottomMenu(true);
			this.UpdateUpgrades();
			BottomMenu.SetScreenName(Localization.Get("Your_Upgrades", true));
			this.m_NeedsUpdate = false;
		}
	}

	public void GoToNextScreen()
	{
		ScreenSystem.SwitchToScreen(this.m_NextScreen, null);
	}

	public override void OnBack()
	{
		ScreenSystem.CloseOpenWindows();
		this.m_NextScreen = ScreenSystem.ScreenId.Quests;
		this.m_FadeOutTween.ResetToBeginning();
		this.m_FadeOutTween.PlayForward();
	}

	public void UpdateUpgrades()
	{
		// Old buttons are destroyed first so repeated rebuilds never duplicate groups.
		NGUITools.DestroyChildren(this.m_UpgradeTable.transform);
		this.m_AllUpgrades.Clear();
		// Casting the index back to the enum assumes LocationTypes values run 0 to count−1 with no
		// gaps.
		int locationCount = Enum.GetValues(typeof(Database.LocationTypes)).Length;
		for (int i = 0; i < locationCount; i++)
		{
			Database.LocationTypes location = (Database.LocationTypes)i;
			// Castle, City, Princess and Homestead never get a group.
			if (location != Database.LocationTypes.Castle && location != Database.LocationTypes.City && location != Database.LocationTypes.Princess && location != Database.LocationTypes.Homestead)
			{
				// The flag starts as ownership, so an owned location is listed even with no
				// bonuses; any row beating its baseline below also sets it.
				bool hasUpgrades = Gameplay.Instance.OwnsLocation(location);
				string title = (location != Database.LocationTypes.None) ? Database.GetLocationName(location) : Localization.Get("General_Upgrades", true);
				// NGUI colour markup turns values green and [-] ends it; both are blanked under
				// accessibility so the tags are not read aloud.
				string colorStart = "[00FF00]";
				string colorEnd = "[-]";
				if (UAP_AccessibilityManager.IsEnabled())
				{
					colorStart = string.Empty;
					colorEnd = string.Empty;
				}
				List<SUpgrade> upgrades = new List<SUpgrade>();
				// None stands for the general group, whose rows are game-wide bonuses.
				if (location == Database.LocationTypes.None)
				{
					SUpgrade storageUpgrade = new SUpgrade();
					upgrades.Add(storageUpgrade);
					storageUpgrade.m_Name = Localization.Get("StorageSpace", true) + ": ";
					storageUpgrade.m_SpriteName = Database.Instance.m_StorageIconName;
					float storageModifier = Gameplay.Instance.GetStorageModifier();
					if (storageModifier > 1f)
					{
						hasUpgrades = true;
						storageUpgrade.m_Text += colorStart;
						// Storage 5000 with modifier 1.25 reads "5000 (+25%)".
						storageUpgrade.m_Text = storageUpgrade.m_Text + Gameplay.Instance.GetStorage().ToString("0") + " (+" + Mathf.RoundToInt((storageModifier - 1f) * 100f).ToString("0") + "%)";
						storageUpgrade.m_Text += colorEnd;
					}
					else
					{
						storageUpgrade.m_Text += Gameplay.Instance.GetStorage().ToString("0");
					}
					SUpgrade chestUpgrade = new SUpgrade();
					upgrades.Add(chestUpgrade);
					chestUpgrade.m_Name = Localization.Get("TreasureChests", true) + ": ";
					chestUpgrade.m_SpriteName = Database.Instance.m_PriceIconName;
					float chestModifier = Gameplay.Instance.m_BoostsAndUpgrades.GetPercentageModifier(BoostBase.RewardType.TreasureChestValue, Database.LocationTypes.None, false);
					if (chestModifier > 1f)
					{
						hasUpgrades = true;
						chestUpgrade.m_Text += colorStart;
						// Modifier 1.075 reads "+7.5%" with one decimal, while the baseline text
						// uses two.
						chestUpgrade.m_Text = chestUpgrade.m_Text + "+" + ((chestModifier - 1f) * 100f).ToString("0.0") + "%";
						chestUpgrade.m_Text += colorEnd;
					}
					else
					{
						chestUpgrade.m_Text += "+0.00%";
					}
					SUpgrade automationUpgrade = new SUpgrade();
					upgrades.Add(automationUpgrade);
					automationUpgrade.m_Name = Localization.Get("AutomationDuration", true) + ": ";
					automationUpgrade.m_SpriteName = Database.Instance.m_AutomationIconName;
					int durationBonus = Gameplay.Instance.m_BoostsAndUpgrades.GetFlatModifier(BoostBase.RewardType.AutomationDuration, Database.Products.None);
					if (durationBonus > 0)
					{
						// The percentage is relative to a 10-minute baseline: 15 minutes gives
						// (1.5 − 1) × 100 = "+50%".
						float durationInMin = Database.Instance.GetAutomationDurationInSecs() / 60f;
						hasUpgrades = true;
						automationUpgrade.m_Text += colorStart;
						automationUpgrade.m_Text = automationUpgrade.m_Text + durationInMin.ToString("0") + " min (+" + Mathf.RoundToInt((durationInMin / 10f - 1f) * 100f).ToString("0") + "%)";
						automationUpgrade.m_Text += colorEnd;
					}
					else
					{
						automationUpgrade.m_Text += "10 min";
					}
					SUpgrade boostSlotUpgrade = new SUpgrade();
					upgrades.Add(boostSlotUpgrade);
					boostSlotUpgrade.m_Name = Localization.Get("Boost_Slots_Count", true) + ": ";
					boostSlotUpgrade.m_SpriteName = Database.Instance.m_QuickBoostIconName;
					int quickBoostSlotCount = Gameplay.Instance.GetQuickBoostSlotCount();
					if (quickBoostSlotCount > 1)
					{
						hasUpgrades = true;
						boostSlotUpgrade.m_Text += colorStart;
						boostSlotUpgrade.m_Text += quickBoostSlotCount.ToString("0");
						boostSlotUpgrade.m_Text += colorEnd;
					}
					else
					{
						boostSlotUpgrade.m_Text += "1";
					}

					SUpgrade boostDurationUpgrade = new SUpgrade();
					upgrades.Add(boostDurationUpgrade);
					boostDurationUpgrade.m_Name = Localization.Get("QuickBoostDuration", true) + ": ";
					boostDurationUpgrade.m_SpriteName = Database.Instance.m_TimeSpeedIconName;
					int startingTime = 10;
					// Measured against the 10-minute start; 15 minutes gives diff 5 and "15 min
					// (+50%)".
					int diff = Database.Instance.GetBoostDurationInMin() - startingTime;
					if (diff > 0)
					{
						hasUpgrades = true;
						boostDurationUpgrade.m_Text += colorStart;
						boostDurationUpgrade.m_Text = boostDurationUpgrade.m_Text + (diff + startingTime).ToString("0") + " min (+" + Mathf.RoundToInt((float)diff / startingTime * 100f).ToString("0") + "%)";
						boostDurationUpgrade.m_Text += colorEnd;
					}
					else
					{
						boostDurationUpgrade.m_Text = boostDurationUpgrade.m_Text + startingTime.ToString("0") + " min";
					}
					SUpgrade bagOfGoldUpgrade = new SUpgrade();
					upgrades.Add(bagOfGoldUpgrade);
					bagOfGoldUpgrade.m_Name = Localization.Get("BagOfGold_Value", true) + ": ";
					bagOfGoldUpgrade.m_SpriteName = Database.Instance.m_PriceIconName;
					uint startingBOGValue = 200u;
					uint bagOfGoldBoostValue = Gameplay.Instance.GetBagOfGoldBoostValue();
					if (bagOfGoldBoostValue > startingBOGValue)
					{
						hasUpgrades = true;
						bagOfGoldUpgrade.m_Text += colorStart;
						// Relative to the 200 starting value: 300 gives 100 × 100 / 200 = 50,
						// shown as "(+50%)".
						float percentIncrease = 100f * ((float)bagOfGoldBoostValue - startingBOGValue) / startingBOGValue;
						int roundedPercent = Mathf.RoundToInt(percentIncrease);
						bagOfGoldUpgrade.m_Text = bagOfGoldUpgrade.m_Text + Gameplay.FormatMoneyString(bagOfGoldBoostValue, false) + " (+" + roundedPercent.ToString("0") + "%)";
						bagOfGoldUpgrade.m_Text += colorEnd;
					}
					else
					{
						bagOfGoldUpgrade.m_Text += Gameplay.FormatMoneyString(bagOfGoldBoostValue, false);
					}
					SUpgrade salesUpgrade = new SUpgrade();
					upgrades.Add(salesUpgrade);
					salesUpgrade.m_Name = Localization.Get("Sale_Prices", true) + ": ";
					salesUpgrade.m_SpriteName = Database.Instance.m_PriceIconName;
					float salesModifier = Gameplay.Instance.m_BoostsAndUpgrades.GetPercentageModifier(BoostBase.RewardType.SalesPrice, Database.LocationTypes.None, false);
					// The daily punch card multiplies into the general sales bonus, so 1.1 × 1.2 =
					// 1.32 reads "132%".
					salesModifier *= Gameplay.Instance.m_DailyPunchCard.GetPunchCardRewardModifier();
					if (salesModifier > 1f)
					{
						hasUpgrades = true;
						salesUpgrade.m_Text += colorStart;
						salesUpgrade.m_Text = salesUpgrade.m_Text + (salesModifier * 100f).ToString("0") + "%";
						salesUpgrade.m_Text += colorEnd;
					}
					else
					{
						salesUpgrade.m_Text += "100%";
					}
					SUpgrade storagePriceUpgrade = new SUpgrade();
					upgrades.Add(storagePriceUpgrade);
					storagePriceUpgrade.m_Name = Localization.Get("Storage_Prices", true) + ": ";
					storagePriceUpgrade.m_SpriteName = Database.Instance.m_StorageIconName;
					float storagePriceModifier = Gameplay.Instance.m_BoostsAndUpgrades.GetPercentageModifier(BoostBase.RewardType.StoragePrices, Database.LocationTypes.None, false);
					// For prices a modifier below 1 is the gain; 0.8 reads "80%".
					if (storagePriceModifier < 1f)
					{
						hasUpgrades = true;
						storagePriceUpgrade.m_Text += colorStart;
						storagePriceUpgrade.m_Text = storagePriceUpgrade.m_Text + (storagePriceModifier * 100f).ToString("0") + "%";
						storagePriceUpgrade.m_Text += colorEnd;
					}
					else
					{
						storagePriceUpgrade.m_Text += "100%";
					}
					SUpgrade buildingUpgrade = new SUpgrade();
					upgrades.Add(buildingUpgrade);
					buildingUpgrade.m_Name = Localization.Get("Building_Price", true) + ": ";
					buildingUpgrade.m_SpriteName = Database.Instance.m_BuildingIconName;
					float buildingCostModifier = Gameplay.Instance.m_BoostsAndUpgrades.GetPercentageModifier(BoostBase.RewardType.BuildingCosts, Database.LocationTypes.None, false);
					if (buildingCostModifier < 1f)
					{
						hasUpgrades = true;
						buildingUpgrade.m_Text += colorStart;
						buildingUpgrade.m_Text = buildingUpgrade.m_Text + (buildingCostModifier * 100f).ToString("0") + "%";
						buildingUpgrade.m_Text += colorEnd;
					}
					else
					{
						buildingUpgrade.m_Text += "100%";
					}
					SUpgrade unlockUpgrade = new SUpgrade();
					upgrades.Add(unlockUpgrade);
					unlockUpgrade.m_Name = Localization.Get("UnlockPrices", true) + ": ";
					unlockUpgrade.m_SpriteName = Database.Instance.m_PriceIconName;
					int unlockDiscount = Gameplay.Instance.m_BoostsAndUpgrades.GetFlatModifier(BoostBase.RewardType.RecipeCost, Database.Products.None);
					if (unlockDiscount > 0)
					{
						hasUpgrades = true;
						unlockUpgrade.m_Text += colorStart;
						// The flat RecipeCost modifier is shown as a percentage off, e.g. 10 reads
						// "-10%".
						unlockUpgrade.m_Text = unlockUpgrade.m_Text + "-" + unlockDiscount.ToString("0") + "%";
						unlockUpgrade.m_Text += colorEnd;
					}
					else
					{
						unlockUpgrade.m_Text += "100%";
					}
				}
				else
				{
					SUpgrade speedUpgrade = new SUpgrade();
					upgrades.Add(speedUpgrade);
					speedUpgrade.m_Name = Localization.Get("ProductionSpeed", true) + ": ";
					speedUpgrade.m_SpriteName = Database.Instance.m_TimeSpeedIconName;
					float speedModifier = Gameplay.Instance.m_BoostsAndUpgrades.GetPercentageModifier(BoostBase.RewardType.ProductionSpeed, location, false);
					// Below 1 means faster; the inverse is shown, so 0.8 reads 1 / 0.8 × 100 =
					// "125%".
					if (speedModifier < 1f)
					{
						hasUpgrades = true;
						speedUpgrade.m_Text += colorStart;
						speedUpgrade.m_Text = speedUpgrade.m_Text + Mathf.RoundToInt(1f / speedModifier * 100f).ToString("0") + "%";
						speedUpgrade.m_Text += colorEnd;
					}
					else
					{
						speedUpgrade.m_Text += "100%";
					}
					SUpgrade salesUpgrade = new SUpgrade();
					upgrades.Add(salesUpgrade);
					salesUpgrade.m_Name = Localization.Get("Sale_Prices", true) + ": ";
					salesUpgrade.m_SpriteName = Database.Instance.m_PriceIconName;
					float salesModifier = Gameplay.Instance.m_BoostsAndUpgrades.GetPercentageModifier(BoostBase.RewardType.SalesPrice, location, false);
					float generalSalesModifier = Gameplay.Instance.m_BoostsAndUpgrades.GetPercentageModifier(BoostBase.RewardType.SalesPrice, Database.LocationTypes.None, false);
					float punchCardRewardModifier = Gameplay.Instance.m_DailyPunchCard.GetPunchCardRewardModifier();
					// Only the location's own bonus decides whether the group is listed, while the
					// text shows the product with the general and punch-card factors, e.g. 1.1 ×
					// 1.1 × 1.0 = "121%".
					if (salesModifier > 1f)
					{
						hasUpgrades = true;
					}
					salesModifier = salesModifier * generalSalesModifier * punchCardRewardModifier;
					if (salesModifier > 1f)
					{
						salesUpgrade.m_Text += colorStart;
						salesUpgrade.m_Text = salesUpgrade.m_Text + (salesModifier * 100f).ToString("0") + "%";
						salesUpgrade.m_Text += colorEnd;
					}
					else
					{
						salesUpgrade.m_Text += "100%";
					}
					SUpgrade buildingUpgrade = new SUpgrade();
					upgrades.Add(buildingUpgrade);
					buildingUpgrade.m_Name = Localization.Get("Building_Price", true) + ": ";
					buildingUpgrade.m_SpriteName = Database.Instance.m_BuildingIconName;
					float buildingCostModifier = Gameplay.Instance.m_BoostsAndUpgrades.GetPercentageModifier(BoostBase.RewardType.BuildingCosts, location, false);
					float generalBuildingCostModifier = Gameplay.Instance.m_BoostsAndUpgrades.GetPercentageModifier(BoostBase.RewardType.BuildingCosts, Database.LocationTypes.None, false);
					// As with sales, listing depends on the local modifier and the text on local ×
					// general, e.g. 0.9 × 0.9 = "81%".
					if (buildingCostModifier < 1f)
					{
						hasUpgrades = true;
					}
					buildingCostModifier *= generalBuildingCostModifier;
					if (buildingCostModifier < 1f)
					{
						buildingUpgrade.m_Text += colorStart;
						buildingUpgrade.m_Text = buildingUpgrade.m_Text + (buildingCostModifier * 100f).ToString("0") + "%";
						buildingUpgrade.m_Text += colorEnd;
					}
					else
					{
						buildingUpgrade.m_Text += "100%";
					}
					// The automation cost row appears only when its localization key exists.
					if (Localization.Exists("Automations_Name"))
					{
						SUpgrade automationUpgrade = new SUpgrade();
						upgrades.Add(automationUpgrade);
						automationUpgrade.m_Name = Localization.Get("Automations_Name", true) + ": ";
						automationUpgrade.m_SpriteName = Database.Instance.m_AutomationIconName;
						float automationCostModifier = Gameplay.Instance.m_BoostsAndUpgrades.GetPercentageModifier(BoostBase.RewardType.AutomationCosts, location, false);
						float generalAutomationCostModifier = Gameplay.Instance.m_BoostsAndUpgrades.GetPercentageModifier(BoostBase.RewardType.AutomationCosts, Database.LocationTypes.None, false);
						if (automationCostModifier < 1f)
						{
							hasUpgrades = true;
						}
						automationCostModifier *= generalAutomationCostModifier;
						if (automationCostModifier < 1f)
						{
							automationUpgrade.m_Text += colorStart;
							automationUpgrade.m_Text = automationUpgrade.m_Text + (automationCostModifier * 100f).ToString("0") + "%";
							automationUpgrade.m_Text += colorEnd;
						}
						else
						{
							automationUpgrade.m_Text += "100%";
						}
					}
					// One output row per product of this location; a flat bonus of 2 reads "3".
					foreach (Database.Products product in Database.Instance.GetProductListForDepartment(location))
					{
						SUpgrade outputUpgrade = new SUpgrade();
						upgrades.Add(outputUpgrade);
						outputUpgrade.m_Name = Database.Instance.GetProductName(product) + ": ";
						outputUpgrade.m_SpriteName = Database.Instance.GetProductSpriteName(product);
						int outputBonus = Gameplay.Instance.m_BoostsAndUpgrades.GetFlatModifier(BoostBase.RewardType.ProductionOutput, product);
						if (outputBonus > 0)
						{
							hasUpgrades = true;
							outputUpgrade.m_Text += colorStart;
							outputUpgrade.m_Text += (1 + outputBonus).ToString("0");
							outputUpgrade.m_Text += colorEnd;
						}
						else
						{
							outputUpgrade.m_Text += "1";
						}
						uint recipePrice = Database.Instance.GetProductRecipePrice(product);
						// Base products get no unlock-price row.
						if (!Gameplay.IsBaseProduct(product))
						{
							SUpgrade unlockUpgrade = new SUpgrade();
							upgrades.Add(unlockUpgrade);
							unlockUpgrade.m_Name = Localization.Get("UnlockPrice", true) + ": ";
							unlockUpgrade.m_SpriteName = Database.Instance.GetProductSpriteName(product);
							int discount = Gameplay.Instance.m_BoostsAndUpgrades.GetFlatModifier(BoostBase.RewardType.RecipeCost, product);
							int generalDiscount = Gameplay.Instance.m_BoostsAndUpgrades.GetFlatModifier(BoostBase.RewardType.RecipeCost, Database.Products.None);
							if (discount > 0)
							{
								hasUpgrades = true;
							}
							// The general discount is added to the product's own, so 10 and 5 read
							// "(-15%)" after the recipe price as returned.
							discount += generalDiscount;
							if (discount > 0)
							{
								unlockUpgrade.m_Text += colorStart;
								unlockUpgrade.m_Text = unlockUpgrade.m_Text + Gameplay.FormatMoneyString(recipePrice, false) + " (-" + discount.ToString("0") + "%)";
								unlockUpgrade.m_Text += colorEnd;
							}
							else
							{
								unlockUpgrade.m_Text += Gameplay.FormatMoneyString(recipePrice, false);
							}
						}
					}
				}
				if (hasUpgrades)
				{
					UpgradeButton upgradeButton = NGUITools.AddChild(this.m_UpgradeTable.gameObject, Resources.Load("UIElements/UpgradeButton") as GameObject).GetComponent<UpgradeButton>();
					// Matches the button to the panel width and anchors both sides to the panel.
					upgradeButton.m_Container.width = (int)this.m_UpgradesScrollView.panel.width;
					upgradeButton.m_Container.leftAnchor.target = this.m_UpgradesScrollView.panel.transform;
					upgradeButton.m_Container.rightAnchor.target = this.m_UpgradesScrollView.panel.transform;
					this.m_AllUpgrades.Add(upgradeButton);
					foreach (SUpgrade entry in upgrades)
					{
						// Rows are added before Init receives the title.
						upgradeButton.AddEntry(entry.m_SpriteName, entry.m_Name, entry.m_Text);
					}
					upgradeButton.Init(title);
				}
			}
		}
		Debug.Log("Added " + this.m_AllUpgrades.size.ToString("0") + " upgrades");
		this.m_UpgradeTable.Reposition();
		this.StartCoroutine(this.ResetScrollView());
	}

	private IEnumerator ResetScrollView()
	{
		// Waits one fixed update, then repositions again, keeps the view within bounds and resets
		// its scroll position.
		yield return new WaitForFixedUpdate();
		this.m_UpgradeTable.Reposition();
		this.m_UpgradesScrollView.RestrictWithinBounds(true);
		this.m_UpgradesScrollView.ResetPosition();
		yield break;
	}

	public void ResetGameButtonClicked()
	{
		ScreenSystem.ShowResetGameWindow(true);
	}

	/// <summary>
	/// One row of a group: icon sprite, label ending in ": ", and value text that may carry colour
	/// markup; both strings start empty so += appends cleanly.
	/// </summary>
	private class SUpgrade
	{
		public string m_Name = string.Empty;

		public string m_SpriteName;

		public string m_Text = string.Empty;
	}
}
