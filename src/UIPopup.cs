/// <summary>
/// A screen opened over the current one by the PopupManager. A popup hidden by another popup comes
/// back when that one closes, unless it is excluded from the stack.
/// </summary>
public class UIPopup : UIScreen
{
    public bool ExcludeFromStack { get; set; }
}
