/*
 * Runs the end-of-run retry popup. Each showing initialises once: it fills the zone labels, picks
 * a result animation by comparing this run's distance with the best, and locks every button. A
 * normal showing then counts the slider and distance label up, and when the slider finishes,
 * Update unlocks the buttons after a short delay. A store return skips the counting and snaps to
 * the last frame. A retry is either bought through PurchaseManager or earned by a rewarded video,
 * and both paths set m_activateRetry before closing, so OnTransitionOutFinished restarts the level
 * instead of opening the results screen.
 */
using MelriLor.Core;
using Profile;
using System;
using UnityEngine;
using UnityEngine.UI;

public class RetryScreen : UIPopup
{
    [SerializeField]
    private PowerUpData.PowerUpUpgradeCost m_retryPrice;
    [Header("Labels")]
    [SerializeField]
    private Text m_distanceTravelledText;
    [SerializeField]
    private Text[] m_bestDistanceTexts;
    [SerializeField]
    private Text[] m_fromZoneText;
    [SerializeField]
    private Text m_previousBestText;
    [SerializeField]
    [Header("Other")]
    private CurrencyIconModel m_currenyIcon;
    [SerializeField]
    private CurrencyIconModel m_currenyIconTV;
    [SerializeField]
    private Button m_retryButton;
    [SerializeField]
    private Button m_watchVideoButton;
    [SerializeField]
    private Button m_retryButtonTV;
    [SerializeField]
    private Button m_noThanksButtonTV;
    [SerializeField]
    private Button m_backButton;
    [SerializeField]
    private Slider m_distanceSlider;
    [SerializeField]
    private Animator m_animator;
    [SerializeField]
    private GameObject m_particleEffect;
    [Header("Localisation")]
    public string FromZoneKey;
    public string PreviousBestKey;
    public string BestKey;
    /// <summary>
    /// Seconds the buttons stay locked after counting ends or after a store return; the constructor
    /// sets it to 1.
    /// </summary>
    private float TimeUntilButtonsEnabled;
    private bool m_activateRetry;
    /// <summary>
    /// Set by OnPurchaseComplete and cleared by Initialise or a started retry; while true,
    /// ChooseTab snaps to the last frame and skips writing statistics.
    /// </summary>
    private bool m_isComingFromStore;
    /// <summary>
    /// Unity calls OnEnable before Start, so on the first showing OnEnable skips and Start
    /// initialises; later showings initialise from OnEnable.
    /// </summary>
    private bool m_hasStarted;
    private bool m_beatHighscore;
    /// <summary>
    /// Gates the looping count sound; every button handler clears it, so later slider steps stay
    /// silent.
    /// </summary>
    private bool m_playSound;
    /// <summary>
    /// Keeps the advert event subscribed at most once, whichever of OnEnable or Start initialises.
    /// </summary>
    private bool m_videoEventHooked;
    /// <summary>
    /// Only a video started from this screen may grant a retry; other advert completions are
    /// ignored.
    /// </summary>
    private bool m_isWatchingVideo;
    /// <summary>
    /// Counts down in Update; the buttons unlock on the frame it drops below zero.
    /// </summary>
    private float m_enableButtonsTimer;
    [SerializeField]
    private int m_soCloseDistance;

    /// <summary>
    /// The getter reads only the first label while the setter writes every copy, so the array needs
    /// at least one entry.
    /// </summary>
    private string BestDistance
    {
        get
        {
            return this.m_bestDistanceTexts[0].text;
        }
        set
        {
            for (int i = 0; i < this.m_bestDistanceTexts.Length; i++)
            {
                this.m_bestDistanceTexts[i].text = value;
            }
        }
    }

    private string DistanceTravelled
    {
        get
        {
            return this.m_distanceTravelledText.text;
        }
        set
        {
            this.m_distanceTravelledText.text = value;
        }
    }

    public RetryScreen()
    {
        this.FromZoneKey = string.Empty;
        this.PreviousBestKey = string.Empty;
        this.BestKey = string.Empty;
        this.TimeUntilButtonsEnabled = 1f;
        this.m_soCloseDistance = 10000;
    }

