/*
 * Window for buying a storage extension. Init shows the current storage, the extension size and
 * the price. OnBuy either buys and starts the count-up animation, or plays a shake tween and
 * speaks a not-enough-gold message. After a purchase, Update counts the storage label up toward
 * the goal while shrinking the shown extension amount. Closing slides the window off screen, and
 * the tween's completion closes it through ScreenSystem.
 */
using UnityEngine;


public class ExtendStorageWindow : MonoBehaviour
{

	public UIWidget m_MainContainer;
	
	public TweenPosition m_ClosingTween;

	public UILabel m_UpdradeCost;
	public TweenScale m_NoMoneyTween;

	public UILabel m_CurrentStorage;
	public UILabel m_Extenstion;
	public UAP_BaseElement m_Extenstion_Access;

	/// <summary>
	/// Holds the shown extension size; Init recomputes it and the count-up animation reduces it.
	/// </summary>
	float m_ExtensionAmount = 50.0f;

	float m_GoalAmount;
	float m_CurrentAmount;
	
	public ParticleSystem m_UpgradeFX;

	public TweenPosition m_CountUpTween;
	bool m_PlayUpgradeAnim = false;

	public UIPlaySound m_StorageUp;


	public void Init()
	{
		m_CurrentStorage.text = Gameplay.Instance.GetStorage().ToString("N0");
		m_CurrentAmount = Gameplay.Instance.GetStorage();
		// Storage per extension is scaled by the modifier and rounded; for example 50 × 1.2 gives
		// 60.
		m_ExtensionAmount = Mathf.RoundToInt( Gameplay.Instance.m_StoragePerExtension * Gameplay.Instance.GetStorageModifier() );
		m_Extenstion.text = "+" + m_ExtensionAmount.ToString("N0");
		// The screen reader text puts the same amount in place of the XX placeholder in the
		// localized string.
		m_Extenstion_Access.m_Text = Localization.Get("Accessibility_StorageUpgrade_XX").Replace("XX",m_ExtensionAmount.ToString("N0"));

		UpdatePriceLabel();
		
		m_MainContainer.height = (int)(ScreenSystem.GetUIRoot().activeHeight / 2.3f);

		Vector3 temp = m_MainContainer.transform.position;
		temp.y = 0.1f;
		m_MainContainer.transform.position = temp;
	}

	void UpdatePriceLabel()
	{
		//update price and color (green,red) as needed
		uint price = Gameplay.Instance.GetStoragePrice();
		
		m_UpdradeCost.text = Gameplay.FormatMoneyString(price); //NOTE WRRN: that can be too large for the UILabel via int
		
		// The price shows white when affordable and in the game's red color otherwise; it is
		// rechecked after each purchase.
		if(price <= Gameplay.Instance.GetMoney())
			m_UpdradeCost.color = Color.white;
		else
			m_UpdradeCost.color = Gameplay.Instance.m_RedColor;
	}

	public void OnCancel()
	{
		ScreenSystem.BlurScreen( false );
		CloseWindow();
	}

	public void OnBuy()
	{
		ulong money = Gameplay.Instance.GetMoney();
		uint price = Gameplay.Instance.GetStoragePrice();

		if(price <= money)
		{
			// The goal is taken before BuyStorage changes the storage.
			m_GoalAmount = Gameplay.Instance.GetStorage() + Mathf.RoundToInt( Gameplay.Instance.m_StoragePerExtension * Gameplay.Instance.GetStorageModifier() );
			Gameplay.Instance.BuyStorage();

			//update the price label
			UpdatePriceLabel();
			
			//play effect and sound
			PlayUpgradeAnim();
			m_StorageUp.Play();
		}
		else
		{
			m_NoMoneyTween.enabled = true;
			m_NoMoneyTween.ResetToBeginning();
			m_NoMoneyTween.PlayForward();

			// The speech interrupts queued element announcements.
			UAP_AccessibilityManager.Say( Localization.Get("Accessibility_NotEnoughGold"), true, true, UAP_AudioQueue.EInterrupt.Elements );
		}
	}

	//----------------------------------------------

	public void CloseWindow()
	{
		m_ClosingTween.to.y = -Screen.height*2;
		m_ClosingTween.enabled = true;
		m_ClosingTween.ResetToBeginning();
		m_ClosingTween.PlayForward();
	}
	
	public void CloseTweenDone()
	{
		ScreenSystem.ShowBuyExtraStorageWindow(false);
	}

	//--------------------------------------------

	public void Update()
	{
		//SUPER DUPER UGLY
		//update that lable overtime
		if(m_PlayUpgradeAnim)
		{
			if(m_CurrentAmount < m_GoalAmount)
			{
				// The rate is 50/2 = 25 units per second, so a 60-unit extension takes about 2.4
				// s.
				m_CurrentAmount += (50.0f / 2) * Time.deltaTime;
				m_ExtensionAmount -= (50.0f / 2) * Time.deltaTime;
				if(m_ExtensionAmount < 0)
				{
					m_ExtensionAmount = 0;
				}
			}
			// The test is strictly greater-than, so the animation stops only once the count passes
			// the goal; it then snaps to the goal and sets the count-up tween to play once.
			if(m_CurrentAmount > m_GoalAmount)
			{
				m_CurrentAmount = m_GoalAmount;
				m_ExtensionAmount = 0;
				
				m_PlayUpgradeAnim = false;
				m_CountUpTween.style = UITweener.Style.Once;
				
			}
			
			m_CurrentStorage.text = m_CurrentAmount.ToString("N0");
		}
	}
	
	public void PlayUpgradeAnim()
	{
		m_CountUpTween.ResetToBeginning();
		
		m_PlayUpgradeAnim = true;
		m_CountUpTween.enabled = true;
		
		// Each purchase makes a new copy of the particle object under the template's parent, so
		// repeated buys each get their own effect.
		GameObject go = GameObject.Instantiate(m_UpgradeFX.gameObject) as GameObject;
		go.transform.parent = m_UpgradeFX.gameObject.transform.parent;
		go.gameObject.SetActive(true);
	}
}
