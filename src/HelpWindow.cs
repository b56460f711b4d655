/*
 * Help popup that shows one content page and header for a topic, sizes itself to the screen and
 * slides away when closed. Init turns on the page that matches the topic. CloseWindow removes the
 * blur and starts the closing tween, whose completion is expected to call CloseTweenDone so
 * ScreenSystem closes the window.
 */
using UnityEngine;


public class HelpWindow : MonoBehaviour
{
	public enum HelpTopic
	{
		/// <summary>
		/// NONE matches no branch in Init, so no page is turned on and the header is left
		/// unchanged.
		/// </summary>
		NONE,
		WORLDMAP,
		CITY,
		CASTLE,
		/// <summary>
		/// The explicit 7 makes LOCATION 8, PRINCESS 9 and HOMESTEAD 10; values 4 to 6 have no
		/// name.
		/// </summary>
		BUYLOCATION = 7,
		LOCATION,
		PRINCESS,
		HOMESTEAD
	};

	public UIWidget m_MainContainer;


	public UILabel m_Header;

	public TweenPosition m_ClosingTween;


	public UILabel m_LocationDescription;

	[Header("Help Content Pages")]
	public GameObject m_Content_WorldMap;
	public GameObject m_Content_BuyLocation;
	public GameObject m_Content_City;
	public GameObject m_Content_Location;
	public GameObject m_Content_Princess;
	public GameObject m_Content_Castle;
	public GameObject m_Content_Homestead;

	public void Init(HelpTopic topic, Database.LocationTypes location)
	{
		// The divisor is 1.49; for example 1280 gives 859.
		m_MainContainer.height = (int)(ScreenSystem.GetUIRoot().activeHeight / 1.49f);

		// These are separate ifs, but a topic equals only one value, so at most one branch runs.
		if(topic == HelpTopic.WORLDMAP)
		{
			m_Header.text = Localization.Get("WorldMap");
			NGUITools.SetActive( m_Content_WorldMap, true); //should be active by default
		}
		if(topic == HelpTopic.BUYLOCATION)
		{
			m_Header.text = Localization.Get("BuyLocations");
			NGUITools.SetActive( m_Content_BuyLocation, true); //should be active by default
		}
		if(topic == HelpTopic.CITY)
		{
			m_Header.text = Localization.Get("City");
			NGUITools.SetActive( m_Content_City, true); //should be active by default
		}
		// Location, castle and princess take their description from the Database for the given
		// location, and homestead uses a fixed localized text; the other topics ignore the
		// location argument.
		if(topic == HelpTopic.LOCATION)
		{
			m_LocationDescription.text = Database.GetLocationDescription(location);
			m_Header.text = Database.GetLocationName(location);
			NGUITools.SetActive( m_Content_Location, true); //should be active by default
		}
		if(topic == HelpTopic.CASTLE)
		{
			m_LocationDescription.text = Database.GetLocationDescription(location);
			m_Header.text = Localization.Get("Castle");
			NGUITools.SetActive( m_Content_Castle, true); //should be active by default
		}
		if(topic == HelpTopic.HOMESTEAD)
		{
			m_LocationDescription.text = Localization.Get("FlavorText_Homestead");
			m_Header.text = Localization.Get("Homestead");
			NGUITools.SetActive( m_Content_Homestead, true); //should be active by default
		}
		if(topic == HelpTopic.PRINCESS)
		{
			m_LocationDescription.text = Database.GetLocationDescription(location);
			m_Header.text = Localization.Get("Princess");
			NGUITools.SetActive( m_Content_Princess, true); //should be active by default
		}
	}


	public void CloseWindow()
	{
		ScreenSystem.BlurScreen( false );
	
		m_ClosingTween.to.y = -Screen.height*2;
		m_ClosingTween.enabled = true;
		m_ClosingTween.ResetToBeginning();
		m_ClosingTween.PlayForward();
	}

	public void CloseTweenDone()
	{
		ScreenSystem.CloseHelpWindow();
	}
}
