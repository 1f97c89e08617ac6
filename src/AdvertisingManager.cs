using System;
using System.Collections;
using System.Collections.Generic;
using MelriLor.Core;
using MelriLor.Advertising;
using MelriLor.Advertising.Kiip;

/// <summary>
/// Contains methods to handle displaying of adverts and other marketing related upsells.
/// </summary>
public class AdvertisingManager : Singleton<AdvertisingManager>
{
	#region Events
	/// <summary>
	/// Occurs when an interstitial advert finishes.
	/// </summary>
	public static event Action InterstitialAdvertFinishedEvent;

	/// <summary>
	/// Occurs when an interstitial advert is ready to be displayed.
	/// </summary>
	public static event Action InterstitialAdvertReadyEvent;

	/// <summary>
	/// Occurs when a video advert finishes
	/// </summary>
	public static event Action<bool> VideoAdvertFinishedEvent;

	/// <summary>
	/// Occurs when a video advert is ready to be displayed
	/// </summary>
	public static event Action VideoAdvertReadyEvent;

	#endregion

	#region Data

	/// <summary>
	/// Type of adverts or upsell that are available.
	/// </summary>
	public enum AdType
	{
		None = 0,

		// Adverts
		InterstitialAd,

		// Upsells
		RateGameUpsell,
		FacebookUpsell,
		OneTimeOfferUpsell,
		PushNotificationUpsell,
		SaleUpsell,
		SaleGiftUpsell,
		ReplayKitUpsell,
		AcceleratorUpsell,

		// Notifications
		IOSUpsell
	};

	/// <summary>
	/// Whether sound effects where muted when the Interstitial ad was shown
	/// </summary>
	private bool m_wasSFXMute;

	/// <summary>
	/// Whether music was muted when the Interstitial ad was shown
	/// </summary>
	private bool m_wasMusicMute;

	/// <summary>
	/// Last time an interstitial was shown
	/// </summary>
	private float m_lastInterstitialTime = float.MinValue;

	/// <summary>
	/// Last time a video ad was shown
	/// </summary>
	private float m_lastVideoTime = float.MinValue;

	/// <summary>
	/// Queue of incoming Kiip Poptart rewards
	/// </summary>
	private Queue<Poptart> m_poptarts = new Queue<Poptart>();

	/// <summary>
	/// Instance of the one time offer based purchase popup.
	/// </summary>
	private OneTimeOfferUpsellPopup m_oneTimeOfferUpsell = null;

	/// <summary>
	/// Instance of the accelerator pack based purchase popup.
	/// </summary>
	private AcceleratorPackUpsellPopup m_acceleratorUpsell = null;
	#endregion

	#region Syncronisation
	/// <summary>
	/// Property to indicate whether Kiip popup was shown and should not be shown (Placeholder until Kiip SDK supports this feature). 
	/// </summary>
	/// <value><c>true</c> if Kiip popup was shown; otherwise, <c>false</c>.</value>
	public bool KiipPopupActive { get; set; }
	#endregion

	#region Monobehavior Methods
	/// <summary>
	/// On a TV no Kiip handlers are attached, so the reward queue stays empty there.
	/// </summary>
	public void Awake()
	{
		MelriLor.Advertising.Advertising.InterstitialReady += OnInterstitialReady;
		MelriLor.Advertising.Advertising.VideoReady += OnVideoReady;

		// Don't register for Kiip events if docker is a TV
		if (TVDetector.IsTV)
			return;

		// Register for Kiip events
		Kiip.MomentSaveSuccess += OnMomentSaveSuccess;
		Kiip.MomentSaveFailed += OnMomentSaveFailed;
		Kiip.ContentReceived += OnKiipRewardReceived;
    }

    /// <summary>
    /// Called when [start level]. (Currently used to cache ads at the start of a level).
    /// </summary>
    public void OnStartLevel()
	{
		// Don't cache interstitial or video if docker is TV
		if (TVDetector.IsTV)
			return;

		// Cache an interstitial advert if one should be shown
		if (ShouldShowInterstitialAdvert())
		{
			// Only fetch an interstitial when one could be shown now. Otherwise no ad is
			// requested.
			CacheInterstitial();
		}

		if (ShouldShowVideoAdvert())
		{
			// The video is cached whenever the device is online. It is not tied to play time.
			CacheVideo("game");
		}
    }

