/*
 * Runs a guided tutorial and a set of one-off hints. Flags record which hints have been shown and
 * are copied to and from `saveGame.tutorialData` through `Load` and `Save`. The current tutorial
 * step is held in three fields: tutorial id, screen and arrow target. Screen callbacks (location
 * opened, building window opened or closed, product selected, product sold, building automated,
 * boost used) advance that step and place a help arrow. `Update` polls every few seconds for hints
 * that depend on game state and for queued hints. Every hint goes through `CanShowTip`, so only
 * one window or pending tutorial is active at a time.
 */
using System.Collections.Generic;
using UnityEngine;

public class TipsManagement : MonoBehaviour
{
	/// <summary>
	/// Set in `Awake`, so the most recent component to wake becomes the instance; `GotoWorldMap`
	/// calls through it.
	/// </summary>
	public static TipsManagement Instance = null;

	/// <summary>
	/// One-shot flags that are saved with the game; once a flag is true, the hint it guards is not
	/// offered again. `m_HasTriedBoosts` and `m_HasAutomatedBuildings` are set both when their hint
	/// fires and when the player performs the action.
	/// </summary>
	private bool m_FirstGameEver_Shown;
	private bool m_HasTriedBoosts;
	private bool m_HasAutomatedBuildings;
	private bool m_MarketHallTip_Shown;
	private bool m_HasSoldSomething;
	private bool m_TimeToClaimQuests_Shown;	
	private bool m_HowToHarvest_Shown;
	private bool m_CastleScreen_Shown;
	private bool m_UpgradesScreen_Shown;
	private bool m_Princess_Shown;
	private bool m_Homestead_Shown;

	/// <summary>
	/// Event that releases a queued tip. `None` means the periodic check in `Update` releases it;
	/// the other values are matched by `LocationEntered` and `ManualWorkDone`.
	/// </summary>
	[System.Serializable]
	public enum TipQueueAction
	{
		None,
		EnterDepartment,
		ManualWork,
	};

	/// <summary>
	/// A queued hint whose text is already localized. It is serializable because the queue list is
	/// stored in the save data.
	/// </summary>
	[System.Serializable]
	public class SQueuedTip
	{
		public TipQueueAction m_Action = TipQueueAction.None;
		public string m_TipText = string.Empty;
	};

	/// <summary>
	/// Together these three fields describe the active tutorial step. `ShowHelpArrow` with
	/// `setValues`, the event handlers and `RemoveHelpArrow` change them. They are saved as ints.
	/// </summary>
	private ScreenSystem.ScreenId m_CurrentHelpArrowScreen = ScreenSystem.ScreenId.None;
	private TutorialWindow.EHelpArrowTargetId m_CurrentHelpArrowTarget = TutorialWindow.EHelpArrowTargetId.None;
	private TutorialWindow.ETutorialID m_CurrentHelpArrowTutorialId = TutorialWindow.ETutorialID.None;

	/// <summary>
	/// Tutorial window waiting to open. `m_Blocked` is true from `ShowTip_New` until
	/// `ShowTip_Delayed` runs, and while it is true `CanShowTip` refuses every other hint.
	/// </summary>
	private TutorialWindow.ETutorialID m_NextTipID = TutorialWindow.ETutorialID.None;
	private bool m_Blocked = false;

	/// <summary>
	/// Countdown in seconds until the next poll in `Update`; it is reset to `m_RecheckDuration`
	/// after each poll.
	/// </summary>
	private float m_RecheckTimer = -1f;
	private float m_RecheckDuration = 5f;

	/// <summary>
	/// Pending text for `ShowNextTip`. It is kept in fields because `Invoke` by method name cannot
	/// pass arguments.
	/// </summary>
	private string m_NextHeading = string.Empty;
	private string m_NextHint = string.Empty;

	private List<SQueuedTip> m_QueuedTips = new List<SQueuedTip>();


	private void Awake()
	{
		Instance = this;
		// Delays the first poll by one full period after start-up.
		m_RecheckTimer = m_RecheckDuration;
	}


	/// <summary>
	/// Only the unclaimed-quests flag is cleared, so that hint can appear again in a new game;
	/// every other flag and the tutorial step stay as they are.
	/// </summary>
	public void OnResetGame()
	{
		m_TimeToClaimQuests_Shown = false;
	}


