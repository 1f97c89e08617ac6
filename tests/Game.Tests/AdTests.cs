/*
 * Tests which advert or upsell AdvertisingManager picks after play, and what the popups showing
 * them do when used. Most tests build a StoreScene on the test's Scene and call Load. Flags such
 * as RateGameRated or HasPurchasedDoubler are set true to rule the other offers out, so each test
 * sees only the choice it checks. TotalPlayTime is then moved across the values the assertions
 * expect. Popups added with Scene.Add are marked Inactive before Load so they stay closed until
 * OpenPopup, and static state a test changes is put back in a finally block.
 */
using System.Collections.Generic;
using MelriLor.Advertising.Kiip;
using Profile;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using AdType = AdvertisingManager.AdType;

// Adverts and upsells.
public class AdTests : GameTest
{
	[Fact]
	public void TheAdChosenAfterARunFollowsPlayTimeAndSettings()
	{
		// Every upsell is marked as seen, used or bought, so the only choice left depends on play
		// time: 100 seconds gives no ad and 800 gives an interstitial.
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
		// Once an interstitial has been shown and a tenth of a second has run, the next level
		// start picks nothing, although play time is still 800. Raising it to 1200 makes an
		// interstitial due again.
		ads.OnStartLevel();
		Assert.Equal(AdType.None, ads.GetAdType());

		PlayerProfile.GameStatistics.TotalPlayTime = 1200f;
		ads.OnStartLevel();
		Assert.Equal(AdType.InterstitialAd, ads.GetAdType());
		// AdvertisingDisabled removes the interstitial, yet the next assertion expects the
		// Facebook upsell as soon as it is marked unused, even with adverts off.
		settings.AdvertisingDisabled = true;
		Assert.Equal(AdType.None, ads.GetAdType());
		settings.FacebookUpsellUsed = false;
		Assert.Equal(AdType.FacebookUpsell, ads.GetAdType());
	}

	[Fact]
	public void ThePackUpsellShowsForAPricedProductOnceItsPlayTimeHasPassedAndBuysIt()
	{
		var store = new StoreScene(Scene);
		var upsell = Scene.Add<AcceleratorPackUpsellPopup>("PackUpsell", store.UI.Popups.transform);
		upsell.ProductID = "doubler";
		// Kept inactive through Load so the popup stays closed. The pack upsell is expected at 600
		// seconds but not at 500, with its label showing the price of the product "doubler".
		Scene.Inactive(upsell.gameObject);
		store.Load(Scene);
		var ads = AdvertisingManager.Instance;
		var settings = PlayerProfile.GameSettings;
		PlayerProfile.NUF.Completed = true;
		settings.RateGameRated = settings.FacebookUpsellUsed = settings.PushUpsellIncentiveReceived = true;
		settings.HasPurchasedFirstTimeOffer = settings.AdvertisingDisabled = true;

		PlayerProfile.GameStatistics.TotalPlayTime = 500f;
		Assert.Equal(AdType.None, ads.GetAdType());
		PlayerProfile.GameStatistics.TotalPlayTime = 600f;
		Assert.Equal(AdType.AcceleratorUpsell, ads.GetAdType());
		Assert.Equal("2.99", upsell.PriceLabel.text);
		// Opening the popup counts as showing it, so it is no longer chosen.
		store.UI.Popups.OpenPopup<AcceleratorPackUpsellPopup>(true);
		Assert.Equal(AdType.None, ads.GetAdType());

		// Billing pays only while Paid is set. Paid is reset and the owned list cleared even if
		// the click throws, so later tests start with nothing bought.
		StoreKit.Billing.Paid = true;
		try
		{
			upsell._OnButtonClick();
		}
		finally
		{
			StoreKit.Billing.Paid = false;
			StoreKit.Billing.Owned.Clear();
		}
		Assert.True(settings.HasPurchasedDoubler);
	}

