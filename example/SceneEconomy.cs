// The economy's part of the scene: the store popup with its product boxes, video and offerwall buttons,
// and the purchase, reward and upsell popups, all under the popup manager, saved inactive with their
// buttons wired, and the HUD's store button. (AdvertisingManager, TapjoyManager, SaleManager and
// PurchaseManager are on the persistent objects.)
using UnityEngine;
using UnityEngine.UI;

public partial class Scene
{
	partial void AddEconomy()
	{
		SceneLoader.Set(UI.HUD, "m_storeButton", Buttons(UI.HUD)["_OnButtonClick_Store"]);
		var store = Popup<StorePopup>();
		var storeButtons = Buttons(store);
		SceneLoader.Set(store, "m_watchVideoButtons", new[] { storeButtons["_OnButtonClick_WatchVideo"] });
		SceneLoader.Set(store, "m_videoCurrencyIcons", new[] { Icon(store.transform) });
		SceneLoader.Set(store, "m_offerwallButtons", new[] { storeButtons["_OnButtonClick_ShowOfferwall"] });
		foreach (var product in new[] { "first_time_offer", "doubler", "best_deal" })
		{
			var box = WithTexts(m_loader.Add<UIStoreProduct>(product, store.transform), "PriceLabel");
			box.ProductID = product;
			box.BuyButton = Buttons(box)["_OnButtonClick_Purchase"];
			SceneLoader.Set(store, product == "first_time_offer" ? "m_firstTimeOffer" : product == "doubler" ? "m_doubler" : "m_bestDeal", box);
		}

		Buttons(Popup<TokenInfoPopUp>());
		Buttons(Popup<UIThankYouPopUp>());
		Buttons(WithTexts(Popup<UILeaderboardRewardPopup>(), "RankText", "ScoreText", "TierText", "RewardsText"));
		Popup<LoadingPopup>();
		Buttons(Popup<IOSUpsellPopup>());
		Buttons(Popup<StoreUpsellPopUp>());
		var accelerator = WithTexts(Popup<AcceleratorPackUpsellPopup>(), "PriceLabel");
		accelerator.ProductID = "doubler";
		Buttons(accelerator);
		var offer = WithTexts(Popup<OneTimeOfferUpsellPopup>(), "PriceLabel");
		offer.ProductID = "first_time_offer";
		Buttons(offer);
		Buttons(Popup<PushUpsellPopup>());
		Buttons(Popup<SaleGiftUpsellPopup>());
		var rate = Popup<RateGameUpsellPopup>();
		rate.StorePageURL = "http://l.example/play/FR";
		Buttons(rate);

		var facebook = Popup<FBUpsellPopup>();
		facebook.Incentive = Icon(facebook.transform);
		var rewarder = facebook.gameObject.AddComponent<FBIncentiveRewarder>();
		rewarder.CurrencyType = PurchaseManager.Currency.Hard;
		rewarder.Quantity = 10;
		Buttons(facebook);

		var duplicate = WithTexts(Popup<DuplicateSkinPopup>(), "CurrencyText");
		duplicate.SkinIcon = WithTexts<UISkinReward>(duplicate, "Label");
		Handler(duplicate, "OnButtonPress");

		var gift = Popup<FreeGiftPopup>();
		gift.Coin = Icon(gift.transform);
		gift.Shard = Icon(gift.transform);
		Handler(gift, "Collect");
	}

	// A popup under the popup manager, saved inactive.
	T Popup<T>() where T : Component
	{
		var popup = m_loader.Add<T>(typeof(T).Name, Popups.transform);
		m_loader.Inactive(popup.gameObject);
		return popup;
	}

	// A button wired to a handler the scene names without the "_" mark.
	void Handler(Component screen, string method)
	{
		var button = m_loader.Add<Button>(method, screen.transform);
		SceneLoader.Wire(button.onClick, (UnityEngine.Events.UnityAction)System.Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), screen, method));
	}
}
