/*
 * Holds one location's buildings, each a Building component added to this GameObject and indexed
 * in creation order, and relays save, load and production calls to them. Each UpdateProduction
 * tick zeroes a per-product buffer, runs the buildings with this location as an argument, passes
 * each positive buffer total to Gameplay and clears the buffer again; AddProduct calls made during
 * the tick accumulate in that buffer. Stored buildings come back through Load, legacy ones through
 * Load_Legacy, and SaveFromCloudString turns a cloud string into legacy storage values for a later
 * legacy load.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;
//=========================================================================================================================

public class Location : MonoBehaviour
{
	private Database.LocationTypes m_LocationType;
	private bool m_ProducesDirect;

	private List<Building> m_AllBuildings = new List<Building>();
	private List<Database.Products> m_ActiveProducts = new List<Database.Products>();

	/// <summary>
	/// Per-product buffer indexed by the Products enum value and sized to Database.sProductCount.
	/// </summary>
	private List<int> m_ModifiedProducts = new List<int>();

    //--------------------------------------------------------------------------------------------------

    public Database.LocationTypes GetLocationType()
    {
        return m_LocationType;
    }

    //--------------------------------------------------------------------------------------------------

    public void Init(Database.LocationTypes department)
	{
		m_LocationType = department;

		m_ActiveProducts.Clear();
		m_AllBuildings.Clear();

		// Appends one zero per product type without clearing the list first.
		for(int i = 0; i < Database.sProductCount; i++)
		{
			m_ModifiedProducts.Add(0);
		}
	}

	public void Load_Legacy()
	{
		// The count comes from the key "<location>_BuildingCount" and falls back to the database
		// default for this location type.
		int buildingCount = LoadAndSave.LoadValue<int>(m_LocationType.ToString() + "_BuildingCount", Database.Instance.GetDefaultBuildingCount(m_LocationType));

		if (buildingCount < 1) // force there to be at least one building
		{
			buildingCount = 1;
		}

		m_AllBuildings.Clear();
		for (int i = 0; i < buildingCount; ++i)
		{
			// AddNewBuilding also appends a fresh BuildingData entry to the global save game for
			// this location, so a legacy load grows the save data alongside the buildings.
			AddNewBuilding();

			m_AllBuildings[i].Load_Legacy(i);
		}
	}

	public void Save(SaveGame.LocationData locationData)
	{
		// Nothing is written when there are no buildings or no target data; null entries are
		// skipped but keep their index, so building i always saves to position i.
		if (m_AllBuildings == null || m_AllBuildings.Count == 0 || locationData == null)
		{
			return;
		}

		for (int i = 0; i < m_AllBuildings.Count; i++)
		{
			if (m_AllBuildings[i] == null)
			{
				continue;
			}

			m_AllBuildings[i].Save(locationData, i);
		}
	}

	public void Load(SaveGame.LocationData locationData)
	{
		m_AllBuildings.Clear();
		for(int i = 0; i < locationData.buildingData.Count; ++i)
		{
			// CreateBuilding is used instead of AddNewBuilding because the save entries already
			// exist; one building is made per stored entry.
			CreateBuilding();

			m_AllBuildings[i].Load(locationData, i);
		}
	}

    //--------------------------------------------------------------------------------------------------

    public void AddNewBuilding()
    {
		CreateBuilding();

		SaveGame.saveGame.locationData[(int)GetLocationType()].buildingData.Add(new SaveGame.BuildingData());
	}

	//----------------------------------------------

	private void UpdateProductionInfo()
	{
		for (int i = 0; i < m_AllBuildings.Count; i++)
		{
			m_AllBuildings[i].UpdateProductionState();
		}
	}

    //--------------------------------------------------------------------------------------------------

    private void CreateBuilding()
    {
        Building building = gameObject.AddComponent<Building>();
        // The new building's index is the count before it is added, e.g. with two buildings the
        // third gets index 2, matching its list position.
        building.Init(m_LocationType, m_AllBuildings.Count);
        m_AllBuildings.Add(building);
    }

    public Building GetBuilding(int buildingIndex)
    {
        // Out-of-range indices return null rather than throwing.
        if (m_AllBuildings == null || buildingIndex < 0 || buildingIndex >= m_AllBuildings.Count)
            return null;

        return m_AllBuildings[buildingIndex];
    }

    public int GetSlotCount()
    {
		return m_AllBuildings.Count;
    }

	public int GetAutomationCount()
	{
		if (m_AllBuildings == null || m_AllBuildings.Count == 0) 
		{
			return 0;
		}

		int automations = 0;
		for (int i = 0; i < m_AllBuildings.Count; ++i) 
		{
			if (m_AllBuildings [i] == null) 
			{
				continue;
			}
			// Each non-manual building counts as one automation.
			if (m_AllBuildings [i].IsManual () == false) 
			{
				automations++;
			}
		}

		return automations;
	}

	public void UpdateProduction(float deltaTime)
	{
		if (m_ModifiedProducts == null)
		{
			m_ModifiedProducts = new List<int>();
		}

		// A missing or short buffer is rebuilt to one zero per product type before use.
		if (m_ModifiedProducts.Count < Database.sProductCount)
		{
			m_ModifiedProducts.Clear();
			for (int i = 0; i < Database.sProductCount; i++)
			{
				m_ModifiedProducts.Add(0);
			}
		}

		for (int i = 0; i < Database.sProductCount; i++)
		{
			m_ModifiedProducts[i] = 0;
		}

		bool hadAnyModifiedThisFrame = true;

		if (m_AllBuildings != null && m_AllBuildings.Count > 0)
		{
			foreach (Building building in m_AllBuildings)
			{
				if (building == null)
				{
					continue;
				}

				if (!hadAnyModifiedThisFrame && !building.IsManual())
				{
					continue; // skip this building (not a player driven action)
				}

				building.UpdateProduction(deltaTime, this, true, 0);
			}
		}

		{
			// if there is any net change, apply it here
			int modifier = 0;

			for (int i = 0; i < Database.sProductCount; i++)
			{
				modifier = m_ModifiedProducts[i];
				// Only positive totals reach Gameplay, e.g. a buffer value of 3 adds 3 of that
				// product; zero or negative totals are dropped when the buffer is cleared below.
				if (modifier > 0 && Gameplay.Instance != null)
				{
					Gameplay.Instance.AddProduct((Database.Products)i, modifier);
				}
			}

			// zero out the module change amounts
			for (int i = 0; i < Database.sProductCount; i++)
			{
				m_ModifiedProducts[i] = 0;
			}
		}
	}

	public void AddProduct(Database.Products product, int count)
	{
		int iProduct = (int)product;
		// Values outside the buffer are ignored; repeated counts for the same product add up until
		// the tick flushes them.
		if(iProduct < 0 || iProduct >= m_ModifiedProducts.Count)
		{
			return;
		}

		m_ModifiedProducts[iProduct] += count;
	}

    //--------------------------------------------------------------------------------------------------

    public void UpdateProductCount(Database.Products product, int newTotal)
	{
		// Production info is refreshed for all buildings, but only when the product is in
		// m_ActiveProducts.
		if (!m_ActiveProducts.Contains(product))
		{
			return;
		}

		UpdateProductionInfo();
	}

    //--------------------------------------------------------------------------------------------------

    public static void SaveFromCloudString(Database.LocationTypes location, string locationData)
	{
		if (Gameplay.m_Debug_CloudSave)
		{
			Debug.Log("[Cloud Save] Loading location " + location.ToString() + " from cloud save string: " + locationData);
		}

		string value = Gameplay.GetNextStringToSymbol(":", ref locationData);

		if (Gameplay.m_Debug_CloudSave)
		{
			Debug.Log("[Cloud Save] After removing the slot count: " + locationData);
		}

		int buildingCount = 0; // We must know how many slots this location has
		// The first value taken from locationData is parsed as a hexadecimal building count, e.g.
		// "A" gives 10; a failed parse leaves 0, so no buildings are read.
		int.TryParse(value, NumberStyles.HexNumber, null, out buildingCount);
		LoadAndSave.SaveValue<int>(location.ToString() + "_BuildingCount", buildingCount);

		if (Gameplay.m_Debug_CloudSave)
		{
			Debug.Log("[Cloud Save] Loading location " + location.ToString() + " with " + buildingCount + " slots.");
		}

		int total_machineCount = 0;
		for (int i = 0; i < buildingCount; ++i)
		{
			// Each building consumes its own part of locationData through the ref parameter, so
			// buildings must be read in slot order; the machine counts they return are summed.
			total_machineCount += Building.SaveFromCloudString(location, i, ref locationData);
		}

		LoadAndSave.SaveValue<int>(location.ToString() + "_MachineCount", total_machineCount);
	}

	public bool HasProductionErrors()
	{
		if (m_AllBuildings == null || m_AllBuildings.Count == 0)
		{
			return false;
		}

		foreach (Building building in m_AllBuildings)
		{
			if (building == null)
			{
				continue;
			}

			// A single building with an error makes the whole location report errors.
			if (building.GetProductionError() != Building.ProductionError.Nothing)
			{
				return true;
			}
		}

		return false;
	}

	public float GetNetProductionRatio()
	{
		float ret = 0;
		foreach (Building building in m_AllBuildings)
		{
			if (building.IsManual ())
			{
				continue;
			}

			// Manual buildings are left out, so the result is the sum of the automated buildings'
			// ratios.
			ret += building.GetNetProductionRatio();
		}

		return ret;
	}
}
