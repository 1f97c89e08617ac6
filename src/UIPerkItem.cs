/*
 * A perk button on the perks screen. Initialise binds it to a PerkData and fills in the icon, glow
 * sprite and quantity label. ResetState records whether a free modifier covers the perk and picks
 * Available or Locked, and SetState turns that choice into Animator bools and shows either the
 * cost panel or the free panel. A click goes through SelectPerk: a usable perk asks the
 * PerksScreen to place this item in its next empty slot, and any other perk asks it to show the
 * locked-perk view. Awake caches the Animator, so it has to run before any SetState call.
 */
using UnityEngine;
using UnityEngine.UI;
using MelriLor;
using MelriLor.Core;

public class UIPerkItem : MonoBehaviour
{
    public Image IconImage;
    public Image IconGlowImage;
    public Text PriceLabel;    
    public Text FreeQuantityLabel;
    public Text LevelUnlockLabel;
    public GameObject CostParent;
    public GameObject FreeParent;
    public GameObject FreeNotificationParent;

    public PerkData Data { get { return m_perkData; } }

    /// <summary>
    /// Any one of three things is enough: the perk is unlocked, stored free uses remain, or a free
    /// modifier applies. A locked perk with a quantity of 2 is still usable.
    /// </summary>
    public bool CanUsePerk
    {
        get { return m_perkData.IsUnlocked || m_perkData.Quantity > 0 || m_isUsingFreeMod; }
    }

    public enum State
    {
        Locked,
        Equipped,
        Available,
        Free,
        LockedSelected,
        LockedReselect
    }
    
    private PerkData m_perkData;
    private Animator m_animator;
    private bool m_isUsingFreeMod;

    protected void Awake()
    {
        m_animator = GetComponent<Animator>();
    }

    public void SelectPerk()
    {
        if (CanUsePerk)
        {
            SelectSelfInPerkScreen();
        }
        else
        {
            SelectToolTip();
        }
    }

    /// <summary>
    /// Acts only when controllers are enabled and the pointer is not over a UI object, so mouse
    /// hovering does not also fire the controller highlight.
    /// </summary>
    public void ControllerHighlight()
    {
        if(!Singleton<IOSControllerManager>.Instance.ControllersEnabled) { return; }

        //need a better way to check this but I need to access controller whilst enabled 
        //using navigation up/down so we can't disable it
        if(UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) { return; }

        ControllerHighlightSelfInPerkScreen();
    }

    public void Initialise(PerkData perkData)
    {
        m_perkData = perkData;
        IconImage.sprite = perkData.Icon;
        FreeQuantityLabel.text = Utilities.FormatCurrency(perkData.Quantity);
        // The glow sprite is found in Resources by the icon's name plus "_glow", so an icon named
        // "Shield" loads "Shield_glow". Resources.Load returns null when no such asset exists,
        // which leaves the glow image without a sprite.
        IconGlowImage.sprite = Resources.Load<Sprite>(perkData.Icon.name + "_glow");
    }

    /// <summary>
    /// Reads m_perkData, so Initialise must come first. It also rewrites the price and lock labels
    /// from the data on every call.
    /// </summary>
    public void ResetState(bool isUsingFreeMod)
    {
        m_isUsingFreeMod = isUsingFreeMod;

        if (CanUsePerk)
        {
            SetState(State.Available);
        }
        else
        {
            SetState(State.Locked);
        }

        PriceLabel.text = Utilities.FormatCurrency(m_perkData.PremiumCost);
        LevelUnlockLabel.text = m_perkData.LockDescription;
    }

    /// <summary>
    /// Only Locked, Equipped and Available change anything. Free, LockedSelected and LockedReselect
    /// fall through the switch and leave the item as it is.
    /// </summary>
    public void SetState(State state)
    {
        switch (state)
        {
            case State.Locked:
                m_animator.SetBool("Locked", true);
                m_animator.SetBool("Selected", false);
                m_animator.SetBool("Unselected", false);

                CostParent.SetActive(false);
                FreeParent.SetActive(false);
                break;

            case State.Equipped:
                m_animator.SetBool("Locked", false);
                m_animator.SetBool("Selected", true);
                m_animator.SetBool("Unselected", false);

                CostParent.SetActive(true);

                // A free modifier takes precedence over stored quantity. The notification badge is
                // hidden because there is no count to show.
                if(m_isUsingFreeMod)
                {
                    CostParent.SetActive(false);
                    FreeParent.SetActive(true);
                    FreeNotificationParent.SetActive(false );
                }
                else if (m_perkData.Quantity > 0)
                {
                    CostParent.SetActive(false);
                    FreeParent.SetActive(true);
                    FreeNotificationParent.SetActive(true);
                    // While equipped, the label shows one fewer than the stored count, so 3 stored
                    // shows 2, with the equipped perk taken out.
                    SetFreeQuantity(m_perkData.Quantity - 1);
                }
                else
                {
                    CostParent.SetActive(true);
                    FreeParent.SetActive(false);
                }

                break;

            case State.Available:
                m_animator.SetBool("Locked", false);
                m_animator.SetBool("Selected", false);
                m_animator.SetBool("Unselected", true);

                if(m_isUsingFreeMod)
                {
                    CostParent.SetActive(false);
                    FreeParent.SetActive(true);
                    FreeNotificationParent.SetActive(false);
                }
                else if (m_perkData.Quantity > 0)
                {
                    CostParent.SetActive(false);
                    FreeParent.SetActive(true);
                    FreeNotificationParent.SetActive(true);
                    // While the perk is only available, the full stored count is shown.
                    SetFreeQuantity(m_perkData.Quantity);
                }
                else
                {
                    CostParent.SetActive(true);
                    FreeParent.SetActive(false);
                }
                break;
        }
    }

    private void SetFreeQuantity(int amount)
    {
        FreeQuantityLabel.text = Utilities.FormatCurrency(amount);
    }

    private void SelectSelfInPerkScreen()
    {
        UIController.Instance.PerksScreen.AssignPerkItemToNextEmptySlot(this);
    }

    private void ControllerHighlightSelfInPerkScreen()
    {
        UIController.Instance.PerksScreen.ControllerSelect(this);
    }

    private void SelectToolTip()
    {
        UIController.Instance.PerksScreen.SelectLockedPerk(this);
    }
}
