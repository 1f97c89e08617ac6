/*
 * Tests the store against a fake billing service and a catalogue file whose path the tests can
 * swap. StoreScene builds the economy part of a scene: a UI scene, one object carrying the
 * managers, and an inactive store popup. Its private fields are filled by name with product boxes,
 * a watch-video button, a currency icon and an empty offerwall list, and the thank-you and token
 * info popups are added inactive. Load must come before OpenStore, because the popup manager comes
 * from the loaded UI. The tests cover failed and paid purchases, a sale's countdown, event
 * unsubscription on close and destroy, and how skins map to kit products.
 */
using System;
using System.IO;
using System.Reflection;
using MelriLor.Core;
using MelriLor.Store;
using Profile;
using RemoteConfig;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The economy's part of the scene: the managers, and the store popup with its product boxes and video button
// under the popup manager of the UI root.
public class StoreScene
{
	public UIScene UI;
	public StorePopup Store;
	public UIStoreProduct FirstTimeOffer;
	public UIStoreProduct BestDeal;
	public Button WatchVideo;

	public StoreScene(SceneLoader scene)
	{
		UI = new UIScene(scene);
		// All four managers share one game object, so GetComponent on it reaches each of them.
		var managers = scene.Add("Managers", typeof(RemoteConfigManager), typeof(AdvertisingManager), typeof(TapjoyManager), typeof(SaleManager));
		// The remote config manager gets a freshly created settings asset in its private
		// default-settings field instead of a configured one.
		SceneLoader.Set(managers.GetComponent<RemoteConfigManager>(), "m_defaultSettings", ScriptableObject.CreateInstance<FRRemoteConfigSettings>());
		Store = scene.Add<StorePopup>("StorePopup", UI.Popups.transform);
		// The popup stays inactive until OpenStore opens it through the popup manager.
		scene.Inactive(Store.gameObject);
		FirstTimeOffer = Product(scene, "first_time_offer", "m_firstTimeOffer");
		BestDeal = Product(scene, "best_deal", "m_bestDeal");
		Product(scene, "doubler", "m_doubler");
		WatchVideo = scene.Add<Button>("WatchVideo", Store.transform);
		SceneLoader.Set(Store, "m_watchVideoButtons", new[] { WatchVideo });
		SceneLoader.Set(Store, "m_videoCurrencyIcons", new[] { global::Scene.Icon(scene, Store.transform) });
		// An empty array, so the popup has no offerwall buttons to go through.
		SceneLoader.Set(Store, "m_offerwallButtons", new Button[0]);
		foreach (var type in new[] { typeof(UIThankYouPopUp), typeof(TokenInfoPopUp) })
		{
			scene.Inactive(scene.Add(type.Name, UI.Popups.transform, type));
		}
	}

	/// <summary>
	/// Each product's identifier doubles as its object name and ProductID, and the box is stored in
	/// the popup field named by the field argument.
	/// </summary>
	UIStoreProduct Product(SceneLoader scene, string id, string field)
	{
		var product = scene.Add<UIStoreProduct>(id, Store.transform);
		product.ProductID = id;
		SceneLoader.Set(Store, field, product);
		return product;
	}

	public void Load(SceneLoader scene)
	{
		UI.Load(scene);
		// Advances the loop by one 0.02 s step after loading.
		PlayerLoop.Step(0.02f);
	}

	public void OpenStore()
	{
		UI.Popups.OpenPopup<StorePopup>(true);
		// 0.1 s in 0.02 s steps is five frames for the popup to open.
		PlayerLoop.Run(0.1f, 0.02f);
	}
}

// The store.
public class StoreTests : GameTest
{
	public override void Dispose()
	{
		// Billing and the catalogue path are static, so they are put back for the next test:
		// unpaid, nothing owned, and the catalogue copied beside the test binaries.
		StoreKit.Billing.Paid = false;
		StoreKit.Billing.Owned.Clear();
		StoreManager.CataloguePath = Path.Combine(AppContext.BaseDirectory, "MelriLor", "Store", "catalogue.json");
		base.Dispose();
	}