	/// <summary>
	/// Restores the flags and casts the stored ints back to their enums. The queue takes the list
	/// reference from the save data, so from then on both refer to the same list object.
	/// </summary>
	public void Load(ref SaveGame saveGame)
	{
		m_FirstGameEver_Shown = saveGame.tutorialData.m_FirstGameEver_Shown;
		m_HasTriedBoosts = saveGame.tutorialData.m_HasTriedBoosts;
		m_HasAutomatedBuildings = saveGame.tutorialData.m_HasAutomatedBuildings;
		m_MarketHallTip_Shown = saveGame.tutorialData.m_MarketHallTip_Shown;
		m_HasSoldSomething = saveGame.tutorialData.m_HasSoldSomething;
		m_TimeToClaimQuests_Shown = saveGame.tutorialData.m_TimeToClaimQuests_Shown;
		m_HowToHarvest_Shown = saveGame.tutorialData.m_HowToHarvest_Shown;
		m_CastleScreen_Shown = saveGame.tutorialData.m_CastleScreen_Shown;
		m_UpgradesScreen_Shown = saveGame.tutorialData.m_UpgradesScreen_Shown;
		m_Princess_Shown = saveGame.tutorialData.m_Princess_Shown;
		m_Homestead_Shown = saveGame.tutorialData.m_Homestead_Shown;

		m_CurrentHelpArrowTutorialId = (TutorialWindow.ETutorialID)saveGame.tutorialData.m_CurrentHelpArrowTutorialId;
		m_CurrentHelpArrowScreen = (ScreenSystem.ScreenId)saveGame.tutorialData.m_CurrentHelpArrowScreen;
		m_CurrentHelpArrowTarget = (TutorialWindow.EHelpArrowTargetId)saveGame.tutorialData.m_CurrentHelpArrowTarget;

		m_QueuedTips = saveGame.tutorialData.m_QueuedTips;
	}


	/// <summary>
	/// Mirror of `Load`: enums are written as ints, and the queue list is stored by reference.
	/// </summary>
	public void Save(ref SaveGame saveGame)
	{
		saveGame.tutorialData.m_FirstGameEver_Shown = m_FirstGameEver_Shown;
		saveGame.tutorialData.m_HasTriedBoosts = m_HasTriedBoosts;
		saveGame.tutorialData.m_HasAutomatedBuildings = m_HasAutomatedBuildings;
		saveGame.tutorialData.m_MarketHallTip_Shown = m_MarketHallTip_Shown;
		saveGame.tutorialData.m_HasSoldSomething = m_HasSoldSomething;
		saveGame.tutorialData.m_TimeToClaimQuests_Shown = m_TimeToClaimQuests_Shown;
		saveGame.tutorialData.m_HowToHarvest_Shown = m_HowToHarvest_Shown;
		saveGame.tutorialData.m_CastleScreen_Shown = m_CastleScreen_Shown;
		saveGame.tutorialData.m_UpgradesScreen_Shown = m_UpgradesScreen_Shown;
		saveGame.tutorialData.m_Princess_Shown = m_Princess_Shown;
		saveGame.tutorialData.m_Homestead_Shown = m_Homestead_Shown;

		saveGame.tutorialData.m_CurrentHelpArrowTutorialId = (int)m_CurrentHelpArrowTutorialId;
		saveGame.tutorialData.m_CurrentHelpArrowScreen = (int)m_CurrentHelpArrowScreen;
		saveGame.tutorialData.m_CurrentHelpArrowTarget = (int)m_CurrentHelpArrowTarget;

		saveGame.tutorialData.m_QueuedTips = m_QueuedTips;
	}


	/// <summary>
	/// Marks every hint as seen, ends any tutorial step and empties the queue. `Save` must run
	/// before `tutorialData.Save()` so that the persisted data holds these new values.
	/// </summary>
	public void SaveAllTipsAsDone()
	{
		m_FirstGameEver_Shown = true;
		m_HasTriedBoosts = true;
		m_HasAutomatedBuildings = true;
		m_MarketHallTip_Shown = true;
		m_HasSoldSomething = true;
		m_TimeToClaimQuests_Shown = true;
		m_HowToHarvest_Shown = true;
		m_CastleScreen_Shown = true;
		m_UpgradesScreen_Shown = true;
		m_Princess_Shown = true;
		m_Homestead_Shown = true;

		m_CurrentHelpArrowTutorialId = TutorialWindow.ETutorialID.None;
		m_CurrentHelpArrowScreen = ScreenSystem.ScreenId.None;
		m_CurrentHelpArrowTarget = TutorialWindow.EHelpArrowTargetId.None;

		m_QueuedTips.Clear();

		Save(ref SaveGame.saveGame);
		SaveGame.saveGame.tutorialData.Save();
	}


	/// <summary>
	/// Persists `SaveGame.saveGame.tutorialData` as it stands, without calling `Save` first.
	/// </summary>
	public void QuickSave()
	{
		SaveGame.saveGame.tutorialData.Save();
	}


	/// <summary>
	/// The first-sell step points at the back button without changing the step (`setValues` false).
	/// The boosts step anchors the arrow widget to the first boost button; setting all four anchors
	/// to the target makes the arrow follow that button's rectangle.
	/// </summary>
	public void OnCastleEntered(QuestsScreen castle)
	{
		if(m_CurrentHelpArrowTutorialId == TutorialWindow.ETutorialID.Tut_04_FirstSell)
		{
			ShowHelpArrow(ScreenSystem.ScreenId.Location, TutorialWindow.EHelpArrowTargetId.BackButton, TutorialWindow.ETutorialID.Tut_04_FirstSell, false);
			return;
		}

		if(m_CurrentHelpArrowTutorialId == TutorialWindow.ETutorialID.Tut_06_Boosts)
		{
			Transform target = castle.m_ArrowTarget_FirstBoostButton;
			UIWidget widget = ScreenSystem.ShowHelpArrow(true, Vector2.zero, -90f, target.gameObject).GetComponent<UIWidget>();
			widget.leftAnchor.target = target;
			widget.rightAnchor.target = target;
			widget.topAnchor.target = target;
			widget.bottomAnchor.target = target;
			return;
		}
	}


