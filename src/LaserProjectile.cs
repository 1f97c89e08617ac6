/*
 * Flies a projectile over one second from its spawn point to a jittered point on the ground plane
 * near a target, then either bursts there or keeps moving briefly before being destroyed.
 * Initialise must be called first, since FixedUpdate does nothing while no target is set. A
 * trigger on the ProjectileCollider layer destroys the projectile at any point.
 */
using System.Collections;
using MelriLor.Core;
using UnityEngine;

public class LaserProjectile : MonoBehaviour
{
    public GameObject GroundExplosion;
    public GameObject GroundParticle;

    private Transform m_target;
    private Vector3 m_targetOffset;
    private Vector3 m_startPosition;
    private float m_cameraShake;
    private float m_timeAccum;
    private bool m_isDone;
    /// <summary>
    /// Static, so every projectile shares it; it holds the Time.time of the last impact sound
    /// played.
    /// </summary>
    private static float s_timeSinceLastImpactSound = 0;
    private float m_lockedXPosition;
	
	public void Initialise ( Transform target , Vector3 targetOffset , float cameraShake )
	{
	    m_target = target;
	    // Scatters the aim by ±25 units on x and pushes it 10 to 100 units further on z.
	    m_targetOffset = new Vector3(targetOffset.x + Random.Range(-25f, 25f), targetOffset.y,
	        targetOffset.z + Random.Range(10f, 100f));
	    m_startPosition = transform.position;
	    m_cameraShake = cameraShake;

        // Fixed here so later sideways movement of the target does not steer the shot.
        m_lockedXPosition = m_target.position.x + m_targetOffset.x;
    }

    void FixedUpdate()
    {
        if (m_target == null)
        {
            return;
        }

        if ( m_isDone )
        {
            return;
        }

        var targetPosition = m_target.position + m_targetOffset;
        targetPosition.y = 0;
        targetPosition.x = m_lockedXPosition;

        // Forward points back toward the start, so subtracting it in MoveForward carries the
        // projectile onward past the target.
        transform.forward = (m_startPosition - targetPosition).normalized;

        m_timeAccum += Time.deltaTime;
        // The accumulated time is the lerp factor, so the flight takes one second, e.g. 0.5 s in
        // it is halfway.
        transform.position = Vector3.Lerp(m_startPosition, targetPosition, m_timeAccum);

        Debug.DrawLine(m_startPosition, targetPosition);

        if (m_timeAccum >= 1)
        {
            m_isDone = true;
            // check to see if we're hitting the ground, destroy early if required
            // we only check the Y coordinate as we want to go "through" objects tossed on the ground
            if (transform.position.y < 7.5f)
            {
                GameObject clone = Instantiate(GroundParticle);
                clone.transform.position = transform.position;
                clone.transform.parent = transform.parent;
                // Impacts landing within 0.15 s of the last sound stay silent.
                if (Time.time - s_timeSinceLastImpactSound > 0.15f)
                {
                    AudioManager.Instance.PlayManagedSFX(FRAudioLibrary.Instance.LaserImpact, false);
                    s_timeSinceLastImpactSound = Time.time;
                }
                Destroy (clone, 2.5f);
                Destroy ( gameObject );
            }
            else
            {
                StartCoroutine(MoveForward());

                Destroy(gameObject, 0.5f);
            }
        }
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.layer == LayerMask.NameToLayer("ProjectileCollider"))
        {
            Destroy(gameObject);
        }
    }

    IEnumerator MoveForward()
    {
        while (true)
        {
            transform.position -= transform.forward * 500.0f * Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }
    }
}
