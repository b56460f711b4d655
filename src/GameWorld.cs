/*
 * Drives the world map screen. A single instance registers itself in Start, collects its
 * LocationButton children and a fixed set of chest positions, and static methods reach it through
 * Instance. Show fades the map container in or out with two alpha tweens and sizes the map on the
 * first show, while OnDisable and OnEnable keep the map position across deactivation. Location
 * clicks go through EnterLocation, OpenBuyLocationWindow and BuyLocation, which record
 * m_SelectedLocation and hand off to ScreenSystem or Gameplay. At most one treasure chest is
 * referenced at a time, spawned as a child of the map texture.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Advertisements;

//=========================================================================================================================

public class GameWorld : MonoBehaviour
{
	public TweenAlpha m_FadeInTween = null;
	public TweenAlpha m_FadeOutTween = null;
	public UIWidget m_Container = null;
	public UIScrollView m_MapScrollView = null;
	public UITexture m_MapTexture = null;

	/// <summary>
	/// Written by EnterLocation and OpenBuyLocationWindow before the next screen or window opens,
	/// so that screen or window can read which location was chosen.
	/// </summary>
	static public Database.LocationTypes m_SelectedLocation;

	//--------------------------------------------------------------------------------------------------

	//reference to an instance of this class (for static member funcs)
	static public GameWorld Instance = null;

	//--------------------------------------------------------------------------------------------------
	bool m_ShowWorldMap = true;

	/// <summary>
	/// Cleared by InitMap, so only the first Show(true) performs the initial map sizing and reset.
	/// </summary>
	bool m_FirstTimeShown = true;

	//--------------------------------------------------------------------------------------------------

	TreasureChest m_TreasureChest = null;

	/// <summary>
	/// Filled with ten fixed map points in Start; GetRandomTreasureChestPosition picks one of them.
	/// </summary>
	List<Vector2> m_TreasureChestPositions = new List<Vector2>();

	public void SpawnTreasureChest()
	{
		// Any existing chest is removed first, so only one chest is referenced at a time.
		RemoveTreasureChest();

		GameObject chestObj = Resources.Load("UIElements/TreasureChest") as GameObject;
		// The chest is parented under the map texture, so it moves with the map; this method does
		// not set its position.
		m_TreasureChest = NGUITools.AddChild(m_MapTexture.gameObject, chestObj).GetComponent<TreasureChest>();
	}

	//--------------------------------------------------------------------------------------------------
	List<LocationButton> m_LocationButtons = new List<LocationButton>();

	/// <summary>
	/// Linear search that returns the transform of the first button whose m_Location matches, or
	/// null when none does.
	/// </summary>
	public Transform GetLocationButton(Database.LocationTypes location)
	{
		foreach (LocationButton btn in m_LocationButtons)
		{
			if (btn.m_Location == location)
			{
				return btn.transform;
			}
		}
		return null;
	}

	public void Start()
	{
		// Singleton guard: the first instance to start becomes Instance, and any later one
		// destroys its whole GameObject and returns before registering anything.
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			DestroyImmediate(this.gameObject); //disallow having multiple instances of this script class
			return;
		}

		m_LocationButtons.Clear();
		// Buttons are gathered once, here, from the children; buttons added later are not in the
		// list.
		foreach (LocationButton btn in gameObject.GetComponentsInChildren<LocationButton>())
		{
			m_LocationButtons.Add(btn);
		}

		m_TreasureChestPositions.Add(new Vector2(207, 607));
		m_TreasureChestPositions.Add(new Vector2(63, 103));
		m_TreasureChestPositions.Add(new Vector2(209, -541));
		m_TreasureChestPositions.Add(new Vector2(976, -542));
		m_TreasureChestPositions.Add(new Vector2(1044, -448));
		m_TreasureChestPositions.Add(new Vector2(1021, 250));
		m_TreasureChestPositions.Add(new Vector2(1096, 579));
		m_TreasureChestPositions.Add(new Vector2(580, 511));
		m_TreasureChestPositions.Add(new Vector2(635, -468));
		m_TreasureChestPositions.Add(new Vector2(1096, -180));
	}

	void OnDisable()
	{
		// The map position is stored on deactivation so that OnEnable can put the map back where
		// the player left it.
		m_PrevLookAt = GetLookAtPoint();
		m_RestorePrevLookAt = true;
	}

	void InitMap()
	{
		m_FirstTimeShown = false;

		// The map is made 20 percent taller than the UI root's active height, e.g. 1080 becomes
		// 1296, then kept within the scroll bounds and reset.
		m_MapTexture.height = (int)(ScreenSystem.GetUIRoot().activeHeight * 1.2f);
		m_MapScrollView.RestrictWithinBounds(true);
		m_MapScrollView.ResetPosition();

		UpdateLocationButtons();
	}

	void OnEnable()
	{
		// UpdateMap resets the scroll position, so the saved look-at point must be applied after
		// it, or the reset would override it.
		UpdateMap();

		if (m_RestorePrevLookAt)
		{
			LookAt(m_PrevLookAt.x, m_PrevLookAt.y);
		}
	}

	//--------------------------------------------------------------------------------------------------
	public static void UpdateMap()
	{
		// Does nothing until an instance has registered itself in Start.
		if (Instance == null)
		{
			return;
		}

		// Recomputed on every enable so the height follows the current UI root height, using the
		// same 1.2 factor as InitMap.
		Instance.m_MapTexture.height = (int)(ScreenSystem.GetUIRoot().activeHeight * 1.2f); //Handle screen resize
		Instance.m_MapScrollView.RestrictWithinBounds(true);
		Instance.m_MapScrollView.ResetPosition();

		Instance.UpdateLocationButtons();
	}

	public Vector2 GetRandomTreasureChestPosition()
	{
		// Integer Random.Range excludes the upper bound, so the index runs from 0 to Count-1,
		// which is 0..9 with the ten positions from Start.
		return m_TreasureChestPositions[Random.Range(0, m_TreasureChestPositions.Count)];
	}

	//--------------------------------------------------------------------------------------------------
	void UpdateLocationButtons()
	{
		foreach (LocationButton btn in m_LocationButtons)
		{
			btn.UpdateLocationState();
		}
	}

	//--------------------------------------------------------------------------------------------------
	public static void EnterLocation(Database.LocationTypes location)
	{
		// Castle, city, princess and homestead each have a dedicated screen; every other location
		// type shares the generic Location screen.
		m_SelectedLocation = location;

		//open selected location screen
		if (location == Database.LocationTypes.Castle)
		{
			ScreenSystem.SwitchToScreen(ScreenSystem.ScreenId.Quests);
		}
		else if (location == Database.LocationTypes.City)
		{
			ScreenSystem.SwitchToScreen(ScreenSystem.ScreenId.Market);
		}
		else if (location == Database.LocationTypes.Princess)
		{
			ScreenSystem.SwitchToScreen(ScreenSystem.ScreenId.Princess);
		}
		else if (location == Database.LocationTypes.Homestead)
		{
			ScreenSystem.SwitchToScreen(ScreenSystem.ScreenId.Homestead);
		}
		else
		{
			ScreenSystem.SwitchToScreen(ScreenSystem.ScreenId.Location);
		}

		TipsManagement.Instance.LocationEntered(location);
	}

	//--------------------------------------------------------------------------------------------------
	public static void OpenBuyLocationWindow(Database.LocationTypes location)
	{
		m_SelectedLocation = location;

		//open the buy window
		ScreenSystem.ShowBuyLocationWindow(true);
	}

	//--------------------------------------------------------------------------------------------------
	public void RemoveTreasureChest()
	{
		if (m_TreasureChest == null)
		{
			return;
		}

		// The chest component removes itself before the reference is cleared, so HasTreasureChest
		// reports false afterwards.
		m_TreasureChest.RemoveTreasureChest();
		m_TreasureChest = null;
	}

	public void TreasureChestHasBeenOpened()
	{
		if (m_TreasureChest == null)
		{
			return;
		}

		// Only the reference is dropped here; unlike RemoveTreasureChest, the chest object is not
		// told to remove itself.
		m_TreasureChest = null;
	}

	public void CleanupTreasureChestFX()
	{

	}

	public bool HasTreasureChest()
	{
		return m_TreasureChest != null;
	}

	//--------------------------------------------------------------------------------------------------
	public static void BuyLocation(Database.LocationTypes location)
	{
		// The purchase goes through Gameplay first, so UpdateLocationButtons sees the new state;
		// the unlock effect then plays on each button bound to that location.
		Gameplay.Instance.BuyLocation(location);
		Instance.UpdateLocationButtons();

		//play effects on the button
		foreach (LocationButton btn in Instance.m_LocationButtons)
		{
			if (btn.m_Location == location)
			{
				btn.PlayUnlockFX();
			}
		}
	}

	//--------------------------------------------------------------------------------------------------
	public static void Show(bool bShow)
	{
		if (Instance == null)
		{
			return;
		}

		// A call with the current state returns early, so the tweens are not restarted.
		if (bShow == Instance.m_ShowWorldMap)
			return;

		Instance.m_ShowWorldMap = bShow;

		// Accessibility: Disable labels in world map
		Instance.m_Container_Access.enabled = bShow;
		
		if (bShow)
		{
			UAP_AccessibilityManager.EnableMagicGestures(false);
		}

		if (bShow)
		{
			// Each show requests a video ad load through Gameplay's ad component.
			Gameplay.Instance.m_AdMobAds.LoadVideoAd(false, true);

			// Fade-in order: stop any running fade-out, activate the container, then replay the
			// fade-in from its start.
			Instance.m_FadeOutTween.enabled = false;
			NGUITools.SetActive(Instance.m_Container.gameObject, true);
			Instance.m_FadeInTween.enabled = true;
			Instance.m_FadeInTween.ResetToBeginning();
			Instance.m_FadeInTween.PlayForward();

			if (Instance.m_FirstTimeShown)
			{
				Instance.InitMap();
			}
		}
		else
		{
			// The container stays active while fading out; FadeoutDone deactivates it afterwards.
			Instance.m_FadeOutTween.enabled = true;
			Instance.m_FadeOutTween.ResetToBeginning();
			Instance.m_FadeOutTween.PlayForward();
		}
	}

	public void FadeinDone()
	{
		Instance.m_FadeInTween.enabled = false;
	}

	/// <summary>
	/// Disables the fade-out tween and only then deactivates the container, finishing the hide that
	/// Show(false) began.
	/// </summary>
	public void FadeoutDone()
	{
		Instance.m_FadeOutTween.enabled = false;
		NGUITools.SetActive(Instance.m_Container.gameObject, false);
	}

	//--------------------------------------------------------------------------------------------------

	public static void LookAt(float x, float y)
	{
		// Sets the map texture's world position directly with z forced to 0, without going through
		// the scroll view.
		Instance.m_MapTexture.transform.position = new Vector3(x, y, 0.0f);
	}

	public static Vector2 GetLookAtPoint()
	{
		// Converting the Vector3 position to a Vector2 drops z.
		return Instance.m_MapTexture.transform.position;
	}

	//--------------------------------------------------------------------------------------------------

	bool m_RestorePrevLookAt = false;

	/// <summary>
	/// Holds the map position saved in OnDisable; m_RestorePrevLookAt stays true after the first
	/// disable, so every later enable restores this point.
	/// </summary>
	Vector2 m_PrevLookAt = new Vector2();

	//--------------------------------------------------------------------------------------------------

	void Update()
	{
		// UAP Accessibility Fix: Remove touch dragging helper on map
		// In order to avoid conflicts with screen reader gestures.
		if (UAP_AccessibilityManager.IsEnabled() && m_MapScrollView.centerOnChild != null)
		{
			DestroyImmediate(m_MapScrollView.centerOnChild);
		}
	}

	/// <summary>
	/// Enabled or disabled by Show together with the map state.
	/// </summary>
	public AccessibleUIGroupRoot m_Container_Access = null;


	//--------------------------------------------------------------------------------------------------
}
