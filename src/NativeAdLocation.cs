/// <summary>
/// Where a native ad campaign is shown.
/// </summary>
public enum NativeAdLocation
{
    Inbox
}
