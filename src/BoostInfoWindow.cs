/*
 * Shows the icon, name and reward text of a running quick boost. CloseWindow removes the blur and
 * slides the window off-screen; CloseTweenDone hides it through ScreenSystem.
 */
using UnityEngine;

public class BoostInfoWindow : MonoBehaviour
{
	public UIWidget m_MainContainer;

	private QuickBoost m_Boost;

	public UISprite m_BoostImage;

	public UILabel m_BoostName;

	public UILabel m_BoostDescription;

	public TweenPosition m_ClosingTween;

	public void Init(QuickBoost boost)
	{
		m_Boost = boost;
		m_BoostImage.spriteName = m_Boost.GetBoostIcon();
		m_BoostDescription.text = m_Boost.GetRewardDescription(m_Boost);
		m_BoostName.text = Localization.Get(m_Boost.m_ID);
	}

	public void CloseWindow()
	{
		ScreenSystem.BlurScreen(false);
		m_ClosingTween.to.y = -Screen.height * 2f;
		m_ClosingTween.enabled = true;
		m_ClosingTween.ResetToBeginning();
		m_ClosingTween.PlayForward();
	}

	public void CloseTweenDone()
	{
		ScreenSystem.ShowBoostInfoWindow(false);
	}
}
