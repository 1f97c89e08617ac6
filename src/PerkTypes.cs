using System;

/// <summary>
/// Turns a perk name or number from data into a PerkType. An unknown name or number gives a value
/// that matches no perk, so lookups with it find nothing.
/// </summary>
public static class PerkTypes
{
	public const PerkType Unknown = (PerkType)(-1);

	public static PerkType Convert(string name)
	{
		PerkType type;
		if (!string.IsNullOrEmpty(name) && Enum.TryParse(name.Trim(), true, out type) && Enum.IsDefined(typeof(PerkType), type))
		{
			return type;
		}
		return Unknown;
	}

	public static PerkType Convert(int value)
	{
		return Enum.IsDefined(typeof(PerkType), value) ? (PerkType)value : Unknown;
	}
}
