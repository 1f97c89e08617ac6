/*
 * Exercises the online layer against StandInServer. StandInServer's static state (raised errors,
 * minimum app version, rewards, messages) is reset by the constructor before each test.
 * AddOnlineObjects puts the online manager components on one persistent object, and CurrentUser
 * reads the logged-in user from the service manager. Tests load a scene and run frames for the
 * login to happen. They then change the network state, raise a server error or press buttons, and
 * run again to see the response: a fresh login, an error popup, an upgrade prompt, a save conflict
 * or an inbox reward. The last tests check plain rules: the alias filter, security score bits kept
 * once raised, and the hex form of the public user state.
 */
using System;
using MelriLor.Cloud;
using MelriLor.Core;
using MelriLor.PCubed;
using MelriLor.PCubed.Services;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Log in (offline at first, after a bad session, refused to an old app) and server errors, alias, cloud save
// conflict, inbox; then the rules they rest on: security score bits and the public user state.
public class OnlineTests : GameTest
{
	public OnlineTests()
	{
		// The server's state is static and shared by every test, so it is cleared per test here.
		StandInServer.Reset();
	}

	// The persistent objects of the game's scenes, as the example builds them.
	internal static FRPCubedManager AddOnlineObjects(SceneLoader scene)
	{
		// All four components share one object named PersistentObjects; the FRPCubedManager is
		// returned because tests read its login flags.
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
		// Logins are counted through a static event, so the handler is removed in finally or it
		// would keep counting in later tests.
		Action counted = () => logins++;
		FRPCubedManager.PCubedLoggedInEvent += counted;
		try
		{
			AddOnlineObjects(Scene);
			Scene.Load();
			Run(0.1f);
			// The id created at the first launch is kept to compare with the user restored at the
			// second.
			long created = Profile.PlayerProfile.PCubed.PCubedID;

			// The next launch: a new scene over the same saved data.
			PlayerLoop.Reset();
			var next = new SceneLoader();
			FRPCubedManager manager = AddOnlineObjects(next);
			next.Load();
			Run(0.1f);

			Assert.True(manager.LoggedIn);
			// Two logins, one per launch, both as the same user id.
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

		// After Connect and one short step, the manager reports the social sign-in and the setting
		// that launches it at start is cleared.
		rewarder.Connect();
		Run(0.1f);

		Assert.True(manager.LoggedInWithFacebook);
		Assert.False(Profile.PlayerProfile.GameSettings.LaunchFacebookLogin);

		// The next start reads the incentive back from the saved profile.
		Profile.PlayerProfile.Load();
		Assert.Equal(10, Profile.PlayerProfile.HardCurrency.Current);
		Assert.True(Profile.PlayerProfile.GameSettings.FacebookIncentiveReceived);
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
		// The popup starts inactive, so its being active afterwards shows the error opened it.
		Scene.Inactive(popup.gameObject);
		Scene.Load();
		Run(0.1f);

		StandInServer.RaiseError(Error.UserBanned);
		Run(1f);

		Assert.True(manager.UserBanned);
		Assert.True(popup.gameObject.activeSelf);
		Assert.Equal("5005", popup.ErrorCode);
		// The popup shows the server's error code as text and the general service-failed message.
		Assert.Equal(UILocalise.GetLocalizedString("ID_ONLINE_SERVICE_FAILED"), popup.Message);
	}

	[Fact]
	public void AStartOfflineLogsInOnceTheNetworkIsBack()
	{
		FRPCubedManager manager = AddOnlineObjects(Scene);
		// Starting offline, a full second of frames makes no login.
		NetworkState.CurrentState = NetworkState.Status.Offline;
		Scene.Load();
		Run(1f);
		NetworkState.CurrentState = NetworkState.Status.Online;
		// Checked before any frame has run online, so the login that follows is due to the next
		// step.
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

		// The expired session drops the login at once, before any frame; the next frames log in
		// again as the same user id.
		StandInServer.RaiseError(Error.ExpiredSession);
		Assert.False(manager.LoggedIn);
		Run(0.1f);

		Assert.True(manager.LoggedIn);
		Assert.Equal(user, CurrentUser.PCubedID);
	}

	[Fact]
	public void AnAppOlderThanTheServerAllowsShowsTheUpgradePromptWhichOpensTheStore()
	{
		// Requiring version 1.1 makes the running app too old; this static setting is cleared in
		// finally.
		StandInServer.MinimumAppVersion = "1.1";
		FRPCubedManager manager = AddOnlineObjects(Scene);
		// The upgrade handler's title key is set by field name so the logged prompt can be matched
		// to its localised text.
		SceneLoader.Set(manager.gameObject.AddComponent<FRForcedUpgradeHandler>(), "m_title", "ID_FORCE_UPGRADE_TITLE");
		var logged = new System.Collections.Generic.List<string>();
		Action<LogType, string> log = (type, message) => logged.Add(message);
		// Debug.Logged captures the prompt's text; the handler is removed in finally.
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

		// A refused app never logs in, and the store link is the last URL the app opened.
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
		// The game counts as online only while the network is up and the leaderboard announcement
		// is live. Expiring the announcement makes the game offline, while the server connection
		// still counts as online.
		Assert.True(online.IsGameOnline());

		LeaderboardManager.Instance.LeaderboardAnnouncementExpired();
		Assert.False(online.IsGameOnline());
		Assert.True(online.IsPCubedOnline());

		// Going offline turns the server check false as well; finally restores Online.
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

		// Trace while typing: the leading spaces and the characters <, > and | are dropped and the
		// two inner spaces become one, giving "Aceb Pilot " with its trailing space kept.
		field.text = "  Ace<b>  Pilot| ";
		alias.OnInputChanged();
		Assert.Equal("Aceb Pilot ", field.text);
		// Ending input trims the trailing space, and the alias reaches both the saved profile and
		// the server's user.
		alias.EndInput();
		Run(0.05f);

		Assert.Equal("Aceb Pilot", Profile.PlayerProfile.PCubed.Alias);
		Assert.Equal("Aceb Pilot", CurrentUser.Alias);
	}

	[Theory]
	[InlineData("_OnButtonClick_UseServer", CloudSaveDataSource.PCubed, 1)]
	[InlineData("_OnButtonClick_UseCloud", CloudSaveDataSource.Cloud, 2)]
	[InlineData("_OnButtonClick_UseLocal", CloudSaveDataSource.Client, 3)]
	public void AConflictingSaveOpensThePopupAndTheGameGoesOnWithTheChosenSave(string button, CloudSaveDataSource source, int games)
	{
		// Each row presses one source button and expects the game count that source last saved:
		// the server 1, the cloud 2, this device 3.
		var start = new global::Scene(1);
		start.Load();
		Run(0.1f);
		// The server and the cloud both take game 1; then, offline, only the cloud takes game 2; this device
		// goes on to game 3, and is named Zed.
		for (int game = 1; game <= 3; game++)
		{
			// Only game 1 is played online, so only it reaches the server; the cloud saves games 1
			// and 2, and game 3 stays on the device.
			NetworkState.CurrentState = game == 1 ? NetworkState.Status.Online : NetworkState.Status.Offline;
			Profile.PlayerProfile.GameStatistics.GameCount++;
			Profile.PlayerProfile.SoftCurrency.Increase(100, Profile.ProfileCurrency.ChangeType.Awarded);
			PerkManager.Instance.AwardPerk("Stealth", 1);
			PowerUpManager.Instance.AwardPowerUp("CoinCache", game, false);
			// Only game 2 unlocks the Bulwark ship, so it is in the cloud and device saves but not
			// the server's.
			ShipManager.Instance.AwardShips(game == 2 ? "{\"Bulwark\": {\"U\": true}}" : "{}", 0);
			DailyMissionManager.Instance.MissionSet.Missions[0].Progress = game;
			DailyMissionManager.Instance.Save();
			Profile.PlayerProfile.Save();
			if (game < 3)
			{
				CloudSaveManager.Instance.Save(false);
			}
			Run(0.05f);
		}
		// The alias is changed while still offline, after game 3, so only the device save holds
		// Zed.
		UserAlias.Instance.ChangeAlias("Zed");
		// Back online, the login finds three saves that differ and opens the conflict popup.
		NetworkState.CurrentState = NetworkState.Status.Online;
		Run(0.1f);

		Assert.Equal("UICloudConflictPopup", start.TopScreen());
		SceneLoader.Press(button);
		// The confirmation panel names the chosen source before the choice is confirmed.
		Assert.Equal(source.ToString(), start.Popups.GetPopup<UICloudConflictPopup>().ConfirmationInfo.GetComponent<UIConflictedCloudSave>().SourceLabel.text);
		SceneLoader.Press("_OnButtonClick_ConfirmedChoice");
		Run(0.05f);

		Assert.Equal("GarageScreen", start.TopScreen());
		Assert.Equal(games, Profile.PlayerProfile.GameStatistics.GameCount);
		// Every per-game value was set to, or grew by one unit with, the game number, so each
		// equals games for the chosen save; the cloud save, for one, holds 200 soft currency.
		Assert.Equal(100 * games, Profile.PlayerProfile.SoftCurrency.Current);
		Assert.Equal(games == 3 ? "Zed" : null, Profile.PlayerProfile.PCubed.Alias);
		Assert.Equal(games, PerkDatabase.Instance.GetPerkByShortName("Stealth").Quantity);
		Assert.Equal(games, PowerUpDatabase.Instance.GetPowerUpByEnum(PowerUpType.CoinCache).CurrentLevel);
		Assert.Equal(games >= 2, ShipManager.Instance.GetShipByEnum(ShipType.Bulwark).Unlocked);
		Assert.Equal(games, DailyMissionManager.Instance.MissionSet.Missions[0].Progress);
		// The three places now hold the chosen save, so the next login finds no conflict; the next run's
		// results are saved on it.
		StandInServer.RaiseError(Error.ExpiredSession);
		Run(0.1f);
		Assert.Equal("GarageScreen", start.TopScreen());
		SceneLoader.Press("_OnButtonClick_Play");
		Run(3f);
		// Crash ends the run and the results transition follows; reloading the profile then shows
		// one more game on the chosen save, with its alias.
		start.Game.SetState(Game.GameState.Crash);
		Run(4f);
		SceneLoader.Press("_OnButtonClick_TransitionToResults");
		Run(1f);
		Profile.PlayerProfile.Load();
		Assert.Equal(games + 1, Profile.PlayerProfile.GameStatistics.GameCount);
		Assert.Equal(games == 3 ? "Zed" : null, Profile.PlayerProfile.PCubed.Alias);
	}

	[Fact]
	public void ARewardMessageOnTheServerIsCollectedFromTheInbox()
	{
		var start = new global::Scene(1);
		start.Load();
		Run(0.1f);
		// The reward is stored under its GUID first, then a message for the current user points to
		// it with a rank and score.
		StandInServer.AddReward("tournament-1", "{\"SoftCurrency\": 250}");
		StandInServer.AddMessage(CurrentUser.PCubedID, "{\"RewardGUID\": \"tournament-1\", \"RewardRank\": 3, \"RewardScore\": 5000}");
		// Each login fetches the inbox again (here after the session expired).
		StandInServer.RaiseError(Error.ExpiredSession);
		Run(0.1f);

		// Press returns how many buttons it pressed, so exactly one inbox button must exist.
		Assert.Equal(1, SceneLoader.Press("_OnButtonClick_Inbox"));
		Run(0.5f);
		Assert.Equal("InboxScreen", start.TopScreen());
		Assert.Equal("Ad: Inbox", start.UI.InboxScreen.GetComponent<UINativeAdPopulator>().AdText.text);
		Assert.Equal(1, SceneLoader.Press("_OnButtonClick_Open"));
		Run(0.5f);

		Assert.Equal("UILeaderboardRewardPopup", start.TopScreen());
		// Opening the message shows the reward popup, pays its 250 soft currency and marks the
		// message read.
		Assert.Equal(250, Profile.PlayerProfile.SoftCurrency.Current);
		Assert.True(InboxManager.Instance.Messages[0].IsRead);
	}

	[Fact]
	public void AnInboxWithoutAReselectorSelectsItsDefaultButton()
	{
		Scene.Add<UnityEngine.EventSystems.EventSystem>("EventSystem");
		var inbox = Scene.Add<InboxScreen>("InboxScreen");
		var back = Scene.Add<Button>("Back", inbox.transform);
		// With no reselector, activating the screen selects the button set here as its default.
		SceneLoader.Set(inbox, "m_defaultSelection", back.gameObject);
		// Inactive at load, so the selection comes from the later SetActive.
		Scene.Inactive(inbox.gameObject);
		Scene.Load();

		inbox.gameObject.SetActive(true);
		Assert.Same(back.gameObject, UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
	}

	[Fact]
	public void SecurityScoreKeepsEveryFlagOnceRaised()
	{
		var security = Scene.Add<SecurityScore>("SecurityScore");
		Scene.Load();
		// Reaching the token threshold counts as suspicious hard currency; the IAP failure is set
		// by hand.
		Profile.PlayerProfile.Tokens.Increase(SecurityScore.TokenCurrencyThreshold, Profile.ProfileCurrency.ChangeType.Awarded);
		security.FailedIAPVerification = true;
		security.UpdateSecurityScore();

		// Spending back below the threshold and clearing the IAP flag still leaves both bits set,
		// since raised flags stay set.
		Profile.PlayerProfile.Tokens.Spend(SecurityScore.TokenCurrencyThreshold, Profile.ProfileCurrency.ChangeType.Spent);
		security.FailedIAPVerification = false;
		security.UpdateSecurityScore();

		int expected = (int)(SecurityScore.SecurityType.SuspiciousHardCurrency | SecurityScore.SecurityType.FailedIAPVerification);
		Assert.Equal(expected, Profile.PlayerProfile.PCubed.SecurityScore);
		Assert.Equal(expected, Parameters.SecurityScore);
		// The JSON has keys for three flags only, none for the IAP bit, and sus_hard_curr is true.
		Assert.Equal("{\"stat_manipulated\":false,\"sus_soft_curr\":false,\"sus_hard_curr\":true}", security.ConvertSecurityScoreToJSON());
	}

	[Fact]
	public void PublicUserStateEncodesInHexAndValidatesOnlyOnceLoaded()
	{
		// Version 255 prints as the two hex digits FF.
		var state = new FRPublicUserState { Version = 255 };
		Assert.Equal("FF", state.ToString());
		// A set nonzero version fails even with true; a set version 0 passes only with true.
		Assert.False(state.Validate(true));

		state.Version = 0;
		Assert.False(state.Validate());
		Assert.True(state.Validate(true));

		var decoded = new FRPublicUserState();
		// Decoding reads the hex before the bar: 0 validates without the argument, A gives 10 and
		// fails, and the non-hex zz throws FormatException.
		decoded.Decode("0|7");
		Assert.True(decoded.Validate());
		decoded.Decode("A");
		Assert.Equal(10, decoded.Version);
		Assert.False(decoded.Validate());
		Assert.Throws<FormatException>(() => decoded.Decode("zz"));
	}
}
