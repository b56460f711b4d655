using UnityEngine;

/// <summary>
/// Lists the quick boosts that can be picked for the slot the player tapped (CurrentSlotIndex).
/// An entry opens the confirmation window; the boost starts there, after the ad.
/// </summary>
public class BoostsScreen : GameScreen
{
	/// <summary>
	/// The slot being filled, set by BoostButton before it opens this screen; -1 = none.
	/// </summary>
	public static int CurrentSlotIndex = -1;

	public TweenAlpha m_FadeOutTween;

	public UIGrid m_BoostGrid;

	public override void Start()
	{
		base.Start();

		if(ScreenSystem.GetUIRoot() == null)
		{
			return;
		}

		ScreenSystem.ShowTopAndBottomMenu(true);
		GameWorld.Show(false);
		BottomMenu.SetScreenName(Localization.Get("Quick_Boosts"));

		// One entry per boost, except those already running in a slot; tapping it picks the boost
		foreach(QuickBoost boost in Database.Instance.GetQuickBoosts())
		{
			if(IsBoostRunning(boost))
				continue;

			GameObject go = NGUITools.AddChild(m_BoostGrid.gameObject, null);
			go.name = boost.m_ID;
			BoostListEntry entry = go.AddComponent<BoostListEntry>();
			entry.Init(boost);
			EventDelegate.Add(go.AddComponent<UIButton>().onClick, entry.BoostSlected);
		}
		m_BoostGrid.Reposition();

		TipsManagement.Instance.OnBoostsScreenOpened();
	}

	private bool IsBoostRunning(QuickBoost boost)
	{
		for(int i = 0; i < BoostManagement.kSlotCount; ++i)
		{
			QuickBoost running = Gameplay.Instance.m_BoostsAndUpgrades.GetBoostSlot(i).GetQuickBoost();
			if(running != null && running.m_ID == boost.m_ID)
				return true;
		}
		return false;
	}

	public void GoToNextScreen()
	{
		ScreenSystem.SwitchToScreen(ScreenSystem.ScreenId.Quests, null);
	}

	public override void OnBack()
	{
		ScreenSystem.CloseOpenWindows();

		// Nothing was picked, so no slot is waiting for its activation effect
		CurrentSlotIndex = -1;

		m_FadeOutTween.ResetToBeginning();
		m_FadeOutTween.PlayForward();
	}
}
