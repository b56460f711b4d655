using UnityEngine;

/// <summary>
/// Homestead screen: shows the level built so far and the price of the next one, and builds it
/// when the player has the products and gold it asks for.
/// </summary>
public class HomesteadScreen : GameScreen
{
	public TweenAlpha	m_FadeOutTween;

	public UILabel		m_LevelLabel;
	public UILabel		m_PriceLabel;
	public UIButton		m_BuildButton;

	private float		m_UpdateTimer	= 0f;

	public override void Start()
	{
		base.Start();

		if(ScreenSystem.GetUIRoot() == null)
		{
			return;
		}

		ScreenSystem.ShowTopAndBottomMenu(true);
		GameWorld.Show(false);
		ScreenSystem.ShowBackground(true);
		BottomMenu.SetScreenName(Localization.Get("Homestead"));

		EventDelegate.Add(m_BuildButton.onClick, OnBuildNextLevel);

		UpdateDisplay();
	}

	private void Update()
	{
		// Storage changes while the screen is open, so affordability is checked now and then
		m_UpdateTimer -= Time.deltaTime;
		if(m_UpdateTimer < 0f)
		{
			m_UpdateTimer = 0.5f;
			UpdateDisplay();
		}
	}

	public void GoToNextScreen()
	{
		ScreenSystem.SwitchToScreen(ScreenSystem.ScreenId.MapView, null);
	}

	public override void OnBack()
	{
		ScreenSystem.CloseOpenWindows();

		m_FadeOutTween.ResetToBeginning();
		m_FadeOutTween.PlayForward();

		GameWorld.Show(true);
	}

	// UnlockNextLevel builds only what the player can afford
	public void OnBuildNextLevel()
	{
		Gameplay.Instance.m_Homestead.UnlockNextLevel();
		UpdateDisplay();
	}

	/// <summary>
	/// Level -1 means nothing is built, so the label shows the count of built levels.
	/// </summary>
	private void UpdateDisplay()
	{
		Homestead homestead = Gameplay.Instance.m_Homestead;

		m_LevelLabel.text = Localization.Get("Homestead_Level_XX_YY")
			.Replace("XX", (homestead.GetCurrentLevel() + 1).ToString("0"))
			.Replace("YY", homestead.GetLevelCount().ToString("0"));

		m_BuildButton.isEnabled = homestead.CanPlayerAffordBuildout();

		if(homestead.IsBuildoutCompleted())
		{
			m_PriceLabel.text = Localization.Get("Homestead_Completed");
			return;
		}

		// Each of the three entries shows what the player has and what is asked; Invalid means
		// gold at 10 per unit
		HomesteadLevels price = Database.Instance.GetHomesteadLevelPrice(homestead.GetCurrentLevel() + 1);
		string text = Localization.Get("Homestead_NextLevel");
		for(int i = 0; i < 3; ++i)
		{
			Database.Products product = price.m_Products[i];
			int count = price.m_ProductCount[i];

			if(product == Database.Products.Invalid)
			{
				text += "\n" + Gameplay.FormatMoneyString((ulong)(count * 10)) + " " + Localization.Get("GoldCoins");
			}
			else if(count > 0)
			{
				text += "\n" + Database.Instance.GetProductName(product) + ": " + Gameplay.Instance.GetProductCountInStorage(product).ToString("0") + "/" + count.ToString("0");
			}
		}
		m_PriceLabel.text = text;
	}
}
