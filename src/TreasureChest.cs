/*
 * Rolls a gold reward for a chest placed at a random world spot and pays it out when the chest is
 * clicked. Start derives the value from the player's money, owned locations, a random spread,
 * price rounding and the chest-value upgrade. OnClick moves the chest onto the overlay camera,
 * shows the opened art, credits the gold at once and schedules the popup and coin particles with
 * Invoke. The remaining methods fade the chest out or destroy it, either after a delay or
 * immediately.
 */
using System;
using UnityEngine;

public class TreasureChest : MonoBehaviour
{
	private uint m_GoldValue;

	public UIWidget m_Widget;

	public GameObject m_ClosedChest;

	public GameObject m_OpenedChest;

	public ParticleSystem m_CoinsFX;

	public UIPlaySound m_ClickedSFX;

	public UIPlaySound m_CoinsSFX;

	public AudioSource m_AccessibleSFX;

	private Vector2 m_Position;

	public TweenPosition m_CenterOnScreenTween;

	public TweenAlpha m_FadeOutTween;

	private bool m_WasOpened;

	public void Start()
	{
		// Five percent of current money, clamped to 250–50000; money 1000 gives 50, raised to 250,
		// while 2,000,000 gives 100000, cut to 50000.
		uint baseValue = (uint)Mathf.Max(Mathf.Min(Mathf.CeilToInt(Gameplay.Instance.GetMoney() * 0.05f), 50000), 250);
		if (Gameplay.Instance.OwnsLocation(Database.LocationTypes.Farm))
		{
			baseValue += 5000;
		}
		if (Gameplay.Instance.OwnsLocation(Database.LocationTypes.Furnace))
		{
			baseValue += 10000;
		}
		if (Gameplay.Instance.OwnsLocation(Database.LocationTypes.Mine))
		{
			baseValue += 15000;
		}
		// The 1000 floor is applied after the location bonuses, so a player with little money and
		// no locations still gets 1000.
		this.m_GoldValue = (uint)Mathf.Max(baseValue, 1000);
		// A ±15% spread, then rounded by Database.RoundPrice; for example 1000 × 1.1 gives 1100
		// before rounding.
		this.m_GoldValue = (uint)Database.RoundPrice(Mathf.CeilToInt(UnityEngine.Random.Range(0.85f, 1.15f) * this.m_GoldValue), true);
		if (UAP_AccessibilityManager.IsEnabled() && GameAudio.m_SFXEnabled)
		{
			this.m_AccessibleSFX.Play();
		}
		float percentageModifier = Gameplay.Instance.m_BoostsAndUpgrades.GetPercentageModifier(BoostBase.RewardType.TreasureChestValue, Database.LocationTypes.None, false);
		// The upgrade modifier is applied after rounding, so 10000 with a 1.2 modifier becomes
		// 12000 and the result need not be a rounded price.
		this.m_GoldValue = (uint)Mathf.RoundToInt(this.m_GoldValue * percentageModifier);
		this.m_Position = GameWorld.Instance.GetRandomTreasureChestPosition();
		this.m_Widget.transform.localPosition = this.m_Position;
		NGUITools.SetActive(this.m_ClosedChest, true);
		NGUITools.SetActive(this.m_OpenedChest, false);
	}

	public void OnClick()
	{
		// Guards against a second payout from repeated clicks.
		if (this.m_WasOpened)
		{
			return;
		}
		this.m_WasOpened = true;
		this.gameObject.transform.SetParent(ScreenSystem.Instance.m_OverlayCamera.transform);
		foreach (Transform child in this.gameObject.GetComponentsInChildren<Transform>(true))
		{
			// Every descendant, inactive ones included, is moved to layer 9 along with the
			// reparenting.
			child.gameObject.layer = 9;
		}
		this.m_FadeOutTween.ResetToBeginning();
		// Halts any fade-out already started, so an opened chest stays visible.
		this.m_FadeOutTween.enabled = false;
		if (UAP_AccessibilityManager.IsEnabled())
		{
			UAP_AccessibilityManager.Say(Localization.Get("Accessibility_TreasureChestValue_XX", true).Replace("XX", Gameplay.FormatMoneyString(this.m_GoldValue, false)), true, true, UAP_AudioQueue.EInterrupt.Elements);
			this.m_CoinsSFX.volume = 0.25f;
		}
		this.m_AccessibleSFX.Stop();
		NGUITools.SetActive(this.m_ClosedChest, false);
		NGUITools.SetActive(this.m_OpenedChest, true);
		this.m_CenterOnScreenTween.enabled = true;
		// The centering tween starts from wherever the chest sits now.
		this.m_CenterOnScreenTween.from = this.m_Widget.transform.localPosition;
		GameWorld.Instance.TreasureChestHasBeenOpened();
		Gameplay.Instance.TreasureChestOpened();
		Gameplay.Instance.ReceiveInvestment(this.m_GoldValue);
		// The gold is credited above before these visuals; particles come at 1.5 s and the popup
		// at 2 s.
		this.Invoke("MoneyPopUp", 2f);
		this.Invoke("MoneyParticles", 1.5f);
		this.m_CoinsSFX.Play();
	}

	public void OpenTweensFinished()
	{
		UnityEngine.Object.Destroy(this.gameObject, 4f);
	}

	public void RemoveTreasureChest()
	{
		this.m_FadeOutTween.enabled = true;
		this.m_FadeOutTween.ResetToBeginning();
		this.m_FadeOutTween.PlayForward();
	}

	public void FadeOutDone()
	{
		NGUITools.DestroyImmediate(this.gameObject);
	}

	public void OnDisable()
	{
		// A chest disabled while its fade-out tween is enabled is destroyed 0.1 s later.
		if (this.m_FadeOutTween.enabled)
		{
			UnityEngine.Object.Destroy(this.gameObject, 0.1f);
		}
	}

	public void MoneyPopUp()
	{
		this.m_ClickedSFX.Play();
		GameObject popup = NGUITools.AddChild(this.gameObject, Resources.Load("UIElements/TreasureChestRewardPopup2D") as GameObject);
		UILabel label = popup.transform.GetChild(0).GetComponent<UILabel>();
		label.text = Gameplay.FormatMoneyString(this.m_GoldValue, true);
		// The label's parent is the popup root, so this removes the whole popup after 7 s.
		UnityEngine.Object.Destroy(label.transform.parent.gameObject, 7f);
	}

	public void MoneyParticles()
	{
		this.m_CoinsFX.gameObject.SetActive(true);
	}
}
