using MelriLor.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The garage's perk screen: a perk item picked goes into the next empty slot; a locked one shows
/// its lock description; a slot's perk can be taken out again.
/// </summary>
public class PerksScreen : UIScreen
{
    [SerializeField]
    private Text m_lockedDescription;

    private bool m_populated;

    /// <summary>
    /// The perk items and slots are made from their templates the first time the screen opens, and
    /// refreshed after that; then each slot shows the perk PerkManager holds in it, and that perk's
    /// item shows it equipped.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        UIPerkItemPopulator items = GetComponentInChildren<UIPerkItemPopulator>(true);
        UIPerkSlotPopulator slots = GetComponentInChildren<UIPerkSlotPopulator>(true);
        if (!m_populated)
        {
            items.PopulateItems();
            slots.PopulateSlots();
            m_populated = true;
        }
        else
        {
            items.Refresh();
            slots.Refresh();
        }
        for (int i = 0; i < slots.PerkSlots.Count; ++i)
        {
            PerkData perk = Singleton<PerkManager>.Instance.PerkSlots[i].Perk;
            if (perk != null)
            {
                UIPerkItem item = items.GetPerkItemWithPerkData(perk);
                item.SetState(UIPerkItem.State.Equipped);
                slots.PerkSlots[i].SetPerk(item);
            }
        }
    }

    public void _OnButtonClick_Back()
    {
        UIController.Transitioner.Transition(UITransitioner.TransitionType.Backward, this, UIController.GarageScreen);
    }

    public void AssignPerkItemToNextEmptySlot(UIPerkItem item)
    {
        PerkSlot slot = Singleton<PerkManager>.Instance.EquipPerk(item.Data);
        if (slot != null)
        {
            item.SetState(UIPerkItem.State.Equipped);
            int index = Singleton<PerkManager>.Instance.PerkSlots.IndexOf(slot);
            GetComponentInChildren<UIPerkSlotPopulator>(true).PerkSlots[index].SetPerk(item);
        }
    }

    public void ControllerSelect(UIPerkItem item)
    {
        SetSelected(item.gameObject);
    }

    public void SelectLockedPerk(UIPerkItem item)
    {
        m_lockedDescription.text = item.Data.LockDescription;
        item.SetState(UIPerkItem.State.LockedSelected);
    }

    public void RemovePerkFromSlot(int slotNumber)
    {
        PerkSlot slot = Singleton<PerkManager>.Instance.GetPerkSlot(slotNumber);
        if (slot == null || slot.IsEmpty)
        {
            return;
        }
        PerkData perk = slot.Perk;
        Singleton<PerkManager>.Instance.RemovePerk(slotNumber);
        foreach (UIPerkItem item in GetComponentsInChildren<UIPerkItem>(true))
        {
            if (item.Data == perk)
            {
                item.SetState(UIPerkItem.State.Available);
            }
        }
    }
}
