using System;
using UnityEngine;

/// <summary>
/// The princess: she visits once every m_HoursBetweenVisits, and gaining her favour on a visit adds
/// one stamp. Each stamp raises sale prices by two percent. The card outlives a game reset.
/// </summary>
public class DailyPunchCard : MonoBehaviour
{
	public float	m_HoursBetweenVisits	= 24f;

	const int		kMaxStampLevel			= 35;
	const float		kBonusPerStamp			= 0.02f;

	int				m_StampLevel			= 0;
	// DateTime.MinValue means she has never been visited, so she can be visited now
	DateTime		m_LastVisit				= DateTime.MinValue;

	// The saved card, so that the debug window on the main menu shows and sets the saved level
	void Start()
	{
		LoadPrincess(ref SaveGame.saveGame);
	}

	public int GetPrincessLevel()
	{
		return m_StampLevel;
	}

	public int GetMaxStampLevel()
	{
		return kMaxStampLevel;
	}

	public int GetTimeUntilNextVisitInSeconds()
	{
		return (int)Math.Max(0.0, (GetNextVisit() - UnbiasedTime.Instance.Now()).TotalSeconds);
	}

	public bool CanBePunched()
	{
		return UnbiasedTime.Instance.Now() >= GetNextVisit();
	}

	DateTime GetNextVisit()
	{
		return m_LastVisit.AddHours(m_HoursBetweenVisits);
	}

	public void PunchCard()
	{
		if (!CanBePunched())
			return;

		m_StampLevel	= Mathf.Min(m_StampLevel + 1, kMaxStampLevel);
		m_LastVisit		= UnbiasedTime.Instance.Now();

		SavePrincess(ref SaveGame.saveGame);
		SaveGame.saveGame.playerData_LowFrequency.Save();
	}

	/// <summary>
	/// Sale price factor, 1.0 plus two percent per stamp (level 5 gives 1.1).
	/// </summary>
	public float GetPunchCardRewardModifier()
	{
		return 1f + m_StampLevel * kBonusPerStamp;
	}

	//---------------------------------------

	public void SavePrincess(ref SaveGame saveGame)
	{
		saveGame.playerData_LowFrequency.m_PrincessLevel		= m_StampLevel;
		saveGame.playerData_LowFrequency.m_PrincessLastVisit	= m_LastVisit == DateTime.MinValue ? "" : m_LastVisit.ToBinary().ToString();
	}

	public void LoadPrincess(ref SaveGame saveGame)
	{
		m_StampLevel	= Mathf.Clamp(saveGame.playerData_LowFrequency.m_PrincessLevel, 0, kMaxStampLevel);
		m_LastVisit		= DateTime.MinValue;

		long binary;
		string lastVisit = saveGame.playerData_LowFrequency.m_PrincessLastVisit;
		if (!string.IsNullOrEmpty(lastVisit) && long.TryParse(lastVisit, out binary))
			m_LastVisit = DateTime.FromBinary(binary);
	}

	public void LoadPunchCard_Legacy()
	{
		// The old save kept only the level, so she can be visited right away
		m_StampLevel	= Mathf.Clamp(LoadAndSave.LoadValue<int>("PunchCard_Level", 0), 0, kMaxStampLevel);
		m_LastVisit		= DateTime.MinValue;
	}

	// A reset wipes the save game but not this card, so there is nothing to hold; SaveHeldTimeStamp
	// writes the card back into the wiped save
	public void HoldCurrentTimeStamp()
	{
	}

	public void SaveHeldTimeStamp(ref SaveGame saveGame)
	{
		SavePrincess(ref saveGame);
	}

	//---------------------------------------

	public void Debug_SetStampLevel(int level)
	{
		m_StampLevel = Mathf.Clamp(level, 0, kMaxStampLevel);
		SavePrincess(ref SaveGame.saveGame);
		SaveGame.saveGame.playerData_LowFrequency.Save();
	}
}
