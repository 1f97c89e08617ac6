/*
 * Checks equipping perks, buying perk slots, and perks taking effect when a run starts. Garage
 * builds a game with its ship, booster, run tracker, audio and ship manager, loads it, and then
 * stops the game from running a level. After that, only the FreshRun state change, raised by hand,
 * applies the equipped perks. That change is where a perk spends a free use, is paid for in hard
 * currency, or leaves its slot. The screen test opens the full start scene and presses buttons by
 * name.
 */
using MelriLor.Core;
using Profile;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Perks, perk slots, and perks on the ship during a run.
public class PerkTests : GameTest
{
	Ship m_ship;
	PerkManager m_perks;

	void Garage()
	{
		var game = Scene.Add<Game>("Game");
		m_ship = Scene.Add("Ship", typeof(Ship), typeof(ShipBooster)).GetComponent<Ship>();
		SceneLoader.Set(game, "m_ship", m_ship);
		SceneLoader.Set(game, "m_runStatTracker", Scene.Add<RunStatTracker>("RunStatTracker"));
		var audio = Scene.Add<AudioManager>("AudioManager");
		audio.Library = Resources.Load<AudioLibrary>("Audio/AudioLibrary");
		audio.Mixer = new UnityEngine.Audio.AudioMixer();
		ShipManagerTests.AddShipManager(Scene);
		Scene.Load();
		// Disabled after load and without a level generator, so the short run of frames starts no
		// level.
		game.enabled = false;
		SceneLoader.Set(game, "m_levelGenerator", null);
		Run(0.02f);
		m_perks = Singleton<PerkManager>.Instance;
	}

	PerkData Perk(PerkType type) { return PerkDatabase.Instance.GetPerkByEnum(type); }

	[Fact]
	public void AnEquippedPerkIsPaidForAndActsOnTheShipForTheRun()
	{
		Garage();
		PlayerProfile.HardCurrency.Increase(10, ProfileCurrency.ChangeType.Awarded);
		PerkSlot slot = m_perks.EquipPerk(Perk(PerkType.PreCharged));
		// The first free slot is number 1, and equipping the same perk again returns null.
		Assert.Equal(1, slot.Number);
		Assert.True(m_perks.IsPerkEquipped(PerkType.PreCharged));
		Assert.Null(m_perks.EquipPerk(Perk(PerkType.PreCharged)));

		m_ship.Booster.Energy = 0f;
		// The run start pays for PreCharged: energy goes from 0 to 100 and hard currency from 10
		// to 7. The perk's bit is recorded in the run's PerkSetUsed.
		GameEventManager.Instance.StateChanged(Game.GameState.FreshRun);
		Assert.Equal(100f, m_ship.Booster.Energy);
		Assert.Equal(7, PlayerProfile.HardCurrency.Current);
		Assert.Equal(1 << (int)PerkType.PreCharged, Game.Instance.RunStatTracker.PerkSetUsed);
	}

	[Fact]
	public void ALockedSlotIsBoughtWithCoinsFromItsSlotButton()
	{
		Garage();
		PerkSlot locked = m_perks.GetPerkSlot(2);
		Assert.False(locked.Unlocked);
		PlayerProfile.SoftCurrency.Increase(3000, ProfileCurrency.ChangeType.Awarded);

		var go = Scene.Add("Slot", typeof(UIPerkSlot), typeof(Animator));
		var ui = go.GetComponent<UIPerkSlot>();
		ui.SlotTitleText = Scene.Add<Text>("Title", go.transform);
		ui.CurrencyIcon = Scene.Add<CurrencyIconModel>("Price", go.transform);
		SceneLoader.Set(ui.CurrencyIcon, "m_text", Scene.Add<Text>("Amount", go.transform));
		SceneLoader.Set(ui.CurrencyIcon, "m_currencyIconSpritesPrefab", Scene.Add("Icons", typeof(CurrencyIconModels)));
		Scene.Load();
		// The Locked state sets the animator's Locked bool.
		ui.Initialise(locked, UIPerkSlot.State.Locked);
		Assert.True(go.GetComponent<Animator>().GetBool("Locked"));

		// Selecting a locked slot buys it: 3000 coins less 2500 leaves 500, and the slot shows as
		// Empty.
		ui.SelectSlot();
		Assert.True(locked.Unlocked);
		Assert.Equal(500, PlayerProfile.SoftCurrency.Current);
		Assert.True(go.GetComponent<Animator>().GetBool("Empty"));
	}

