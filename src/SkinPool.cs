/// <summary>
/// Where a skin is won from: daily mission rewards or gifts.
/// </summary>
public enum SkinPool
{
    Mission,
    Gift
}
