using System;
using System.Collections.Generic;
using MelriLor.Cloud;
using MelriLor.Core;
using MelriLor.PCubed;
using MelriLor.Store;
using Profile;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Store screen popup. Store events are hooked once and stay hooked for the popup's lifetime, while
/// ad and offerwall events are hooked on each Initialise and dropped in OnDisable.
/// </summary>
public class StorePopup : UIPopup
{
	// Events for opening purchase vignette
	public event Action PurchaseSuccessful;
	public event Action PurchaseCancelled;

	public UIStoreProduct OneTimeOfferProduct;

	[SerializeField]
	private Button[] m_watchVideoButtons;

	[SerializeField]
	private CurrencyIconModel[] m_videoCurrencyIcons;

	[SerializeField]
	private Button[] m_offerwallButtons;

	[SerializeField]
	private UIStoreProduct m_doubler;

	[SerializeField]
	private UIStoreProduct m_firstTimeOffer;

	[SerializeField]
	private UIStoreProduct m_bestDeal;

	[SerializeField]
	private GameObject m_loadingOverlay;

	[SerializeField]
	private GameObject m_noSaleParent;

	[SerializeField]
	private GameObject m_saleParent;

	[SerializeField]
	private GameObject m_priceSlashParent;

	[SerializeField]
	private GameObject m_bonusParent;

	[SerializeField]
	private List<StoreProduct> m_products;

	/// <summary>
	/// Set by the first Initialise. After that, OnEnable and OnTransitionInFinished re-run
	/// Initialise, so the first showing is handled by Start.
	/// </summary>
	private bool m_hasStarted = false;
	private bool m_eventsHooked = false;

	private bool m_videoEventHooked = false;
	private bool m_isWatchingVideo = false;

	/// <summary>
	/// True only between a purchase started from this popup and its outcome. Every purchase
	/// callback resets it, so a purchase that did not come from here shows no thank-you popup.
	/// </summary>
	public bool ShowThankYou = false;

	#region Lifetime

	void Start()
	{
		HookupEvents();
		// OnEnable runs before Start on the first activation while m_hasStarted is still false, so
		// Start runs the first Initialise here and later activations go through OnEnable.
		if(!m_hasStarted)
		{
			Initialise();
		}
	}

	/// <summary>
	/// Base Awake is not called. The store is asked for fresh data before any events are hooked, so
	/// an update that lands before Start is not seen by this popup.
	/// </summary>
	protected override void Awake()
	{
		Singleton<Store>.Instance.UpdateStore();
		InitialiseButtonSFX();
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		if(m_hasStarted)
		{
			Initialise();
		}

        UIController.Instance.ShowGarageHud();
	}

	public override void OnTransitionInFinished()
	{
		base.OnTransitionInFinished();
		
		if(m_hasStarted)
		{
			Initialise();
		}
	}

    private void OnSaleEnded()
    {
        // When the sale end, refresh the sales fluff in the store!
        RefreshUI();
    }

	/// <summary>
	/// May run more than once per showing (OnEnable and OnTransitionInFinished). The video-finished
	/// hook is guarded by a flag, and the ready and placement handlers are removed before they are
	/// added, so each is hooked once until OnDisable removes it.
	/// </summary>
	private void Initialise()
	{
		HookUpWatchVideoEvent();
		AdvertisingManager.VideoAdvertReadyEvent -= RefreshUI;
		AdvertisingManager.VideoAdvertReadyEvent += RefreshUI;
		TapjoyManager.PlacementReadyEvent -= OnTapjoyContentReady;
		TapjoyManager.PlacementReadyEvent += OnTapjoyContentReady;
		// Asks for offerwall content so that OnTapjoyContentReady can later enable the offerwall
		// buttons.
		Singleton<TapjoyManager>.Instance.RequestContentForPlacement("store");

        RefreshUI();

		m_hasStarted = true;
	}

