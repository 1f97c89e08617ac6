using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;
using MelriLor.Core;

/// <summary>
/// Today's three missions, picked by the day from the definitions in Resources
/// "Data/DailyMissions", and the day on the seven-day loyalty track (RewardIndex 0-6). Collecting
/// all three earns the day's loyalty reward and moves on to bonus missions, a fresh set of three
/// each time the last set is collected. A new day brings a new primary set; the track moves on a
/// day if the last day's reward was earned, from day 7 back to day 1. The state is kept in
/// PlayerPrefs.
/// </summary>
public class DailyMissionManager : Singleton<DailyMissionManager>
{
	public const string DefinitionsPath = "Data/DailyMissions";
	public const int MissionsPerSet = 3;
	public const int LoyaltyDays = 7;
	private const string SaveKey = "DailyMissions";

	[Serializable]
	private class SavedState
	{
		public int Day;
		public int RewardIndex;
		public bool IsDoingBonusMissions;
		public int BonusSetCount;
		public DailyMissionSet MissionSet;
	}

	private SavedState m_state;
	private DailyMissionTracker m_tracker;

	public bool IsInitialised
	{
		get { return m_state != null; }
	}

	public DailyMissionSet MissionSet
	{
		get { return m_state != null ? m_state.MissionSet : null; }
	}

	public int RewardIndex
	{
		get { return m_state != null ? m_state.RewardIndex : 0; }
	}

	public bool IsDoingBonusMissions
	{
		get { return m_state != null && m_state.IsDoingBonusMissions; }
	}

	public bool IsAllMissionsCollected
	{
		get { return MissionSet != null && MissionSet.IsAllCollected; }
	}

	public DailyMissionTracker MissionTracker
	{
		get
		{
			if (m_tracker == null)
			{
				m_tracker = new DailyMissionTracker(this);
			}
			return m_tracker;
		}
	}

	public DailyMissionRewardsManager Rewards
	{
		get { return Singleton<DailyMissionRewardsManager>.Instance; }
	}

	private void Awake()
	{
		GameEventManager.Instance.StateChanged += OnGameStateChanged;
	}

	private void OnDestroy()
	{
		GameEventManager.Instance.StateChanged -= OnGameStateChanged;
		MissionTracker.Detach();
	}

	/// <summary>Restores the saved missions, moving on to today's set if the day has changed.</summary>
	public void LoadTodaysMissionSet()
	{
		m_state = null;
		string saved = PlayerPrefs.GetString(SaveKey, string.Empty);
		if (!string.IsNullOrEmpty(saved))
		{
			m_state = JsonSerializer.Deserialize<SavedState>(saved, JsonOptions);
		}

		if (m_state == null)
		{
			m_state = new SavedState();
			StartDay(DailyResetTimer.Today);
		}
		else if (m_state.Day != DailyResetTimer.Today)
		{
			OnDayReset();
		}
		Save();
	}

	/// <summary>
	/// A new day: the loyalty track moves on if the last day's reward was earned, and today's
	/// primary missions are picked. Called by the DailyResetTimer when the day changes.
	/// </summary>
	public void OnDayReset()
	{
		if (!IsInitialised)
		{
			return;
		}
		if (m_state.IsDoingBonusMissions)
		{
			m_state.RewardIndex = (m_state.RewardIndex + 1) % LoyaltyDays;
		}
		StartDay(DailyResetTimer.Today);
		Save();
	}

	/// <summary>Picks a fresh set of bonus missions.</summary>
	public void ResetBonusMissions()
	{
		m_state.BonusSetCount++;
		m_state.MissionSet = PickMissions(m_state.Day * 100 + m_state.BonusSetCount);
		Save();
	}

	/// <summary>
	/// Marks the mission collected. True when this collects the last of the day's primary
	/// missions, which earns the day's loyalty reward and starts the bonus missions.
	/// </summary>
	public bool MarkCollected(DailyMission mission)
	{
		mission.IsCollected = true;
		bool loyaltyEarned = !m_state.IsDoingBonusMissions && IsAllMissionsCollected;
		if (loyaltyEarned)
		{
			m_state.IsDoingBonusMissions = true;
		}
		Save();
		return loyaltyEarned;
	}

	public void Save()
	{
		if (m_state != null)
		{
			PlayerPrefs.SetString(SaveKey, JsonSerializer.Serialize(m_state, JsonOptions));
			PlayerPrefs.Save();
		}
	}

	private void StartDay(int day)
	{
		m_state.Day = day;
		m_state.IsDoingBonusMissions = false;
		m_state.BonusSetCount = 0;
		m_state.MissionSet = PickMissions(day);
	}

	/// <summary>
	/// Three missions of different types, picked from the definitions by a random order seeded
	/// with the given number, so the same day always gives the same set.
	/// </summary>
	private DailyMissionSet PickMissions(int seed)
	{
		TextAsset data = Resources.Load<TextAsset>(DefinitionsPath);
		var tsv = new Data.TSVFileReader(data.text, true);
		var rows = new List<int>();
		for (int row = 0; row < tsv.NumRows; row++)
		{
			rows.Add(row);
		}

		var random = new System.Random(seed);
		var set = new DailyMissionSet();
		while (rows.Count > 0 && set.Missions.Count < MissionsPerSet)
		{
			int index = random.Next(rows.Count);
			int row = rows[index];
			rows.RemoveAt(index);

			var type = (DailyMissionType)Enum.Parse(typeof(DailyMissionType), tsv.GetString(row, 0));
			if (set.Missions.Exists(m => m.MissionType == type))
			{
				continue;
			}

			var mission = new DailyMission();
			mission.MissionType = type;
			mission.ProgressTarget = tsv.GetInt(row, 1);
			mission.DescriptionKey = tsv.GetString(row, 2);
			mission.Reward = (RewardType)Enum.Parse(typeof(RewardType), tsv.GetString(row, 3));
			mission.RewardAmount = tsv.GetInt(row, 4);
			set.Missions.Add(mission);
		}
		return set;
	}

	/// <summary>Each fresh run feeds its statistics into the missions.</summary>
	private void OnGameStateChanged(Game.GameState state)
	{
		if (state == Game.GameState.FreshRun)
		{
			if (!IsInitialised)
			{
				LoadTodaysMissionSet();
			}
			MissionTracker.Attach(Game.Instance.RunStatTracker);
		}
	}

	private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true };
}