    #endregion

    #region Availability Checks

    /// <summary>
    /// Gets whether the advertising manager is ready to display an advert, or a marketing related upsell that we can display.
    /// </summary>
    /// <value><c>true</c> upsell that can be shown is available; otherwise, <c>false</c>.</value>
    public bool IsAdReady
	{
		get
		{
			// Don't allow ads if docker is a TV
			if (TVDetector.IsTV)
			{
				// On a TV the ad network, rating, social, push and ReplayKit checks are left out.
				// The one-time offer, sale, sale gift and accelerator checks have no TV guard of
				// their own, so they can still make this true.
				return Profile.PlayerProfile.NUF.Completed &&
					(ShouldShowOneTimeOfferUpsell() ||
					 ShouldShowSaleUpsell() ||
					 ShouldShowSaleGiftUpsell() ||
					 ShouldShowAcceleratorUpsell() ||
					 ShouldShowIOSUpsell());
			}
			else
			{
				// && binds tighter than ||, so the interstitial counts only when it is both due
				// and already loaded.
				return Profile.PlayerProfile.NUF.Completed &&
					(ShouldShowInterstitialAdvert() && IsInterstitialAvailable() ||
					 ShouldShowRateGameUpsell() ||
					 ShouldShowFacebookUpsell() ||
					 ShouldShowOneTimeOfferUpsell() ||
					 ShouldShowPushUpsell() ||
					 ShouldShowSaleUpsell() ||
					 ShouldShowSaleGiftUpsell() ||
					 ShouldShowAcceleratorUpsell() ||
					 ShouldShowIOSUpsell() ||
					 ShouldShowReplayKitUpsell());
			}
		}
	}

	/// <summary>
	/// Determines whether the rate the game upsell should be shown.
	/// </summary>
	/// <returns><c>true</c> if the rate the game upsell should be shown; otherwise, <c>false</c>.</returns>
	public bool ShouldShowRateGameUpsell()
	{
		// Don't allow ads if docker is a TV
		if (TVDetector.IsTV)
			return false;

		// If the user has already rated the game then don't show
		if (Profile.PlayerProfile.GameSettings.RateGameRated)
			return false;

		// Check to see how long it has been since we showed the upsell
		return ShouldShowUpsell(Profile.PlayerProfile.GameSettings.LastTimeRateGameWasSeen,
								RemoteConfigManager.Instance.Settings.PlayTimeBeforeRateGameUpsell,
								RemoteConfigManager.Instance.Settings.MinPlayTimeBetweenRateGameUpsells);

	}

	/// <summary>
	/// Determines whether the facebook upsell should be shown.
	/// </summary>
	/// <returns><c>true</c> if the facebook upsell should be shown; otherwise, <c>false</c>.</returns>
	public bool ShouldShowFacebookUpsell()
	{
		// Don't allow ads if docker is a TV
		if (TVDetector.IsTV)
			return false;

		// If they've used the facebook upsell already this session then don't show
		if (Profile.PlayerProfile.GameSettings.FacebookUpsellUsed)
			return false;

		// Check to see how long it has been since we showed the upsell
		return ShouldShowUpsell(Profile.PlayerProfile.GameSettings.LastTimeFacebookUpsellWasSeen,
								RemoteConfigManager.Instance.Settings.PlayTimeBeforeFacebookUpsell,
								RemoteConfigManager.Instance.Settings.MinPlayTimeBetweenFacebookUpsells);
	}


