/*
 * Turns RunStatTracker events into progress on the missions of the manager's current set. Attach
 * subscribes the handlers to one tracker at a time, unsubscribing from the previous one first, and
 * Detach removes them all. Day-long counters grow through Add, while per-run records overwrite
 * progress through Reach. Whenever SetProgress returns true, the run tracker is told and the
 * manager saves.
 */
using UnityEngine;

/// <summary>
/// Feeds a run's statistics into the missions in play: it listens to the run's RunStatTracker
/// events, and is told the run's play time when the ship crashes.
/// </summary>
public class DailyMissionTracker
{
	private readonly DailyMissionManager m_manager;
	private RunStatTracker m_runStats;

	public DailyMissionTracker(DailyMissionManager manager)
	{
		m_manager = manager;
	}

	public void Attach(RunStatTracker runStats)
	{
		// Attaching the same tracker again returns here, so its events never get the handlers
		// twice.
		if (m_runStats == runStats)
		{
			return;
		}
		Detach();
		m_runStats = runStats;
		// Attaching null leaves the tracker detached, with no events subscribed.
		if (runStats == null)
		{
			return;
		}
		runStats.DistanceTravelledEvent += OnDistanceTravelled;
		runStats.DistanceTravelledInAirEvent += OnDistanceTravelledInAir;
		runStats.CoinCollectedEvent += OnCoinCollected;
		runStats.ZoneReachedEvent += OnZoneReached;
		runStats.JumpEvent += OnJump;
		runStats.PerfectZoneEvent += OnPerfectZone;
		runStats.PursuerEvadedEvent += OnPursuerEvaded;
		runStats.PowerUpCollectedEvent += OnPowerUpCollected;
		runStats.BoostInAirEvent += OnBoostInAir;
	}

	public void Detach()
	{
		if (m_runStats == null)
		{
			return;
		}
		m_runStats.DistanceTravelledEvent -= OnDistanceTravelled;
		m_runStats.DistanceTravelledInAirEvent -= OnDistanceTravelledInAir;
		m_runStats.CoinCollectedEvent -= OnCoinCollected;
		m_runStats.ZoneReachedEvent -= OnZoneReached;
		m_runStats.JumpEvent -= OnJump;
		m_runStats.PerfectZoneEvent -= OnPerfectZone;
		m_runStats.PursuerEvadedEvent -= OnPursuerEvaded;
		m_runStats.PowerUpCollectedEvent -= OnPowerUpCollected;
		m_runStats.BoostInAirEvent -= OnBoostInAir;
		m_runStats = null;
	}

	/// <summary>Adds a run's play time (seconds) to the play-time missions, and saves progress.</summary>
	public void AccumulateTime(float seconds)
	{
		// Fractional seconds are dropped: 59.9 seconds adds 59.
		Add(DailyMissionType.PlayTime, Mathf.FloorToInt(seconds));
		m_manager.Save();
	}

	private void OnDistanceTravelled(int delta, int runDistance)
	{
		Add(DailyMissionType.DistanceTotal, delta);
		Reach(DailyMissionType.DistanceInSingleRun, runDistance);
	}

	private void OnDistanceTravelledInAir(int delta) { Add(DailyMissionType.DistanceInAirTotal, delta); }
	private void OnZoneReached(int zone) { Reach(DailyMissionType.ReachZone, zone); }
	/// <summary>
	/// These counters add one per event and ignore the count passed with it.
	/// </summary>
	private void OnJump(int count) { Add(DailyMissionType.Jumps, 1); }
	private void OnPerfectZone(int count) { Add(DailyMissionType.PerfectZones, 1); }
	private void OnPursuerEvaded(int count) { Add(DailyMissionType.PursuerEvades, 1); }
	private void OnBoostInAir(int count) { Add(DailyMissionType.BoostInAir, 1); }
	private void OnPowerUpCollected(int count, int runCount) { Add(DailyMissionType.PowerUpsCollected, count); }

	private void OnCoinCollected(int coins, int runCoins)
	{
		Add(DailyMissionType.CoinsTotal, coins);
		Reach(DailyMissionType.CoinsInSingleRun, runCoins);
	}

	private void Add(DailyMissionType type, int amount)
	{
		// Zero or negative amounts are skipped, so Add never lowers progress.
		if (amount <= 0 || m_manager.MissionSet == null)
		{
			return;
		}
		foreach (DailyMission mission in m_manager.MissionSet.Missions)
		{
			if (mission.MissionType == type)
			{
				Completed(mission.SetProgress(mission.Progress + amount));
			}
		}
	}

	/// <summary>
	/// Progress is replaced, not added: a run at 1200 sets 1200 even if the mission held more
	/// before.
	/// </summary>
	private void Reach(DailyMissionType type, int value)
	{
		if (m_manager.MissionSet == null)
		{
			return;
		}
		foreach (DailyMission mission in m_manager.MissionSet.Missions)
		{
			if (mission.MissionType == type)
			{
				Completed(mission.SetProgress(value));
			}
		}
	}

	private void Completed(bool justCompleted)
	{
		// Saving happens only when SetProgress returned true; other progress waits for a later
		// save such as AccumulateTime's.
		if (justCompleted)
		{
			if (m_runStats != null)
			{
				m_runStats.DailyMissionCompleted();
			}
			m_manager.Save();
		}
	}
}
