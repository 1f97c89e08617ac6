/*
 * Copies the target's world position onto this object every frame.
 */
using UnityEngine;

public class PositionMirror : MonoBehaviour {
	public Transform target;

	private void Update() {
		Vector3 target_pos = target.transform.position;
		transform.position = target_pos;
	}
}
