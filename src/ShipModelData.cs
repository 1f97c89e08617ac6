using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A ship as it ships with the game (an asset under Resources/Ships): its type, name, whether it is
/// owned from the start, and its skins, the first owned one worn by default.
/// </summary>
public class ShipModelData : ScriptableObject
{
    public ShipType Type;
    public string Name;
    public bool UnlockedByDefault;
    public List<SkinData> Skins = new List<SkinData>();
}
