/*
 * Collects per-run gameplay statistics for the player ship and forwards each change through C#
 * events, debug logs and the persistent profile. Distance is the ship's z position plus the
 * accumulated size of every level-origin shift, so it keeps growing when the world is recentred.
 * Awake subscribes to game state, origin, section-end and pause notifications, and OnDestroy
 * removes them again. ResetForFreshRun clears everything, OnSectionEnd snapshots run time and
 * boost energy, and ResetForRetry rolls back to that snapshot. OnShipCrashed posts the score,
 * records where the ship died and saves the profile.
 */
using UnityEngine;
using System;
using MelriLor;
using MelriLor.Core;
using Profile;

public class RunStatTracker : MonoBehaviour
{
	private const int m_defaultSection = 1; // Sections are 1, 2, 3... 0 means reset
	
	// Public Properties
	public bool LogEvents = false;
	
	public int ZoneReached = 0;
	public int JumpCount = 0;
	public int ObstaclesHitInSection = 0;
	public int FullBoostBarUsedCount = 0;
	public int PursuerEvadedCount = 0;
	public int PerfectZoneCount = 0;
	public int MysteryObjectsPickedUpCount = 0;
	public int PowerUpsPickedUpCount = 0;
	public int CoinsCollectedWithMagnetCount = 0;
	public int BoostInAirCount = 0;
	public bool WasVideoRetry = false;

	public int FirstPursuerEvade;
	public int LastPursuerEvade;

	public Vector3 DeathLocalTileOffset = Vector3.zero;
	public string DeathTileName = string.Empty;
	public Vector3 DeathGlobalPosition;
	public bool DeathByPursuer;
	public int DeathSection;
	
	public event Action<int, int> DistanceTravelledEvent;
	public event Action<int> DistanceTravelledInAirEvent;
	public event Action<int> ZoneReachedEvent;
	public event Action<int> JumpEvent;
	public event Action<int> ObstaclesHitEvent;
	public event Action<int> FullBoostBarUsedEvent;
	public event Action<int> PursuerEvadedEvent;
	public event Action<int> PerfectZoneEvent;
	public event Action<int> BoostInAirEvent;
	public event Action<int, int> CoinCollectedEvent;
	public event Action<int, int> CoinCollectedWithMagnetEvent;
	public event Action<int, int> ShardCollectedEvent;
	public event Action<int, int> PowerUpCollectedEvent;
	public event Action<int, int> MysteryObjectCollectedEvent;

	/// <summary>
	/// Running sum over attempts: AccumulateDistance adds to it and ResetForRetry subtracts the
	/// origin-shift part.
	/// </summary>
	public ObfuscatedInt TotalDistanceTravelled
	{
		get; 
		set;
	}
	
	public ObfuscatedInt SoftCurrencyAccumulated
	{
		get; 
		set;
	}
	
	public ObfuscatedInt HardCurrencyAccumulated
	{
		get; 
		set;
	}

	/// <summary>
	/// Example: 30 tiles of size 200 give 6000 − 1000 = 5000.
	/// </summary>
	public float GetMaxPossibleDistance()
	{
		return (tileCount * LevelGenerator.TILE_SIZE) - 1000f;
	}
	
	public int DistanceTravelled
	{
		// Example: two origin shifts of 1000 with the ship at z 250.4 give 2250.
		get { return Mathf.RoundToInt(Ship.Instance.BodyTransform.position.z + (float)m_distanceTravelled); }
	}

	public bool IsRetry
	{
		get { return (m_retryCount > 0); }
	}
	
	public int GreatestDistance
	{
		get { return m_greatestDistance; }
		set { m_greatestDistance = value; }
	}

	public int BestDistanceThisPlayThrough
	{
		get { return m_bestDistanceThisPlayThrough; }
		// Only ever raises the value; ResetForFreshRun writes the backing field directly to bring
		// it back to 0.
		set { m_bestDistanceThisPlayThrough = value > m_bestDistanceThisPlayThrough ? value : m_bestDistanceThisPlayThrough; }
	}
	
	/// <summary>
	/// Reset to 0 on retry, while AccumRunDuration is rewound to the start of the current section.
	/// </summary>
	public float RunDuration
	{
		get { return m_totalPlayTime; }
	}

	public float AccumRunDuration
	{
		get { return m_currentRunTime; }
	}
	
	public int AchievementsCompleted
	{
		get;
		private set;
	}

