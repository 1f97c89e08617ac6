using Profile;
using UnityEngine;
using Xunit;
using AdType = AdvertisingManager.AdType;

// J17: adverts and upsells.
public class AdTests : GameTest
{
	[Fact]
	public void TheAdChosenAfterARunFollowsPlayTimeAndSettings()
	{
		new StoreScene(Scene).Load(Scene);
		var ads = AdvertisingManager.Instance;
		var settings = PlayerProfile.GameSettings;
		PlayerProfile.NUF.Completed = true;
		settings.RateGameRated = settings.FacebookUpsellUsed = settings.PushUpsellIncentiveReceived = true;
		settings.HasPurchasedFirstTimeOffer = settings.HasPurchasedDoubler = true;

		PlayerProfile.GameStatistics.TotalPlayTime = 100f;
		ads.OnStartLevel();
		Assert.Equal(AdType.None, ads.GetAdType());

		PlayerProfile.GameStatistics.TotalPlayTime = 800f;
		ads.OnStartLevel();
		Assert.Equal(AdType.InterstitialAd, ads.GetAdType());
		Assert.True(ads.ShowInterstitial());
		Run(0.1f);
		ads.OnStartLevel();
		Assert.Equal(AdType.None, ads.GetAdType());

		PlayerProfile.GameStatistics.TotalPlayTime = 1200f;
		ads.OnStartLevel();
		Assert.Equal(AdType.InterstitialAd, ads.GetAdType());
		settings.AdvertisingDisabled = true;
		Assert.Equal(AdType.None, ads.GetAdType());
		settings.FacebookUpsellUsed = false;
		Assert.Equal(AdType.FacebookUpsell, ads.GetAdType());
	}

	[Fact]
	public void ARewardedVideoFromTheRetryPopupContinuesTheRun()
	{
		var store = new StoreScene(Scene);
		var retry = store.UI.Get<RetryScreen>();
		SceneLoader.Set(retry, "m_currenyIcon", StoreScene.Icon(Scene, retry.transform));
		SceneLoader.Set(retry, "m_currenyIconTV", StoreScene.Icon(Scene, retry.transform));
		store.Load(Scene);
		AdvertisingManager.Instance.CacheVideo("game");
		store.UI.Popups.OpenPopup<RetryScreen>(true);
		Run(0.1f);

		retry._OnButtonClick_WatchVideo();
		Run(0.5f);

		Assert.True(store.UI.Tracker.WasVideoRetry);
		Assert.True(LevelLoadController.Instance.LoadingRequired);
		Assert.Null(store.UI.Popups.TopPopUp);
		Assert.False(InputShield.Instance.IsEnabled);
	}

	[Fact]
	public void AVideoWatchedFromTheStoreGrantsItsReward()
	{
		var store = new StoreScene(Scene);
		store.Load(Scene);
		store.OpenStore();
		Assert.True(store.WatchVideo.interactable);

		store.WatchVideo.onClick.AddListener(store.Store._OnButtonClick_WatchVideo);
		store.WatchVideo.Press();
		Run(0.1f);

		Assert.Equal(10, PlayerProfile.HardCurrency.Current);
		Assert.False(InputShield.Instance.IsEnabled);
	}
}
