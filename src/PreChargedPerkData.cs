using UnityEngine;

/// <summary>
/// Pre-charged: the booster starts the run with Energy in it, and a retry keeps the booster's
/// energy (RunStatTracker.ResetForRetry).
/// </summary>
public class PreChargedPerkData : PerkData
{
	public float Energy = 100f;

	public override void AddToShip(Ship ship)
	{
		ship.Booster.Energy = Energy;
	}

	/// <summary>The charge is spent in the run, so there is nothing to take back.</summary>
	public override void RemoveFromShip(Ship ship)
	{
	}
}
