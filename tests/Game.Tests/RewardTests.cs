using System.Collections.Generic;
using MelriLor.Core;
using MelriLor.PCubed;
using Profile;
using UnityEngine;
using Xunit;

// Rewards reach the player.
public class RewardTests : GameTest
{
	[Fact]
	public void EachRewardTypeIsGranted()
	{
		var ships = ShipManagerTests.AddShipManager(Scene);
		Scene.Load();
		PerkData stealth = PerkDatabase.Instance.GetPerkByShortName("Stealth");
		PowerUpData scrambler = PowerUpDatabase.Instance.GetPowerUpByEnum(PowerUpType.SignalScrambler);
		int perks = stealth.Quantity;
		try
		{
			RewardHandler.Instance.ActivateRewards(new List<GameReward>
			{
				new GameReward(RewardType.SoftCurrency, 100),
				new GameReward(RewardType.HardCurrency, 5),
				new GameReward(RewardType.Tokens, 2),
				new GameReward(RewardType.Perk, "Stealth", 3),
				new GameReward(RewardType.PerkSlot, 2),
				new GameReward(RewardType.PowerUp, "SignalScrambler", 2),
				new GameReward(RewardType.Ships, "{\"Bulwark\": {\"U\": true}}"),
				new GameReward(RewardType.ShipSkins, "{\"Arrow\": {\"Skins\": {\"ArrowEmber\": {\"U\": true}}}}")
			});

			Assert.Equal(new[] { 100, 5, 2 }, new[] { PlayerProfile.SoftCurrency.Current, PlayerProfile.HardCurrency.Current, PlayerProfile.Tokens.Current });
			Assert.Equal(perks + 3, stealth.Quantity);
			Assert.True(PerkManager.Instance.GetPerkSlot(2).Unlocked);
			Assert.Equal(2, scrambler.CurrentLevel);
			Assert.True(ships.GetShipByEnum(ShipType.Bulwark).Unlocked);
			Assert.True(ships.CurrentShip.GetSkinByEnum(ShipSkinType.ArrowEmber).Unlocked);
		}
		finally
		{
			stealth.Quantity = perks;
			scrambler.Unlocked = false;
			scrambler.CurrentLevel = 0;
		}
	}

	[Fact]
	public void ADuplicateSkinBecomesShards()
	{
		var ui = new UIScene(Scene);
		ShipManagerTests.AddShipManager(Scene);
		var popup = Scene.Add<DuplicateSkinPopup>("DuplicateSkinPopup", ui.Popups.transform);
		Scene.Inactive(popup.gameObject);
		ui.Load(Scene);

		string owned = "{\"Arrow\": {\"Skins\": {\"ArrowStandard\": {\"U\": true}}}}";
		RewardHandler.Instance.ActivateRewards(new List<GameReward> { new GameReward(RewardType.ShipSkins, owned) }, false, false, false, true);

		Assert.True(popup.IsPopulated);
		Assert.Equal(ShipManager.Instance.DuplicateSkinValue, PlayerProfile.HardCurrency.Current);
	}

	[Fact]
	public void AClaimedLeaderboardRewardIsGrantedAndShown()
	{
		var ui = new UIScene(Scene);
		var popup = Scene.Add<UILeaderboardRewardPopup>("LeaderboardRewardPopup", ui.Popups.transform);
		popup.RankText = Scene.Add<UnityEngine.UI.Text>("Rank", popup.transform);
		Scene.Inactive(popup.gameObject);
		Scene.Add<PCubedManager>("PCubed");
		ui.Load(Scene);
		StandInServer.AddReward("guid-1", "{\"HardCurrency\": 20, \"PerkType\": \"Stealth\", \"PerkAmount\": 0}");
		var message = new GameMessage(new Dictionary<string, object> { { GameMessageConstants.RewardRank, 3L }, { GameMessageConstants.RewardTier, 1L } }, null);

		RewardHandler.Instance.ClaimLeaderboardRewards("guid-1", message);
		Run(0.1f);

		Assert.Equal(20, PlayerProfile.HardCurrency.Current);
		Assert.True(message.IsRead);
		Assert.Equal(3, PlayerProfile.Experience.LeaderboardResults[0].Rank);
		Assert.Same(popup, ui.Popups.TopPopUp);
		Assert.Equal(Utilities.FormatRank(3), popup.RankText.text);

		RewardHandler.Instance.ClaimLeaderboardRewards("guid-1", message);
		Run(0.1f);
		Assert.IsType<ErrorPopup>(ui.Popups.TopPopUp);
	}

	[Fact]
	public void ARewardPayloadIsReadIntoRewards()
	{
		IList<GameReward> rewards = RewardHandler.ParseRawRewardData("{\"SoftCurrency\": 50, \"Tokens\": 0, \"PerkType\": 1, \"PerkAmount\": 2, \"PowerUpType\": \"Magnet\", \"PowerUpLevel\": 3}");

		Assert.Equal(new[] { RewardType.SoftCurrency, RewardType.Perk, RewardType.PowerUp }, new[] { rewards[0].Type, rewards[1].Type, rewards[2].Type });
		Assert.Equal("Slipstream", rewards[1].DataString);
		Assert.Equal(3, rewards.Count);
		Assert.Null(RewardHandler.ParseRawRewardData("{\"Tokens\": 0}"));
		Assert.Null(RewardHandler.ParseRawRewardData("not json"));
	}
}
