using UnityEngine;

/// <summary>
/// The ship's collision body, looked up by the debug tools.
/// </summary>
public class ShipCollider : MonoBehaviour
{
}
