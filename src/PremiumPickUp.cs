using UnityEngine;

/// <summary>
/// A shard placed by the TileManager in place of a coin. The ship's collider entering its trigger
/// collects it once: the PremiumManager remembers its index, the run counts it and the ship plays
/// its shard effect.
/// </summary>
public class PremiumPickUp : MonoBehaviour
{
	public int PickupIndex { get; set; }

	void OnTriggerEnter( Collider other )
	{
		if( other.gameObject.layer != LayerMask.NameToLayer( "Ship" ) ) return;
		gameObject.SetActive( false );
		// The copy on the mirrored column carries the same index, so only the first one counts.
		if( !PremiumManager.Instance.IndexValid( PickupIndex ) ) return;
		PremiumManager.Instance.CollectShard( PickupIndex );
		Game.Instance.RunStatTracker.UpdateShardCollectedCount( 1 );
		Game.Instance.Ship.Effects.PlayShardEffect();
	}
}
