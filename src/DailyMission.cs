using System;
using UnityEngine;

/// <summary>
/// One mission of the day: what it counts, its target, the reward for it, and how far the player
/// has got. Progress stops at the target; a complete mission is collected once.
/// </summary>
[Serializable]
public class DailyMission
{
	public DailyMissionType MissionType;
	public int ProgressTarget;
	public string DescriptionKey;
	public RewardType Reward;
	public int RewardAmount;
	public int Progress;
	public bool IsCollected;

	[NonSerialized]
	public bool WasCompletedThisRun;

	public bool IsComplete
	{
		get { return Progress >= ProgressTarget; }
	}

	public float ProgressRatio
	{
		get { return ProgressTarget > 0 ? Mathf.Clamp01((float)Progress / ProgressTarget) : 1f; }
	}

	public string GetFormatedDescription()
	{
		return UILocalise.GetLocalizedString(DescriptionKey, ProgressTarget);
	}

	/// <summary>Sets the progress (capped at the target); true when this completes the mission.</summary>
	public bool SetProgress(int progress)
	{
		if (IsComplete || progress <= Progress)
		{
			return false;
		}
		Progress = Mathf.Min(progress, ProgressTarget);
		if (IsComplete)
		{
			WasCompletedThisRun = true;
			return true;
		}
		return false;
	}
}
