/*
 * List row for one quest. Init fills the description, reward and accessibility text, and Update
 * refreshes the progress label, progress bar, completed marker and spoken progress every half
 * second, the first time after one second.
 */
using UnityEngine;
using MEC;

public class QuestButton : MonoBehaviour
{
    public UIWidget m_Container;
    public UILabel m_QuestDescriptionLabel;
    public UILabel m_QuestRewardLabel;
    public UILabel m_QuestProgressTextLabel;
    public UIProgressBar m_QuestProgressBar;
    public UISprite m_CompletedMarker;

    private Quest m_Quest;

    [Header("Accessibility")]
    public UAP_BaseElement m_RewardDescription_Access;
    public UAP_BaseElement m_ProgressDescription_Access;

    /// <summary>
    /// Seconds until the next refresh; it starts at 1 and is reset to 0.5 after each refresh.
    /// </summary>
    private float m_PriceRecheckTimer = 1.0f;


    public void Init(Quest quest)
    {
        m_Quest = quest;
        m_QuestDescriptionLabel.text = quest.GetQuestDescription();
        m_QuestRewardLabel.text = quest.GetRewardDescription();

        m_RewardDescription_Access.m_Text = Localization.Get("Reward") + ": " + m_QuestRewardLabel.text;

        // Init must run before the first refresh, since the refresh reads m_Quest without a null
        // check.
        UpdateMoneyAndStorageDisplay();
    }

    void Update()
    {
        m_PriceRecheckTimer -= Time.deltaTime;
        if (m_PriceRecheckTimer < 0.0f)
        {
            m_PriceRecheckTimer = 0.5f;
            UpdateMoneyAndStorageDisplay();
        }
    }

    public void UpdateMoneyAndStorageDisplay()
    {
        // The marker shows only for quests in the Done state.
        m_CompletedMarker.enabled = (m_Quest.GetQuestState() == Quest.QuestState.Done);
        m_QuestProgressTextLabel.text = m_Quest.GetProgressString();
        m_ProgressDescription_Access.m_Text = Localization.Get("Accessibility_QuestProgress") + ": " + m_Quest.GetProgressString_Access();
        m_QuestProgressBar.value = m_Quest.GetProgressValue();
    }

    public void OnButtonClick()
    {
        // Does nothing if Init has not set a quest.
        if (m_Quest != null)
        {
            ScreenSystem.ShowQuestWindow(true, m_Quest);
        }
    }
}
