/*
 * One loyalty day tile: it labels its day, shows a single reward visual chosen by reward type, and
 * overlays a complete state and a current-day highlight. SetState(Complete) hides every reward
 * visual, and the other states do not show them again, so SetReward must run again to bring a
 * reward back once a tile has been complete. Every object reference is optional, because the
 * EnableGameObject overloads skip null ones.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILoyaltyReward : MonoBehaviour
{
    /// <summary>
    /// Incomplete and Current both just hide the complete overlay; the current-day highlight is set
    /// separately with SetAsCurrentDay.
    /// </summary>
    public enum State
    {
        Incomplete,
        Complete,
        Current,
    }

    public GameObject CompleteState;
    public GameObject CurrentState;

    public CurrencyIconModel CurrencyReward;
    public Transform SkinReward;
    public Transform PerkReward;
    public Transform LargePerkReward;
    public Text[] DayTexts;

    public bool IsFinalDay;

    public string LocalisationKey = "ID_DM_DAY_FORMAT";
    public string KitKey = "ID_KIT";
    
    public void SetDayIndex(int day)
    {
        if (DayTexts != null)
        {
            int iLen = DayTexts.Length;
            for (int i = 0; i < iLen; ++i)
            {
                // The final day appends the kit text, giving the day format followed by a space
                // and the localised kit string; every label in DayTexts gets the same text.
                if (IsFinalDay)
                {
                    DayTexts[i].text = string.Format("{0} {1}", UILocalise.GetLocalizedString(LocalisationKey, day), UILocalise.GetLocalizedString(KitKey));
                }
                else
                {
                    DayTexts[i].text = UILocalise.GetLocalizedString(LocalisationKey, day);
                }
            }
        }
    }

    public void SetAsCurrentDay(bool isCurrent)
    {
        EnableGameObject(CurrentState, isCurrent);
    }

    public void SetReward(RewardType type, int quantity)
    {
        // Each case enables one reward visual and disables the others; the three currency types
        // share the currency icon and use the quantity as its amount.
        switch (type)
        {
            case RewardType.HardCurrency:
            case RewardType.SoftCurrency:
            case RewardType.Tokens:
                {
                    EnableGameObject(CurrencyReward, true);
                    EnableGameObject(SkinReward, false);
                    EnableGameObject(PerkReward, false);
                    EnableGameObject(LargePerkReward, false);
                    CurrencyReward.SetState(type, quantity);
                }
                break;
            case RewardType.PerkPack:
                {
                    EnableGameObject(CurrencyReward, false);
                    EnableGameObject(SkinReward, false);
                    EnableGameObject(PerkReward, true);
                    EnableGameObject(LargePerkReward, false);
                }
                break;
            case RewardType.PerkPackLarge:
                {
                    EnableGameObject(CurrencyReward, false);
                    EnableGameObject(SkinReward, false);
                    EnableGameObject(PerkReward, false);
                    EnableGameObject(LargePerkReward, true);
                }
                break;
            case RewardType.ShipSkins:
                {
                    EnableGameObject(CurrencyReward, false);
                    EnableGameObject(SkinReward, true);
                    EnableGameObject(PerkReward, false);
                    EnableGameObject(LargePerkReward, false);
                }
                break;
            default:
                {
                    // Unknown types only log, leaving the visuals from the previous call.
                    MelriLor.Core.Log.Error("Unsupported type. " + type);
                }
                break;
        }
    }

    public void SetState(State state)
    {
        switch (state)
        {
            case State.Incomplete:
                EnableGameObject(CompleteState, false);                
                break;

            case State.Complete:
                // A complete day shows only the overlay, not its reward.
                EnableGameObject(CompleteState, true);

                //disable any of the reward objects
                EnableGameObject(CurrencyReward, false);
                EnableGameObject(SkinReward, false);
                EnableGameObject(PerkReward, false);
                EnableGameObject(LargePerkReward, false);
                break;

            case State.Current:
                EnableGameObject(CompleteState, false);                
                break;
        }
    }

    /// <summary>
    /// Overloads take a Transform, a component or a GameObject, so any field type can be toggled
    /// without a null check at the call site.
    /// </summary>
    private void EnableGameObject(Transform go, bool enable)
    {
        if (go != null)
        {
            go.gameObject.SetActive(enable);
        }
    }

    private void EnableGameObject(MonoBehaviour go, bool enable)
    {
        if (go != null)
        {
            go.gameObject.SetActive(enable);
        }
    }

    private void EnableGameObject(GameObject go, bool enable)
    {
        if (go != null)
        {
            go.SetActive(enable);
        }
    }
}
