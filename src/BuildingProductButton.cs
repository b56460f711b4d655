/*
 * Drives one product slot in the building window: it shows the product sprite, a lock icon or a
 * secret icon depending on a numeric state, and passes its product to the window's selection
 * callback when clicked.
 */
using UnityEngine;

public class BuildingProductButton : MonoBehaviour 
{
    // Public
    public UISprite m_ProductTexture;
    public UISprite m_LockedIcon;
    public UISprite m_SecretIcon;

    public Database.Products m_Product;

    // Private
    private SelectProductDelegate m_ProductSelectedCallback;

    //-----------------------------------------------------------------------------------
    public void Init(Database.Products product, SelectProductDelegate callback, int iState, Database.Products chosenProduct)
    {
        m_Product               = product;
        m_ProductSelectedCallback           = callback;
        m_ProductTexture.spriteName         = Database.Instance.GetProductSpriteName(product);
        SetButtonState(iState);

        // The UIToggle starts checked only on the slot that holds the building's chosen product.
        GetComponent<UIToggle>().Set(chosenProduct == product);
    }

    //-----------------------------------------------------------------------------------
    public void ProductButtonClicked()
    {
        // A slot never given Init has no callback, so clicking it does nothing.
        if (m_ProductSelectedCallback != null)
            m_ProductSelectedCallback(m_Product);
    }

    //-----------------------------------------------------------------------------------
    public void SetButtonState(int iState)
    {
        // State 0 shows the product and is clickable, 1 adds the lock icon and stays clickable,
        // and 2 hides the product behind the secret icon and disables the button; any other value
        // changes nothing.
        if (iState == 0)
        {
            NGUITools.SetActive(m_ProductTexture.gameObject, true);
            NGUITools.SetActive(m_LockedIcon.gameObject, false);
            NGUITools.SetActive(m_SecretIcon.gameObject, false);
            GetComponent<UIButton>().isEnabled=true;
        }
        else if (iState == 1)
        {
            NGUITools.SetActive(m_ProductTexture.gameObject, true);
            NGUITools.SetActive(m_LockedIcon.gameObject, true);
            NGUITools.SetActive(m_SecretIcon.gameObject, false);
            GetComponent<UIButton>().isEnabled=true;
        }
        else if (iState == 2)
        {
            NGUITools.SetActive(m_ProductTexture.gameObject, false);
            NGUITools.SetActive(m_LockedIcon.gameObject, false);
            NGUITools.SetActive(m_SecretIcon.gameObject, true);
            GetComponent<UIButton>().isEnabled=false;
        }
    }

    public delegate void SelectProductDelegate(Database.Products product);   
}
