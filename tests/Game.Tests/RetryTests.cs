using MelriLor.Core;
using Profile;
using UnityEngine;
using Xunit;

// The retry popup after a crash.
public class RetryTests : GameTest
{
	UIScene m_ui;
	RetryScreen m_retry;

	void Crash(CostType currency, int price, int distance, int best)
	{
		m_ui = new UIScene(Scene);
		UIScene.AddShipsAndSettings(Scene);
		m_ui.Load(Scene);
		m_retry = m_ui.Get<RetryScreen>();
		SceneLoader.Set(m_retry, "m_retryPrice", new PowerUpData.PowerUpUpgradeCost { Type = currency, CostAmount = price });
		m_ui.Tracker.GreatestDistance = best;
		Ship.Instance.BodyTransform.position = new Vector3(0f, 0f, distance);
		m_ui.Popups.OpenPopup<RetryScreen>();
		Run(4f);
	}

	[Fact]
	public void PayingWithEnoughCurrencyContinuesTheRun()
	{
		PlayerProfile.HardCurrency.Increase(8, ProfileCurrency.ChangeType.Awarded);
		Crash(CostType.Premium, 5, 3000, 5000);
		Assert.Equal("3,000m", ((UnityEngine.UI.Text)SceneLoader.Get(m_retry, "m_distanceTravelledText")).text);

		m_retry._OnButtonClick_RestartRun();
		Run(1f);
		Assert.Equal(3, PlayerProfile.HardCurrency.Current);
		Assert.True(m_ui.Tracker.IsRetry);
		Assert.True(Singleton<LevelLoadController>.Instance.LoadingRequired);
		Assert.Null(m_ui.Popups.TopPopUp);
		Assert.True(m_ui.RunScreen.gameObject.activeSelf);
	}

	[Fact]
	public void WithoutEnoughCoinsTheConvertPopupOpensAndTheRetryWaits()
	{
		Crash(CostType.Coin, 500, 3000, 5000);
		m_retry._OnButtonClick_RestartRun();
		Run(1f);
		Assert.IsType<CurrencyConvertPopUp>(m_ui.Popups.TopPopUp);
		Assert.True(PurchaseManager.Instance.IsInPurchaseFlow);
		Assert.False(m_ui.Tracker.IsRetry);

		// Converting premium pays the rest: the retry popup comes back and the run goes on.
		PlayerProfile.HardCurrency.Increase(20, ProfileCurrency.ChangeType.Awarded);
		m_ui.Get<CurrencyConvertPopUp>()._OnButtonClick_Convert();
		Run(1f);
		Assert.True(m_ui.Tracker.IsRetry);
		Assert.Equal(3, PlayerProfile.HardCurrency.Current);
	}

	[Fact]
	public void GoingToResultsShowsTheResultsAndANewBestIsKept()
	{
		Crash(CostType.Premium, 5, 6000, 5000);
		Assert.Equal(6000, PlayerProfile.GameStatistics.GreatestDistance);
		Assert.Equal(0, PlayerProfile.GameStatistics.RunsSinceHighScore);

		m_retry._OnButtonClick_TransitionToResults();
		Run(1f);
		Assert.True(m_ui.Results.gameObject.activeSelf);
		Assert.False(m_ui.RunScreen.gameObject.activeSelf);
	}

	// The start's scene: each retry in a section brings the ship back where the section was entered.
	[Fact]
	public void RetriesInOneSectionBringTheShipBackAtTheSamePlace()
	{
		PlayerProfile.HardCurrency.Increase(10, ProfileCurrency.ChangeType.Awarded);
		var start = new global::Scene(1);
		start.Load();
		var revived = new System.Collections.Generic.List<float>();
		GameEventManager.Instance.RunRetry += () => revived.Add(Ship.Instance.BodyTransform.position.z);
		Run(0.5f);
		SceneLoader.Press("_OnButtonClick_Play");
		for (int retry = 0; retry < 2; retry++)
		{
			Run(5f);
			start.Game.SetState(Game.GameState.Crash);
			Run(4f);
			Assert.Equal(1, SceneLoader.Press("_OnButtonClick_RestartRun"));
		}
		Run(2f);
		Assert.Equal(2, revived.Count);
		Assert.Equal(revived[0], revived[1]);
	}
}
