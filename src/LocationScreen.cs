using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Screen of one production location (GameWorld.m_SelectedLocation): one entry per building,
/// where the player opens the building's info window or works it by hand, plus "refresh all" and
/// the button that adds a building.
/// </summary>
public class LocationScreen : GameScreen
{
	/// <summary>
	/// One building's row: its product and state, the button that opens the building and the one
	/// that works it by hand.
	/// </summary>
	public class BuildingEntry : MonoBehaviour
	{
		public UISprite		m_ProductSprite;
		public UILabel		m_ProductLabel;
		public UILabel		m_StateLabel;
		public UIButton		m_ArrowTarget_EnterBuilding;
		public UIButton		m_ArrowTarget_ManualProduction;
	}

	public TweenAlpha			m_FadeOutTween;

	public UILabel				m_LocationStatsLabel;
	public UIGrid				m_BuildingGrid;
	public UIButton				m_RefreshAllButton;

	public List<BuildingEntry>	m_AllBuildings	= new List<BuildingEntry>();

	private Database.LocationTypes	m_LocationType;
	private Location				m_Location;
	private AddBuildingButton		m_AddBuildingButton;
	private float					m_UpdateTimer	= 0f;

	public override void Start()
	{
		base.Start();

		if(ScreenSystem.GetUIRoot() == null)
		{
			return;
		}

		m_LocationType	= GameWorld.m_SelectedLocation;
		m_Location		= Gameplay.Instance.GetLocation(m_LocationType);

		ScreenSystem.ShowTopAndBottomMenu(true);
		GameWorld.Show(false);
		ScreenSystem.ShowBackground(true);
		BottomMenu.SetScreenName(Database.GetLocationName(m_LocationType));

		EventDelegate.Add(m_RefreshAllButton.onClick, OnRefreshAll);

		GameObject go = NGUITools.AddChild(gameObject, null);
		go.name = "AddBuildingButton";
		m_AddBuildingButton = go.AddComponent<AddBuildingButton>();
		m_AddBuildingButton.m_NoMoneyTweenJiggle.enabled = false;
		EventDelegate.Add(m_AddBuildingButton.m_BuyButton.onClick, m_AddBuildingButton.AddBuilding);
		m_AddBuildingButton.Init(BuyBuilding, m_LocationType);

		UpdateBuildingList();

		// The tips look at m_AllBuildings[0], so the entries must exist by now
		TipsManagement.Instance.LocationScreenOpened(m_LocationType);
	}

	private void Update()
	{
		// The state labels show running times, so they are refreshed a few times a second
		m_UpdateTimer -= Time.deltaTime;
		if(m_UpdateTimer < 0f)
		{
			m_UpdateTimer = 0.25f;
			UpdateProductionInfo();
		}
	}

	public Database.LocationTypes GetLocationType()
	{
		return m_LocationType;
	}

	public void GoToNextScreen()
	{
		ScreenSystem.SwitchToScreen(ScreenSystem.ScreenId.MapView, null);
	}

	public override void OnBack()
	{
		ScreenSystem.CloseOpenWindows();

		m_FadeOutTween.ResetToBeginning();
		m_FadeOutTween.PlayForward();

		GameWorld.Show(true);
	}

	//--------------------------------------------------------------------------------------------------
	// Taps

	public void OnEnterBuilding(int index)
	{
		ScreenSystem.ShowBuildingInfoWindow(true, m_Location, m_Location.GetBuilding(index));
	}

	public void OnWorkBuilding(int index)
	{
		Building building = m_Location.GetBuilding(index);
		if(!building.IsManual())
		{
			return;
		}

		WorkByHand(building);
		TipsManagement.Instance.ManualWorkDone(m_LocationType);
		UpdateProductionInfo();
	}

	public void OnRefreshAll()
	{
		if(!Gameplay.Instance.HasRefreshAllUnlockedForLocation(m_LocationType))
		{
			ScreenSystem.ShowRefreshAllInfoWindow(true);
			return;
		}

		for(int i = 0; i < m_Location.GetSlotCount(); i++)
		{
			Building building = m_Location.GetBuilding(i);
			if(building.IsManual())
			{
				WorkByHand(building);
			}
		}
		TipsManagement.Instance.ManualWorkDone(m_LocationType);
		UpdateProductionInfo();
	}

	// Starts one production cycle on an idle manual building; the frame loop runs it
	private void WorkByHand(Building building)
	{
		building.UpdateProduction(0f, m_Location, true, 1);
	}

	// AddBuildingButton calls this once the player can pay for the building
	private void BuyBuilding()
	{
		Gameplay.Instance.BuyBuilding(m_LocationType);
		UpdateBuildingList();
	}

	//--------------------------------------------------------------------------------------------------
	// Display

	/// <summary>
	/// Adds an entry for each building that has none yet (buildings are never removed).
	/// </summary>
	private void UpdateBuildingList()
	{
		for(int i = m_AllBuildings.Count; i < m_Location.GetSlotCount(); i++)
		{
			GameObject go = NGUITools.AddChild(m_BuildingGrid.gameObject, null);
			go.name = "Building_" + i;
			BuildingEntry entry = go.AddComponent<BuildingEntry>();

			int index = i;
			EventDelegate.Add(entry.m_ArrowTarget_EnterBuilding.onClick, () => OnEnterBuilding(index));
			EventDelegate.Add(entry.m_ArrowTarget_ManualProduction.onClick, () => OnWorkBuilding(index));

			m_AllBuildings.Add(entry);
		}

		m_BuildingGrid.Reposition();
		UpdateProductionInfo();
	}

	public void UpdateLocationStats()
	{
		UpdateProductionInfo();
	}

	/// <summary>
	/// Refreshes the stats and every entry. Also the receiver of BuildingInfoWindow.Close's
	/// broadcast.
	/// </summary>
	public void UpdateProductionInfo()
	{
		m_LocationStatsLabel.text = Localization.Get("Location_Stats_XX_YY")
			.Replace("XX", m_Location.GetSlotCount().ToString("0"))
			.Replace("YY", m_Location.GetAutomationCount().ToString("0"));

		for(int i = 0; i < m_AllBuildings.Count; i++)
		{
			Building building = m_Location.GetBuilding(i);
			BuildingEntry entry = m_AllBuildings[i];
			Database.Products product = building.GetProduct();

			if(product == Database.Products.None)
			{
				entry.m_ProductSprite.spriteName = string.Empty;
				entry.m_ProductLabel.text = Localization.Get("Building_ChooseProduct");
			}
			else
			{
				entry.m_ProductSprite.spriteName = Database.Instance.GetProductSpriteName(product);
				entry.m_ProductLabel.text = Database.Instance.GetProductName(product);
			}

			entry.m_StateLabel.text = GetStateText(building);
			NGUITools.SetActive(entry.m_ArrowTarget_ManualProduction.gameObject, building.IsManual());
		}
	}

	private string GetStateText(Building building)
	{
		switch(building.GetProductionError())
		{
			case Building.ProductionError.NoProduct:
				return string.Empty;
			case Building.ProductionError.MissingIngredients:
				return Localization.Get("Building_MissingIngredients");
		}

		if(Gameplay.Instance.IsStorageFull())
		{
			return Localization.Get("Building_StorageFull");
		}

		if(!building.IsManual())
		{
			return Localization.Get("Automated_Building") + " " + building.GetRemainingWakeTimeAsString();
		}

		if(building.GetProductionTimeLeft() > 0f)
		{
			return Localization.Get("Building_Working") + " " + Gameplay.FormatTimeString(building.GetProductionTimeLeft(), true);
		}

		return Localization.Get("Building_TapToWork");
	}
}
