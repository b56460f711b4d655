/*
 * Debug panel that shows and changes the saved money, the daily punch card's stamp level and the
 * accessibility status, then slides off screen and destroys itself. Init sizes the panel and fills
 * the labels. The money and stamp buttons call Gameplay debug helpers and then read the values
 * back into the labels. CloseWindow starts a tween whose completion is expected to call
 * CloseTweenDone, which hides the debug menu, clears the ScreenSystem reference and destroys the
 * object.
 */
using UnityEngine;


public class DebugWindow : MonoBehaviour
{


	public UIWidget m_MainContainer;
	
	public UILabel m_MoneyLabel;
	public UILabel m_PunchCardDaysLabel;
	public UILabel m_AccessibilityLabel;
	
	public TweenPosition m_ClosingTween;


	/// <summary>
	/// Stays -1 until Init runs UpdateStampLevel; after each change it is read back from the punch
	/// card, so it mirrors the card rather than the button presses.
	/// </summary>
	int m_StampLevel = -1;


	public void Init()
	{
		// Panel height is the UI root's active height divided by 1.75; for example 1280 gives 731
		// once the cast truncates.
		m_MainContainer.height = (int)(ScreenSystem.GetUIRoot().activeHeight / 1.75f);

		Vector3 temp = m_MainContainer.transform.position;
		temp.y = 0.1f;
		m_MainContainer.transform.position = temp;

		// The label shows the string read back from the save, not a value formatted from memory.
		m_MoneyLabel.text = Gameplay.Instance.GetMoneyStringFromFile();

		UpdateStampLevel();

		m_AccessibilityLabel.text = "Accessibility:\n";
		m_AccessibilityLabel.text += "TE: ";
		m_AccessibilityLabel.text += UAP_AccessibilityManager.IsTalkBackEnabledAndTouchExploreActive() ? "On" : "Off";
		m_AccessibilityLabel.text += "   CA: ";
		m_AccessibilityLabel.text += (UAP_AccessibilityManager.IsTalkBackEnabled() ? "True" : "False");
		m_AccessibilityLabel.text += "   VO: ";
		m_AccessibilityLabel.text += "Off";
	}

	//---------------------------------------

	void UpdateStampLevel()
	{
		m_StampLevel = Gameplay.Instance.m_DailyPunchCard.GetPrincessLevel();
		m_PunchCardDaysLabel.text = m_StampLevel.ToString("0");
	}

	//---------------------------------------

	public void CloseWindow()
	{
		// The target y is twice the screen height below the origin, so the panel leaves the view
		// whatever its size; ResetToBeginning makes a repeated close replay from the start.
		m_ClosingTween.to.y = -Screen.height*2;
		m_ClosingTween.enabled = true;
		m_ClosingTween.ResetToBeginning();
		m_ClosingTween.PlayForward();
	}
	
	public void CloseTweenDone()
	{
		ScreenSystem.ShowDebugMenu(false);
		// The reference is cleared before the destroy so ScreenSystem keeps no pointer to a
		// destroyed window.
		ScreenSystem.Instance.m_DebugWindow = null;
		NGUITools.Destroy(gameObject);
	}

	//---------------------------------------


	public void AddMoney() 
	{
		// Shift adds 10,000,000, Control adds 100,000 and neither adds 1,000; Shift wins when both
		// are held.
		if ( Input.GetKey( KeyCode.LeftShift ) || Input.GetKey( KeyCode.RightShift ) ) {
			Gameplay.Instance.DEBUG_AddMoney( 10000000 );
		} else if ( Input.GetKey( KeyCode.LeftControl ) ||  Input.GetKey( KeyCode.RightControl ) ) {
			Gameplay.Instance.DEBUG_AddMoney( 100000 );
		} else {
			Gameplay.Instance.DEBUG_AddMoney( 1000 );
		}

		//update money display
		Gameplay.Instance.GetMoneyStringFromFile();//NOTE reset the value
		// The label is then formatted from GetMoney, after the file read above.
		m_MoneyLabel.text = Gameplay.FormatMoneyString(Gameplay.Instance.GetMoney());
	}

	public void RemoveMoney() 
	{
		// Same key order as AddMoney, but it subtracts: Shift takes 1,000, Control 10,000,
		// otherwise 100.
		if ( Input.GetKey( KeyCode.LeftShift ) || Input.GetKey( KeyCode.RightShift ) ) {
			Gameplay.Instance.DEBUG_AddMoney( -1000 );
		} else if ( Input.GetKey( KeyCode.LeftControl ) ||  Input.GetKey( KeyCode.RightControl ) ) {
			Gameplay.Instance.DEBUG_AddMoney( -10000 );
		} else {
			Gameplay.Instance.DEBUG_AddMoney( -100 );
		}

		m_MoneyLabel.text = Gameplay.Instance.GetMoneyStringFromFile();
	}


	//---------------------------------------
	//resets everything, all entrepreneurs, all locations

	public void ResetAll()
	{
		Gameplay.Instance.DEBUG_ResetAll();
	}


	public void IncreasePunchCardLevel()
	{
		// Clamped to 35 before it is written to the card; UpdateStampLevel then reloads the level
		// from GetPrincessLevel.
		m_StampLevel++;
		if ( m_StampLevel > 35 ) {
			m_StampLevel = 35;
		}

		Gameplay.Instance.m_DailyPunchCard.Debug_SetStampLevel( m_StampLevel );

		UpdateStampLevel();
	}


	public void DecreasePunchCardLevel()
	{
		m_StampLevel--;
		// Clamped at 0, so pressing minus at level 0 writes 0 again.
		if ( m_StampLevel < 0 ) {
			m_StampLevel = 0;
		}

		Gameplay.Instance.m_DailyPunchCard.Debug_SetStampLevel( m_StampLevel );

		UpdateStampLevel();
	}


	public void ToggleDebugLabel()
	{
		// Finds the scene object named "DebugCanvas" on each call and flips only its first child's
		// active state; logs when the object is not found.
		GameObject go = GameObject.Find("DebugCanvas");
		if ( go != null ) {
			Debug.Log( "Toggling Debug Canvas" );
			go.transform.GetChild(0).gameObject.SetActive( !go.transform.GetChild(0).gameObject.activeSelf );
		} else {
			Debug.Log( "Couldn't find debug canvas" );
		}
	}
}
