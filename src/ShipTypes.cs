using System;

public static class ShipTypes
{
    /// <summary>
    /// The ship type of the given name; None for an empty or unknown name.
    /// </summary>
    public static ShipType Convert(string name)
    {
        ShipType type;
        if (!string.IsNullOrEmpty(name) && Enum.TryParse(name, out type) && Enum.IsDefined(typeof(ShipType), type))
        {
            return type;
        }
        return ShipType.None;
    }
}
