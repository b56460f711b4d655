using UnityEngine;

/// <summary>
/// The title screen: continue or start a game, the options, the other games, the debug window
/// and quitting.
/// </summary>
public class MainMenuScreen : GameScreen
{
	public UILabel		m_PlayLabel;
	public UILabel		m_OptionsLabel;
	public UILabel		m_MoreGamesLabel;
	public UILabel		m_QuitLabel;

	public override void Start()
	{
		base.Start();

		if(ScreenSystem.GetUIRoot() == null)
		{
			return;
		}

		ScreenSystem.ShowTopAndBottomMenu(false);
		ScreenSystem.ShowBackground(true);
		GameWorld.Show(false);
		OnLanguageChanged();
	}

	public void OnLanguageChanged()
	{
		// An old-format save counts too: Play converts and continues it
		bool oldSave			= !SaveGame.saveGame.HasLocalSaveGame() && LoadAndSave.HasKey("HasActiveGame");
		m_PlayLabel.text		= Localization.Get(Gameplay.Instance.HasActiveGame() || oldSave ? "Continue" : "NewGame");
		m_OptionsLabel.text		= Localization.Get("Options");
		m_MoreGamesLabel.text	= Localization.Get("More_Games");
		m_QuitLabel.text		= Localization.Get("Quit");
	}

	public void OnPlay()
	{
		Gameplay.Instance.ContinueGame();
		ScreenSystem.SwitchToScreen(ScreenSystem.ScreenId.MapView);
	}

	public void OnOptions()
	{
		ScreenSystem.ShowOptionsMenu(true);
	}

	public void OnMoreGames()
	{
		ScreenSystem.SwitchToScreen(ScreenSystem.ScreenId.MoreGames);
	}

	public void OnDebug()
	{
		ScreenSystem.ShowDebugMenu(true);
	}

	public void OnQuit()
	{
		Gameplay.Instance.ExitGame();
	}
}
