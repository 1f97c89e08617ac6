using System.Collections;
using MelriLor.Core;
using Profile;
using UnityEngine;

/// <summary>
/// Grants power-ups: a reward unlocks the power-up and raises it to the given level. In a run, a
/// power-up picked up acts through it.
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

	/// <summary>
	/// The power-up acts for its level's duration: the magnet pulls in the coins near the ship, the
	/// coin cache flies every coin to it, the signal scrambler holds the pursuer back and max gear
	/// keeps the ship in its top gear. The run counts its type as used.
	/// </summary>
	public void UsePowerUp(PowerUpData data)
	{
		float duration = data.Durations[data.CurrentLevel - 1];
		Game.Instance.RunStatTracker.PowerUpUsed(data.Type);
		switch (data.Type)
		{
			case PowerUpType.SignalScrambler:
				Game.Instance.Pursuer.SetSignalScramberTime(duration);
				break;
			case PowerUpType.MaxGear:
				Game.Instance.Ship.Transmission.ForceMaxGearOverTime(duration);
				break;
			default:
				StartCoroutine(CoinEffect(data.Type, duration));
				break;
		}
	}

	/// <summary>Each frame until the time is up, every coin showing takes the effect; then none.</summary>
	private IEnumerator CoinEffect(PowerUpType type, float duration)
	{
		float end = Time.time + duration;
		while (Time.time < end)
		{
			SetCoinEffect(type, true);
			yield return null;
		}
		SetCoinEffect(type, false);
	}

	private static void SetCoinEffect(PowerUpType type, bool active)
	{
		foreach (CoinPickUp coin in FindObjectsOfType<CoinPickUp>())
		{
			if (type == PowerUpType.Magnet)
			{
				coin.MagnetEffectActive = active;
			}
			else
			{
				coin.CoinCacheEffectActive = active;
			}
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
