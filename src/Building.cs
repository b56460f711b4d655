using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One production slot of a location. Location adds it to an inactive object, so it gets no
/// Update of its own; Location.UpdateProduction drives it every frame.
/// A production cycle takes the product's production time. A manual building runs one cycle each
/// time the player works it by hand; a machine starts cycle after cycle by itself until its
/// automation time runs out, and then it is manual again. Ingredients are taken from storage when
/// a cycle ends, and the output goes to the location. The cycle waits while an ingredient is
/// missing or storage is full.
/// </summary>
public class Building : MonoBehaviour
{
	public enum ProductionError
	{
		Nothing,
		NoProduct,
		MissingIngredients
	}

	private Database.LocationTypes	m_LocationType;

	private Database.Products		m_Product			= Database.Products.None;
	private bool					m_IsMachine			= false;
	private float					m_ProductionTimer	= 0f;	// time left in the running cycle, 0 = idle
	private float					m_MachineTimeLeft	= 0f;	// automation seconds left
	private ProductionError			m_ProductionError	= ProductionError.NoProduct;

	//--------------------------------------------------------------------------------------------------

	public void Init(Database.LocationTypes location, int index)
	{
		// The index is the building's place in its location, which Save and Load are given again
		m_LocationType = location;
	}

	public void Save(SaveGame.LocationData locationData, int index)
	{
		SaveGame.BuildingData data = locationData.buildingData[index];
		data.m_Product = m_Product;
		data.m_IsMachine = m_IsMachine;
		data.m_ProductionTimer = m_ProductionTimer;
		data.m_MachineTimeLeft = m_MachineTimeLeft;
	}

	public void Load(SaveGame.LocationData locationData, int index)
	{
		SaveGame.BuildingData data = locationData.buildingData[index];
		m_Product = data.m_Product;
		m_IsMachine = data.m_IsMachine;
		m_ProductionTimer = data.m_ProductionTimer;
		m_MachineTimeLeft = data.m_MachineTimeLeft;
		UpdateProductionState();
	}

	/// <summary>
	/// The old save keeps each building's product, and per location only how many buildings were
	/// machines (the first ones). A converted machine gets a full automation time.
	/// </summary>
	public void Load_Legacy(int index)
	{
		m_Product = (Database.Products)LoadAndSave.LoadValue<int>(GetLegacyKey(m_LocationType, index), (int)Database.Products.None);
		m_IsMachine = index < LoadAndSave.LoadValue<int>(m_LocationType.ToString() + "_MachineCount", 0);
		m_MachineTimeLeft = m_IsMachine ? Database.Instance.GetAutomationDurationInSecs() : 0f;
		m_ProductionTimer = 0f;
		UpdateProductionState();
	}

	/// <summary>
	/// Reads this building's two chars from the old cloud string: the product ('A' + product) and
	/// the machine flag ('1' = machine). Returns 1 for a machine, else 0.
	/// </summary>
	public static int SaveFromCloudString(Database.LocationTypes location, int index, ref string data)
	{
		Database.Products product = Gameplay.GetProductFromCloudSaveID(Gameplay.RemoveSubstring(0, 1, ref data)[0]);
		bool isMachine = Gameplay.RemoveSubstring(0, 1, ref data) == "1";

		LoadAndSave.SaveValue<int>(GetLegacyKey(location, index), (int)product);

		return isMachine ? 1 : 0;
	}

	private static string GetLegacyKey(Database.LocationTypes location, int index)
	{
		return location.ToString() + "_Building_" + index + "_Product";
	}

	//--------------------------------------------------------------------------------------------------

