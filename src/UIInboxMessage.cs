using MelriLor.Core;
using MelriLor.PCubed;
using UnityEngine;

/// <summary>
/// One message in the inbox screen's list. Opened, a leaderboard reward message claims its reward
/// from the server; any other message is a gift, shown by the free gift popup.
/// </summary>
public class UIInboxMessage : MonoBehaviour
{
    public GameMessage Message { get; set; }

    public void _OnButtonClick_Open()
    {
        string rewardGUID;
        if (Helpers.TryGetTypedValue(Message.Data, GameMessageConstants.RewardGUID, out rewardGUID))
        {
            Singleton<RewardHandler>.Instance.ClaimLeaderboardRewards(rewardGUID, Message);
        }
        else
        {
            Singleton<PopupManager>.Instance.GetPopup<FreeGiftPopup>().Populate(Message);
            Singleton<PopupManager>.Instance.OpenPopup<FreeGiftPopup>();
        }
    }
}
