/*
 * Market row for selling one product, either by dragging a slider or with fixed-amount buttons.
 * Init fills the labels and accessibility texts, enlarges the slider thumb's collider and hooks
 * its press event. While the thumb is held, the market list is locked and the product count is
 * frozen, and SliderMoved previews the units and money for the slider position. Releasing the
 * thumb sells that many and resets the row. SellProduct clamps to the stock, calls Gameplay, shows
 * a reward popup, announces the earnings and plays effects. Update refreshes the counts every half
 * second except during a drag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MEC;

public class MarketProductButton : MonoBehaviour
{

	
	public UIWidget m_Container;
	
	public UILabel m_ProductName;
	public UILabel m_CurrentProductAmount;
	public UILabel m_SalesPrice;
	public UILabel m_CurrentSalesAmount;
	public UISprite m_ProductTexture;
	public UISlider m_SaleSlider;
	public UIButton m_SliderThumb;
	private int m_PreviousSalesCountHelper;
	public GameObject m_SalePriceInaly;
	public TweenScale m_SaleScaleTween;
	public ParticleSystem m_SalesFX;
	
	public UIPlaySound m_SliderMoveSFX;
	public UIPlaySound m_GoodsSold;

	private uint m_SalePrice;
	private int m_ProductCount;
	bool m_AmountScaleTweenDone = true;

	public Database.Products m_Product;

	public Transform m_ArrowTargetSlider;
	
	public UIWidget m_NormalContainer;
	public UIWidget m_BlindModeContainer;

	/// <summary>
	/// True from thumb press to release; UpdateProductCount returns early while it is set, so the
	/// count the slider scales does not change mid-drag.
	/// </summary>
	bool m_IsDragging = false;

	[Header("Accessibility")]
	public UILabel m_ProductName_Access;
	public UAP_BaseElement[] m_SellButtons_Access;
	public UIButton[] m_SellButtons;
	
	/// <summary>
	/// Starts negative so the first Update refreshes at once.
	/// </summary>
	float m_RefreshTimer = -1.0f;
	
	public void Init (Database.Products product)
	{
		m_Product = product;

		m_IsDragging = false;
		
		NGUITools.SetActive( m_SalePriceInaly.gameObject, false );

		m_CurrentSalesAmount.text = "0";

		m_ProductName.text = Database.Instance.GetProductName( product );
		
		m_SalePrice = Database.Instance.GetProductSalePrice( m_Product );
		
		
		m_SalesPrice.text = Gameplay.FormatMoneyString( m_SalePrice );

		//accessibility
		m_SellButtons_Access[0].m_Text = Localization.Get("Accessibility_SellAll");
		// The index order is all, 50, 10, 1, the same order UpdateProductCount uses for
		// m_SellButtons.
		m_SellButtons_Access[1].m_Text = Localization.Get("Accessibility_SellButton")+ " 50";
		m_SellButtons_Access[2].m_Text = Localization.Get("Accessibility_SellButton")+ " 10";
		m_SellButtons_Access[3].m_Text = Localization.Get("Accessibility_SellButton")+ " 1";

		m_ProductTexture.spriteName = Database.Instance.GetProductSpriteName( product );

		UpdateProductCount();

		//slider stuff
		BoxCollider col = m_SliderThumb.GetComponent<BoxCollider>();
		// The collider grows to 1.5 times its size on every axis, which makes the thumb easier to
		// grab.
		col.size =Vector3.Scale( col.size, new Vector3(1.5f,1.5f,1.5f) );

		m_SaleSlider.value = 0.001f;

		// Removed in OnDestroy; each extra Init call would add another handler.
		UIEventListener.Get(m_SliderThumb.gameObject).onPress += ThumbReleased;

		// Waits one MEC frame, then forces the slider to redraw.
		Timing.RunCoroutine(_UpdateSlider());
	}

	public void SliderMoved()
	{
		// Units are the count times the slider value, rounded; 37 at 0.5 gives 18.5, which
		// Mathf.RoundToInt rounds to even as 18, so at price 25 the label shows 450 and the
		// remaining count is 19.
		int salesCountHelper  = Mathf.RoundToInt(m_ProductCount * m_SaleSlider.value);
		
		m_CurrentSalesAmount.text = Gameplay.FormatMoneyString(m_SalePrice * (ulong)salesCountHelper);
		m_CurrentProductAmount.text = (m_ProductCount - salesCountHelper).ToString("0");

		NGUITools.SetActive( m_SalePriceInaly.gameObject, m_IsDragging );
		
		//continously adjust sound pitch
		if(m_SaleSlider.value > 0.01f)
		{
			// The pitch rises from 1.0 to 1.2 as the slider reaches full.
			m_SliderMoveSFX.pitch = 1.0f + m_SaleSlider.value / 5.0f;
			m_SliderMoveSFX.Play();
		}
		
		m_PreviousSalesCountHelper = salesCountHelper;
	}

	IEnumerator<float> _UpdateSlider()
	{
		yield return 0.0f;
		
		m_SaleSlider.ForceUpdate();
	}

	public void AmountUpdateTweenDone()
	{
		m_AmountScaleTweenDone = true;
	}
	
	public void ThumbReleased(GameObject sender, bool bDown)
	{
		if ( !bDown )
		{
			// The amount comes from the count frozen at press and is then clamped to what is in
			// storage now.
			int salesCountHelper  = Mathf.RoundToInt(m_ProductCount * m_SaleSlider.value);
			
			int mySaleCount = Mathf.FloorToInt(Gameplay.Instance.GetProductCountInStorage( m_Product ));
			if ( salesCountHelper > mySaleCount )
			{
				salesCountHelper = mySaleCount;
			}

			if (salesCountHelper > 0)
			{
				SellProduct (salesCountHelper);
			}


			m_SaleSlider.value = 0;
			m_CurrentSalesAmount.text = "0";
			NGUITools.SetActive( m_SalePriceInaly, false );
			m_IsDragging = false;
			MarketScreen.Instance.LockUpdate( false ); //let the list update again. frome whatever may have happend in the meantime...

			UpdateProductCount ();
			// Sends UpdateStorage to every component under ScreenSystem, with no error if none
			// handles it.
			ScreenSystem.Instance.gameObject.BroadcastMessage( "UpdateStorage", SendMessageOptions.DontRequireReceiver );
		}
		else
		{
			m_IsDragging = true;
			MarketScreen.Instance.LockUpdate( true ); //disable list update, because it will mess with dragging

			//update counts real quick, that else move may go wrong
			m_ProductCount  = (int)Gameplay.Instance.GetProductCountInStorage(m_Product);
		}
	}

	void SellProduct( int currentSaleCount )
	{
		int mySaleCount = (int)Gameplay.Instance.GetProductCountInStorage( m_Product );
		if ( currentSaleCount > mySaleCount )
		{
			currentSaleCount = mySaleCount;
		}

		// With empty storage it returns before any sale, popup or sound.
		if ( mySaleCount <= 0 ) {
			return;
		}

		//NOTE changed the new function takes an unsigned int, so just cast, just in case :)
		Gameplay.Instance.SellProduct(m_Product, (uint)currentSaleCount);

		TipsManagement.Instance.SoldProduct( m_Product );

		//NOTE CASTING
		ulong moneyEarned = (ulong)(m_SalePrice * (ulong)currentSaleCount);
		
		// The popup becomes a child of the slider, and its root object is destroyed after 2.5 s.
		GameObject go = NGUITools.AddChild( m_SaleSlider.gameObject, Resources.Load( "UIElements/RewardPopup2D" ) as GameObject );
		UILabel popUp = go.transform.GetChild( 0 ).GetComponent<UILabel>();
		
		popUp.text = Gameplay.FormatMoneyString(moneyEarned, true);
		
		
		Destroy(popUp.transform.parent.gameObject, 2.5f);
		
		//accessibility
		string announcement = Localization.Get("Accessibility_EarnedMoney_XX").Replace("XX",Gameplay.FormatMoneyString( moneyEarned ) );

		// Stops current speech so the earnings announcement is not queued behind it.
		UAP_AccessibilityManager.StopSpeaking();
		UAP_AccessibilityManager.Say( announcement, true, true, UAP_AudioQueue.EInterrupt.Elements );

		m_SalesFX.gameObject.SetActive(true);
		m_SalesFX.Play();
		
		m_GoodsSold.Play();
	}
	
	public void UpdateProductCount()
	{
		if ( m_IsDragging ) {
			return;
		}

		m_ProductCount = (int)Gameplay.Instance.GetProductCountInStorage (m_Product);
		m_CurrentProductAmount.text = m_ProductCount.ToString ("0");

		m_ProductName_Access.text = m_ProductName.text + " " + UAP_AccessibilityManager.FormatNumberToCurrentLocale((uint)m_ProductCount);
		
		// Sell-all and sell-one need at least 1 unit, sell-50 needs 50 and sell-10 needs 10.
		m_SellButtons[0].isEnabled = m_ProductCount >= 1;
		m_SellButtons[1].isEnabled = m_ProductCount >= 50;
		m_SellButtons[2].isEnabled = m_ProductCount >= 10;
		m_SellButtons[3].isEnabled = m_ProductCount >= 1;
	}


	void Update()
	{
		m_RefreshTimer -= Time.deltaTime;
		if(m_RefreshTimer < 0)
		{
			//update twice a second
			m_RefreshTimer = 0.5f;
			UpdateProductCount();
		}
	}

	public void OnDestroy()
	{
		UIEventListener.Get(m_SliderThumb.gameObject).onPress -= ThumbReleased;
	}
	
	
	
	public void OnSellOne( int amount ) 
	{
		// The amount argument is ignored; each of these handlers sells its own fixed number.
		SellProduct( 1 );
	}
	
	public void OnSellTen( int amount )
	{
		SellProduct( 10 );
	}
	
	public void OnSellAll()
	{
		// Asks for 10 more than is stored; SellProduct clamps that to the stock, so everything is
		// sold.
		SellProduct( (int)Gameplay.Instance.GetProductCountInStorage( m_Product ) + 10 );
	}
	
	public void OnSellFifty( int amount )
	{
		SellProduct( 50 );
	}
	
	
}
