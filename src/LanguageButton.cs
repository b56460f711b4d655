/*
 * Holds one language button's two textures and the language it stands for; Start does nothing.
 */
using UnityEngine;

public class LanguageButton : MonoBehaviour
{
	public UITexture m_Texture;
	public UITexture m_HighlightTexture;

	/// <summary>
	/// The declaration order sets the values, from English as 0 to Indonesian as 11.
	/// </summary>
	public enum ELanguage
	{
		English,
		German,
		French,
		Spanish,
		Portoguese,
		Chinese,
		Japanese,
		Korean,
		Russian,
		Vietnamese,
		Italian,
		Indonesian
	};
	
	public ELanguage m_Language;
	
	
	// Use this for initialization
	public void Start()
	{
	}
}
