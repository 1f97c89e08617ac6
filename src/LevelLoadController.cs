/*
 * Runs a fade-covered load in stages driven by Update flags. StartLoad or StartRetry pushes
 * overlay settings and ramps the overlay up. At full cover, the between-levels case calls
 * SectionEndedScreenClear and the retry case fires the UI "Next" trigger. On the next frame it
 * deactivates the player, pursuer and tiles, unloads unused assets and sets LoadingAllowed.
 * FinishLoad then reactivates them and starts the fade-out, whose end pops the overlay settings
 * and reports completion.
 */
using UnityEngine;
using MelriLor.Core;

public class LevelLoadController : Singleton<LevelLoadController>
{

	public bool LoadingRequired{ get; set; }
	public bool LoadingAllowed{ get; set; }
	public bool FinishedLoading{ get; set; }

	[SerializeField]
	private GameObject   m_player;
    [SerializeField]
	private GameObject   m_pursuer;
	[SerializeField]
    private GameObject   m_levelTiles;

	private FRPostEffectsOverlays	m_postOverlays;
	private FRPostEffectsOverlays	m_deathSequenceOverlay;

	[SerializeField]
	private float 		m_fadeInDuration;
	[SerializeField]
	private float		m_fadeOutDuration;

	private float		m_timer;

    private bool		m_fadingIn;
	private bool		m_fadingOut;
	/// <summary>
	/// Set at the end of the fade-in and handled on the following Update, so the covered frame
	/// draws before objects are deactivated.
	/// </summary>
	private bool		m_kickOffLoading;
    /// <summary>
    /// When true, the fade-in end calls SectionEndedScreenClear, and the fade-out end skips
    /// starting screen recording.
    /// </summary>
    private bool        m_betweenLevels;
	private bool		m_isRetry;

	private FRScreenOverlaySettings		m_preSettings;
	
	private void Start()
	{
		LoadingAllowed = false;
		FinishedLoading = false;
		m_postOverlays = Camera.main.GetComponent<FRPostEffectsOverlays>();
		
		m_deathSequenceOverlay = null;
	}

	private void Update()
	{
		if( m_kickOffLoading == true )
		{
			m_kickOffLoading = false;
			SetObjectsActive( false );
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
			LoadingAllowed = true;
		}
		
		if( m_fadingIn == true )
		{
			m_timer += Time.deltaTime;
		
			if( m_timer < m_fadeInDuration )
			{
				// Intensity rises from 0 to 2: with a 0.5 s fade, 0.25 s gives 1.0.
				m_postOverlays.m_screenOverlay.intensity = ( m_timer / m_fadeInDuration ) * 2.0f;
				
				if( m_deathSequenceOverlay )
				{
					m_deathSequenceOverlay.m_screenOverlay.intensity = ( m_timer / m_fadeInDuration ) * 2.0f;	
				}
			}
			else
			{
				m_postOverlays.m_screenOverlay.intensity = 2f;

				if( m_deathSequenceOverlay )
				{
					m_deathSequenceOverlay.m_screenOverlay.intensity = 2f;	
				}
				if( m_betweenLevels == true )
				{
					Game.Instance.LevelGenerator.SectionEndedScreenClear();
				}
				
				if( m_isRetry == true )
				{
					UIController.Instance.SetTrigger( "Next" );
				}
				
				m_kickOffLoading = true;
				m_fadingIn = false;
			}
		}

		if( m_fadingOut == true )
		{
			m_timer += Time.deltaTime;
			
			if( m_timer < m_fadeOutDuration )
			{
				// Intensity falls from 2 to 0 over m_fadeOutDuration, replacing the 1 set by
				// FinishLoad on the first frame.
				m_postOverlays.m_screenOverlay.intensity = ( 1f - ( m_timer / m_fadeOutDuration ) ) * 2.0f;
				
				if( m_deathSequenceOverlay )
				{
					m_deathSequenceOverlay.m_screenOverlay.intensity = ( 1f - ( m_timer / m_fadeOutDuration ) ) * 2.0f;	
				}
			}
			else
			{
				// Clears the load flags so HasLoadedFirstSection falls back to true through
				// LoadingRequired being false.
				LoadingAllowed = false;
				m_fadingOut = false;
				FinishedLoading = false;
                DisableScreenFlash();
				Game.Instance.LevelGenerator.LoadComplete();
				UIController.Instance.Overlay.BetweenZoneDisplay.Stop();
				if( m_betweenLevels == false )
				{
					Singleton<ScreenRecorder>.Instance.StartRecording();
				}
				
				if( GameEventManager.Instance.LevelLoaderFadingComplete != null )
				{
					GameEventManager.Instance.LevelLoaderFadingComplete();
				}
			}
		}
	}

	private void EnableScreenFlash()	
    {
		// Paired with PopSettings in DisableScreenFlash at the end of the fade-out.
		m_postOverlays.PushSettings();
		m_postOverlays.m_screenOverlay.blendMode = FRScreenOverlaySettings.OverlayBlendMode.Additive;
		
		if( m_deathSequenceOverlay )
		{
			m_deathSequenceOverlay.PushSettings();
			m_deathSequenceOverlay.m_screenOverlay.blendMode = FRScreenOverlaySettings.OverlayBlendMode.Additive;
		}
	}

	private void DisableScreenFlash()
	{
		m_postOverlays.PopSettings();
		
		if( m_deathSequenceOverlay )
		{
			m_deathSequenceOverlay.PopSettings();				
		}
	}
	
	public void StartRetry()
	{
		m_timer = 0f;
		LoadingAllowed = false;
		m_fadingIn = true;
		LoadingRequired = true;
		m_isRetry = true;
		m_betweenLevels = false;
		
		foreach( Camera cam in Camera.allCameras )
		{
			// The death overlay is looked up only here; StartLoad keeps whatever overlay was last
			// found.
			if( cam.name == "DeathCamera" )
			{
				m_deathSequenceOverlay = cam.GetComponent<FRPostEffectsOverlays>();	
			}
		}
		
		EnableScreenFlash();
        // Calling Update directly applies the first fade step at once; with a zero fade-in
        // duration the fade-in completes inside this call.
        Update();

		UIController.Instance.Overlay.HideOverlay();
	}

    public void StartLoad( bool betweenLevels )
    {
        m_timer = 0;
        LoadingAllowed = false;
        m_fadingIn = true;
        LoadingRequired = true;
        m_betweenLevels = betweenLevels;
        m_isRetry = false;
        EnableScreenFlash();
		UIController.Instance.Overlay.HideOverlay();
        Update();
    }
	
	public void FinishLoad()
	{
        SetObjectsActive( true );
		m_timer = 0;
		m_fadingOut = true;
		// While LoadingRequired is true, HasLoadedFirstSection reads this flag.
		FinishedLoading = true;
		LoadingRequired = false;
		m_postOverlays.m_screenOverlay.intensity = 1;
		UIController.Instance.Overlay.ShowOverlay();
	}

    private void SetObjectsActive( bool activeState )
    {
        m_player.SetActive( activeState );
		// The pursuer is left alone while ghost review mode is on.
		if( !Game.Instance.GhostManager || Game.Instance.GhostManager.DebugGhostReviewMode == false )
        {
			m_pursuer.SetActive( activeState );
		}
        m_levelTiles.SetActive( activeState );
    }
}
