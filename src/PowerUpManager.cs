using MelriLor.Core;
using Profile;

/// <summary>
/// Grants power-ups: a reward unlocks the power-up and raises it to the given level.
/// </summary>
public class PowerUpManager : Singleton<PowerUpManager>
{
	/// <summary>
	/// Unlocks the power-up (at level 1 at least) and raises it to level, capped at its top level.
	/// A power-up newly unlocked outside loading is marked recently unlocked, so the power-ups
	/// screen plays its unlock. The profile keeps the level.
	/// </summary>
	public void AwardPowerUp(string shortName, int level, bool isLoading)
	{
		PowerUpData data = FindPowerUp(shortName);
		if (data == null)
		{
			Log.Warning("Cannot award unknown power-up: " + shortName);
			return;
		}

		bool newlyUnlocked = !data.Unlocked;
		data.Unlocked = true;
		data.CurrentLevel = UnityEngine.Mathf.Clamp(UnityEngine.Mathf.Max(data.CurrentLevel, level), 1, data.MaxLevel);
		PlayerProfile.PowerUpProgress.Levels[data.ShortName] = data.CurrentLevel;

		if (newlyUnlocked && !isLoading)
		{
			PlayerProfile.PowerUpProgress.RecentlyUnlocked.Add(data);
		}
	}

	private PowerUpData FindPowerUp(string shortName)
	{
		foreach (WeightedPowerUpData entry in PowerUpDatabase.Instance.PowerUps)
		{
			if (entry.PowerUpData.ShortName == shortName)
			{
				return entry.PowerUpData;
			}
		}
		return null;
	}
}