	/// <summary>
	/// After the first sale, this only clears an arrow left over from the first-sell step. Before
	/// the first sale, it acts only during that step and only when `GetStorageUsage()` is above 1.
	/// It then opens the tutorial window after its delay and points at the slider of the first
	/// product button, which assumes the market has at least one button.
	/// </summary>
	public void OnMarketEntered(MarketScreen market)
	{
		if(m_HasSoldSomething)
		{
			if(m_CurrentHelpArrowTutorialId == TutorialWindow.ETutorialID.Tut_04_FirstSell)
			{
				RemoveHelpArrow();
			}

			return;
		}

		if(m_CurrentHelpArrowTutorialId == TutorialWindow.ETutorialID.Tut_04_FirstSell && Gameplay.Instance.GetStorageUsage() > 1f)
		{
			ShowTip_New(TutorialWindow.ETutorialID.Tut_04_FirstSell);

			Transform target = market.m_AllProductButtons[0].m_ArrowTargetSlider;
			UIWidget widget = ScreenSystem.ShowHelpArrow(true, Vector2.zero, -90f, target.gameObject).GetComponent<UIWidget>();
			widget.leftAnchor.target = target;
			widget.rightAnchor.target = target;
			widget.topAnchor.target = target;
			widget.bottomAnchor.target = target;
			return;
		}
		else
		{
			return;
		}
	}


	/// <summary>
	/// Entering the boosts screen ends the boosts step by clearing the arrow state.
	/// </summary>
	public void OnBoostsScreenOpened()
	{
		if(m_CurrentHelpArrowTutorialId == TutorialWindow.ETutorialID.Tut_06_Boosts)
		{
			RemoveHelpArrow();
		}
	}


	/// <summary>
	/// Both checks apply only to the lumberyard and need a matching target as well as a matching
	/// step. `LocationScreenOpened` sets `LumberyardFirstProduct` for step 2. Step 5 gets
	/// `LumberyardBuildingInfoAutomateButton` from `LocationScreenOpened` or `Check_BuyWorkerTip`.
	/// </summary>
	public void OnBuildingInfoWindowOpened(BuildingInfoWindow window, Database.LocationTypes location)
	{
		
		if(m_CurrentHelpArrowTutorialId == TutorialWindow.ETutorialID.Tut_02_SelectLogs && location == Database.LocationTypes.Lumberyard && m_CurrentHelpArrowTarget == TutorialWindow.EHelpArrowTargetId.LumberyardFirstProduct)
		{
			Transform target = window.m_ArrowTarget_FirstProduct;

			UIWidget widget = ScreenSystem.ShowHelpArrow(true, Vector2.zero, -90f, target.gameObject).GetComponent<UIWidget>();
			widget.leftAnchor.target = target;
			widget.rightAnchor.target = target;
			widget.topAnchor.target = target;
			widget.bottomAnchor.target = target;
		}

		if(m_CurrentHelpArrowTutorialId == TutorialWindow.ETutorialID.Tut_05_Automate && location == Database.LocationTypes.Lumberyard && m_CurrentHelpArrowTarget == TutorialWindow.EHelpArrowTargetId.LumberyardBuildingInfoAutomateButton)
		{
			Transform target = window.m_ArrowTarget_Automate;

			UIWidget widget = ScreenSystem.ShowHelpArrow(true, Vector2.zero, 90f, target.gameObject).GetComponent<UIWidget>();
			widget.leftAnchor.target = target;
			widget.rightAnchor.target = target;
			widget.topAnchor.target = target;
			widget.bottomAnchor.target = target;
		}
	}


	/// <summary>
	/// Within step 2, the target moves from the first product to the OK button. Closing the window
	/// then matches the check in `OnBuildingInfoWindowClosed`.
	/// </summary>
	public void OnProductSelected(BuildingInfoWindow window, Database.LocationTypes location, Database.Products product)
	{
		if(m_CurrentHelpArrowTutorialId == TutorialWindow.ETutorialID.Tut_02_SelectLogs && location == Database.LocationTypes.Lumberyard && m_CurrentHelpArrowTarget == TutorialWindow.EHelpArrowTargetId.LumberyardFirstProduct)
		{
			m_CurrentHelpArrowTarget = TutorialWindow.EHelpArrowTargetId.LumberyardBuildingInfoOKButton;

			Transform target = window.m_ArrowTarget_OKButton;

			UIWidget widget = ScreenSystem.ShowHelpArrow(true, Vector2.zero, 35f, target.gameObject).GetComponent<UIWidget>();
			widget.leftAnchor.target = target;
			widget.rightAnchor.target = target;
			widget.topAnchor.target = target;
			widget.bottomAnchor.target = target;
		}
	}