	/// <summary>
	/// Determines whether the One Time Offer upsell should be shown.
	/// </summary>
	/// <returns><c>true</c> if the One Time Offer upsell should be shown; otherwise, <c>false</c>.</returns>
	public bool ShouldShowOneTimeOfferUpsell()
	{
		// If I've not purchased the offer
		if(Profile.PlayerProfile.GameSettings.HasPurchasedFirstTimeOffer)
		{
			return false;
		}

		// And have data connection
		if(!OnlineState.Instance.IsPCubedOnline())
		{
			return false;
		}

		// And the game has done a store sync
		if(!Store.Instance.IsStoreReady)
		{
			return false;
		}

		// Ensure the one time offer popup object has been found
		if(m_oneTimeOfferUpsell == null)
		{
			// The popup is looked up lazily and kept. If it is not found, the check fails now and
			// the lookup is retried on the next call.
			m_oneTimeOfferUpsell = PopupManager.Instance.GetPopup<OneTimeOfferUpsellPopup>();
			if(m_oneTimeOfferUpsell == null)
			{
				return false;
			}
		}

		// Has it passed the the criteria for being shown?
		// Ensure the popup is populated. This will check if the subscription is active and if all the inventory is available
		if(!m_oneTimeOfferUpsell.IsInitialised)
		{
			// Populate runs only while the popup is not initialised. A failed populate hides the
			// offer for this call and is attempted again on the next one.
			if(!m_oneTimeOfferUpsell.Populate())
			{
				return false;
			}
		}

		// Fine if we've played enough
		return ShouldShowUpsell(Profile.PlayerProfile.GameSettings.LastTimeFirstTimeOfferUpsellWasSeen,
								RemoteConfigManager.Instance.Settings.PlayTimeBeforeOneTimeOfferUpsell,
								RemoteConfigManager.Instance.Settings.MinPlayTimeBetweenOneTimeOfferUpsells);
	}


	/// <summary>
	/// Determines whether the push notification upsell should be shown.
	/// </summary>
	/// <returns><c>true</c> if the push notification  upsell should be shown; otherwise, <c>false</c>.</returns>
	public bool ShouldShowPushUpsell()
	{
		// Don't allow ads if docker is a TV
		if (TVDetector.IsTV)
			return false;

		// If the player has been registered then don't show
		if (FRPCubedManager.Instance.RegisteredForPushNotifications)
			return false;

		// and if they have not already collected the reward via the upsell AND not yet registered with push notifications
		if (Profile.PlayerProfile.GameSettings.PushUpsellIncentiveReceived)
			return false;

		// Check to see how long it has been since we showed the upsell
		return ShouldShowUpsell(Profile.PlayerProfile.GameSettings.LastTimePushUpsellWasSeen,
								RemoteConfigManager.Instance.Settings.PlayTimeBeforePushUpsell,
								RemoteConfigManager.Instance.Settings.MinPlayTimeBetweenPushUpsells);
	}


	/// <summary>
	/// Determines whether the sale upsell should be shown.
	/// </summary>
	/// <returns><c>true</c> if the sale upsell should be shown; otherwise, <c>false</c>.</returns>
	public bool ShouldShowSaleUpsell()
	{
		// First see if there's a sale active
		if (!SaleManager.Instance.IsOnSale)
			return false;

		// If the sale active isn't of the correct type, bail
		if (SaleManager.Instance.ActiveSaleType != SaleManager.SaleType.PriceSlashSale)
			return false;

		// If so, see if it's been enough time since last time we showed it plus don't spam the player too much
		return ShouldShowUpsell(Profile.PlayerProfile.GameSettings.LastTimeSaleUpsellWasSeen,
								RemoteConfigManager.Instance.Settings.PlayTimeBeforeSaleUpsell,
								RemoteConfigManager.Instance.Settings.MinPlayTimeBetweenSaleUpsells);
	}

	/// <summary>
	/// Determines whether the sale gift upsell should be shown.
	/// </summary>
	/// <returns><c>true</c> if the sale gift upsell should be shown; otherwise, <c>false</c>.</returns>
	public bool ShouldShowSaleGiftUpsell()
	{
		// First see if there's a sale active
		if ( !SaleManager.Instance.IsOnSale )
			return false;

		// If the sale active isn't of the correct type, bail
		if ( SaleManager.Instance.ActiveSaleType != SaleManager.SaleType.BonusSale )
			return false;

		// If so, see if it's been enough time since last time we showed it plus don't spam the player too much
		return ShouldShowUpsell( Profile.PlayerProfile.GameSettings.LastTimeSaleGiftUpsellWasSeen,
								RemoteConfigManager.Instance.Settings.PlayTimeBeforeSaleGiftUpsell,
								RemoteConfigManager.Instance.Settings.MinPlayTimeBetweenSaleGiftUpsells );
	}