	public int DailyMissionsCompleted
	{
		get;
		private set;
	}
	
	public int PerkSetUsed
	{
		get;
		set;
	}

	public int PowerUpsUsed
	{
		get;
		// Bit mask built by PowerUpUsed, one bit per PowerUpType value.
		private set;
	}

	/// <summary>
	/// Sum of the absolute z of every origin shift in this run.
	/// </summary>
	private ObfuscatedFloat m_distanceTravelled = 0;
	
	// Members
	private float m_totalPlayTime = 0;
	private float m_currentRunTime = 0;
	private float m_timeAtStartOfSection = 0;
	private float m_boostChargeAtStartOfSection = 0;
	
	private bool m_trackPlayTime = false;
	private bool m_trackRunTime = false;

	private int m_greatestDistance;
	private int m_retryCount = 0;
	private int m_bestDistanceThisPlayThrough = 0;
	
	/// <summary>
	/// Sub-unit remainder carried into the next UpdateDistanceTravelled call so no distance is lost
	/// to truncation.
	/// </summary>
	private float m_previousDeltaDistanceFraction = 0;

	// Tile Counter
	private int tileCount = 0;
	/// <summary>
	/// Starts at -1 so the first tile seen is counted.
	/// </summary>
	private int currentTileZ = -1;
	/// <summary>
	/// Tiles entered since the last origin shift; ResetForRetry takes them off tileCount.
	/// </summary>
	private int retryTileCount = 0;
		
	/// <summary>
	/// Gives the currency and distance totals their starting zeros before any reset method runs.
	/// </summary>
	private RunStatTracker()
	{
		TotalDistanceTravelled = 0;
		SoftCurrencyAccumulated = 0;
		HardCurrencyAccumulated = 0;
		m_completedRuns = 0;
	}

	private void Awake()
	{
		// Each subscription here is removed in OnDestroy.
		GameEventManager.Instance.StateChanged += OnGameStateChange;
		GameEventManager.Instance.LevelOriginMoved += OnOriginReset;
		GameEventManager.Instance.EndSection.AddListener(OnSectionEnd);
		PauseManager.PauseToggled += OnPauseToggled;
	}

	private void OnDestroy()
	{
		GameEventManager.Instance.StateChanged -= OnGameStateChange;
		GameEventManager.Instance.LevelOriginMoved -= OnOriginReset;
		GameEventManager.Instance.EndSection.RemoveListener(OnSectionEnd);
		PauseManager.PauseToggled -= OnPauseToggled;
	}

	private void Update()
	{
		if (m_trackPlayTime)
		{
			m_totalPlayTime += Time.deltaTime;
		}

		if (m_trackRunTime)
		{
			m_currentRunTime += Time.deltaTime;
		}
		
		// Tile counting runs every frame, even while time tracking is paused.
		UpdateTileCount();
	}

	public void ResetForFreshRun()
	{
		TotalDistanceTravelled = 0;
		m_distanceTravelled = 0;
		m_previousDeltaDistanceFraction = 0;
		SoftCurrencyAccumulated = 0;
		HardCurrencyAccumulated = 0;
		// Zone 1 is the first zone; SetStatsForGlideIn acts only while this is still 1.
		ZoneReached = 1;
		JumpCount = 0;
		ObstaclesHitInSection = 0;
		FullBoostBarUsedCount = 0;
		PursuerEvadedCount = 0;
		PerfectZoneCount = 0;
		MysteryObjectsPickedUpCount = 0;
		PowerUpsPickedUpCount = 0;
		CoinsCollectedWithMagnetCount = 0;
		BoostInAirCount = 0;
		AchievementsCompleted = 0;
		DailyMissionsCompleted = 0;
		FirstPursuerEvade = 0;
		LastPursuerEvade = 0;
		
		int leaderboardScore = LeaderboardManager.Instance.PlayersScore;
		int score = leaderboardScore == -1 ? 0 : leaderboardScore;
		int profileDistance = Profile.PlayerProfile.GameStatistics.GreatestDistance;
		// A leaderboard score of -1 becomes 0, and a 0 falls back to the profile's stored
		// distance.
		GreatestDistance = score != 0 ? score : profileDistance;
		
		m_bestDistanceThisPlayThrough = 0;
		m_totalPlayTime = 0;
		m_trackPlayTime = true;
		m_retryCount = 0;
		WasVideoRetry = false;
		
		// Death stats
		DeathLocalTileOffset = Vector3.zero;
		DeathTileName = string.Empty;
		DeathGlobalPosition = Vector3.zero;
		DeathByPursuer = false;
		DeathSection = 0;
		
		// Tile Count
		tileCount = 0;
		currentTileZ = -1;
		retryTileCount = 0;

		m_currentRunTime = 0;
		m_timeAtStartOfSection = 0;
		m_boostChargeAtStartOfSection = 0f;
	}
	
