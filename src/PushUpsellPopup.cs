/// <summary>
/// Asks the player to turn on push notifications: Accept registers the device, and once it is
/// registered the upsell is not shown again. When it was seen is recorded, in total play time, for
/// the next one.
/// </summary>
public class PushUpsellPopup : UIPopup
{
    protected override void OnEnable()
    {
        base.OnEnable();

        Profile.PlayerProfile.GameSettings.LastTimePushUpsellWasSeen = Profile.PlayerProfile.GameStatistics.TotalPlayTime;
        Profile.PlayerProfile.Save();
    }

    public void _OnButtonClick_Accept()
    {
        FRPCubedManager.RegisteredForPushNotificationsEvent += OnRegistered;
        FRPCubedManager.Instance.RegisterForPushNotifications();
        PopupManager.Instance.ClosePopup(UIController.GarageScreen);
    }

    public void _OnButtonClick_Close()
    {
        PopupManager.Instance.ClosePopup(UIController.GarageScreen);
    }

    private void OnRegistered()
    {
        FRPCubedManager.RegisteredForPushNotificationsEvent -= OnRegistered;
        Profile.PlayerProfile.GameSettings.PushUpsellIncentiveReceived = true;
        Profile.PlayerProfile.Save();
    }
}
