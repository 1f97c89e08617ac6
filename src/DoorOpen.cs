/*
 * Plays tunnel_open when any collider enters the trigger, tunnel_close on exit.
 */
using UnityEngine;

public class DoorOpen : MonoBehaviour {
	public Animation door;
	
	void OnTriggerEnter (Collider other) {
		door.Play ("tunnel_open");
	}
	
	void OnTriggerExit(Collider other) {
		door.Play ("tunnel_close");
	}
}
