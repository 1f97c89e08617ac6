/*
 * Runs the in-run HUD. Each frame it shows the distance travelled, and its state methods show or
 * hide the pause button, perk shelf, pursuer HUD, letterbox and force-touch bar for the run, crash
 * and fade phases. Pausing opens a popup and toggles PauseManager. Resuming goes through
 * StartCountdown, which sets m_isCountingDown, raises the input shield and plays the countdown
 * animator, then OnCountdownOver calls Resume, which toggles pause back and clears the flag. The
 * force-touch bar is shown only after FadeInHUD enables it and is placed at the touch point, then
 * clamped inside the canvas.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class RunScreen : UIScreen
{
    #region Inspector Attributes

    [SerializeField]
    private PursuerHUD m_pursuerHUD;
    [SerializeField]
    private PerkShelf m_perkShelf;
    [SerializeField]
    private Text m_distanceText;
    [SerializeField]
    public Button m_pauseButton;
    [SerializeField]
    private Animator m_missionAnimator;
    [SerializeField]
    private Text m_missionDescription;
    [SerializeField]
    private Animator m_pauseCountdownAnimator;
    [SerializeField]
    private Transform m_forceTouchBar;
    /// <summary>
    /// ShowForceTouchBar maps its 0–1 percent into the fill range from this minimum to
    /// m_forceTouchBarMaxAmount.
    /// </summary>
    [SerializeField]
    private float m_forceTouchBarMinAmount = 0.23f;
    [SerializeField]
    private float m_forceTouchBarMaxAmount = 0.77f;
    [SerializeField]
    private Image m_forceTouchBarFillAmount;
    [SerializeField]
    private float m_forceTouchBarOffsetAboveTouch;
    /// <summary>
    /// Its min is added to the lower clamp bound and its max is subtracted from the upper bound.
    /// </summary>
    [SerializeField]
    private Rect m_forceTouchBarOffsetForScreenClamp = new Rect();
    [SerializeField]
    private List<RectTransform> m_tvAdjustedRects = new List<RectTransform>();

    #endregion
    #region Work Area

    /// <summary>
    /// Reused each frame and emptied after its text is read.
    /// </summary>
    private StringBuilder m_distanceBuilder;
    /// <summary>
    /// Set from StartCountdown until Resume, and blocks _OpenPauseScreen in between.
    /// </summary>
    private bool m_isCountingDown;
    /// <summary>
    /// Starts false, so ShowForceTouchBar does nothing until FadeInHUD enables the bar.
    /// </summary>
    private bool m_forceTouchBarEnabled;
    private Canvas m_canvas;

    #endregion

    public PerkShelf Perks
    {
        get { return m_perkShelf; }
    }

    public PursuerHUD PursuerHUD
    {
        get { return m_pursuerHUD; }
    }

    protected override void Awake ()
    {
        base.Awake();
        // The parent canvas and its world camera are used to turn touch positions into bar
        // positions.
        m_canvas = GetComponentInParent<Canvas>();
        m_distanceBuilder = new StringBuilder(16);
    }

    private void OnApplicationPause(bool applicationPaused)
    {
        // We need to catch when the app loses focus and display
        // the pause screen. As an override to most other UI changes,
        // hence why it's in the RunScreen class and not in the UIController.
        if (applicationPaused && !PauseManager.IsPaused)
        {
            // Opens the pause screen only while the pause button is visible and no letterbox is
            // on.
            if (m_pauseButton.gameObject.activeSelf && !CinematicLetterbox.Instance.IsLetterBoxOn)
            {
                _OpenPauseScreen();
            }
        }
    }

    protected override void Update()
    {
        base.Update();

        Utilities.FormatDistanceLong(ref m_distanceBuilder, Game.Instance.RunStatTracker.DistanceTravelled);
		m_distanceText.text = m_distanceBuilder.ToString();

        UpdateDebugKeys();
        // Clearing the builder ensures the next frame's distance is formatted from empty.
        m_distanceBuilder.Length = 0;
	}

    #region State Events

    public void SetRunState()
    {
        m_pauseButton.gameObject.SetActive(true);
        m_perkShelf.Show();
        m_pursuerHUD.Enable();       
        // The perk shelf's canvas stays off until FadeInHUD enables it.
        m_perkShelf.GetComponent<Canvas>().enabled = false;
    }
    
	public void SetCrashState()
    {
        EnableForceTouchBar(false);
        m_pauseButton.gameObject.SetActive(false);
        m_perkShelf.Hide();
        m_pursuerHUD.Disable();
        CinematicLetterbox.Instance.DisableLetterboxing(true);
	}

    public void FadeOutHUD()
    {
        EnableForceTouchBar(false);
        CinematicLetterbox.Instance.EnableLetterboxing(true);
        m_pursuerHUD.FadeOut(1.0f);
    }

    public void FadeInHUD()
    {
        EnableForceTouchBar(true);
        CinematicLetterbox.Instance.DisableLetterboxing(false);
        m_pursuerHUD.FadeIn(2.0f, 0.5f);
        m_perkShelf.GetComponent<Canvas>().enabled = true;
    }

    #endregion

    public void TriggerBetweenZones()
    {
        SetMetaData metaData = Game.Instance.LevelGenerator.NextSetMetaData;
        UIController.Instance.Overlay.BetweenZoneDisplay.Play(Game.Instance.LevelGenerator.CurrentSection, metaData.Name, metaData.Name);
    }

    public void TriggerMissionComplete(string description)
{
        m_missionAnimator.SetTrigger("Play");
        m_missionDescription.text = description;
    }

    public void HidePauseButton()
    {
        m_pauseButton.gameObject.SetActive(false);
    }

    public void ShowPauseButton()
    {
        m_pauseButton.gameObject.SetActive(true);
    }

    private void UpdateDebugKeys()
    {
    }

    #region Pause Screen

    public void _OpenPauseScreen()
    {
        // Ignored during popup or screen transitions, and while the resume countdown runs.
        if (PopupManager.Instance.IsTransitioning || UIController.Transitioner.IsTransitioning || m_isCountingDown)
        {
            return;
        }
        // The popup opens only when not already paused, but the pause is toggled in either case,
        // so calling this while paused unpauses without a countdown.
        if (!PauseManager.IsPaused)
        {
            // Show the popup
            PopupManager.Instance.OpenPopup<PausePopUp>(false);
        }
        
        // This pause is done from clicking the pause button in the top right.
        // Use it to indicate we toggle here.
        PauseManager.TogglePause();
    }
    
    public void OnCountdownOver()
    {
        Resume();
    }

    // Start the Pause Countdown to resume the game
    public void StartCountdown()
    {
        m_isCountingDown = true;

        // Blocks input during the countdown; Resume disables it again.
        InputShield.Instance.Enable();
        UIController.Instance.Overlay.HideOverlay();

        m_pauseCountdownAnimator.gameObject.SetActive(true);
        m_pauseCountdownAnimator.SetTrigger("Play");

    }

    public void Resume()
    {
        AudioManager.Instance.UnPauseAudio();

        m_pauseCountdownAnimator.gameObject.SetActive(false);
        m_pursuerHUD.Unpause();
        // Flips the paused state back, undoing the toggle from _OpenPauseScreen.
        PauseManager.TogglePause();

        InputShield.Instance.Disable();
        UIController.Instance.Overlay.ShowOverlay();

        m_isCountingDown = false;
    }

    public void _CrashShip()
    {
        Game.Instance.SetState(Game.GameState.Crash);
    }
    #endregion

    public void HideForceTouchBar()
    {
        m_forceTouchBar.gameObject.SetActive(false);
    }

    public void ShowForceTouchBar(bool rightSide, float percent, Vector2 touchPosition)
    {
        if (!m_forceTouchBarEnabled)
        {
            return;
        }

        m_forceTouchBar.gameObject.SetActive(true);

        // The left side uses a 180° turn about y to mirror the bar.
        if (rightSide)
        {
            m_forceTouchBar.transform.rotation = Quaternion.identity;
        }
        else
        {
            m_forceTouchBar.transform.rotation = Quaternion.Euler(0, 180, 0);
        }

        // E.g. with min 0.23 and max 0.77, a percent of 0.5 gives a fill of 0.5 and a percent of 1
        // gives 0.77.
        percent = m_forceTouchBarMinAmount + percent * (m_forceTouchBarMaxAmount - m_forceTouchBarMinAmount);

        m_forceTouchBarFillAmount.fillAmount = percent;

        // The offset is added in screen pixels, before conversion to canvas space.
        touchPosition.y += m_forceTouchBarOffsetAboveTouch;

        Vector2 localPoint = new Vector2();
        RectTransformUtility.ScreenPointToLocalPointInRectangle(m_canvas.transform as RectTransform, touchPosition, m_canvas.worldCamera, out localPoint);
        m_forceTouchBar.gameObject.transform.position = m_canvas.transform.TransformPoint(localPoint);
        
        ClampForceTouchBarInsideOfCanvas(m_canvas.transform as RectTransform, m_forceTouchBar.transform as RectTransform);
    }

    private void ClampForceTouchBarInsideOfCanvas(RectTransform parentTransform, RectTransform childTransform)
    {
        Vector3 localPosition = childTransform.localPosition;

        // Keeps the child's rect within the parent's, e.g. a parent min of (-400,-300), a child
        // min of (-50,-20) and an offset min of (10,0) give a minimum position of (-340,-280).
        Vector3 minPosition = parentTransform.rect.min - childTransform.rect.min + m_forceTouchBarOffsetForScreenClamp.min;
        Vector3 maxPosition = parentTransform.rect.max - childTransform.rect.max - m_forceTouchBarOffsetForScreenClamp.max;

        localPosition.x = Mathf.Clamp(localPosition.x, minPosition.x, maxPosition.x);
        localPosition.y = Mathf.Clamp(localPosition.y, minPosition.y, maxPosition.y);

        childTransform.localPosition = localPosition;
    }

    private void EnableForceTouchBar(bool enable)
    {
        m_forceTouchBarEnabled = enable;
        // Enabling doesn't show the bar; it appears on the next ShowForceTouchBar call.
        if (!enable)
        {
            HideForceTouchBar();
        }
    }
}
