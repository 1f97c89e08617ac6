using System;

/// <summary>
/// A skin's modifier that makes one perk free to use while the skin is worn.
/// </summary>
[Serializable]
public class SkinShipModifierFreePerk
{
    public PerkType PerkType;
}
