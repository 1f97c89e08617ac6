/*
 * Shows an upsell for the single store product named by ProductID. Each enable stamps the profile
 * with the current total play time as the last time the offer was seen, then saves the profile. A
 * caller must run Populate, which fills the price label and returns whether the offer is shown.
 * The buy button passes the purchase to StorePopup, and close returns to the garage screen.
 */
using MelriLor;
using MelriLor.Core;
using MelriLor.Core.Animation;
using UnityEngine;
using UI.MessageView;
using UnityEngine.UI;

public class AcceleratorPackUpsellPopup : UIPopup
{
    public bool IsInitialised { get; set; }
    public Text PriceLabel;
    public string ProductID;

    protected override void OnEnable()
    {
        base.OnEnable();

        Profile.PlayerProfile.GameSettings.LastTimeDoublerUpsellWasSeen = Profile.PlayerProfile.GameStatistics.TotalPlayTime;
        Profile.PlayerProfile.Save();
    }

    public bool Populate()
    {
        // Reset first so every path that skips the checks returns false; with no one-time offer
        // product, PriceLabel is left untouched.
        IsInitialised = false;

        StorePopup storePopup = PopupManager.Instance.GetPopup<StorePopup>();
        storePopup.HookupEvents();

        if (storePopup.OneTimeOfferProduct != null)
        {
            FRStoreProduct product;

            if (Store.Instance.TryGetProduct(ProductID, out product))
            {
                // An empty price or "0.00" counts as unavailable: "0.99" sets true and shows that
                // text, while "0.00" sets false and clears the label.
                IsInitialised = !string.IsNullOrEmpty(product.DefaultPrice) && product.DefaultPrice != "0.00";
                if (PriceLabel != null)
                {
                    if (IsInitialised)
                    {
                        PriceLabel.text = product.DefaultPrice;
                    }
                    else
                    {
                        PriceLabel.text = string.Empty;
                    }
                }
            }
        }

        return IsInitialised;
    }

    private void Purchase()
    {
        StorePopup storePopup = PopupManager.Instance.GetPopup<StorePopup>();
        storePopup.HookupEvents();

        FRStoreProduct product;

        // If the product lookup fails, the click does nothing.
        if (Store.Instance.TryGetProduct(ProductID, out product))
        {
            storePopup.PurchaseProduct(product);
        }
    }

    public void _OnButtonClick()
    {
        Purchase();
    }

    public void _OnButtonClick_Close()
    {
        PopupManager.Instance.ClosePopup(UIController.GarageScreen);
    }
}
