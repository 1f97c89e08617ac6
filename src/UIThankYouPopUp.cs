/// <summary>
/// Thanks the player after a purchase made from the store popup.
/// </summary>
public class UIThankYouPopUp : UIPopup
{
    public void _OnButtonClick_Close()
    {
        PopupManager.Instance.ClosePopup();
    }
}
