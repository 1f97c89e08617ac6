using MelriLor.Core;
using UnityEngine;

/// <summary>
/// The ship's collision body, looked up by the debug tools. Flying into an obstacle counts a hit
/// for the zone, starts the booster's impact cooldown, stops the slipstream and plays the impact
/// sound and the sparks on the side that hit; the scrape sounds while the ship keeps touching it.
/// </summary>
public class ShipCollider : MonoBehaviour
{
	private void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject.layer != LayerMask.NameToLayer("Obstacle"))
		{
			return;
		}
		Ship ship = Game.Instance.Ship;
		Game.Instance.RunStatTracker.UpdateObstaclesHitCount();
		ship.Booster.StartImpactCooldown();
		ship.Transmission.StopSlipstream();
		Singleton<AudioManager>.Instance.PlaySFX(Singleton<FRAudioLibrary>.Instance.ShipImpactSFX);
		foreach (ParticleSystem sparks in collision.transform.position.x < transform.position.x ? ship.Effects.LeftSparks : ship.Effects.RightSparks)
		{
			sparks.Play();
		}
	}

	private void OnCollisionStay(Collision collision)
	{
		if (collision.gameObject.layer == LayerMask.NameToLayer("Obstacle"))
		{
			Singleton<AudioManager>.Instance.PlayManagedSFX(Singleton<FRAudioLibrary>.Instance.ShipScrapeSFX, true);
		}
	}
}
