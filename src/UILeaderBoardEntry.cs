/*
 * Fills one leaderboard row with a rank icon, rank, name and distance, from raw values or from a
 * leaderboard score; any label or icon left unassigned is skipped.
 */
using UnityEngine;
using UnityEngine.UI;

using MelriLor.Core;
using MelriLor.PCubed.Services;

public class UILeaderBoardEntry : MonoBehaviour 
{
	public UIRankIcon   RankIcon;
	public Text 		RankLabel;
	public Text 		NameLabel;
	public Text			DistanceLabel;

    public void UpdateInfo(int rank, string name, int distance)
    {
        //Setup rank icon
        if (RankIcon != null)
        {
            RankIcon.UpdateIcon(Singleton<RewardTierManager>.Instance.GetRewardTierFromRank(rank));
        }

        // Rank -1 is shown as #0, and any other rank gets a # before its formatted value, e.g. 12
        // becomes "#" + FormatRank(12).
        string rankString = rank == -1 ? "#0" : "#" + Utilities.FormatRank(rank);
        SetText(RankLabel, rankString);

        SetText(NameLabel, name);

        if (DistanceLabel != null)
        {
            SetText(DistanceLabel, Utilities.FormatDistanceWithMeasurement(distance));
        }
    }

    public void UpdateInfo(LeaderboardScore score)
    {
        // The rank and score are converted to ints with Utils.ToInt32 before being passed to the
        // raw-value overload.
        int rank = Utils.ToInt32(score.Rank);
        string name = score.Alias;
        int distance = Utils.ToInt32(score.Score);

        UpdateInfo(rank, name, distance);
    }

    public virtual void Show(bool show)
    {
        SetActive(RankLabel, show);
        SetActive(NameLabel, show);
        SetActive(DistanceLabel, show);

        if (RankIcon != null)
        {
            RankIcon.Show(show);
        }
    }

    private void SetActive(Text obj, bool active)
    {
        if (obj != null)
        {
            obj.gameObject.SetActive(active);
        }
    }

    private void SetText(Text obj, string text)
    {
        if (obj != null)
        {
            obj.text = text;
        }
    }
}
