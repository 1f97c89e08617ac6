using UnityEngine;

/// <summary>
/// Marks the depth at which a sandworm reacts to the player; the sandworm components only hold a
/// reference to it.
/// </summary>
public class PlayerDepthTrigger : MonoBehaviour
{
}