	public void HookupEvents()
	{
		// Guarded so the Store handlers are added only once. Adding them again would make each
		// purchase callback fire several times.
		if(!m_eventsHooked)
		{
			// Be sure to hookup the necessary events
			Store.StoreUpdatedEvent += OnStoreUpdated;
			Store.PurchaseSucceededEvent += OnPurchaseSucceeded;
			Store.PurchaseFailedEvent += OnPurchaseFailed;
			Store.PurchaseCancelledEvent += OnPurchaseCancelled;
			Store.PurchaseFinishedEvent += OnPurchaseFinished;
			Store.RestorePurchasesFinishedEvent += OnRestorePurchases;
            Store.RestorePurchasesFailedEvent += OnRestorePurchasesFailed;

			SaleManager.SaleEnded += OnSaleEnded;

			m_eventsHooked = true;

			ShowThankYou = false;

			// This shows its face a little more than I would hope, but it seems 
			// to be a sensible thing to do when the store popup is finally shown...
			Singleton<Store>.Instance.RestorePurchases();
		}
	}

	private void HookUpWatchVideoEvent()
	{
		if(!m_videoEventHooked)
		{
			m_videoEventHooked = true;
			AdvertisingManager.VideoAdvertFinishedEvent += OnVideoAdFinished;
		}
	}

	private void UnHookWatchVideoEvent()
	{
		if(m_videoEventHooked)
		{
			m_videoEventHooked = false;
			AdvertisingManager.VideoAdvertFinishedEvent -= OnVideoAdFinished;
		}
	}

	public void OnDisable()
	{
		UnHookWatchVideoEvent();
		AdvertisingManager.VideoAdvertReadyEvent -= RefreshUI;
		TapjoyManager.PlacementReadyEvent -= OnTapjoyContentReady;
    }
	
	void OnDestroy ()
	{
		// The Store and SaleManager handlers added in HookupEvents go with the popup.
		StoreManager.StoreUpdated -= OnStoreUpdated;
		Store.PurchaseSucceededEvent -= OnPurchaseSucceeded;
		Store.PurchaseFailedEvent -= OnPurchaseFailed;
		Store.PurchaseCancelledEvent -= OnPurchaseCancelled;
		Store.PurchaseFinishedEvent -= OnPurchaseFinished;
		Store.RestorePurchasesFinishedEvent -= OnRestorePurchases;
		Store.RestorePurchasesFailedEvent -= OnRestorePurchasesFailed;
		SaleManager.SaleEnded -= OnSaleEnded;
	}

	#endregion

	/// <summary>
	/// Refreshes the current UI based on the current state of the store
	/// </summary>
	private void RefreshUI()
	{
		AdvertisingManager adManager = Singleton<AdvertisingManager>.Instance;

		// Refresh Video State
		UpdateVideoAdButton(adManager.IsVideoAvailable());

		ToggleSalesFluff();

        // A video that is wanted but not yet loaded is cached for the "store" placement, and
        // VideoAdvertReadyEvent then calls RefreshUI again.
        if(!adManager.IsVideoAvailable() && adManager.ShouldShowVideoAdvert())
        {
            adManager.CacheVideo("store");
        }

		// Offerwall
		foreach(Button button in m_offerwallButtons)
		{
			if(button != null)
			{
				button.interactable = Singleton<TapjoyManager>.Instance.IsContentForPlacementReady("store");
			}
		}

		foreach(CurrencyIconModel icon in m_videoCurrencyIcons)
		{
			icon.SetState(CostType.Premium, Singleton<RemoteConfigManager>.Instance.Settings.VideoAdRewardValue);
		}

		ShowContextualOffer();

		UIStoreProduct[] productBoxes = GetComponentsInChildren<UIStoreProduct>();
		foreach(UIStoreProduct productBox in productBoxes)
		{
			productBox.Refresh();
		}
	}

