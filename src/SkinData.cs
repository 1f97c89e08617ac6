using UnityEngine;

/// <summary>
/// A skin as it ships with the game (an asset under Resources/Skins): its type, reward pool, whether
/// it is owned from the start, and the free perk it gives while worn (none when null).
/// </summary>
public class SkinData : ScriptableObject
{
    public ShipSkinType Type;
    public SkinPool Pool;
    public bool UnlockedByDefault;
    public SkinShipModifierFreePerk Modifier;
}
