/*
 * Shows a heading and a text set by Init in a simple popup, and destroys the popup when its close
 * button is pressed.
 */
using UnityEngine;
using MEC;

public class PopupWindow : MonoBehaviour
{
     public UILabel m_Heading;
     public UILabel m_Text;
     public UITexture m_Image;

     public enum EImage
     {
          STOPWATCH = 0,
     }
	
    public void Start()
    {

    }

    public void Init(string sHeader, string sText, EImage image)
    {
        m_Heading.text = sHeader;
        m_Text.text = sText;
    }
	
	public void OnCloseButton ()
	{
        // Destroys the whole popup object, not just this component.
        NGUITools.Destroy(gameObject);
	}
}
