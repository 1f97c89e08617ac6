/*
 * Builds a run's UI tree in code and drives it through the player loop to check pausing, popups,
 * the between-zone banner's event hookup and how distances and times are formatted. UIScene's
 * constructor adds each object and wires private fields by name through SceneLoader.Set. Nothing
 * is awake until Load is called, which wakes the scene, idles the game and shows the run screen,
 * so a test must call Load before acting. Each test then advances time with Run, and its
 * assertions are timed against those steps.
 */
using MelriLor.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The UI root of a run as a scene holds it: the run and results screens, the garage HUD and the popup
// manager with its popups, over a game (left idle) with its ship and run statistics.
public class UIScene
{
	/// <summary>
	/// Handles the tests reach for. All are set in the constructor, before Load wakes anything.
	/// </summary>
	public Game Game;
	public RunStatTracker Tracker;
	public UIController Controller;
	public RunScreen RunScreen;
	public ResultsScreen Results;
	public PopupManager Popups;

	public UIScene(SceneLoader scene)
	{
		Game = scene.Add<Game>("Game");
		// The ship is built with a ShipBooster beside it and given to the game through the private
		// field named here, as is the tracker; Set binds by field name, so a renamed field stops
		// this wiring.
		var ship = scene.Add("Ship", typeof(Ship), typeof(ShipBooster)).GetComponent<Ship>();
		Tracker = scene.Add<RunStatTracker>("RunStatTracker");
		SceneLoader.Set(Game, "m_ship", ship);
		SceneLoader.Set(Game, "m_runStatTracker", Tracker);
		scene.Add<InputShield>("InputShield");
		var audio = scene.Add<AudioManager>("AudioManager");
		audio.Library = Resources.Load<AudioLibrary>("Audio/AudioLibrary");
		audio.Mixer = new UnityEngine.Audio.AudioMixer();
		audio.NumberOfSFXChannels = 4;
		audio.NumberOfMusicChannels = 2;
		audio.MusicGroup = audio.gameObject.AddComponent<MusicTrackSelector>();
		audio.MusicGroup.MusicTrackPaths = new[] { new MusicTrackSelector.MusicTrack { Path = "Music/Group1", BPM = 120 } };

		scene.Add<LevelLoadController>("LevelLoadController");
		// The managers the results reach, made with the scene (not on first use), so they go with it.
		scene.Add("Managers", typeof(PerkManager), typeof(DailyMissionManager));
		// The MainCamera tag lets Camera.main find this camera.
		scene.Add("Camera", typeof(Camera), typeof(FRPostEffectsOverlays)).tag = "MainCamera";

		Controller = scene.Add("UI", typeof(UIController), typeof(UITransitioner)).GetComponent<UIController>();
		// Load's Transition call goes through Controller.Transitioner, so the transitioner has to
		// be wired before Load.
		SceneLoader.Set(Controller, "m_transitioner", Controller.GetComponent<UITransitioner>());
		RunScreen = scene.Add<RunScreen>("RunScreen", Controller.transform);
		var countdown = scene.Add("Countdown", RunScreen.transform, typeof(Animator), typeof(UIPauseCountdown));
		SceneLoader.Set(countdown.GetComponent<UIPauseCountdown>(), "m_runScreen", RunScreen);
		// The countdown and its animator sit under the run screen and start inactive.
		scene.Inactive(countdown);
		SceneLoader.Set(RunScreen, "m_pauseCountdownAnimator", countdown.GetComponent<Animator>());
		SceneLoader.Set(RunScreen, "m_perkShelf", scene.Add("Perks", RunScreen.transform, typeof(PerkShelf), typeof(Canvas)).GetComponent<PerkShelf>());
		SceneLoader.Set(RunScreen, "m_pauseButton", scene.Add<Button>("Pause", RunScreen.transform));
		// The results screen starts inactive. Its phases below are children whose Text fields are
		// filled by WithTexts.
		Results = scene.Add("Results", Controller.transform, typeof(Animator), typeof(Canvas), typeof(ResultsScreen), typeof(ResultsScreenFlow)).GetComponent<ResultsScreen>();
		scene.Inactive(Results.gameObject);
		SceneLoader.Set(Results, "ForwardButton", scene.Add<Button>("Forward", Results.transform));
		SceneLoader.Set(Results, "m_distancePhase", WithTexts<ResultsDistancePhase>(scene, Results, "m_countText", "m_greatestDistanceText"));
		SceneLoader.Set(Results, "m_currencyPhase", WithTexts<ResultsCurrencyPhase>(scene, Results, "m_countText"));
		SceneLoader.Set(Results, "m_currencyShardPhase", WithTexts<ResultsCurrencyShardPhase>(scene, Results, "m_countText"));
		SceneLoader.Set(Results, "m_nextUnlockPhase", WithTexts<ResultsNextUnlockPhase>(scene, Results, "m_levelText", "m_rewardsText"));
		SceneLoader.Set(Controller, "m_runScreen", RunScreen);
		SceneLoader.Set(Controller, "m_resultsScreen", Results);
		var hud = scene.Add<GarageHUD>("HUD", Controller.transform);
		SceneLoader.Set(hud, "m_experienceBar", scene.Add<UIExperienceBar>("XP", hud.transform));
		SceneLoader.Set(hud, "m_currencyDisplay", scene.Add<UIGarageCurrencyDisplay>("Currency", hud.transform));
		SceneLoader.Set(Controller, "m_hud", hud);

		Popups = scene.Add<PopupManager>("Popups");
		// Each popup is an inactive child named after its type under the popup manager. Get<T>
		// reaches it through GetPopup.
		foreach (var type in new[] { typeof(PausePopUp), typeof(RetryScreen), typeof(LevelUpPopUp), typeof(ErrorPopup), typeof(CurrencyConvertPopUp) })
		{
			scene.Inactive(scene.Add(type.Name, Popups.transform, type));
		}
		Texts(scene, Get<LevelUpPopUp>(), "m_levelText", "m_rewardsText");
		Texts(scene, Get<ErrorPopup>(), "m_codeText", "m_messageText");
		var retry = Get<RetryScreen>();
		SceneLoader.Set(retry, "m_bestDistanceTexts", new[] { scene.Add<Text>("Best", retry.transform) });
		SceneLoader.Set(retry, "m_fromZoneText", new[] { scene.Add<Text>("Zone", retry.transform) });
		// Uses the same ID_ key form as the localised strings.
		retry.FromZoneKey = "ID_RETRY_FROM_ZONE";
	}

