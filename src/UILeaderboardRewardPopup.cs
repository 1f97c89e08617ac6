/*
 * Fills the leaderboard reward popup with rank, score and tier, then one text line per reward.
 * Perk packs are listed only from perkPackRewards, with their count; closing just closes the
 * popup.
 */
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Shows the tournament result a claimed leaderboard reward was for (rank, score, tier) and what it
/// gave; the rewards are already granted by RewardHandler.
/// </summary>
public class UILeaderboardRewardPopup : UIPopup
{
    public Text RankText;
    public Text ScoreText;
    public Text TierText;
    public Text RewardsText;

    public void UpdateInfo(int rank, int score, int tier, IList<GameReward> rewards, IList<GameReward> perkPackRewards)
    {
        Utilities.SetText(RankText, Utilities.FormatRank(rank));
        Utilities.SetText(ScoreText, Utilities.FormatDistanceWithMeasurement(score));
        Utilities.SetText(TierText, tier.ToString());

        List<string> lines = new List<string>();
        foreach (GameReward reward in rewards)
        {
            // Perk packs in rewards are skipped here, so they are listed only through
            // perkPackRewards.
            if (reward.Type != RewardType.PerkPack && reward.Type != RewardType.PerkPackLarge)
            {
                // A null DataString falls back to DataInt, so DataInt 500 shows as the reward type
                // then "500".
                lines.Add(reward.Type + " " + (reward.DataString ?? reward.DataInt.ToString()));
            }
        }
        // Unlike rewards, perkPackRewards may be null, which adds no pack lines.
        if (perkPackRewards != null)
        {
            foreach (GameReward reward in perkPackRewards)
            {
                // Each pack shows its DataString then its count, e.g. DataInt 3 ends the line with
                // "x3".
                lines.Add(reward.DataString + " x" + reward.DataInt);
            }
        }
        Utilities.SetText(RewardsText, string.Join("\n", lines));
    }

    public void _OnButtonClick_Close()
    {
        PopupManager.Instance.ClosePopup();
    }
}