	public void ResetForRetry()
	{
		// When a player retries (say after watching a video), the distance collected so far is subtracted
		// from the total so it isn't counted twice.
		// We don't reset the distance travelled however because it might change the range score.
		TotalDistanceTravelled = (int)TotalDistanceTravelled - (int)(float)m_distanceTravelled;
		// The ship's current z is not removed from the total here.
		tileCount -= retryTileCount;
		
		m_totalPlayTime = 0;
		m_trackPlayTime = true;
		// Run time goes back to its value when the current section began.
		m_currentRunTime = m_timeAtStartOfSection;

		// Boost energy is rolled back to the section-start snapshot unless the PreCharged perk is
		// equipped.
		if (!PerkManager.Instance.IsPerkEquipped(PerkType.PreCharged))
		{
			Game.Instance.Ship.Booster.Energy = m_boostChargeAtStartOfSection;
		}
	}

	public void AccumulateDistance()
	{
		// Adds the current DistanceTravelled, which includes the live ship position.
		TotalDistanceTravelled = (int)TotalDistanceTravelled + DistanceTravelled;
	}

	public void OnGameStateChange(Game.GameState state)
	{
		if (state == Game.GameState.Run)
		{
			m_trackRunTime = true;
		}
	}

	public void OnShipCrashed()
	{
		// Only run time stops; play time keeps counting until paused or reset.
		m_trackRunTime = false;
		
		BestDistanceThisPlayThrough = DistanceTravelled;
		// Example map string: "1,30,5000" for 30 tiles and a maximum of 5000.
		string map = string.Format("{0},{1},{2}", 1, tileCount, GetMaxPossibleDistance());
		LeaderboardManager.Instance.PostScore(DistanceTravelled, map, true);
		
		Profile.PlayerProfile.GameStatistics.PreviousDistance = DistanceTravelled;
		Profile.PlayerProfile.GameStatistics.GameCount += 1;
		Profile.PlayerProfile.GameStatistics.TotalPlayTime += m_totalPlayTime;
		// The profile is saved before daily missions receive the play time.
		Profile.PlayerProfile.Save();

		// Accumulate daily missions play-time. 
		DailyMissionManager.Instance.MissionTracker.AccumulateTime(m_totalPlayTime);
	
		LevelGenerator generator = Game.Instance.LevelGenerator;
		if (generator != null)
		{
			// Track death-stats.
			DeathSection = generator.CurrentSection;
			
			Vector3 localPosition;
			Tile tile = generator.m_tiles.GetCurrentTile(out localPosition);
			
			// Death position and tile are recorded only when there is a tile with a root;
			// DeathSection is set either way.
			var root = tile != null ? tile.GetRoot() : null;
			// Checks the Unity object, so a destroyed root is treated as missing.
			if (root)
			{
				DeathLocalTileOffset = localPosition;
				DeathTileName = tile.GetTileData().name;
				DeathGlobalPosition = Ship.Instance.BodyTransform.position;
			}
		}
	}

	/// <summary>
	/// Example: 2.7 reports 2 and keeps 0.7; a following 1.6 becomes 2.3, reports 2 and keeps 0.3.
	/// </summary>
	public void UpdateDistanceTravelled(float deltaDistance)
	{
		deltaDistance += m_previousDeltaDistanceFraction;

		float wholePart = Mathf.Floor (deltaDistance);
		m_previousDeltaDistanceFraction = deltaDistance - wholePart;

		if (DistanceTravelledEvent != null)
		{
			// Sends the whole units of this step and the current total distance.
			DistanceTravelledEvent((int)wholePart, DistanceTravelled);
		}
		
		Profile.PlayerProfile.GameStatistics.AddDistance((int)deltaDistance);
		AchievementsManager.Instance.UpdateSubset(AchievementsManager.AchievementType.TravelOneRun);
	}

