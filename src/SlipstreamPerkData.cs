using UnityEngine;

/// <summary>
/// Slipstream: with a full boost bar the ship cruises AdditionalSpeed faster.
/// </summary>
public class SlipstreamPerkData : PerkData
{
	public float AdditionalSpeed = 10f;

	public override void AddToShip(Ship ship)
	{
		ship.Transmission.EnableSlipstreamPerk(AdditionalSpeed);
	}

	public override void RemoveFromShip(Ship ship)
	{
		ship.Transmission.DisableSlipstreamPerk();
	}
}
