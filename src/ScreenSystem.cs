/*
 * Keeps one screen at a time under its object, the windows opened over it, and the overlay objects
 * it toggles. Every static method works through Instance, which Awake sets, so they must run after
 * Awake. Screens and windows are instantiated from the prefabs at "Screens/" plus the ScreenId
 * name and "Windows/" plus the type name. Ordinary windows are tracked in a list so that one of
 * each kind is open at a time. The confirmation window, help window and help arrow each live in
 * their own field and replace whatever came before.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows one screen at a time under its own object, opens and closes the windows over it, and
/// toggles the overlays. Screens and windows are prefabs loaded from "Screens/" and "Windows/".
/// </summary>
public class ScreenSystem : MonoBehaviour
{
	/// <summary>
	/// Each name is used as the prefab path under "Screens/", so Market loads "Screens/Market".
	/// </summary>
	public enum ScreenId
	{
		None,
		Main,
		MapView,
		Location,
		Market,
		Quests,
		Boosts,
		Upgrades,
		Princess,
		Homestead,
		RestartRewards,
		MoreGames
	}

	/// <summary>
	/// Set by Awake; every static method reads through it.
	/// </summary>
	public static ScreenSystem		Instance = null;

	public Camera					m_OverlayCamera;
	public TopMenu					m_TopMenu;
	public BottomMenu				m_BottomMenu;
	public GameObject				m_Blur;
	public GameObject				m_Background;
	public GameObject				m_PrincessModel;
	public UILabel					m_LoadingScreen;
	public UILabel					m_TimeCatchupScreen;

	/// <summary>
	/// Holds the last window opened through ShowBuyLocationWindow; it is set to null when that is
	/// called with show false. m_DebugWindow is set the same way by ShowDebugMenu.
	/// </summary>
	[System.NonSerialized]
	public BuyLocationWindow		m_BuyLocationWindow;
	[System.NonSerialized]
	public DebugWindow				m_DebugWindow;

	private UIRoot					m_UIRoot;
	private GameObject				m_CurrentScreen;
	private ScreenId				m_CurrentScreenId		= ScreenId.None;
	private ConfirmationWindow		m_ConfirmationWindow;
	private HelpWindow				m_HelpWindow;
	private HelpArrow				m_HelpArrow;
	/// <summary>
	/// Windows opened through ShowWindow; an entry destroyed elsewhere compares equal to null, and
	/// FindWindow skips it.
	/// </summary>
	private List<GameObject>		m_OpenWindows			= new List<GameObject>();

	void Awake()
	{
		// Every overlay starts off: loading, time catch-up, blur and princess model. m_UIRoot
		// comes from the parents, which Scene0 sets to UIRoot.
		Instance = this;
		m_UIRoot = GetComponentInParent<UIRoot>();
		ShowLoadingScreen(false);
		ShowTimeCatchupScreen(false);
		BlurScreen(false);
		EnablePrincessModel(false);
	}

	//-------------------------------------------------
	// Screens

	public static void SwitchToScreen(ScreenId id, object data = null)
	{
		// The old screen is destroyed immediately rather than at frame end, so it is gone before
		// the new one is instantiated.
		if (Instance.m_CurrentScreen != null)
			DestroyImmediate(Instance.m_CurrentScreen);

		Instance.m_CurrentScreenId	= id;
		// NGUITools.AddChild instantiates the prefab under this object, and the new GameScreen is
		// then told its id.
		Instance.m_CurrentScreen	= NGUITools.AddChild(Instance.gameObject, Resources.Load("Screens/" + id) as GameObject);
		Instance.m_CurrentScreen.GetComponent<GameScreen>().m_ScreenId = id;
	}

	public static GameObject GetCurrentScreen()
	{
		// Returns null before Awake instead of failing.
		return Instance == null ? null : Instance.m_CurrentScreen;
	}

	public static ScreenId GetCurrentScreenID()
	{
		return Instance.m_CurrentScreenId;
	}

	public static UIRoot GetUIRoot()
	{
		return Instance == null ? null : Instance.m_UIRoot;
	}

	public static void CloseOpenWindows()
	{
		// Iterates a copy because CloseWindow removes entries from the list. Afterwards the
		// separately held windows close and the blur goes off.
		foreach (GameObject window in Instance.m_OpenWindows.ToArray())
			CloseWindow(window);
		HideConfirmationWindow();
		CloseHelpWindow();
		BlurScreen(false);
	}

	//-------------------------------------------------
	// Overlays

	public static void BlurScreen(bool blur)
	{
		Instance.m_Blur.SetActive(blur);
	}

	public static void ShowTopAndBottomMenu(bool show)
	{
		Instance.m_TopMenu.gameObject.SetActive(show);
		Instance.m_BottomMenu.gameObject.SetActive(show);
	}

	public static void ShowBackground(bool show)
	{
		Instance.m_Background.SetActive(show);
	}

	public static void EnablePrincessModel(bool show)
	{
		Instance.m_PrincessModel.SetActive(show);
	}

	public static void ShowLoadingScreen(bool show)
	{
		Instance.m_LoadingScreen.gameObject.SetActive(show);
	}

	public static void ShowTimeCatchupScreen(bool show)
	{
		Instance.m_TimeCatchupScreen.gameObject.SetActive(show);
	}

	//-------------------------------------------------
	// Windows

	private static T OpenWindow<T>(string name) where T : Component
	{
		// The type name is the prefab name, so RateAppWindow loads "Windows/RateAppWindow".
		GameObject window = NGUITools.AddChild(Instance.gameObject, Resources.Load("Windows/" + name) as GameObject);
		Instance.m_OpenWindows.Add(window);
		return window.GetComponent<T>();
	}

	private static T FindWindow<T>() where T : Component
	{
		foreach (GameObject window in Instance.m_OpenWindows)
			if (window != null && window.GetComponent<T>() != null)
				return window.GetComponent<T>();
		return null;
	}

	private static void CloseWindow(GameObject window)
	{
		// Destroy takes effect at frame end, but the window leaves the list at once, so FindWindow
		// no longer sees it; a replacement opened in the same frame is the one found.
		Instance.m_OpenWindows.Remove(window);
		if (window != null)
			Destroy(window);
	}

	// Closes an open window of that kind, and opens a fresh one when show is set.
	private static T ShowWindow<T>(bool show) where T : Component
	{
		// Returns null when show is false, which is why every caller calls Init only when show is
		// set.
		T open = FindWindow<T>();
		if (open != null)
			CloseWindow(open.gameObject);
		return show ? OpenWindow<T>(typeof(T).Name) : null;
	}

	public static void ShowConfirmationWindow(string heading, string text, bool showTwoBtns = false, ConfirmationWindow.GenericCallbackFunc onOK = null, ConfirmationWindow.GenericCallbackFunc onCancel = null)
	{
		// Any previous confirmation window is destroyed before the new one gets its heading, text,
		// button count and callbacks. It is not in the open-window list, so only
		// HideConfirmationWindow and CloseOpenWindows remove it.
		HideConfirmationWindow();
		Instance.m_ConfirmationWindow = NGUITools.AddChild(Instance.gameObject, Resources.Load("Windows/ConfirmationWindow") as GameObject).GetComponent<ConfirmationWindow>();
		Instance.m_ConfirmationWindow.Init(heading, text, showTwoBtns, onOK, onCancel);
	}

	public static void HideConfirmationWindow()
	{
		if (Instance.m_ConfirmationWindow != null)
			Destroy(Instance.m_ConfirmationWindow.gameObject);
		Instance.m_ConfirmationWindow = null;
	}

	public static bool IsConfirmationWindowOpen()
	{
		return Instance.m_ConfirmationWindow != null;
	}

	public static void ShowBuyLocationWindow(bool show)
	{
		// Init reads GameWorld.m_SelectedLocation, so that must be set before this window opens.
		Instance.m_BuyLocationWindow = ShowWindow<BuyLocationWindow>(show);
		if (show)
			Instance.m_BuyLocationWindow.Init(GameWorld.m_SelectedLocation);
	}

	public static void ShowBuildingInfoWindow(bool show, Location location = null, Building building = null)
	{
		BuildingInfoWindow window = ShowWindow<BuildingInfoWindow>(show);
		if (show)
			window.Init(location, building);
	}

	public static void ShowBuyExtraStorageWindow(bool show)
	{
		ExtendStorageWindow window = ShowWindow<ExtendStorageWindow>(show);
		if (show)
			window.Init();
	}

	public static void ShowRateWindow(bool show)
	{
		RateAppWindow window = ShowWindow<RateAppWindow>(show);
		if (show)
			window.Init();
	}

	public static void ShowResetGameWindow(bool show)
	{
		// The reset window is opened without any Init call.
		ShowWindow<ResetGameWindow>(show);
	}

	public static void ShowRefreshAllInfoWindow(bool show)
	{
		RefreshAllInfoWindow window = ShowWindow<RefreshAllInfoWindow>(show);
		if (show)
			window.Init();
	}

	public static void ShowDebugMenu(bool show)
	{
		Instance.m_DebugWindow = ShowWindow<DebugWindow>(show);
		if (show)
			Instance.m_DebugWindow.Init();
	}

	// The options menu is the one object in the scene that Gameplay also toggles.
	public static void ShowOptionsMenu(bool show)
	{
		// The menu is activated before Init, and Gameplay's m_OptionsMenuOpen flag follows show.
		OptionsMenu menu = Gameplay.Instance.m_OptionsMenu;
		menu.gameObject.SetActive(show);
		Gameplay.Instance.m_OptionsMenuOpen = show;
		if (show)
			menu.Init();
	}

	public static void ShowQuestWindow(bool show, Quest quest)
	{
		QuestInfoWindow window = ShowWindow<QuestInfoWindow>(show);
		if (show)
			window.Init(quest);
	}

	public static void ShowBoostInfoWindow(bool show, QuickBoost boost = null)
	{
		BoostInfoWindow window = ShowWindow<BoostInfoWindow>(show);
		if (show)
			window.Init(boost);
	}

	public static void ShowBoostConfirmationWindow(bool show, QuickBoost boost = null)
	{
		BoostConfirmationWindow window = ShowWindow<BoostConfirmationWindow>(show);
		if (show)
			window.Init(boost);
	}

	public static void ShowTutorialWindow(bool show, TutorialWindow.ETutorialID id)
	{
		TutorialWindow window = ShowWindow<TutorialWindow>(show);
		if (show)
			window.Init(id);
	}

	public static void ShowHelpWindow(HelpWindow.HelpTopic topic, Database.LocationTypes location)
	{
		// Like the confirmation window, the help window is held in its own field and replaced on
		// each call.
		CloseHelpWindow();
		Instance.m_HelpWindow = NGUITools.AddChild(Instance.gameObject, Resources.Load("Windows/HelpWindow") as GameObject).GetComponent<HelpWindow>();
		Instance.m_HelpWindow.Init(topic, location);
	}

	public static void CloseHelpWindow()
	{
		if (Instance.m_HelpWindow != null)
			Destroy(Instance.m_HelpWindow.gameObject);
		Instance.m_HelpWindow = null;
	}

	// One arrow at a time, placed under the object it points at; hiding fades it out.
	public static GameObject ShowHelpArrow(bool show, Vector2 pos, float angle, GameObject parent)
	{
		// An arrow on a hidden screen cannot fade out, so it goes at once.
		if (Instance.m_HelpArrow != null && Instance.m_HelpArrow.gameObject.activeInHierarchy)
			Instance.m_HelpArrow.Hide();
		else if (Instance.m_HelpArrow != null)
			Destroy(Instance.m_HelpArrow.gameObject);
		// The field is cleared either way, so a fading arrow is no longer tracked. A new arrow is
		// placed under parent and initialised with pos and angle, and its object is returned;
		// hiding returns null.
		Instance.m_HelpArrow = null;
		if (!show)
			return null;

		Instance.m_HelpArrow = NGUITools.AddChild(parent, Resources.Load("Windows/HelpArrow") as GameObject).GetComponent<HelpArrow>();
		Instance.m_HelpArrow.Init(pos, angle);
		return Instance.m_HelpArrow.gameObject;
	}
}
