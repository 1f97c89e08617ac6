/*
 * Records total play time as the last-seen stamp when the transition in begins, then saves the
 * profile; _Close simply closes the popup.
 */
using MelriLor;
using MelriLor.Core;
using MelriLor.Core.Animation;
using UnityEngine;

public class IOSUpsellPopup : UIPopup
{
    public IOSUpsellPopup()
    {
    }

    #region UIScreen Methods

    public override void OnBeginTransitionIn()
    {
        base.OnBeginTransitionIn();

        // Set date for next ipad upsell popup.
        Profile.PlayerProfile.GameSettings.LastTimeIOSUpsellWasSeen = Profile.PlayerProfile.GameStatistics.TotalPlayTime;
        Profile.PlayerProfile.Save();
    }

    #endregion

    public void _Close()
    {
        PopupManager.Instance.ClosePopup();
    }
}
