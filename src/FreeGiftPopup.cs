/*
 * Shows the welcome gift amounts from InboxManager and grants the rewards of the message passed to
 * Populate when collected.
 */
using UnityEngine;
using MelriLor.Core;
using MelriLor;

public class FreeGiftPopup : UIPopup
{
    public CurrencyIconModel Coin;
    public CurrencyIconModel Shard;

    private GameMessage m_message;

    public void Populate(GameMessage message)
    {
        m_message = message;

        // Either icon may be unassigned and is then skipped.
        if (Coin != null)
        {
            Coin.SetState(CostType.Coin, InboxManager.Instance.WelcomeRewardCoinsAmount);
        }

        if (Shard != null)
        {
            Shard.SetState(CostType.Premium, InboxManager.Instance.WelcomeRewardShardsAmount);
        }
    }

    public void Collect()
    {
        // The message is cleared after granting, so a repeated Collect, or one with no message,
        // only closes the popup.
        if (m_message != null)
        {
            RewardHandler.Instance.ActivateRewards(m_message.Rewards);

            UIController.Instance.HUD.GarageCurrencyDisplay.ActivateRewards(m_message.Rewards);

            Profile.PlayerProfile.GameSettings.SaveReadMessage(6); //do not remove. we need to save this in case. also this will work for the android builds.
            m_message.FlagMessageAsRead();
            m_message = null;
        }

        PopupManager.Instance.ClosePopup();
    }
}
