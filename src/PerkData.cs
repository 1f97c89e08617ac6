/*
 * Abstract ScriptableObject asset for a perk, holding display text, icon, quantity, type and a
 * premium unlock cost; subclasses define how it is added to and removed from a ship.
 */
using UnityEngine;

public abstract class PerkData : ScriptableObject
{
    public const string ResourceDataPath = "PerkData/";
    public const string FullDataPath = "Assets/Create/" + ResourceDataPath;

    [Header("Perk Fields")]
    public string Name;
    public string ShortName;
    public string Description;
    public string LockDescription;
    public Sprite Icon;
    public int Quantity;
    public PerkType Type;

    [Header("Unlock Fields")]
    [Space(5)]
    public int PremiumCost;
    public bool IsUnlocked;

    public abstract void AddToShip(Ship ship);

    public abstract void RemoveFromShip(Ship ship);

    /// <summary>
    /// Clears only the unlock flag and quantity, leaving authored text, icon, type and cost
    /// untouched.
    /// </summary>
    public void Reset()
    {
        IsUnlocked = false;
        Quantity = 0;
    }
}