	public void UpdateDistanceTravelledInAir(float deltaDistance)
	{
		if (DistanceTravelledInAirEvent != null)
		{
			DistanceTravelledInAirEvent((int)deltaDistance);
		}
		
		Profile.PlayerProfile.GameStatistics.AddTimeInAir(Time.deltaTime);
	}

	private void OnPauseToggled(bool isPaused)
	{
		if (isPaused)
		{
			// Routed through the game's tracker instance rather than this object.
			Game.Instance.RunStatTracker.PausePlayTimeTracking();
		}
		else
		{
			Game.Instance.RunStatTracker.ResumePlayTimeTracking();
		}
	}
	
	private void OnSectionEnd()
	{
		// The zone event also decides the perfect-zone count before the obstacle counter is
		// cleared.
		ZoneReached++;
		UpdateZoneReachedEvent(ZoneReached);

		// These snapshots are what ResetForRetry restores.
		m_timeAtStartOfSection = AccumRunDuration;
		m_boostChargeAtStartOfSection = Game.Instance.Ship.Booster.Energy;
	}
	
	public void UpdateZoneReachedEvent(int zoneIndex)
	{
		if (ZoneReachedEvent != null)
		{
			ZoneReachedEvent(zoneIndex);
		}
		
		if (LogEvents)
		{
			Debug.Log(string.Format("Zone reached: {0}", zoneIndex));
		}
		
		// A zone is perfect when no obstacle was hit since the previous zone event.
		if (ObstaclesHitInSection == 0)
		{
			PerfectZoneCount++;
			if (PerfectZoneEvent != null)
			{
				PerfectZoneEvent(PerfectZoneCount);
			}
			
			if (LogEvents)
			{
				Debug.Log(string.Format("Zone perfect: {0}", PerfectZoneCount));
			}
		}
		
		ObstaclesHitInSection = 0;
	}
	
	public void UpdateJumpCount()
	{
		JumpCount++;
		if (JumpEvent != null)
		{
			JumpEvent(JumpCount);
		}
		
		if (LogEvents)
		{
			Debug.Log(string.Format("Jump count: {0}", JumpCount));
		}
	}
	
	public void UpdateBoostInAirCount()
	{
		BoostInAirCount++;
		if (BoostInAirEvent != null)
		{
			BoostInAirEvent(BoostInAirCount);
		}

		if (LogEvents)
		{
			Debug.Log(string.Format("Boost in air count: {0}", BoostInAirCount));
		}

	}
	
	public void UpdateObstaclesHitCount()
	{
		ObstaclesHitInSection++;
		if (ObstaclesHitEvent != null)
		{
			ObstaclesHitEvent(ObstaclesHitInSection);
		}

		if (LogEvents)
		{
			Debug.Log(string.Format("Obstacles Hit: {0}", ObstaclesHitInSection));
		}
	}
	
	public void UpdateFullBoostBarUsedCount()
	{
		FullBoostBarUsedCount++;
		if (FullBoostBarUsedEvent != null)
		{
			FullBoostBarUsedEvent(FullBoostBarUsedCount);
		}
		
		if (LogEvents)
		{
			Debug.Log(string.Format("Full Boost Bar Used Count: {0}", FullBoostBarUsedCount));
		}
	}
	
	public void UpdatePursuerEvadedCount()
	{
		PursuerEvadedCount++;
		// 0 means "not set yet", so an evade recorded at distance 0 is replaced by the next one.
		if (FirstPursuerEvade == 0) FirstPursuerEvade = DistanceTravelled;
		LastPursuerEvade = DistanceTravelled;
		
		if (PursuerEvadedEvent != null)
		{
			PursuerEvadedEvent(PursuerEvadedCount);
		}

		if (LogEvents)
		{
			Debug.Log(string.Format("Update Pursuer Evaded Count: {0}", PursuerEvadedCount));
		}
	}
	
	public void UpdateMysteryObjectsPickedUpCount(int count)
	{
		MysteryObjectsPickedUpCount += count;
		
		if (MysteryObjectCollectedEvent != null)
		{
			MysteryObjectCollectedEvent(count, MysteryObjectsPickedUpCount);
		}
			
		if (LogEvents)
		{
			Debug.Log(string.Format("Mystery Objects Picked Up Count: {0}", MysteryObjectsPickedUpCount));
		}
	}
	
