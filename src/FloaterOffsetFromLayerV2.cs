/*
 * Keeps a rigidbody ship hovering m_waterLevel above surfaces on m_layerMask. Each physics step, a
 * single ray starting HEIGHT_OFFSET above the detector is slid ahead along the velocity, then cast
 * down to set the ShipMovement grounded state and pitch. When the ship is low, velocity changes
 * pull it back to m_waterLevel and cancel gravity. When it is high and climbing fast, a weaker
 * pull downward applies. If the forward probe meets a surface, TransformRays also sets the forward
 * velocity to 80.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof( Rigidbody ))]
[RequireComponent(typeof( ShipMovement ))]
public class FloaterOffsetFromLayerV2 : MonoBehaviour
{	
	private const float HEIGHT_OFFSET = 3;

	public float m_maxFallVelocity = -150f;

	[Tooltip("This is the distance above the ground which the floater will target")]
	public float m_waterLevel = 0.0f;

	[Tooltip("The distance above the ground that we need to be to be counted as grounded")]
	public float m_groundedLevel = 0.0f;
		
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
		// Starting the ray HEIGHT_OFFSET higher lets it still find a surface that is level with or
		// slightly above the detector.
		var rays = new[] { new Ray(m_detectorPosition.position + new Vector3(0, HEIGHT_OFFSET, 0), -m_detectorPosition.up) };

		Vector3 dir = m_rigidBody.velocity.normalized;
		TransformRays(rays, dir, m_rigidBody.velocity.magnitude * Time.deltaTime);

		RaycastHit hitInfo;
		Ray ray;
				
		bool hasHit = GetClosestHit(out hitInfo, out ray, rays);
				
		m_movement.IsGrounded = hasHit;

		if (hasHit)
		{
		    Vector3 surfaceNormal = hitInfo.normal;

		    m_movement.GroundPitch = 90f - Mathf.Atan2(surfaceNormal.y, surfaceNormal.z) * Mathf.Rad2Deg;


            // Removing HEIGHT_OFFSET gives the detector's height over the surface along the ray: a
            // hit at 4.2 gives 1.2.
            float distance = hitInfo.distance - HEIGHT_OFFSET;
			
			if (distance < m_waterLevel + 0.05f)
			{
				// A normal y under 0.7 is a slope steeper than about 45 degrees, and returning
				// here also skips the jump reset below.
				if (surfaceNormal.y < 0.7f)
				{
					Debug.Log("Normal too wierd.");
					return;
				}
				Vector3 force = Vector3.up * (m_waterLevel - distance);
				// Dividing by deltaTime as a velocity change moves the ship by the whole height
				// error in one step, whatever its mass; the second force cancels gravity.
				m_rigidBody.AddForce(force / Time.deltaTime, ForceMode.VelocityChange);
				m_rigidBody.AddForce(-Physics.gravity, ForceMode.Acceleration);
			}
			else if (m_rigidBody.velocity.y > 5f)
			{
				// The ray moves a second step ahead, and if it still finds ground, 30% of the
				// correction applies, computed from the first cast's distance.
				TransformRays(rays, dir, m_rigidBody.velocity.magnitude * Time.deltaTime);
			
				hasHit = GetClosestHit(out hitInfo, out ray, rays);
				
				if (hasHit)
				{
					Vector3 force = Vector3.up * (m_waterLevel - distance) * 0.3f;
					m_rigidBody.AddForce(force / Time.deltaTime, ForceMode.VelocityChange);
					m_rigidBody.AddForce(-Physics.gravity, ForceMode.Acceleration);
				}
			}
			
			if(m_movement.IsJumping && m_movement.JumpDuration > 1)
			{
				m_movement.IsJumping = false;
			}
		}
	}
	
	private void TransformRays(Ray[] rays, Vector3 direction, float distance)
	{
		bool hitLevel = false;
		
		for (var i = 0; i < rays.Length; i++)
		{
			var rayDist = distance;

			var moveRay = new Ray(rays[i].origin, direction);
			RaycastHit hit;
			if (Physics.Raycast(moveRay, out hit, distance, m_layerMask))
			{
				rayDist = hit.distance - 0.01f;
				Debug.DrawLine(moveRay.origin, moveRay.origin + moveRay.direction * hit.distance, Color.yellow, 20f);
				// The flag limits SetForwardVelocity to once per call, even when several rays hit.
				if (!hitLevel)
				{
					hitLevel = true;
					m_movement.SetForwardVelocity(80);
				}
				
			}
			else
			{
				Debug.DrawLine(moveRay.origin, moveRay.origin + moveRay.direction * rayDist, Color.gray, 20f);
			}

			rays[i].origin += direction * rayDist;
		}
	}

	private bool GetClosestHit(out RaycastHit closestHitInfo, out Ray closestRay, IEnumerable<Ray> rays)
	{
		closestHitInfo = new RaycastHit();
		closestRay = new Ray();

		closestHitInfo.distance = float.MaxValue;
		foreach (var ray in rays)
		{
			RaycastHit hit;
			// The range includes HEIGHT_OFFSET so that m_groundedLevel still measures from the
			// detector.
			var hasHit = Physics.Raycast (ray, out hit, m_groundedLevel + HEIGHT_OFFSET, m_layerMask);
			if (hasHit  && hit.distance < closestHitInfo.distance)
			{
				closestHitInfo = hit;
				closestRay = ray;
			}
			
			Debug.DrawLine(ray.origin, ray.origin + ray.direction * hit.distance, Color.red, 20f);
		}

		var hasHitInfo = closestHitInfo.distance != float.MaxValue;
		
		return hasHitInfo;
	}
}