	/// <summary>
	/// `RemoveHelpArrow` resets all three state fields to `None`, so the step 3 values must be
	/// assigned after it. `LocationScreenOpened` then runs on every close, so the location screen
	/// redraws the arrow for whatever step is now current.
	/// </summary>
	public void OnBuildingInfoWindowClosed(Database.LocationTypes location)
	{
		if(m_CurrentHelpArrowTutorialId == TutorialWindow.ETutorialID.Tut_02_SelectLogs && location == Database.LocationTypes.Lumberyard && m_CurrentHelpArrowTarget == TutorialWindow.EHelpArrowTargetId.LumberyardBuildingInfoOKButton)
		{
			RemoveHelpArrow();

			m_CurrentHelpArrowTarget = TutorialWindow.EHelpArrowTargetId.LumberyardFirstBuildingManualButton;
			m_CurrentHelpArrowTutorialId = TutorialWindow.ETutorialID.Tut_03_ManualProduction;
			m_CurrentHelpArrowScreen = ScreenSystem.ScreenId.Location;

			ShowTip_New(TutorialWindow.ETutorialID.Tut_03_ManualProduction);
		}

		LocationScreenOpened(location);
	}


	/// <summary>
	/// The step 1 branch moves to step 2 and does not return. The same call then falls into the
	/// `Location` block and points at the first building. For example: step 1 at the lumberyard
	/// becomes step 2 with target first product, and the arrow is drawn on the first building's
	/// enter target.
	/// </summary>
	public void LocationScreenOpened(Database.LocationTypes location)
	{
		if(m_CurrentHelpArrowTutorialId == TutorialWindow.ETutorialID.Tut_01_WorldMap && location == Database.LocationTypes.Lumberyard)
		{
			RemoveHelpArrow();

			m_CurrentHelpArrowTarget = TutorialWindow.EHelpArrowTargetId.LumberyardFirstProduct;
			m_CurrentHelpArrowTutorialId = TutorialWindow.ETutorialID.Tut_02_SelectLogs;
			m_CurrentHelpArrowScreen = ScreenSystem.ScreenId.Location;
		}

		if(m_CurrentHelpArrowScreen == ScreenSystem.ScreenId.Location)
		{
			if(m_CurrentHelpArrowTutorialId == TutorialWindow.ETutorialID.Tut_02_SelectLogs && location == Database.LocationTypes.Lumberyard)
			{
				ShowHelpArrow(ScreenSystem.ScreenId.Location, TutorialWindow.EHelpArrowTargetId.LumberyardFirstBuilding, TutorialWindow.ETutorialID.Tut_02_SelectLogs, false);
			}

			if(m_CurrentHelpArrowTutorialId == TutorialWindow.ETutorialID.Tut_03_ManualProduction && location == Database.LocationTypes.Lumberyard)
			{
				ShowHelpArrow(ScreenSystem.ScreenId.Location, TutorialWindow.EHelpArrowTargetId.LumberyardFirstBuildingManualButton, TutorialWindow.ETutorialID.Tut_03_ManualProduction, false);
			}

			// `ShowHelpArrow` with `setValues` true overwrites the target with
			// `LumberyardFirstBuilding`. The next line sets the target back to the automate button
			// so that `OnBuildingInfoWindowOpened` matches when the building is opened.
			if(m_CurrentHelpArrowTutorialId == TutorialWindow.ETutorialID.Tut_05_Automate && location == Database.LocationTypes.Lumberyard)
			{
				ShowTip_New(TutorialWindow.ETutorialID.Tut_05_Automate);
				ShowHelpArrow(ScreenSystem.ScreenId.Location, TutorialWindow.EHelpArrowTargetId.LumberyardFirstBuilding, TutorialWindow.ETutorialID.Tut_05_Automate, true);
				m_CurrentHelpArrowTarget = TutorialWindow.EHelpArrowTargetId.LumberyardBuildingInfoAutomateButton;
			}

			// Step 7 is finished on the first lumberyard visit after automation: the state is
			// cleared and the speed-up hint is shown once.
			if(m_CurrentHelpArrowTutorialId == TutorialWindow.ETutorialID.Tut_07_SpeedUpAutomation && location == Database.LocationTypes.Lumberyard)
			{
				RemoveHelpArrow();
				ShowTip(Localization.Get("Tut_Hint"), Localization.Get("Hint_SpeedUp_Automated"), 0.5f);
			}
		}

		// The first-sell step shows the back-button arrow at any location, because the market is
		// reached from elsewhere.
		if(m_CurrentHelpArrowTutorialId == TutorialWindow.ETutorialID.Tut_04_FirstSell)
		{
			ShowHelpArrow(ScreenSystem.ScreenId.Location, TutorialWindow.EHelpArrowTargetId.BackButton, TutorialWindow.ETutorialID.Tut_04_FirstSell, false);
		}
	}
	

	/// <summary>
	/// The `department` argument holds a single value, so at most one first-visit hint matches per
	/// call. Each flag is set before its hint is shown. The castle hint waits until no tutorial
	/// step is active.
	/// </summary>
	public void LocationEntered(Database.LocationTypes department)
	{
		if(CanShowTip() == false)
			return;

		if(!m_HowToHarvest_Shown && department == Database.LocationTypes.Lumberyard)
		{
			m_HowToHarvest_Shown = true;
			ShowTip_New(TutorialWindow.ETutorialID.Tut_02_SelectLogs);
		}
		if(!m_CastleScreen_Shown && department == Database.LocationTypes.Castle && m_CurrentHelpArrowTutorialId == TutorialWindow.ETutorialID.None)
		{
			m_CastleScreen_Shown = true;
			ShowTip(Localization.Get("Tut_Hint"), Localization.Get("Hint_Castle"), 0.5f);
		}
		if(!m_Homestead_Shown && department == Database.LocationTypes.Homestead)
		{
			m_Homestead_Shown = true;
			ShowTip(Localization.Get("Tut_Hint"), Localization.Get("Hint_Homestead"), 1f);
		}
		if(!m_Princess_Shown && department == Database.LocationTypes.Princess)
		{
			m_Princess_Shown = true;
			ShowTip(Localization.Get("Tut_Hint"), Localization.Get("Hint_Princess"), 0.5f);
		}

		// `Check_QueuedTips` runs `CanShowTip` again, so a hint started above can hold back a
		// queued one until a later visit.
		Check_QueuedTips(TipQueueAction.EnterDepartment);
	}