    private void ToggleSalesFluff()
    {
        SaleManager sales = Singleton<SaleManager>.Instance;

        if(!sales.IsOnSale)
		{
			// On TV the no-sale panel is never switched on, but it is still switched off when a
			// sale starts.
			if(!TVDetector.IsTV)
			{
				Utilities.ToggleObject(m_noSaleParent, true);
			}
			Utilities.ToggleObject(m_saleParent, false);
		}
		else
		{
			Utilities.ToggleObject(m_noSaleParent, false);
			Utilities.ToggleObject(m_saleParent, true);

			// Sale types other than bonus and price-slash leave both sub-panels in whatever state
			// they were last in.
			if(sales.ActiveSaleType == SaleManager.SaleType.BonusSale)
			{
				Utilities.ToggleObject(m_bonusParent, true);
				Utilities.ToggleObject(m_priceSlashParent, false);
			}
			else if(sales.ActiveSaleType == SaleManager.SaleType.PriceSlashSale)
			{
				Utilities.ToggleObject(m_bonusParent, false);
				Utilities.ToggleObject(m_priceSlashParent, true);
			}
		}
    }

	/// <summary>
	/// Enables/Disables contextual offers based on player's passed profile
	/// </summary>
	private void ShowContextualOffer()
	{
		// In garage we want to have the player consider the starter or bundle product
		if(Profile.PlayerProfile.GameSettings.HasPurchasedFirstTimeOffer || Singleton<SaleManager>.Instance.IsOnSale)
		{
			m_firstTimeOffer.gameObject.SetActive(false);
			m_bestDeal.gameObject.SetActive(true);
		}
		else
		{
			m_firstTimeOffer.gameObject.SetActive(true);
			m_bestDeal.gameObject.SetActive(false);
		}

		// After the doubler is bought it stays visible but is non-interactive and drawn at half
		// alpha.
		if(Profile.PlayerProfile.GameSettings.HasPurchasedDoubler)
		{
			m_doubler.SetInteractive(false);
			CanvasGroup group = m_doubler.GetComponentInParent<CanvasGroup>();
			if(group != null)
			{
				group.alpha = 0.5f;
			}
		}
		else
		{
			m_doubler.SetInteractive(true);
			CanvasGroup group = m_doubler.GetComponentInParent<CanvasGroup>();
			if(group != null)
			{
				group.alpha = 1.0f;
			}
		}
	}

	/// <summary>
	/// Enables or disables the watch video buttons
	/// </summary>
	/// <param name="videoAvailable">Whether a video advert is available</param>
	public void UpdateVideoAdButton(bool videoAvailable)
	{
		foreach(Button button in m_watchVideoButtons)
		{
			if(button != null)
			{
				button.interactable = videoAvailable;
			}
		}
	}

	#region Purchase Methods

	public void PurchaseProduct(FRStoreProduct product)
	{
        // Purchases are started only while online. Offline, the user gets the error message and no
        // overlay or input shield is shown.
        if(NetworkState.CurrentState == NetworkState.Status.Online)
        {
		    // The shield and overlay stay up until a purchase callback disables them. If none
		    // arrives, input stays blocked.
		    InputShield.Instance.Enable();
		    m_loadingOverlay.SetActive(true);
		    ShowThankYou = true;
		    // Start the purchasing process
		    Singleton<Store>.Instance.PurchaseProduct(product);
        }
        else
        {
            Singleton<OnlineState>.Instance.ShowOfflineErrorMessage();
        }
	}

	/// <summary>
	/// Returns the first catalogue product in category "kit" whose SkinID property equals the
	/// skin's Type name, or null if there is none.
	/// </summary>
	public FRStoreProduct GetSkinProduct(SkinData skinData)
	{
		List<StoreProduct> products = Singleton<StoreManager>.Instance.Catalogue.Products;
		for(int i = 0; i < products.Count; ++i)
		{
			StoreProduct product = products[i];
			if((product.Category == "kit") && (product.Properties != null) && product.Properties.ContainsKey("SkinID"))
			{
				string productProperty = product.Properties["SkinID"];
				string skinProperty = skinData.Type.ToString();
				if(productProperty == skinProperty)
				{
					return new FRStoreProduct(product);
				}
			}
		}

		return null;
	}

