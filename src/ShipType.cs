/// <summary>
/// The ships of the game; None is no ship. Saved by name in the ship JSON.
/// </summary>
public enum ShipType
{
    None,
    Arrow,
    Bulwark
}
