using UnityEngine;

/// <summary>
/// The world map as a screen: shows the map with the top and bottom bars and replays the
/// tutorial's map arrows.
/// </summary>
public class MapViewScreen : GameScreen
{
	public override void Start()
	{
		base.Start();

		if(ScreenSystem.GetUIRoot() == null)
		{
			return;
		}

		ScreenSystem.ShowTopAndBottomMenu(true);
		ScreenSystem.ShowBackground(false);

		GameWorld.Show(true);
		BottomMenu.SetScreenName(Localization.Get("WorldMap"));
		TipsManagement.Instance.GotoWorldMap();
	}
}
