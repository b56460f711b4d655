// Stand-in for the UI Accessibility Plugin's UAP_BaseElement and AccessibleUIGroupRoot: the text a screen reader would read, nothing more.
using UnityEngine;

public class UAP_BaseElement : MonoBehaviour
{
	public string m_Text = "";
}

public class AccessibleUIGroupRoot : MonoBehaviour
{
}
