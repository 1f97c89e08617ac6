/*
 * Drives daily missions through whole runs. StartRun builds an idle game, loads the day's mission
 * set and resets the tracker before raising FreshRun. PlayLongRun then feeds the tracker enough
 * distance, coins, jumps, boosts, evasions, section ends and time to complete any mission in the
 * set. Tests collect rewards and compare Wealth, so a rise shows whatever kind of reward was paid.
 * They also read the loyalty RewardIndex across OnDayReset, the bonus flags once all are
 * collected, and a single-run mission's progress rule.
 */
using System.Linq;
using MelriLor.Core;
using Profile;
using UnityEngine;
using Xunit;

// Daily missions and the loyalty track.
public class MissionTests : GameTest
{
	RunStatTracker m_tracker;
	Ship m_ship;
	DailyMissionManager m_missions;

	void StartRun()
	{
		// The set is loaded and the tracker reset before FreshRun is raised, so the run begins
		// from zeroed stats with today's missions in place.
		m_tracker = RunStatTests.AddIdleGame(Scene, out m_ship);
		m_missions = Singleton<DailyMissionManager>.Instance;
		m_missions.LoadTodaysMissionSet();
		m_tracker.ResetForFreshRun();
		GameEventManager.Instance.StateChanged(Game.GameState.FreshRun);
	}

	// A long run that meets every kind of mission in the definitions.
	void PlayLongRun()
	{
		// The ship's position and the tracker's distance are both set to 6000, so either source of
		// distance reads the same.
		m_ship.BodyTransform.position = new Vector3(0f, 0f, 6000f);
		m_tracker.UpdateDistanceTravelled(6000f);
		m_tracker.UpdateDistanceTravelledInAir(600f);
		m_tracker.UpdateCoinsCollectedCount(400);
		m_tracker.PowerUpsCollectedCount(5);
		for (int i = 0; i < 20; i++)
		{
			m_tracker.UpdateJumpCount();
			m_tracker.UpdateBoostInAirCount();
			m_tracker.UpdatePursuerEvadedCount();
			// Only the first three passes end a section, giving three section ends beside twenty
			// jumps, boosts and evasions.
			if (i < 3) GameEventManager.Instance.EndSection.Invoke();
		}
		m_missions.MissionTracker.AccumulateTime(300f);
	}

	int Wealth()
	{
		// Summing all three currencies and every perk quantity lets a test see a reward without
		// knowing which kind the mission grants.
		return PlayerProfile.SoftCurrency.Current + PlayerProfile.HardCurrency.Current + PlayerProfile.Tokens.Current
			+ PerkDatabase.Instance.Perks.Sum(p => p.Quantity);
	}

	[Fact]
	public void ARunCompletesMissionsCollectingGrantsAndTheLoyaltyDayAdvances()
	{
		StartRun();
		var set = m_missions.MissionSet.Missions;
		Assert.Equal(3, set.Count);
		PlayLongRun();
		// Each of the three must be complete and marked as done in this run, and
		// DailyMissionsCompleted counts all three.
		Assert.True(set.All(m => m.IsComplete && m.WasCompletedThisRun));
		Assert.Equal(3, m_tracker.DailyMissionsCompleted);

		int before = Wealth();
		m_missions.Rewards.CollectReward(set[0]);
		Assert.True(Wealth() > before && set[0].IsCollected);
		Assert.False(m_missions.IsDoingBonusMissions);

		int soft = PlayerProfile.SoftCurrency.Current;
		m_missions.Rewards.CollectReward(set[1]);
		m_missions.Rewards.CollectReward(set[2]);
		Assert.True(m_missions.IsDoingBonusMissions && m_missions.IsAllMissionsCollected);
		// Collecting the last of the three also pays the day's loyalty reward, hence at least 500
		// more soft currency than before these two collections.
		Assert.True(PlayerProfile.SoftCurrency.Current >= soft + 500); // day 1 loyalty reward
		Assert.Equal(0, m_missions.RewardIndex);

		m_missions.OnDayReset();
		// A day reset after a fully collected set moves the track on by one and clears both flags.
		Assert.Equal(1, m_missions.RewardIndex);
		Assert.False(m_missions.IsDoingBonusMissions || m_missions.IsAllMissionsCollected);
	}

	[Fact]
	public void OnlyCompleteUncollectedMissionsPayAndAMissedDayKeepsTheTrackDay()
	{
		StartRun();
		var mission = m_missions.MissionSet.Missions[0];
		int before = Wealth();
		// Collecting before the run completes the mission pays nothing and leaves it uncollected.
		m_missions.Rewards.CollectReward(mission);
		Assert.Equal(before, Wealth());
		Assert.False(mission.IsCollected);

		PlayLongRun();
		m_missions.Rewards.CollectReward(mission);
		int after = Wealth();
		// A second collection of the same mission pays nothing.
		m_missions.Rewards.CollectReward(mission);
		Assert.Equal(after, Wealth());

		// Only one of three was collected, so the day reset leaves RewardIndex at 0.
		m_missions.OnDayReset();
		Assert.Equal(0, m_missions.RewardIndex);
	}

	[Fact]
	public void ProgressIsSavedAndBonusSetsFollowOnceAllAreCollected()
	{
		StartRun();
		PlayLongRun();
		foreach (var m in m_missions.MissionSet.Missions) m_missions.Rewards.CollectReward(m);

		// Loading the set again keeps the bonus and all-collected flags.
		m_missions.LoadTodaysMissionSet();
		Assert.True(m_missions.IsDoingBonusMissions && m_missions.IsAllMissionsCollected);

		// ResetBonusMissions deals three fresh missions with zero progress, none collected.
		m_missions.ResetBonusMissions();
		Assert.Equal(3, m_missions.MissionSet.Missions.Count);
		Assert.True(m_missions.MissionSet.Missions.All(m => m.Progress == 0 && !m.IsCollected));
	}

	[Fact]
	public void SingleRunMissionsKeepTheBestRunAndProgressStopsAtTheTarget()
	{
		// Trace: 60 then 40 keeps 60, the best run. 250 completes it but is capped at the target
		// 100. SetProgress returns true only on the call that completes, so 300 afterwards returns
		// false.
		var mission = new DailyMission { MissionType = DailyMissionType.DistanceInSingleRun, ProgressTarget = 100 };
		Assert.False(mission.SetProgress(60));
		Assert.False(mission.SetProgress(40));
		Assert.Equal(60, mission.Progress);
		Assert.True(mission.SetProgress(250));
		Assert.Equal(100, mission.Progress);
		Assert.False(mission.SetProgress(300));
	}
}
