/*
 * Fills one row of the boost list from a QuickBoost; selecting the row opens the boost
 * confirmation window for that boost.
 */
using UnityEngine;

public class BoostListEntry : MonoBehaviour
{
	public UIWidget m_Container;

	public UILabel m_BoostTitle;

	public UILabel m_BoostDescription;

	public UISprite m_BoostIcon;

	private QuickBoost m_Boost;

	public void BoostSlected()
	{
		ScreenSystem.ShowBoostConfirmationWindow(true, m_Boost);
	}

	public void Init(QuickBoost boost)
	{
		m_Boost = boost;
		m_BoostTitle.text = Localization.Get(boost.m_ID);
		m_BoostDescription.text = boost.GetRewardDescription(boost);
		m_BoostIcon.spriteName = boost.GetBoostIcon();
	}
}
