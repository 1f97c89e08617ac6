/*
 * Checks localisation through UILocalise and Utilities.SetText. ErrorPopupTests then checks the
 * error popup through the UIScene built in the HUD tests. The label tests add their Text before
 * Load, so UILocalise applies its key when the scene starts.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Localised text.
public class LocaliseTests : GameTest
{
	[Fact]
	public void AKeyIsTranslatedOnStartAndWithParameters()
	{
		var text = Scene.Add("Label", typeof(Text), typeof(UILocalise)).GetComponent<Text>();
		// The key is set before Load, so Start translates it.
		text.GetComponent<UILocalise>().Key = "ID_RETRY_BEST";
		Scene.Load();
		Run(0.1f);
		Assert.Equal("Best", text.text);

		Assert.Equal("Zone 3", UILocalise.GetLocalizedString("ID_ZONE_FORMAT", 3));
		Utilities.SetText(text, "ID_ONLINE_REQUIRED");
		Assert.Equal("An internet connection is required.", text.text);
	}

	[Fact]
	public void AnEmptyKeyTakesTheTextAndAMissingKeyShowsItself()
	{
		var text = Scene.Add("Label", typeof(Text), typeof(UILocalise)).GetComponent<Text>();
		var plain = Scene.Add<Text>("Plain");
		// With no key set, the label's own text is taken as the key. ForceUpper makes the result
		// "KIT".
		text.text = "ID_KIT";
		text.GetComponent<UILocalise>().ForceUpper = true;
		Scene.Load();
		Run(0.1f);
		Assert.Equal("KIT", text.text);
		Assert.Equal("NO_SUCH_KEY", UILocalise.GetLocalizedString("NO_SUCH_KEY"));
		// This Text has no UILocalise, and SetText leaves the key as written. On the localised
		// label above it translated.
		Utilities.SetText(plain, "ID_KIT");
		Assert.Equal("ID_KIT", plain.text);
	}
}

// The error popup shows the code and the localised message of an error.
public class ErrorPopupTests : GameTest
{
	[Fact]
	public void ErrorsShowTheirCodeAndMessageAndUnknownOnesFallBack()
	{
		var ui = new UIScene(Scene);
		ui.Load(Scene);
		var popup = ui.Get<ErrorPopup>();

		// The same popup instance shows each error in turn. OnlineRequired shows code 6003.
		// NoError falls back to 1000 with the unknown-error message. The server error
		// InvalidSession shows 4 with a general message.
		ui.Popups.ShowError(PCubedErrorType.OnlineRequired);
		Assert.Same(popup, ui.Popups.TopPopUp);
		Assert.Equal("6003", popup.ErrorCode);
		Assert.Equal("An internet connection is required.", popup.Message);

		ui.Popups.ShowError(PCubedErrorType.NoError);
		Assert.Equal("1000", popup.ErrorCode);
		Assert.Equal("An unknown error occurred.", popup.Message);

		ui.Popups.ShowError(MelriLor.PCubed.Error.InvalidSession);
		Assert.Equal("4", popup.ErrorCode);
		Assert.Equal("An error occurred.", popup.Message);

		// The popup is given 1 s to finish opening before it is closed, and 1 s to close.
		Run(1f);
		popup._OnButtonClick_Close();
		Run(1f);
		Assert.Null(ui.Popups.TopPopUp);
		Assert.False(popup.gameObject.activeSelf);
		Assert.True(ui.RunScreen.gameObject.activeSelf);
	}
}
