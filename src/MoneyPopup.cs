/*
 * Popup placed at a given object's position with 1.5 times that object's widget height, showing a
 * formatted amount; FadedOut destroys it.
 */
using UnityEngine;

public class MoneyPopup : MonoBehaviour
{
	public UIWidget m_Widget;
	public UILabel m_Value;

	public void Init(int value, GameObject position)
	{
		// The height is the target widget's height × 1.5, truncated; for example 40 gives 60.
		m_Widget.height = (int)(position.GetComponent<UIWidget>().height * 1.5f);
		
		gameObject.transform.position = position.transform.position;
		m_Value.text = Gameplay.FormatMoneyString(( ulong)value);
	}
	
	public void FadedOut()
	{
		NGUITools.Destroy(gameObject);
	}
}
