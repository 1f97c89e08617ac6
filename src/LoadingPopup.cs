/// <summary>
/// Shown while waiting on the server; never kept on the popup stack, so it does not come back after
/// the popup that replaces it.
/// </summary>
public class LoadingPopup : UIPopup
{
    protected override void Awake()
    {
        base.Awake();
        ExcludeFromStack = true;
    }
}
