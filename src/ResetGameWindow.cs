/*
 * Reset-progress dialog that lists a reward entry for each finished quest and asks for
 * confirmation before switching to the restart rewards screen. OK hides this window and opens a
 * confirmation. Accepting runs OnResetConfirmed and cancelling runs OnCancelClicked, and both end
 * in CloseWindow.
 */
using System.Collections.Generic;
using UnityEngine;
using MEC;


public class ResetGameWindow : MonoBehaviour
{
    public UIWidget m_MainContainer;
    public UILabel m_NoRewardsLabel;
    public TweenPosition m_ClosingTween;
    public UIScrollView m_ScrollView;
    public UIGrid m_RewardGrid;
    public GameObject m_RestartListEntry;
    public UIWidget m_DragContainer;

    public BetterList<RestartListEntry> m_AllRestartRewards = new BetterList<RestartListEntry>();

    public void OnCancelClicked()
    {
        CloseWindow();
    }

    public void OnOKClicked()
    {
        ScreenSystem.ShowConfirmationWindow(Localization.Get("ResetProgress"), Localization.Get("ResetGame_Confirmation"), true, OnResetConfirmed, OnCancelClicked);
        // Deactivated rather than destroyed, so the confirmation callbacks still reach this
        // component.
        this.gameObject.SetActive(false);
    }

    public void OnResetConfirmed()
    {
        ScreenSystem.SwitchToScreen(ScreenSystem.ScreenId.RestartRewards);
        CloseWindow();
    }
    
    void Start()
    {
        // E.g. an active UI height of 1050 gives 1050 / 1.75 = 600.
        m_MainContainer.height = (int)((ScreenSystem.GetUIRoot().activeHeight) / 1.75f);
        Vector3 pos = m_MainContainer.transform.position;
        pos.y = 0.05f;
        m_MainContainer.transform.position = pos;
        UpdateRewards();
    }

    public void CloseWindow()
    {
        ScreenSystem.HideConfirmationWindow();

        // Hidden during the confirmation, the window has no tween to run and closes at once.
        if (!gameObject.activeSelf)
        {
            CloseTweenDone();
            return;
        }

        m_ClosingTween.to.y = -(Screen.height * 2.0f);
        m_ClosingTween.enabled = true;
        m_ClosingTween.ResetToBeginning();
        m_ClosingTween.PlayForward();
    }

    public void CloseTweenDone()
    {
        ScreenSystem.ShowResetGameWindow(false);
    }

    public void UpdateRewards()
    {
        int rewardCount = 0;
        List<Quest> quests = Database.Instance.GetQuests();
        foreach(Quest q in quests)
        {
            // Only quests in the Done state get an entry.
            if (q.GetQuestState() != Quest.QuestState.Done)
                continue;

            rewardCount++;

            CreateRewardEntry(q.GetRewardDescription());
        }

        NGUITools.SetActive(m_NoRewardsLabel.gameObject, (rewardCount <= 0));

        if(m_AllRestartRewards.size > 0)
        {
            // Sizes the drag area as the grid's child count times the first entry's height, e.g. 4
            // entries of 120 give 480; with no entries it is left unchanged.
            m_DragContainer.height = m_RewardGrid.GetChildList().Count * m_AllRestartRewards[0].m_MainContainer.height;
        }

        m_RewardGrid.Reposition();
        // Waits one frame through MEC before restricting and resetting the scroll view, so the new
        // grid layout is in place first.
        Timing.RunCoroutine(_ResetScrollView());
    }

    private void CreateRewardEntry(string sDescription)
    {
        // Adds an instance of the entry prefab under the grid and keeps it in m_AllRestartRewards.
        RestartListEntry item = NGUITools.AddChild(m_RewardGrid.gameObject, m_RestartListEntry).GetComponent<RestartListEntry>();
        item.Init(sDescription);
        m_AllRestartRewards.Add(item);
    }

    private IEnumerator<float> _ResetScrollView()
    {
        yield return 0.0f;
        m_ScrollView.RestrictWithinBounds(true);
        m_ScrollView.ResetPosition();
        m_RewardGrid.Reposition();
    }
}
