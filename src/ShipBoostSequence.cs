using UnityEngine;

/// <summary>
/// The ship's boost sequence object, held by ShipEffects for the boost animations.
/// </summary>
public class ShipBoostSequence : MonoBehaviour
{
}
