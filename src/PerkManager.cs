using System;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core;
using Profile;

/// <summary>
/// The player's perk slots (numbered from 1, with their unlock costs from Resources
/// "Data/PerkSlots") and the perks equipped in them. A fresh run uses each equipped perk (free
/// while the skin worn makes it free, else a free use first, else paying its premium cost) and adds
/// it to the ship; back in the hangar the perks are taken off the ship again. The slots bought and
/// the perks' free uses and unlocks are kept in the profile.
/// </summary>
public class PerkManager : Singleton<PerkManager>
{
	public const string SlotDataPath = "Data/PerkSlots";

	private List<PerkSlot> m_perkSlots;
	private readonly List<PerkData> m_perksOnShip = new List<PerkData>();

	public List<PerkSlot> PerkSlots
	{
		get
		{
			if (m_perkSlots == null)
			{
				LoadSlots();
			}
			return m_perkSlots;
		}
	}

	private void Awake()
	{
		GameEventManager.Instance.StateChanged += OnGameStateChanged;
	}

	private void OnDestroy()
	{
		GameEventManager.Instance.StateChanged -= OnGameStateChanged;
	}

	public PerkSlot GetPerkSlot(int number)
	{
		return PerkSlots.Find(slot => slot.Number == number);
	}

	/// <summary>
	/// Puts the perk into the first unlocked empty slot. Returns that slot, or null when the perk
	/// is already equipped or no slot is free.
	/// </summary>
	public PerkSlot EquipPerk(PerkData perk)
	{
		if (IsPerkEquipped(perk.Type))
		{
			return null;
		}

		PerkSlot slot = PerkSlots.Find(s => s.Unlocked && s.IsEmpty);
		if (slot != null)
		{
			slot.SetPerk(perk);
		}
		return slot;
	}

	public void RemovePerk(int slotNumber)
	{
		PerkSlot slot = GetPerkSlot(slotNumber);
		if (slot != null)
		{
			slot.Empty();
		}
	}

	public void RemovePerksFromAllSlots()
	{
		foreach (PerkSlot slot in PerkSlots)
		{
			slot.Empty();
		}
	}

	public bool IsPerkEquipped(PerkType type)
	{
		return PerkSlots.Exists(slot => !slot.IsEmpty && slot.Perk.Type == type);
	}

	/// <summary>
	/// An amount of zero unlocks the perk (a level-up reward); a positive amount adds that many
	/// free uses.
	/// </summary>
	public void AwardPerk(string shortName, int amount)
	{
		PerkData perk = PerkDatabase.Instance.GetPerkByShortName(shortName);
		if (perk == null)
		{
			Log.Warning("Cannot award unknown perk: " + shortName);
			return;
		}

		if (amount > 0)
		{
			perk.Quantity += amount;
		}
		else
		{
			perk.IsUnlocked = true;
		}
		StoreProgress();
	}

	/// <summary>
	/// Unlocks the slot with the given number; number 0 (a level-up reward) unlocks the first
	/// locked slot.
	/// </summary>
	public void AwardPerkSlot(int number)
	{
		PerkSlot slot = number > 0 ? GetPerkSlot(number) : PerkSlots.Find(s => !s.Unlocked);
		if (slot != null)
		{
			slot.Unlocked = true;
		}
		StoreProgress();
	}

	/// <summary>
	/// True when the profile's premium currency pays for every equipped perk that is not free from
	/// the skin and has no free use left.
	/// </summary>
	public bool CanAffordPerkSlotsFromProfile()
	{
		int cost = 0;
		foreach (PerkSlot slot in PerkSlots)
		{
			if (!slot.IsEmpty && slot.Perk.Quantity <= 0 && !IsFree(slot.Perk))
			{
				cost += slot.Perk.PremiumCost;
			}
		}
		return PlayerProfile.HardCurrency.CanAfford(cost);
	}

	private void OnGameStateChanged(Game.GameState state)
	{
		if (state == Game.GameState.FreshRun)
		{
			AddPerksToShip();
		}
		else if (state == Game.GameState.Hangar)
		{
			RemovePerksFromShip();
		}
	}

	private void AddPerksToShip()
	{
		RemovePerksFromShip();

		int perkSet = 0;
		foreach (PerkSlot slot in PerkSlots)
		{
			if (slot.IsEmpty)
			{
				continue;
			}

			PerkData perk = slot.Perk;
			if (IsFree(perk))
			{
				// The skin's free perk uses neither a free use nor premium currency.
			}
			else if (perk.Quantity > 0)
			{
				perk.Quantity--;
			}
			else if (perk.IsUnlocked && PlayerProfile.HardCurrency.CanAfford(perk.PremiumCost))
			{
				PlayerProfile.HardCurrency.Spend(perk.PremiumCost, ProfileCurrency.ChangeType.Spent);
			}
			else
			{
				// Neither free nor affordable: the perk comes out of its slot.
				slot.Empty();
				continue;
			}

			perk.AddToShip(Game.Instance.Ship);
			m_perksOnShip.Add(perk);
			perkSet |= 1 << (int)perk.Type;
		}

		Game.Instance.RunStatTracker.PerkSetUsed = perkSet;
		StoreProgress();
	}

	/// <summary>True when the skin being worn makes the perk free.</summary>
	private static bool IsFree(PerkData perk)
	{
		return Singleton<ShipManager>.Instance.ModManager.GetPerkModifiers().Exists(mod => mod.PerkType == perk.Type);
	}

	/// <summary>
	/// Writes the slots bought and the perks' free uses and unlocks into the profile, which saves
	/// them.
	/// </summary>
	private void StoreProgress()
	{
		PerkProgress progress = PlayerProfile.PerkProgress;
		progress.UnlockedSlots = PerkSlots.FindAll(slot => slot.Unlocked).ConvertAll(slot => slot.Number);
		progress.UnlockedPerks = PerkDatabase.Instance.Perks.FindAll(perk => perk.IsUnlocked).ConvertAll(perk => perk.ShortName);
		foreach (PerkData perk in PerkDatabase.Instance.Perks)
		{
			progress.Quantities[perk.ShortName] = perk.Quantity;
		}
	}

	private void RemovePerksFromShip()
	{
		foreach (PerkData perk in m_perksOnShip)
		{
			perk.RemoveFromShip(Game.Instance.Ship);
		}
		m_perksOnShip.Clear();
	}

	/// <summary>
	/// Another save replaced the profile: the slots are emptied and relocked unless it bought them,
	/// and the perks take its uses and unlocks.
	/// </summary>
	public void LoadProgress()
	{
		foreach (PerkSlot slot in PerkSlots)
		{
			slot.Reset();
			slot.Unlocked |= PlayerProfile.PerkProgress.UnlockedSlots.Contains(slot.Number);
		}
		PerkDatabase.Instance.LoadProgress();
	}

	private void LoadSlots()
	{
		m_perkSlots = new List<PerkSlot>();
		TextAsset data = Resources.Load<TextAsset>(SlotDataPath);
		var tsv = new Data.TSVFileReader(data.text, true);
		for (int row = 0; row < tsv.NumRows; row++)
		{
			var slot = new PerkSlot();
			slot.UnlockCost.Type = (CostType)Enum.Parse(typeof(CostType), tsv.GetString(row, 1));
			slot.UnlockCost.CostAmount = tsv.GetInt(row, 2);
			slot.Initialise(tsv.GetInt(row, 0));
			slot.Unlocked |= PlayerProfile.PerkProgress.UnlockedSlots.Contains(slot.Number);
			m_perkSlots.Add(slot);
		}
	}
}