	// The ships and the shipped remote settings, which the retry price and the results read.
	public static void AddShipsAndSettings(SceneLoader scene)
	{
		// The constructor does not call this, so a test that needs the retry price or the results
		// adds these objects itself before Load.
		ShipManagerTests.AddShipManager(scene);
		SceneLoader.Set(scene.Add<RemoteConfigManager>("RemoteConfig"), "m_defaultSettings", Resources.Load<RemoteConfig.FRRemoteConfigSettings>("FRRemoteConfigSettings"));
	}

	// A component under the parent with a Text child in each of the given fields.
	static T WithTexts<T>(SceneLoader scene, Component parent, params string[] fields) where T : Component
	{
		// Names the new child after its type, then gives it Text children through Texts.
		return Texts(scene, scene.Add<T>(typeof(T).Name, parent.transform), fields);
	}

	static T Texts<T>(SceneLoader scene, T component, params string[] fields) where T : Component
	{
		// Each Text child takes the name of the field it fills, so a test can find it by that
		// name.
		foreach (var field in fields)
		{
			SceneLoader.Set(component, field, scene.Add<Text>(field, component.transform));
		}
		return component;
	}

	public T Get<T>() where T : UIPopup
	{
		return Popups.GetPopup<T>();
	}

	// Wakes the scene with the run screen showing and the game idle.
	public void Load(SceneLoader scene)
	{
		// The scene is woken first. Only then is the game disabled and its level generator
		// cleared, so no run logic moves while the UI is tested.
		scene.Load();
		Game.enabled = false;
		SceneLoader.Set(Game, "m_levelGenerator", null);
		Tracker.ResetForFreshRun();
		// The retry price's icon is left out.
		SceneLoader.Set(Get<RetryScreen>(), "m_currenyIcon", null);
		SceneLoader.Set(Get<RetryScreen>(), "m_currenyIconTV", null);
		// An immediate transition from nothing to the run screen.
		Controller.Transitioner.Transition(UITransitioner.TransitionType.Immediate, null, RunScreen);
		// One 0.02 s step lets the transition take effect before a test acts.
		PlayerLoop.Step(0.02f);
	}
}