	public void PurchaseSkinProduct(SkinData skinData)
	{
        if(NetworkState.CurrentState == NetworkState.Status.Online)
        {
		    // This issue apparently when back button is pressed before loading is finished,
		    // should be mitagated now as the problem was to do with fast back entry of 
		    // products',it is possible that this wont be reveted with new products added
		    if(m_products == null)
		    {
                Singleton<PopupManager>.Instance.ShowError(Error.StorePurchaseInvalid);
			    return;
		    }
		
		    if(m_products.Count == 0)
		    {
                Singleton<PopupManager>.Instance.ShowError(Error.StorePurchaseInvalid);
			    return;
		    }
		
		
		    FRStoreProduct product = GetSkinProduct(skinData);
		    if(product != null)
		    {
			    InputShield.Instance.Enable();
			    m_loadingOverlay.SetActive(true);
			    ShowThankYou = true;
			    // Start the purchasing process
			    Singleton<StoreManager>.Instance.PurchaseProduct(product.Product);
		    }
		    else
		    {
                Singleton<PopupManager>.Instance.ShowError(Error.StorePurchaseInvalid);
		    }
        }
        else
        {
            Singleton<OnlineState>.Instance.ShowOfflineErrorMessage();
        }
	}

	#endregion

	#region Button Callbacks

	/// <summary>
	/// Callback for watch video button
	/// </summary>
	public void _OnButtonClick_WatchVideo()
	{
		if(Singleton<AdvertisingManager>.Instance.IsVideoAvailable())
		{
			Singleton<AdvertisingManager>.Instance.ShowVideo();
			// Marks this popup as the one that started the video, so OnVideoAdFinished rewards
			// only ads started here.
			m_isWatchingVideo = true;
		}
	}

	/// <summary>
	/// Callback for Opening the tapjoy offerwall
	/// </summary>
	public void _OnButtonClick_ShowOfferwall()
	{
		Singleton<TapjoyManager>.Instance.ShowContentForPlacement("store");
	}

	/// <summary>
	/// Callback for Back button.
	/// </summary>
	public void _OnButtonClick_Back()
	{
		// Any pending purchase transaction is closed as cancelled before the popup is closed.
		PurchaseManager.Instance.CompleteTransaction(PurchaseManager.Result.Cancelled);

		// When the store was opened over an interstitial ad screen, closing it goes to the garage
		// instead of the previous screen.
		if(Singleton<PopupManager>.Instance.CurrentUIScreen != null && Singleton<PopupManager>.Instance.CurrentUIScreen is InterstitialAdScreen)
		{
			Singleton<PopupManager>.Instance.ClosePopup<StorePopup>(UIController.Instance.GarageScreen);
		}
		else
		{
			Singleton<PopupManager>.Instance.ClosePopup<StorePopup>(null);
		}
	}
	
	/// <summary>
	/// Callback for restore button
	/// </summary>
	public void _OnButtonClick_Restore()
	{
		Singleton<Store>.Instance.RestorePurchases();
	}

	#endregion

	#region Event Callbacks

	/// <summary>
	/// Callback for when the store is updated, updates UI prices
	/// </summary>
	private void OnStoreUpdated()
	{
		RefreshUI();
    }

	private void OnPurchaseSucceeded(Transaction transaction)
	{
		// Show Thank you popup
		if(ShowThankYou)
		{
			Singleton<PopupManager>.Instance.OpenPopup<UIThankYouPopUp>(false);
		}

		// Product IDs are matched so the one-time flags are saved in the profile and the offer
		// boxes update in the RefreshUI below.
		if(transaction.Product.Identifier == m_firstTimeOffer.ProductID)
		{
			ExpireFirstTimeOffer();
		}

		if(transaction.Product.Identifier == m_doubler.ProductID)
		{
			ExpireDoubleProduct();
		}
		
		RefreshUI();
		InputShield.Instance.Disable();
		m_loadingOverlay.SetActive(false);

		if(PurchaseSuccessful != null)
		{
			PurchaseSuccessful();
		}

		ShowThankYou = false;
	}

