using System.IO;
using MelriLor.Core;
using Profile;
using UnityEngine;
using Xunit;

// The results after a run, and the levelling they rest on.
public class ResultsTests : GameTest
{
	UIScene m_ui;

	void EndRun(int coins, int shards, int distance)
	{
		m_ui = new UIScene(Scene);
		UIScene.AddShipsAndSettings(Scene);
		m_ui.Load(Scene);
		m_ui.Tracker.SoftCurrencyAccumulated = coins;
		m_ui.Tracker.HardCurrencyAccumulated = shards;
		m_ui.Tracker.TotalDistanceTravelled = distance;
		m_ui.Tracker.BestDistanceThisPlayThrough = distance;
		m_ui.Controller.Transitioner.Transition(UITransitioner.TransitionType.Immediate, m_ui.RunScreen, m_ui.Results);
	}

	[Fact]
	public void ResultsGrantCoinsShardsExperienceAndLevelUpRewardsThenGoToTheHangar()
	{
		EndRun(120, 3, 6000);
		Assert.Equal(120, PlayerProfile.SoftCurrency.Current);
		// 6000 gives 60 experience: level 2 costs 50 and grants 10 shards.
		Assert.Equal(13, PlayerProfile.HardCurrency.Current);
		Assert.Equal(2, PlayerProfile.Experience.CurrentLevel);
		Assert.Equal(10, PlayerProfile.Experience.Experience);

		Run(12f);
		var levelUp = Assert.IsType<LevelUpPopUp>(m_ui.Popups.TopPopUp);
		Assert.Equal(2, levelUp.Rewards[0].Level);
		Assert.Equal(120, m_ui.Controller.HUD.GarageCurrencyDisplay.ShownSoftCurrency);
		levelUp._OnButtonClick_Continue();
		Run(1f);
		Assert.True(m_ui.Results.gameObject.activeSelf);
		Assert.Equal(120, PlayerProfile.SoftCurrency.Current);

		m_ui.Results._OnButtonClick_TransitionToNext();
		Run(1f);
		Assert.False(m_ui.Results.gameObject.activeSelf);
		Assert.Equal(HangarController.View.Leaderboard, HangarController.Instance.CurrentView);
	}

	[Fact]
	public void TheDoublerDoublesTheCoinsAndTheBestDistanceIsKeptInTheSavedProfile()
	{
		PlayerProfile.GameSettings.HasPurchasedDoubler = true;
		EndRun(50, 0, 7000);
		Assert.Equal(100, PlayerProfile.SoftCurrency.Current);
		m_ui.Results.m_currencyPhase.Play(false);
		Assert.Equal(100, m_ui.Results.m_currencyPhase.Shown);
		Assert.Equal(7000, PlayerProfile.GameStatistics.GreatestDistance);

		// The profile is read back from its file.
		string path = Application.persistentDataPath;
		Application.persistentDataPath = Path.Combine(path, "other");
		Assert.Equal(0, PlayerProfile.GameStatistics.GreatestDistance);
		Application.persistentDataPath = path;
		Assert.Equal(7000, PlayerProfile.GameStatistics.GreatestDistance);
		Assert.Equal(100, PlayerProfile.SoftCurrency.Current);
	}

	[Fact]
	public void TheFirstRunsResultsEndTheNewUserFlowSoAnUpsellMayFollow()
	{
		PlayerProfile.GameStatistics.TotalPlayTime = 500f;
		EndRun(0, 0, 100);
		Assert.Equal(AdvertisingManager.AdType.FacebookUpsell, AdvertisingManager.Instance.GetAdType());
	}

	[Fact]
	public void LevelsNeedTheirExperienceAndTheRewardCodesGiveTheirRewards()
	{
		LevelUpManager levels = LevelUpManager.Instance;
		Assert.Equal(10, levels.MaxPossibleLevel);
		Assert.Equal(RewardType.HardCurrency, LevelUpManager.GenerateGameRewardFromRawData("C:25").Type);
		Assert.Equal(25, LevelUpManager.GenerateGameRewardFromRawData("C:25").DataInt);
		Assert.Equal(RewardType.PerkSlot, LevelUpManager.GenerateGameRewardFromRawData("S:").Type);
		Assert.Equal("Stealth", LevelUpManager.GenerateGameRewardFromRawData("P:Stealth").DataString);
		Assert.Equal("Magnet", LevelUpManager.GenerateGameRewardFromRawData("U:Magnet").DataString);
		Assert.Null(LevelUpManager.GenerateGameRewardFromRawData("0"));
		Assert.Null(LevelUpManager.GenerateGameRewardFromRawData("X:1"));

		// Two levels (50 + 100) and 10 toward the third.
		levels.AddExperience(160);
		Assert.Equal(3, PlayerProfile.Experience.CurrentLevel);
		Assert.Equal(10, PlayerProfile.Experience.Experience);
		// Past the last level the rest is dropped.
		levels.AddExperience(100000);
		Assert.Equal(10, PlayerProfile.Experience.CurrentLevel);
		Assert.Equal(0, PlayerProfile.Experience.Experience);
		Assert.True(levels.PlayerAtMaxLevel);
	}
}
