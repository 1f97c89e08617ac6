/*
 * Holds one public Transform reference and has no behaviour.
 */
using UnityEngine;

public class RotateCoin : MonoBehaviour 
{
	public Transform SharedTransform;
}
