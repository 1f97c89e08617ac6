using System;
using MelriLor.Cloud;
using MelriLor.Core;
using MelriLor.PCubed;
using MelriLor.PCubed.Services;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J23 log in and server errors, J25 alias, J27 cloud save conflict, J28 inbox screen; then the rules they
// rest on: security score bits and the public user state.
public class OnlineTests : GameTest
{
	public OnlineTests()
	{
		StandInServer.Reset();
	}

	// The persistent objects of the game's scenes, as the example builds them.
	internal static FRPCubedManager AddOnlineObjects(SceneLoader scene)
	{
		return scene.Add("PersistentObjects", typeof(PCubedManager), typeof(FRPCubedManager), typeof(OnlineState), typeof(LeaderboardManager)).GetComponent<FRPCubedManager>();
	}

	internal static User CurrentUser
	{
		get { return CoreObjectManager.ServiceManager.GetService<UserService>().CurrentUser; }
	}

	[Fact]
	public void AutoLoginCreatesTheUserThenRestoresItAtTheNextLaunch()
	{
		int logins = 0;
		Action counted = () => logins++;
		FRPCubedManager.PCubedLoggedInEvent += counted;
		try
		{
			AddOnlineObjects(Scene);
			Scene.Load();
			Run(0.1f);
			long created = Profile.PlayerProfile.PCubed.PCubedID;

			// The next launch: a new scene over the same saved data.
			PlayerLoop.Reset();
			var next = new SceneLoader();
			FRPCubedManager manager = AddOnlineObjects(next);
			next.Load();
			Run(0.1f);

			Assert.True(manager.LoggedIn);
			Assert.Equal(2, logins);
			Assert.NotEqual(0L, created);
			Assert.Equal(created, CurrentUser.PCubedID);
		}
		finally
		{
			FRPCubedManager.PCubedLoggedInEvent -= counted;
		}
	}

	[Fact]
	public void TheFacebookUpsellsConnectSignsInWithFacebookAndGrantsTheIncentive()
	{
		FRPCubedManager manager = AddOnlineObjects(Scene);
		var rewarder = Scene.Add<FBIncentiveRewarder>("FBUpsellPopup");
		rewarder.CurrencyType = PurchaseManager.Currency.Hard;
		rewarder.Quantity = 10;
		Scene.Load();
		Run(0.1f);

		rewarder.Connect();
		Run(0.1f);

		Assert.True(manager.LoggedInWithFacebook);
		Assert.Equal(10, Profile.PlayerProfile.HardCurrency.Current);
		Assert.False(Profile.PlayerProfile.GameSettings.LaunchFacebookLogin);
	}

	[Fact]
	public void ABanFromTheServerShowsItsCodeAndMessage()
	{
		FRPCubedManager manager = AddOnlineObjects(Scene);
		var audio = Scene.Add<AudioManager>("AudioManager");
		audio.Library = Resources.Load<AudioLibrary>("Audio/AudioLibrary");
		audio.Mixer = new UnityEngine.Audio.AudioMixer();
		var popups = Scene.Add<PopupManager>("PopupManager");
		var popup = Scene.Add<ErrorPopup>("ErrorPopup", popups.transform);
		Scene.Inactive(popup.gameObject);
		Scene.Load();
		Run(0.1f);

		StandInServer.RaiseError(Error.UserBanned);
		Run(1f);

		Assert.True(manager.UserBanned);
		Assert.True(popup.gameObject.activeSelf);
		Assert.Equal("5005", popup.ErrorCode);
		Assert.Equal(UILocalise.GetLocalizedString("ID_ONLINE_SERVICE_FAILED"), popup.Message);
	}

	[Fact]
	public void OnlineChecksNeedTheNetworkAndTheLeaderboard()
	{
		AddOnlineObjects(Scene);
		Scene.Load();
		Run(0.1f);
		OnlineState online = OnlineState.Instance;
		Assert.True(online.IsGameOnline());

		LeaderboardManager.Instance.LeaderboardAnnouncementExpired();
		Assert.False(online.IsGameOnline());
		Assert.True(online.IsPCubedOnline());

		NetworkState.CurrentState = NetworkState.Status.Offline;
		try
		{
			Assert.False(online.IsPCubedOnline());
		}
		finally
		{
			NetworkState.CurrentState = NetworkState.Status.Online;
		}
	}

	[Fact]
	public void AnAliasIsSanitisedAndSentToTheServer()
	{
		AddOnlineObjects(Scene);
		Scene.Add<UnityEngine.EventSystems.EventSystem>("EventSystem");
		var field = Scene.Add<InputField>("AliasField");
		field.textComponent = Scene.Add<Text>("Text", field.transform);
		field.gameObject.AddComponent<InputToAlias>();
		Scene.Load();
		Run(0.1f);
		var alias = field.GetComponent<InputToAlias>();

		field.text = "  Ace<b>  Pilot| ";
		alias.OnInputChanged();
		Assert.Equal("Aceb Pilot ", field.text);
		alias.EndInput();
		Run(0.05f);

		Assert.Equal("Aceb Pilot", Profile.PlayerProfile.PCubed.Alias);
		Assert.Equal("Aceb Pilot", CurrentUser.Alias);
	}