	/// <summary>
	/// During step 1, buying the lumberyard announces an instruction through the accessibility
	/// manager.
	/// </summary>
	public void OnBuyLocation(Database.LocationTypes department)
	{
		if(department == Database.LocationTypes.Lumberyard && m_CurrentHelpArrowTutorialId == TutorialWindow.ETutorialID.Tut_01_WorldMap)
		{
			UAP_AccessibilityManager.Say(Localization.Get("Accessibility_LumberyardInstruction"));
		}
	}


	/// <summary>
	/// Buying a building can start the boosts step once the lumberyard has enough slots.
	/// </summary>
	public void OnBuyBuilding(Database.LocationTypes department)
	{
		Check_UseBoostsTip();
	}


	public void UpgradesScreenEntered()
	{
		if(CanShowTip() == false)
			return;

		if(!m_UpgradesScreen_Shown)
		{
			m_UpgradesScreen_Shown = true;
			ShowTip(Localization.Get("Tut_Hint"), Localization.Get("Hint_Upgrades"), 0.5f);
		}
	}


	/// <summary>
	/// Releases tips queued for manual work, such as the quick-boosts hint queued by
	/// `Check_UseBoostsTip`.
	/// </summary>
	public void ManualWorkDone(Database.LocationTypes department)
	{
		Check_QueuedTips(TipQueueAction.ManualWork);
	}


	/// <summary>
	/// The timer does not count down while the main menu is shown. Each poll tries the checks in
	/// priority order and stops at the first that returns true, so at most one hint starts per
	/// period. For example, `Check_UnclaimedQuestsTip` only queues its text; the next poll,
	/// `m_RecheckDuration` seconds later, shows it through `Check_QueuedTips(None)`.
	/// </summary>
	private void Update()
	{
		if(Gameplay.Instance.IsInMainMenu())
			return;

		if(m_RecheckTimer > 0f)
		{
			m_RecheckTimer -= Time.deltaTime;
			return;
		}

		// The timer is reset before the checks, so an early return still waits a full period
		// before the next poll.
		m_RecheckTimer = m_RecheckDuration;

		if(Check_QueuedTips(TipQueueAction.None))
			return;

		if(Check_MarketHallTip())
			return;

		if(Check_UnclaimedQuestsTip())
			return;

		if(Check_BuyWorkerTip())
			return;
	}


	/// <summary>
	/// Shows the first entry whose action matches, in the order entries were queued, and removes it
	/// from the list. One entry is shown per call. The method returns false when the list is empty,
	/// when nothing matches, or when tips are blocked.
	/// </summary>
	private bool Check_QueuedTips(TipQueueAction action)
	{
		if(CanShowTip() == false)
			return false;

		if(m_QueuedTips.Count > 0)
		{
			for(int i = 0 ; i < m_QueuedTips.Count ; i++)
			{
				if(m_QueuedTips[i].m_Action == action)
				{
					ShowTip(Localization.Get("Tut_Hint"), m_QueuedTips[i].m_TipText, 0.5f);
					m_QueuedTips.RemoveAt(i);
					return true;
				}
			}
		}

		return false;
	}


	/// <summary>
	/// The text is localized when it is queued, so the save data holds the localized string.
	/// </summary>
	private void QueueTip(TipQueueAction action, string tipText)
	{
		SQueuedTip tip = new SQueuedTip();
		tip.m_Action = action;
		tip.m_TipText = tipText;
		m_QueuedTips.Add(tip);
	}
	
	
	/// <summary>
	/// Fires once there are at least 3 unclaimed quests. It queues the hint instead of showing it,
	/// and still returns true so that `Update` stops for this period.
	/// </summary>
	private bool Check_UnclaimedQuestsTip()
	{
		if(CanShowTip() == false)
			return false;

		if(m_TimeToClaimQuests_Shown)
			return false;

		if(Database.Instance.GetUnclaimedQuestCount() >= 3)
		{
			m_TimeToClaimQuests_Shown = true;
			QueueTip(TipQueueAction.None, Localization.Get("Hint_Unclaimed_Quests"));
			return true;
		}

		return false;
	}


