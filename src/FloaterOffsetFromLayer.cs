/*
 * Holds a rigidbody ship at a set height over surfaces on m_layerMask. Each physics step,
 * FixedUpdate builds two downward probe rays, one on each side of the detector. TransformRays
 * slides them ahead along the velocity, and GetClosestHit then finds the nearest surface within
 * m_groundedLevel. That hit sets the ShipMovement grounded flag and ground pitch. When the ship is
 * low enough, a damped force opposing gravity lifts it and its fall speed is capped.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof( Rigidbody ))]
[RequireComponent(typeof( ShipMovement ))]
public class FloaterOffsetFromLayer : MonoBehaviour
{
	public float m_maxFallVelocity = -150f;

	[Tooltip("This is the distance above the ground which the floater will target")]
	public float m_waterLevel = 0.0f;

	[Tooltip("The distance above the ground that we need to be to be counted as grounded")]
	public float m_groundedLevel = 0.0f;
	
	[Tooltip("Being below the water level will cause the velocity to be dampened by this percent")]
	public float m_bounceDamp = 0.0f;
	
	[Tooltip("This the layer mask that the floater will use physics to check against")]
	public LayerMask m_layerMask = 0;
	
	[Tooltip("This is the transform position of where we need to cast the physics ray down from")]
	public Transform m_detectorPosition;

	//Params
	float m_shipRadius = 3f;
	
	//Refs
	private Rigidbody m_rigidBody;
	private ShipMovement m_movement;

	private void Awake()
	{
		m_rigidBody = GetComponent<Rigidbody>();
		m_movement = GetComponent<ShipMovement>();

		if (m_detectorPosition == null)
		{
			m_detectorPosition = GetComponent<Transform>();
		}
	}

	private void FixedUpdate() 
	{
        // The side offsets run along world X, not the detector's right axis, while the rays point
        // down the detector's local up.
        var rays = new[] { new Ray(m_detectorPosition.position + new Vector3(-m_shipRadius, 0, 0), -m_detectorPosition.up), new Ray(m_detectorPosition.position + new Vector3(m_shipRadius, 0, 0), -m_detectorPosition.up) };

		var dir = m_rigidBody.velocity.normalized;
		// This probes two physics steps ahead: at 30 units per second and a 0.02 step, the rays
		// move 1.2 units along the travel direction.
		TransformRays(rays, dir, m_rigidBody.velocity.magnitude * 2f * Time.deltaTime);

        RaycastHit hitInfo;
		Ray ray;
		var hasHit = GetClosestHit(out hitInfo, out ray, rays);
		
		m_movement.IsGrounded = hasHit;

		if (hasHit)
		{
			var surfaceNormal	= hitInfo.normal;

			// A flat normal (0,1,0) gives an atan2 of 90 degrees and a pitch of 0, and a normal
			// (0,0.707,0.707) gives a pitch of 45.
			m_movement.GroundPitch = 90f - Mathf.Atan2(surfaceNormal.y, surfaceNormal.z) * Mathf.Rad2Deg;
			
			var rayDetectDistance = ray.origin.y - m_waterLevel; //Get the distance of the ship down to the layer
			var layerDistance = hitInfo.point.y; //The position of the distance of the layer			
			// The distance is positive once the ray origin is less than 1 + m_waterLevel above the
			// hit point: with origin y 5, water level 3 and hit y 1.5, it is 1 - 0.5 = 0.5.
			var distance = 1f - (rayDetectDistance - layerDistance);
	
			//This is the amount we want to be above the layer surface
			if(distance > 0)
			{
				// Scaling by mass makes this an acceleration of gravity times (distance minus
				// vertical speed times m_bounceDamp), so with a positive damp, rising weakens the
				// lift and falling strengthens it.
				Vector3 force = -Physics.gravity * (distance - m_rigidBody.velocity.y * m_bounceDamp) * m_rigidBody.mass;
				m_rigidBody.AddForce(force);

				Vector3 vel = m_rigidBody.velocity;

				if(m_movement.IsJumping && m_movement.JumpDuration > 1)
				{
					m_movement.IsJumping = false;
				}

				// The cap applies only in this branch, and the velocity read here does not yet
				// include the force just queued.
				if (vel.y < m_maxFallVelocity)
				{
					vel.y = m_maxFallVelocity;
					m_rigidBody.velocity = vel;
				}
			}
		}
	}
	
	/// <summary>
	/// This is the force that turns the velocity into the surface plane at unchanged speed within
	/// one step: the two cross products give a forward direction lying in the surface, and the
	/// velocity change over the step time, times mass, gives the force.
	/// </summary>
	private Vector3 CalculateForceToMatchSurface(Vector3 floaterVelocity, Vector3 floaterDir, Vector3 surfaceNormal)
	{
		//Calculate force needed to rotate the ship with the normal
		Vector3 targetVelocity		= floaterVelocity;
		Vector3 sideDirection		= Vector3.Cross(surfaceNormal, floaterDir).normalized;
		Vector3 newForwardDir		= Vector3.Cross(sideDirection, surfaceNormal).normalized;
		targetVelocity				= newForwardDir * targetVelocity.magnitude;
		Vector3 floaterAcceleration = (targetVelocity - floaterVelocity) / Time.deltaTime;
		Vector3 accelerationForce	= m_rigidBody.mass * floaterAcceleration;

		return accelerationForce;
	}

	private void TransformRays(Ray[] rays, Vector3 direction, float distance)
	{
		for (var i = 0; i < rays.Length; i++)
		{
			var rayDist = distance;

			var moveRay = new Ray(rays[i].origin, direction);
			RaycastHit hit;
			if (Physics.Raycast(moveRay, out hit, distance, m_layerMask))
			{
				// The ray stops 0.01 short of a surface so its origin stays on the near side.
				rayDist = hit.distance - 0.01f;
			}

			rays[i].origin += direction * rayDist;
		}
	}

	private bool GetClosestHit(out RaycastHit closestHitInfo, out Ray closestRay, IEnumerable<Ray> rays)
	{
		closestHitInfo = new RaycastHit();
		closestRay = new Ray();

		// float.MaxValue marks that nothing has been hit yet, and the strict comparison keeps the
		// first of two equally near hits.
		closestHitInfo.distance = float.MaxValue;
		foreach (var ray in rays)
		{
			RaycastHit hit;
			var hasHit = Physics.Raycast (ray, out hit, m_groundedLevel, m_layerMask);
			if (hasHit  && hit.distance < closestHitInfo.distance)
			{
				closestHitInfo = hit;
				closestRay = ray;
			}
		}

		// With no hit, both outputs keep their defaults, so callers check the return value first.
		var hasHitInfo = closestHitInfo.distance != float.MaxValue;
		
		return hasHitInfo;
	}
}
