/*
 * Screen with a localized logo and a store link, shown without the top and bottom menus. Update
 * swaps the logo when the language changes. OnBack starts the fade-out, and GoToNextScreen returns
 * to the main screen.
 */
using UnityEngine;
using MEC;

public class MoreGamesScreen : GameScreen
{
	public TweenAlpha		m_FadeInTween;
	public TweenAlpha		m_FadeOutTween;

	public UITexture		m_LogoTexture;

	private string			m_CurrentLanguage;

	public UIWidget			m_MainContainer;


	public override void Start()
	{
		base.Start();

		if(ScreenSystem.GetUIRoot() == null)
		{
			return;
		}

		ScreenSystem.ShowTopAndBottomMenu(false);

		GameWorld.Show(false);
		BottomMenu.SetScreenName(Localization.Get("More_Games"));
	}

	public void Update()
	{
		// m_CurrentLanguage starts as null, so the first frame always loads a logo; if no Logo_
		// texture exists for the current language, the English logo is used instead.
		if (m_CurrentLanguage != Localization.language)
		{
			m_CurrentLanguage								= Localization.language;
			Texture2D logoTexture							= Resources.Load("Textures/Misc/UnlockIt/Logo_" + Localization.language) as Texture2D;

			if (logoTexture)
				m_LogoTexture.mainTexture					= logoTexture;
			else
				m_LogoTexture.mainTexture					= Resources.Load("Textures/Misc/UnlockIt/Logo_English") as Texture2D;
		}
	}

	public void GoToNextScreen()
	{
		ScreenSystem.SwitchToScreen(ScreenSystem.ScreenId.Main, null);
	}

	public override void OnBack()
	{
		ScreenSystem.CloseOpenWindows();

		m_FadeOutTween.ResetToBeginning();
		m_FadeOutTween.PlayForward();
	}

	public void GoToAppStore()
	{
		Application.OpenURL("market://details?id=com.WelvaVo.UnlockIt&utm_source=Crafting%20Kingdom%20More%20Games%20Button");
		OnBack();
	}
}
