using System;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core;

/// <summary>
/// Unlocks the achievements listed in the AchievementScriptableData asset (Resources
/// "Data/Achievements") as the run's statistics reach their targets. Unlocks are kept in
/// PlayerPrefs and counted on the run's RunStatTracker.
/// </summary>
public class AchievementsManager : Singleton<AchievementsManager>
{
	public const string DataPath = "Data/Achievements";
	private const string UnlockedKeyPrefix = "Achievement.";

	public enum AchievementType
	{
		TravelOneRun
	}

	[Serializable]
	public class AchievementData
	{
		public string ID;
		public AchievementType Type;
		public int Target;
	}

	[SerializeField]
	private AchievementScriptableData m_data;

	private void Awake()
	{
		if (m_data == null)
		{
			m_data = Resources.Load<AchievementScriptableData>(DataPath);
		}
	}

	/// <summary>Checks every achievement of the given type against the current run.</summary>
	public void UpdateSubset(AchievementType type)
	{
		if (m_data == null || m_data.achievementData == null)
		{
			return;
		}

		foreach (AchievementData achievement in m_data.achievementData)
		{
			if (achievement.Type == type && !IsUnlocked(achievement) && GetProgress(type) >= achievement.Target)
			{
				PlayerPrefs.SetInt(UnlockedKeyPrefix + achievement.ID, 1);
				Game.Instance.RunStatTracker.AchievementCompleted();
			}
		}
	}

	/// <summary>At the end of a game every type is checked once more and the unlocks are saved.</summary>
	public void OnGameEnd()
	{
		foreach (AchievementType type in Enum.GetValues(typeof(AchievementType)))
		{
			UpdateSubset(type);
		}
		PlayerPrefs.Save();
	}

	private bool IsUnlocked(AchievementData achievement)
	{
		return PlayerPrefs.GetInt(UnlockedKeyPrefix + achievement.ID, 0) == 1;
	}

	private int GetProgress(AchievementType type)
	{
		switch (type)
		{
			case AchievementType.TravelOneRun:
				return Game.Instance.RunStatTracker.DistanceTravelled;
		}
		return 0;
	}
}