	[Fact]
	public void AnUnpaidPurchaseShowsTheErrorAndAPaidOneCompletes()
	{
		var store = new StoreScene(Scene);
		store.Load(Scene);
		store.OpenStore();
		Assert.True(store.FirstTimeOffer.gameObject.activeSelf);

		// Billing is unpaid, so this purchase must fail with the purchase-failure error code.
		store.FirstTimeOffer._OnButtonClick_Purchase();
		var error = Assert.IsType<ErrorPopup>(store.UI.Popups.TopPopUp);
		Assert.Equal(ErrorTypes.FRErrors[PCubedErrorType.PurchaseFailure].ErrorCode, error.ErrorCode);
		Assert.False(PlayerProfile.GameSettings.HasPurchasedFirstTimeOffer);
		Run(0.5f);
		store.UI.Popups.ClosePopup();
		Run(0.5f);

		StoreKit.Billing.Paid = true;
		store.FirstTimeOffer._OnButtonClick_Purchase();
		Assert.IsType<UIThankYouPopUp>(store.UI.Popups.TopPopUp);
		Assert.True(PlayerProfile.GameSettings.HasPurchasedFirstTimeOffer);
		// Once the first-time offer is bought, its box hides while the best deal stays shown.
		Assert.False(store.FirstTimeOffer.gameObject.activeSelf);
		Assert.True(store.BestDeal.gameObject.activeSelf);
		// A completed purchase leaves the input shield off.
		Assert.False(InputShield.Instance.IsEnabled);
	}

	[Fact]
	public void ASalesCountdownEndsIt()
	{
		string path = Path.Combine(Application.persistentDataPath, "catalogue.json");
		Directory.CreateDirectory(Application.persistentDataPath);
		// The catalogue puts best_deal on a sale that expires 2.5 s from now in UTC, written in
		// the round-trip "o" format so it parses back exactly.
		File.WriteAllText(path, "{\"products\": [{\"identifier\": \"best_deal\", \"price\": \"4.99\", \"sale\": {\"name\": \"sale\", \"priority\": 1, \"expires\": \""
			+ DateTime.UtcNow.AddSeconds(2.5).ToString("o") + "\"}}]}");
		StoreManager.CataloguePath = path;
		int ended = 0;
		Action count = () => ended++;
		// SaleEnded is static, so the handler is removed in the finally block even if an assert
		// fails.
		SaleManager.SaleEnded += count;
		try
		{
			var store = new StoreScene(Scene);
			store.Load(Scene);
			Singleton<Store>.Instance.UpdateStore();
			Run(0.1f);
			Assert.True(SaleManager.Instance.IsOnSale);
			Assert.Equal(SaleManager.SaleType.PriceSlashSale, SaleManager.Instance.ActiveSaleType);

			// A real sleep, because the expiry was written in wall-clock UTC and simulated loop
			// time does not move it.
			System.Threading.Thread.Sleep(2000);
			Run(0.02f);
			Assert.True(ended > 0);
			Assert.False(SaleManager.Instance.IsOnSale);
			// The sale is still listed for the rest of its last second, but it ends once.
			Run(0.1f);
			Assert.Equal(1, ended);
		}
		finally
		{
			SaleManager.SaleEnded -= count;
		}
	}

	[Fact]
	public void AClosedStoreStopsFollowingAdsAndADestroyedOneThePurchases()
	{
		var store = new StoreScene(Scene);
		store.Load(Scene);
		// Reads the private static event field through reflection to compare its delegate before
		// and after.
		var ready = typeof(AdvertisingManager).GetField("VideoAdvertReadyEvent", BindingFlags.NonPublic | BindingFlags.Static);
		object before = ready.GetValue(null);
		for (int i = 0; i < 2; i++)
		{
			store.OpenStore();
			store.Store._OnButtonClick_Back();
			Run(0.5f);
		}
		// After two open-and-close cycles the delegate must equal the original, so each
		// subscription made on open was removed on close.
		Assert.Equal(before, ready.GetValue(null));

		int restored = 0;
		store.Store.PurchaseSuccessful += () => restored++;
		UnityEngine.Object.Destroy(store.Store.gameObject);
		Run(0.1f);
		Singleton<Store>.Instance.RestorePurchases();
		// The popup's handler was added before the destroy, so zero calls mean the destroyed popup
		// no longer hears restored purchases.
		Assert.Equal(0, restored);
	}

	[Fact]
	public void ASkinIsSoldByTheKitProductNamingIt()
	{
		var store = new StoreScene(Scene);
		var ships = ShipManagerTests.AddShipManager(Scene);
		store.Load(Scene);
		ShipModel arrow = ships.GetShipByEnum(ShipType.Arrow);

		// The ember skin is sold by the kit product with this identifier.
		Assert.Equal("kit_arrow_ember", store.Store.GetSkinProduct(arrow.GetSkinByEnum(ShipSkinType.ArrowEmber).Data).Product.Identifier);
		// The frost skin has no kit product, so the lookup gives null.
		Assert.Null(store.Store.GetSkinProduct(arrow.GetSkinByEnum(ShipSkinType.ArrowFrost).Data));
	}
}
