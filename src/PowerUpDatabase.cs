using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core;
using Profile;

/// <summary>
/// The power-ups of the game with their weights, listed in Resources "Data/PowerUpList" (short
/// name and weight; the asset is "PowerUps/<short name>"). Each scene's database works on its own
/// copies of the assets, which hold the player's levels, reloaded from the profile. The shuffle
/// bag holds each unlocked power-up as many times as its weight, in random order, and is drawn
/// from until empty.
/// </summary>
public class PowerUpDatabase : Singleton<PowerUpDatabase>
{
	public const string ListPath = "Data/PowerUpList";
	public const string AssetPath = "PowerUps/";

	private List<WeightedPowerUpData> m_powerUps;
	private readonly List<PowerUpData> m_shuffleBag = new List<PowerUpData>();

	public IList<WeightedPowerUpData> PowerUps
	{
		get
		{
			if (m_powerUps == null)
			{
				Load();
			}
			return m_powerUps;
		}
	}

	public PowerUpData GetPowerUpByEnum(PowerUpType type)
	{
		foreach (WeightedPowerUpData entry in PowerUps)
		{
			if (entry.PowerUpData.Type == type)
			{
				return entry.PowerUpData;
			}
		}
		return null;
	}

	public void InitialiseShuffleBag()
	{
		m_shuffleBag.Clear();
		foreach (WeightedPowerUpData entry in PowerUps)
		{
			if (entry.PowerUpData.Unlocked)
			{
				for (int i = 0; i < entry.Weight; i++)
				{
					m_shuffleBag.Add(entry.PowerUpData);
				}
			}
		}

		// Fisher-Yates.
		for (int i = m_shuffleBag.Count - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			PowerUpData swap = m_shuffleBag[i];
			m_shuffleBag[i] = m_shuffleBag[j];
			m_shuffleBag[j] = swap;
		}
	}

	/// <summary>The next power-up from the bag, refilled when empty; null when none is unlocked.</summary>
	public PowerUpData DrawFromShuffleBag()
	{
		if (m_shuffleBag.Count == 0)
		{
			InitialiseShuffleBag();
			if (m_shuffleBag.Count == 0)
			{
				return null;
			}
		}
		PowerUpData next = m_shuffleBag[m_shuffleBag.Count - 1];
		m_shuffleBag.RemoveAt(m_shuffleBag.Count - 1);
		return next;
	}

	/// <summary>
	/// Each power-up takes its asset's level, raised to the profile's; again when another save has
	/// replaced the profile.
	/// </summary>
	public void LoadProgress()
	{
		m_shuffleBag.Clear();
		foreach (WeightedPowerUpData entry in PowerUps)
		{
			PowerUpData asset = Resources.Load<PowerUpData>(AssetPath + entry.PowerUpData.ShortName);
			entry.PowerUpData.CurrentLevel = asset.CurrentLevel;
			entry.PowerUpData.Unlocked = asset.Unlocked;
			int level;
			if (PlayerProfile.PowerUpProgress.Levels.TryGetValue(entry.PowerUpData.ShortName, out level))
			{
				Singleton<PowerUpManager>.Instance.AwardPowerUp(entry.PowerUpData.ShortName, level, true);
			}
		}
	}

	private void Load()
	{
		m_powerUps = new List<WeightedPowerUpData>();
		TextAsset list = Resources.Load<TextAsset>(ListPath);
		var tsv = new Data.TSVFileReader(list.text, true);
		for (int row = 0; row < tsv.NumRows; row++)
		{
			var entry = new WeightedPowerUpData();
			entry.PowerUpData = Instantiate(Resources.Load<PowerUpData>(AssetPath + tsv.GetString(row, 0)));
			entry.Weight = tsv.GetInt(row, 1);
			m_powerUps.Add(entry);
		}
		LoadProgress();
	}
}
