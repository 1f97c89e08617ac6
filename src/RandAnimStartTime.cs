using UnityEngine;

// makes animations start at random points in their timeline, to stop ui animations running in sync and looking
// robot.
public class RandAnimStartTime : MonoBehaviour {
	public Animation anim;

	// Use this for initialization
	void Start () {
		anim = GetComponent<Animation>();

		// Each clip starts at its own random offset inside its length, so copies drift out of
		// sync.
		foreach(AnimationState animState in anim){
			animState.time = Random.Range(0.0f,animState.length);
		}

	}
}