    private void Start()
    {
        this.InitialiseButtonSFX();
        // Either currency icon may be unassigned; each assigned one shows the retry price.
        if (this.m_currenyIcon != null)
        {
            this.m_currenyIcon.SetState(this.m_retryPrice.Type, this.m_retryPrice.CostAmount);
        }
        if (this.m_currenyIconTV != null)
        {
            this.m_currenyIconTV.SetState(this.m_retryPrice.Type, this.m_retryPrice.CostAmount);
        }
        if (!this.m_hasStarted)
        {
            this.Initialise();
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (this.m_hasStarted)
        {
            this.Initialise();
        }
    }

    public override void OnBeginTransitionOut()
    {
        base.OnBeginTransitionOut();
        // Stops the count loop in case the popup closes mid-count.
        Singleton<AudioManager>.Instance.StopManagedSFX(Singleton<FRAudioLibrary>.Instance.DistanceCounting, false);
    }

    private void Initialise()
    {
        this.m_activateRetry = false;
        // Zone text and tab choice read this run's stats, so they are refreshed on every showing.
        this.SetZoneReached();
        this.ChooseTab();
        this.HookUpWatchVideoEvent();
        // All five buttons start locked; EnableButtons reopens them when the timer runs out.
        this.m_watchVideoButton.interactable = false;
        this.m_retryButton.interactable = false;
        this.m_backButton.interactable = false;
        this.m_retryButtonTV.interactable = false;
        this.m_noThanksButtonTV.interactable = false;
        // A store return skips counting, so no OnCountingFinished will start the unlock timer; it
        // is started here instead.
        if (this.m_isComingFromStore)
        {
            this.m_enableButtonsTimer = this.TimeUntilButtonsEnabled;
        }
        // Cleared only after ChooseTab has read it.
        this.m_isComingFromStore = false;
        // Hidden until OnCountingFinished shows it for a new best.
        this.m_particleEffect.gameObject.SetActive(false);
        this.m_hasStarted = true;
    }

    public void OnDisable()
    {
        this.UnHookWatchVideoEvent();
    }

    private void HookUpWatchVideoEvent()
    {
        if (!this.m_videoEventHooked)
        {
            this.m_videoEventHooked = true;
            AdvertisingManager.VideoAdvertFinishedEvent += this.OnVideoAdvertFinished;
        }
    }

    private void UnHookWatchVideoEvent()
    {
        if (this.m_videoEventHooked)
        {
            this.m_videoEventHooked = false;
            AdvertisingManager.VideoAdvertFinishedEvent -= this.OnVideoAdvertFinished;
        }
    }

    private void ChooseTab()
    {
        this.m_animator.SetBool("Fast", false);
        int greatestDistance = Game.Instance.RunStatTracker.GreatestDistance;
        int distanceTravelled = Game.Instance.RunStatTracker.DistanceTravelled;
        int gapToBest = greatestDistance - distanceTravelled;
        // Float division, so a zero best does not throw. Example: best 50000, run 45000 gives gap
        // 5000, below 10000, so result 2 (so close) and fraction 0.9.
        float fractionOfBest = (float)distanceTravelled / (float)greatestDistance;
        this.BestDistance = Utilities.FormatDistanceWithMeasurement(greatestDistance);
        this.DistanceTravelled = Utilities.FormatDistanceWithMeasurement(0);
        int resultType = 0;
        // Result types: 0 first score (offline or no best yet), 1 ages away, 2 so close, 3 new
        // best; SnapToFinalAnimationFrame maps each to its clip.
        if (NetworkState.CurrentState == NetworkState.Status.Offline || greatestDistance == 0)
        {
            resultType = 0;
            this.m_beatHighscore = false;
        }
        else if (distanceTravelled >= greatestDistance)
        {
            resultType = 3;
            this.m_previousBestText.text = UILocalise.GetLocalizedString(this.PreviousBestKey);
            this.m_beatHighscore = true;
            // A tie counts as a new best; the best is saved only online and not again on a store
            // return.
            if (!this.m_isComingFromStore && NetworkState.CurrentState == NetworkState.Status.Online)
            {
                Profile.PlayerProfile.GameStatistics.SetGreatestDistance(distanceTravelled);
                Profile.PlayerProfile.GameStatistics.HighScoreSet(true);
            }
        }
        else
        {
            if (gapToBest < this.m_soCloseDistance)
            {
                resultType = 2;
            }
            else
            {
                resultType = 1;
            }
            this.m_previousBestText.text = UILocalise.GetLocalizedString(this.BestKey);
            this.m_beatHighscore = false;
            // Statistics are left alone on a store return, as the first showing already set them.
            if (!this.m_isComingFromStore)
            {
                Profile.PlayerProfile.GameStatistics.HighScoreSet(false);
            }
        }
        this.m_animator.SetInteger("ResultType", resultType);
        if (this.m_isComingFromStore)
        {
            this.SnapToFinalAnimationFrame(resultType);
            this.m_distanceSlider.value = fractionOfBest;
            this.DistanceTravelled = Utilities.FormatDistanceWithMeasurement(distanceTravelled);
        }
        else
        {
            // The count lasts 1 s to 1.5 s by fraction of the best, e.g. 0.9 gives 1.45 s; Lerp
            // clamps fractions above 1 to 1.5 s.
            float seconds = Mathf.Lerp(1f, 1.5f, fractionOfBest);
            this.m_distanceSlider.value = 0f;
            // The slider target is capped at 1 while the label counts to the full distance, e.g.
            // 60000 against a best of 50000 fills the slider and shows 60000.
            SmoothingUtilities.Smoother sliderSmoother = SmoothingUtilities.FloatLerp(this, 0f, Mathf.Min(1f, fractionOfBest), seconds, this.OnCountingChanged);
            // Both smoothers share the 1 s delay and duration, so slider and label move together.
            sliderSmoother.Delay = 1f;
            // Only the slider smoother reports finishing, and that drives the button unlock.
            sliderSmoother.OnFinished += this.OnCountingFinished;
            sliderSmoother.Play();
            SmoothingUtilities.Smoother distanceSmoother = SmoothingUtilities.FloatLerp(this, 0f, distanceTravelled, seconds, this.OnDistanceChanged);
            distanceSmoother.Delay = 1f;
            distanceSmoother.Play();
            this.m_playSound = true;
        }
    }

    private void SetZoneReached()
    {
        int zoneReached = Game.Instance.RunStatTracker.ZoneReached;
        if (this.m_fromZoneText != null)
        {
            for (int i = 0; i < this.m_fromZoneText.Length; i++)
            {
                this.m_fromZoneText[i].text = UILocalise.GetLocalizedString(this.FromZoneKey, zoneReached);
            }
        }
    }

    private void SnapToFinalAnimationFrame(int resultType)
    {
        // Play at normalised time 1 on layer 0 jumps straight to the end of the chosen clip.
        this.m_animator.SetBool("Fast", true);
        switch (resultType)
        {
        case 1:
            this.m_animator.Play("retry_ages_away", 0, 1f);
            break;
        case 2:
            this.m_animator.Play("retry_so_close", 0, 1f);
            break;
        case 3:
            this.m_animator.Play("retry_new_best_intro", 0, 1f);
            break;
        case 0:
        default:
            this.m_animator.Play("retry_first_score", 0, 1f);
            break;
        }
    }

    private void OnCountingChanged(float newValue)
    {
        this.m_distanceSlider.value = newValue;
        if (this.m_playSound)
        {
            // Requested with looping on every slider step while m_playSound is set.
            Singleton<AudioManager>.Instance.PlayManagedSFX(Singleton<FRAudioLibrary>.Instance.DistanceCounting, true);
        }
    }

    private void OnDistanceChanged(float newValue)
    {
        // Truncates the smoothed float to whole units for display.
        this.DistanceTravelled = Utilities.FormatDistanceWithMeasurement((int)newValue);
    }

    private void OnCountingFinished(SmoothingUtilities.Smoother smoother)
    {
        if (this.m_beatHighscore)
        {
            this.m_particleEffect.gameObject.SetActive(true);
        }
        // Unsubscribes so the smoother does not keep a handler pointing at this screen.
        smoother.OnFinished -= this.OnCountingFinished;
        Singleton<AudioManager>.Instance.StopManagedSFX(Singleton<FRAudioLibrary>.Instance.DistanceCounting, false);
        this.m_enableButtonsTimer = this.TimeUntilButtonsEnabled;
    }

    private void EnableButtons()
    {
        // The video button opens only if an advert is ready when the buttons unlock.
        this.m_watchVideoButton.interactable = Singleton<AdvertisingManager>.Instance.IsVideoAvailable();
        this.m_retryButton.interactable = true;
        this.m_backButton.interactable = true;
        this.m_retryButtonTV.interactable = true;
        this.m_noThanksButtonTV.interactable = true;
    }

    private void StartRetry(bool wasVideo)
    {
        Game.Instance.RunStatTracker.IncrementRetryCounter(wasVideo);
        // Must be set before closing, because OnTransitionOutFinished reads it to choose between
        // restarting and the results screen.
        this.m_activateRetry = true;
        Singleton<PopupManager>.Instance.ClosePopup<RetryScreen>(null);
        Singleton<AudioManager>.Instance.PlayManagedSFX(Singleton<FRAudioLibrary>.Instance.Continue, false);
    }

    private void TransitionToNextScreen()
    {
        this.m_activateRetry = false;
        Singleton<PopupManager>.Instance.ClosePopup<RetryScreen>(null);
    }

    public override void OnTransitionOutFinished()
    {
        base.OnTransitionOutFinished();
        // A started retry restarts the level; otherwise the results screen opens unless
        // PurchaseManager reports a purchase flow in progress.
        if (this.m_activateRetry)
        {
            Singleton<LevelLoadController>.Instance.StartRetry();
            this.m_isComingFromStore = false;
        }
        else if (!PurchaseManager.Instance.IsInPurchaseFlow)
        {
            this.UIController.Transitioner.Transition(UITransitioner.TransitionType.Immediate, this.UIController.RunScreen, this.UIController.ResultsScreen);
        }
        this.m_playSound = false;
    }

    private void OnPurchaseComplete(PurchaseManager.Result result)
    {
        // Both Complete and CompleteConversion count as bought; any other result leaves the popup
        // open.
        if (result == PurchaseManager.Result.Complete || result == PurchaseManager.Result.CompleteConversion)
        {
            this.StartRetry(false);
        }
        // Set even after a successful purchase; a started retry clears it again in
        // OnTransitionOutFinished.
        this.m_isComingFromStore = true;
        this.m_enableButtonsTimer = this.TimeUntilButtonsEnabled;
    }

    private void Update()
    {
        if (this.m_enableButtonsTimer > 0f)
        {
            this.m_enableButtonsTimer -= Time.deltaTime;
            // EnableButtons runs once, on the frame the countdown crosses below zero.
            if (this.m_enableButtonsTimer < 0f)
            {
                this.EnableButtons();
            }
        }
    }

    private void OnVideoAdvertFinished(bool awardUser)
    {
        // Ignores adverts not started by _OnButtonClick_WatchVideo on this screen.
        if (!this.m_isWatchingVideo)
        {
            return;
        }
        if (awardUser)
        {
            this.StartRetry(true);
        }
        this.m_isWatchingVideo = false;
    }

    public void _PlayFlashSound()
    {
        Singleton<AudioManager>.Instance.PlayManagedSFX(Singleton<FRAudioLibrary>.Instance.RetryFlash, false);
    }

    public void _OnButtonClick_RestartRun()
    {
        // Charges the retry price in the currency mapped from its cost type; the result arrives in
        // OnPurchaseComplete.
        PurchaseManager.Instance.PurchaseItem(this.m_retryPrice.CostAmount, PurchaseManager.CostTypeToCurrency(this.m_retryPrice.Type), this.OnPurchaseComplete);
        this.m_playSound = false;
    }

    public void _OnButtonClick_WatchVideo()
    {
        this.m_playSound = false;
        // Availability is checked again, as it may have changed since the buttons unlocked.
        if (Singleton<AdvertisingManager>.Instance.IsVideoAvailable())
        {
            this.m_isWatchingVideo = true;
            Singleton<AdvertisingManager>.Instance.ShowVideo();
        }
    }

    public void _OnButtonClick_TransitionToResults()
    {
        // Stops the count sound at once in case the player skips mid-count.
        Singleton<AudioManager>.Instance.StopManagedSFX(Singleton<FRAudioLibrary>.Instance.DistanceCounting, false);
        this.m_playSound = false;
        Singleton<AudioManager>.Instance.PlayManagedSFX(Singleton<FRAudioLibrary>.Instance.CancelContinue, false);
        this.TransitionToNextScreen();
    }
}
