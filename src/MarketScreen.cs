/*
 * Shows the player's stored products as a scrollable list of market rows, along with a storage
 * fill bar and buttons for buying storage. UpdateMoneyAndStorageDisplay does the main refresh: it
 * redraws the storage bar, then walks every product index. A product gets a row through
 * GetProductButton the first time it has stock, and rows that already exist are updated. Update
 * calls this refresh on a half-second timer, and also on the next frame after LockUpdate(false)
 * flags a pending refresh; LockUpdate(true) freezes the product rows but not the storage bar.
 * OnBack stores the next screen and starts the fade-out, and GoToNextScreen switches to that
 * stored screen.
 */
using UnityEngine;
using MEC;
using System.Collections.Generic;

public class MarketScreen : GameScreen
{
	/// <summary>
	/// Set in Start before the UI root check, so it is assigned even when the rest of Start is
	/// skipped.
	/// </summary>
	public static MarketScreen Instance = null;

	public TweenAlpha			m_FadeInTween;
	public TweenAlpha			m_FadeOutTween;

	// Storage
	[Header("Storage")]
	public UILabel				m_StorageUsageLabel;
	public UIProgressBar		m_StorageFillBar;
	public UAP_BaseElement		m_StorageSize_Access;

	// Buy Storage
	[Header("Buy Storage Buttons")]
	public UIButton				m_Buy50Button;
	public UILabel				m_Buy50CostLabel;
	public UIButton				m_Buy100Button;
	public UILabel				m_Buy100CostLabel;
	public TweenScale			m_Buy50NoMoneyTween;
	public TweenScale			m_Buy100NoMoneyTween;
	public UIButtonScale		m_Buy50Scale;
	public UIButtonScale		m_Buy100Scale;

	// Product Grid
	public UIScrollView			m_ScrollView;
	public UIGrid				m_ProductGrid;

	/// <summary>
	/// While true, UpdateMoneyAndStorageDisplay stops after the storage bar and leaves the product
	/// rows untouched.
	/// </summary>
	private bool				m_Locked				= false;
	/// <summary>
	/// Set by LockUpdate(false) and consumed by Update on the next unlocked frame; the timed
	/// refresh also clears it.
	/// </summary>
	private bool				m_NeedsUpdate			= false;

	private ScreenSystem.ScreenId	m_NextScreen		= ScreenSystem.ScreenId.None;
	public	BetterList<MarketProductButton>	m_AllProductButtons	= new BetterList<MarketProductButton>();

	/// <summary>
	/// The first timed refresh comes after one second, and each later one comes half a second after
	/// the previous.
	/// </summary>
	private float					m_PriceRecheckTimer	= 1.0f;

	public override void Start()
	{
		base.Start();

		Instance	= this;

		if(ScreenSystem.GetUIRoot() == null)
		{
			return;
		}

		ScreenSystem.ShowTopAndBottomMenu(true);

		UpdateMoneyAndStorageDisplay();

		GameWorld.Show(false);
		ScreenSystem.ShowBackground(false);

		BottomMenu.SetScreenName(Localization.Get("City"));

		// This is because NGUI initializes a little late for bounds
		Timing.RunCoroutine(_ResetScrollView());
	}

	private void UpdateBuyStorageButtons()
	{

	}

	public override void Open()
	{
	}

	public void GoToNextScreen()
	{
		ScreenSystem.SwitchToScreen(m_NextScreen, null);
	}

	public override void OnBack()
	{
		ScreenSystem.CloseOpenWindows();

		m_NextScreen	= ScreenSystem.ScreenId.MapView;

		m_FadeOutTween.ResetToBeginning();
		m_FadeOutTween.PlayForward();

		GameWorld.Show(true);
	}

	public void UpdateMoneyAndStorageDisplay()
	{
		UpdateBuyStorageButtons();
		UpdateStorage();

		if(m_Locked)
		{
			return;
		}

		int nProductCount	= Database.sProductCount;
		for(int i = 0; i < nProductCount; i++)
		{
			Database.Products product	= (Database.Products)i;
			int nCurrentCount	= (int)Gameplay.Instance.GetProductCountInStorage(product);

			// Only a product with stock may get a new row; a product that already has a row is
			// still updated when its count drops to zero.
			MarketProductButton PMarketButton	= GetProductButton(product, nCurrentCount > 0);

			if(nCurrentCount == 0 && PMarketButton == null)
			{
				continue;
			}

			if(PMarketButton == null)
			{
				Debug.LogWarning("There are " + nCurrentCount.ToString("0") + " " + product.ToString() + " in storage, but the code didn't create a button for the market place" );
				continue;
			}

			PMarketButton.UpdateProductCount();
		}
	}

