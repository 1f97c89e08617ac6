using UnityEngine;
using Xunit;

// The run's statistics.
public class RunStatTests : GameTest
{
	RunStatTracker m_tracker;
	Ship m_ship;

	// The game with its ship and run tracker, loaded and left idle (no level).
	internal static RunStatTracker AddIdleGame(SceneLoader scene, out Ship ship)
	{
		var game = scene.Add<Game>("Game");
		ship = scene.Add("Ship", typeof(Ship), typeof(ShipBooster)).GetComponent<Ship>();
		var tracker = scene.Add<RunStatTracker>("RunStatTracker");
		SceneLoader.Set(game, "m_ship", ship);
		SceneLoader.Set(game, "m_runStatTracker", tracker);
		scene.Load();
		game.enabled = false;
		SceneLoader.Set(game, "m_levelGenerator", null);
		return tracker;
	}

	void Track()
	{
		m_tracker = AddIdleGame(Scene, out m_ship);
		m_tracker.ResetForFreshRun();
	}

	// The level generator's origin shift: the ship moves back and the shift is announced.
	void ShiftOrigin(float distance)
	{
		m_ship.BodyTransform.Translate(Vector3.back * distance);
		GameEventManager.Instance.LevelOriginMoved(Vector3.forward * distance);
	}

	[Fact]
	public void DistanceCountsOriginShiftsAndCoinsAndRetriesAreCounted()
	{
		Track();
		m_ship.BodyTransform.position = new Vector3(0f, 0f, 2500f);
		ShiftOrigin(2000f);
		Assert.Equal(2500, m_tracker.DistanceTravelled);
		m_ship.BodyTransform.position += Vector3.forward * 2000f;
		ShiftOrigin(2000f);
		Assert.Equal(4500, m_tracker.DistanceTravelled);

		m_tracker.UpdateCoinsCollectedCount(3);
		m_tracker.UpdateCoinsCollectedCount(2);
		Assert.Equal(5, (int)m_tracker.SoftCurrencyAccumulated);

		Assert.False(m_tracker.IsRetry);
		m_tracker.IncrementRetryCounter(true);
		Assert.True(m_tracker.IsRetry && m_tracker.WasVideoRetry);
	}

	[Fact]
	public void DistanceEventsCarryTheFractionForward()
	{
		Track();
		var steps = new System.Collections.Generic.List<int>();
		m_tracker.DistanceTravelledEvent += (step, total) => steps.Add(step);
		m_tracker.UpdateDistanceTravelled(0.6f);
		m_tracker.UpdateDistanceTravelled(0.6f);
		m_tracker.UpdateDistanceTravelled(0.6f);
		Assert.Equal(new[] { 0, 1, 0 }, steps);
	}

	[Fact]
	public void SectionEndsCountZonesPerfectOnlyWithoutHitsAndRetryRewindsEnergyAndRunTime()
	{
		Track();
		m_tracker.OnGameStateChange(Game.GameState.Run);
		m_ship.Booster.Energy = 30f;
		GameEventManager.Instance.EndSection.Invoke();
		m_tracker.UpdateObstaclesHitCount();
		GameEventManager.Instance.EndSection.Invoke();
		Assert.Equal(3, m_tracker.ZoneReached);
		Assert.Equal(1, m_tracker.PerfectZoneCount);

		m_ship.Booster.Energy = 90f;
		GameEventManager.Instance.EndSection.Invoke();
		m_ship.Booster.Energy = 10f;
		m_tracker.ResetForRetry();
		Assert.Equal(90f, m_ship.Booster.Energy);

		// A retry restarts the play time, not the run time that a later section starts at.
		Run(1f);
		GameEventManager.Instance.EndSection.Invoke();
		Run(1f);
		m_tracker.ResetForRetry();
		Run(1f);
		GameEventManager.Instance.EndSection.Invoke();
		m_tracker.ResetForRetry();
		Assert.Equal(2f, m_tracker.AccumRunDuration, 1);
	}

	[Fact]
	public void CrashesKeepThePlayThroughsBestAndCountGames()
	{
		Track();
		int games = Profile.PlayerProfile.GameStatistics.GameCount;
		m_ship.BodyTransform.position = new Vector3(0f, 0f, 3000f);
		m_tracker.OnShipCrashed();
		m_ship.BodyTransform.position = new Vector3(0f, 0f, 1000f);
		m_tracker.OnShipCrashed();

		Assert.Equal(3000, m_tracker.BestDistanceThisPlayThrough);
		Assert.Equal(1000, Profile.PlayerProfile.GameStatistics.PreviousDistance);
		Assert.Equal(games + 2, Profile.PlayerProfile.GameStatistics.GameCount);
	}

	[Fact]
	public void GlideInCreditsItsZonesAndDistanceOnce()
	{
		Track();
		m_tracker.SetStatsForGlideIn(2);
		m_tracker.SetStatsForGlideIn(2);
		Assert.Equal(3, m_tracker.ZoneReached);
		Assert.Equal(12000, m_tracker.DistanceTravelled);
	}
}
