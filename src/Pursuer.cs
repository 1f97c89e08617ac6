/*
 * Keeps a chase timer that moves forward or backward each frame depending on the ship's forward
 * velocity relative to a chosen base gear, and starts the weapon's lock-on once the timer passes
 * the shoot threshold. Update reads TimeMultiplier and caps it at zero while following is disabled
 * or a scrambler is running. It scales only forward progress by the speed modifier and a
 * difficulty curve. It then either adds the tick or, while locked on, counts toward an escape.
 * TimeMultiplier depends on the base gear that Start resolves from the ship's transmission.
 * Section-end events subtract bonuses and record the point a retry restarts from.
 */
using UnityEngine;
using UnityEngine.Events;

public class Pursuer : MonoBehaviour
{
    [SerializeField]
    private PursuerWeapon m_weapon;

    [Header("Difficulty Curves")]
    [SerializeField]
    private bool m_logToScreen;
    [SerializeField]
    [Tooltip("The timer is reset immediately if boosting is stopped. Otherwise the timer is reset if the player returns to base speed.")]
    private bool m_resetBoostTimerAfterRelease;

    private ShipTransmission m_shipTransmission;
    /// <summary>
    /// Progress toward m_secondsTillShoot; AddTime keeps it between 0 and m_secondsTillShoot + 0.1,
    /// and going above m_secondsTillShoot starts the lock-on.
    /// </summary>
    private float m_timeAccumulated;
    private bool m_isInDangerZone;
    private ShipGear m_baseShipGear;
    /// <summary>
    /// While positive, Update returns before touching the timer, so the chase is fully frozen.
    /// </summary>
    private float m_stealthTimer;
    private float m_extraTimeBonus;
    private float m_scramblerTimer;
    private float m_boostTimeAccumulated;
    private float m_boostTimeRequired;
    /// <summary>
    /// Restart point for ResetForRetry, set by Reset and again at the end of each section.
    /// </summary>
    private float m_retryTime;

    [SerializeField]
    [Tooltip("Total time it will take before I start shooting.")]
    private float m_secondsTillShoot = 30;

    [SerializeField]
    [Tooltip("This gear is relative to the ShipTransmission ShipGears. " +
        "\nThe TimeMultipliers use the MaxVelocity set in this gear as BaseVelocity.")]
    private int m_baseGear = 2;

    [SerializeField]
    [Tooltip("X is VelocityRatio which is calculated by CurrentVelocity / MaxVelocity(of the highest ShipGear). " +
    "\nY is TimeMultipler which affects the DeltaTick. " +
    "\neg. If VelocityRatio equates to 1 and TimeMultipler is -0.5, then the player is travelling at max speed and the timer is incrementing backward at a rate of half a second per second (The player is getting away because they're travelling too quickly).")]
    private AnimationCurve m_aboveBaseTimeMultiplier = new AnimationCurve();

    [SerializeField]
    [Tooltip("X is VelocityRatio which is calculated by CurrentVelocity / BaseVelocity. " +
    "\nY is TimeMultipler which affects the DeltaTick. " +
    "\neg. If VelocityRatio equates to 0.5 and TimeMultipler is 1.5, then the player is travelling below BaseSpeed and the timer is incrementing forward at a rate if one and a half seconds per second (I'm catching up the the player because they're travelling too slowly).")]
    private AnimationCurve m_belowBaseTimeMultiplier = new AnimationCurve();

    [SerializeField]
    [Tooltip("Bonus for completing a section!")]
    private float m_sectionCompletionBonus = 10;

    [SerializeField]
    [Tooltip("Bonus for retrying!")]
    private float m_retryBonus = 10;

    [Tooltip("Ratio relative to SecondsTillShoot. eg: [StartPosition = 0.3], [SecondsTillShoot = 60s], 0.3 * 60s == 18s. The Pursuer will start at 18s.")]
    [SerializeField]
    [Range(0, 0.9f)]
    private float m_startPosition = 0.3f;

    [SerializeField]
    [Tooltip("A difficulty curve!")]
    private AnimationCurve m_speedOverRunTime = new AnimationCurve();

    [SerializeField]
    [Tooltip("Time that must be recovered before I stop shooting - so that I don't start/stop shooting really quickly.")]
    private AnimationCurve m_stabilityOverRunTime = new AnimationCurve();

    [SerializeField]
    [Tooltip("A difficulty curve!")]
    private AnimationCurve m_lockDurationOverRunTime = new AnimationCurve();

