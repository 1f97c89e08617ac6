/// <summary>
/// The perks. The numeric values are the ones the server sends in reward payloads.
/// </summary>
public enum PerkType
{
	Stealth,
	Slipstream,
	PreCharged,
	SpeedBoost,
	ExtraTime
}