	/// <summary>
	/// Only the listed error strings get an error popup, and they must match exactly. Any other
	/// failure just clears the overlay.
	/// </summary>
	private void OnPurchaseFailed(string error)
	{
		InputShield.Instance.Disable();
		m_loadingOverlay.SetActive(false);

		bool showErrorPopup = false;
		string errorID = string.Empty;
		string errorMesgToUser = string.Empty;

		if(error == "Store is currently unavailable." || error == "Cannot connect to iTunes Store")
		{
			showErrorPopup = true;
			ErrorTypes.FRError errorData = ErrorTypes.FRErrors[PCubedErrorType.StoreOffline];
			errorID = errorData.ErrorCode;
			errorMesgToUser = errorData.MessageToUser;
		}
		else if(error == "Purchase failed to verify")
		{
			showErrorPopup = true;
			ErrorTypes.FRError errorData = ErrorTypes.FRErrors[PCubedErrorType.PurchaseFailure];
			errorID = errorData.ErrorCode;
			errorMesgToUser = errorData.MessageToUser;
		}

		if(showErrorPopup)
		{
			// The error info is set before the popup is opened, so the popup shows the chosen code
			// and message.
			ErrorPopup popup = Singleton<PopupManager>.Instance.GetPopup<ErrorPopup>();
			popup.SetErrorInfo(errorID, errorMesgToUser, null);
			Singleton<PopupManager>.Instance.OpenPopup<ErrorPopup>(false);
		}

		ShowThankYou = false;
	}

	private void OnPurchaseCancelled(string error)
	{
		InputShield.Instance.Disable();
		m_loadingOverlay.SetActive(false);

		RefreshUI();

		if(PurchaseCancelled != null)
		{
			PurchaseCancelled();
		}

		ShowThankYou = false;
	}

	private void OnPurchaseFinished(Transaction transaction)
	{
		InputShield.Instance.Disable();
		m_loadingOverlay.SetActive(false);

		RefreshUI();

		// Raised after a finished purchase as well as a succeeded one, so listeners may get
		// PurchaseSuccessful twice for one purchase.
		if(PurchaseSuccessful != null)
		{
			PurchaseSuccessful();
		}

		ShowThankYou = false;
	}

	private void OnRestorePurchases()
	{
		InputShield.Instance.Disable();
		m_loadingOverlay.SetActive(false);

		// Refresh UI to show new offers
		RefreshUI();

		if(PurchaseSuccessful != null)
		{
			PurchaseSuccessful();
		}

		ShowThankYou = false;
	}

	private void OnRestorePurchasesFailed(string error)
	{
		InputShield.Instance.Disable();
		m_loadingOverlay.SetActive(false);

		// Refresh UI to show new offers
		RefreshUI();

		if(PurchaseCancelled != null)
		{
			PurchaseCancelled();
		}

		ShowThankYou = false;
	}

	private void ExpireFirstTimeOffer()
	{
		Profile.PlayerProfile.GameSettings.HasPurchasedFirstTimeOffer = true;
		Profile.PlayerProfile.GameSettings.Save();

		// Process Messaging for One Time offer (change triggers queue update for message)
		Singleton<StoreMessaging>.Instance.ProcessStoreMessages();
	}

	private void ExpireDoubleProduct()
	{
		Profile.PlayerProfile.GameSettings.HasPurchasedDoubler = true;
		Profile.PlayerProfile.GameSettings.Save();

		// Process store messaging (change triggers queue update for message)
		Singleton<StoreMessaging>.Instance.ProcessStoreMessages();
	}

	private void OnVideoAdFinished(bool awardUser)
	{
		// If we are not active or we are not the ones watching ads, bail
		if(!gameObject.activeInHierarchy)
		{
			return;
		}
		
		if(!m_isWatchingVideo)
		{
			return;
		}
		
		if(awardUser)
		{
			// The reward amount is read from remote config when the ad finishes, and it matches
			// the value shown on the video currency icons.
			int hardReward = Singleton<RemoteConfigManager>.Instance.Settings.VideoAdRewardValue;
			PlayerProfile.HardCurrency.Increase(hardReward, ProfileCurrency.ChangeType.Awarded, true);
            
			GameReward hard = new GameReward(RewardType.HardCurrency, hardReward);
			var fxState = new System.Collections.Generic.List<GameReward>();
			fxState.Add(hard);
			UIController.Instance.HUD.GarageCurrencyDisplay.ActivateRewards(fxState);
		}
		
		m_isWatchingVideo = false;
		
		RefreshUI();
	}

	private void OnTapjoyContentReady(string obj)
	{
		RefreshUI();
	}

	#endregion
}
