/*
 * Drives the daily gift screen: a gift button that can be opened once per visit period, a
 * countdown to the next gift, and the sale-price bonus taken from the card's princess level.
 * UpdatePunchButton runs every frame and switches the button, tween and timer between the ready
 * and waiting states. RefreshBonusDisplay redraws the bonus text and the progress bar. OnEnable
 * shows the princess model, and leaving through OnBack or disabling the screen triggers her
 * scale-out animation once, guarded by m_PrincessFadeOutStarted.
 */
using UnityEngine;
using MEC;

public class PrincessScreen : GameScreen
{
	public UILabel			m_CurrentBonusLabel;
	public UIProgressBar	m_ProgressSlider;

	public TweenAlpha	m_FadeInTween;
	public TweenAlpha	m_FadeOutTween;

	/// <summary>
	/// Remembers the state the button last showed, so the heavier UI changes run only when the
	/// card's ready state flips.
	/// </summary>
	private bool		m_CanBePunched	= false;

	// SFX
	public UIPlaySound m_FavorGainedSFX;

	// Gift ready to open
	public ParticleSystem m_HeartsKiss;

	private ScreenSystem.ScreenId	m_NextScreen	= ScreenSystem.ScreenId.None;
	/// <summary>
	/// Reset on enable and set by FadeOutPrincess, so the scale-out trigger fires at most once even
	/// when OnBack is followed by OnDisable.
	/// </summary>
	private bool					m_PrincessFadeOutStarted	= false;

	public TweenScale				m_GiftScale;

	public UILabel					m_TimeRemainingLabel;


	// Textures
	public UITexture				m_GiftTexture;

	// Buttons
	public UIButton					m_GiftButton;

	// Accessibility
	public UAP_BaseElement			m_GiftButton_Access;

	public override void Start()
	{
		base.Start();

		if(ScreenSystem.GetUIRoot() == null)
		{
			return;
		}

		ScreenSystem.ShowTopAndBottomMenu(true);

		GameWorld.Show(false);
		BottomMenu.SetScreenName(Localization.Get("Princess"));
	}

	// Use the OnEnable to handle graphical updates
	private void OnEnable()
	{
		// Forcing redraws the current state on enable even if m_CanBePunched already matches the
		// card.
		UpdatePunchButton(true);

		m_PrincessFadeOutStarted = false;
		ScreenSystem.EnablePrincessModel(true);
	}

	private void OnDisable()
	{
		if (!m_PrincessFadeOutStarted)
		{
			FadeOutPrincess();
		}
	}

	private void Update()
	{
		// Check if we can open the box
		UpdatePunchButton();
	}

	private void UpdatePunchButton(bool forceUpdate = false)
	{
		// The gift button is scaling when ready to open one (can buy one) using a tween.
		// When ready, the Time Remaining string is disabled and the no money string is shown.
		// When not ready, we'll show the time remaining and disable the string and stop the tween
		if (!Gameplay.Instance.m_DailyPunchCard.CanBePunched())
		{
			if(m_CanBePunched || forceUpdate)
			{
				NGUITools.SetActive(m_TimeRemainingLabel.gameObject, true);
				m_CanBePunched	= false;
				m_GiftScale.ResetToBeginning();
				m_GiftScale.enabled	= false;
				m_GiftButton.isEnabled	= false;
				RefreshBonusDisplay();
			}

			// Timer needs updating everytime
			int seconds						= Gameplay.Instance.m_DailyPunchCard.GetTimeUntilNextVisitInSeconds();
			// Negative times are clamped to zero before display.
			if(seconds < 0) seconds			= 0;

			// Update with time
			m_TimeRemainingLabel.text	= Gameplay.FormatTimeString(seconds);

			System.TimeSpan timeRemain		= new System.TimeSpan(0, 0, seconds);
			string timeString				= Localization.Get("Accessibility_NextGiftAvailableIn_XX_YY_ZZ");
			// The placeholders take the hour, minute and second parts of the wait: 3725 seconds
			// gives 1, 2 and 5.
			timeString						= timeString.Replace("XX", timeRemain.Hours.ToString("0"));
			timeString						= timeString.Replace("YY", timeRemain.Minutes.ToString("0"));
			timeString						= timeString.Replace("ZZ", timeRemain.Seconds.ToString("0"));
			m_GiftButton_Access.m_Text		= timeString;
		}
		else
		{
			if (!m_CanBePunched || forceUpdate)
			{
				NGUITools.SetActive(m_TimeRemainingLabel.gameObject, false);
				m_CanBePunched = true;
				m_GiftScale.PlayForward();
				m_GiftButton.isEnabled	= true;
				RefreshBonusDisplay();

				m_GiftButton_Access.m_Text		= Localization.Get("Accessibility_OpenGift");
			}
		}
	}

