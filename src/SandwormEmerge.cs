/*
 * Only stores inspector settings and effect references for an emerging sandworm; it has no
 * methods.
 */
using UnityEngine;

public class SandwormEmerge : MonoBehaviour 
{
	public float m_triggerDepth;
	public float force = 1000f;
	public float radius = 200f;
	public float explosionOrigin = -1f;
	public ParticleSystem exitSpray;
	public GameObject exitRocks;

	PlayerDepthTrigger playerDepthTrigger ;
}
