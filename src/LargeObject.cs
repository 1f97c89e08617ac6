/*
 * Moves the object to the Sky layer, storing the Obstacle layer index.
 */
using UnityEngine;

public class LargeObject : MonoBehaviour {

	public int m_defaultLayer;

	private void Start() {
		m_defaultLayer = LayerMask.NameToLayer("Obstacle");
		gameObject.layer = LayerMask.NameToLayer("Sky");
	}
}