	/// <summary>
	/// Location calls this with (deltaTime, this, true, 0). canProduce false holds the building.
	/// manualWork greater than 0 starts a cycle by hand on an idle manual building (the Location
	/// screen passes 1 and a deltaTime of 0).
	/// </summary>
	public void UpdateProduction(float deltaTime, Location location, bool canProduce, int manualWork)
	{
		if (!canProduce)
		{
			return;
		}

		if (m_IsMachine)
		{
			m_MachineTimeLeft -= deltaTime;
			if (m_MachineTimeLeft <= 0f)
			{
				// Automation is over: the building stops and is manual again
				m_IsMachine = false;
				m_MachineTimeLeft = 0f;
				m_ProductionTimer = 0f;
			}
		}

		// Full storage holds the cycle too, but it is no error of this building: the City's map icon shows it
		UpdateProductionState();
		if (m_ProductionError != ProductionError.Nothing || Gameplay.Instance.IsStorageFull())
		{
			return;
		}

		if (m_ProductionTimer <= 0f)
		{
			if (!m_IsMachine && manualWork <= 0)
			{
				return;
			}
			m_ProductionTimer = GetProductionTime();
		}

		m_ProductionTimer -= deltaTime;
		if (m_ProductionTimer > 0f)
		{
			return;
		}

		// The cycle is done: take the ingredients, hand the output to the location
		List<Database.Products> ingredients = Database.Instance.GetIngredientsForProduct(m_Product);
		List<int> counts = Database.Instance.GetIngredientsCountForProduct(m_Product);
		if (ingredients != null && counts != null)
		{
			for (int i = 0; i < ingredients.Count; i++)
			{
				Gameplay.Instance.AddProduct(ingredients[i], -counts[i]);
			}
		}

		location.AddProduct(m_Product, GetOutputCount());

		// A machine goes straight on with the next cycle, keeping the overshoot
		m_ProductionTimer = m_IsMachine ? m_ProductionTimer + GetProductionTime() : 0f;
	}

	public void UpdateProductionState()
	{
		if (m_Product == Database.Products.None)
		{
			m_ProductionError = ProductionError.NoProduct;
		}
		else if (!Gameplay.Instance.HasIngredientsFroProductInStorage(m_Product))
		{
			m_ProductionError = ProductionError.MissingIngredients;
		}
		else
		{
			m_ProductionError = ProductionError.Nothing;
		}
	}

	public ProductionError GetProductionError()
	{
		return m_ProductionError;
	}

	/// <summary>
	/// Net products per second that this building adds to storage while it runs (output minus the
	/// ingredients it uses), 0 while it cannot produce.
	/// </summary>
	public float GetNetProductionRatio()
	{
		if (m_ProductionError != ProductionError.Nothing)
		{
			return 0f;
		}

		float net = GetOutputCount();
		List<int> counts = Database.Instance.GetIngredientsCountForProduct(m_Product);
		if (counts != null)
		{
			foreach (int count in counts)
			{
				net -= count;
			}
		}

		return net / GetProductionTime();
	}

	// Database applies the ProductionSpeed modifier already
	private float GetProductionTime()
	{
		return Database.Instance.GetProductionTime(m_Product);
	}

	// One product a cycle, plus the flat ProductionOutput upgrade
	private int GetOutputCount()
	{
		return 1 + Gameplay.Instance.m_BoostsAndUpgrades.GetFlatModifier(BoostBase.RewardType.ProductionOutput, m_Product);
	}

	//--------------------------------------------------------------------------------------------------

	public bool IsManual()
	{
		return !m_IsMachine;
	}

	public float GetProductionTimeLeft()
	{
		return m_ProductionTimer;
	}

	public Database.Products GetProduct()
	{
		return m_Product;
	}

	/// <summary>
	/// A new product drops the running cycle (its ingredients were not taken yet).
	/// </summary>
	public void SelectProduct(Database.Products product)
	{
		if (product != m_Product)
		{
			m_Product = product;
			m_ProductionTimer = 0f;
		}
		UpdateProductionState();
	}

	public void MakeMachine()
	{
		m_IsMachine = true;
		m_MachineTimeLeft = Database.Instance.GetAutomationDurationInSecs();
	}

	public string GetRemainingWakeTimeAsString()
	{
		if (!m_IsMachine)
		{
			return string.Empty;
		}

		return Gameplay.FormatTimeString(m_MachineTimeLeft, true);
	}
}