	[Fact]
	public void FreeUsesGoFirstAndAPerkNeitherFreeNorAffordableLeavesItsSlot()
	{
		Garage();
		// A quantity of 0 still unlocks Slipstream, while Stealth with one use does not count as
		// unlocked.
		m_perks.AwardPerk("Stealth", 1);
		m_perks.AwardPerk("Slipstream", 0);
		Assert.True(Perk(PerkType.Slipstream).IsUnlocked && !Perk(PerkType.Stealth).IsUnlocked);
		// With the extra slot both perks fit, but with no currency the profile cannot pay for
		// them.
		m_perks.AwardPerkSlot(0);
		m_perks.EquipPerk(Perk(PerkType.Stealth));
		m_perks.EquipPerk(Perk(PerkType.Slipstream));
		Assert.False(m_perks.CanAffordPerkSlotsFromProfile());

		SceneLoader.Set(Game.Instance, "m_pursuer", Scene.Add<Pursuer>("Pursuer"));
		// At the run start Stealth spends its one free use and stays, while Slipstream, neither
		// free nor affordable, leaves its slot.
		GameEventManager.Instance.StateChanged(Game.GameState.FreshRun);
		Assert.Equal(0, Perk(PerkType.Stealth).Quantity);
		Assert.True(m_perks.IsPerkEquipped(PerkType.Stealth));
		Assert.False(m_perks.IsPerkEquipped(PerkType.Slipstream));
	}

	[Fact]
	public void APerkTheSkinMakesFreeActsInTheRunWithoutAUseOrPremium()
	{
		Garage();
		ShipManager ships = ShipManager.Instance;
		Skin frost = ships.CurrentShip.GetSkinByEnum(ShipSkinType.ArrowFrost);
		// With the frost skin equipped Stealth costs nothing, so the slots are affordable with no
		// currency. The run then starts the pursuer's stealth timer at 10 and leaves hard currency
		// at 0.
		ships.AwardSkins(ships.CreateSkinRewardJSON(frost.Data), 0);
		Assert.True(ships.EquipSkin(frost));
		var pursuer = Scene.Add<Pursuer>("Pursuer");
		SceneLoader.Set(Game.Instance, "m_pursuer", pursuer);
		m_perks.EquipPerk(Perk(PerkType.Stealth));
		Assert.True(m_perks.CanAffordPerkSlotsFromProfile());

		GameEventManager.Instance.StateChanged(Game.GameState.FreshRun);
		Assert.True(m_perks.IsPerkEquipped(PerkType.Stealth));
		Assert.Equal(10f, (float)SceneLoader.Get(pursuer, "m_stealthTimer"));
		Assert.Equal(0, PlayerProfile.HardCurrency.Current);
	}

	[Fact]
	public void ThePerksScreenOpenedAgainShowsTheEquippedPerk()
	{
		// Exceptions from the full scene's frames are not thrown into the test.
		PlayerLoop.ThrowExceptions = false;
		new global::Scene(1).Load();
		Run(0.5f);
		SceneLoader.Press("_OnButtonClick_Perks");
		Run(0.5f);
		Assert.Equal(1, SceneLoader.Press("PreCharged/SelectPerk"));
		SceneLoader.Press("_OnButtonClick_Back");
		Run(0.5f);
		SceneLoader.Press("_OnButtonClick_Perks");
		Run(0.5f);

		// The first slot's item is the PreCharged perk chosen before leaving, shown as Selected.
		UIPerkItem item = Object.FindObjectOfType<UIPerkSlotPopulator>().PerkSlots[0].PerkItem;
		Assert.Equal(PerkType.PreCharged, item.Data.Type);
		Assert.True(item.GetComponent<Animator>().GetBool("Selected"));
	}

	[Fact]
	public void UnknownPerkNamesAndNumbersFindNoPerk()
	{
		// Names convert whatever their case, and 2 converts to PreCharged. An unknown name or
		// number converts to a type the database holds no perk for.
		Assert.Equal(PerkType.Slipstream, PerkTypes.Convert("slipstream"));
		Assert.Equal(PerkType.PreCharged, PerkTypes.Convert(2));
		Garage();
		Assert.Null(PerkDatabase.Instance.GetPerkByEnum(PerkTypes.Convert("Teleport")));
		Assert.Null(PerkDatabase.Instance.GetPerkByEnum(PerkTypes.Convert(42)));
	}
}