    [SerializeField]
    [Range(0.01f, 0.99f)]
    [Tooltip("Pursuer handles appears on screen at this point.")]
    [Header("HUD")]
    private float m_onScreenPoint = 0.3f;

    [Tooltip("Flashing red starts at this point.")]
    [SerializeField]
    [Range(0.1f, 1)]
    private float m_dangerPoint = 0.7f;

    [SerializeField]
    private Color m_redColor = Color.red;

    [SerializeField]
    private Color m_greenColor = Color.green;

    [SerializeField]
    private Color m_whiteColor = Color.white;

    [Range(0.5f, 1)]
    [SerializeField]
    private float m_musicOffset = 0.83f;

    private float m_scramblerMultiplier = 1f;
    private float m_speedModifier = 1;

    /// <summary>
    /// For example, 15 accumulated of 30 gives 0.5; because of the clamp in AddTime it can slightly
    /// exceed 1.
    /// </summary>
    public float TimeRatio { get { return m_timeAccumulated / m_secondsTillShoot; } }

    public float TimeMultiplier
    {
        get
        {
            // Above base speed the curve input is how far the ship is between base and top-gear
            // velocity, e.g. base 50, max 100, current 75 gives 0.5; below base it is 1 -
            // current/base, e.g. 25 of 50 gives 0.5; exactly base speed returns 1.
            float velocityBase = m_baseShipGear.MaxVelocityZ;
            float velocityCurrent = Ship.Instance.Velocity.z;

            if (velocityCurrent > velocityBase)
            {
                return m_aboveBaseTimeMultiplier.Evaluate((velocityCurrent - velocityBase) / (m_shipTransmission.MaxGear.MaxVelocityZ - velocityBase));
            }
            else if (velocityCurrent < velocityBase)
            {
                return m_belowBaseTimeMultiplier.Evaluate(1 - (velocityCurrent / velocityBase));
            }

            return 1;
        }
    }

    /// <summary>
    /// These return the x position of each curve's final key, not a multiplier value, so each curve
    /// needs at least one key.
    /// </summary>
    public float MinTimeMutlipler { get { return m_belowBaseTimeMultiplier.keys[m_belowBaseTimeMultiplier.keys.Length - 1].time; } }
    public float MaxTimeMultipler { get { return m_aboveBaseTimeMultiplier.keys[m_aboveBaseTimeMultiplier.keys.Length - 1].time; } }
    public PursuerWeapon Weapon { get { return m_weapon; } }
    public float SignalScramblerMultiplier { get { return m_scramblerMultiplier; } set { m_scramblerMultiplier = value; } }
    public float SpeedModifier { get { return m_speedModifier; } set { m_speedModifier = value; } }

    //HUD stuff...
    public Color RedColor { get { return m_redColor; } }
    public Color GreenColor { get { return m_greenColor; } }
    public Color WhiteColor { get { return m_whiteColor; } }
    public float DangerPointHUD { get { return m_dangerPoint; } }
    public float OnScreenPointHUD { get { return m_onScreenPoint; } }
    public float MusicOffset { get { return m_musicOffset; } }

    private void Awake()
    {
        // Paired with the removal in OnDestroy so a destroyed pursuer stops receiving section-end
        // events.
        GameEventManager.Instance.EndSection.AddListener(OnEndSection);
    }

    private void Start()
    {
        m_shipTransmission = Ship.Instance.Transmission;

        // An out-of-range gear index falls back to the first gear instead of indexing past the
        // list.
        if (m_baseGear >= m_shipTransmission.Gears.Count)
        {
            Debug.LogError(string.Format("Gear {0} does not exist. First gear is gonna be used.", m_baseGear), gameObject);
            m_baseGear = 0;
        }

        m_baseShipGear = m_shipTransmission.Gears[m_baseGear];
    }

    private void OnDestroy()
    {
        GameEventManager.Instance.EndSection.RemoveListener(OnEndSection);
    }

    public void StopFiring()
    {
        m_weapon.StopFiring();
    }

    public void Reset()
    {
        m_speedModifier = 1;
        // For example, a start position of 0.3 with 30 seconds till shoot starts the chase at 9
        // seconds, which is also the first retry point.
        m_timeAccumulated = m_startPosition * m_secondsTillShoot;
        m_retryTime = m_timeAccumulated;
        m_boostTimeRequired = 0;
        m_boostTimeAccumulated = 0;
        StopFiring();
        m_isInDangerZone = false;
    }

