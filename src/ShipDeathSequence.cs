using UnityEngine;

/// <summary>
/// The wreck left when the ship dies. Its debris pieces settle onto the ground around the central
/// collision object, which keeps its own position.
/// </summary>
public class ShipDeathSequence : MonoBehaviour
{
	[SerializeField]
	private GameObject m_centralCollisionObject;

	public GameObject CentralCollisionObject { get { return m_centralCollisionObject; } }
}