// The run's HUD.
public class HudTests : GameTest
{
	[Fact]
	public void PauseOpensThePopupAndResumeCountsDownBeforeTheGameGoesOn()
	{
		var ui = new UIScene(Scene);
		ui.Load(Scene);
		// The listener is added in this test only, so in other tests the pause button does
		// nothing.
		ui.RunScreen.m_pauseButton.onClick.AddListener(ui.RunScreen._OpenPauseScreen);

		ui.RunScreen.m_pauseButton.Press();
		Assert.True(PauseManager.IsPaused);
		Assert.IsType<PausePopUp>(ui.Popups.TopPopUp);
		Run(1f);
		// The popup has been open for 1 s. After 2 s more the game is still paused and input is
		// still shielded. After a further 1.5 s (3.5 s from resume) both are released.
		ui.Get<PausePopUp>()._OnButtonClick_Resume();
		Run(2f);
		Assert.True(PauseManager.IsPaused);
		Assert.True(InputShield.Instance.IsEnabled);

		Run(1.5f);
		Assert.False(PauseManager.IsPaused);
		Assert.False(InputShield.Instance.IsEnabled);
		Assert.True(ui.RunScreen.gameObject.activeSelf);
		Assert.Null(ui.Popups.TopPopUp);
	}

	[Fact]
	public void PauseIsIgnoredWhileAPopupIsTransitioning()
	{
		var ui = new UIScene(Scene);
		ui.Load(Scene);
		// Pause is asked for in the same frame the error popup starts to open. It is refused, and
		// the error popup stays on top.
		ui.Popups.OpenPopup<ErrorPopup>();
		ui.RunScreen._OpenPauseScreen();
		Assert.False(PauseManager.IsPaused);
		Assert.IsType<ErrorPopup>(ui.Popups.TopPopUp);
	}

	[Fact]
	public void APopupClosedWhileItOpensLeavesTheScreenBeneathShowing()
	{
		var ui = new UIScene(Scene);
		ui.Load(Scene);
		ui.Popups.OpenPopup<ErrorPopup>();
		Run(0.1f);
		// The close comes 0.1 s into the open. Half a second later the popup is hidden and the run
		// screen is showing.
		ui.Popups.ClosePopup();
		Run(0.5f);
		Assert.True(ui.RunScreen.gameObject.activeSelf);
		Assert.False(ui.Get<ErrorPopup>().gameObject.activeSelf);
	}

	[Fact]
	public void ADestroyedBetweenZoneBannerNoLongerFollowsTheGameState()
	{
		var banner = Scene.Add("BetweenZones", typeof(Animator), typeof(UIBetweenZoneDisplay));
		Scene.Load();
		Run(0.1f);
		// The banner subscribes on load. Once it is destroyed the delegate becomes null, so it was
		// the only subscriber.
		Assert.NotNull(GameEventManager.Instance.StateChanged);

		Object.Destroy(banner);
		Run(0.1f);
		Assert.Null(GameEventManager.Instance.StateChanged);
	}

	[Fact]
	public void DistanceIsShownWithThousandsAndUnit()
	{
		var builder = new System.Text.StringBuilder();
		// 1234567 becomes "1,234,567m". 3725 s is 1 h, 2 min and 5 s, so it is shown as
		// "01:02:05".
		Utilities.FormatDistanceLong(ref builder, 1234567);
		Assert.Equal("1,234,567m", builder.ToString());
		Assert.Equal("1,005m", Utilities.FormatDistanceWithMeasurement(1005));
		Assert.Equal("01:02:05", Utilities.FormatExpiryTime(3725));
	}
}
