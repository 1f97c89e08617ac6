/*
 * Spins the object about its own vertical axis by speed each step, optionally starting from a
 * random yaw.
 */
using UnityEngine;

public class RotateAround : MonoBehaviour {
	public bool RandomStart = false;
	public float speed = 20f;
	
	private void Start() {
		if(RandomStart) {
			Vector3 current_euler = transform.eulerAngles;
			current_euler.y = Random.Range(0.0f, 360.0f);
			transform.eulerAngles = current_euler;
		}
	}

	private void FixedUpdate() {
		transform.RotateAround(transform.position, Vector3.up, speed * Time.deltaTime);
		
	}
}
