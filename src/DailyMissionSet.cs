using System;
using System.Collections.Generic;

/// <summary>
/// The three missions in play: the day's primary set, or a bonus set once those are collected.
/// </summary>
[Serializable]
public class DailyMissionSet
{
	public List<DailyMission> Missions = new List<DailyMission>();

	public bool IsAllCollected
	{
		get { return Missions.TrueForAll(mission => mission.IsCollected); }
	}
}
