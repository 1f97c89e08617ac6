using System;

/// <summary>
/// One prize tier of a leaderboard: every rank down to MaxRank that no higher tier takes. Position
/// counts the tiers from 1, the top one.
/// </summary>
[Serializable]
public class RewardTier
{
	public int Position;
	public int MaxRank;
}
