using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Profile
{
    /// <summary>
    /// The player's level (from 1) and the experience gathered toward the next level, plus the
    /// leaderboard results the player was rewarded for.
    /// </summary>
    public class ProfileExperience
    {
        public struct LeaderboardResult
        {
            public int Partition { get; set; }
            public int Rank { get; set; }
            public int Tier { get; set; }
        }

        [JsonInclude]
        public int CurrentLevel { get; private set; } = 1;
        public int Experience { get; set; }
        [JsonInclude]
        public List<LeaderboardResult> LeaderboardResults { get; private set; } = new List<LeaderboardResult>();

        public void IncreaseLevel(int levels)
        {
            CurrentLevel += levels;
        }

        public void AddLeaderboardResult(int partition, int rank, int tier)
        {
            LeaderboardResults.Add(new LeaderboardResult { Partition = partition, Rank = rank, Tier = tier });
        }
    }
}
