using UnityEngine;
using Profile;

/// <summary>
/// A power-up in a tile's "Powerups" group (the TileManager picks which of the group show). The
/// ship's collider entering its trigger collects it: the run counts it and the selected power-up,
/// or else the next one from the shuffle bag, acts at its level.
/// </summary>
public class PowerUpPickUp : MonoBehaviour
{
	void OnTriggerEnter( Collider other )
	{
		if( other.gameObject.layer != LayerMask.NameToLayer( "Ship" ) ) return;
		gameObject.SetActive( false );
		Game.Instance.RunStatTracker.PowerUpsCollectedCount( 1 );
		PowerUpData powerUp = PlayerProfile.PowerUpProgress.SelectedPowerUp;
		if( powerUp == null ) powerUp = PowerUpDatabase.Instance.DrawFromShuffleBag();
		if( powerUp != null ) PowerUpManager.Instance.UsePowerUp( powerUp );
	}
}
