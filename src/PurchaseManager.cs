/*
 * Spends the player's soft, hard and token currencies for callers, and when a balance is short it
 * plays a sound and opens the matching popup instead. PurchaseItem either pays at once and calls
 * the handler, or keeps the handler so that CompleteTransaction can report the popup's outcome
 * later. Conversion helpers price a soft shortfall in hard currency, and hard into soft, using the
 * remote-config exchange rate. One lazily created instance is shared through Instance.
 */
using UnityEngine;
using MelriLor.Core;
using Profile;

public class PurchaseManager : MonoBehaviour
{
    public enum Result { Complete, CompleteConversion, Cancelled, StoreOpened};
    public enum Currency { Soft, Hard, Token };

    public delegate void PurchaseCompleteHandler(Result result);

    private PurchaseCompleteHandler m_purchaseHandler;

    static private PurchaseManager s_instance;

    /// <summary>
    /// On first access with nothing assigned, a new GameObject is created to carry the component.
    /// </summary>
    static public PurchaseManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject gameObject = new GameObject("PurchaseManager");
                s_instance = gameObject.AddComponent<PurchaseManager>();
            }

            return s_instance;
        }

        private set { s_instance = value; }
    }

    /// <summary>
    /// True while the topmost popup is one of the three that PurchaseItem opens when a balance is
    /// short.
    /// </summary>
    public bool IsInPurchaseFlow
    {
        get
        {
            var topPopup = PopupManager.Instance.TopPopUp;

            return (topPopup is CurrencyConvertPopUp) || (topPopup is StorePopup) || (topPopup is TokenInfoPopUp);
        }
    }

    /// <summary>
    /// Checks the balance without spending; an unmatched enum value returns false.
    /// </summary>
    public bool CanAffordItem(int cost, Currency type)
    {
        switch(type)
        {
            case Currency.Soft:
                return PlayerProfile.SoftCurrency.CanAfford(cost);
            case Currency.Hard:
                return PlayerProfile.HardCurrency.CanAfford(cost);
            case Currency.Token:
                return PlayerProfile.Tokens.CanAfford(cost);
        }

        return false;
    }

    /// <summary>
    /// Returns true only when the cost was paid here; on false the handler is stored for
    /// CompleteTransaction, to be called with the result the opened popup reports.
    /// </summary>
    public bool PurchaseItem(int cost, Currency type, PurchaseCompleteHandler handler)
    {
        // Starts as Cancelled so any path that does not pay falls through to the deferred branch
        // below.
        Result result = Result.Cancelled;

        switch (type)
        {
            case Currency.Soft:
                if (PlayerProfile.SoftCurrency.CanAfford(cost))
                {
                    PlayerProfile.SoftCurrency.Spend(cost, ProfileCurrency.ChangeType.Spent);
                    result = Result.Complete;
                }
                else
                {
                    AudioManager.Instance.PlayManagedSFX(FRAudioLibrary.Instance.CantAfford);

                    // The conversion popup is given the cost before it opens; if GetPopup returns
                    // null it is opened anyway without that update.
                    CurrencyConvertPopUp popUp = PopupManager.Instance.GetPopup<CurrencyConvertPopUp>();
                    if(popUp != null)
                    {
                        popUp.UpdateInfo(cost);
                    }
                    PopupManager.Instance.OpenPopup<CurrencyConvertPopUp>();
                }
                break;
            case Currency.Hard:
                if (PlayerProfile.HardCurrency.CanAfford(cost))
                {
                    PlayerProfile.HardCurrency.Spend(cost, ProfileCurrency.ChangeType.Spent);
                    result = Result.Complete;
                }
                else
                {
                    AudioManager.Instance.PlayManagedSFX(FRAudioLibrary.Instance.CantAfford);
                    PopupManager.Instance.OpenPopup<StorePopup>();
                }
                break;
            case Currency.Token:
                if (PlayerProfile.Tokens.CanAfford(cost))
                {
                    PlayerProfile.Tokens.Spend(cost, ProfileCurrency.ChangeType.Spent);
                    result = Result.Complete;
                }
                else
                {
                    AudioManager.Instance.PlayManagedSFX(FRAudioLibrary.Instance.CantAfford);
                    PopupManager.Instance.OpenPopup<TokenInfoPopUp>();
                }
                break;
        }

        //If the cost was successfully paid for
        if (result == Result.Complete)
        {
            if (handler != null)
            {
                handler(result);
            }
            return true;
        }

        //Wait for the user to purchase from the opened dialog
        m_purchaseHandler = handler;
        return false;
    }

    /// <summary>
    /// Spends every soft coin held and pays the rest in hard: a cost of 250 with 100 coins held at
    /// 50 soft per hard leaves 150 required, so 3 hard is spent. Affordability is not checked here;
    /// CanAffordConversion is the matching check.
    /// </summary>
    public void PurchaseWithConversion(int totalCost)
    {
        int softRequired = totalCost - PlayerProfile.SoftCurrency.Current;
        int softAvailable = PlayerProfile.SoftCurrency.Current;

        PlayerProfile.SoftCurrency.Spend(softAvailable, ProfileCurrency.ChangeType.Converted);
        PlayerProfile.HardCurrency.Spend(CalculatePremiumValueOfCoin(softRequired), ProfileCurrency.ChangeType.Spent);
    }

    public int PremiumCostWithConversion(int totalCost)
    {
        int softRequired = totalCost - PlayerProfile.SoftCurrency.Current;

        return CalculatePremiumValueOfCoin(softRequired);
    }

    public bool CanAffordConversion(int coin)
    {
        return PlayerProfile.HardCurrency.CanAfford(PremiumCostWithConversion(coin));
    }

    /// <summary>
    /// Divides by soft-per-hard and rounds up, so a partial unit costs a whole one: 120 coins at 50
    /// per hard is 2.4, charged as 3.
    /// </summary>
    private int CalculatePremiumValueOfCoin(int coin)
    {
        //This is basically rounding upwards
        return Mathf.CeilToInt((float)coin / Singleton<RemoteConfigManager>.Instance.Settings.SoftValueComparedToHard);
    }

    /// <summary>
    /// Passes the popup flow's result to the handler stored by the last PurchaseItem call that did
    /// not pay at once.
    /// </summary>
    public void CompleteTransaction(Result result)
    {
        if (m_purchaseHandler != null)
        {
            m_purchaseHandler(result);
        }
    }

    public bool CanAffordHardToSoftConversion(int hardQuantity)
    {
        return PlayerProfile.HardCurrency.CanAfford(hardQuantity);
    }

    /// <summary>
    /// Soft gained is hardQuantity times the rate, so 2 hard at 50 gives 100 soft, matching
    /// GetConvertedHardToSoftValue; the loss is recorded as Spent, the gain as Converted.
    /// </summary>
    public void ConvertHardToSoft(int hardQuantity)
    {
        PlayerProfile.HardCurrency.Spend(hardQuantity, ProfileCurrency.ChangeType.Spent);
        PlayerProfile.SoftCurrency.Increase(hardQuantity * Singleton<RemoteConfigManager>.Instance.Settings.SoftValueComparedToHard, ProfileCurrency.ChangeType.Converted);
    }

    public int GetConvertedHardToSoftValue(int hardQuantity)
    {
        return hardQuantity * Singleton<RemoteConfigManager>.Instance.Settings.SoftValueComparedToHard;
    }

    /// <summary>
    /// Any other CostType logs a warning and falls back to Soft.
    /// </summary>
    static public Currency CostTypeToCurrency(CostType type)
    {
        switch (type)
        {
            case CostType.Coin:
                return Currency.Soft;
            case CostType.Premium:
                return Currency.Hard;
            case CostType.Token:
                return Currency.Token;
        }

        Debug.LogWarning("Can't convert this type: " + type);
        return Currency.Soft;
    }

    /// <summary>
    /// An unmatched value logs a warning and yields CostType.None.
    /// </summary>
    static public CostType CurrencyToCostType(Currency type)
    {
        switch (type)
        {
            case Currency.Soft:
                return CostType.Coin;
            case Currency.Hard:
                return CostType.Premium;
            case Currency.Token:
                return CostType.Token;
        }

        Debug.LogWarning("Type does not convert");
        return CostType.None;
    }
}
