using System;

public static class ShipSkinTypes
{
    /// <summary>
    /// The skin type of the given name; None for an empty or unknown name.
    /// </summary>
    public static ShipSkinType Convert(string name)
    {
        ShipSkinType type;
        if (!string.IsNullOrEmpty(name) && Enum.TryParse(name, out type) && Enum.IsDefined(typeof(ShipSkinType), type))
        {
            return type;
        }
        return ShipSkinType.None;
    }
}