    public void ResetForRetry()
    {
        // For example, a retry point of 20 with a retry bonus of 10 restarts the chase at 10.
        m_timeAccumulated = m_retryTime - m_retryBonus;
        m_boostTimeRequired = 0;
        m_boostTimeAccumulated = 0;
        StopFiring();
        m_isInDangerZone = false;
    }

    private bool m_follow = true;
    public void EnableFollowing() { m_follow = true; }
    public void DisableFollowing()
    {
        m_follow = false;
        // Clearing the requirement sends the next Update down the normal AddTime branch instead of
        // the escape count.
        m_boostTimeRequired = 0;

        if (m_weapon.IsFiring)
        {
            StopFiring();
        }
    }

    private void Update()
    {
        // Stealth skips the time change and all lock-on checks for this frame.
        if (UpdateStealthPerk())
        {
            return;
        }

        float timeMultiplier = TimeMultiplier;

        if (!m_follow)
        {
            // Capping at zero lets the pursuer only fall back or hold still, never gain.
            timeMultiplier = Mathf.Min(0, timeMultiplier);
        }

        bool isScrambling = UpdateSignalScramber();

        if (isScrambling)
        {
            timeMultiplier = Mathf.Min(0, timeMultiplier);
        }

        // For example, 0.02 seconds at a multiplier of 1.5 gives a tick of 0.03.
        float deltaTick = Time.deltaTime * timeMultiplier;

        //HERE APPLY SIMPLE MODIFIERS
        if (deltaTick > 0)
        {
            // Only gains are scaled, so the speed modifier and difficulty curve never speed up the
            // player's escape.
            deltaTick *= m_speedModifier;
            float pursuerSpeed = EvaluateTimeCurve(DifficultyCurve.PursuerSpeed);
            deltaTick *= pursuerSpeed;
        }

        // While locked on, accumulated time is frozen. The player escapes only by meeting
        // m_boostTimeRequired in one unbroken stretch, and any frame that breaks it resets the
        // count to 0. Escaping winds the timer back by m_boostTimeRequired, so the next frame does
        // not lock on again.
        if (m_boostTimeRequired > 0)
        {
            // With this flag, only frames spent boosting count toward the escape; otherwise a
            // frame counts when the tick it would have applied is negative, meaning the ship is
            // outrunning the pursuer.
            if (m_resetBoostTimerAfterRelease)
            {
                if (Game.Instance.Ship.Booster.IsBoosting)
                {
                    m_boostTimeAccumulated += Time.deltaTime;
                }
                else
                {
                    m_boostTimeAccumulated = 0;
                }

                //Evaded!
                if (m_boostTimeAccumulated >= m_boostTimeRequired)
                {
                    // Winding back by the requirement drops the timer below the threshold, e.g.
                    // 30.1 - 2 = 28.1 against 30, and the toggle zeroes the requirement so the
                    // next frame takes the normal branch.
                    AddTime(-m_boostTimeRequired);
                    ToggleDangerZoneEvents(false);
                }
            }
            else
            {
                //Are you slowing down? - The acummulated time would result in negative(decrementing) time.
                if (deltaTick < 0)
                {
                    m_boostTimeAccumulated += Time.deltaTime;
                }
                else
                {
                    m_boostTimeAccumulated = 0;
                }

                //Evaded!
                if (m_boostTimeAccumulated >= m_boostTimeRequired)
                {
                    AddTime(-m_boostTimeRequired);
                    ToggleDangerZoneEvents(false);
                }
            }
        }
        else
        {
            // Normal chase: apply the tick, then start or stop the lock-on based on the new total.
            AddTime(deltaTick);
            CheckDangerZone();
        }
    }

    private bool UpdateStealthPerk()
    {
        if (m_stealthTimer > 0)
        {
            m_stealthTimer -= Time.deltaTime;

            // The looped perk display is requested on every frame the stealth timer is running.
            UIController.Instance.RunScreen.Perks.PlayLooped(PerkDatabase.Instance.GetPerkByEnum(PerkType.Stealth), 0f);

            // Overshooting below zero is snapped back and the perk display stopped once, on the
            // frame it runs out.
            if (m_stealthTimer < 0)
            {
                m_stealthTimer = 0;
                UIController.Instance.RunScreen.Perks.StopPerk(PerkDatabase.Instance.GetPerkByEnum(PerkType.Stealth));
            }

            return true;
        }

        return false;
    }

