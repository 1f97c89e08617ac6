using System.Collections.Generic;
using MelriLor.Core;

/// <summary>
/// The leaderboard's prize tiers, top first, as set on the scene's object.
/// </summary>
public class RewardTierManager : Singleton<RewardTierManager>
{
	public List<RewardTier> RewardTiers = new List<RewardTier>
	{
		new RewardTier { Position = 1, MaxRank = 1 },
		new RewardTier { Position = 2, MaxRank = 10 },
		new RewardTier { Position = 3, MaxRank = 100 },
		new RewardTier { Position = 4, MaxRank = 1000 },
	};

	/// <summary>The tier a rank (from 1) falls in; null for no rank or a rank below every tier.</summary>
	public RewardTier GetRewardTierFromRank(int rank)
	{
		if (rank < 1)
		{
			return null;
		}
		foreach (RewardTier tier in RewardTiers)
		{
			if (rank <= tier.MaxRank)
			{
				return tier;
			}
		}
		return null;
	}
}