	[Theory]
	[InlineData("_OnButtonClick_UseServer", CloudSaveDataSource.PCubed, 1)]
	[InlineData("_OnButtonClick_UseCloud", CloudSaveDataSource.Cloud, 3)]
	[InlineData("_OnButtonClick_UseLocal", CloudSaveDataSource.Client, 2)]
	public void ChoosingASaveResolvesTheConflictWithIt(string button, CloudSaveDataSource source, int coins)
	{
		AddOnlineObjects(Scene);
		var popup = Scene.Add<UICloudConflictPopup>("CloudConflictPopup");
		popup.LocalInfo = Scene.Add("Local", popup.transform, typeof(UIConflictedCloudSave));
		popup.PCubedInfo = Scene.Add("Server", popup.transform, typeof(UIConflictedCloudSave));
		popup.CloudInfo = Scene.Add("Cloud", popup.transform, typeof(UIConflictedCloudSave));
		var chosen = Scene.Add<UIConflictedCloudSave>("Chosen", popup.transform);
		popup.ConfirmationInfo = chosen.gameObject;
		chosen.SourceLabel = Scene.Add<Text>("Source", chosen.transform);
		Scene.Load();
		Run(0.1f);
		// The server and the cloud both take 1; then, offline, only the cloud takes 3; this device has 2.
		PlayerPrefs.SetInt("Coins", 1);
		CloudSaveManager.Instance.Save(false);
		Run(0.05f);
		NetworkState.CurrentState = NetworkState.Status.Offline;
		PlayerPrefs.SetInt("Coins", 3);
		CloudSaveManager.Instance.Save(false);
		Run(0.05f);
		NetworkState.CurrentState = NetworkState.Status.Online;
		PlayerPrefs.SetInt("Coins", 2);

		popup.UpdateInfo(CloudSaveManager.HeldSave(CloudSaveDataSource.PCubed), CloudSaveManager.HeldSave(CloudSaveDataSource.Cloud));
		typeof(UICloudConflictPopup).GetMethod(button).Invoke(popup, null);
		popup._OnButtonClick_ConfirmedChoice();
		Run(0.05f);

		Assert.Equal(source.ToString(), chosen.SourceLabel.text);
		Assert.Equal(coins, PlayerPrefs.GetInt("Coins"));
	}

	[Fact]
	public void TheInboxScreenRepopulatesWhenACampaignArrives()
	{
		var screen = Scene.Add("InboxScreen", typeof(InboxScreen), typeof(UINativeAdPopulator));
		new GameObject("Messages", typeof(ButtonGroupReselector)).transform.SetParent(screen.transform, false);
		var ads = screen.GetComponent<UINativeAdPopulator>();
		ads.AdParent = new GameObject("Ad");
		ads.AdParent.transform.SetParent(screen.transform, false);
		ads.AdText = new GameObject("AdText", typeof(Text)).GetComponent<Text>();
		Scene.Load();
		Run(0.02f);
		Assert.False(ads.AdParent.activeSelf);

		try
		{
			NativeAdManager.StartCampaign(NativeAdLocation.Inbox, "Double coins weekend");

			Assert.True(ads.AdParent.activeSelf);
			Assert.Equal("Double coins weekend", ads.AdText.text);
		}
		finally
		{
			NativeAdManager.EndCampaign(NativeAdLocation.Inbox);
		}
	}

	[Fact]
	public void SecurityScoreKeepsEveryFlagOnceRaised()
	{
		var security = Scene.Add<SecurityScore>("SecurityScore");
		Scene.Load();
		Profile.PlayerProfile.Tokens.Increase(SecurityScore.TokenCurrencyThreshold, Profile.ProfileCurrency.ChangeType.Awarded);
		security.FailedIAPVerification = true;
		security.UpdateSecurityScore();

		Profile.PlayerProfile.Tokens.Spend(SecurityScore.TokenCurrencyThreshold, Profile.ProfileCurrency.ChangeType.Spent);
		security.FailedIAPVerification = false;
		security.UpdateSecurityScore();

		int expected = (int)(SecurityScore.SecurityType.SuspiciousHardCurrency | SecurityScore.SecurityType.FailedIAPVerification);
		Assert.Equal(expected, Profile.PlayerProfile.PCubed.SecurityScore);
		Assert.Equal(expected, Parameters.SecurityScore);
		Assert.Equal("{\"stat_manipulated\":false,\"sus_soft_curr\":false,\"sus_hard_curr\":true}", security.ConvertSecurityScoreToJSON());
	}

	[Fact]
	public void PublicUserStateEncodesInHexAndValidatesOnlyOnceLoaded()
	{
		var state = new FRPublicUserState { Version = 255 };
		Assert.Equal("FF", state.ToString());
		Assert.False(state.Validate(true));

		state.Version = 0;
		Assert.False(state.Validate());
		Assert.True(state.Validate(true));

		var decoded = new FRPublicUserState();
		decoded.Decode("0|7");
		Assert.True(decoded.Validate());
		decoded.Decode("A");
		Assert.Equal(10, decoded.Version);
		Assert.False(decoded.Validate());
		Assert.Throws<FormatException>(() => decoded.Decode("zz"));
	}
}
