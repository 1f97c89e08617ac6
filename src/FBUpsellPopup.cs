/*
 * Offers a currency incentive for connecting to Facebook. Each enable stamps the last-seen play
 * time, marks the upsell as seen and saves. The first enable fills Incentive from the sibling
 * FBIncentiveRewarder's currency type and quantity. Connect calls the rewarder and then returns to
 * the garage screen.
 */
using MelriLor;
using MelriLor.Core;
using MelriLor.Core.Animation;
using UnityEngine;

public class FBUpsellPopup : UIPopup
{
    public CurrencyIconModel Incentive;

    private bool m_initialised;

    public FBUpsellPopup()
    {
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Set date for next facebook upsell popup.
        Profile.PlayerProfile.GameSettings.LastTimeFacebookUpsellWasSeen = Profile.PlayerProfile.GameStatistics.TotalPlayTime;
        Profile.PlayerProfile.GameSettings.FacebookUpsellSeen = true;
        Profile.PlayerProfile.Save();

        // Populate runs once per instance, and later enables keep the icon state.
        if (!m_initialised)
        {
            Populate();
        }
    }

    private void Populate()
    {
        FBIncentiveRewarder rewarder = GetComponent<FBIncentiveRewarder>();
        // The rewarder's currency type is converted to a CostType for the icon.
        Incentive.SetState(PurchaseManager.CurrencyToCostType(rewarder.CurrencyType), rewarder.Quantity);

        m_initialised = true;
    }

    public void _OnButtonClick_ConnectToFacebook()
    {
        GetComponent<FBIncentiveRewarder>().Connect();
        PopupManager.Instance.ClosePopup(UIController.GarageScreen);
    }

    public void _OnButtonClick_Close()
    {
        // They clicked close, so let's NOT show it again.
        Profile.PlayerProfile.GameSettings.FacebookUpsellSeen = true;
        PopupManager.Instance.ClosePopup(UIController.GarageScreen);
    }
}
