using UnityEngine;

/// <summary>
/// Extra time: each section end takes BonusTime seconds off the pursuer's lock-on time.
/// </summary>
public class ExtraTimePerkData : PerkData
{
	public float BonusTime = 2f;

	public override void AddToShip(Ship ship)
	{
		Game.Instance.Pursuer.AddExtraTime(BonusTime);
	}

	public override void RemoveFromShip(Ship ship)
	{
		Game.Instance.Pursuer.ResetExtraTime();
	}
}
