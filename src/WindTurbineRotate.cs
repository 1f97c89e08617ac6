/*
 * Starts at a random roll, then spins about the local z axis at speed degrees per second.
 */
using UnityEngine;

public class WindTurbineRotate : MonoBehaviour {
	public float speed = 10;

	void Start() {
		Vector3 euler = transform.eulerAngles;
		euler.z = Random.Range(0.0f, 360.0f);
		transform.eulerAngles = euler;
	}

	void Update() {
		transform.Rotate (Vector3.forward * (Time.deltaTime * speed), Space.Self);
	}
}
