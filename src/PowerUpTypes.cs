using System;

/// <summary>
/// Turns a power-up name from data into a PowerUpType; an unknown name gives a value that matches
/// no power-up.
/// </summary>
public static class PowerUpTypes
{
	public const PowerUpType Unknown = (PowerUpType)(-1);

	public static PowerUpType Convert(string name)
	{
		PowerUpType type;
		if (!string.IsNullOrEmpty(name) && Enum.TryParse(name.Trim(), true, out type) && Enum.IsDefined(typeof(PowerUpType), type))
		{
			return type;
		}
		return Unknown;
	}
}
