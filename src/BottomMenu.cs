/*
 * Bottom bar holding the back and help buttons and the current screen's title. Awake stores the
 * component in a static field, which the static methods use; they do nothing or return null when
 * no bar exists. Back closes open windows, then passes the press to the current screen's
 * GameScreen. Help picks a help topic and location type from the current screen's ID.
 */
using UnityEngine;

public class BottomMenu : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; with several bars the last one woken wins.
	/// </summary>
	private static BottomMenu Instance = null;

	public UILabel m_ScreenNameLabel;

	public Transform m_BackButtonTransform;

	private void Awake()
	{
		Instance = this;
	}

	public void OnBack()
	{
		ScreenSystem.CloseOpenWindows();
		// Missing screen or GameScreen component is only logged, so back does nothing beyond
		// closing windows.
		if (ScreenSystem.GetCurrentScreen() == null)
		{
			Debug.Log("ScreenSystem.GetCurrentScreen() == NULL");
		}
		else if (ScreenSystem.GetCurrentScreen().GetComponent<GameScreen>() == null)
		{
			Debug.Log("ScreenSystem.GetCurrentScreen().GetComponent<GameScreen>() == NULL for " + ScreenSystem.GetCurrentScreen().name);
		}
		else
		{
			ScreenSystem.GetCurrentScreen().GetComponent<GameScreen>().OnBack();
		}
	}

	public void OnHelp()
	{
		HelpWindow.HelpTopic helpTopic = HelpWindow.HelpTopic.NONE;
		ScreenSystem.ScreenId currentScreenID = ScreenSystem.GetCurrentScreenID();
		if (currentScreenID == ScreenSystem.ScreenId.MapView)
		{
			// On the map an open buy-location window selects the buy help instead of the map help.
			if (ScreenSystem.Instance.m_BuyLocationWindow != null)
			{
				helpTopic = HelpWindow.HelpTopic.BUYLOCATION;
			}
			else
			{
				helpTopic = HelpWindow.HelpTopic.WORLDMAP;
			}
		}
		if (currentScreenID == ScreenSystem.ScreenId.Market)
		{
			helpTopic = HelpWindow.HelpTopic.CITY;
		}
		if (currentScreenID == ScreenSystem.ScreenId.Homestead)
		{
			helpTopic = HelpWindow.HelpTopic.HOMESTEAD;
		}
		// Stays None for the map, market and homestead screens.
		Database.LocationTypes locationType = Database.LocationTypes.None;
		if (currentScreenID == ScreenSystem.ScreenId.Location)
		{
			helpTopic = HelpWindow.HelpTopic.LOCATION;
			if (ScreenSystem.GetCurrentScreen() == null)
			{
				// Returns without showing any help window when the Location screen has no current
				// screen object.
				return;
			}
			// The location type comes from the LocationScreen component of the current screen.
			locationType = ScreenSystem.GetCurrentScreen().GetComponent<LocationScreen>().GetLocationType();
		}
		if (currentScreenID == ScreenSystem.ScreenId.Princess)
		{
			helpTopic = HelpWindow.HelpTopic.PRINCESS;
			locationType = Database.LocationTypes.Princess;
		}
		// The quests, boosts and upgrades screens all share the castle help and castle location.
		if (currentScreenID == ScreenSystem.ScreenId.Quests || currentScreenID == ScreenSystem.ScreenId.Boosts || currentScreenID == ScreenSystem.ScreenId.Upgrades)
		{
			helpTopic = HelpWindow.HelpTopic.CASTLE;
			locationType = Database.LocationTypes.Castle;
		}
		ScreenSystem.ShowHelpWindow(helpTopic, locationType);
	}

	public static void SetScreenName(string sScreenName)
	{
		if (Instance != null)
		{
			Instance.m_ScreenNameLabel.text = sScreenName;
		}
	}

	public static Transform GetBackButtonTransform()
	{
		if (Instance == null)
		{
			return null;
		}
		return Instance.m_BackButtonTransform;
	}
}
