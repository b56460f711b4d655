/*
 * Shows a building's four product slots, the ingredients of the selected product, its sale price
 * and production time, and the controls to unlock a recipe or automate the building. Init fills
 * everything from Database and Gameplay and ends by calling ProductSelected for the building's
 * current product. Product buttons that are given ProductSelected as their callback call it back
 * when clicked. Two selections are kept: the previewed product, which may still be locked, and the
 * chosen product, which ProductSelected changes only for owned recipes and which Close hands to
 * the building. Unlocking re-runs Init and reselects the bought product, so once its recipe is
 * owned it becomes the chosen one.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingInfoWindow : MonoBehaviour
{
    public UIWidget m_MainContainer;

    public BuildingProductButton m_Product_1;
    public BuildingProductButton m_Product_2;
    public BuildingProductButton m_Product_3;
    public BuildingProductButton m_Product_4;

    /// <summary>
    /// Screen reader elements for the four product slots, indexed 0 to 3 in the same order as the
    /// department's product list; Init writes a name and an unlock hint into each.
    /// </summary>
    public UAP_BaseElement[] m_Products_Access;

    [Header("0 Ingredient Container")]
    public GameObject  m_Container_0Ingredient;
    public UISprite    m_Container_0Ingredient_Product;

    [Header("1 Ingredient Container")]
    public GameObject m_Container_1Ingredient;
    public UISprite m_Container_1Ingredient_I1;

    public UISprite m_Container_1Ingredient_Product;
    public UAP_BaseElement m_Container_1Ingredient_Product_Access;

    [Header("2 Ingredient Container")]
    public GameObject  m_Container_2Ingredients;
    public UISprite    m_Container_2Ingredients_I1;
    public UISprite    m_Container_2Ingredients_I2;
    public UISprite    m_Container_2Ingredients_Product;
    /// <summary>
    /// One accessibility element per ingredient, in the same order as the ingredient list from
    /// Database; the three-ingredient array below follows the same rule.
    /// </summary>
    public UAP_BaseElement[] m_Container_2Ingredient_Product_Access;

    [Header("3 Ingredient Container")]
    public GameObject  m_Container_3Ingredients;
    public UISprite    m_Container_3Ingredients_I1;
    public UISprite    m_Container_3Ingredients_I2;
    public UISprite    m_Container_3Ingredients_I3;
    public UISprite    m_Container_3Ingredients_Product;
    public UAP_BaseElement[] m_Container_3Ingredient_Product_Access;

    public UILabel     m_DepartmentName;
    public UILabel     m_ProductName;

    public UILabel     m_ProductSalesPrice;
    public UAP_BaseElement m_ProductSalesPrice_Access;
    public Transform   m_SalePriceInlay;

    public Transform   m_ProductionTimeInlay;
    public UILabel     m_ProductProductionTime;

    [Header("Automation")]
    public UILabel      m_AutomationPrice;
    public UAP_BaseElement m_AutomationPrice_Access;
    public UIButton     m_AutomationButton;
    public UILabel      m_AutomationText;
    public UILabel      m_AutomationTime;
    public TweenRotation m_AutomationAnimationTween;
    public GameObject   m_AutomationInlay;
    /// <summary>
    /// Restarted from its first frame each time automation is requested without enough money.
    /// </summary>
    public TweenPosition m_NotEnoughMoneyTween;

    [Header("Unlocking Product")]
    public UILabel m_UnlockPrice;
    public UAP_BaseElement m_UnlockPrice_Access;
    public GameObject m_UnlockInlay;
    public TweenPosition m_UnlockNotEnoughMoneyTween;
    public UIPlaySound m_UnlockProductSound;

    public TweenPosition m_ClosingTween;

    private Building               m_Building;
    /// <summary>
    /// Product that Close hands to the building; ProductSelected overwrites it only with products
    /// whose recipe the player owns.
    /// </summary>
    private Database.Products      m_ChosenProduct;
    /// <summary>
    /// Product last passed to ProductSelected, owned or not; the unlock price and the purchase use
    /// it, and it stops the same product from being announced twice.
    /// </summary>
    private Database.Products      m_CurrentlySelectedProduct;
    private Database.LocationTypes m_LocationType;
    private Location               m_Location;

    public Transform m_ArrowTarget_FirstProduct;
    public Transform m_ArrowTarget_OKButton;
    public Transform m_ArrowTarget_Automate;

    /// <summary>
    /// Tint for automation and unlock prices the player cannot afford; ingredient shortfalls use
    /// Gameplay's own red instead.
    /// </summary>
    private Color   m_RedColor  = new Color(0.815f,   0.0f, 0.0f);
    /// <summary>
    /// False while Init runs, so the ProductSelected call at the end of Init does not speak the
    /// "will now produce" announcement.
    /// </summary>
    private bool    m_IsInit    = false;

    // -----------------------------------------------------------------------

    private void Start ()
    {
        // Reads m_LocationType, which only Init assigns, so Init has to run before Unity calls
        // Start for the tips system to get the right department.
        TipsManagement.Instance.OnBuildingInfoWindowOpened(this,m_LocationType);
    }

    // -----------------------------------------------------------------------

    public void Init (Location location, Building building)
    {
        m_IsInit        = false;
        m_Building      = building;
        m_Location      = location;
        // Seeds both the button toggles and the chosen product that Close commits if the player
        // picks nothing else.
        m_ChosenProduct = building.GetProduct();

        m_LocationType  = location.GetLocationType();

        m_DepartmentName.text = Database.GetLocationName(m_LocationType);

        // Sizes the panel to the UI root's active height divided by 1.4, truncated: a root 1080
        // high gives 771.
        m_MainContainer.height = (int) (ScreenSystem.GetUIRoot().activeHeight / 1.4f);
        m_MainContainer.transform.localPosition = new Vector3(0,10,0);

        // All four slots start as hidden, disabled secrets, and the blocks below upgrade only some
        // of them, so calling Init again after an unlock rebuilds every slot state from scratch.
        m_Product_1.SetButtonState(2);
        m_Product_2.SetButtonState(2);
        m_Product_3.SetButtonState(2);
        m_Product_4.SetButtonState(2);

        List<Database.Products> products = Database.Instance.GetProductListForDepartment(m_LocationType);

        bool first = true;
        
        // Indexes products[0] to products[3] directly, so the department list must hold at least
        // four products. Only the first unowned product gets its unlock price appended, and any
        // later unowned one is told to unlock the previous product first. Example: with products 0
        // and 1 owned, slot 2 reads its name plus the price, and slot 3 reads its name plus the
        // unlock-previous hint.
        for (int i = 0; i < 4; i++) 
        {
            m_Products_Access[i].m_Text = Database.Instance.GetProductName(products[i]);
            
            if (!Gameplay.Instance.HasRecipe(products[i]))
            {
                if (first)
                {
                    first = false;

                    uint product_price = Database.Instance.GetProductRecipePrice(products[i]);

                    m_Products_Access[i].m_Text += ", "+Localization.Get("Accessibility_UnlockPrice")+" " + Gameplay.FormatMoneyString(product_price, false) + " " + Localization.Get("GoldCoins");
                }
                else
                {
                    m_Products_Access[i].m_Text += ": "+Localization.Get("Accessibility_YouMustUnlockPrevProduct");
                }
            }
        }

        // State 0 (product shown, clickable) goes to owned products. State 1 (product shown with a
        // lock, still clickable so it can be previewed and bought) goes to an unowned product
        // whose predecessor is owned. Example: owning only the first product gives the states 0,
        // 1, 2, 2, where the last two keep the secret state set above. The first slot cannot get
        // state 1, since it has no predecessor.
        if (products.Count >= 1)
        {
            if (Gameplay.Instance.HasRecipe(products[0]))
            {
                m_Product_1.Init(products[0], ProductSelected, 0, m_ChosenProduct);
            }
        }

        if (products.Count >= 2)
        {
            if (Gameplay.Instance.HasRecipe(products[1]))
            {
                m_Product_2.Init(products[1], ProductSelected, 0, m_ChosenProduct);
            }
            else if (Gameplay.Instance.HasRecipe(products[0]))
            {
                m_Product_2.Init(products[1], ProductSelected, 1, m_ChosenProduct);
            }
        }

        if (products.Count >= 3)
        {
            if (Gameplay.Instance.HasRecipe(products[2]))
            {
                m_Product_3.Init(products[2], ProductSelected, 0, m_ChosenProduct);
            }
            else if (Gameplay.Instance.HasRecipe(products[1]))
            {
                m_Product_3.Init(products[2], ProductSelected, 1, m_ChosenProduct);
            }
        }

        if (products.Count >= 4)
        {
            if (Gameplay.Instance.HasRecipe(products[3]))
            {
                m_Product_4.Init(products[3], ProductSelected, 0, m_ChosenProduct);
            }
            else if (Gameplay.Instance.HasRecipe(products[2]))
            {
                m_Product_4.Init(products[3], ProductSelected, 1, m_ChosenProduct);
            }
        }

        // Every ingredient container is hidden here; ProductSelected shows the one that matches
        // the chosen product's ingredient count, and with no chosen product all of them stay
        // hidden.
        NGUITools.SetActive(m_Container_0Ingredient, false);
        NGUITools.SetActive(m_Container_1Ingredient, false);
        NGUITools.SetActive(m_Container_2Ingredients, false);
        NGUITools.SetActive(m_Container_3Ingredients, false);

        // A manual building shows the automation price and button; an automated one shows the
        // rotation animation and the remaining time instead, which Update refreshes each frame.
        if (m_Building.IsManual())
        {
            SetAutomationText();

            uint price = Database.Instance.GetAutomationPrice(m_LocationType);

            m_AutomationPrice.text = Gameplay.FormatMoneyString(price);
            m_AutomationPrice_Access.m_Text = Localization.Get("Accessibility_AutomationPrice") + " " + Gameplay.FormatMoneyString(price, false)+" "+Localization.Get("GoldCoins");

            // Equality counts as affordable: a price of 500 against 500 gold is shown white.
            if (price <= Gameplay.Instance.GetMoney())
            {
                m_AutomationPrice.color = UnityEngine.Color.white;
            }
            else
            {
                m_AutomationPrice.color = m_RedColor;
            }

            NGUITools.SetActive(m_AutomationTime.gameObject, false);
        }
        else
        {
            m_AutomationPrice_Access.m_Text  = Localization.Get("Automated_Building");

            NGUITools.SetActive(m_AutomationInlay.gameObject, true);
            NGUITools.SetActive(m_AutomationButton.gameObject, false);
            // Enabling and resetting before PlayForward restarts the rotation from its first
            // frame, even if it has run before.
            m_AutomationAnimationTween.enabled = true;
            m_AutomationAnimationTween.ResetToBeginning();
            m_AutomationAnimationTween.PlayForward();
            NGUITools.SetActive(m_AutomationTime.gameObject, true);
        }

        // With no chosen product, the name is blanked and the unlock, sale price and production
        // time inlays are hidden; otherwise ProductSelected fills them.
        if (m_ChosenProduct != Database.Products.None)
        {
            ProductSelected(m_ChosenProduct);
        }
        else
        {
            m_ProductName.text = string.Empty;
            NGUITools.SetActive(m_UnlockInlay.gameObject, false);
            NGUITools.SetActive(m_SalePriceInlay.gameObject, false);
            NGUITools.SetActive(m_ProductionTimeInlay.gameObject, false);
        }

        m_IsInit = true;
    }

    // -----------------------------------------------------------------------

    private void SetIngredient(UISprite ingredientContainer, Database.Products ingredient, int ingredientCount)
    {
        // Sets the ingredient's sprite, then takes the first UILabel that GetComponentInChildren
        // finds from the sprite's parent as the count label, so each ingredient sprite must share
        // a parent with its own label. The count turns red when storage holds fewer than needed:
        // needing 3 with 2 stored shows a red 3.
        ingredientContainer.spriteName = Database.Instance.GetProductSpriteName(ingredient);

        ingredientContainer.transform.parent.GetComponentInChildren<UILabel>().text = ingredientCount.ToString();
        ingredientContainer.transform.parent.GetComponentInChildren<UILabel>().color = (Gameplay.Instance.GetProductCountInStorage(ingredient) >= ingredientCount) ? UnityEngine.Color.white : Gameplay.Instance.m_RedColor;
    }

    /// <summary>
    /// Called by the product buttons and by Init. It refreshes the name, sale price and production
    /// time for any product, including a locked one being previewed. It then shows the matching
    /// ingredient layout and either the automation inlay for an owned recipe or the unlock price
    /// for one that is not owned. Previewing a locked product and then closing keeps the previous
    /// choice, since only owned products update m_ChosenProduct.
    /// </summary>
    public void ProductSelected(Database.Products product)
    {
        m_ProductName.text = Localization.Get("Product_" + product.ToString());

        m_ProductSalesPrice.text      = Gameplay.FormatMoneyString(Database.Instance.GetProductSalePrice(product), false);
        m_ProductSalesPrice_Access.m_Text  = Database.Instance.GetProductSalePrice(product).ToString("0") + " " + Localization.Get("GoldCoins");

        string startColor  = "[00FF00]";
        string endColor    = "[-]";

        // The boost is looked up for the location that Database assigns to the product.
        float production_speed_modifier = Gameplay.Instance.m_BoostsAndUpgrades.GetPercentageModifier(BoostBase.RewardType.ProductionSpeed, Database.Instance.GetProductLocation(product));

        // The NGUI color tag wraps the time only when the production-speed modifier is below 1.0;
        // at 1.0 or above, and whenever the accessibility plugin is enabled, the label gets the
        // plain number.
        if (production_speed_modifier >= 1.0f)
        {
            startColor = string.Empty;
            endColor   = string.Empty;
        }

        if (UAP_AccessibilityManager.IsEnabled())
        {
            startColor = string.Empty;
            endColor   = string.Empty;
        }

        // Formatted with one decimal: a production time of 12.34 shows as 12.3.
        m_ProductProductionTime.text  = startColor + (Database.Instance.GetProductionTime(product)).ToString("0.0") + endColor;

        // Speaks only for a real change after Init: a different product that is not None and that
        // the player owns.
        if (m_IsInit &&
            product != m_CurrentlySelectedProduct &&
            product != Database.Products.None &&
            Gameplay.Instance.HasRecipe(product))
        {
            UAP_AccessibilityManager.Say(Localization.Get("Accessibility_ThisExpansionWillNowProduce_XX").Replace("XX", Database.Instance.GetProductName(product)), true, true, UAP_AudioQueue.EInterrupt.Elements);
        }

        // Recorded before the ingredient lookup, so m_CurrentlySelectedProduct keeps the real
        // product even if product is reset to None below.
        m_CurrentlySelectedProduct = product;

        if (Gameplay.Instance.HasRecipe(product))
        {
            m_ChosenProduct = product;
        }

        List<Database.Products> ingredientsForProduct = Database.Instance.GetIngredientsForProduct(product);
        List<int>               ingredientCounts      = Database.Instance.GetIngredientsCountForProduct(product);

        // With null counts, product becomes None. That skips the container and inlay updates and
        // makes the sale price and the tips notification below use None.
        if (ingredientCounts == null)
        {
            product = Database.Products.None;
        }

        if (ingredientCounts != null && product != Database.Products.None)
        {
            // The count picks which of the four containers is visible. ingredientsForProduct is
            // indexed in parallel, so it must be at least as long as the counts list. A count
            // above three matches no case and leaves the containers as they were.
            switch (ingredientCounts.Count)
            {
                case 0:
                    NGUITools.SetActive(m_Container_0Ingredient, true);
                    NGUITools.SetActive(m_Container_1Ingredient, false);
                    NGUITools.SetActive(m_Container_2Ingredients, false);
                    NGUITools.SetActive(m_Container_3Ingredients, false);

                    m_Container_0Ingredient_Product.spriteName = Database.Instance.GetProductSpriteName(product);
                    break;
                case 1:
                    NGUITools.SetActive(m_Container_0Ingredient, false);
                    NGUITools.SetActive(m_Container_1Ingredient, true);
                    NGUITools.SetActive(m_Container_2Ingredients, false);
                    NGUITools.SetActive(m_Container_3Ingredients, false);

                    m_Container_1Ingredient_Product.spriteName = Database.Instance.GetProductSpriteName(product);

                    SetIngredient(m_Container_1Ingredient_I1, ingredientsForProduct[0], ingredientCounts[0]);
                    m_Container_1Ingredient_Product_Access.m_Text = ingredientCounts[0].ToString("0") + " " + Database.Instance.GetProductName(ingredientsForProduct[0]);
                    break;
                case 2:
                    NGUITools.SetActive(m_Container_0Ingredient, false);
                    NGUITools.SetActive(m_Container_1Ingredient, false);
                    NGUITools.SetActive(m_Container_2Ingredients, true);
                    NGUITools.SetActive(m_Container_3Ingredients, false);

                    m_Container_2Ingredients_Product.spriteName = Database.Instance.GetProductSpriteName(product);

                    SetIngredient(m_Container_2Ingredients_I1, ingredientsForProduct[0], ingredientCounts[0]);
                    m_Container_2Ingredient_Product_Access[0].m_Text = ingredientCounts[0].ToString("0") + " " + Database.Instance.GetProductName(ingredientsForProduct[0]);

                    SetIngredient(m_Container_2Ingredients_I2, ingredientsForProduct[1], ingredientCounts[1]);
                    m_Container_2Ingredient_Product_Access[1].m_Text = ingredientCounts[1].ToString("0") + " " + Database.Instance.GetProductName(ingredientsForProduct[1]);
                    break;
                case 3:
                    NGUITools.SetActive(m_Container_0Ingredient, false);
                    NGUITools.SetActive(m_Container_1Ingredient, false);
                    NGUITools.SetActive(m_Container_2Ingredients, false);
                    NGUITools.SetActive(m_Container_3Ingredients, true);

                    m_Container_3Ingredients_Product.spriteName = Database.Instance.GetProductSpriteName(product);

                    SetIngredient(m_Container_3Ingredients_I1, ingredientsForProduct[0], ingredientCounts[0]);
                    m_Container_3Ingredient_Product_Access[0].m_Text = ingredientCounts[0].ToString("0") + " " + Database.Instance.GetProductName(ingredientsForProduct[0]);

                    SetIngredient(m_Container_3Ingredients_I2, ingredientsForProduct[1], ingredientCounts[1]);
                    m_Container_3Ingredient_Product_Access[1].m_Text = ingredientCounts[1].ToString("0") + " " + Database.Instance.GetProductName(ingredientsForProduct[1]);

                    SetIngredient(m_Container_3Ingredients_I3, ingredientsForProduct[2], ingredientCounts[2]);
                    m_Container_3Ingredient_Product_Access[2].m_Text = ingredientCounts[2].ToString("0") + " " + Database.Instance.GetProductName(ingredientsForProduct[2]);
                    break;
            }

            // An owned recipe shows the automation state. One that is not owned shows the unlock
            // price for the previewed product, red when it exceeds current money.
            if (Gameplay.Instance.HasRecipe(product))
            {
                NGUITools.SetActive(m_AutomationInlay.gameObject, true);
                SetAutomationText();
                NGUITools.SetActive(m_UnlockInlay.gameObject, false);
            }
            else
            {
                NGUITools.SetActive(m_AutomationInlay.gameObject, false);
                NGUITools.SetActive(m_UnlockInlay.gameObject, true);

                uint price = Database.Instance.GetProductRecipePrice(m_CurrentlySelectedProduct);

                m_UnlockPrice.text     = Gameplay.FormatMoneyString(price);
                m_UnlockPrice_Access.m_Text = Gameplay.FormatMoneyString(price, false)+" "+Localization.Get("GoldCoins");
                m_UnlockPrice.color = price <= Gameplay.Instance.GetMoney() ? UnityEngine.Color.white : m_RedColor;
            }
        }

        // Reached on every call, including the None case above.
        NGUITools.SetActive(m_SalePriceInlay.gameObject, true);
        NGUITools.SetActive(m_ProductionTimeInlay.gameObject, true);

        m_ProductSalesPrice.text      = Gameplay.FormatMoneyString(Database.Instance.GetProductSalePrice(product), false);
        m_ProductSalesPrice_Access.m_Text  = Database.Instance.GetProductSalePrice(product).ToString("0") + " " + Localization.Get("GoldCoins");

        // Tips receive the possibly reset product, so a product with no ingredient data arrives as
        // None.
        TipsManagement.Instance.OnProductSelected(this, m_LocationType, product);
    }

    /// <summary>
    /// Picks the automate prompt or the automated label from the building's current manual flag.
    /// </summary>
    private void SetAutomationText()
    {
        if (m_Building.IsManual())
        {
            m_AutomationText.text = Localization.Get("Automate_Building");
        }
        else
        {
            m_AutomationText.text = Localization.Get("Automated_Building");
        }
    }

    public void Close()
    {
        ScreenSystem.BlurScreen(false);

        // The target is twice the screen height downward, e.g. -2160 on a 1080 pixel screen, which
        // puts the window well below view.
        m_ClosingTween.to.y = -(Screen.height * 2.0f);

        m_ClosingTween.enabled = true;
        m_ClosingTween.ResetToBeginning();
        m_ClosingTween.PlayForward();

        // The chosen product is committed as soon as closing starts, before the slide-out ends.
        m_Building.SelectProduct(m_ChosenProduct);
        // Reaches ScreenSystem's object and all of its children; DontRequireReceiver lets the
        // message pass even when no component handles it.
        ScreenSystem.Instance.gameObject.BroadcastMessage("UpdateProductionInfo", UnityEngine.SendMessageOptions.DontRequireReceiver);
    }

    public void CloseTweenDone()
    {
        // Leaves the building alone, since Close has already updated it.
        ScreenSystem.ShowBuildingInfoWindow(false);

        TipsManagement.Instance.OnBuildingInfoWindowClosed(m_LocationType);
    }
    
    // -----------------------------------------------------------------------

    public void OnAutomationButtonPressed()
    {
        // The price is read from Database again on each press, and the check is strict, so money
        // equal to the price is enough.
        uint price = Database.Instance.GetAutomationPrice(m_LocationType);

        if (price > Gameplay.Instance.GetMoney())
        {
            m_NotEnoughMoneyTween.enabled = true;
            m_NotEnoughMoneyTween.ResetToBeginning();
            m_NotEnoughMoneyTween.PlayForward();
            UAP_AccessibilityManager.Say(Localization.Get("Accessibility_NotEnoughGold"), true, true, UAP_AudioQueue.EInterrupt.Elements);
        }
        else
        {
            Gameplay.Instance.AddAutomation(m_LocationType);

            // After the purchase, the button is disabled and hidden and the remaining time is
            // shown, which matches the automated layout Init builds when the window is reopened.
            m_Building.MakeMachine();

            m_AutomationButton.isEnabled = false;

            NGUITools.SetActive(m_AutomationTime.gameObject, true);
            NGUITools.SetActive(m_AutomationButton.gameObject, false);

            m_AutomationText.text  = Localization.Get("Automated_Building");

            m_AutomationAnimationTween.enabled = true;
            m_AutomationAnimationTween.ResetToBeginning();
            m_AutomationAnimationTween.PlayForward();

            UAP_AccessibilityManager.Say(Localization.Get("Accessibility_SlotIsAutomated"), true, true, UAP_AudioQueue.EInterrupt.Elements);
        }
    }

    /// <summary>
    /// Buys the recipe of the previewed product, or plays the not-enough-money tween and speaks a
    /// warning when money is short.
    /// </summary>
    public void OnUnlockButtonPressed()
    {
        uint price = Database.Instance.GetProductRecipePrice(m_CurrentlySelectedProduct);

        if (price > Gameplay.Instance.GetMoney())
        {
            m_UnlockNotEnoughMoneyTween.enabled = true;
            m_UnlockNotEnoughMoneyTween.ResetToBeginning();
            m_UnlockNotEnoughMoneyTween.PlayForward();
            UAP_AccessibilityManager.Say(Localization.Get("Accessibility_NotEnoughGold"), true, true, UAP_AudioQueue.EInterrupt.Elements);
        }
        else
        {
            Gameplay.Instance.BuyRecipe(m_CurrentlySelectedProduct);

            // Saved because Init ends by calling ProductSelected for the chosen product, which can
            // overwrite m_CurrentlySelectedProduct.
            Database.Products SelectedProduct = m_CurrentlySelectedProduct;

            // Re-running Init with the recipe now bought rebuilds the slot states and
            // accessibility texts, which moves the locked, clickable state and the unlock price
            // text on to the next product.
            Init(m_Location, m_Building);
            // Reselects the just unlocked product; it is announced only when the building made
            // another product, and the unlock message below follows.
            ProductSelected(SelectedProduct);

            m_UnlockProductSound.Play();

            UAP_AccessibilityManager.Say(Localization.Get("Accessibility_YouHaveUnlockedProdcut_XX").Replace("XX", Database.Instance.GetProductName(SelectedProduct)), true, true, UAP_AudioQueue.EInterrupt.Elements);
        }
    }

    /// <summary>
    /// Refreshes the wake-time label every frame, whether or not the label is currently shown.
    /// </summary>
    public void Update ()
    {
        m_AutomationTime.text = m_Building.GetRemainingWakeTimeAsString();
    }
}
