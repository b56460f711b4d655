/*
 * Holds a department's icon, name and container; a click only writes a log line.
 */
using UnityEngine;


public class DepartmentButton : MonoBehaviour
{
	public UITexture m_DepartmentIcon;
	public UILabel m_DepartmentName;

	public UIWidget m_Container;


	public void OnButtonClick()
	{
		Debug.Log( "Department clicked!" );
	}
}