	/// <summary>
	/// Fires once at 10 or more logs in storage and starts the first-sell step, whose destination
	/// is the market. The arrow then depends on the current screen. A location screen gets the
	/// back-button arrow. The map view goes through `GotoWorldMap`, which points at the city button
	/// for step 4. The stored screen is `Market`, so the `MapView` branch of `GotoWorldMap` does
	/// not fire.
	/// </summary>
	private bool Check_MarketHallTip()
	{
		if(CanShowTip() == false)
			return false;

		if(m_MarketHallTip_Shown)
			return false;

		if(Gameplay.Instance != null && Gameplay.Instance.GetProductCountInStorage(Database.Products.Logs) >= 10f)
		{
			m_MarketHallTip_Shown = true;

			if(m_CurrentHelpArrowTutorialId == TutorialWindow.ETutorialID.Tut_03_ManualProduction)
			{
				RemoveHelpArrow();
			}

			ShowTip(Localization.Get("Tut_Hint"), Localization.Get("Hint_FirstSell"), 0.5f);

			m_CurrentHelpArrowTutorialId = TutorialWindow.ETutorialID.Tut_04_FirstSell;
			m_CurrentHelpArrowScreen = ScreenSystem.ScreenId.Market;
			m_CurrentHelpArrowTarget = TutorialWindow.EHelpArrowTargetId.Market;

			GameObject currentScreen = ScreenSystem.GetCurrentScreen();
			if(currentScreen != null)
			{
				if(currentScreen.GetComponent<LocationScreen>() != null)
				{
					ShowHelpArrow(ScreenSystem.ScreenId.Location, TutorialWindow.EHelpArrowTargetId.BackButton, TutorialWindow.ETutorialID.Tut_04_FirstSell, false);
				}
				else if(currentScreen.GetComponent<MapViewScreen>() != null)
				{
					GotoWorldMap();
				}
			}

			return true;
		}

		return false;
	}


	/// <summary>
	/// Requires all of the following: no automation yet, the lumberyard owned, at least one sale,
	/// and money that covers the lumberyard automation price. Step 5 is stored without drawing an
	/// arrow. The arrow appears through `GotoWorldMap` or `LocationScreenOpened` when the player
	/// next reaches those screens.
	/// </summary>
	private bool Check_BuyWorkerTip()
	{
		if(m_HasAutomatedBuildings)
			return false;

		if(CanShowTip() == false)
			return false;

		if(Gameplay.Instance.OwnsLocation(Database.LocationTypes.Lumberyard) == false)
			return false;

		if(m_HasSoldSomething == false)
			return false;

		if(Gameplay.Instance.GetMoney() >= Database.Instance.GetAutomationPrice(Database.LocationTypes.Lumberyard))
		{
			m_HasAutomatedBuildings = true;
			ShowTip(Localization.Get("Tut_Hint"), Localization.Get("Hint_Automate"), 0.5f);

			m_CurrentHelpArrowTutorialId = TutorialWindow.ETutorialID.Tut_05_Automate;
			m_CurrentHelpArrowScreen = ScreenSystem.ScreenId.Location;
			m_CurrentHelpArrowTarget = TutorialWindow.EHelpArrowTargetId.LumberyardBuildingInfoAutomateButton;

			return true;
		}

		return false;
	}


	/// <summary>
	/// Not gated by `CanShowTip`, because it only queues its text. It fires once the lumberyard has
	/// 2 or more slots. The quick-boosts hint waits for the next manual work. Step 6 is then set,
	/// and `GotoWorldMap` points at the castle.
	/// </summary>
	private bool Check_UseBoostsTip()
	{
		if(m_HasTriedBoosts)
			return false;

		if(Gameplay.Instance.GetSlotCountForLocation(Database.LocationTypes.Lumberyard) >= 2)
		{
			m_HasTriedBoosts = true;
			QueueTip(TipQueueAction.ManualWork, Localization.Get("Hint_QuickBoosts"));

			m_CurrentHelpArrowTutorialId = TutorialWindow.ETutorialID.Tut_06_Boosts;
			m_CurrentHelpArrowTarget = TutorialWindow.EHelpArrowTargetId.CastleBoostButton;
			m_CurrentHelpArrowScreen = ScreenSystem.ScreenId.Quests;

			GotoWorldMap();

			return true;
		}

		return false;
	}


	/// <summary>
	/// Marks automation as done even without the tip. From step 5 it moves to step 7, so the next
	/// lumberyard screen shows the speed-up hint.
	/// </summary>
	public void OnBuildingAutomated()
	{
		m_HasAutomatedBuildings = true;

		if(m_CurrentHelpArrowTutorialId == TutorialWindow.ETutorialID.Tut_05_Automate)
		{
			RemoveHelpArrow();
			m_CurrentHelpArrowTutorialId = TutorialWindow.ETutorialID.Tut_07_SpeedUpAutomation;
			m_CurrentHelpArrowTarget = TutorialWindow.EHelpArrowTargetId.LumberyardFirstBuildingManualButton;
			m_CurrentHelpArrowScreen = ScreenSystem.ScreenId.Location;
		}
	}


	/// <summary>
	/// After this call, `Check_UseBoostsTip` never fires.
	/// </summary>
	public void OnPlayerUsedBoost()
	{
		m_HasTriedBoosts = true;

		if(m_CurrentHelpArrowTutorialId == TutorialWindow.ETutorialID.Tut_06_Boosts)
		{
			RemoveHelpArrow();
		}
	}


