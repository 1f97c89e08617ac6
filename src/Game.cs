using UnityEngine;
using MelriLor.Core;

/// <summary>
/// Runs the game's states. A fresh run resets the run's statistics, builds the level and loads it
/// behind the loading fade; the run starts once the first section has loaded. A crash stops the
/// ship and opens the retry popup; a retry brings the ship back at the start of its section. The
/// hangar and the run each get their lighting and music, and back in the hangar after a run the
/// advertising manager's choice is shown.
/// </summary>
public class Game : MonoBehaviour
{
	public enum GameState
	{
		FreshRun,
		InitialisingRun,
		Run,
		Crash,
		Hangar
	}

	[SerializeField]
	private Ship m_ship;
	[SerializeField]
	private LevelGenerator m_levelGenerator;
	[SerializeField]
	private RunStatTracker m_runStatTracker;
	[SerializeField]
	private RunCamera m_runCamera;
	[SerializeField]
	private RelativeOrigin m_relativeOrigin;
	[SerializeField]
	private Pursuer m_pursuer;
	[SerializeField]
	private GhostManager m_ghostManager;
	[SerializeField]
	private GameState m_startState = GameState.FreshRun;

	private LightingSelector m_lightingSelector;
	private AudioManager m_audio;
	private MarkerManager m_markers;
	private Vector3 m_startPosition;
	private Vector3 m_sectionStartPosition;

	public static Game Instance { get; private set; }

	public GameState State { get; private set; }
	public Ship Ship { get { return m_ship; } }
	public LevelGenerator LevelGenerator { get { return m_levelGenerator; } }
	public RunStatTracker RunStatTracker { get { return m_runStatTracker; } }
	public RunCamera RunCamera { get { return m_runCamera; } }
	public RelativeOrigin RelativeOrigin { get { return m_relativeOrigin; } }
	public Pursuer Pursuer { get { return m_pursuer; } }
	public GhostManager GhostManager { get { return m_ghostManager; } }

	private void Awake()
	{
		Instance = this;
		State = GameState.Hangar;
	}

