using UnityEngine.UI;

/// <summary>
/// Opened by PurchaseManager when coins are short: offers to pay the missing coins in premium
/// currency, at the configured rate, and reports the outcome to the pending purchase.
/// </summary>
public class CurrencyConvertPopUp : UIPopup
{
    public Text CoinCostText;
    public Text PremiumCostText;

    private int m_cost;

    public void UpdateInfo(int cost)
    {
        m_cost = cost;
        Utilities.SetText(CoinCostText, Utilities.FormatCurrency(cost));
        Utilities.SetText(PremiumCostText, Utilities.FormatCurrency(PurchaseManager.Instance.PremiumCostWithConversion(cost)));
    }

    /// <summary>
    /// Pays with every coin held plus premium for the rest; without enough premium, the store opens.
    /// </summary>
    public void _OnButtonClick_Convert()
    {
        if (PurchaseManager.Instance.CanAffordConversion(m_cost))
        {
            PurchaseManager.Instance.PurchaseWithConversion(m_cost);
            PopupManager.Instance.ClosePopup();
            PurchaseManager.Instance.CompleteTransaction(PurchaseManager.Result.CompleteConversion);
        }
        else
        {
            PopupManager.Instance.OpenPopup<StorePopup>();
        }
    }

    public void _OnButtonClick_Close()
    {
        PopupManager.Instance.ClosePopup();
        PurchaseManager.Instance.CompleteTransaction(PurchaseManager.Result.Cancelled);
    }
}
