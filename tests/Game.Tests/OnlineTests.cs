using System;
using MelriLor.Cloud;
using MelriLor.Core;
using MelriLor.PCubed;
using MelriLor.PCubed.Services;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J23 log in (offline at first, after a bad session, refused to an old app) and server errors, J25 alias, J27
// cloud save conflict, J28 inbox; then the rules they rest on: security score bits and the public user state.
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
	public void AStartOfflineLogsInOnceTheNetworkIsBack()
	{
		FRPCubedManager manager = AddOnlineObjects(Scene);
		NetworkState.CurrentState = NetworkState.Status.Offline;
		Scene.Load();
		Run(1f);
		NetworkState.CurrentState = NetworkState.Status.Online;
		Assert.False(manager.LoggedIn);

		Run(0.1f);
		Assert.True(manager.LoggedIn);
	}

	[Fact]
	public void AnExpiredSessionEndsTheLoginAndLogsInAfresh()
	{
		FRPCubedManager manager = AddOnlineObjects(Scene);
		Scene.Load();
		Run(0.1f);
		long user = CurrentUser.PCubedID;

		StandInServer.RaiseError(Error.ExpiredSession);
		Assert.False(manager.LoggedIn);
		Run(0.1f);

		Assert.True(manager.LoggedIn);
		Assert.Equal(user, CurrentUser.PCubedID);
	}

	[Fact]
	public void AnAppOlderThanTheServerAllowsShowsTheUpgradePromptWhichOpensTheStore()
	{
		StandInServer.MinimumAppVersion = "1.1";
		FRPCubedManager manager = AddOnlineObjects(Scene);
		SceneLoader.Set(manager.gameObject.AddComponent<FRForcedUpgradeHandler>(), "m_title", "ID_FORCE_UPGRADE_TITLE");
		var logged = new System.Collections.Generic.List<string>();
		Action<LogType, string> log = (type, message) => logged.Add(message);
		Debug.Logged += log;
		try
		{
			Scene.Load();
			Run(0.1f);
		}
		finally
		{
			Debug.Logged -= log;
			StandInServer.MinimumAppVersion = null;
		}

		Assert.False(manager.LoggedIn);
		Assert.Contains(logged, (message) => message.StartsWith("Upgrade prompt: " + UILocalise.GetLocalizedString("ID_FORCE_UPGRADE_TITLE")));
		Assert.Equal("http://l.example/play/FR", Application.OpenedURLs[Application.OpenedURLs.Count - 1]);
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
	public void AConflictingSaveOpensThePopupWhoseChoiceResolvesIt(string button, CloudSaveDataSource source, int coins)
	{
		var start = new global::Scene(1);
		start.Load();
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
		Run(0.1f);

		Assert.Equal("UICloudConflictPopup", start.TopScreen());
		SceneLoader.Press(button);
		Assert.Equal(source.ToString(), start.Popups.GetPopup<UICloudConflictPopup>().ConfirmationInfo.GetComponent<UIConflictedCloudSave>().SourceLabel.text);
		SceneLoader.Press("_OnButtonClick_ConfirmedChoice");
		Run(0.05f);

		Assert.Equal("GarageScreen", start.TopScreen());
		Assert.Equal(coins, PlayerPrefs.GetInt("Coins"));
	}

	[Fact]
	public void ARewardMessageOnTheServerIsCollectedFromTheInbox()
	{
		var start = new global::Scene(1);
		start.Load();
		Run(0.1f);
		StandInServer.AddReward("tournament-1", "{\"SoftCurrency\": 250}");
		StandInServer.AddMessage(CurrentUser.PCubedID, "{\"RewardGUID\": \"tournament-1\", \"RewardRank\": 3, \"RewardScore\": 5000}");
		// Each login fetches the inbox again (here after the session expired).
		StandInServer.RaiseError(Error.ExpiredSession);
		Run(0.1f);

		Assert.Equal(1, SceneLoader.Press("_OnButtonClick_Inbox"));
		Run(0.5f);
		Assert.Equal("InboxScreen", start.TopScreen());
		Assert.Equal("Ad: Inbox", start.UI.InboxScreen.GetComponent<UINativeAdPopulator>().AdText.text);
		Assert.Equal(1, SceneLoader.Press("_OnButtonClick_Open"));
		Run(0.5f);

		Assert.Equal("UILeaderboardRewardPopup", start.TopScreen());
		Assert.Equal(250, Profile.PlayerProfile.SoftCurrency.Current);
		Assert.True(InboxManager.Instance.Messages[0].IsRead);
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
