/*
 * Shows a currency amount as text beside an icon for its currency type. The amount overloads set
 * the text, optionally prefixed with "+", and then call the type-only overload. That overload
 * destroys the previous icon and instantiates the matching prefab from a CurrencyIconModels
 * component on a separately assigned prefab. Reward types are mapped onto cost types first.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrencyIconModel : MonoBehaviour
{
    [SerializeField] private bool m_displayPlusage;
    [SerializeField] private Transform m_icon;
    [SerializeField] private Text m_text;
    /// <summary>
    /// Only read for its CurrencyIconModels component, which holds the Coin, Premium and Token
    /// prefabs.
    /// </summary>
    [SerializeField] private GameObject m_currencyIconSpritesPrefab;

    private GameObject m_currencyIcon;

    public void SetState(CostType type)
    {
        CurrencyIconModels models = m_currencyIconSpritesPrefab.GetComponent<CurrencyIconModels>();
        if (m_currencyIcon != null)
        {
            Destroy(m_currencyIcon);
        }
        switch (type)
        {
            case CostType.Coin:
                if (models.Coin != null)
                {
                    m_currencyIcon = Instantiate(models.Coin, Vector3.zero, Quaternion.identity) as GameObject;
                }
                break;
            case CostType.Premium:
                if (models.Premium != null)
                {
                    m_currencyIcon = Instantiate(models.Premium, Vector3.zero, Quaternion.identity) as GameObject;
                }
                break;
            case CostType.Token:
                if (models.Token != null)
                {
                    m_currencyIcon = Instantiate(models.Token, Vector3.zero, Quaternion.identity) as GameObject;
                }
                break;
            default:
                break;
        }
        if (m_currencyIcon != null)
        {
            // Passing false keeps the prefab's local position, rotation and scale under the new
            // parent.
            m_currencyIcon.transform.SetParent(m_icon, false);
        }
    }

    public void SetState(CostType type, int costAmount)
    {
        if (m_displayPlusage)
        {
            // With m_displayPlusage set, an amount of 250 shows as "+" followed by 250 as
            // FormatCurrency formats it.
            Utilities.SetText(m_text, "+" + Utilities.FormatCurrency(costAmount));
        }
        else
        {
            Utilities.SetText(m_text, Utilities.FormatCurrency(costAmount));
        }
        SetState(type);
    }

    /// <summary>
    /// A currency reward shown as its cost type; other reward types show no icon.
    /// </summary>
    public void SetState(RewardType type, int amount)
    {
        // Starts as None, so unmapped reward types still show their amount but pick no icon
        // prefab.
        CostType costType = CostType.None;
        switch (type)
        {
            case RewardType.SoftCurrency:
                costType = CostType.Coin;
                break;
            case RewardType.HardCurrency:
                costType = CostType.Premium;
                break;
            case RewardType.Tokens:
                costType = CostType.Token;
                break;
        }
        SetState(costType, amount);
    }

}
