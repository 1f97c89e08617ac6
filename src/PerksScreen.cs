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

    public void AssignPerkItemToNextEmptySlot(UIPerkItem item)
    {
        if (Singleton<PerkManager>.Instance.EquipPerk(item.Data) != null)
        {
            item.SetState(UIPerkItem.State.Equipped);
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
