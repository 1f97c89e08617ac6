using System;

/// <summary>
/// A power-up with its weight: how many times it goes into the pick-up shuffle bag.
/// </summary>
[Serializable]
public class WeightedPowerUpData
{
	public PowerUpData PowerUpData;
	public int Weight;
}