	/// <summary>
	/// Determines whether the ReplayKit upsell should be shown.
	/// </summary>
	/// <returns><c>true</c> if the ReplayKit upsell should be shown; otherwise, <c>false</c>.</returns>
	public bool ShouldShowReplayKitUpsell()
	{
		// If we're on a TV, then we know we can't do this
		if ( TVDetector.IsTV )
			return false;
		
		// If the ReplayKit isn't available - then exit the call because it's not going to be available anyway
		if ( !ScreenRecorder.Instance.ReplayKitAvailable() )
			return false;

		// If the ReplayKit is already enabled - then exit as it can no longer be enabled/shown
		if ( ScreenRecorder.Instance.ReplayKitEnabled() )
			return false;

		// If the player has already accepted the offer of enabling the ReplayKit, then exit as we don't need to show it
		if ( Profile.PlayerProfile.GameSettings.ReplayKitUpsellAccepted )
			return false;

		// The code that follows determines if we should show the upsell.  We do this by checking how many times the
		// player has seen it (the upsell), and then by seeing how the number of runs since the last-time and if they pass
		// then the offer of change should be shown.
		
		// How many times has the player seen the upsell...
		int iReplayKitUpsellSeenCount = Profile.PlayerProfile.GameSettings.ReplayKitUpsellSeenCount;

		// If it reaches three or more times, don't show anymore and exit out - so the player doesn't get spammed by our persistence most of all.
		if ( iReplayKitUpsellSeenCount >= 3 )
			return false;

		// Creating the local variable to save the remote config
		RemoteConfig.FRRemoteConfigSettings remoteConfig = RemoteConfigManager.Instance.Settings;

		// The three different remote configs hold the variable for minimum nr of runs needed.  We want to store these values so we can
		// check what the value is for each of the three upsell remote configs to ensure they have been set - otherwise we abort
		// because we don't know what to do.
		if ( remoteConfig.ReplayKitRunsBeforeFirstUpsell < -1 )
			return false;
		// Only values below -1 are rejected, so -1 itself passes these checks and then compares
		// like any other number.
		if ( remoteConfig.ReplayKitRunsBeforeSecondUpsell < -1 )
			return false;
		if ( remoteConfig.ReplayKitRunsBeforeThirdUpsell < -1 )
			return false;

		// Now that we know we have remoteConfigs set, we can start evaluating
		int iTotalGameCount = Profile.PlayerProfile.GameStatistics.GameCount;
		int iReplayKitUpsellShownAtGameCount = Profile.PlayerProfile.GameSettings.ReplayKitUpsellShownAtGame;
		
		// The first showing compares against the absolute game count. The second and third compare
		// against the game count saved at the last showing. If the last showing was at game 10 and
		// ReplayKitRunsBeforeSecondUpsell is 5, the second upsell appears from game 15 on. A
		// negative seen count falls to default and returns false.
		switch ( iReplayKitUpsellSeenCount )
		{
			case 0:
				if ( iTotalGameCount >= remoteConfig.ReplayKitRunsBeforeFirstUpsell)
					return true;
				break;
			case 1:
				if ( iTotalGameCount >= iReplayKitUpsellShownAtGameCount + remoteConfig.ReplayKitRunsBeforeSecondUpsell)
					return true;
				break;
			case 2:
				if ( iTotalGameCount >= iReplayKitUpsellShownAtGameCount + remoteConfig.ReplayKitRunsBeforeThirdUpsell)
					return true;
				break;
			default:
				break;
		}

		// This last bit will return false in case our evaluation didn't return true, which means not enough runs has been
		// played or something went wrong early on and the method is trying to exit with false
		return false;
	}

	/// <summary>
	/// Determines whether the Accelerator Upsell should be shown
	/// </summary>
	/// <returns><c>true</c> if the Accelerator Upsell should be shown; otherwise, <c>false</c>.</returns>
	public bool ShouldShowAcceleratorUpsell()
	{
		// If I've not purchased the accelerator
		if(Profile.PlayerProfile.GameSettings.HasPurchasedDoubler)
			return false;

		// Ensure the accelerator popup object has been found
		if(m_acceleratorUpsell == null)
		{
			// Same lazy lookup as the one-time offer popup. A miss is retried on the next call.
			m_acceleratorUpsell = PopupManager.Instance.GetPopup<AcceleratorPackUpsellPopup>();
			if(m_acceleratorUpsell == null)
			{
				return false;
			}
		}

		// Has it passed the the criteria for being shown?
		// Ensure the popup is populated. This will check if the subscription is active and if all the inventory is available
		if(!m_acceleratorUpsell.IsInitialised)
		{
			// A failed populate is retried on the next call while the popup remains uninitialised.
			if(!m_acceleratorUpsell.Populate())
			{
				return false;
			}
		}

		// Fine if we've played enough
		return ShouldShowUpsell(Profile.PlayerProfile.GameSettings.LastTimeDoublerUpsellWasSeen,
								RemoteConfigManager.Instance.Settings.PlayTimeBeforeAcceleratorUpsell,
								RemoteConfigManager.Instance.Settings.MinPlayTimeBetweenAcceleratorUpsells);
	}