	[Fact]
	public void TheOneTimeOfferUpsellOffersTheOfferOnceItsPlayTimeHasPassed()
	{
		var store = new StoreScene(Scene);
		OnlineTests.AddOnlineObjects(Scene);
		var offer = Scene.Add<OneTimeOfferUpsellPopup>("OneTimeOfferUpsell", store.UI.Popups.transform);
		offer.ProductID = "first_time_offer";
		Scene.Inactive(offer.gameObject);
		store.Load(Scene);
		// The scene runs and the store updates before the offer's price label is read.
		Run(0.1f);
		Store.Instance.UpdateStore();
		var ads = AdvertisingManager.Instance;
		var settings = PlayerProfile.GameSettings;
		PlayerProfile.NUF.Completed = true;
		settings.RateGameRated = settings.FacebookUpsellUsed = settings.PushUpsellIncentiveReceived = true;
		settings.HasPurchasedDoubler = settings.AdvertisingDisabled = true;

		PlayerProfile.GameStatistics.TotalPlayTime = 720f;
		Assert.Equal(AdType.OneTimeOfferUpsell, ads.GetAdType());
		Assert.Equal("0.99", offer.PriceLabel.text);
		store.UI.Popups.OpenPopup<OneTimeOfferUpsellPopup>(true);
		Assert.Equal(AdType.None, ads.GetAdType());
	}

	[Fact]
	public void TheRateAndPushUpsellsAreChosenUntilSeenOrTakenThenTheInterstitialComesBack()
	{
		var store = new StoreScene(Scene);
		OnlineTests.AddOnlineObjects(Scene);
		foreach (var type in new[] { typeof(RateGameUpsellPopup), typeof(PushUpsellPopup) })
		{
			Scene.Inactive(Scene.Add(type.Name, store.UI.Popups.transform, type));
		}
		store.Load(Scene);
		var ads = AdvertisingManager.Instance;
		var settings = PlayerProfile.GameSettings;
		PlayerProfile.NUF.Completed = true;
		settings.FacebookUpsellUsed = settings.HasPurchasedFirstTimeOffer = settings.HasPurchasedDoubler = true;
		PlayerProfile.GameStatistics.TotalPlayTime = 1000f;

		// The rate upsell comes before the push upsell, and opening each popup moves the choice
		// on, to nothing once both have been opened.
		Assert.Equal(AdType.RateGameUpsell, ads.GetAdType());
		store.UI.Popups.OpenPopup<RateGameUpsellPopup>(true);
		Assert.Equal(AdType.PushNotificationUpsell, ads.GetAdType());
		store.UI.Popups.OpenPopup<PushUpsellPopup>(true);
		Assert.Equal(AdType.None, ads.GetAdType());

		// After the push offer is accepted but the game is still unrated, the rate upsell returns
		// at the next level start. Only after rating does the interstitial come back.
		store.UI.Get<PushUpsellPopup>()._OnButtonClick_Accept();
		PlayerProfile.GameStatistics.TotalPlayTime = 10000f;
		ads.OnStartLevel();
		Assert.Equal(AdType.RateGameUpsell, ads.GetAdType());
		store.UI.Get<RateGameUpsellPopup>()._OnButtonClick_Rate();
		Assert.Equal(AdType.InterstitialAd, ads.GetAdType());
	}

	[Fact]
	public void ARewardedVideoFromTheRetryPopupContinuesTheRun()
	{
		var store = new StoreScene(Scene);
		var retry = store.UI.Get<RetryScreen>();
		// The two icon fields are set by name, whatever their access, before Load wakes the scene.
		SceneLoader.Set(retry, "m_currenyIcon", global::Scene.Icon(Scene, retry.transform));
		SceneLoader.Set(retry, "m_currenyIconTV", global::Scene.Icon(Scene, retry.transform));
		store.Load(Scene);
		// A video is cached under "game" before the retry popup opens and the watch button is
		// clicked.
		AdvertisingManager.Instance.CacheVideo("game");
		store.UI.Popups.OpenPopup<RetryScreen>(true);
		Run(0.1f);

		retry._OnButtonClick_WatchVideo();
		Run(0.5f);

		// Half a second later the run should carry on: the tracker notes a video retry, a level
		// load is pending, no popup is left and the input shield is off.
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

		// The handler is wired to onClick here and run through the stub's Press, which calls it
		// only while the button is active, enabled and interactable. The reward expected is 10
		// hard currency.
		store.WatchVideo.onClick.AddListener(store.Store._OnButtonClick_WatchVideo);
		store.WatchVideo.Press();
		Run(0.1f);

		Assert.Equal(10, PlayerProfile.HardCurrency.Current);
		Assert.False(InputShield.Instance.IsEnabled);
	}

