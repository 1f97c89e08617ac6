using UnityEngine.UI;

/// <summary>
/// The one-time offer's upsell: it sells the offer's product (ProductID, first_time_offer in the
/// scene) while the store has a price for it. When it was seen is recorded, in total play time, for
/// the next one.
/// </summary>
public class OneTimeOfferUpsellPopup : UIPopup
{
    public bool IsInitialised { get; set; }
    public Text PriceLabel;
    public string ProductID;

    protected override void OnEnable()
    {
        base.OnEnable();

        Profile.PlayerProfile.GameSettings.LastTimeFirstTimeOfferUpsellWasSeen = Profile.PlayerProfile.GameStatistics.TotalPlayTime;
        Profile.PlayerProfile.Save();
    }

    /// <summary>
    /// True when the store has the product with a price other than "0.00", which is then shown.
    /// </summary>
    public bool Populate()
    {
        FRStoreProduct product;
        IsInitialised = Store.Instance.TryGetProduct(ProductID, out product) && !string.IsNullOrEmpty(product.DefaultPrice) && product.DefaultPrice != "0.00";
        PriceLabel.text = IsInitialised ? product.DefaultPrice : string.Empty;
        return IsInitialised;
    }

    /// <summary>
    /// Buys the product through the store popup, which records the offer as bought.
    /// </summary>
    public void _OnButtonClick()
    {
        StorePopup storePopup = PopupManager.Instance.GetPopup<StorePopup>();
        storePopup.HookupEvents();

        FRStoreProduct product;
        if (Store.Instance.TryGetProduct(ProductID, out product))
        {
            storePopup.PurchaseProduct(product);
        }
    }

    public void _OnButtonClick_Close()
    {
        PopupManager.Instance.ClosePopup(UIController.GarageScreen);
    }
}