	private void RefreshBonusDisplay()
	{
		// Each princess level is worth 2, so level 3 shows a bonus of 6.
		int currentBonus			= Gameplay.Instance.m_DailyPunchCard.GetPrincessLevel() * 2;

		string bonusString			= Localization.Get("XX_higher_SalePrices");
		// Drops the first and last characters of the localized text before XX is filled in.
		bonusString					= bonusString.Substring(1, bonusString.Length - 2);
		if(bonusString.IndexOf("XX") >= 0)
		{
			bonusString				= bonusString.Replace("XX", Mathf.Abs(currentBonus).ToString("0"));
		}

		m_CurrentBonusLabel.text	= bonusString;

		RefreshProgressBar();
	}

	public void GoToNextScreen()
	{
		ScreenSystem.EnablePrincessModel(false);
		ScreenSystem.SwitchToScreen(m_NextScreen, null);
	}

	public override void OnBack()
	{
		ScreenSystem.CloseOpenWindows();

		m_NextScreen	= ScreenSystem.ScreenId.MapView;

		m_FadeOutTween.ResetToBeginning();
		m_FadeOutTween.PlayForward();

		GameWorld.Show(true);

		FadeOutPrincess();
	}

	private void RefreshProgressBar()
	{
		// The float cast avoids integer division, so level 3 of a maximum of 10 gives 0.3 instead
		// of 0.
		float ratio					= (float)Gameplay.Instance.m_DailyPunchCard.GetPrincessLevel() / Gameplay.Instance.m_DailyPunchCard.GetMaxStampLevel();
		m_ProgressSlider.value		= ratio;
	}

	public void OnGainFavourButtonPressed()
	{
		if(Gameplay.Instance.m_DailyPunchCard.CanBePunched())
		{
			Gameplay.Instance.m_DailyPunchCard.PunchCard();

			// SFX
			m_FavorGainedSFX.Play();

			// The kiss
			Gameplay.Instance.PrincessBlowKiss();

			// Hearts kissing
			if(m_HeartsKiss != null)
			{
				m_HeartsKiss.enableEmission	= true;
				// StopHearts is invoked by name, so renaming it breaks the two-second shutoff of
				// the hearts.
				Invoke("StopHearts", 2.0f);
			}

			RefreshBonusDisplay();
			UAP_AccessibilityManager.Say(Localization.Get("Princess_Current_Bonus") + " " + m_CurrentBonusLabel.text, true, true, UAP_AudioQueue.EInterrupt.Elements);
		}
		else
		{
			// When the card cannot be punched, the current countdown text is spoken instead.
			UAP_AccessibilityManager.Say(m_GiftButton_Access.m_Text, true, true, UAP_AudioQueue.EInterrupt.Elements);
		}

		RefreshBonusDisplay();
	}

	private void StopHearts()
	{
		if(m_HeartsKiss != null)
		{
			m_HeartsKiss.enableEmission	= false;
		}
	}

	private void FadeOutPrincess()
	{
		if (m_PrincessFadeOutStarted)
		{
			return;
		}

		Gameplay.Instance.m_PrincessScaleAnimator.SetTrigger("ScaleOut");

		m_PrincessFadeOutStarted = true;
	}
}
