/*
 * Keeps the top bar in step with the game: the money and storage labels, their screen-reader text,
 * a storage-full warning and one indicator per quick-boost slot. Update refreshes money and
 * storage on a half-second timer, while the boost indicators are rebuilt every frame from the
 * unlocked slot count and what each slot holds. A flag makes the storage-full announcement speak
 * once per change from free to full. Clicking the boost bar opens the Quests screen unless that
 * screen is already current.
 */
using System;
using UnityEngine;

public class TopMenu : MonoBehaviour
{
	public UILabel m_MoneyLabel;

	public UAP_BaseElement m_MoneyLabel_Access;

	public UILabel m_StorageLabel;

	public UAP_BaseElement m_StorageLabel_Access;

	public TweenScale m_TweenStorageFull;

	public TweenScale m_TweenStorageFullConstant;

	public UISprite[] m_BoostIndicators;

	public TweenScale[] m_BoostScaleTweens;

	public int[] m_BoostUsedStates = new int[]
	{
		-1,
		-1,
		-1,
		-1
	};

	private string m_BoostLocked = "icon_padlock";

	private string m_BoostAvailable = "rewards";

	/// <summary>
	/// True while storage last had room, so the spoken storage-full notice fires only on the change
	/// to full and not on every refresh.
	/// </summary>
	private bool m_StorageHadSpaceLeft = true;

	/// <summary>
	/// The first timed refresh in Update comes one second after creation; after that the timer is
	/// reset to half a second.
	/// </summary>
	private float m_PriceRecheckTimer = 1f;

	private void OnEnable()
	{
		this.UpdateMoneyAndStorageDisplay();
	}

	public void UpdateMoneyAndStorageDisplay()
	{
		// Both guards leave the labels untouched, so OnEnable may run before play starts without
		// error.
		if (Gameplay.Instance == null)
		{
			return;
		}
		if (!Gameplay.Instance.IsActivelyPlaying())
		{
			return;
		}
		this.m_MoneyLabel.text = Gameplay.FormatMoneyString(Gameplay.Instance.GetMoney(), true);
		// The spoken text uses the unformatted money string (false) in place of the XX
		// placeholder.
		this.m_MoneyLabel_Access.m_Text = Localization.Get("Accessibility_YourMoney_XX", true).Replace("XX", Gameplay.FormatMoneyString(Gameplay.Instance.GetMoney(), false));
		this.m_StorageLabel.text = Gameplay.Instance.GetStorageUsageString();
		this.m_StorageLabel_Access.m_Text = Localization.Get("Accessibility_YourStorage_XX", true).Replace("XX", Gameplay.FormatNumberString((int)Gameplay.Instance.GetStorageUsage()));
		if (Gameplay.Instance.IsStorageFull())
		{
			this.m_StorageLabel.color = Gameplay.Instance.m_RedColor;
			this.m_TweenStorageFullConstant.enabled = true;
			// The heading is prefixed on every refresh while full, but the text is rebuilt from
			// scratch just above, so the prefix never stacks.
			this.m_StorageLabel_Access.m_Text = Localization.Get("Notification_StorageFull_Heading", true) + " " + this.m_StorageLabel_Access.m_Text;
			if (this.m_StorageHadSpaceLeft)
			{
				UAP_AccessibilityManager.Say(Localization.Get("Notification_StorageFull_Heading", true), true, true, UAP_AudioQueue.EInterrupt.Elements);
				this.m_StorageHadSpaceLeft = false;
			}
		}
		else
		{
			this.m_StorageLabel.color = Color.white;
			this.m_TweenStorageFullConstant.enabled = false;
			// Re-arms the one-time announcement for the next time storage fills.
			this.m_StorageHadSpaceLeft = true;
		}
	}

	public void StorageIsFullAlert()
	{
		this.m_TweenStorageFull.enabled = true;
		this.m_TweenStorageFull.ResetToBeginning();
		this.m_TweenStorageFull.PlayForward();
	}

    private void Update()
	{
		this.m_PriceRecheckTimer -= Time.deltaTime;
		if (this.m_PriceRecheckTimer < 0f)
		{
			// Reset to a fixed 0.5 s, not added to, so a long frame causes one refresh rather than
			// several.
			this.m_PriceRecheckTimer = 0.5f;
			this.UpdateMoneyAndStorageDisplay();
		}
		// Indicators at or past this count show the padlock; with a count of 2 and four
		// indicators, indices 2 and 3 are locked.
		int quickBoostSlotCount = Gameplay.Instance.GetQuickBoostSlotCount();
		for (int i = 0; i < this.m_BoostIndicators.Length; i++)
		{
			if (i >= quickBoostSlotCount)
			{
				// The sprite name is written only when it differs, not on every frame.
				if (this.m_BoostIndicators[i].spriteName != this.m_BoostLocked)
				{
					this.m_BoostIndicators[i].spriteName = this.m_BoostLocked;
				}
				this.m_BoostIndicators[i].color = new Color(1f, 1f, 1f);
				this.m_BoostScaleTweens[i].enabled = false;
			}
			else
			{
				QuickBoostSlot boostSlot = Gameplay.Instance.m_BoostsAndUpgrades.GetBoostSlot(i);
				if (boostSlot == null)
				{
					this.m_BoostScaleTweens[i].enabled = false;
				}
				else if (boostSlot.GetQuickBoost() == null)
				{
					// An unlocked empty slot is white with its scale tween running.
					this.m_BoostIndicators[i].color = new Color(1f, 1f, 1f);
					if (this.m_BoostIndicators[i].spriteName != this.m_BoostAvailable)
					{
						this.m_BoostIndicators[i].spriteName = this.m_BoostAvailable;
					}
					this.m_BoostScaleTweens[i].enabled = true;
				}
				else
				{
					// A filled slot is tinted cyan and holds still.
					this.m_BoostIndicators[i].color = new Color(0.235f, 1f, 0.93f);
					if (this.m_BoostIndicators[i].spriteName != this.m_BoostAvailable)
					{
						this.m_BoostIndicators[i].spriteName = this.m_BoostAvailable;
					}
					this.m_BoostScaleTweens[i].enabled = false;
				}
			}
		}
	}

	public void OnBoostBarClicked()
	{
		if (ScreenSystem.GetCurrentScreen() != null && ScreenSystem.GetCurrentScreen().GetComponent<GameScreen>().m_ScreenId == ScreenSystem.ScreenId.Quests)
		{
			return;
		}
		ScreenSystem.SwitchToScreen(ScreenSystem.ScreenId.Quests, null);
		ScreenSystem.EnablePrincessModel(false);
	}
}