	private MarketProductButton GetProductButton(Database.Products product, bool addIfNotExists)
	{
		foreach(MarketProductButton PMarketButton in m_AllProductButtons)
		{
			if(PMarketButton.m_Product == product)
			{
				return PMarketButton;
			}
		}

		if(!addIfNotExists)
		{
			return null;
		}

		GameObject newProductButton						= NGUITools.AddChild(m_ProductGrid.gameObject, Resources.Load("UIElements/MarketProductButton") as GameObject);
		MarketProductButton PMarketProductButton	= newProductButton.GetComponent<MarketProductButton>();

		// Init container width
		PMarketProductButton.m_Container.width	= (int)m_ScrollView.panel.width;
		PMarketProductButton.m_Container.leftAnchor.target	= m_ScrollView.panel.transform;
		PMarketProductButton.m_Container.rightAnchor.target	= m_ScrollView.panel.transform;

		PMarketProductButton.Init(product);
		m_AllProductButtons.Add(PMarketProductButton);

		m_ProductGrid.Reposition();

        return PMarketProductButton;
	}

	public void UpdateMarketButtons()
	{
	}

	private IEnumerator<float> _ResetScrollView()
	{
		// Waits one frame so the panel and row sizes are valid before they are measured.
		yield return 0f;

		if(m_AllProductButtons.size > 0)
		{
			// The grid lays out every row with the first row's height, so all rows are expected to
			// share one height.
			m_ProductGrid.cellHeight	= m_AllProductButtons[0].m_Container.height;
			m_ProductGrid.Reposition();
		}

		foreach(MarketProductButton PMarketProductButton in m_AllProductButtons)
		{
			// Sale sliders start at zero, and the thumb becomes 1.25 times the slider height: a
			// 40-pixel slider gets a 50-pixel thumb.
			PMarketProductButton.m_SaleSlider.value	= 0.0f;

			// Fix the thumb height
			PMarketProductButton.m_SliderThumb.GetComponent<UIWidget>().height	= (int)(PMarketProductButton.m_SaleSlider.GetComponent<UIWidget>().height * 1.25f);
		}

		// Reset scroll view
		m_ScrollView.RestrictWithinBounds(true);
		m_ScrollView.ResetPosition();

		m_ProductGrid.Reposition();

		TipsManagement.Instance.OnMarketEntered(this);
	}

	public void BuyExtraStorage()
	{
		ScreenSystem.ShowBuyExtraStorageWindow(true);
	}

	public void SellAllProducts()
	{
		for(int i = 0; i < m_AllProductButtons.size; ++i)
		{
			m_AllProductButtons[i].OnSellAll();
		}
	}

	public void BuyStorage_Small()
	{
		ulong gameMoney		= Gameplay.Instance.GetMoney();
		uint gamePrice	= Gameplay.Instance.GetStoragePrice();

		// The uint price is widened to ulong for the comparison, so a price exactly equal to the
		// money still buys.
		if(gamePrice <= gameMoney)
		{
			Gameplay.Instance.BuyStorage();
		}
		else
		{
			// Enabling and resetting the no-money tween before playing it restarts it from the
			// start, even if it is mid-play.
			m_Buy50NoMoneyTween.enabled	= true;
			m_Buy50NoMoneyTween.ResetToBeginning();
			m_Buy50NoMoneyTween.PlayForward();
		}
	}

	/// <summary>
	/// Unlocking clears the lock and asks for a refresh of the product rows.
	/// </summary>
	public void LockUpdate(bool locked)
	{
		if(locked)
		{
			m_Locked		= true;
			m_NeedsUpdate	= false;
		}
		else
		{
			m_Locked		= false;
			m_NeedsUpdate	= true;
		}
	}

	private void Update()
	{
		m_PriceRecheckTimer	-= Time.deltaTime;
		if(m_PriceRecheckTimer < 0.0f)
		{
			m_NeedsUpdate			= false;
			m_PriceRecheckTimer		= 0.5f;
			UpdateMoneyAndStorageDisplay();
			return;
		}

		if(m_NeedsUpdate && !m_Locked)
		{
			m_NeedsUpdate			= false;
			UpdateMoneyAndStorageDisplay();
		}
	}

	public void UpdateStorage()
	{
		// The usage-to-capacity ratio fills the bar and picks its colour: up to 0.65 is green, up
		// to 0.8 is yellow and anything above is red, so a ratio of 0.7 is yellow.
		float amount	= Gameplay.Instance.GetStorageUsage() / Gameplay.Instance.GetStorage();

		m_StorageUsageLabel.text				= Gameplay.Instance.GetStorageUsageString();
		m_StorageSize_Access.m_Text				= Localization.Get("Accessibility_StorageSize") + " " + Gameplay.FormatMoneyString((uint)Gameplay.Instance.GetStorage());
		m_StorageFillBar.value					= amount;

		if (amount <= 0.65f)
		{
			m_StorageFillBar.foregroundWidget.color	= Color.green;
		}
		else if(amount <= 0.8f)
		{
			m_StorageFillBar.foregroundWidget.color	= Color.yellow;
		}
		else
		{
			m_StorageFillBar.foregroundWidget.color	= Color.red;
		}
	}
}
