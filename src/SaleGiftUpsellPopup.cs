/// <summary>
/// Tells the player of a bonus sale: its button opens the store. When it was seen is recorded, in
/// total play time, for the next one.
/// </summary>
public class SaleGiftUpsellPopup : UIPopup
{
    protected override void OnEnable()
    {
        base.OnEnable();

        Profile.PlayerProfile.GameSettings.LastTimeSaleGiftUpsellWasSeen = Profile.PlayerProfile.GameStatistics.TotalPlayTime;
        Profile.PlayerProfile.Save();
    }

    public void _OnButtonClick_OpenStore()
    {
        PopupManager.Instance.OpenPopup<StorePopup>(true);
    }

    public void _OnButtonClick_Close()
    {
        PopupManager.Instance.ClosePopup(UIController.GarageScreen);
    }
}
