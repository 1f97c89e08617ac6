/// <summary>
/// What a GameReward grants. The order groups rewards when a list of them is sorted.
/// </summary>
public enum RewardType
{
	Invalid,
	SoftCurrency,
	HardCurrency,
	Tokens,
	Perk,
	PerkPack,
	PerkPackLarge,
	PerkSlot,
	PowerUp,
	Ships,
	ShipSkins,
	ShipModules
}
