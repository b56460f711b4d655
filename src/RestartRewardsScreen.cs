using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// End-of-run summary listing each completed quest's reward before progress is reset.
/// </summary>
public class RestartRewardsScreen : GameScreen
{
	// Tweens and transitions
	public UIWidget			m_MainContainer;
	public TweenAlpha		m_FadeInTween;
	public TweenAlpha		m_FadeOutTween;

	public UIPlaySound		m_NewRewardSound;

	public GameObject		m_OkButton;
	public GameObject		m_OKButtonContainer;

	public BetterList<Quest>	m_AllRestartRewards = new BetterList<Quest>();

	private void OnEnable()
	{
	}

	public override void Start()
	{
		base.Start();

		ScreenSystem.ShowBackground(true);
		ScreenSystem.ShowTopAndBottomMenu(false);

		// Get all rewards that need to be display at the end of the game
		List<Quest> quests					= Database.Instance.GetQuests();
		foreach(Quest quest in quests)
		{
			// Only quests in the Done state are shown.
			if(quest.GetQuestState() != Quest.QuestState.Done)
			{
				continue;
			}

			m_AllRestartRewards.Add(quest);
		}

		// If there are rewards that need to be shown, start coroutine for them. Else, show the "no rewards" display
		if(m_AllRestartRewards.size > 0)
		{
			StartCoroutine(ShowAllRewards());
		}
		else
		{
			CreatePopup(Localization.Get("Restart_NoRewards"));
		}

		// Show the ok button after X seconds
		Invoke("ShowOkButton", 5.0f);
	}

	private void ShowOkButton()
	{
		NGUITools.SetActive(m_OKButtonContainer, true);
	}

	private System.Collections.IEnumerator ShowAllRewards()
	{
		// First popup after 2.5 seconds, then one every 3.5 seconds, matching each popup's
		// lifetime so only one is visible at a time.
		yield return new WaitForSeconds(2.5f);

		foreach(Quest quest in m_AllRestartRewards)
		{
			CreatePopup(quest.GetRewardDescription(null));
			yield return new WaitForSeconds(3.5f);
		}
	}

	private void CreatePopup(string sContent)
	{
		// Create a reward popup
		GameObject rewardPopup			= NGUITools.AddChild(ScreenSystem.GetCurrentScreen(), Resources.Load("UIElements/RewardPopup2D") as GameObject);
		// The prefab must have the label as its first child, with an accessibility element beneath
		// it.
		UILabel label				= rewardPopup.transform.GetChild(0).GetComponent<UILabel>();
		label.text					= sContent;
		label.GetComponentInChildren<UAP_BaseElement>().m_Text	= sContent;
		GameObject.Destroy(rewardPopup, 3.5f);

		// Play sound
		m_NewRewardSound.Play();
	}

	/// <summary>
	/// Progress is reset only when the screen reports it has closed, after the rewards were read.
	/// </summary>
	public void ScreenClosed()
	{
		Gameplay.Instance.ResetProgress();
	}

	public void OkButton()
	{
		m_FadeOutTween.ResetToBeginning();
		m_FadeOutTween.PlayForward();
	}
}
