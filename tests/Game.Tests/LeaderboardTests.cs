using MelriLor.PCubed;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J26: a leaderboard row shows the rank, the prize tier's icon and the distance of a score posted to the
// server's current leaderboard.
public class LeaderboardTests : GameTest
{
	public LeaderboardTests()
	{
		StandInServer.Reset();
	}

	[Fact]
	public void ARowShowsRankTierIconAndDistance()
	{
		for (int i = 1; i <= 6; i++)
		{
			StandInServer.AddLeaderboardScore("Rival" + i, 10000 * i);
		}
		OnlineTests.AddOnlineObjects(Scene);
		var row = Scene.Add<UILeaderBoardEntry>("Row");
		row.RankLabel = Scene.Add<Text>("Rank", row.transform);
		row.DistanceLabel = Scene.Add<Text>("Distance", row.transform);
		row.RankIcon = Scene.Add("RankIcon", row.transform, typeof(Image), typeof(UIRankIcon)).GetComponent<UIRankIcon>();
		var tierNumber = Scene.Add<Text>("TierNumber", row.RankIcon.transform);
		var icons = SceneLoader.Prefab("RankIcons", typeof(RankIcons)).GetComponent<RankIcons>();
		icons.Sprites.AddRange(new[] { Resources.Load<Sprite>("UI/Tier1"), Resources.Load<Sprite>("UI/Tier2"), Resources.Load<Sprite>("UI/Tier3") });
		row.RankIcon.RankIconsPrefab = icons.gameObject;
		Scene.Load();
		Run(0.1f);

		LeaderboardManager.Instance.PostScore(5000, "1,3,6000", true);
		Run(0.05f);
		int rank = LeaderboardManager.Instance.PlayersRank;
		row.UpdateInfo(LeaderboardManager.Instance.AllLeaderboardScores[rank - 1]);

		Assert.Equal(7, rank);
		Assert.Equal(5000, LeaderboardManager.Instance.PlayersScore);
		Assert.Equal("#" + Utilities.FormatRank(7), row.RankLabel.text);
		Assert.Equal(Utilities.FormatDistanceWithMeasurement(5000), row.DistanceLabel.text);
		Assert.Same(icons.Sprites[1], row.RankIcon.GetComponent<Image>().sprite);
		Assert.Equal("2", tierNumber.text);
	}
}
