/// <summary>
/// A boost the player picks for a slot on the Boosts screen. It runs for
/// Database.GetBoostDurationInMin minutes; while it runs, its reward counts in BoostManagement's
/// modifiers (InstantMoney instead pays gold out over the duration, see QuickBoostSlot).
/// </summary>
public class QuickBoost : BoostBase
{
	/// <summary>
	/// Unique, saved in the boost slots, and the localization key of the boost's name.
	/// </summary>
	public string m_ID;

	public QuickBoost(string id, RewardType rewardType, int value)
	{
		m_ID = id;
		m_RewardType = rewardType;
		m_Value = value;
	}

	public string GetID()
	{
		return m_ID;
	}

	/// <summary>
	/// The sprite name, e.g. "icon_boost_SalesPrice".
	/// </summary>
	public string GetBoostIcon()
	{
		return "icon_boost_" + m_RewardType.ToString();
	}
}