    private bool UpdateSignalScramber()
    {
        if (m_scramblerTimer > 0)
        {
            // Only counts down; Update uses the true result to cap the multiplier at zero.
            m_scramblerTimer -= Time.deltaTime;

            if (m_scramblerTimer < 0)
            {
                m_scramblerTimer = 0;
            }

            return true;
        }

        return false;
    }

    private void CheckDangerZone()
    {
        // Strictly greater, so reaching the threshold exactly does not fire; the +0.1 allowance in
        // AddTime makes crossing possible.
        if (m_timeAccumulated > m_secondsTillShoot)
        {
            ToggleDangerZoneEvents(true);
        }
        else
        {
            ToggleDangerZoneEvents(false);
        }
    }

    private void ToggleDangerZoneEvents(bool turnOn)
    {
        // Acts only on a state change, so repeated calls while already firing neither restart the
        // weapon nor re-read the curves.
        if (turnOn && !m_isInDangerZone)
        {
            // The charge duration is set before BeginFiring so the new lock uses the current
            // difficulty.
            m_weapon.ChargeDuration = EvaluateTimeCurve(DifficultyCurve.LaserLockDuration);
            m_weapon.BeginFiring();
            m_isInDangerZone = true;
            // The escape branch in Update runs only if this value is positive.
            m_boostTimeRequired = EvaluateTimeCurve(DifficultyCurve.LaserStabilityTime);
        }
        else if (!turnOn && m_isInDangerZone)
        {
            m_weapon.StopFiring();
            m_isInDangerZone = false;
            m_boostTimeRequired = 0;
            m_boostTimeAccumulated = 0;

            // Every switch from on to off counts as an evasion, whether it comes from boosting out
            // or from bonuses pulling the timer under the threshold.
            Game.Instance.RunStatTracker.UpdatePursuerEvadedCount();
        }
    }

    private void AddTime(float time)
    {
        m_timeAccumulated += time;
        // Rewinds bottom out at 0, and the small margin above the threshold lets CheckDangerZone's
        // strict comparison trigger.
        m_timeAccumulated = Mathf.Clamp(m_timeAccumulated, 0, m_secondsTillShoot + 0.1f);
    }

    private void OnEndSection()
    {
        // For example, 25 accumulated minus a 10 section bonus and a 5 extra bonus leaves 10,
        // which may end an active lock before the retry point is recorded.
        AddTime(-m_sectionCompletionBonus);

        if (m_extraTimeBonus > 0)
        {
            AddTime(-m_extraTimeBonus);
        }

        CheckDangerZone();

        m_retryTime = m_timeAccumulated;
    }

    public enum DifficultyCurve
    {
        PursuerSpeed,
        LaserStabilityTime,
        LaserLockDuration,
    }

    public float EvaluateTimeCurve(DifficultyCurve difficultyCurve)
    {
        // Only the three enum values assign a curve; any other value leaves it null.
        AnimationCurve curve = null;

        switch (difficultyCurve)
        {
            case DifficultyCurve.PursuerSpeed:
                curve = m_speedOverRunTime;
                break;
            case DifficultyCurve.LaserStabilityTime:
                curve = m_stabilityOverRunTime;
                break;
            case DifficultyCurve.LaserLockDuration:
                curve = m_lockDurationOverRunTime;
                break;
            default:
                break;
        }

        // The curve's x axis is the run duration divided by 60, e.g. 90 becomes 1.5.
        return curve.Evaluate(Game.Instance.RunStatTracker.AccumRunDuration / 60);
    }

    public void AddStealthTime(float duration)
    {
        // Stealth durations stack by adding.
        m_stealthTimer += duration;
    }

    public void AddExtraTime(float bonusTime)
    {
        // Replaces rather than adds, and stays in effect for every section end until
        // ResetExtraTime.
        m_extraTimeBonus = bonusTime;
    }

    public void ResetExtraTime()
    {
        m_extraTimeBonus = 0;
    }

    public void SetSignalScramberTime(float duration)
    {
        // Unlike stealth, a new duration overwrites any time left.
        m_scramblerTimer = duration;

        //Prevent any possibility of death.
        m_timeAccumulated = Mathf.Clamp(m_timeAccumulated, 0, m_secondsTillShoot - 0.1f);

        // Leaving the escape branch lets the next Update call CheckDangerZone, which finds the
        // clamped time under the threshold and stops any firing.
        m_boostTimeRequired = 0;
    }
}