	/// <summary>
	/// Also sets the market-hall flag, so the 10-logs hint can no longer appear after a sale. It
	/// clears an arrow from step 3 or step 4.
	/// </summary>
	public void SoldProduct(Database.Products product)
	{
		m_HasSoldSomething	= true;
		m_MarketHallTip_Shown = true;

		if(m_CurrentHelpArrowTutorialId == TutorialWindow.ETutorialID.Tut_04_FirstSell || m_CurrentHelpArrowTutorialId == TutorialWindow.ETutorialID.Tut_03_ManualProduction)
		{
			RemoveHelpArrow();
		}
	}


	/// <summary>
	/// Redraws the arrow for the current step on the world map without changing the step. Steps 1,
	/// 2, 3 and 5 point at the lumberyard, step 4 at the city button, and step 6 at the castle.
	/// </summary>
	public void GotoWorldMap()
	{		
		if(m_CurrentHelpArrowScreen == ScreenSystem.ScreenId.MapView)
		{
			ShowHelpArrow(m_CurrentHelpArrowScreen, m_CurrentHelpArrowTarget, m_CurrentHelpArrowTutorialId, true);
		}
	
		if(m_CurrentHelpArrowTutorialId == TutorialWindow.ETutorialID.Tut_01_WorldMap || m_CurrentHelpArrowTutorialId == TutorialWindow.ETutorialID.Tut_02_SelectLogs || m_CurrentHelpArrowTutorialId == TutorialWindow.ETutorialID.Tut_03_ManualProduction || m_CurrentHelpArrowTutorialId == TutorialWindow.ETutorialID.Tut_05_Automate)
		{
			Instance.ShowHelpArrow(ScreenSystem.ScreenId.MapView, TutorialWindow.EHelpArrowTargetId.Lumberyard, m_CurrentHelpArrowTutorialId, false);
		}

		if(m_CurrentHelpArrowTutorialId == TutorialWindow.ETutorialID.Tut_04_FirstSell)
		{
			Instance.ShowHelpArrow(ScreenSystem.ScreenId.MapView, TutorialWindow.EHelpArrowTargetId.Market, m_CurrentHelpArrowTutorialId, false);
		}

		if(m_CurrentHelpArrowTutorialId == TutorialWindow.ETutorialID.Tut_06_Boosts)
		{
			Instance.ShowHelpArrow(ScreenSystem.ScreenId.MapView, TutorialWindow.EHelpArrowTargetId.Castle, m_CurrentHelpArrowTutorialId, false);
		}

		if(CanShowTip() == false)
			return;

		// The first-game tutorial opens only once. The window appears after the delay in
		// `ShowTip_New`, while the flag is set at once.
		if(!m_FirstGameEver_Shown)
		{
			ShowTip_New(TutorialWindow.ETutorialID.Tut_01_WorldMap);
			m_FirstGameEver_Shown = true;

			QuickSave();
		}
	}


	/// <summary>
	/// With accessibility enabled, the window opens after `delayInSecs` through `Invoke`, whose
	/// string must match the method name. Otherwise it opens at once. `delayInSecs` is ignored when
	/// accessibility is off.
	/// </summary>
	private void ShowTip(string heading, string hint, float delayInSecs = 0.5f)
	{
		m_NextHeading	= heading;
		m_NextHint		= hint;

		if(UAP_AccessibilityManager.IsEnabled())
		{
			Invoke("ShowNextTip", delayInSecs);
		}
		else
		{
			ShowNextTip();
		}
	}


	private void ShowNextTip()
	{
		ScreenSystem.ShowConfirmationWindow(m_NextHeading, m_NextHint);
	}


	/// <summary>
	/// Hints are refused while a confirmation window is open or while a `ShowTip_New` tutorial is
	/// still pending.
	/// </summary>
	private bool CanShowTip()
	{
		return ScreenSystem.IsConfirmationWindowOpen() == false && m_Blocked == false;
	}


	/// <summary>
	/// Sets the block before scheduling, so no other hint can start during the 0.5-second wait.
	/// </summary>
	private void ShowTip_New(TutorialWindow.ETutorialID tipID)
	{
		m_Blocked				= true;
		m_NextTipID				= tipID;
		Invoke("ShowTip_Delayed", 0.5f);
	}


	/// <summary>
	/// Clears the block first, then opens the tutorial window for the id stored by `ShowTip_New`.
	/// </summary>
	private void ShowTip_Delayed()
	{
		m_Blocked												= false;
		ScreenSystem.ShowTutorialWindow(true, m_NextTipID);
	}


