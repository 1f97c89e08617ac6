/// <summary>
/// A skin of a ship model: its data and whether the player owns it.
/// </summary>
public class Skin
{
    public SkinData Data { get; private set; }
    public bool Unlocked { get; set; }

    public ShipSkinType Type
    {
        get { return Data.Type; }
    }

    public SkinPool Pool
    {
        get { return Data.Pool; }
    }

    public SkinShipModifierFreePerk Modifier
    {
        get { return Data.Modifier; }
    }

    public Skin(SkinData data)
    {
        Data = data;
        Unlocked = data.UnlockedByDefault;
    }
}
