/*
 * Drives one quick-boost slot button, which has three visual states: locked, free and running a
 * boost. EnableBoostButton fetches the slot from Gameplay's boost list and picks which layer is
 * shown. Update then keeps the accessibility text, progress bar and time label in step with the
 * slot, and plays an activation effect once when BoostsScreen reports this slot as the one just
 * chosen. A tap shows info for a running boost, opens the boost list for a free slot, or explains
 * the lock.
 */
using UnityEngine;

public class BoostButton : MonoBehaviour
{
	public GameObject m_EnabledLayer;

	public GameObject m_DisabledLayer;

	public GameObject m_ActiveLayer;

	public UIProgressBar m_RemainingDurationBar;

	public UILabel m_RemainingDurationLabel;

	public UAP_BaseElement m_Label_Access;

	public TweenScale m_LockedTween;

	private bool m_ButtonEnabled;

	/// <summary>
	/// Stays -1 until EnableBoostButton assigns a slot.
	/// </summary>
	private int m_SlotIndex = -1;

	private QuickBoostSlot m_Slot;

	public ParticleSystem m_ActivationEffect;

	public void OnBoostButtonClick()
	{
		if (HasActiveBoost())
		{
			ScreenSystem.ShowBoostInfoWindow(true, m_Slot.GetQuickBoost());
			return;
		}
		if (m_ButtonEnabled)
		{
			// Records which slot was tapped so the Boosts screen and the boost confirmation window
			// know which slot to fill.
			BoostsScreen.CurrentSlotIndex = m_SlotIndex;
			ScreenSystem.SwitchToScreen(ScreenSystem.ScreenId.Boosts);
			return;
		}
		m_LockedTween.enabled = true;
		m_LockedTween.ResetToBeginning();
		m_LockedTween.PlayForward();
		ScreenSystem.ShowConfirmationWindow(Localization.Get("Quick_Boosts"), Localization.Get("CompleteMoreQuestsToUnlock"));
	}

	public void EnableBoostButton(bool bEnable, int slotIndex)
	{
		m_ButtonEnabled = bEnable;
		m_SlotIndex = slotIndex;
		m_Slot = Gameplay.Instance.m_BoostsAndUpgrades.GetBoostSlot(m_SlotIndex);
		NGUITools.SetActive(m_ActiveLayer, false);
		NGUITools.SetActive(m_EnabledLayer, bEnable);
		NGUITools.SetActive(m_DisabledLayer, !bEnable);
		// When the button is enabled and a boost is running, only the active layer stays visible.
		if (HasActiveBoost())
		{
			NGUITools.SetActive(m_ActiveLayer, bEnable);
			NGUITools.SetActive(m_EnabledLayer, !bEnable);
			NGUITools.SetActive(m_DisabledLayer, !bEnable);
		}
	}

	private void Update()
	{
		if (!HasActiveBoost())
		{
			// Once a boost ends the enabled layer may still be hidden behind the active layer, so
			// the layers are rebuilt.
			if (m_ButtonEnabled && !m_EnabledLayer.activeInHierarchy)
			{
				EnableBoostButton(true, m_SlotIndex);
			}
			m_Label_Access.m_Text = (m_ButtonEnabled ? Localization.Get("Accessibility_BoostAvailable") : Localization.Get("Accessibility_LockedBoostSlot"));
			return;
		}
		// The effect plays once: the shared index is reset to -1 right after, so the next frame
		// skips it.
		if (BoostsScreen.CurrentSlotIndex == m_SlotIndex)
		{
			PlayActivationFX();
			BoostsScreen.CurrentSlotIndex = -1;
		}
		float remainingSeconds = m_Slot.GetRemainingDurationInSeconds();
		// Fraction of the boost left, e.g. 300 of 600 seconds puts the bar at 0.5.
		m_RemainingDurationBar.value = remainingSeconds / m_Slot.GetBoostDurationInSeconds();
		m_RemainingDurationLabel.text = Gameplay.FormatTimeString(remainingSeconds, false);
		int minutes = 0;
		// Splits seconds into whole minutes and a remainder, e.g. 125.4 seconds becomes 2 minutes
		// and 5 seconds after rounding.
		while (remainingSeconds >= 60f)
		{
			remainingSeconds -= 60f;
			minutes++;
		}
		m_Label_Access.m_Text = Localization.Get("Accessibility_BoostDuration_XX_YY").Replace("XX", minutes.ToString("0")).Replace("YY", Mathf.RoundToInt(remainingSeconds).ToString("0")) + ", " + Localization.Get(m_Slot.GetQuickBoost().m_ID);
	}

	private void PlayActivationFX()
	{
		m_ActivationEffect.gameObject.SetActive(true);
		m_ActivationEffect.Play();
	}

	private bool HasActiveBoost()
	{
		// Before EnableBoostButton runs there is no slot, which counts as no boost.
		if (m_Slot == null)
		{
			return false;
		}
		return m_Slot.GetQuickBoost() != null;
	}

	public bool IsButtonEnabled()
	{
		return m_ButtonEnabled;
	}
}
