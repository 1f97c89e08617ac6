/*
 * Tests power-up data, with its levels, unlocks, prices and shuffle bag, and the screens that show
 * it. ItemTemplate builds by hand the item template a UIPowerUpPopulator fills, setting private
 * fields by name, with Child hanging each part under the item. Open loads the full start scene and
 * presses a garage button, and later tests press item buttons by path. Two tests act out the next
 * launch: they reset the player loop and change the text of persistentDataPath so it still names
 * the same folder, then the profile is read again.
 */
using System.Collections.Generic;
using MelriLor.Core;
using Profile;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Power-up levels and unlocks, and the power-ups screen showing them.
public class PowerUpTests : GameTest
{
	GameObject Child(GameObject parent, string name, params System.Type[] components)
	{
		return Scene.Add(name, parent.transform, components);
	}

	UIPowerUpItem ItemTemplate()
	{
		// The Animator sits beside the item because tests read the item's state from its bools.
		var go = Scene.Add("Item", typeof(UIPowerUpItem), typeof(Animator));
		var item = go.GetComponent<UIPowerUpItem>();
		SceneLoader.Set(item, "m_iconImage", Child(go, "Icon", typeof(Image)).GetComponent<Image>());
		foreach (var text in new[] { "m_unlockText", "m_title", "m_stageText" })
			SceneLoader.Set(item, text, Child(go, text, typeof(Text)).GetComponent<Text>());
		SceneLoader.Set(item, "m_button", Child(go, "Button", typeof(Button)).GetComponent<Button>());
		foreach (var parent in new[] { "m_notification", "m_buttonParent", "m_maxButtonParent", "m_stagesParent" })
			SceneLoader.Set(item, parent, Child(go, parent));
		var stages = new List<UIPowerUpStage>();
		// Five stage objects, each with an Active image, show a level by how many images are
		// active.
		for (int i = 0; i < 5; i++)
		{
			var stage = Child(go, "Stage" + i, typeof(UIPowerUpStage));
			SceneLoader.Set(stage.GetComponent<UIPowerUpStage>(), "m_active", Child(stage, "Active", typeof(Image)).GetComponent<Image>());
			stages.Add(stage.GetComponent<UIPowerUpStage>());
		}
		SceneLoader.Set(item, "m_powerUpStages", stages);
		return item;
	}

	[Fact]
	public void TheScreenShowsEachPowerUpsLevelAndUnlockStateFromTheData()
	{
		var populator = Scene.Add<UIPowerUpPopulator>("PowerUps");
		var containers = new List<Transform>();
		// Four containers give one place per power-up.
		for (int i = 0; i < 4; i++) containers.Add(Scene.Add("Container" + i, populator.transform).transform);
		SceneLoader.Set(populator, "m_itemTemplate", ItemTemplate());
		SceneLoader.Set(populator, "m_itemContainers", containers);
		Scene.Load();
		Run(0.02f);

		var items = populator.Items;
		// Items follow the data's order. Magnet is available at level 1, so its stage text is 1
		// and only its first stage image is active. CoinCache is locked, and MaxGear is shown as
		// coming soon.
		Assert.Equal(new[] { "Magnet", "CoinCache", "SignalScrambler", "MaxGear" }, items.ConvertAll(i => i.Data.ShortName));
		Animator magnet = items[0].GetComponent<Animator>();
		Assert.True(magnet.GetBool("Available"));
		Assert.Equal("1", (string)((Text)SceneLoader.Get(items[0], "m_stageText")).text);
		var stages = (List<UIPowerUpStage>)SceneLoader.Get(items[0], "m_powerUpStages");
		Assert.True(stages[0].ActiveImage.gameObject.activeSelf);
		Assert.False(stages[1].ActiveImage.gameObject.activeSelf);
		Assert.True(items[1].GetComponent<Animator>().GetBool("Locked"));
		Assert.True(items[3].GetComponent<Animator>().GetBool("ComingSoon"));
	}

	// The start's garage with the given screen open.
	static global::Scene Open(string screen)
	{
		// Exceptions from the full scene's frames are not thrown into the test.
		PlayerLoop.ThrowExceptions = false;
		var start = new global::Scene(1);
		start.Load();
		Run(0.5f);
		SceneLoader.Press(screen);
		Run(0.5f);
		return start;
	}

	[Fact]
	public void ALockedPowerUpIsNotSelectedAndAnUpgradeIsPaidForItsNextLevel()
	{
		var start = Open("_OnButtonClick_PowerUps");
		var items = Object.FindObjectOfType<UIPowerUpPopulator>().Items;
		Assert.False(items[0].transform.Find("m_notification").gameObject.activeSelf);
		SceneLoader.Press("PowerUpContainer1/SelectSelf");
		// Selecting the locked second item keeps Magnet selected, and the locked item shows
		// LockedSelected.
		SceneLoader.Press("PowerUpContainer2/SelectSelf");
		Assert.Equal("Magnet", PlayerProfile.PowerUpProgress.SelectedPowerUpName);
		Assert.True(items[0].GetComponent<Animator>().GetBool("Selected"));
		Assert.True(items[1].GetComponent<Animator>().GetBool("LockedSelected"));

		// Without enough soft currency, the upgrade opens the conversion popup and the level stays
		// 1.
		SceneLoader.Press("PowerUpContainer1/_OnButtonClick_Upgrade");
		Assert.Equal("CurrencyConvertPopUp", start.TopScreen());
		Assert.Equal(1, items[0].Data.CurrentLevel);
		PlayerProfile.SoftCurrency.Increase(600, ProfileCurrency.ChangeType.Awarded);
		// With 600 coins the upgrade to level 2 costs 500, leaving 100.
		SceneLoader.Press("PowerUpContainer1/_OnButtonClick_Upgrade");
		Assert.Equal(2, items[0].Data.CurrentLevel);
		Assert.Equal(100, PlayerProfile.SoftCurrency.Current);
		Assert.True(items[0].GetComponent<Animator>().GetBool("Selected"));
	}

