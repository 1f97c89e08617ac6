/// <summary>
/// The skins of all ships; None is no skin. Saved by name in the ship JSON and named by the store's
/// "kit" products (property SkinID).
/// </summary>
public enum ShipSkinType
{
    None,
    ArrowStandard,
    ArrowEmber,
    ArrowFrost,
    BulwarkStandard,
    BulwarkRust,
    BulwarkGold
}
