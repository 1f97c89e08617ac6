using UnityEngine;

/// <summary>
/// Speed boost: the cruising gear's speed is scaled by SpeedScalar.
/// </summary>
public class SpeedBoostPerkData : PerkData
{
	public float SpeedScalar = 1.1f;

	public override void AddToShip(Ship ship)
	{
		ship.Transmission.EnableSpeedBoostPerk(SpeedScalar);
	}

	public override void RemoveFromShip(Ship ship)
	{
		ship.Transmission.DisableSpeedBoostPerk();
	}
}