	/// <summary>
	/// Returns with no change, not even to the stored state, when there is no current screen. Map
	/// targets attach the arrow to the map texture, anchor it to a location button and pan the
	/// camera to fixed map coordinates. Location targets need a `LocationScreen` and use its first
	/// building. The back button works for any screen. Any other combination stores the values (if
	/// requested) but draws nothing.
	/// </summary>
	public void ShowHelpArrow(ScreenSystem.ScreenId screen, TutorialWindow.EHelpArrowTargetId target, TutorialWindow.ETutorialID tutorialId, bool setValues = true)
	{
		if(ScreenSystem.GetCurrentScreen() == null)
		{
			return;
		}

		if(setValues)
		{
			m_CurrentHelpArrowScreen = screen;
			m_CurrentHelpArrowTarget = target;
			m_CurrentHelpArrowTutorialId = tutorialId;
		}	

		if(screen == ScreenSystem.ScreenId.MapView)
		{
			if(target == TutorialWindow.EHelpArrowTargetId.Lumberyard)
			{
				UIWidget widget = ScreenSystem.ShowHelpArrow(true, Vector2.zero, 200f, GameWorld.Instance.m_MapTexture.gameObject).GetComponent<UIWidget>();
				Transform lumberYardButton = GameWorld.Instance.GetLocationButton(Database.LocationTypes.Lumberyard);

				widget.leftAnchor.target = lumberYardButton;
				widget.rightAnchor.target = lumberYardButton;
				widget.topAnchor.target = lumberYardButton;
				widget.bottomAnchor.target = lumberYardButton;
				GameWorld.LookAt(-1.8f, -0.1f);
				return;
			}
			if(target == TutorialWindow.EHelpArrowTargetId.Market)
			{
				UIWidget widget = ScreenSystem.ShowHelpArrow(true, Vector2.zero, -20f, GameWorld.Instance.m_MapTexture.gameObject).GetComponent<UIWidget>();
				Transform cityButton = GameWorld.Instance.GetLocationButton(Database.LocationTypes.City);

				widget.leftAnchor.target = cityButton;
				widget.rightAnchor.target = cityButton;
				widget.topAnchor.target = cityButton;
				widget.bottomAnchor.target = cityButton;
				GameWorld.LookAt(-1.3f, -0.1f);
				return;
			}
			if(target == TutorialWindow.EHelpArrowTargetId.Castle)
			{
				UIWidget widget = ScreenSystem.ShowHelpArrow(true, Vector2.zero, -20f, GameWorld.Instance.m_MapTexture.gameObject).GetComponent<UIWidget>();
				Transform castleButton = GameWorld.Instance.GetLocationButton(Database.LocationTypes.Castle);

				widget.leftAnchor.target = castleButton;
				widget.rightAnchor.target = castleButton;
				widget.topAnchor.target = castleButton;
				widget.bottomAnchor.target = castleButton;
				GameWorld.LookAt(-1.3f, -0.1f);
				return;
			}
		}

		if(screen == ScreenSystem.ScreenId.Location && ScreenSystem.GetCurrentScreen() != null)
		{
			if(target == TutorialWindow.EHelpArrowTargetId.LumberyardFirstBuilding)
			{
				LocationScreen locationScreen = ScreenSystem.GetCurrentScreen().GetComponent<LocationScreen>();
				if(locationScreen != null)
				{
					Transform target_first_building = locationScreen.m_AllBuildings[0].m_ArrowTarget_EnterBuilding.transform;

					UIWidget widget = ScreenSystem.ShowHelpArrow(true, Vector2.zero, -90f, target_first_building.gameObject).GetComponent<UIWidget>();
					widget.leftAnchor.target = target_first_building;
					widget.rightAnchor.target = target_first_building;
					widget.topAnchor.target = target_first_building;
					widget.bottomAnchor.target = target_first_building;
					return;
				}
			}
			// This branch is skipped when the first building has no manual-production target, and
			// then no arrow is drawn.
			if(target == TutorialWindow.EHelpArrowTargetId.LumberyardFirstBuildingManualButton)
			{
				LocationScreen locationScreen = ScreenSystem.GetCurrentScreen().GetComponent<LocationScreen>();
				if(locationScreen != null && locationScreen.m_AllBuildings[0].m_ArrowTarget_ManualProduction != null)
				{
					Transform target_manualButton = locationScreen.m_AllBuildings[0].m_ArrowTarget_ManualProduction.transform;

					UIWidget widget = ScreenSystem.ShowHelpArrow(true, Vector2.zero, -90f, target_manualButton.gameObject).GetComponent<UIWidget>();
					widget.leftAnchor.target = target_manualButton;
					widget.rightAnchor.target = target_manualButton;
					widget.topAnchor.target = target_manualButton;
					widget.bottomAnchor.target = target_manualButton;
					return;
				}
			}
		}

		// Reached for any `screen` value, because the map and location branches return only when
		// they draw an arrow.
		if(target == TutorialWindow.EHelpArrowTargetId.BackButton)
		{
			Transform backButton = BottomMenu.GetBackButtonTransform();

			UIWidget widget = ScreenSystem.ShowHelpArrow(true, Vector2.zero, 45f, backButton.gameObject).GetComponent<UIWidget>();
			widget.leftAnchor.target = backButton;
			widget.rightAnchor.target = backButton;
			widget.topAnchor.target = backButton;
			widget.bottomAnchor.target = backButton;
			return;
		}
	}


	/// <summary>
	/// Hides the arrow and resets all three step fields to `None`, which ends the current step. A
	/// caller that starts the next step must assign the new values after this call.
	/// </summary>
	private void RemoveHelpArrow()
	{
		ScreenSystem.ShowHelpArrow(false, Vector2.zero, 0f, null);

		m_CurrentHelpArrowScreen = ScreenSystem.ScreenId.None;
		m_CurrentHelpArrowTarget = TutorialWindow.EHelpArrowTargetId.None;
		m_CurrentHelpArrowTutorialId = TutorialWindow.ETutorialID.None;
	}
}
