/// <summary>
/// The currency a price is paid in. None marks no cost or no currency; UNKNOWN is the same value
/// under the name UIPerkSlot uses.
/// </summary>
public enum CostType
{
    None,
    Coin,
    Premium,
    Token,
    UNKNOWN = None
}
