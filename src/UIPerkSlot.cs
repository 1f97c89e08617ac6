/*
 * One perk slot on the perks screen. Initialise binds a PerkSlot, sets its localised title and
 * unlock-cost icon, and applies a state. SetPerk fills or empties the slot. SelectSlot asks
 * PerkManager for the slot's current state: a locked slot starts a purchase through
 * PurchaseManager, whose callback awards the slot and saves the profile, and a filled slot asks
 * the PerksScreen to remove its perk. Awake caches the Animator used by SetState.
 */
using UnityEngine;
using UnityEngine.UI;
using MelriLor;
using MelriLor.Core;
using System;


public class UIPerkSlot : MonoBehaviour
{
    [Header( "Localise" )]
    public string SlotID = "SLOT {}";	

    public Image PerkImage;
    public Image PerkGlowImage;
    public Text UnlockLevelText;           
    public Text SlotTitleText;
    public CurrencyIconModel CurrencyIcon;
    public Button SelectButton;

    
    /// <summary>
    /// The setter ignores the value it is given and always clears the item, so SetPerk is the only
    /// way to assign one.
    /// </summary>
    public UIPerkItem PerkItem { get { return m_perkItem; } set { m_perkItem = null; } }

    private UIPerkItem m_perkItem;
    private PerkSlot m_slot;

    private string m_slotTitle;

    private Animator m_animator;
    
    const string SlotPurchased =  "SFX/UI/SelectPerk";
    const string EmptySlotSelected = "SFX/UI/CantAfford";

    public enum State
    {
        Filled,
        Locked,
        Empty
    }

    protected void Awake()
    {
        m_animator = GetComponent<Animator>();
    }

    public void ControllerHighlight()
    {
        if(!Singleton<IOSControllerManager>.Instance.ControllersEnabled) { return; }

        //need a better way to check this but I need to access controller whilst enabled 
        //using navigation up/down so we can't disable it
        if(UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) { return; }

        // PerkItem is non-null only while the slot is filled, and the item repeats the controller
        // and pointer checks itself.
        if(PerkItem != null)
        {
            PerkItem.ControllerHighlight();
        }
    }

    public void SelectSlot()
    {
        // Reads the live slot from PerkManager rather than the cached m_slot. An unlocked, empty
        // slot falls through both branches and does nothing.
        if (!Singleton<PerkManager>.Instance.GetPerkSlot(m_slot.Number).Unlocked)
        {
            PurchaseSlot();
        }
        else if (!Singleton<PerkManager>.Instance.GetPerkSlot(m_slot.Number).IsEmpty)
        {
            RemovePerk();
        }
    }

    public void Initialise(PerkSlot perkSlot, State state)
    {
        m_slot = perkSlot;
        m_slotTitle = UILocalise.GetLocalizedString(SlotID, m_slot.Number);
        SlotTitleText.text = m_slotTitle;
        // With a cost type of UNKNOWN, the currency icon keeps whatever state it had.
        if (perkSlot.UnlockCost.Type != CostType.UNKNOWN)
        {
            CurrencyIcon.SetState(perkSlot.UnlockCost.Type, perkSlot.UnlockCost.CostAmount);
        }

        SetState(state);
    }

    public void SetPerk(UIPerkItem perkItem)
    {
        m_perkItem = perkItem;

        // Passing null empties the slot, and the Empty state puts the slot title back.
        if (m_perkItem == null)
        {
            SetState(State.Empty);
            return;
        }

        PerkImage.sprite = m_perkItem.Data.Icon;
        PerkGlowImage.sprite = Resources.Load<Sprite>(m_perkItem.Data.Icon.name + "_glow");

        // While filled, the title shows the localised perk name. Both Locked and Empty restore
        // m_slotTitle.
        SlotTitleText.text = UILocalise.GetLocalizedString(m_perkItem.Data.Name);

        SetState(State.Filled);
    }

    public void SetState(State state)
    {
        switch(state)
        {
            case State.Filled:
                m_animator.SetBool("Filled", true);
                m_animator.SetBool("Locked", false);
                m_animator.SetBool("Empty", false);
                break;

            case State.Locked:
                m_animator.SetBool("Filled", false);
                m_animator.SetBool("Locked", true);
                m_animator.SetBool("Empty", false);
                SlotTitleText.text = m_slotTitle;
                break;

            case State.Empty:
                m_animator.SetBool("Filled", false);
                m_animator.SetBool("Locked", false);
                m_animator.SetBool("Empty", true);
                SlotTitleText.text = m_slotTitle;
                break;
        }
        
    }

    private void PurchaseSlot()
    {
        // When PurchaseItem returns false, the select button is handed to UIController as the
        // previous selection. The completion callback decides the rest.
        if(!PurchaseManager.Instance.PurchaseItem(m_slot.UnlockCost.CostAmount, PurchaseManager.CostTypeToCurrency(m_slot.UnlockCost.Type),
            (result) => OnPurchaseComplete(result)))
        {
            if(SelectButton != null)
            {
                UIController.Instance.SetPreviousSelection(SelectButton.gameObject);
            }
        }
    }

    private void OnPurchaseComplete( PurchaseManager.Result result)
    {
        // Only the two completed results award the slot. Any other result changes nothing.
        if (result == PurchaseManager.Result.Complete ||
            result == PurchaseManager.Result.CompleteConversion)
        {
            // The unlock goes through PerkManager, which keeps it in the profile, saved here with
            // the price paid.
            Singleton<PerkManager>.Instance.AwardPerkSlot(m_slot.Number);
            Profile.PlayerProfile.Save();
            // A newly bought slot holds no perk, so it goes straight to Empty.
            SetState(State.Empty);

            Singleton<AudioManager>.Instance.PlayManagedSFX( SlotPurchased, false );
        }        
    }

    private void RemovePerk()
    {
        UIController.Instance.PerksScreen.RemovePerkFromSlot(m_slot.Number);
    }
    
}
