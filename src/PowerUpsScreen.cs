using Profile;

/// <summary>
/// The garage's power-up screen: an unlocked item picked becomes the profile's selected power-up;
/// a locked one only shows as picked. Every item shows its state again, the selected one as
/// Selected, and an item picked twice plays its reselect. An item's upgrade pays its next level
/// through the PurchaseManager.
/// </summary>
public class PowerUpsScreen : UIScreen
{
    private PowerUpData m_lockedSelection;

    public void _OnButtonClick_Back()
    {
        UIController.Transitioner.Transition(UITransitioner.TransitionType.Backward, this, UIController.GarageScreen);
    }

    /// <summary>Once the screen is in, its items are made and the profile's selection shows.</summary>
    public override void OnTransitionInFinished()
    {
        base.OnTransitionInFinished();
        ResetItems();
    }

    public void SelectPowerUpItem(UIPowerUpItem selected)
    {
        PowerUpData data = selected.Data;
        bool reselected = data == (data.Unlocked ? PlayerProfile.PowerUpProgress.SelectedPowerUp : m_lockedSelection);
        m_lockedSelection = data.Unlocked ? null : data;
        if (data.Unlocked)
        {
            PlayerProfile.PowerUpProgress.SelectedPowerUp = data;
        }
        ResetItems();
        if (!data.Unlocked)
        {
            selected.SetState(UIPowerUpItem.State.LockedSelected);
        }
        if (reselected)
        {
            selected.SetState(data.Unlocked ? UIPowerUpItem.State.Reselect : UIPowerUpItem.State.LockedReselect);
        }
    }

    /// <summary>
    /// Buys the item's next level; too little currency opens the convert popup or the store, and
    /// the level is raised once that purchase completes.
    /// </summary>
    public void UpgradePowerUpItem(UIPowerUpItem item)
    {
        PowerUpData data = item.Data;
        if (!data.Unlocked || data.AtMaxLevel)
        {
            return;
        }
        PurchaseManager.Instance.PurchaseItem(data.NextUpgradeCost.CostAmount, PurchaseManager.CostTypeToCurrency(data.NextUpgradeCost.Type), result =>
        {
            if (result == PurchaseManager.Result.Complete || result == PurchaseManager.Result.CompleteConversion)
            {
                PowerUpManager.Instance.AwardPowerUp(data.ShortName, data.CurrentLevel + 1, false);
                PlayerProfile.Save();
                ResetItems();
            }
        });
    }

    private void ResetItems()
    {
        foreach (UIPowerUpItem item in GetComponentsInChildren<UIPowerUpItem>(true))
        {
            item.ResetState();
            item.RefreshNotification();
            if (item.Data == PlayerProfile.PowerUpProgress.SelectedPowerUp)
            {
                item.SetState(UIPowerUpItem.State.Selected);
            }
        }
    }
}