	public void PowerUpsCollectedCount(int count)
	{
		PowerUpsPickedUpCount += count;
		if (PowerUpCollectedEvent != null) 
		{
			PowerUpCollectedEvent(count, PowerUpsPickedUpCount);
		}
		
		Profile.PlayerProfile.GameStatistics.AddPowerupsCollected(count);
		
		if (LogEvents)
		{
			Debug.Log(string.Format("Power Ups Picked Up Count: {0}", PowerUpsPickedUpCount));
		}
	}
	
	public void UpdateCoinsCollectedCount(int coins)
	{
		SoftCurrencyAccumulated = (int)SoftCurrencyAccumulated + coins;
		if (CoinCollectedEvent != null)
		{
			CoinCollectedEvent(coins, (int)SoftCurrencyAccumulated);
		}
		
		Profile.PlayerProfile.GameStatistics.AddCoins(coins);
		
		if (LogEvents)
		{
			Debug.Log(string.Format("Soft Currency Accumulated: {0}", SoftCurrencyAccumulated));
		}
	}
	
	public void UpdateCoinsCollectedWithMagnetCount(int coins)
	{
		CoinsCollectedWithMagnetCount += coins;
		if (CoinCollectedWithMagnetEvent != null)
		{
			CoinCollectedWithMagnetEvent(coins, CoinsCollectedWithMagnetCount);
		}
		
		if (LogEvents)
		{
			Debug.Log(string.Format("Coins Collected With Magnet Count: {0}", CoinsCollectedWithMagnetCount));
		}
	}

	public void UpdateShardCollectedCount(int count)
	{
		HardCurrencyAccumulated = (int)HardCurrencyAccumulated + count;
		if (ShardCollectedEvent != null)
		{
			ShardCollectedEvent(count, (int)HardCurrencyAccumulated);
		}
				
		if (LogEvents)
		{
			Debug.Log(string.Format("Premium Currency Accumulated: {0}", HardCurrencyAccumulated));
		}
	}
	
	public void PausePlayTimeTracking()
	{
		m_trackPlayTime = false;
		m_trackRunTime = false;
	}
	
	public void ResumePlayTimeTracking()
	{
		m_trackPlayTime = true;
		m_trackRunTime = true;
	}

	public void IncrementRetryCounter(bool wasVideo)
	{
		m_retryCount++;
		WasVideoRetry = wasVideo;

		if (LogEvents)
		{
			Debug.Log(string.Format("Retry count: {0}", m_retryCount));
		}
	}
	
	/// <summary>
	/// Example: zonesToSkip 2 sets ZoneReached to 3 and sets distance to 12000, then reports a
	/// 12000 step.
	/// </summary>
	public void SetStatsForGlideIn(int zonesToSkip)
	{
		if (ZoneReached == 1)
		{
			ZoneReached = 1 + zonesToSkip; // 1 is the initial zone.
			m_distanceTravelled = 12000f;
			UpdateDistanceTravelled(12000f);
		}
	}
	
	public void AchievementCompleted()
	{
		AchievementsCompleted ++;
	}

	public void DailyMissionCompleted()
	{
		DailyMissionsCompleted ++;
	}
	
	public void PowerUpUsed(PowerUpType type)
	{
		// Example: PowerUpType value 3 sets bit 8; repeat uses leave the mask unchanged.
		PowerUpsUsed |= 1 << (int)type;
	}
	
	private void OnOriginReset(Vector3 offset)
	{
		// retryTileCount restarts, so a later retry removes only tiles entered after this shift.
		m_distanceTravelled += Mathf.Abs(offset.z);
		retryTileCount = 0;
	}
	
	private void UpdateTileCount()
	{
		LevelGenerator generator = Game.Instance.LevelGenerator;
		if (generator == null)
		{
			return;
		}
		
		Vector3 localPosition;
		Tile tile = generator.m_tiles.GetCurrentTile(out localPosition);
		if (tile == null)
		{
			return;
		}

		// A tile is counted when its m_Y differs from the last one seen, so staying on one tile
		// counts it once.
		if (currentTileZ != tile.m_Y)
		{
			currentTileZ = tile.m_Y;
			tileCount++;
			retryTileCount++;
		}
	}

	// Runs
	public void UpdateCompletedRuns()
	{
		m_completedRuns++;
		// Fires only on the run whose count equals the configured number exactly.
		if(RemoteConfigManager.Instance.Settings.NumOfCompletedRunsForKiipReward == m_completedRuns)
		{
			AdvertisingManager.Instance.SaveKiipMoment("completed_runs", m_completedRuns);
		}
	}
	private int m_completedRuns;
}
