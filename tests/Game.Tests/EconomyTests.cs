/*
 * Tests buy items through PurchaseManager with soft, hard and token currencies and check balances,
 * the popup opened when funds fall short, and currency conversion. Done stores the result of the
 * purchase callback, and m_result stays null when the callback is not called. Give awards both
 * currencies before each purchase.
 */
using Profile;
using Xunit;

// Paying with the player's currencies.
public class EconomyTests : GameTest
{
	/// <summary>
	/// Nullable so a callback that never arrives can be asserted as null.
	/// </summary>
	PurchaseManager.Result? m_result;

	void Done(PurchaseManager.Result result)
	{
		m_result = result;
	}

	static void Give(int soft, int hard)
	{
		PlayerProfile.SoftCurrency.Increase(soft, ProfileCurrency.ChangeType.Awarded);
		PlayerProfile.HardCurrency.Increase(hard, ProfileCurrency.ChangeType.Awarded);
	}

	[Fact]
	public void AnAffordableItemIsPaidAndAShortfallOpensTheConvertPopupTheStoreOrTheTokenInfo()
	{
		var store = new StoreScene(Scene);
		store.Load(Scene);
		Give(100, 0);

		Assert.True(PurchaseManager.Instance.PurchaseItem(60, PurchaseManager.Currency.Soft, Done));
		Assert.Equal(PurchaseManager.Result.Complete, m_result);
		// 100 coins minus a 60-coin item leaves 40.
		Assert.Equal(40, PlayerProfile.SoftCurrency.Current);

		m_result = null;
		// With 40 coins, a 60-coin item fails and opens the convert popup; with no premium, a hard
		// purchase opens the store and a token purchase opens the token info.
		Assert.False(PurchaseManager.Instance.PurchaseItem(60, PurchaseManager.Currency.Soft, Done));
		Assert.IsType<CurrencyConvertPopUp>(store.UI.Popups.TopPopUp);
		Assert.False(PurchaseManager.Instance.PurchaseItem(1, PurchaseManager.Currency.Hard, Done));
		Assert.IsType<StorePopup>(store.UI.Popups.TopPopUp);
		Assert.False(PurchaseManager.Instance.PurchaseItem(1, PurchaseManager.Currency.Token, Done));
		Assert.IsType<TokenInfoPopUp>(store.UI.Popups.TopPopUp);
		// The failed purchases leave the flow open, call no callback and leave the 40 coins
		// untouched.
		Assert.True(PurchaseManager.Instance.IsInPurchaseFlow);
		Assert.Null(m_result);
		Assert.Equal(40, PlayerProfile.SoftCurrency.Current);
	}

	[Fact]
	public void ConvertingPaysTheMissingCoinsInPremiumRoundedUpOrOpensTheStore()
	{
		var store = new StoreScene(Scene);
		store.Load(Scene);
		Give(100, 10);
		// 250 coins with 100 owned leaves 150 missing; the 0.5 s run lets the convert popup open.
		PurchaseManager.Instance.PurchaseItem(250, PurchaseManager.Currency.Soft, Done);
		Run(0.5f);

		store.UI.Get<CurrencyConvertPopUp>()._OnButtonClick_Convert();
		Assert.Equal(PurchaseManager.Result.CompleteConversion, m_result);
		Assert.Equal(0, PlayerProfile.SoftCurrency.Current);
		// At 30 coins per premium, as the button test shows, the 150 missing coins cost exactly 5
		// premium, and all 100 coins are spent.
		Assert.Equal(10 - 5, PlayerProfile.HardCurrency.Current);
		Run(0.5f);

		PurchaseManager.Instance.PurchaseItem(400, PurchaseManager.Currency.Soft, Done);
		Run(0.5f);
		store.UI.Get<CurrencyConvertPopUp>()._OnButtonClick_Convert();
		// 400 missing coins at 30 each cost more than the 5 premium left, so the store opens and
		// the balance stays 5.
		Assert.IsType<StorePopup>(store.UI.Popups.TopPopUp);
		Assert.Equal(5, PlayerProfile.HardCurrency.Current);
	}

	[Fact]
	public void TheConvertButtonTurnsPremiumIntoCoinsAtTheConfiguredRate()
	{
		var store = new StoreScene(Scene);
		var button = Scene.Add<UICurrencyConvertButton>("ConvertButton", store.UI.Controller.transform);
		store.Load(Scene);
		Give(0, 12);

		button._OnButtonClick_Convert();
		// One press turns 5 premium into 150 coins, leaving 7 of 12, and the button's soft text
		// shows "150".
		Assert.Equal(7, PlayerProfile.HardCurrency.Current);
		Assert.Equal(5 * 30, PlayerProfile.SoftCurrency.Current);
		Assert.Equal("150", button.SoftText.text);

		PlayerProfile.HardCurrency.Spend(3, ProfileCurrency.ChangeType.Spent);
		// With only 4 premium left, fewer than the 5 a conversion needs, the press changes neither
		// balance.
		button._OnButtonClick_Convert();
		Assert.Equal(4, PlayerProfile.HardCurrency.Current);
		Assert.Equal(150, PlayerProfile.SoftCurrency.Current);
	}
}
