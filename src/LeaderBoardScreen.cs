using System.Collections.Generic;
using MelriLor.Core;
using MelriLor.PCubed.Services;
using UnityEngine;

/// <summary>
/// The leaderboard screen of the hangar; after a run the results lead here, and back goes to the
/// garage. It shows the current leaderboard's rows and, when it holds one, the prize-tier line.
/// </summary>
public class LeaderBoardScreen : UIScreen
{
    // The inactive row the list copies, one for each score by rank.
    [SerializeField]
    private UILeaderBoardEntry m_rowTemplate;

    private List<LeaderboardScore> m_shownScores;

    public bool IsComingFromResults { get; set; }

    public void _OnButtonClick_Back()
    {
        IsComingFromResults = false;
        HangarController.Instance.EnterHangar();
        UIController.Transitioner.Transition(UITransitioner.TransitionType.Backward, this, UIController.GarageScreen);
    }

    /// <summary>
    /// The rows are made again whenever a leaderboard is received; the prize-tier line follows the
    /// player's rank.
    /// </summary>
    protected override void Update()
    {
        UILocaliseNextPrizeTier prizeTier = GetComponentInChildren<UILocaliseNextPrizeTier>(true);
        if (prizeTier != null)
        {
            prizeTier.SetText(NextPrizeTierText(prizeTier));
        }
        List<LeaderboardScore> scores = Singleton<LeaderboardManager>.Instance.AllLeaderboardScores;
        if (scores == m_shownScores)
        {
            return;
        }
        m_shownScores = scores;
        Utilities.CopyTemplate(this, m_rowTemplate, scores, (row, score) => row.UpdateInfo(score));
    }

    // Offline, not on the board, in the top tier, one place below a better tier, or further down.
    private static string NextPrizeTierText(UILocaliseNextPrizeTier prizeTier)
    {
        int rank = Singleton<LeaderboardManager>.Instance.PlayersRank;
        RewardTierManager tiers = Singleton<RewardTierManager>.Instance;
        RewardTier tier = tiers.GetRewardTierFromRank(rank);
        if (!Singleton<OnlineState>.Instance.IsGameOnline())
        {
            return prizeTier.GetOfflineLeaderboardString();
        }
        if (rank < 1)
        {
            return prizeTier.GetNotOnLeaderboardString();
        }
        if (tier != null && tier.Position == 1)
        {
            return prizeTier.GetTopOfLeaderboardString();
        }
        return tiers.GetRewardTierFromRank(rank - 1) != tier ? prizeTier.GetSoCloseString() : prizeTier.GetNextPizeTierString();
    }
}
