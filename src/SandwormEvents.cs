/*
 * Stores inspector settings, particle systems, rock objects and an Animation for sandworm entry
 * and exit; it declares fields and no methods.
 */
using UnityEngine;

public class SandwormEvents : MonoBehaviour 
{
	public bool drawDebugGizmos = false;
	public float force = 1000f;
	public float radius = 200f;
	public float explosionOrigin = -1f;
	public ParticleSystem exitSpray;
	public ParticleSystem entrySpray;
	public ParticleSystem dirtSpray;
	public GameObject entryRocks;
	public GameObject exitRocks;
	public Animation m_sandwormAimation;

	PlayerDepthTrigger playerDepthTrigger = null;
}
