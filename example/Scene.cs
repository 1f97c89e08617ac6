// Builds the scene's objects in code, as Unity would from the saved scene, with their serialized fields:
// the persistent managers, the run (game, level, ship, pursuer, camera) and the UI root with its screens
// and popups. Buttons are wired to their handlers as the scene wires them, so a press by handler name
// (SceneLoader.Press) reaches the game's code as a player's tap would.
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public partial class Scene
{
	readonly SceneLoader m_loader = new SceneLoader();

	public Game Game;
	public Ship Ship;
	public LevelGenerator Generator;
	public RunStatTracker Tracker;
	public Pursuer Pursuer;
	public UIController UI;
	public PopupManager Popups;
	UnityEngine.Events.UnityEvent m_sectionEnd;

	public Scene(int seed)
	{
		AddPersistentObjects(seed);
		AddRun();
		AddUI();
		AddEconomy();
		AddGarage();
		AddWorld();
		AddOnline();
	}

	// The other parts of the scene, in the other Scene*.cs files.
	partial void AddEconomy();
	partial void AddGarage();
	partial void AddWorld();
	partial void AddOnline();
	partial void AfterLoad();
	// Lines the other parts print each second, after the run's line, and as a screen opens, after its line.
	partial void Report(List<string> lines);
	partial void ReportScreen(string screen, List<string> lines);

	public List<string> ReportLines()
	{
		var lines = new List<string>();
		Report(lines);
		return lines;
	}

	public List<string> ScreenLines()
	{
		var lines = new List<string>();
		ReportScreen(TopScreen(), lines);
		return lines;
	}

	public void Load()
	{
		m_loader.Load();
		// The scene is saved showing the garage.
		UI.Transitioner.Transition(UITransitioner.TransitionType.Immediate, null, UI.GarageScreen);
		AfterLoad();
	}

	void AddPersistentObjects(int seed)
	{
		// First, as the advertising manager's Awake reads whether the device is a TV.
		m_loader.Add<TVDetector>("TVDetector");
		var persistent = m_loader.Add("PersistentObjects", typeof(MapSeedManager), typeof(MelriLor.PCubed.PCubedManager), typeof(FRPCubedManager),
			typeof(OnlineState), typeof(LeaderboardManager), typeof(InboxManager), typeof(RemoteConfigManager), typeof(MelriLor.Core.CloudSaveManager),
			typeof(ShipManager), typeof(PerkManager), typeof(DailyMissionManager), typeof(PurchaseManager),
			typeof(AdvertisingManager), typeof(TapjoyManager), typeof(SaleManager), typeof(PremiumManager),
			typeof(UnityEngine.EventSystems.EventSystem));
		// The shard a tile's coin can be swapped for: a trigger the ship's collider enters.
		var shard = SceneLoader.Prefab("PremiumPickUp", typeof(PremiumPickUp), typeof(BoxCollider));
		shard.GetComponent<BoxCollider>().isTrigger = true;
		shard.GetComponent<BoxCollider>().size = new Vector3(10f, 10f, 10f);
		persistent.GetComponent<PremiumManager>().PremiumPickupPrefab = shard;
		SceneLoader.Set(persistent.GetComponent<MapSeedManager>(), "m_seed", seed);
		SceneLoader.Set(persistent.GetComponent<ShipManager>(), "m_shipData", new List<ShipModelData>(Resources.LoadAll<ShipModelData>("Ships")));
		SceneLoader.Set(persistent.GetComponent<ShipManager>(), "m_modManager", persistent.AddComponent<ShipModifierManager>());
		SceneLoader.Set(persistent.GetComponent<RemoteConfigManager>(), "m_defaultSettings", Resources.Load<RemoteConfig.FRRemoteConfigSettings>("FRRemoteConfigSettings"));

		var audio = m_loader.Add<AudioManager>("AudioManager");
		audio.Library = Resources.Load<AudioLibrary>("Audio/AudioLibrary");
		audio.Mixer = new UnityEngine.Audio.AudioMixer();
		audio.NumberOfSFXChannels = 16;
		audio.NumberOfMusicChannels = 2;
		m_loader.Add<FRAudioLibrary>("FRAudioLibrary");
		var music = m_loader.Add<MusicTrackSelector>("Music");
		music.MusicTrackPaths = new[]
		{
			new MusicTrackSelector.MusicTrack { Path = "Music/Group1", BPM = 120 },
			new MusicTrackSelector.MusicTrack { Path = "Music/Group2", BPM = 128 }
		};
		audio.MusicGroup = music;
		var beats = m_loader.Add("MusicSwitcher", typeof(MusicSwitcher), typeof(BeatSynchronizer), typeof(BeatCounter), typeof(BeatObserver));
		var observer = beats.GetComponent<BeatObserver>();
		SceneLoader.Set(beats.GetComponent<MusicSwitcher>(), "m_beatObserver", observer);
		beats.GetComponent<BeatCounter>().observers = new[] { observer };
		beats.GetComponent<BeatCounter>().synchronizer = beats.GetComponent<BeatSynchronizer>();
		audio.MusicSwitcher = beats.GetComponent<MusicSwitcher>();
	}

	void AddRun()
	{
		Game = m_loader.Add("Game", typeof(Game), typeof(GhostManager)).GetComponent<Game>();
		Tracker = m_loader.Add<RunStatTracker>("RunStatTracker");
		m_loader.Add<CoinManager>("CoinManager");
		SceneLoader.Set(Game, "m_runStatTracker", Tracker);
		SceneLoader.Set(Game, "m_ghostManager", Game.GetComponent<GhostManager>());
		SceneLoader.Set(Game, "m_startState", Game.GameState.Hangar);

		// The level: its generator with the tile parent, the side wrap triggers and the end-of-section trigger.
		Generator = m_loader.Add<LevelGenerator>("LevelGenerator");
		var tiles = m_loader.Add("Tiles");
		var wrapper = m_loader.Add<TileWrapper>("TileWrapper", Generator.transform);
		foreach (var side in new[] { TileWrapTrigger.WrapSide.LEFT, TileWrapTrigger.WrapSide.RIGHT })
		{
			var trigger = m_loader.Add("Wrap" + side, wrapper.transform, typeof(BoxCollider), typeof(TileWrapTrigger));
			SceneLoader.Set(trigger.GetComponent<TileWrapTrigger>(), "m_side", side);
			trigger.GetComponent<BoxCollider>().isTrigger = true;
			trigger.GetComponent<BoxCollider>().size = new Vector3(10f, 200f, 100000f);
			trigger.transform.localPosition = new Vector3(side == TileWrapTrigger.WrapSide.LEFT ? -LevelGenerator.TILE_SIZE : LevelGenerator.TILE_SIZE, 0f, 0f);
		}
		var endSection = m_loader.Add("EndSectionTrigger", typeof(BoxCollider), typeof(ShipTriggerRegion));
		endSection.layer = LayerMask.NameToLayer("ShipTriggerRegion");
		endSection.GetComponent<BoxCollider>().isTrigger = true;
		endSection.GetComponent<BoxCollider>().size = new Vector3(100000f, 1000f, 10f);
		endSection.transform.position = new Vector3(0f, 0f, 1e6f);
		m_sectionEnd = (UnityEngine.Events.UnityEvent)SceneLoader.Get(endSection.GetComponent<ShipTriggerRegion>(), "m_triggerEnterEvent");
		SceneLoader.Wire(m_sectionEnd, Generator.SectionEnded);
		SceneLoader.Set(Generator, "m_levelSchema", Resources.Load<LevelSchema>("Level/LevelSchema"));
		SceneLoader.Set(Generator, "m_tileParent", tiles);
		SceneLoader.Set(Generator, "m_tileWrapper", wrapper);
		SceneLoader.Set(Generator, "m_endSectionTrigger", endSection);
		SceneLoader.Set(Generator, "m_doodadParent", m_loader.Add("Doodads"));
		SceneLoader.Set(Game, "m_levelGenerator", Generator);

		// The ship: input, movement, booster, transmission with its gears, effects, boost trail, engine sounds,
		// animation event triggers and the floater (its rigidbody moved by the ship, as the collider's is); its
		// collider is on the "Ship" layer.
		var ship = m_loader.Add("Ship", typeof(Ship), typeof(ShipInput), typeof(ShipMovement), typeof(ShipBooster),
			typeof(ShipTransmission), typeof(ShipEffects), typeof(BoostTrail), typeof(ShipEngineSounds), typeof(ShipEventTriggers), typeof(FloaterOffsetFromLayer));
		ship.GetComponent<Rigidbody>().isKinematic = true;
		SceneLoader.Set(ship.GetComponent<BoostTrail>(), "m_boostParticles", new[] { m_loader.Add<ParticleSystem>("BoostParticles", ship.transform) });
		Ship = ship.GetComponent<Ship>();
		SceneLoader.Set(Ship, "m_bodyTransform", ship.transform);
		var boostGear = new ShipGear { MaxVelocityZ = 600f };
		SceneLoader.Set(boostGear, "m_requiresBoosting", true);
		SceneLoader.Set(ship.GetComponent<ShipTransmission>(), "m_gears", new List<ShipGear> { new ShipGear { MaxVelocityZ = 200f }, new ShipGear { MaxVelocityZ = 400f }, boostGear });
		ship.GetComponent<ShipTransmission>().m_cruisingGearIndex = 1;
		SceneLoader.Set(ship.GetComponent<ShipEffects>(), "Slipstream", m_loader.Add<SlipstreamEffect>("Slipstream", ship.transform));
		ship.GetComponent<ShipEffects>().LeftSparks = new[] { m_loader.Add<ParticleSystem>("LeftSparks", ship.transform) };
		ship.GetComponent<ShipEffects>().RightSparks = new[] { m_loader.Add<ParticleSystem>("RightSparks", ship.transform) };
		var collider = m_loader.Add("ShipCollider", ship.transform, typeof(BoxCollider), typeof(Rigidbody), typeof(ShipCollider));
		collider.layer = LayerMask.NameToLayer("Ship");
		collider.tag = "PlayerCollider";
		collider.GetComponent<BoxCollider>().size = new Vector3(4f, 2f, 6f);
		collider.GetComponent<Rigidbody>().isKinematic = true;
		SceneLoader.Set(Game, "m_ship", Ship);

		// The chase camera with its overlays and its field of view following the speed, after the ship (it
		// follows the ship from Awake).
		var camera = m_loader.Add("MainCamera", typeof(Camera), typeof(FRPostEffectsOverlays), typeof(CameraFlash), typeof(RunCamera), typeof(CameraFOVMotion));
		camera.tag = "MainCamera";
		SceneLoader.Set(camera.GetComponent<RunCamera>(), "m_camera", camera.GetComponent<Camera>());
		SceneLoader.Set(camera.GetComponent<RunCamera>(), "m_positionOffset", new Vector3(0f, 5f, -20f));
		SceneLoader.Set(Game, "m_runCamera", camera.GetComponent<RunCamera>());

		// The pursuer's ion cannon hangs from the relative origin, which follows the ship.
		var origin = m_loader.Add<RelativeOrigin>("RelativeOrigin");
		SceneLoader.Set(origin, "m_cannon", m_loader.Add<IonCannon>("IonCannon", origin.transform));
		SceneLoader.Set(Game, "m_relativeOrigin", origin);
		var pursuer = m_loader.Add("Pursuer", typeof(PursuerWeapon), typeof(Pursuer));
		Pursuer = pursuer.GetComponent<Pursuer>();
		SceneLoader.Set(Pursuer, "m_weapon", pursuer.GetComponent<PursuerWeapon>());
		SceneLoader.Set(Pursuer, "m_secondsTillShoot", 20f);
		SceneLoader.Set(Pursuer, "m_baseGear", 1);
		SceneLoader.Set(Pursuer, "m_startPosition", 0.3f);
		SceneLoader.Set(Pursuer, "m_belowBaseTimeMultiplier", AnimationCurve.Linear(0f, 2f, 1f, 0f));
		SceneLoader.Set(Pursuer, "m_aboveBaseTimeMultiplier", AnimationCurve.Linear(0f, 0f, 1f, -1f));
		SceneLoader.Set(Pursuer, "m_speedOverRunTime", AnimationCurve.Linear(0f, 1f, 300f, 2f));
		// A lock-on lasts 1.5 s; boosting for 1 s of it evades the laser.
		SceneLoader.Set(Pursuer, "m_stabilityOverRunTime", AnimationCurve.Constant(0f, 300f, 1f));
		SceneLoader.Set(Pursuer, "m_lockDurationOverRunTime", AnimationCurve.Constant(0f, 300f, 1.5f));
		SceneLoader.Set(Game, "m_pursuer", Pursuer);

		var loader = m_loader.Add<LevelLoadController>("LevelLoadController");
		SceneLoader.Set(loader, "m_player", ship);
		SceneLoader.Set(loader, "m_pursuer", pursuer);
		SceneLoader.Set(loader, "m_levelTiles", tiles);
		SceneLoader.Set(loader, "m_fadeInDuration", 0.5f);
		SceneLoader.Set(loader, "m_fadeOutDuration", 0.5f);

		// The pursuer disable zone that each section's tiles hold, from just ahead of where the ship begins a
		// section (or a retry) to past where it reappears after a section's end; it follows the ship sideways.
		// The ship's collider leaving it turns the pursuer's following back on and fades the HUD in.
		var disable = m_loader.Add("PursuerDisableZone", tiles.transform, typeof(BoxCollider), typeof(FollowTarget), typeof(PursuerDisable));
		disable.GetComponent<BoxCollider>().isTrigger = true;
		disable.GetComponent<BoxCollider>().size = new Vector3(100f, 100f, 800f);
		disable.transform.position = new Vector3(0f, 0f, 500f);
		SceneLoader.Set(disable.GetComponent<FollowTarget>(), "m_followZ", false);

		var markers = m_loader.Add<MarkerManager>("MarkerManager");
		markers.m_sectionEndMarkerPrefab = SceneLoader.Prefab("SectionEndMarker", typeof(SectionEndMarker));
		markers.m_greatestDistanceTraveledMarkerPrefab = SceneLoader.Prefab("BestDistanceMarker", typeof(BestDistanceMarker));
		markers.m_previousDistanceTraveledMarkerPrefab = SceneLoader.Prefab("LastDeathMarker", typeof(LastDeathMarker));
		markers.m_otherPlayerDistanceTraveledMarkerPrefab = SceneLoader.Prefab("OtherPlayerMarker", typeof(OtherPlayerMarker));
	}

	void AddUI()
	{
		UI = m_loader.Add("UIRoot", typeof(UIController), typeof(UITransitioner), typeof(Animator)).GetComponent<UIController>();
		UI.tag = "UIRoot";
		SceneLoader.Set(UI, "m_transitioner", UI.GetComponent<UITransitioner>());

		var runScreen = Screen<RunScreen>("RunScreen");
		var countdown = m_loader.Add("Countdown", runScreen.transform, typeof(Animator), typeof(UIPauseCountdown));
		SceneLoader.Set(countdown.GetComponent<UIPauseCountdown>(), "m_runScreen", runScreen);
		m_loader.Inactive(countdown);
		SceneLoader.Set(runScreen, "m_pauseCountdownAnimator", countdown.GetComponent<Animator>());
		SceneLoader.Set(runScreen, "m_perkShelf", m_loader.Add("Perks", runScreen.transform, typeof(PerkShelf), typeof(Canvas)).GetComponent<PerkShelf>());
		runScreen.m_pauseButton = Buttons(runScreen)["_OpenPauseScreen"];
		// The end of a section also shows the between-zone banner and fades the HUD out.
		SceneLoader.Wire(m_sectionEnd, runScreen.TriggerBetweenZones);
		SceneLoader.Wire(m_sectionEnd, runScreen.FadeOutHUD);
		SceneLoader.Set(UI, "m_runScreen", runScreen);

		var results = Screen<ResultsScreen>("ResultsScreen", typeof(Animator), typeof(Canvas), typeof(ResultsScreenFlow));
		var resultButtons = Buttons(results);
		SceneLoader.Set(results, "ForwardButton", resultButtons["_OnButtonClick_TransitionToNext"]);
		SceneLoader.Set(results, "SkipButton", resultButtons["_OnButtonClick_Skip"]);
		results.m_distancePhase = WithTexts<ResultsDistancePhase>(results, "m_countText", "m_greatestDistanceText");
		results.m_currencyPhase = WithTexts<ResultsCurrencyPhase>(results, "m_countText");
		results.m_currencyShardPhase = WithTexts<ResultsCurrencyShardPhase>(results, "m_countText");
		results.m_nextUnlockPhase = WithTexts<ResultsNextUnlockPhase>(results, "m_levelText", "m_rewardsText");
		SceneLoader.Set(UI, "m_resultsScreen", results);
		var garage = Screen<GarageScreen>("GarageScreen");
		Buttons(garage);
		SceneLoader.Set(UI, "m_garageScreen", garage);
		var leaderboard = Screen<LeaderBoardScreen>("LeaderBoardScreen");
		Buttons(leaderboard);
		SceneLoader.Set(UI, "m_leaderBoardScreen", leaderboard);

		var hud = m_loader.Add<GarageHUD>("HUD", UI.transform);
		SceneLoader.Set(hud, "m_experienceBar", m_loader.Add<UIExperienceBar>("XP", hud.transform));
		SceneLoader.Set(hud, "m_currencyDisplay", m_loader.Add<UIGarageCurrencyDisplay>("Currency", hud.transform));
		SceneLoader.Set(UI, "m_hud", hud);
		var overlay = m_loader.Add<UIOverlay>("Overlay", UI.transform);
		var banner = m_loader.Add("BetweenZones", overlay.transform, typeof(Animator), typeof(UIBetweenZoneDisplay)).GetComponent<UIBetweenZoneDisplay>();
		Parts(banner, banner.transform, "ZoneNumber", "ZoneTitle", "ZoneSubtitle", "CurrentDistance", "BestDistance", "m_distanceSlider", "m_bestDistanceInfo");
		Parts(banner, m_loader.Add("Shards", banner.transform).transform, "ShardCounter");
		SceneLoader.Set(overlay, "m_betweenZoneDisplay", banner);
		SceneLoader.Set(UI, "m_overlay", overlay);

		m_loader.Add<InputShield>("InputShield", UI.transform);
		Popups = m_loader.Add<PopupManager>("Popups", UI.transform);
		foreach (var type in new[] { typeof(PausePopUp), typeof(RetryScreen), typeof(LevelUpPopUp), typeof(ErrorPopup), typeof(CurrencyConvertPopUp) })
		{
			var popup = m_loader.Add(type.Name, Popups.transform, type);
			m_loader.Inactive(popup);
			if (type != typeof(RetryScreen)) Buttons(popup.GetComponent(type));
		}
		var retry = Popups.GetComponentInChildren<RetryScreen>(true);
		var retryButtons = Buttons(retry);
		SceneLoader.Set(retry, "m_retryButton", retryButtons["_OnButtonClick_RestartRun"]);
		SceneLoader.Set(retry, "m_watchVideoButton", retryButtons["_OnButtonClick_WatchVideo"]);
		SceneLoader.Set(retry, "m_backButton", retryButtons["_OnButtonClick_TransitionToResults"]);
		SceneLoader.Set(retry, "m_bestDistanceTexts", new[] { m_loader.Add<Text>("Best", retry.transform) });
		SceneLoader.Set(retry, "m_fromZoneText", new[] { m_loader.Add<Text>("Zone", retry.transform) });
		SceneLoader.Set(retry, "m_currenyIcon", Icon(retry.transform));
		SceneLoader.Set(retry, "m_currenyIconTV", Icon(retry.transform));
		SceneLoader.Set(retry, "m_retryPrice", new PowerUpData.PowerUpUpgradeCost { Type = CostType.Premium, CostAmount = 5 });
		retry.FromZoneKey = "ID_RETRY_FROM_ZONE";
		retry.PreviousBestKey = "ID_RETRY_PREVIOUS_BEST";
		retry.BestKey = "ID_RETRY_BEST";
		WithTexts(Popups.GetComponentInChildren<LevelUpPopUp>(true), "m_levelText", "m_rewardsText");
		WithTexts(Popups.GetComponentInChildren<ErrorPopup>(true), "m_codeText", "m_messageText");
	}

	// A currency icon as the game's prefab makes it: its 3D models, one per currency (blank art).
	CurrencyIconModel Icon(Transform parent) { return Icon(m_loader, parent); }

	public static CurrencyIconModel Icon(SceneLoader loader, Transform parent)
	{
		var icon = loader.Add<CurrencyIconModel>("CurrencyIcon", parent);
		var models = SceneLoader.Prefab("CurrencyIconModels", typeof(CurrencyIconModels)).GetComponent<CurrencyIconModels>();
		models.Coin = SceneLoader.Prefab("Coin");
		models.Premium = SceneLoader.Prefab("Premium");
		models.Token = SceneLoader.Prefab("Token");
		SceneLoader.Set(icon, "m_currencyIconSpritesPrefab", models.gameObject);
		return icon;
	}

	// A screen under the UI root, hidden until the game shows it.
	T Screen<T>(string name, params System.Type[] others) where T : Component
	{
		var types = new List<System.Type> { typeof(T) };
		types.AddRange(others);
		var screen = m_loader.Add(name, UI.transform, types.ToArray()).GetComponent<T>();
		m_loader.Inactive(screen.gameObject);
		return screen;
	}

	// The on-screen buttons of a screen: one for each of its button handlers (the public "_" methods),
	// wired as the scene wires them.
	Dictionary<string, Button> Buttons(Component screen)
	{
		var buttons = new Dictionary<string, Button>();
		foreach (var method in screen.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
		{
			if (!method.Name.StartsWith("_") || method.GetParameters().Length != 0) continue;
			var button = m_loader.Add<Button>(method.Name, screen.transform);
			SceneLoader.Wire(button.onClick, (UnityEngine.Events.UnityAction)System.Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), screen, method));
			buttons[method.Name] = button;
		}
		return buttons;
	}

	T WithTexts<T>(Component parent, params string[] fields) where T : Component
	{
		return WithTexts(m_loader.Add<T>(typeof(T).Name, parent.transform), fields);
	}

	T WithTexts<T>(T component, params string[] fields) where T : Component
	{
		foreach (var field in fields) SceneLoader.Set(component, field, m_loader.Add<Text>(field, component.transform));
		return component;
	}

	// What the game shows: its state, the run's distance, section and set, gear, speed and the camera's field
	// of view, boost, coins and the pursuer's timer, the screen or popup on top, the letterbox and the
	// pursuer HUD's alpha.
	public string Describe()
	{
		var set = Game.State == Game.GameState.Hangar ? null : Generator.ActiveSetMetaData;
		return string.Format(CultureInfo.InvariantCulture,
			"{0,-15} distance {1,6}m  section {2} ({3})  gear {4}  speed {5,5:0.0}  fov {10:0}  boost {6,3:0}%  coins {7}  pursuer {8,3:0}%  screen {9}  letterbox {11}  pursuer HUD {12,3:0}%",
			Game.State, Tracker.DistanceTravelled, Generator.CurrentSection, set != null ? Data.Database.Instance.GetData<Data.StringTableData>().Translate(set.Name) : "-",
			Ship.Transmission.GearIndex, Ship.Velocity.z, Ship.Booster.EnergyRatio * 100f,
			(int)Tracker.SoftCurrencyAccumulated, Pursuer.TimeRatio * 100f, TopScreen(), Game.RunCamera.Camera.fieldOfView,
			CinematicLetterbox.Instance.IsLetterBoxOn ? "on" : "off", UI.RunScreen.PursuerHUD.Alpha * 100f);
	}

	// The online state: the logged-in user, some of the settings applied from the remote config, and the
	// player's rank on the leaderboard.
	public string OnlineStatus()
	{
		var user = MelriLor.PCubed.CoreObjectManager.ServiceManager.GetService<MelriLor.PCubed.Services.UserService>().CurrentUser;
		var settings = RemoteConfigManager.Instance.Settings;
		var leaderboard = LeaderboardManager.Instance;
		return string.Format(CultureInfo.InvariantCulture, "online: {0}  config: video reward {1}, coins per shard {2}, interstitial every {3}s  rank {4}",
			FRPCubedManager.Instance.LoggedIn && user != null ? "logged in as user " + user.PCubedID + " (" + user.PrimaryAuthService.Type + ")" : "not logged in",
			settings.VideoAdRewardValue, settings.SoftValueComparedToHard, settings.MinPlayTimeBetweenInterstitialAds,
			leaderboard.PlayersRank > 0 ? "#" + leaderboard.PlayersRank + " with " + leaderboard.PlayersScore + "m" : "-");
	}

	// The between-zone banner while it plays: its zone and title.
	public string Banner()
	{
		var banner = UI.Overlay.BetweenZoneDisplay;
		return banner.GetComponent<Animator>().GetBool("Play") ? banner.ZoneNumber.text + ": " + banner.ZoneTitle.text : null;
	}

	// The popup on top, or else the screen showing.
	public string TopScreen()
	{
		var top = Popups.TopPopUp != null ? (Component)Popups.TopPopUp : (Component)Popups.CurrentUIScreen;
		return top != null ? top.GetType().Name : "-";
	}

	// The profile's totals, the ship and skin flown and the ships owned with their skins.
	public string Totals()
	{
		var ships = ShipManager.Instance;
		var owned = new List<string>();
		foreach (var ship in ships.Ships)
			if (ship.Unlocked) owned.Add(ship.Type + " (" + string.Join(" ", ship.Skins.FindAll(s => s.Unlocked).ConvertAll(s => s.Type.ToString())) + ")");
		return string.Format(CultureInfo.InvariantCulture, "profile: best {0}m  games {1}  coins {2}  shards {3}  level {4} ({5} XP)  flying {6}/{7}  owned {8}",
			Profile.PlayerProfile.GameStatistics.GreatestDistance, Profile.PlayerProfile.GameStatistics.GameCount,
			Profile.PlayerProfile.SoftCurrency.Current, Profile.PlayerProfile.HardCurrency.Current,
			Profile.PlayerProfile.Experience.CurrentLevel, Profile.PlayerProfile.Experience.Experience,
			ships.CurrentShip.Type, ships.CurrentShip.CurrentSkin.Type, string.Join(", ", owned));
	}
}
