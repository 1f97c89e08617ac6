/// <summary>
/// The garage's power-up screen: the item picked becomes the profile's selected power-up, and every
/// item shows its state again.
/// </summary>
public class PowerUpsScreen : UIScreen
{
    public void _OnButtonClick_Back()
    {
        UIController.Transitioner.Transition(UITransitioner.TransitionType.Backward, this, UIController.GarageScreen);
    }

    public void SelectPowerUpItem(UIPowerUpItem selected)
    {
        Profile.PlayerProfile.PowerUpProgress.SelectedPowerUp = selected.Data;
        foreach (UIPowerUpItem item in GetComponentsInChildren<UIPowerUpItem>(true))
        {
            item.ResetState();
        }
    }
}
