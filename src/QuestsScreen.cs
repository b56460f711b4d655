/*
 * Castle screen that lists the active quests in a scroll view and shows a row of quick boost
 * buttons. Start builds the quest rows once through UpdateQuests, enables as many boost slots as
 * the player owns, and then notifies the tips manager. Each navigation method stores its target
 * screen and starts the fade-out, and GoToNextScreen then switches to the stored screen.
 */
using UnityEngine;
using MEC;
using System.Collections.Generic;

public class QuestsScreen : GameScreen
{
	public TweenAlpha		m_FadeInTween;
	public TweenAlpha		m_FadeOutTween;

	public BoostButton[]	m_BoostButtons;
	public Transform		m_ArrowTarget_FirstBoostButton;

	// QUEST GRID
	public GameObject			m_QuestContainer;
	public UIGrid				m_QuestGrid;
	public UIScrollView			m_QuestScrollView;

	private ScreenSystem.ScreenId	m_NextScreen		= ScreenSystem.ScreenId.None;
	public	BetterList<QuestButton>	m_AllQuests		= new BetterList<QuestButton>();

	public override void Start()
	{
		base.Start();

		if(ScreenSystem.GetUIRoot() == null)
		{
			return;
		}

		ScreenSystem.ShowTopAndBottomMenu(true);

		UpdateQuests();

		GameWorld.Show(false);
		BottomMenu.SetScreenName(Localization.Get("Castle"));

		int count	= Gameplay.Instance.GetQuickBoostSlotCount();
		// m_BoostButtons needs at least kSlotCount entries; with two owned slots, buttons 0 and 1
		// are enabled and the rest are disabled.
		for(int i = 0; i < BoostManagement.kSlotCount; ++i)
		{
			m_BoostButtons[i].EnableBoostButton(i < count, i);
		}

		TipsManagement.Instance.OnCastleEntered(this);
	}

	public void EnableAllBoostButtons()
	{
		for(int i = 0; i < BoostManagement.kSlotCount; ++i)
		{
			// Only slots that are still disabled are switched on, and each button keeps its index
			// as its slot.
			if(!m_BoostButtons[i].IsButtonEnabled())
			{
				m_BoostButtons[i].EnableBoostButton(true, i);
			}
		}
	}

	public void GoToViewUpgrades()
	{
		m_NextScreen	= ScreenSystem.ScreenId.Upgrades;

		m_FadeOutTween.ResetToBeginning();
		m_FadeOutTween.PlayForward();
	}

	public void GoToResetProgress()
	{
		ScreenSystem.ShowResetGameWindow(true);
	}

	public void GoToNextScreen()
	{
		ScreenSystem.SwitchToScreen(m_NextScreen, null);
	}

	public override void OnBack()
	{
		ScreenSystem.CloseOpenWindows();

		m_NextScreen	= ScreenSystem.ScreenId.MapView;

		m_FadeOutTween.ResetToBeginning();
		m_FadeOutTween.PlayForward();

		GameWorld.Show(true);
	}

	public void UpdateQuests()
	{
		List<Quest> quests	= Database.Instance.GetQuests();

		for(int i = 0; i < quests.Count; ++i)
		{
			Quest quest	= quests[i];
			// Grandfathered and inactive quests get no row; every other quest gets a new row added
			// to the grid.
			if(quest.GetQuestState() == Quest.QuestState.Grandfathered
				|| quest.GetQuestState() == Quest.QuestState.Inactive)
			{
				continue;
			}

			GameObject newQuestButton				= NGUITools.AddChild(m_QuestGrid.gameObject, Resources.Load("UIElements/QuestButton") as GameObject);
			QuestButton PQuestButton			= newQuestButton.GetComponent<QuestButton>();

			PQuestButton.Init(quest);
			// The row's width and both side anchors follow the scroll panel, so it stretches to
			// the panel's width.
			PQuestButton.m_Container.width		= (int)m_QuestScrollView.panel.width;
			PQuestButton.m_Container.leftAnchor.target	= m_QuestScrollView.panel.transform;
			PQuestButton.m_Container.rightAnchor.target	= m_QuestScrollView.panel.transform;

			m_AllQuests.Add(PQuestButton);
		}

		// Reset grid
		m_QuestGrid.Reposition();

		// This is because NGUI initializes a little late for bounds
		Timing.RunCoroutine(_ResetScrollView());
	}

	private IEnumerator<float> _ResetScrollView()
	{
		yield return 0f;

		if(m_AllQuests.size > 0)
		{
			// After one frame, the first row's height becomes the cell height for every row in the
			// grid.
			m_QuestGrid.cellHeight	= m_AllQuests[0].m_Container.height;
			m_QuestGrid.Reposition();
		}

		m_QuestScrollView.RestrictWithinBounds(true);
		m_QuestScrollView.ResetPosition();
	}
}
