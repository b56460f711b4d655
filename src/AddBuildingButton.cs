/*
 * Shows the price of adding another building at one location and lets the player try to buy it.
 * Init stores the purchase callback and location type, and every later step reads that location's
 * price from Database and the player's money from Gameplay. A tap runs the callback only when the
 * money covers the price; otherwise it speaks a warning and plays a jiggle. Update refreshes the
 * label on a timer, so the price color follows money earned or spent elsewhere.
 */
using UnityEngine;

public class AddBuildingButton : MonoBehaviour
{
	public delegate void UpdateBuildingList();

	public UILabel m_PriceLabel;

	public UAP_BaseElement m_PriceLabel_Access;

	public UIButton m_BuyButton;

	public UIWidget m_Container;

	public TweenPosition m_NoMoneyTweenJiggle;

	private UpdateBuildingList m_UpdateBuildingsCallback;

	private Database.LocationTypes m_LocationType;

	private uint m_TempPrice;

	private ulong m_TempMoney;

	private bool m_NewBuildingAffordable;

	private bool m_NewBuildingAffordableLastUpdate;

	/// <summary>
	/// Starts at 1 second, so the first periodic refresh comes about a second after enabling; later
	/// refreshes come every 0.5 seconds.
	/// </summary>
	private float m_PriceRecheckTimer = 1f;

	public void AddBuilding()
	{
		// Price and money are read fresh on each tap rather than from the cached fields, so the
		// check matches the current state.
		uint buildingPrice = (uint)Database.Instance.GetBuildingPrice(m_LocationType);
		ulong money = Gameplay.Instance.GetMoney();
		if (money >= buildingPrice)
		{
			// The callback is run only here, so Init must have been called before the first tap.
			m_UpdateBuildingsCallback();
		}
		else
		{
			UAP_AccessibilityManager.Say(Localization.Get("Accessibility_NotEnoughGold"));
			m_NoMoneyTweenJiggle.enabled = true;
			// Resetting before playing restarts the jiggle from its start even if a previous
			// jiggle is still running.
			m_NoMoneyTweenJiggle.ResetToBeginning();
			m_NoMoneyTweenJiggle.PlayForward();
		}
		UpdateNewBuildingButton();
		UpdatePrice();
	}

	public void Init(UpdateBuildingList callback, Database.LocationTypes location)
	{
		m_UpdateBuildingsCallback = callback;
		m_LocationType = location;
		UpdateNewBuildingButton();
	}

	private void UpdatePrice()
	{
		m_TempPrice = (uint)Database.Instance.GetBuildingPrice(m_LocationType);
		m_TempMoney = Gameplay.Instance.GetMoney();
		m_NewBuildingAffordable = m_TempMoney >= m_TempPrice;
		// Redraws only when affordability flips against the last recorded value, which starts
		// false.
		if (m_NewBuildingAffordable != m_NewBuildingAffordableLastUpdate)
		{
			UpdateNewBuildingButton();
			m_NewBuildingAffordableLastUpdate = m_NewBuildingAffordable;
		}
	}

	private void Update()
	{
		m_PriceRecheckTimer -= Time.deltaTime;
		if (m_PriceRecheckTimer < 0f)
		{
			// Later checks run every half second, not at the initial one-second delay.
			m_PriceRecheckTimer = 0.5f;
			UpdateMoneyAndStorageDisplay();
		}
	}

	public void UpdateMoneyAndStorageDisplay()
	{
		UpdateNewBuildingButton();
	}

	private void UpdateNewBuildingButton()
	{
		m_TempPrice = (uint)Database.Instance.GetBuildingPrice(m_LocationType);
		m_TempMoney = Gameplay.Instance.GetMoney();
		m_PriceLabel.text = Gameplay.FormatMoneyString(m_TempPrice);
		m_PriceLabel_Access.m_Text = Localization.Get("Accessibility_AddProductionSlot_XX").Replace("XX", Gameplay.FormatMoneyString(m_TempPrice, false));
		// Example: with 500 money and a price of 800 the label turns Gameplay's red color; with
		// 800 or more it stays white.
		m_PriceLabel.color = ((m_TempMoney >= m_TempPrice) ? Color.white : Gameplay.Instance.m_RedColor);
	}
}