	[Fact]
	public void KiipMomentsAreSavedAndRewardedOnlyWhileKiipIsOn()
	{
		var toggle = Scene.Add<KiipToggle>("KiipToggle");
		toggle.OnText = toggle.OffText = new Text[0];
		new StoreScene(Scene).Load(Scene);
		PlayerProfile.NUF.Completed = true;
		int moments = Kiip.Instance.Moments.Count;

		// The first Toggle turns Kiip off, so a saved moment is not added and no reward is due.
		// Toggling back on saves the next moment and makes a reward due.
		toggle.Toggle();
		Assert.True(toggle.KiipOff.activeSelf && !toggle.KiipOn.activeSelf);
		AdvertisingManager.Instance.SaveKiipMoment("highscore", 0.0);
		Assert.Equal(moments, Kiip.Instance.Moments.Count);
		Assert.False(AdvertisingManager.Instance.ShouldShowKiipReward());

		toggle.Toggle();
		AdvertisingManager.Instance.SaveKiipMoment("highscore", 0.0);
		Assert.Equal(moments + 1, Kiip.Instance.Moments.Count);
		Assert.True(AdvertisingManager.Instance.ShouldShowKiipReward());
	}

	[Fact]
	public void AFreeGiftShowsTheWelcomeAmountsAndIsCollectedOnce()
	{
		var store = new StoreScene(Scene);
		var gift = Scene.Add<FreeGiftPopup>("FreeGiftPopup", store.UI.Popups.transform);
		gift.Coin = global::Scene.Icon(Scene, gift.transform);
		gift.Shard = global::Scene.Icon(Scene, gift.transform);
		store.Load(Scene);
		var message = new GameMessage(null, new List<GameReward> { new GameReward(RewardType.SoftCurrency, 500), new GameReward(RewardType.HardCurrency, 10) });

		gift.Populate(message);
		Assert.Equal(Utilities.FormatCurrency(InboxManager.Instance.WelcomeRewardCoinsAmount), ((Text)SceneLoader.Get(gift.Coin, "m_text")).text);
		// Collecting twice must pay only once: 500 soft and 10 hard currency, with the message
		// marked read.
		gift.Collect();
		gift.Collect();

		Assert.True(message.IsRead);
		Assert.Equal(500, PlayerProfile.SoftCurrency.Current);
		Assert.Equal(10, PlayerProfile.HardCurrency.Current);
	}

	// The start's scene: during a price-slash sale the sale upsell follows a run, and its seen time keeps it from the next.
	[Fact]
	public void TheSaleUpsellShowsAfterOneRunAndNotTheNext()
	{
		// A catalogue holding one product on sale until a day after now is written, and the store
		// is pointed at it. The previous path is restored in finally.
		string path = System.IO.Path.Combine(Application.persistentDataPath, "catalogue.json");
		System.IO.Directory.CreateDirectory(Application.persistentDataPath);
		System.IO.File.WriteAllText(path, "{\"products\": [{\"identifier\": \"best_deal\", \"price\": \"4.99\", \"sale\": {\"name\": \"sale\", \"priority\": 1, \"expires\": \""
			+ System.DateTime.UtcNow.AddDays(1).ToString("o") + "\"}}]}");
		string catalogue = MelriLor.Store.StoreManager.CataloguePath;
		MelriLor.Store.StoreManager.CataloguePath = path;
		try
		{
			var settings = PlayerProfile.GameSettings;
			PlayerProfile.NUF.Completed = true;
			settings.RateGameRated = settings.FacebookUpsellUsed = true;
			PlayerProfile.GameStatistics.TotalPlayTime = 600f;
			var start = new global::Scene(1);
			start.Load();
			Store.Instance.UpdateStore();
			Run(0.5f);
			var shown = new List<bool>();
			// Each pass ends a run by going to Crash and then Hangar, records whether the sale
			// upsell is on top, closes it and runs one second. The upsell should show on the first
			// pass only.
			for (int run = 0; run < 2; run++)
			{
				start.Game.SetState(Game.GameState.Crash);
				start.Game.SetState(Game.GameState.Hangar);
				shown.Add(start.Popups.TopPopUp is StoreUpsellPopUp);
				start.Popups.ClosePopup(null);
				Run(1f);
			}
			Assert.Equal(new[] { true, false }, shown);
		}
		finally
		{
			MelriLor.Store.StoreManager.CataloguePath = catalogue;
		}
	}
}
