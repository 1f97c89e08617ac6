using UnityEngine;

/// <summary>
/// Asks the player to rate the game: Rate opens the game's store page and is not asked again. When
/// it was seen is recorded, in total play time, for the next one.
/// </summary>
public class RateGameUpsellPopup : UIPopup
{
    public string StorePageURL;

    protected override void OnEnable()
    {
        base.OnEnable();

        Profile.PlayerProfile.GameSettings.LastTimeRateGameWasSeen = Profile.PlayerProfile.GameStatistics.TotalPlayTime;
        Profile.PlayerProfile.Save();
    }

    public void _OnButtonClick_Rate()
    {
        Profile.PlayerProfile.GameSettings.RateGameRated = true;
        Profile.PlayerProfile.Save();
        Application.OpenURL(StorePageURL);
        PopupManager.Instance.ClosePopup(UIController.GarageScreen);
    }

    public void _OnButtonClick_Close()
    {
        PopupManager.Instance.ClosePopup(UIController.GarageScreen);
    }
}
