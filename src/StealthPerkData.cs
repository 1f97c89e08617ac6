using UnityEngine;

/// <summary>
/// Stealth: the pursuer loses the ship for Duration seconds at the start of the run.
/// </summary>
public class StealthPerkData : PerkData
{
	public float Duration = 10f;

	public override void AddToShip(Ship ship)
	{
		Game.Instance.Pursuer.AddStealthTime(Duration);
	}

	/// <summary>The stealth time runs out by itself, so there is nothing to take back.</summary>
	public override void RemoveFromShip(Ship ship)
	{
	}
}
