/*
 * Shows a mission reward as a currency icon with an amount, mapping soft, hard and token rewards
 * to the coin, premium and token icon states; perk rewards only hide the currency icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDailyMissionRewardIcon : MonoBehaviour
{
    public Text CurrencyAmount;    
    public CurrencyIconModel CurrencyIcon;
    public GameObject CurrencyIconParent;
    public GameObject PerksIconParent;
    
    /// <summary>
    /// Any other reward type leaves the icon state untouched while still activating its parent.
    /// </summary>
    public void SetCurrencyIconState(RewardType type, int currencyAmount)
    {
        CurrencyIconParent.SetActive(true);

        if (type == RewardType.SoftCurrency)
        {
            this.CurrencyIcon.SetState(CostType.Coin, currencyAmount);
        }
        else if (type == RewardType.HardCurrency)
        {
            this.CurrencyIcon.SetState(CostType.Premium, currencyAmount);
        }
        else if (type == RewardType.Tokens)
        {
            this.CurrencyIcon.SetState(CostType.Token, currencyAmount);
        }
    }

    public void SetPerksIconState(int quantity)
    {
        CurrencyIconParent.SetActive(false);
    }
}
