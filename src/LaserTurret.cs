/*
 * Fires bursts of laser projectiles from Shooter while ship colliders are inside this trigger. The
 * first ship collider entering starts Unload, which loops aim, burst, shot sound and cooldown
 * until no ship collider remains or the ship is dead. Aim's offset goes to each
 * LaserProjectile.Initialise along with the ship's transform and CameraShakePower.
 */
using UnityEngine;
using System.Collections;

public class LaserTurret : MonoBehaviour {
	
	public GameObject Shooter;
	public GameObject LaserPrefab;
	public int ShotsPerBurst;
	public float ShotInterval;
	public float BurstCooldown;
	public float CameraShakePower;
	public float SteerOffset;
	public float SteerThreshold;
	public float ForwardAnticipateOffset;
	
	/// <summary>
	/// Counts ship colliders inside the trigger. The coroutine starts only on 0 to 1, so
	/// overlapping colliders never start a second one, and replaces one still waiting after a leave.
	/// </summary>
	private int m_triggerCount = 0;
	private bool m_isEnabled = true;
	private Coroutine m_unload;
	
	private void OnTriggerEnter(Collider col) {
		if (col.gameObject.layer == LayerMask.NameToLayer("Ship")) {
			m_triggerCount++;
			
			if (m_triggerCount == 1) {
				if (m_unload != null) {
					StopCoroutine(m_unload);
				}
				m_unload = StartCoroutine(Unload());
			}
		}
	}

	private void OnTriggerExit(Collider col) {
		if (col.gameObject.layer == LayerMask.NameToLayer("Ship")) {
			m_triggerCount--;
		}
	}

	/// <summary>
	/// The first wait is random, between 0 and half of BurstCooldown, so turrets that trigger
	/// together start out of step.
	/// </summary>
	private IEnumerator Unload() {
		yield return new WaitForSeconds(Random.Range(0.0f, BurstCooldown * 0.5f));

		while (m_triggerCount > 0) {
			if (Game.Instance.Ship.IsDead) {
				yield break;
			}
			
			Vector3 aimPosition = Aim();
			
			for (int i = 0; i < ShotsPerBurst; i++) {
				// A ship leaving mid-burst cuts the burst short, but the shot sound and cooldown
				// still follow before the loop condition is checked.
				if (m_triggerCount <= 0) {
					break;
				}
				
				Shoot(aimPosition);
				yield return new WaitForSeconds(ShotInterval);
			}

			AudioManager.Instance.PlayManagedSFX(FRAudioLibrary.Instance.LaserShot, false);
			yield return new WaitForSeconds(BurstCooldown);
		}
		
	}

	/// <summary>
	/// Gives a zero vector when the turret or the ship's movement is disabled. Otherwise y is 0, x
	/// is the ship's x velocity and z is ForwardAnticipateOffset, so velocity x 30 with offset 50
	/// gives (30, 0, 50).
	/// </summary>
	private Vector3 Aim() {
		if (!m_isEnabled) {
			return Vector3.zero;
		}
		
		ShipMovement ship = Ship.Instance.Movement;
		
		if (!ship.enabled) {
			return Vector3.zero;
		}
		
		Vector3 aimPoint = Vector3.zero;
		aimPoint.x = ship.Velocity.x;
		aimPoint.z += ForwardAnticipateOffset;
		return aimPoint;
	}

	/// <summary>
	/// Spawns nothing when disabled. Projectiles are parented to the turret.
	/// </summary>
	private void Shoot(Vector3 aimPoint) {
		if (!m_isEnabled) {
			return;
		}

		ShipMovement ship = Ship.Instance.Movement;
		
		if (!ship.enabled) {
			return;
		}
		
		GameObject laser = Instantiate(LaserPrefab, Shooter.transform.position, Quaternion.identity) as GameObject;
		laser.transform.parent = transform;
		
		LaserProjectile projectile = laser.GetComponent<LaserProjectile>();
		projectile.Initialise(ship.transform, aimPoint, CameraShakePower);
	}

	/// <summary>
	/// Same as the other overload, but it works out the aim offset at firing time instead of taking
	/// one.
	/// </summary>
	private void Shoot() {
		if (!m_isEnabled) {
			return;
		}
		
		ShipMovement ship = Ship.Instance.Movement;
		
		if (!ship.enabled) {
			return;
		}
		
		GameObject laser = Instantiate(LaserPrefab, Shooter.transform.position, Quaternion.identity) as GameObject;
		laser.transform.parent = transform;
		
		Vector3 aimPoint = Vector3.zero;
		aimPoint.x = ship.Velocity.x;
		aimPoint.z += ForwardAnticipateOffset;
		
		LaserProjectile projectile = laser.GetComponent<LaserProjectile>();
		projectile.Initialise(ship.transform, aimPoint, CameraShakePower);
	}
	
	struct Laser {
		public Vector3 Target;
		public GameObject LaserObject;
	}
}
