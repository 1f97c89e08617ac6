using UnityEngine;

/// <summary>
/// One pressure-sensitive touch as the force touch manager reports it: where it is and how hard it
/// presses, out of the most force the device can report.
/// </summary>
public struct ForceTouch
{
	public Vector2 position;
	public float force;
	public float maxForce;
}
