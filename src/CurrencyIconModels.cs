using UnityEngine;

/// <summary>
/// Holds the icon prefab of each currency; CurrencyIconModel instantiates one under its icon.
/// </summary>
public class CurrencyIconModels : MonoBehaviour
{
    public GameObject Coin;
    public GameObject Premium;
    public GameObject Token;
}
