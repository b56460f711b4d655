using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A goal on the Castle screen. It is done once all its requirements are met
/// (Database.UpdateQuestProgess). A reset grandfathers the done quests, and from then on their
/// rewards count in BoostManagement's modifiers.
/// </summary>
public class Quest : BoostBase
{
	/// <summary>
	/// Saved as int, so keep the order.
	/// </summary>
	public enum QuestState
	{
		Inactive,		// not on the list yet, or switched off (boost slot quests once ad-free)
		Active,			// on the list, in progress
		Done,			// requirements met; the reward is claimed at the next reset
		Grandfathered	// claimed: the reward counts for good
	}

	public List<SRequirement> m_Requirements = new List<SRequirement>();

	private QuestState m_State = QuestState.Inactive;

	public Quest(RewardType rewardType, Database.LocationTypes location, Database.Products product, int value)
	{
		m_RewardType = rewardType;
		m_Location = location;
		m_Product = product;
		m_Value = value;
	}

	public QuestState GetQuestState()
	{
		return m_State;
	}

	public void SetQuestState(QuestState state)
	{
		m_State = state;
	}

	/// <summary>
	/// Marks an active quest done once all its requirements are met.
	/// </summary>
	public void UpdateProgress()
	{
		if(m_State != QuestState.Active)
			return;

		foreach(SRequirement requirement in m_Requirements)
		{
			if(!Gameplay.Instance.AreRequirementsMet(requirement))
				return;
		}
		m_State = QuestState.Done;
	}

	/// <summary>
	/// The requirements as text, from "QuestReq_" + RequirementType (XX = location, product,
	/// count or the other quest's description).
	/// </summary>
	public string GetQuestDescription()
	{
		string text = string.Empty;
		foreach(SRequirement requirement in m_Requirements)
		{
			string value = requirement.m_Value.ToString("0");
			if(requirement.m_Requirement == RequirementType.HaveDepartment)
			{
				value = Database.GetLocationName(requirement.m_Department);
			}
			else if(requirement.m_Requirement == RequirementType.HaveRecipe)
			{
				value = Database.Instance.GetProductName(requirement.m_Product);
			}
			else if(requirement.m_Requirement == RequirementType.QuestCompleted && requirement.m_Quest != null)
			{
				value = requirement.m_Quest.GetQuestDescription();
			}

			if(text.Length > 0)
			{
				text += ", ";
			}
			text += Localization.Get("QuestReq_" + requirement.m_Requirement.ToString()).Replace("XX", value);
		}
		return text;
	}

	public string GetProgressString()
	{
		int current, target;
		GetProgress(out current, out target);
		return current.ToString("0") + "/" + target.ToString("0");
	}

	public string GetProgressString_Access()
	{
		int current, target;
		GetProgress(out current, out target);
		return Localization.Get("Quest_Progress_XX_of_YY").Replace("XX", current.ToString("0")).Replace("YY", target.ToString("0"));
	}

	/// <summary>
	/// 0..1, for the progress bar.
	/// </summary>
	public float GetProgressValue()
	{
		int current, target;
		GetProgress(out current, out target);
		return target > 0 ? (float)current / target : 0f;
	}

	/// <summary>
	/// Summed over the requirements: the count for the Min* ones, 0 or 1 for the others. A done
	/// quest shows as complete whatever the counters say now.
	/// </summary>
	private void GetProgress(out int current, out int target)
	{
		current = 0;
		target = 0;
		bool done = m_State == QuestState.Done || m_State == QuestState.Grandfathered;
		foreach(SRequirement requirement in m_Requirements)
		{
			int needed = 1;
			int have;
			switch(requirement.m_Requirement)
			{
				case RequirementType.MinQuickBoostsUsed:
					needed = requirement.m_Value;
					have = Gameplay.Instance.GetUsedQuickBoostCount();
					break;
				case RequirementType.MinTreasureChestsFound:
					needed = requirement.m_Value;
					have = Gameplay.Instance.GetTreasureChestFoundCount();
					break;
				case RequirementType.MinAutomationCount:
					needed = requirement.m_Value;
					have = Gameplay.Instance.GetBuildingsAutomated();
					break;
				default:
					have = Gameplay.Instance.AreRequirementsMet(requirement) ? 1 : 0;
					break;
			}
			needed = Mathf.Max(needed, 1);
			target += needed;
			current += done ? needed : Mathf.Min(have, needed);
		}
	}
}
