/*
 * Shows a skin the player already owns and grants hard currency worth ShipManager's
 * DuplicateSkinValue in its place. Populate stores the skin, fills the icon and the "+amount"
 * text, and grants the reward at once through RewardHandler while flags on the garage currency
 * display are set. Collect clears the deduct flag, has the display animate the same reward list,
 * closes the popup and unloads the icon.
 */
using UnityEngine;
using System.Collections.Generic;
using MelriLor.Core;
using MelriLor;
using UnityEngine.UI;

public class DuplicateSkinPopup : UIPopup
{
    public UISkinReward SkinIcon;
    public Text CurrencyText;

    private Skin m_skin;
    private List<GameReward> m_consolationPrize;

    public bool IsPopulated
    {
        get { return m_skin != null; }
    }

    protected override void Awake()
    {
        InitialiseButtonSFX();

        base.Awake();
    }

    public void Populate(Skin skin)
    {
        // A null skin leaves any earlier state in place, so IsPopulated does not change.
        if (skin == null)
        {
            Log.Error("Skin is null.");
            return;
        }

        m_skin = skin;

        SkinIcon.Populate(m_skin);

        if (CurrencyText != null)
        {
            CurrencyText.text = "+" + ShipManager.Instance.DuplicateSkinValue;
        }

        UIController.Instance.HUD.GarageCurrencyDisplay.DelayUpdateUntilAnimationStarts = true;

        // The list is built once and reused, so later calls keep the amount read on the first
        // Populate.
        if (m_consolationPrize == null)
        {
            m_consolationPrize = new List<GameReward>();

            GameReward consolationPrize = new GameReward(RewardType.HardCurrency, ShipManager.Instance.DuplicateSkinValue);
            m_consolationPrize.Add(consolationPrize);
        }

        // Set true just before the grant; Collect sets it back to false before the display
        // animates the reward.
        UIController.Instance.HUD.GarageCurrencyDisplay.DeductDuplicateSkinValue = true;
        RewardHandler.Instance.ActivateRewards(m_consolationPrize);
    }

    public void OnButtonPress()
    {
        Collect();
    }

    private void Collect()
    {
        if (m_skin != null)
        {
            // Cleared first, so a second Collect skips the animation and only closes.
            m_skin = null;

            UIController.Instance.HUD.GarageCurrencyDisplay.DeductDuplicateSkinValue = false;
            UIController.Instance.HUD.GarageCurrencyDisplay.ActivateRewards(m_consolationPrize);
        }

        PopupManager.Instance.ClosePopup();

        SkinIcon.UnloadResources();
    }
}