	/// <summary>
	/// Determines whether Display IOS Upsell
	/// </summary>
	/// <returns><c>true</c> if the iOS Upsell should be shown; otherwise, <c>false</c>.</returns>
	public bool ShouldShowIOSUpsell()
	{
		// Always false, so GetAdType never returns IOSUpsell and this check never makes IsAdReady
		// true.
		return false;
	}

	#endregion

	#region Upsell Utils

	/// <summary>
	/// Determines whether we should show the upsell.
	/// </summary>
	/// <returns><c>true</c> if we should show the upsell; otherwise, <c>false</c>.</returns>
	/// <param name="lastUpsellTime">Last time the upsell was shown.</param>
	/// <param name="playTimeBeforeUpsell">Play time before upsell is shown.</param>
	/// <param name="minTimeBetweenUpsells">Minimum time between repeat upsells.</param>
	private bool ShouldShowUpsell(float lastUpsellTime, float playTimeBeforeUpsell, float minTimeBetweenUpsells)
	{
		// Shared cool-down rule for all time-based upsells. A lastUpsellTime of exactly 0 means
		// "never shown" and passes at once, and the gap must be strictly greater than the minimum.
		// With a threshold of 600, a minimum gap of 300 and a last time of 900, a play time of
		// 1200 gives a gap of 300, which is not greater than 300, so the upsell stays hidden until
		// the play time passes 1200.
		float TotalPlayTime = Profile.PlayerProfile.GameStatistics.TotalPlayTime;

		// Check to see how much he user has played
		if (TotalPlayTime < playTimeBeforeUpsell)
		{
			// We haven't played long enough - don't show
			return false;
		}

		// Don't show the upsell too often (but if it has never been shown then show it)
		return ((lastUpsellTime == 0) || (TotalPlayTime - lastUpsellTime > minTimeBetweenUpsells));
	}

	#endregion

	#region Upsell Display

	/// <summary>
	/// Priority order: the first check that passes wins, and every upsell is checked before the
	/// interstitial. Some checks have side effects, such as looking up and populating popups, so
	/// reordering them changes when that work happens.
	/// </summary>
	public AdType GetAdType()
	{
		if (!Profile.PlayerProfile.NUF.Completed)
		{
			return AdType.None;
		}

		// Never show advert if we have an upsell
		if (ShouldShowRateGameUpsell())
		{
			// We shouldn't show them too often, as its a secondary upsell
			return AdType.RateGameUpsell;
		}

		if (ShouldShowFacebookUpsell())
		{
			// We shouldn't show them too often, as its a secondary upsell
			return AdType.FacebookUpsell;
		}

		if (ShouldShowSaleUpsell())
		{
			return AdType.SaleUpsell;
		}

		if (ShouldShowSaleGiftUpsell())
		{
			return AdType.SaleGiftUpsell;
		}
		

		if (ShouldShowOneTimeOfferUpsell())
		{
			return AdType.OneTimeOfferUpsell;
		}

		if (ShouldShowAcceleratorUpsell())
		{
			return AdType.AcceleratorUpsell;
		}

		if (ShouldShowPushUpsell())
		{
			return AdType.PushNotificationUpsell;
		}

		if (ShouldShowReplayKitUpsell())
		{
			return AdType.ReplayKitUpsell;
		}

		if ( ShouldShowIOSUpsell() )
		{
			return AdType.IOSUpsell;
		}

		// Only show fullscreen adverts if we're sure they're available to avoid an empty popup
		if ((ShouldShowInterstitialAdvert()) && IsInterstitialAvailable())
		{
			return AdType.InterstitialAd;
		}

		return AdType.None;
	}
	#endregion

