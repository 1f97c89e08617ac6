/// <summary>
/// Keys of an inbox message's data and of a reward payload from the server.
/// </summary>
public static class GameMessageConstants
{
    // Leaderboard result carried by a reward message, and the reward to claim from the server.
    public const string RewardGUID = "RewardGUID";
    public const string Partition = "Partition";
    public const string RewardRank = "RewardRank";
    public const string RewardScore = "RewardScore";
    public const string RewardTier = "RewardTier";

    // Reward payload.
    public const string RewardsSoftCurrency = "SoftCurrency";
    public const string RewardsHardCurrency = "HardCurrency";
    public const string RewardsTokens = "Tokens";
    public const string RewardsPerkType = "PerkType";
    public const string RewardsPerkAmount = "PerkAmount";
    public const string RewardsPerkPack = "PerkPack";
    public const string RewardsPerkSlotNumber = "PerkSlotNumber";
    public const string RewardsPowerUpType = "PowerUpType";
    public const string RewardsPowerUpLevel = "PowerUpLevel";
    public const string RewardsShips = "Ships";
    public const string RewardsShipSkins = "ShipSkins";
    public const string RewardsShipModules = "ShipModules";
}
