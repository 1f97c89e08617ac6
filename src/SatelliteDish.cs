/*
 * At start, shows either the complete or the broken dish renderer with even odds and turns the
 * pivot to a random yaw.
 */
using UnityEngine;

public class SatelliteDish : MonoBehaviour {

	public GameObject pivot;
	public GameObject completeDish;
	public GameObject brokenDish;
	
	private bool isBroken;

	// Use this for initialization
	void Start () 
	{	
		// Random.value lies in [0, 1]; values above 0.5 choose the broken dish.
		isBroken = Random.value > 0.5f;
		
		if (isBroken)
		{
			brokenDish.GetComponent<Renderer>().enabled = true;
			completeDish.GetComponent<Renderer>().enabled = false;
		}
		else
		{
			completeDish.GetComponent<Renderer>().enabled = true;
			brokenDish.GetComponent<Renderer>().enabled = false;			
		}
	

		Vector3 newEuler = pivot.transform.eulerAngles;
		// Only the y angle is replaced; x and z keep their current values.
		newEuler.y = Random.Range(0.0f, 360.0f);
		
		pivot.transform.eulerAngles = newEuler;
	}
}
