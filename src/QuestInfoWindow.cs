/*
 * Quest detail popup. Init sizes and places it, then writes a quest's requirement, reward and
 * status. CloseWindow removes the blur, plays a sound and slides the window off screen, and
 * CloseTweenDone then asks ScreenSystem to hide it.
 */
using UnityEngine;
using MEC;

public class QuestInfoWindow : MonoBehaviour
{
     public UIWidget m_MainContainer;
     public TweenPosition m_ClosingTween;
     public UIPlaySound m_ClosingSound;
     public UISprite m_RewardTexture;
     public UILabel m_RewardDescription;
     public UILabel m_QuestStatusLabel;
     public UISprite m_QuestStatusSprite;
     public UILabel m_RequirementDescription;
	
	public void Init(Quest quest)
	{
        // E.g. an active UI height of 1050 gives 1050 / 1.75 = 600.
        m_MainContainer.height = (int)((ScreenSystem.GetUIRoot().activeHeight) / 1.75f);
        Vector3 pos = m_MainContainer.transform.position;
        pos.y = 0.1f;
        m_MainContainer.transform.position = pos;

        // A null quest leaves the labels as they are.
        if (quest != null)
        {
            m_RequirementDescription.text = quest.GetQuestDescription();
            
            m_RewardDescription.text = quest.GetRewardDescription();
            
            if (quest.GetQuestState() == Quest.QuestState.Done)
            {
                m_QuestStatusLabel.text = Localization.Get("Quest_ReadyToClaimReward");
            }
            else
            {
                m_QuestStatusLabel.text = Localization.Get("Quest_Incomplete");
                // Only the incomplete case changes the sprite; a finished quest keeps the sprite
                // set in the scene.
                m_QuestStatusSprite.spriteName = "map_altert";
            }
        }
	}

     public void CloseWindow()
     {
          ScreenSystem.BlurScreen(false);

          m_ClosingSound.Play();
          m_ClosingTween.to.y = -(Screen.height * 2.0f);
          m_ClosingTween.enabled = true;
          m_ClosingTween.ResetToBeginning();
          m_ClosingTween.PlayForward();
     }

     public void CloseTweenDone()
     {
          ScreenSystem.ShowQuestWindow(false, null);
     }
}
