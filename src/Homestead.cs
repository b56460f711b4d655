/*
 * Tracks how far the homestead has been built as a level index: -1 means nothing is built, and
 * level i shows m_Levels 0 through i. The index is loaded from the save game or from legacy
 * storage and written back through Save and QuickSave. UnlockNextLevel checks the next level's
 * price with CanPlayerAffordBuildout, deducts it, advances the index, refreshes the graphics,
 * plays the build effects and saves. Reaching the last level marks the homestead complete and
 * shows a win dialog two seconds later.
 */
using UnityEngine;
using System.Globalization;

public class Homestead : MonoBehaviour
{
	int m_CurrentLevel = -1;
	public GameObject[] m_Levels;

	public UIPlaySound m_BuildSFX;

	void OnEnable()
	{
	}

	public int GetLevelCount()
	{
		return m_Levels.Length;
	}

	public int GetCurrentLevel()
	{
		return m_CurrentLevel;
	}

	public void LoadHomestead_Legacy()
	{
		m_CurrentLevel = LoadAndSave.LoadValue<int>("Homestead_CurrentLevel", -1);
		ActivateLevelGraphics();
	}

	public string LoadFromCloudString_Legacy(string cloudSaveString)
	{
		string value = Gameplay.RemoveSubstring(0, 1, ref cloudSaveString); // utc time no longer needed, just remove

		int level = -1;
		// An empty value or "-" keeps level -1 (nothing built); otherwise the value is read as
		// hex, e.g. "A" gives 10, and a failed parse leaves 0.
		if (value.Length >= 1 && value.CompareTo("-") != 0)
		{
			int.TryParse(value, NumberStyles.HexNumber, null, out level);
		}

		// The level is written to legacy storage rather than applied, where LoadHomestead_Legacy
		// reads it back; the rest of the string is returned for the next reader.
		LoadAndSave.SaveValue<int>("Homestead_CurrentLevel", level);

		return cloudSaveString;
	}

	public void QuickSave()
	{
		Save(ref SaveGame.saveGame);
		SaveGame.saveGame.playerData_LowFrequency.Save();
	}

	public void Load(ref SaveGame saveGame)
	{
		m_CurrentLevel = saveGame.playerData_LowFrequency.m_CurrentEstateLevel;
		ActivateLevelGraphics();
	}
	public void Save(ref SaveGame saveGame)
	{
		saveGame.playerData_LowFrequency.m_CurrentEstateLevel = m_CurrentLevel;
	}

	void ActivateLevelGraphics()
	{
		int levelCount = GetLevelCount();
		for (int i = 0; i < levelCount; i++)
		{
			// Levels are cumulative: with m_CurrentLevel 2, objects 0, 1 and 2 are active and the
			// rest are hidden, while -1 hides them all.
			m_Levels[i].SetActive(m_CurrentLevel >= i);
		}

		// Searches under the parent of the first level, so at least one level must be assigned.
		ParticleSystem[] particleSystems = m_Levels[0].transform.parent.GetComponentsInChildren<ParticleSystem>();
		if (particleSystems.Length > 0)
		{
			// Hide all the particle fx in case they were left on when changing screens
			foreach (ParticleSystem ps in particleSystems)
			{
				ps.gameObject.SetActive(false);
			}
		}
	}

	public void UnlockNextLevel()
	{
		if (!CanPlayerAffordBuildout())
		{
			return;
		}

		HomesteadLevels hle = Database.Instance.GetHomesteadLevelPrice(m_CurrentLevel + 1);
		// Each price has three slots; a slot whose product is Invalid is a money cost of ten per
		// unit, e.g. count 50 deducts 500 money, the same rule CanPlayerAffordBuildout checks.
		for (int i = 0; i < 3; ++i)
		{
			Database.Products reqProduct = hle.m_Products[i];
			int amount = hle.m_ProductCount[i];

			if (reqProduct != Database.Products.Invalid)
			{
				Gameplay.Instance.AddProduct(reqProduct, -amount);
			}
			else
			{
				Gameplay.Instance.ModifyMoney(-(amount * 10));
			}
		}

		m_CurrentLevel += 1;

		ActivateLevelGraphics();
		PlayBuildFX();

		QuickSave();
		Gameplay.Instance.SaveGameSoon();

		if (IsBuildoutCompleted())
		{
			Gameplay.HomesteadComplete();
			Invoke("ShowGameWonDialog", 2.0f);
		}
	}

	void ShowGameWonDialog()
	{
		ScreenSystem.ShowConfirmationWindow(Localization.Get("Congratulations"), Localization.Get("GameWon"), false);
	}

	public bool IsBuildoutCompleted()
	{
		// With four levels, the buildout is complete once m_CurrentLevel reaches 3.
		return m_CurrentLevel+1 >= GetLevelCount();
	}

	public bool CanPlayerAffordBuildout()
	{
		if (IsBuildoutCompleted())
		{
			return false;
		}

		HomesteadLevels hle = Database.Instance.GetHomesteadLevelPrice(m_CurrentLevel + 1);
		for (int i = 0; i < 3; ++i)
		{
			Database.Products reqProduct = hle.m_Products[i];
			int count = hle.m_ProductCount[i];

			if (reqProduct != Database.Products.Invalid)
			{
				if (Gameplay.Instance.GetProductCountInStorage(reqProduct) < count)
				{
					return false;
				}
			}
			else if (Gameplay.Instance.GetMoney() < (ulong)(count*10))
			{
				return false;
			}
		}

		return true;
	}

	void PlayBuildFX()
	{
		// Only the effects under the newly built level are activated and played;
		// ActivateLevelGraphics hides them again on the next load.
		ParticleSystem[] particleSystems = m_Levels[m_CurrentLevel].GetComponentsInChildren<ParticleSystem>(true /* include inactive */);
		if (particleSystems.Length > 0)
		{
			foreach(ParticleSystem ps in particleSystems)
			{
				ps.gameObject.SetActive(true);
				ps.Play();
			}
			m_BuildSFX.Play();
		}
		else
		{
			Debug.LogWarning("No upgrade particle FX found");
		}
	}
}