	#region Kiip
	/// <summary>
	/// Saves a Kiip rewardable moment
	/// </summary>
	public void SaveKiipMoment(string id, double value)
	{
		// Don't save kiip event if we're a TV
		if (TVDetector.IsTV)
			return;

		// Moments are not saved while Kiip is disabled, so no new rewards get queued.
		if (Profile.PlayerProfile.GameSettings.KiipDisabled)
		{
			return;
		}
		
		Kiip.Instance.SaveMoment(id, value);
	}

	/// <summary>
	/// Does the advertising manager have a Kiip reward ready to show?
	/// </summary>
	/// <returns><c>true</c>, if a Kiip reward is available,  <c>false</c> otherwise.</returns>
	public bool ShouldShowKiipReward()
	{
		// Don't show Kiip rewards if we're a TV
		if (TVDetector.IsTV)
			return false;

		if (!Profile.PlayerProfile.NUF.Completed)
		{
			return false;
		}

		if (Profile.PlayerProfile.GameSettings.KiipDisabled)
		{
			return false;
		}

		// Rewards already queued stay pending while Kiip is disabled or the NUF is incomplete.
		// They are shown once both conditions allow.
		if (m_poptarts.Count == 0)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Displays a Kiip reward message
	/// </summary>
	public void ShowKiipReward()
	{
		// Don't show Kiip rewards if we're a TV
		if (TVDetector.IsTV)
			return;

		if (Profile.PlayerProfile.GameSettings.KiipDisabled)
		{
			return;
		}

		if (m_poptarts.Count > 0)
		{
			// One reward is shown per call, in the order received. Any others stay queued for
			// later calls.
			Poptart poptart = m_poptarts.Dequeue();
			poptart.Show();
			poptart = null;
		}
	}

	/// <summary>
	/// Handler for Kipp callback detailing a successful save of a moment
	/// </summary>
	private void OnMomentSaveSuccess(Poptart poptart)
	{
		// Don't show Kiip rewards if we're a TV
		if (TVDetector.IsTV)
			return;

		if (poptart != null)
		{
			// Null poptarts are dropped, so every queued entry can be shown.
			m_poptarts.Enqueue(poptart);
		}
	}

	/// <summary>
	/// Handler for Kipp callback detailing a failure to record a moment
	/// </summary>
	private void OnMomentSaveFailed(string error)
	{
		// Don't show Kiip rewards if we're a TV
		if (TVDetector.IsTV)
			return;

		Log.Warning("Kiip Error: " + error);
	}

	/// <summary>
	/// Handler for Kipp callback detailing a reward has been received
	/// </summary>
	private void OnKiipRewardReceived(MelriLor.Advertising.Kiip.Kiip.Content content)
	{
		// Don't show Kiip rewards if we're a TV
		if (TVDetector.IsTV)
			return;

		// Only content with a positive quantity whose name contains "shards" (a case-sensitive
		// match) grants hard currency. Everything else is ignored.
		if (content != null && content.Quantity > 0 && content.Name.Contains("shards"))
		{
			Profile.PlayerProfile.HardCurrency.Increase(content.Quantity, Profile.ProfileCurrency.ChangeType.Awarded, true);
		}
	}
	#endregion

	#region Interstitial

	/// <summary>
	/// Pre-fetches next interstitial in array. This is important so if availability is false, we stop the show interstitial from knocking it down.
	/// </summary>
	public void CacheInterstitial()
	{
		// Don't load ads if we're running on the TV
		if (TVDetector.IsTV)
			return;

		MelriLor.Advertising.Advertising.CacheInterstitial();
	}

	/// <summary>
	/// Gets whether a fullscreen ad from the advertising manager is ready to be displayed.
	/// </summary>
	/// <value><c>true</c> if an interstitial is available; otherwise, <c>false</c>.</value>
	public bool IsInterstitialAvailable()
	{
		// Don't show interstitial is docker is a TV
		if (TVDetector.IsTV)
			return false;

		MelriLor.Advertising.Interstitial interstitial = MelriLor.Advertising.Advertising.GetInterstitial();
		
		// Availability 
		if (interstitial == null)
		{
			return false;
		}

		return interstitial != null && interstitial.State == Interstitial.AdState.Ready;

    }

    /// <summary>
    /// Determines whether an interstital should be shown.
    /// </summary>
    /// <returns><c>true</c> if an interstitial should be shown; otherwise, <c>false</c>.</returns>
    public bool ShouldShowInterstitialAdvert()
	{
		// Don't allow interstitial if we're running on the TV
		if (TVDetector.IsTV)
			return false;

		// Interstitials require the network state to be exactly Online. Any other status blocks
		// them.
		if (NetworkState.CurrentState != NetworkState.Status.Online)
		{
			return false;
		}

		if (Profile.PlayerProfile.GameSettings.AdvertisingDisabled)
		{
			return false;
		}

		if (!Profile.PlayerProfile.NUF.Completed)
		{
			return false;
		}

		// Don't present if its disabled
		if (RemoteConfigManager.Instance.Settings.PlayTimeBeforeInterstitialAds < 0)
		{
			// A negative remote PlayTimeBeforeInterstitialAds switches interstitials off entirely.
			return false;
		}

		// If the player hasn't played long enough yet, don't ask
		if (Profile.PlayerProfile.GameStatistics.TotalPlayTime < RemoteConfigManager.Instance.Settings.PlayTimeBeforeInterstitialAds)
		{
			return false;
		}

		// If its been too soon since our last interstitial, don't ask
		if (m_lastInterstitialTime == float.MinValue ||
			Profile.PlayerProfile.GameStatistics.TotalPlayTime - m_lastInterstitialTime > RemoteConfigManager.Instance.Settings.MinPlayTimeBetweenInterstitialAds)
		{
			// The field starts at float.MinValue and is held only in memory, so the first
			// interstitial after the play-time threshold is always allowed. After that it is
			// allowed only once the gap exceeds the remote minimum.
			return true;
		}

		return false;
	}

	/// <summary>
	/// Shows an interstitial advert.
	/// </summary>
	/// <returns><c>true</c>, if interstitial was shown, <c>false</c> otherwise.</returns>
	public bool ShowInterstitial()
	{
		// Don't allow interstitial if we're running on the TV
		if (TVDetector.IsTV)
			return false;

		if (!IsInterstitialAvailable())
		{
			return false;
		}

		Interstitial interstitial = MelriLor.Advertising.Advertising.GetInterstitial();

		// Subscribe before Show so the finish callback cannot be missed. This is undone below if
		// Show fails.
		interstitial.Finished += OnInterstitialFinished;

		// Mute all sounds and music during advert break
		m_wasSFXMute = AudioManager.Instance.MuteSFX;
		// Save the player's own mute settings before forcing mute, so the finish handler restores
		// them rather than unmuting. The interstitial and video paths share these fields, so they
		// hold the state for one ad at a time.
		m_wasMusicMute = AudioManager.Instance.MuteMusic;

		AudioManager.Instance.MuteMusic = true;
		AudioManager.Instance.MuteSFX = true;

		// The cool-down timestamp is updated only when Show succeeds, so a failed show does not
		// delay the next attempt.
		if (interstitial.Show())
		{
			// Set the time of the last interstitial
			m_lastInterstitialTime = Profile.PlayerProfile.GameStatistics.TotalPlayTime;

			return true;
		}

		// Enable sound again
		AudioManager.Instance.MuteMusic = m_wasMusicMute;
		AudioManager.Instance.MuteSFX = m_wasSFXMute;

		interstitial.Finished -= OnInterstitialFinished;

		return false;
	}

	/// <summary>
	/// Hander called when an interstitial advert has finished.
	/// </summary>
	/// <param name="ad">Interstitial advert in question.</param>
	private void OnInterstitialFinished(Interstitial ad)
	{
		// Don't allow interstitial if we're running on the TV
		if (TVDetector.IsTV)
			return;

		// Re-enableSound.
		AudioManager.Instance.MuteMusic = m_wasMusicMute;
		// Audio is restored before the ad is destroyed and before listeners run, so listeners see
		// the player's settings again.
		AudioManager.Instance.MuteSFX = m_wasSFXMute;

		if (ad != null)
		{
			// Detach before Destroy so this handler is not left attached to a destroyed advert.
			ad.Finished -= OnInterstitialFinished;
			ad.Destroy();
		}

		if (InterstitialAdvertFinishedEvent != null)
		{
			InterstitialAdvertFinishedEvent();
		}
	}

	/// <summary>
	/// Interstitial is ready.
	/// </summary>
	private void OnInterstitialReady()
	{
		// Don't allow interstitial if we're running on the TV
		if (TVDetector.IsTV)
			return;

		if (InterstitialAdvertReadyEvent != null)
		{
			InterstitialAdvertReadyEvent();
		}
	}


	#endregion

	#region Video
	/// <summary>
	/// Pre-fetches video in array
	/// </summary>
	public void CacheVideo(string placement)
	{
		// Don't load ads if we're running on the TV
		if (TVDetector.IsTV)
			return;

		MelriLor.Advertising.Advertising.CacheVideo(placement);
	}

	/// <summary>
	/// Gets whether a fullscreen ad from the advertising manager is ready to be displayed.
	/// </summary>
	/// <value><c>true</c> if a video is available; otherwise, <c>false</c>.</value>
	public bool IsVideoAvailable()
	{
		// Return false if the user is using a TV
		if (TVDetector.IsTV)
			return false;
		
		Video video = MelriLor.Advertising.Advertising.GetVideo();

		// Availability 
		if (video == null)
		{
			return false;
		}

		return video != null && video.State == Video.AdState.Ready;
	}

	/// <summary>
	/// Determines whether an video should be shown.
	/// </summary>
	/// <returns><c>true</c> if a video should be shown; otherwise, <c>false</c>.</returns>
	public bool ShouldShowVideoAdvert()
	{
		// Don't allow videos if we're running on the TV
		if (TVDetector.IsTV)
			return false;

		// Unlike interstitials, videos need only a network connection. There is no play-time,
		// cool-down or advertising-disabled check.
		if (NetworkState.CurrentState != NetworkState.Status.Online)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Shows a video advert.
	/// </summary>
	/// <returns><c>true</c>, if video was shown, <c>false</c> otherwise.</returns>
	public bool ShowVideo()
	{
		// Don't allow videos if we're running on the TV
		if (TVDetector.IsTV)
			return false;

		if (!IsVideoAvailable())
		{
			return false;
		}

		Video video = MelriLor.Advertising.Advertising.GetVideo();

		video.Finished += OnVideoFinished;

		// Mute all sounds and music during advert break
		m_wasSFXMute = AudioManager.Instance.MuteSFX;
		m_wasMusicMute = AudioManager.Instance.MuteMusic;

		AudioManager.Instance.MuteMusic = true;
		AudioManager.Instance.MuteSFX = true;

		if (video.Show())
		{
			// Turn off touches
			InputShield.Instance.Enable();

			return true;
		}

		// Enable sound again
		AudioManager.Instance.MuteMusic = m_wasMusicMute;
		AudioManager.Instance.MuteSFX = m_wasSFXMute;

		video.Finished -= OnVideoFinished;

		return false;
	}

	/// <summary>
	/// Hander called when a video has finished.
	/// </summary>
	/// <param name="ad">Video that finished.</param>
	public void OnVideoFinished(Video ad)
	{
		// Don't allow videos if we're running on the TV
		if (TVDetector.IsTV)
			return;

		// Re-enableSound.
		AudioManager.Instance.MuteMusic = m_wasMusicMute;
		AudioManager.Instance.MuteSFX = m_wasSFXMute;

		// If no advert is passed, listeners are told not to award the user.
		bool awardUser = false;

		if (ad != null)
		{
			awardUser = ad.AwardUser;

			if (!ad.AwardUser)
				Log.Debug("Fyber: Video error" + ad.Error + "\n");	

			ad.Finished -= OnVideoFinished;
			ad.Destroy();
		}

		if (VideoAdvertFinishedEvent != null)
		{
			// Listeners run while the input shield is still up. It is disabled only after they
			// return.
			VideoAdvertFinishedEvent(awardUser);
		}

		// Turn touches back on
		InputShield.Instance.Disable();
	}

	/// <summary>
	/// Called when an video is ready.
	/// </summary>
	private void OnVideoReady()
	{
		// Don't allow videos if we're running on the TV
		if (TVDetector.IsTV)
			return;

		if (VideoAdvertReadyEvent != null)
		{
			VideoAdvertReadyEvent();
		}
	}
	#endregion
}
