using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core;
using Profile;

/// <summary>
/// Every perk of the game, loaded from the perk assets under Resources/PerkData/ and ordered by
/// type. Each scene's database works on its own copies of the assets, which hold the player's
/// quantities and unlocks, as the profile keeps them.
/// </summary>
public class PerkDatabase : Singleton<PerkDatabase>
{
	private List<PerkData> m_perks;

	public List<PerkData> Perks
	{
		get
		{
			if (m_perks == null)
			{
				Load();
			}
			return m_perks;
		}
	}

	public PerkData GetPerkByEnum(PerkType type)
	{
		return Perks.Find(perk => perk.Type == type);
	}

	public PerkData GetPerkByShortName(string shortName)
	{
		return Perks.Find(perk => perk.ShortName == shortName);
	}

	/// <summary>
	/// Each perk takes its asset's uses and unlock, over which the profile's count; again when
	/// another save has replaced the profile.
	/// </summary>
	public void LoadProgress()
	{
		foreach (PerkData perk in Perks)
		{
			PerkData asset = Resources.Load<PerkData>(PerkData.ResourceDataPath + perk.ShortName);
			int quantity;
			perk.Quantity = PlayerProfile.PerkProgress.Quantities.TryGetValue(perk.ShortName, out quantity) ? quantity : asset.Quantity;
			perk.IsUnlocked = asset.IsUnlocked || PlayerProfile.PerkProgress.UnlockedPerks.Contains(perk.ShortName);
		}
	}

	private void Load()
	{
		m_perks = new List<PerkData>();
		foreach (PerkData asset in Resources.LoadAll<PerkData>(PerkData.ResourceDataPath))
		{
			m_perks.Add(Instantiate(asset));
		}
		m_perks.Sort((a, b) => a.Type.CompareTo(b.Type));
		LoadProgress();
	}
}
