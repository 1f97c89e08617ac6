using UnityEngine;

/// <summary>
/// The UI root: holds the screens, the garage HUD, the in-run overlay and the screen transitioner.
/// A fresh run shows the run screen; the flow animator on the root (if any) receives the triggers.
/// </summary>
public class UIController : MonoBehaviour
{
    [SerializeField]
    private UITransitioner m_transitioner;
    [SerializeField]
    private RunScreen m_runScreen;
    [SerializeField]
    private ResultsScreen m_resultsScreen;
    [SerializeField]
    private GarageScreen m_garageScreen;
    [SerializeField]
    private LeaderBoardScreen m_leaderBoardScreen;
    [SerializeField]
    private PerksScreen m_perksScreen;
    [SerializeField]
    private PowerUpsScreen m_powerUpsScreen;
    [SerializeField]
    private InboxScreen m_inboxScreen;
    [SerializeField]
    private GarageHUD m_hud;
    [SerializeField]
    private UIOverlay m_overlay;

    private Animator m_flowAnimator;
    private GameEventManager m_events;

    public static UIController Instance { get; private set; }

    public UITransitioner Transitioner { get { return m_transitioner; } }
    public RunScreen RunScreen { get { return m_runScreen; } }
    public ResultsScreen ResultsScreen { get { return m_resultsScreen; } }
    public GarageScreen GarageScreen { get { return m_garageScreen; } }
    public LeaderBoardScreen LeaderBoardScreen { get { return m_leaderBoardScreen; } }
    public PerksScreen PerksScreen { get { return m_perksScreen; } }
    public PowerUpsScreen PowerUpsScreen { get { return m_powerUpsScreen; } }
    public InboxScreen InboxScreen { get { return m_inboxScreen; } }
    public GarageHUD HUD { get { return m_hud; } }
    public UIOverlay Overlay { get { return m_overlay; } }

    /// <summary>
    /// The object selected before a popup or screen took the selection, selected again on return.
    /// </summary>
    public GameObject PreviousSelection { get; private set; }

    private void Awake()
    {
        Instance = this;
        m_flowAnimator = GetComponent<Animator>();
        m_events = GameEventManager.Instance;
        m_events.StateChanged += OnGameStateChanged;
    }

    private void OnDestroy()
    {
        if (m_events != null)
        {
            m_events.StateChanged -= OnGameStateChanged;
        }
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void OnGameStateChanged(Game.GameState state)
    {
        if (state == Game.GameState.FreshRun)
        {
            m_hud.gameObject.SetActive(false);
            UIScreen current = MelriLor.Core.Singleton<PopupManager>.Instance.CurrentUIScreen;
            if (current != m_runScreen)
            {
                m_transitioner.Transition(UITransitioner.TransitionType.Immediate, current, m_runScreen);
            }
        }
    }

    public void SetTrigger(string trigger)
    {
        if (m_flowAnimator != null)
        {
            m_flowAnimator.SetTrigger(trigger);
        }
    }

    public void SetPreviousSelection(GameObject selected)
    {
        PreviousSelection = selected;
    }

    public void ShowGarageHud()
    {
        m_hud.gameObject.SetActive(true);
    }

    /// <summary>
    /// Back to the garage's UI state after a run: the in-run overlay goes, the garage HUD shows.
    /// </summary>
    public void ReturnToGarageState()
    {
        m_overlay.HideOverlay();
        ShowGarageHud();
        SetTrigger("Garage");
    }
}
