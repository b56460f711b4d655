/*
 * Presents a location for purchase: its icon, name, description, price and four product sprites,
 * with an accessibility label for each. Init works out once whether the price exceeds current
 * money. OnBuy then either plays the warning tween, error sound and spoken notice, or buys the
 * location through GameWorld and starts the slide-out. OnCancel and a successful buy both end in
 * CloseWindow, and the window is hidden through ScreenSystem in CloseTweenDone.
 */
using UnityEngine;

public class BuyLocationWindow : MonoBehaviour 
{
    // -----------------------------------------------------------------------
    // Variabes
    public UIWidget m_MainContainer;

    public UISprite m_LocationTexture;
    public UILabel  m_LocationName;
    public UILabel  m_LocationCost;
    public UILabel  m_LocationDescription;
    public UIButton m_BuyButton;
    public UISprite m_CheckmarkSprite;
    public UIPlaySound m_BuyLocationSFX;

    /// <summary>
    /// Set only in Init; OnBuy reads this value rather than checking money again.
    /// </summary>
    private bool m_TooExpensive;

    private Database.LocationTypes    m_Location;

    [Header("Product Sprites")]
    public UISprite m_Product1Texture;
    public UISprite m_Product2Texture;
    public UISprite m_Product3Texture;
    public UISprite m_Product4Texture;

    public UAP_BaseElement[] m_Products;

    public UAP_BaseElement m_PurchaseLabel_Access;

    public TweenPosition m_NotEnoughMoneyTween;

    public TweenPosition m_ClosingTween;
    public UIPlaySound   m_ClosingSound;

    public UIPlaySound m_ErrorSound;

    public void Init(Database.LocationTypes location)
    {
        m_Location          = location;
        
        // The height is the UI root's active height over 1.75, truncated: 1080 gives 617.
        m_MainContainer.height = (int) (ScreenSystem.GetUIRoot().activeHeight / 1.75f);
        Vector3 pos = m_MainContainer.transform.position;
        // Sets the world-space y, not the local position as the building window does.
        pos.y = 0.1f;
        m_MainContainer.transform.position = pos;

        Database data       = Database.Instance;
        
        string locationIcon = string.Empty;

        // Location types not listed here leave the icon name empty.
        switch (m_Location)
        {
            case Database.LocationTypes.Blacksmith:  locationIcon = "Blacksmith_Normal"; break;
            case Database.LocationTypes.Lumberyard:  locationIcon = "Lumberyard_Normal"; break;
            case Database.LocationTypes.Mine:        locationIcon = "Mine_Normal"; break;
            case Database.LocationTypes.Jeweler:     locationIcon = "Jeweler_Normal"; break;
            case Database.LocationTypes.Quarry:      locationIcon = "Quarry_Normal"; break;
            case Database.LocationTypes.Workshop:    locationIcon = "Workshop_Normal"; break;
            case Database.LocationTypes.Furnace:     locationIcon = "Furnace_Normal"; break;
            case Database.LocationTypes.Farm:        locationIcon = "Farm_Normal"; break;
        }

        m_LocationTexture.spriteName  = locationIcon;

        m_LocationName.text           = Database.GetLocationName(location);
        m_LocationDescription.text    = Database.GetLocationDescription(location);
        // The database price is cast to uint before comparing, and money equal to the price counts
        // as affordable.
        uint price                    = (uint)data.GetLocationPrice(location);
        m_TooExpensive = price > Gameplay.Instance.GetMoney();
        if (m_TooExpensive)
        {
            m_LocationCost.color = Gameplay.Instance.m_RedColor;
        }
        else
        {
            m_LocationCost.color = UnityEngine.Color.white;
        }
        m_LocationCost.text           = Gameplay.FormatMoneyString(price);
        m_PurchaseLabel_Access.m_Text = Localization.Get("Accessibility_PurchasePrice") + ": " + Gameplay.FormatMoneyString(price, false)+" "+Localization.Get("GoldCoins");

        System.Collections.Generic.List<Database.Products> products = data.GetProductListForDepartment(location);

        // Pads the list with None so the four sprites and four accessibility elements below can be
        // indexed 0 to 3; a department with two products shows None's sprite and name in the last
        // two slots.
        while (products.Count < 4)
            products.Add(Database.Products.None);
        
        m_Product1Texture.spriteName = data.GetProductSpriteName(products[0]);
        m_Product2Texture.spriteName = data.GetProductSpriteName(products[1]);
        m_Product3Texture.spriteName = data.GetProductSpriteName(products[2]);
        m_Product4Texture.spriteName = data.GetProductSpriteName(products[3]);

        for (int i = 0; i < 4; i++)
        {
            m_Products[i].m_Text = data.GetProductName(products[i]);
        }
    }

    // -----------------------------------------------------------------------

    public void OnCancel()
    {
        // Removes the background blur before the slide-out.
        ScreenSystem.BlurScreen(false);
        CloseWindow();
    }

    public void OnBuy()
    {
        if (m_TooExpensive)
        {
            m_NotEnoughMoneyTween.enabled = true;
            m_NotEnoughMoneyTween.ResetToBeginning();
            m_NotEnoughMoneyTween.PlayForward();
            m_ErrorSound.Play();

            UAP_AccessibilityManager.Say(Localization.Get("Accessibility_NotEnoughGold"), true, true, UAP_AudioQueue.EInterrupt.Elements);
        }
        else
        {
            GameWorld.BuyLocation(m_Location);
            m_BuyLocationSFX.Play();
            // CloseWindow plays the closing sound too, so a successful buy plays both sounds.
            CloseWindow();
        }
    }

    public void CloseWindow()
    {
        m_ClosingSound.Play();

        // Slides the window to twice the screen height below, e.g. -1600 on an 800 pixel screen.
        m_ClosingTween.to.y = - (Screen.height*2.0f);

        m_ClosingTween.enabled = true;
        m_ClosingTween.ResetToBeginning();
        m_ClosingTween.PlayForward();
    }

    public void CloseTweenDone()
    {
        // Hides the window through ScreenSystem; no other state is reset.
        ScreenSystem.ShowBuyLocationWindow(false);
    }
}
