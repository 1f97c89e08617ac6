/// <summary>
/// Opened by PurchaseManager when tokens are short: tells how tokens are earned; closing it cancels
/// the pending purchase.
/// </summary>
public class TokenInfoPopUp : UIPopup
{
    public void _OnButtonClick_Close()
    {
        PopupManager.Instance.ClosePopup();
        PurchaseManager.Instance.CompleteTransaction(PurchaseManager.Result.Cancelled);
    }
}
