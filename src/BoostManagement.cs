using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gameplay.m_BoostsAndUpgrades: owns the four quick boost slots (child objects) and adds up the
/// rewards of the grandfathered quests and of the running quick boosts into modifiers.
/// </summary>
public class BoostManagement : MonoBehaviour
{
	public const int kSlotCount = 4;

	private QuickBoostSlot[] m_BoostSlots;

	// The grandfathered quests, gathered by CalculateAllModifiers
	private List<BoostBase> m_Upgrades = new List<BoostBase>();

	void Awake()
	{
		m_BoostSlots = new QuickBoostSlot[kSlotCount];
		for(int i = 0; i < kSlotCount; ++i)
		{
			GameObject slot = new GameObject("QuickBoostSlot" + i.ToString("0"));
			slot.transform.SetParent(transform, false);
			m_BoostSlots[i] = slot.AddComponent<QuickBoostSlot>();
		}
	}

	public QuickBoostSlot GetBoostSlot(int index)
	{
		if(index < 0 || index >= kSlotCount)
			return null;
		return m_BoostSlots[index];
	}

	public void UpdateQuickBoosts(float deltaTime)
	{
		foreach(QuickBoostSlot slot in m_BoostSlots)
		{
			slot.UpdateQuickBoost(deltaTime);
		}
	}

	/// <summary>
	/// True when an unlocked slot has no boost running.
	/// </summary>
	public bool IsBoostAvailable()
	{
		for(int i = 0; i < Gameplay.Instance.GetQuickBoostSlotCount(); ++i)
		{
			if(m_BoostSlots[i].GetQuickBoost() == null)
				return true;
		}
		return false;
	}

	//-------------------------------------------------
	// Modifiers

	/// <summary>
	/// Gathers the rewards of the grandfathered quests. Gameplay calls it after loading the quests.
	/// </summary>
	public void CalculateAllModifiers()
	{
		m_Upgrades.Clear();
		foreach(Quest quest in Database.Instance.GetQuests())
		{
			if(quest.GetQuestState() == Quest.QuestState.Grandfathered)
			{
				m_Upgrades.Add(quest);
			}
		}
	}

	// The grandfathered rewards plus the running boosts (InstantMoney boosts pay out gold instead)
	private List<BoostBase> GetActiveRewards()
	{
		List<BoostBase> rewards = new List<BoostBase>(m_Upgrades);
		foreach(QuickBoostSlot slot in m_BoostSlots)
		{
			QuickBoost boost = slot.GetQuickBoost();
			if(boost != null && boost.m_RewardType != BoostBase.RewardType.InstantMoney)
			{
				rewards.Add(boost);
			}
		}
		return rewards;
	}

	/// <summary>
	/// A multiplier: 1 is no change, above 1 raises (sale prices, chest value, bag of gold), below
	/// 1 lowers (costs, production time). Each reward multiplies in (BoostBase.GetMultiplier).
	/// With includeGeneral false only rewards for exactly this location count (None = the general
	/// ones), so callers can show or combine the two parts themselves.
	/// </summary>
	public float GetPercentageModifier(BoostBase.RewardType type, Database.LocationTypes location, bool includeGeneral = true)
	{
		float modifier = 1f;
		foreach(BoostBase reward in GetActiveRewards())
		{
			if(reward.m_RewardType == type
				&& (reward.m_Location == location || (includeGeneral && reward.m_Location == Database.LocationTypes.None)))
			{
				modifier *= reward.GetMultiplier();
			}
		}
		return modifier;
	}

	/// <summary>
	/// The sum of the flat rewards for exactly this product (None = the general ones):
	/// ProductionOutput in units, AutomationDuration in minutes, RecipeCost in percent off.
	/// </summary>
	public int GetFlatModifier(BoostBase.RewardType type, Database.Products product)
	{
		int value = 0;
		foreach(BoostBase reward in GetActiveRewards())
		{
			if(reward.m_RewardType == type && reward.m_Product == product)
			{
				value += reward.m_Value;
			}
		}
		return value;
	}

	/// <summary>
	/// Slots beyond the first: one per grandfathered QuickBoostSlot reward.
	/// </summary>
	public int GetExtraQuickBoostSlots()
	{
		int extra = 0;
		foreach(BoostBase reward in m_Upgrades)
		{
			if(reward.m_RewardType == BoostBase.RewardType.QuickBoostSlot)
			{
				extra += reward.m_Value;
			}
		}
		return Mathf.Min(extra, kSlotCount - 1);
	}

	// Nothing to do: once ad-free, Gameplay.GetQuickBoostSlotCount gives every slot itself
	public void UnlockAllBoostSlots()
	{
	}

	public bool HasRefreshAllUnlocked(Database.LocationTypes location)
	{
		foreach(BoostBase reward in m_Upgrades)
		{
			if(reward.m_RewardType == BoostBase.RewardType.RefreshAll
				&& (reward.m_Location == location || reward.m_Location == Database.LocationTypes.None))
			{
				return true;
			}
		}
		return false;
	}

	//-------------------------------------------------
	// Saving

	public void Save(ref SaveGame saveGame)
	{
		saveGame.boostData.m_BoostSlots.Clear();
		foreach(QuickBoostSlot slot in m_BoostSlots)
		{
			slot.SaveBoostSlot(ref saveGame);
		}
	}

	public void LoadBoostSlots(ref SaveGame saveGame)
	{
		List<SaveGame.BoostSlotData> slots = saveGame.boostData.m_BoostSlots;
		for(int i = 0; i < kSlotCount && i < slots.Count; ++i)
		{
			m_BoostSlots[i].LoadBoostSlot(slots[i]);
		}
	}

	public void LoadBoostSlots_Legacy()
	{
		for(int i = 0; i < kSlotCount; ++i)
		{
			m_BoostSlots[i].LoadBoostSlot_Legacy(i);
		}
	}
}
