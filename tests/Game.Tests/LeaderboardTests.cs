/*
 * Checks how the leaderboard is shown against scores held by StandInServer. The server is reset in
 * the constructor, and xUnit builds a new instance per test, so each test starts from its own
 * seeded scores. The first test builds a single row by hand and checks its labels and tier icon.
 * The second loads the start scene and reads the real leaderboard screen before and after a post.
 */
using MelriLor.PCubed;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// A leaderboard row shows the rank, the prize tier's icon and the distance of a score posted to the
// server's current leaderboard; the leaderboard screen shows a row for each score and the prize-tier line.
public class LeaderboardTests : GameTest
{
	public LeaderboardTests()
	{
		StandInServer.Reset();
	}

	[Fact]
	public void ARowShowsRankTierIconAndDistance()
	{
		// Six rivals score 10000 to 60000, so the 5000 posted below ranks seventh.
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
		// Three tier sprites. For rank 7 the row is expected to show the second sprite and the
		// number "2".
		var icons = SceneLoader.Prefab("RankIcons", typeof(RankIcons)).GetComponent<RankIcons>();
		icons.Sprites.AddRange(new[] { Resources.Load<Sprite>("UI/Tier1"), Resources.Load<Sprite>("UI/Tier2"), Resources.Load<Sprite>("UI/Tier3") });
		row.RankIcon.RankIconsPrefab = icons.gameObject;
		Scene.Load();
		Run(0.1f);

		LeaderboardManager.Instance.PostScore(5000, "1,3,6000", true);
		Run(0.05f);
		int rank = LeaderboardManager.Instance.PlayersRank;
		// PlayersRank is 1-based, so the player's own entry is at index rank - 1.
		row.UpdateInfo(LeaderboardManager.Instance.AllLeaderboardScores[rank - 1]);

		Assert.Equal(7, rank);
		Assert.Equal(5000, LeaderboardManager.Instance.PlayersScore);
		Assert.Equal("#" + Utilities.FormatRank(7), row.RankLabel.text);
		Assert.Equal(Utilities.FormatDistanceWithMeasurement(5000), row.DistanceLabel.text);
		Assert.Same(icons.Sprites[1], row.RankIcon.GetComponent<Image>().sprite);
		Assert.Equal("2", tierNumber.text);
	}

	[Fact]
	public void TheLeaderboardScreenShowsARowForEachScoreAndThePrizeTierLine()
	{
		StandInServer.AddLeaderboardScore("Rival", 4321);
		var start = new global::Scene(1);
		start.Load();
		Run(0.1f);
		LeaderBoardScreen screen = start.UI.LeaderBoardScreen;
		// Moves from the garage to the leaderboard screen at once, without an animated transition.
		start.UI.Transitioner.Transition(UITransitioner.TransitionType.Immediate, start.UI.GarageScreen, screen);
		Run(0.05f);
		var row = Assert.Single(screen.GetComponentsInChildren<UILeaderBoardEntry>());
		Assert.Equal("Rival", row.NameLabel.text);
		Assert.Equal("#1", row.RankLabel.text);
		Text line = screen.GetComponentInChildren<UILocaliseNextPrizeTier>().PreIconText;
		// With only the rival on the board, the prize-tier line says the player is not on the
		// leaderboard.
		Assert.Equal(UILocalise.GetLocalizedString("ID_LB_NOT_ON_LEADERBOARD"), line.text);

		// Second, one place below the top tier.
		LeaderboardManager.Instance.PostScore(1000, "1,3,6000", true);
		Run(0.05f);
		Assert.Equal(2, screen.GetComponentsInChildren<UILeaderBoardEntry>().Length);
		Assert.Equal(UILocalise.GetLocalizedString("ID_LB_SO_CLOSE"), line.text);
	}
}