	private void Start()
	{
		GameEventManager.Instance.EnteredSection += OnEnteredSection;
		m_startPosition = m_ship.BodyTransform.position;
		m_lightingSelector = FindObjectOfType(typeof(LightingSelector)) as LightingSelector;
		m_audio = FindObjectOfType(typeof(AudioManager)) as AudioManager;
		m_markers = FindObjectOfType(typeof(MarkerManager)) as MarkerManager;
		SetState(m_startState);
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void SetState(GameState state)
	{
		GameState previous = State;
		State = state;
		switch (state)
		{
			case GameState.Hangar:
				SetLighting(true);
				if (m_audio != null && m_audio.MusicGroup != null)
				{
					if (m_audio.MusicGroup.CurrentTrackIndex < 0)
					{
						m_audio.MusicGroup.SetDefaultTrack();
					}
					m_audio.MusicGroup.SetMenuMusicSubTrack();
				}
				if (previous == GameState.Crash)
				{
					ShowAfterRunAdvert();
				}
				break;
			case GameState.FreshRun:
				SetLighting(false);
				Singleton<AdvertisingManager>.Instance.OnStartLevel();
				m_runStatTracker.ResetForFreshRun();
				m_pursuer.Reset();
				m_ship.Revive(m_startPosition, 0f);
				m_sectionStartPosition = m_startPosition;
				m_levelGenerator.Reset();
				if (m_markers != null)
				{
					m_markers.Reset();
				}
				m_levelGenerator.BuildLevel();
				Singleton<LevelLoadController>.Instance.StartLoad(false);
				break;
			case GameState.Run:
				UIController.Instance.RunScreen.SetRunState();
				if (m_audio != null && m_audio.MusicGroup != null)
				{
					m_audio.MusicGroup.SetRunSubTrack();
				}
				break;
			case GameState.Crash:
				m_ship.Kill();
				m_runStatTracker.AccumulateDistance();
				m_runStatTracker.OnShipCrashed();
				UIController.Instance.RunScreen.SetCrashState();
				if (m_lightingSelector != null)
				{
					foreach (Camera camera in Camera.allCameras)
					{
						if (camera.name == "DeathCamera")
						{
							m_lightingSelector.MoveSceneObjectToDeathCamera(camera);
						}
					}
				}
				Singleton<PopupManager>.Instance.OpenPopup<RetryScreen>();
				break;
		}

		if (GameEventManager.Instance.StateChanged != null)
		{
			GameEventManager.Instance.StateChanged(state);
		}

		if (state == GameState.FreshRun)
		{
			SetState(GameState.InitialisingRun);
		}
	}

	/// <summary>
	/// The day's lighting: the hangar's (which picks the day's preset) or the run's, with its
	/// colour grading on the run camera.
	/// </summary>
	private void SetLighting(bool hangar)
	{
		if (m_lightingSelector == null)
		{
			return;
		}
		if (hangar)
		{
			m_lightingSelector.SetHangarLighting();
		}
		else
		{
			m_lightingSelector.SetRunLighting();
		}
		m_lightingSelector.ApplyLUTSettingsOnCamera(m_runCamera.Camera);
	}

	/// <summary>
	/// Back in the hangar after a run, the advertising manager chooses what to show: a Kiip reward
	/// when one is due, then its upsell popup or the interstitial.
	/// </summary>
	private void ShowAfterRunAdvert()
	{
		AdvertisingManager ads = Singleton<AdvertisingManager>.Instance;
		if (ads.ShouldShowKiipReward())
		{
			ads.ShowKiipReward();
		}

		PopupManager popups = Singleton<PopupManager>.Instance;
		switch (ads.GetAdType())
		{
			case AdvertisingManager.AdType.InterstitialAd:
				ads.ShowInterstitial();
				break;
			case AdvertisingManager.AdType.RateGameUpsell:
				popups.OpenPopup<RateGameUpsellPopup>();
				break;
			case AdvertisingManager.AdType.FacebookUpsell:
				popups.OpenPopup<FBUpsellPopup>();
				break;
			case AdvertisingManager.AdType.SaleUpsell:
				Profile.PlayerProfile.GameSettings.LastTimeSaleUpsellWasSeen = Profile.PlayerProfile.GameStatistics.TotalPlayTime;
				Profile.PlayerProfile.Save();
				popups.OpenPopup<StoreUpsellPopUp>();
				break;
			case AdvertisingManager.AdType.SaleGiftUpsell:
				popups.OpenPopup<SaleGiftUpsellPopup>();
				break;
			case AdvertisingManager.AdType.PushNotificationUpsell:
				popups.OpenPopup<PushUpsellPopup>();
				break;
			case AdvertisingManager.AdType.OneTimeOfferUpsell:
				popups.OpenPopup<OneTimeOfferUpsellPopup>();
				break;
			case AdvertisingManager.AdType.AcceleratorUpsell:
				popups.OpenPopup<AcceleratorPackUpsellPopup>();
				break;
			case AdvertisingManager.AdType.IOSUpsell:
				popups.OpenPopup<IOSUpsellPopup>();
				break;
		}
	}

	/// <summary>
	/// A retry starts where the section was entered, in the middle column.
	/// </summary>
	private void OnEnteredSection(float sectionLength)
	{
		m_sectionStartPosition = m_ship.BodyTransform.position;
		m_sectionStartPosition.x = 0f;
	}

	/// <summary>
	/// The tile manager finishes a load once its tiles are in; a retry loads no tiles, so the ship
	/// is brought back and the load finished here once the fade allows it.
	/// </summary>
	private void Update()
	{
		LevelLoadController loader = Singleton<LevelLoadController>.Instance;
		if (State == GameState.Crash && loader.LoadingRequired && loader.LoadingAllowed && !loader.FinishedLoading)
		{
			m_levelGenerator.ResetForRetry();
			m_ship.Revive(m_sectionStartPosition, m_ship.Transmission.CruisingGear.MaxVelocityZ);
			m_runStatTracker.ResetForRetry();
			m_pursuer.ResetForRetry();
			if (GameEventManager.Instance.RunRetry != null)
			{
				GameEventManager.Instance.RunRetry();
			}
			loader.FinishLoad();
		}

		if ((State == GameState.InitialisingRun || State == GameState.Crash) && !m_ship.IsDead && m_levelGenerator.HasLoadedFirstSection)
		{
			SetState(GameState.Run);
		}
		else if (State == GameState.Run)
		{
			m_runStatTracker.UpdateDistanceTravelled(m_ship.Velocity.z * Time.deltaTime);
		}
	}
}
