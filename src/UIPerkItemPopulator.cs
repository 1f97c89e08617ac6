/*
 * Builds the perk grid. PopulateItems makes one UIPerkItem per PerkDatabase entry from the
 * template and puts it in the container with the same index. It flags the item as free when any
 * perk modifier from the ShipManager has the same perk type, then hands the new selectables to an
 * optional animation toggler. Refresh repeats that matching on the items that already exist, so
 * PopulateItems must run first.
 */
using UnityEngine;
using System.Collections.Generic;
using MelriLor;
using UnityEngine.UI;

public class UIPerkItemPopulator : MonoBehaviour
{
    [SerializeField]
    private UIPerkItem m_perkItemTemplate;
    [SerializeField]
    private List<Transform> m_perkItemContainers;

    private List<UIPerkItem> m_perksItems;

    public List<UIPerkItem> PerkItems { get { return m_perksItems; } }

    public void PopulateItems()
    {
        List<Selectable> populatedSelectables = new List<Selectable>();
        m_perksItems = new List<UIPerkItem>();

        List<SkinShipModifierFreePerk> availableFreeMods = MelriLor.Core.Singleton<ShipManager>.Instance.ModManager.GetPerkModifiers();

        List<PerkData> perks = PerkDatabase.Instance.Perks;
        for (int i = 0; i < perks.Count; ++i)
        {
            PerkData perk = perks[i];

            GameObject uiPerk = GameObject.Instantiate(m_perkItemTemplate.gameObject);
            UIPerkItem uiPerkItem = uiPerk.GetComponent<UIPerkItem>();
            
            // Containers are indexed by perk position, so there must be at least as many
            // containers as perks; otherwise the list indexer throws.
            uiPerk.transform.SetParent(m_perkItemContainers[i]);
            uiPerk.name = perk.ShortName;
            uiPerk.transform.localPosition = Vector3.zero;
            uiPerk.transform.localScale = Vector3.one;

            uiPerkItem.Initialise(perk);

            bool isUsingFreeMod = false;
            // A linear scan that stops at the first modifier of the matching type. Duplicate
            // modifiers make no difference.
            for (int j = 0; j < availableFreeMods.Count; ++j)
            {
                if(availableFreeMods[j].PerkType == perk.Type)
                {
                    isUsingFreeMod = true;
                    break;
                }
            }
            uiPerkItem.ResetState(isUsingFreeMod);

            m_perksItems.Add(uiPerkItem);
            populatedSelectables.Add(uiPerk.GetComponent<Selectable>());
        }

        // The template is only deactivated, not destroyed.
        m_perkItemTemplate.gameObject.SetActive(false);

        PopulatedSelectableAnimationTriggerToggler animationTriggerToggler = GetComponent<PopulatedSelectableAnimationTriggerToggler>();
        // The toggler is optional. Without it, the collected selectables are simply dropped.
        if (animationTriggerToggler != null)
        {
            animationTriggerToggler.SetPopulatedSelectables(populatedSelectables);
            animationTriggerToggler.Refresh();
        }
    }

    public void Refresh()
    {
        List<SkinShipModifierFreePerk> availableFreeMods = MelriLor.Core.Singleton<ShipManager>.Instance.ModManager.GetPerkModifiers();
        List<PerkData> perks = PerkDatabase.Instance.Perks;
        for (int i = 0; i < m_perksItems.Count; ++i)
        {
            bool isUsingFreeMod = false;
            for(int j = 0; j < availableFreeMods.Count; ++j)
            {
                if (availableFreeMods[j].PerkType == m_perksItems[i].Data.Type)
                {
                    isUsingFreeMod = true;
                    break;
                }
            }
            m_perksItems[i].ResetState(isUsingFreeMod);
        }
    }

    public UIPerkItem GetPerkItemWithPerkData(PerkData perkData)
    {
        // Compares PerkData by reference and returns null when no item holds that data.
        return m_perksItems.Find(perk => perk.Data == perkData);   
    }
}
