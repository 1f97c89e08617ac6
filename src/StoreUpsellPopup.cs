/*
 * Upsell popup kept out of the popup stack, whose buttons either close it or open the store popup.
 */
using UnityEngine;

public class StoreUpsellPopUp : UIPopup
{
    protected override void Awake()
    {
        ExcludeFromStack = true;
        InitialiseButtonSFX();
    }

    public void _Close()
    {
        PopupManager.Instance.ClosePopup(null);
    }

    public void _Confirm()
    {
        PopupManager.Instance.OpenPopup<StorePopup>(true);
    }
}