	[Fact]
	public void ABoughtSlotPerkUsesAndAnUpgradedPowerUpAreThereAtTheNextStart()
	{
		PlayerProfile.SoftCurrency.Increase(3000, ProfileCurrency.ChangeType.Awarded);
		Open("_OnButtonClick_Perks");
		// The slot takes 2500 of the 3000 coins and the Magnet upgrade the other 500, so 0 remains
		// at the next start.
		SceneLoader.Press("SlotContainer2/SelectSlot");
		PerkManager.Instance.AwardPerk("Stealth", 2);
		SceneLoader.Press("_OnButtonClick_Back");
		Run(0.5f);
		SceneLoader.Press("_OnButtonClick_PowerUps");
		Run(0.5f);
		SceneLoader.Press("PowerUpContainer1/_OnButtonClick_Upgrade");

		// The next start: a fresh scene, and the profile read again from the same folder.
		PlayerLoop.Reset();
		// The path string changes but still names the same folder, and the next Open reads the
		// profile from there.
		Application.persistentDataPath += System.IO.Path.DirectorySeparatorChar;
		Open("_OnButtonClick_Perks");
		Assert.True(PerkManager.Instance.GetPerkSlot(2).Unlocked);
		Assert.Equal(2, PerkDatabase.Instance.GetPerkByEnum(PerkType.Stealth).Quantity);
		Assert.Equal(2, PowerUpDatabase.Instance.GetPowerUpByEnum(PowerUpType.Magnet).CurrentLevel);
		Assert.Equal(0, PlayerProfile.SoftCurrency.Current);
	}

	[Fact]
	public void TheSavedSelectionShowsWhenTheScreenOpensAtTheNextStart()
	{
		PlayerProfile.PowerUpProgress.SelectedPowerUp = PowerUpDatabase.Instance.GetPowerUpByEnum(PowerUpType.Magnet);
		PlayerProfile.Save();
		PlayerLoop.Reset();
		Application.persistentDataPath += System.IO.Path.DirectorySeparatorChar;
		Open("_OnButtonClick_PowerUps");
		Assert.True(Object.FindObjectOfType<UIPowerUpPopulator>().Items[0].GetComponent<Animator>().GetBool("Selected"));
	}

	[Fact]
	public void AwardsUnlockAtLevelOneCapAtTheTopAndMarkNewUnlocksUnlessLoading()
	{
		var powerUps = Singleton<PowerUpManager>.Instance;
		PowerUpData cache = PowerUpDatabase.Instance.GetPowerUpByEnum(PowerUpType.CoinCache);
		// Awarding level 0 still unlocks at level 1, and a new unlock is listed as recent.
		powerUps.AwardPowerUp("CoinCache", 0, false);
		Assert.True(cache.Unlocked);
		Assert.Equal(1, cache.CurrentLevel);
		Assert.Contains(cache, PlayerProfile.PowerUpProgress.RecentlyUnlocked);

		// A level past the top is capped at 5.
		powerUps.AwardPowerUp("CoinCache", 9, false);
		Assert.True(cache.AtMaxLevel);
		Assert.Equal(5, cache.CurrentLevel);

		// True marks a load, so this unlock is not listed as recent.
		powerUps.AwardPowerUp("SignalScrambler", 2, true);
		PowerUpData scrambler = PowerUpDatabase.Instance.GetPowerUpByEnum(PowerUpType.SignalScrambler);
		Assert.Equal(2, scrambler.CurrentLevel);
		Assert.DoesNotContain(scrambler, PlayerProfile.PowerUpProgress.RecentlyUnlocked);
	}

	[Fact]
	public void TheNextLevelIsAffordableOnlyBelowTheTopWithEnoughCurrency()
	{
		PowerUpData magnet = PowerUpDatabase.Instance.GetPowerUpByEnum(PowerUpType.Magnet);
		// With no currency the next level is out of reach, 500 soft currency makes it affordable,
		// and at MaxLevel it never is.
		Assert.False(PowerUpUtilities.CanAffordItem(magnet));
		PlayerProfile.SoftCurrency.Increase(500, ProfileCurrency.ChangeType.Awarded);
		Assert.True(PowerUpUtilities.CanAffordItem(magnet));
		magnet.CurrentLevel = magnet.MaxLevel;
		Assert.False(PowerUpUtilities.CanAffordItem(magnet));
	}

	[Fact]
	public void TheShuffleBagHoldsUnlockedPowerUpsByWeightAndRefills()
	{
		PowerUpDatabase database = PowerUpDatabase.Instance;
		// Only Magnet is unlocked, so every draw is Magnet.
		database.InitialiseShuffleBag();
		for (int i = 0; i < 5; i++)
			Assert.Equal(PowerUpType.Magnet, database.DrawFromShuffleBag().Type);

		// After MaxGear is unlocked and the bag refilled, five draws yield exactly one MaxGear.
		Singleton<PowerUpManager>.Instance.AwardPowerUp("MaxGear", 1, true);
		database.InitialiseShuffleBag();
		int maxGear = 0;
		for (int i = 0; i < 5; i++)
			if (database.DrawFromShuffleBag().Type == PowerUpType.MaxGear) maxGear++;
		Assert.Equal(1, maxGear);
	}
}
