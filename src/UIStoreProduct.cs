using MelriLor.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A product box of the store popup: shows the catalogue price of ProductID, and its button buys it
/// through the store popup it sits in.
/// </summary>
public class UIStoreProduct : MonoBehaviour
{
    public string ProductID;
    public Text PriceLabel;
    public Button BuyButton;

    public void SetInteractive(bool interactive)
    {
        if (BuyButton != null)
        {
            BuyButton.interactable = interactive;
        }
    }

    public void Refresh()
    {
        FRStoreProduct product;
        bool found = Singleton<Store>.Instance.TryGetProduct(ProductID, out product);
        if (PriceLabel != null)
        {
            PriceLabel.text = found ? product.DefaultPrice : string.Empty;
        }
    }

    public void _OnButtonClick_Purchase()
    {
        FRStoreProduct product;
        StorePopup popup = GetComponentInParent<StorePopup>();
        if (popup != null && Singleton<Store>.Instance.TryGetProduct(ProductID, out product))
        {
            popup.PurchaseProduct(product);
        }
    }
}
