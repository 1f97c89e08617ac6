/*
 * Asset that holds a serialized list of achievement data entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementScriptableData : ScriptableObject 
{
	public List<AchievementsManager.AchievementData> achievementData;
}
