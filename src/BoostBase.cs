using UnityEngine;

/// <summary>
/// A reward: what it changes (m_RewardType), where (m_Location or m_Product, None = everywhere)
/// and by how much (m_Value). Quest holds one that counts for good once the quest is
/// grandfathered; QuickBoost holds one that counts while the boost runs in a slot.
/// </summary>
public class BoostBase
{
	/// <summary>
	/// How m_Value reads: "+%" raises, "-%" lowers, "flat" is a count (see GetMultiplier and
	/// BoostManagement.GetFlatModifier).
	/// </summary>
	public enum RewardType
	{
		InstantMoney,		// +% bag of gold value; a quick boost pays gold out over its duration instead
		ProductionSpeed,	// +% speed, so production time is multiplied by 1 / (1 + v/100)
		ProductionOutput,	// flat: extra units per production of m_Product
		SalesPrice,			// +%
		StoragePrices,		// -%
		BuildingCosts,		// -%
		AutomationCosts,	// -%
		AutomationDuration,	// flat: extra minutes
		RecipeCost,			// flat: percent off the recipe price of m_Product (None = all)
		TreasureChestValue,	// +%
		QuickBoostSlot,		// flat: extra quick boost slots
		RefreshAll			// unlocks "refresh all" for m_Location
	}

	public enum RequirementType
	{
		None,
		HaveDepartment,
		HaveRecipe,
		QuestCompleted,
		MinQuickBoostsUsed,
		MinTreasureChestsFound,
		MinAutomationCount
	}

	/// <summary>
	/// One condition, checked by Gameplay.AreRequirementsMet. Only the fields its type needs are set.
	/// </summary>
	public class SRequirement
	{
		public RequirementType m_Requirement = RequirementType.None;
		public Database.LocationTypes m_Department = Database.LocationTypes.None;
		public Database.Products m_Product = Database.Products.None;
		public Quest m_Quest = null;
		public int m_Value = 0;
	}

	public RewardType m_RewardType;
	public Database.LocationTypes m_Location = Database.LocationTypes.None;
	public Database.Products m_Product = Database.Products.None;
	public int m_Value;

	/// <summary>
	/// The factor a percentage reward applies: 1 is no change, above 1 raises, below 1 lowers
	/// (costs, production time). 20 gives 1.2 for SalesPrice, 0.8 for BuildingCosts and 1/1.2
	/// for ProductionSpeed.
	/// </summary>
	public float GetMultiplier()
	{
		switch(m_RewardType)
		{
			case RewardType.ProductionSpeed:
				return 1f / (1f + m_Value / 100f);
			case RewardType.StoragePrices:
			case RewardType.BuildingCosts:
			case RewardType.AutomationCosts:
				return Mathf.Max(1f - m_Value / 100f, 0.1f);
		}
		return 1f + m_Value / 100f;
	}

	/// <summary>
	/// Without a boost: the permanent reward, from "Reward_" + m_RewardType (XX = value, YY =
	/// product or location). With a boost (QuickBoost passes itself): the boost's own text,
	/// m_ID + "_Description" (XX = value or gold paid out, YY = minutes).
	/// </summary>
	public string GetRewardDescription(QuickBoost boost = null)
	{
		if(boost != null)
		{
			int minutes = Database.Instance.GetBoostDurationInMin();
			string value = boost.m_Value.ToString("0");
			if(boost.m_RewardType == RewardType.InstantMoney)
			{
				value = Gameplay.FormatMoneyString(Gameplay.Instance.GetBagOfGoldBoostValue() * (ulong)minutes);
			}
			return Localization.Get(boost.m_ID + "_Description").Replace("XX", value).Replace("YY", minutes.ToString("0"));
		}

		string target = Localization.Get("Reward_AllLocations");
		if(m_Product != Database.Products.None)
		{
			target = Database.Instance.GetProductName(m_Product);
		}
		else if(m_Location != Database.LocationTypes.None)
		{
			target = Database.GetLocationName(m_Location);
		}
		return Localization.Get("Reward_" + m_RewardType.ToString()).Replace("XX", m_Value.ToString("0")).Replace("YY", target);
	}
}
