/*
 * Asks the player to watch a rewarded video, or buy ad-free boosts, before a chosen quick boost is
 * activated. Init stores the boost ID in a static field. The watch path tries the AdMob video
 * first and falls back to the Unity Ads "rewardedVideo" placement. Ad results arrive in callbacks
 * that set flags; Update then activates the boost on the next frame. ActivateBoost writes the
 * boost into the slot named by BoostsScreen.CurrentSlotIndex, switches to the Quests screen and
 * slides the window away. Purchase and restore success also lead to ActivateBoost, which runs at
 * most once per window.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class BoostConfirmationWindow : MonoBehaviour
{
	public UILabel m_TextLabel;

	public UILabel m_TextLabelHeader1;

	public UILabel m_PriceLabel_Android;

	public UILabel m_PriceLabel_iOS;

	public UIButton m_WatchButton;

	public UIButton m_BuyButton;

	public UIWidget m_MainContainer;

	public TweenPosition m_ClosingTween;

	public GameObject m_WorkingIcon;

	public GameObject m_CancelButton;

	public GameObject m_OKButton;

	public GameObject m_Android_PurchaseButton;

	public GameObject m_iOS_PurchaseButton;

	public GameObject m_iOS_RestoreButton;

	/// <summary>
	/// Static, so the boost ID set by Init is read when ActivateBoost later runs.
	/// </summary>
	private static string m_BoostID = string.Empty;

	/// <summary>
	/// Static and visible to other classes; set while an ad is showing and cleared by either result
	/// handler or when the window is destroyed.
	/// </summary>
	public static bool m_IsWatchingBoost = false;

	private bool m_AdShownFinished;

	private bool m_ActivateBoostNextFrame;

	private bool m_ShowingAd;

	private bool m_BoostActivated;

	private DateTime m_AdStarted;

	private bool m_UnityAdsFallback = true;

	public void Init(QuickBoost boost)
	{
		m_BoostID = boost.GetID();
		Gameplay.m_NextBoostID = (string)boost.GetID().Clone();
		// Sizes the panel from the UI root's height, e.g. an active height of 1280 gives 1280 /
		// 1.45 ≈ 882 units.
		m_MainContainer.height = (int)(ScreenSystem.GetUIRoot().activeHeight / 1.45f);
		Vector3 position = m_MainContainer.transform.position;
		position.y = 0f;
		m_MainContainer.transform.position = position;
	}

	private void Start()
	{
		if (Gameplay.GetAFB())
		{
			// When Gameplay.GetAFB() returns true the boost is activated at once, without an ad or
			// purchase.
			ActivateBoost();
		}
		if (!Gameplay.Instance.AreWeOnline())
		{
			m_TextLabel.text = Localization.Get("SorryNoInternetConnection");
			m_WatchButton.isEnabled = false;
		}
		m_iOS_PurchaseButton.SetActive(false);
		m_iOS_RestoreButton.SetActive(false);
		m_Android_PurchaseButton.SetActive(false);
		// iOS gets both purchase and restore buttons; any other platform gets only the Android
		// purchase button.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			m_iOS_PurchaseButton.SetActive(true);
			m_iOS_RestoreButton.SetActive(true);
		}
		else
		{
			m_Android_PurchaseButton.SetActive(true);
		}
		m_PriceLabel_Android.text = PaymentSystem.GetAdFreeBoostsPriceString();
		m_PriceLabel_iOS.text = PaymentSystem.GetAdFreeBoostsPriceString();
	}

	public void OnCancel()
	{
		ScreenSystem.BlurScreen(false);
		CloseWindow();
	}

	public void GetFallbackCallback()
	{
		// Reports success, so the boost is activated just as after a finished AdMob video.
		HandleShowResult(0);
	}

	public void OnWatchVideo()
	{
		bool inChina = AdMobAds.AreWeInChina();
		// After an ad has finished, a second press only closes the window.
		if (!m_AdShownFinished)
		{
			if (inChina)
			{
				UniversalAnalytics.gua.beginHit(GoogleUniversalAnalytics.HitType.Event);
				UniversalAnalytics.gua.addScreenName("Boosts");
				UniversalAnalytics.gua.addEventCategory("TryWatchVideo");
				UniversalAnalytics.gua.addEventAction(inChina ? "TryWatchVideoChina" : "TryWatchVideo");
				UniversalAnalytics.gua.sendHit();
				ScreenSystem.ShowConfirmationWindow(Localization.Get("Error"), Localization.Get("Ads_NoVideoAvailable"));
			}
			else if (UAP_AccessibilityManager.IsEnabled())
			{
				UAP_AccessibilityManager.Say(Localization.Get("Accessibility_PleaseResumeTalkbackToCloseAd"));
				// Invoke finds the method by its name string, so renaming ShowRewardedAd breaks
				// this delayed call; the one-second delay lets the spoken hint play first.
				Invoke("ShowRewardedAd", 1f);
			}
			else
			{
				ShowRewardedAd();
			}
		}
		else
		{
			CloseWindow();
		}
	}

	public void CloseWindow()
	{
		// Slides the window to twice the screen height below its position, e.g. -3840 on a
		// 1920-pixel-high screen.
		m_ClosingTween.to.y = -Screen.height * 2f;
		m_ClosingTween.enabled = true;
		m_ClosingTween.ResetToBeginning();
		m_ClosingTween.PlayForward();
	}

	private void OnDestroy()
	{
		m_IsWatchingBoost = false;
	}

	public void CloseTweenDone()
	{
		ScreenSystem.ShowBoostConfirmationWindow(false);
	}

	public void ShowRewardedAd()
	{
		m_WorkingIcon.SetActive(true);
		m_TextLabel.gameObject.SetActive(false);
		m_TextLabelHeader1.gameObject.SetActive(false);
		if (IsAdAvailable())
		{
			m_CancelButton.SetActive(false);
			m_OKButton.SetActive(false);
			// Cancel and OK stay hidden for 4 seconds so the window cannot be dismissed while the
			// ad starts.
			Invoke("EnableButtons", 4f);
			TryShowAd();
		}
		else
		{
			// With no ad ready, requests a video load and checks again 4 seconds later in
			// RecheckAds.
			Gameplay.Instance.m_AdMobAds.LoadVideoAd(false, true);
			m_CancelButton.SetActive(false);
			m_OKButton.SetActive(false);
			Invoke("RecheckAds", 4f);
		}
	}

	private bool TryShowAd()
	{
		if (Gameplay.Instance.m_AdMobAds.IsVideoAvailable())
		{
			Debug.Log("[Ads] Showing AdMob mediated ad");
			// m_ShowingAd makes IsAdAvailable return false from now on, so the same window cannot
			// start a second ad.
			m_ShowingAd = true;
			m_IsWatchingBoost = true;
			m_AdStarted = DateTime.Now;
			Gameplay.Instance.m_AdMobAds.ShowVideo(HandleShowResult);
			return true;
		}
		if (m_UnityAdsFallback && Advertisement.IsReady("rewardedVideo"))
		{
			Debug.Log("[Ads] Showing UnityAds fallback ad");
			m_ShowingAd = true;
			m_IsWatchingBoost = true;
			m_AdStarted = DateTime.Now;
			ShowOptions options = new ShowOptions();
			options.resultCallback = HandleShowResultUnityAds;
			Advertisement.Show("rewardedVideo", options);
			return true;
		}
		return false;
	}

	private bool IsAdAvailable()
	{
		if (m_ShowingAd)
		{
			return false;
		}
		if (Gameplay.Instance.m_AdMobAds.IsVideoAvailable())
		{
			return true;
		}
		if (m_UnityAdsFallback && Advertisement.IsReady("rewardedVideo"))
		{
			return true;
		}
		return false;
	}

	private void RecheckAds()
	{
		if (IsAdAvailable())
		{
			m_CancelButton.SetActive(false);
			m_OKButton.SetActive(false);
			Invoke("EnableButtons", 4f);
			TryShowAd();
		}
		else
		{
			// Second and last attempt: if still no ad, the error window's close callback hides
			// this window and goes to Quests.
			ScreenSystem.ShowConfirmationWindow(Localization.Get("Error"), Localization.Get("BoostConfirmation_TryLater"), false, OnUserClosedInfoWindow);
		}
	}

	private void EnableButtons()
	{
		m_CancelButton.SetActive(true);
		m_OKButton.SetActive(true);
	}

	public void OnUserClosedInfoWindow()
	{
		ScreenSystem.ShowBoostConfirmationWindow(false);
		ScreenSystem.SwitchToScreen(ScreenSystem.ScreenId.Quests);
	}

	private void HandleShowResult(int result)
	{
		m_AdShownFinished = true;
		m_IsWatchingBoost = false;
		// Result 0 counts as success; any other code is reported as a failure with that code.
		if (result == 0)
		{
			// Activation is left to the next Update rather than run inside the ad callback.
			m_ActivateBoostNextFrame = true;
			return;
		}
		Gameplay.Instance.BoostAdFailed("AdMob " + result.ToString("0"));
		ScreenSystem.ShowBoostConfirmationWindow(false);
		ScreenSystem.SwitchToScreen(ScreenSystem.ScreenId.Quests);
	}

	private void HandleShowResultUnityAds(ShowResult result)
	{
		m_AdShownFinished = true;
		m_IsWatchingBoost = false;
		switch (result)
		{
		case ShowResult.Finished:
			m_ActivateBoostNextFrame = true;
			return;
		// Failed and Skipped both fall through to the failure report below; only Finished grants
		// the boost.
		case ShowResult.Failed:
			Debug.LogError("The ad failed to be shown.");
			break;
		case ShowResult.Skipped:
			Debug.Log("The ad was skipped before reaching the end.");
			break;
		}
		Gameplay.Instance.BoostAdFailed("UnityAds " + result.ToString());
		ScreenSystem.ShowBoostConfirmationWindow(false);
		ScreenSystem.SwitchToScreen(ScreenSystem.ScreenId.Quests);
	}

	private void OnApplicationPause(bool isPaused)
	{
		if (!isPaused)
		{
			ActivateBoostIfSufficientDuration();
		}
	}

	private void OnApplicationFocus(bool focus)
	{
		if (focus)
		{
			ActivateBoostIfSufficientDuration();
		}
	}

	private void ActivateBoostIfSufficientDuration()
	{
	}

	private void Update()
	{
		if (m_ActivateBoostNextFrame)
		{
			m_ActivateBoostNextFrame = false;
			ActivateBoost();
		}
	}

	private void ActivateBoost()
	{
		// The guard stops a second activation when several paths (auto-activation, ad result,
		// purchase) reach here.
		if (!m_BoostActivated)
		{
			m_BoostActivated = true;
			UAP_AccessibilityManager.Say(Localization.Get("Accessibility_BoostActiveDuration_XX").Replace("XX", Database.Instance.GetBoostDurationInMin().ToString("0")));
			m_ActivateBoostNextFrame = false;
			Gameplay.Instance.CompletedBoostAd();
			// Relies on BoostButton having set CurrentSlotIndex before the Boosts screen opened;
			// an unknown index yields null.
			QuickBoostSlot boostSlot = Gameplay.Instance.m_BoostsAndUpgrades.GetBoostSlot(BoostsScreen.CurrentSlotIndex);
			if (boostSlot == null)
			{
				Debug.LogWarning("Could not retrieve boost slot with index " + BoostsScreen.CurrentSlotIndex);
				Gameplay.Instance.BoostAdFailed("Invalid Slot " + BoostsScreen.CurrentSlotIndex.ToString("0"));
			}
			else
			{
				boostSlot.ActivateBoost(m_BoostID);
			}
			// The screen switch and closing slide happen even when the slot lookup failed.
			ScreenSystem.SwitchToScreen(ScreenSystem.ScreenId.Quests);
			CloseWindow();
		}
	}

	public void OnPurchaseAdFree()
	{
		// Buying needs both a network connection and a connected payment system; otherwise an
		// offline message is shown.
		if (!Gameplay.Instance.AreWeOnline() || !PaymentSystem.IsConnected())
		{
			ScreenSystem.ShowConfirmationWindow(Localization.Get("NoInternetConnection"), Localization.Get("SorryNoInternetConnection"));
		}
		else
		{
			PaymentSystem.PurchaseProduct("adfreeboosts", PurchaseSuccessful, PaymentSystemError);
		}
	}

	private void PurchaseSuccessful()
	{
		ActivateBoost();
	}

	private void PaymentSystemError(string errorMsg)
	{
		ScreenSystem.ShowConfirmationWindow(Localization.Get("Error"), errorMsg);
	}

	public void OnRestorePurchases()
	{
		// A restored purchase takes the same success and error callbacks as a new purchase.
		PaymentSystem.RestorePurchases(PurchaseSuccessful, PaymentSystemError);
	}
}
