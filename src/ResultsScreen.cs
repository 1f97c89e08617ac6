/*
 * Runs the end-of-run results screen. Each time it becomes enabled for a new run, it awards the
 * run's coins and shards, applies experience, records a new best distance, updates statistics,
 * sends a game-end analytics event and saves the profile, then sets animator bools that choose
 * which phases the animation shows. The animator sequence is advanced through PlayPhase and
 * IncrementPhase, which start the distance, currency, shard and next-unlock phase components and
 * fire the animator's Next trigger. Skipping marks the flow completed, so the next advancing
 * IncrementPhase plays the remaining displays at once. Requests raised there are acted on in
 * Update, which opens the level-up popup or shows the continue button, while RecreateInFlow and
 * m_comingFromPopUp keep a return from that popup from awarding the same run twice.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using MelriLor;
using MelriLor.Analytics;
using Profile;
using System.IO;
using System.Collections.Generic;

using MelriLor.Core;

/// <summary>
/// Expects an Animator and a Canvas on the same GameObject; Awake caches both, and the transition
/// callbacks show or hide the canvas.
/// </summary>
public class ResultsScreen : UIScreen
{
    /// <summary>
    /// Steps passed to PlayPhase and IncrementPhase: IncrementPhase does not advance the animator
    /// for the two FadeIn steps, and PlayPhase does nothing for ExperienceFadeIn, Experience,
    /// LevelUp, LevelUpNextRewards and Done.
    /// </summary>
    public enum Phase
    {
        Distance,
        CurrencyFadeIn,
        Currency,
        CurrencyShards,
        ExperienceFadeIn,
        Experience,
        NextLevelRewards,
        LevelUp,
        LevelUpNextRewards,
        Done
    }

    [SerializeField]
    Button ForwardButton;

    [SerializeField]
    Button SkipButton;

    /// <summary>
    /// Count-up lengths in seconds: m_currencyDuration is used for both the coin and shard
    /// counters, and m_experienceDuration goes to the HUD experience bar animation.
    /// </summary>
    [Header("Phase duration")]
    [SerializeField]
    [Tooltip("Countup Duration")]
    float m_distanceDuration = 1.5f;
    [Tooltip("Countup Duration")]
    [SerializeField]
    float m_currencyDuration = 1.5f;
	[SerializeField]
	[Tooltip("Countup Duration")]
	float m_experienceDuration = 1.5f;

    [Header("Phases")]
    [SerializeField]
    public ResultsDistancePhase m_distancePhase;
	[SerializeField]
	public ResultsCurrencyPhase m_currencyPhase;
	[SerializeField]
	public ResultsCurrencyShardPhase m_currencyShardPhase;
	[SerializeField]
    public ResultsNextUnlockPhase m_nextUnlockPhase;

    [Header("Extra Cool Stuff")]
    [SerializeField]
    GameObject m_shareRecordingButton;

    private Animator m_animator;
    private Canvas m_canvas;
    /// <summary>
    /// Set by ApplyExperience when the level rose; decides whether the end of the flow opens the
    /// level-up popup or just shows the continue button.
    /// </summary>
    private bool m_hasLeveledUp = false;
    /// <summary>
    /// Set once the level-up popup is opened; together with RecreateInFlow being false, it makes
    /// the next entry count as a return from that popup.
    /// </summary>
    private bool m_comingFromPopUp = false;
    /// <summary>
    /// One-shot guards so the HUD coin flash, shard flash and experience bar play once even when
    /// both skipping and the normal flow request them; _OnButtonClick_TransitionToNext clears them.
    /// </summary>
    private bool m_hasSeenFlash = false;
    private bool m_hasSeenShardFlash = false;
    /// <summary>
    /// Set by the first Skip press; the next advancing IncrementPhase then plays every remaining
    /// display at once, and Update clears it after the final phase.
    /// </summary>
    private bool m_flowCompleted = false;
    /// <summary>
    /// Requests that Update consumes: m_showFinalPhase opens the level-up popup if one was earned,
    /// and m_showContinueButton reveals ForwardButton.
    /// </summary>
    private bool m_showFinalPhase = false;
    private bool m_hasSeenExperience = false;
    private bool m_showContinueButton = false;

    /// <summary>
    /// Set to true by the continue button and to false when the level-up popup opens; it decides
    /// whether the next activation runs the full award flow or resumes at the next-unlock
    /// animation.
    /// </summary>
    public bool RecreateInFlow
    {
        get;
        set;
    }

    /// <summary>
    /// Looks the Canvas up on first use, so the transition callbacks still get it if they run
    /// before Awake has cached it.
    /// </summary>
    private Canvas Canvas
    {
        get
        {
            if (m_canvas == null)
            {
                m_canvas = GetComponent<Canvas>();
            }

            return m_canvas;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        m_animator = GetComponent<Animator>();
        m_canvas = GetComponent<Canvas>();

        InitialiseButtonSFX();
    }

	protected override void OnEnable()
	{
		base.OnEnable();
        // A return from the level-up popup must stop here, or the currency, experience and
        // statistics of the same run would be awarded a second time.
        if (RecreateInFlow == false && m_comingFromPopUp == true)
        {
            return;
        }

        if (GameEventManager.Instance.EnteredResultsScreen != null)
        {
            GameEventManager.Instance.EnteredResultsScreen();
        }

        // Stays hidden until ShowContinueButton runs at the end of the flow.
        if (ForwardButton != null)
        {
            ForwardButton.gameObject.SetActive(false);
        }

        if (PerkManager.Instance.CanAffordPerkSlotsFromProfile() == false)
        {
            // Perks were given back at results screen, so we dont't have enough perk slots to fit the perks that
            // were given back - remove all perks so the player doesn't have to face a lot of annoying message windows
            // at the hangar.
            PerkManager.Instance.RemovePerksFromAllSlots();
        }
        
        // Only soft currency is doubled: for example, 150 coins with the doubler adds 300 to the
        // profile. Shards are added as accumulated.
        int coinCount = (int)Game.Instance.RunStatTracker.SoftCurrencyAccumulated;
        bool coinDoublerActive = PremiumManager.Instance.CoinDoublerActive; 
        if (coinDoublerActive == true)
        {
            coinCount *= 2;
        }
        
        Profile.PlayerProfile.SoftCurrency.Increase(coinCount, Profile.ProfileCurrency.ChangeType.Awarded, true);
        Profile.PlayerProfile.HardCurrency.Increase((int)Game.Instance.RunStatTracker.HardCurrencyAccumulated, Profile.ProfileCurrency.ChangeType.Awarded, true);
        
        // At max level no experience is applied and the next-unlock phase shows its max-level
        // state; the NoExperience animator bool below uses the same check.
        if (LevelUpManager.Instance.PlayerAtMaxLevel)
        {
            Log.Info("Player at max level, skipping updating experience!");
            m_nextUnlockPhase.InitialiseMaxLevel();
        }
        else
        {
            // ApplyExperience must come first: InitialiseLevelUpRewards derives the starting level
            // from the new level minus levelsEarned, and InitialiseNextLevelRewards looks one
            // level above the new level.
            int levelsEarned = ApplyExperience();
            InitialiseLevelUpRewards(levelsEarned);
            InitialiseNextLevelRewards();
        }

        // These only prepare the phase components and HUD count-ups from the run tracker; the
        // count-ups start later, in PlayPhase or through the flash methods.
        InitialiseCurrencyCounter(coinDoublerActive);
        InitialiseCurrencyShardCounter();
        InitialiseDistanceCounter();

        // RecordScore raises the profile's greatest distance. The high-score checks below compare
        // against the run's GreatestDistance, read when the run began, so they still see a new best.
        RecordScore();
        
        // This advertising moment is saved on any new best, online or not, whereas RecordScore and
        // the NewBest bool both also require being online.
        if (Game.Instance.RunStatTracker.BestDistanceThisPlayThrough > Game.Instance.RunStatTracker.GreatestDistance)
        {
            AdvertisingManager.Instance.SaveKiipMoment("highscore", 0.0);
        }
        
        bool newHighScore = NetworkState.CurrentState == NetworkState.Status.Online && 
                            Game.Instance.RunStatTracker.BestDistanceThisPlayThrough > Game.Instance.RunStatTracker.GreatestDistance;
        
        // These bools pick the animated phases: there is no new-best display offline, and the
        // currency, shard and experience phases drop out when nothing was earned or the player is
        // at max level.
        m_animator.SetBool("NewBest", newHighScore);
        m_animator.SetBool("NoCurrency", m_currencyPhase.EarnedMoreThanZero == false);
        m_animator.SetBool("NoShards", m_currencyShardPhase.EarnedMoreThanZero == false);
        m_animator.SetBool("NoExperience", LevelUpManager.Instance.PlayerAtMaxLevel);

		PlayerProfile.GameStatistics.UpdateDaysPlayed();
        
        Game.Instance.RunStatTracker.UpdateCompletedRuns();
        
        if (AchievementsManager.Instance != null)
        {
            AchievementsManager.Instance.OnGameEnd();
        }

        // Also clears each daily mission's WasCompletedThisRun flag after reporting it.
        FireGameEndAnalyticsEvents();

        AudioManager.Instance.MusicGroup.IncrementTrack();
        AudioManager.Instance.MusicGroup.SetOutroSubTrack();

        // The store button is disabled here, and Update keeps it disabled on every frame.
        UIController.Instance.ShowGarageHud();
        UIController.Instance.HUD.EnableStoreButton(false);
		
		// The end of the first run is the end of the new-user flow: after-run adverts, upsells and
		// Kiip rewards may follow from now on.
		PlayerProfile.NUF.Completed = true;

		// Saves locally and then to the cloud, after every profile change above, so both saves
		// hold this run's awards.
		PlayerProfile.Save();
		CloudSaveManager.Instance.Save(false);
    }

    protected override void Update()
    {
        base.Update();
        // Re-disabled on every frame so nothing else can turn the store button on while the
        // results show; it comes back when leaving for the leaderboard, or when the screen is
        // deactivated with RecreateInFlow set.
        UIController.Instance.HUD.EnableStoreButton(false);

        // Deferred from IncrementPhase or PlayPhase. Opening the popup records m_comingFromPopUp
        // and clears RecreateInFlow, so the screen's next activation counts as a return. Without a
        // level-up, this branch only clears the flags.
        if (m_showFinalPhase == true)
        {
            if(m_hasLeveledUp == true)
            {  
                PopupManager.Instance.OpenPopup<LevelUpPopUp>(false);
                m_comingFromPopUp = true;
                RecreateInFlow = false;
            }

            m_flowCompleted = false;
            m_showFinalPhase = false;
        }

        if (m_showContinueButton == true)
        {
            ShowContinueButton();
            m_showContinueButton = false;
        }
    }

    /// <summary>
    /// Stops the distance and currency count-ups, then fires Next unless the step is a FadeIn.
    /// After a Skip, it first calls m_currencyPhase.Play(false), plays the next-unlock phase, the
    /// HUD experience bar and any earned flashes, and asks Update for the final phase; the one-shot
    /// guards keep later calls from repeating these.
    /// </summary>
    public void IncrementPhase(Phase phase)
    {
        m_currencyPhase.Stop();
        m_distancePhase.Stop();
        
        if (phase != Phase.CurrencyFadeIn && phase != Phase.ExperienceFadeIn)
        {
            if (m_flowCompleted == true)
            {  
                m_showFinalPhase = true;

                m_currencyPhase.Play(false);
                m_nextUnlockPhase.Play();

                if (LevelUpManager.Instance.PlayerAtMaxLevel == false)
                {
                    _PlayExperienceBarHUD();
                }
                
                if (m_currencyPhase.EarnedMoreThanZero)
                {
                    _PlayCoinHUDFlash();            
                }

                if (m_currencyShardPhase.EarnedMoreThanZero)
                {
                    _PlayShardHUDFlash();
                }
            }

            m_animator.SetTrigger("Next");
        }
    }

    /// <summary>
    /// Starts the phase component for the given step; steps with empty cases need no work here.
    /// </summary>
    public void PlayPhase(Phase phase)
    {
        switch (phase)
        {
            case Phase.Distance:
                {
                    m_distancePhase.Play();
                }
                break;
            case Phase.CurrencyFadeIn:
                {
                    m_currencyPhase.Enable();
                }
                break;
            case Phase.Currency:
                {
                    m_currencyPhase.Play(true);
                }
                break;
            case Phase.CurrencyShards:
                {
                    m_currencyShardPhase.Play(true);
                }
                break;
            case Phase.ExperienceFadeIn:
                {
                }
                break;
            case Phase.Experience:
                {
                }
                break;
            // Reaching the next-unlock step ends the normal flow: after a level-up, Update opens
            // the popup; otherwise Update shows the continue button.
            case Phase.NextLevelRewards:
                {
                    m_nextUnlockPhase.Play();

                    if (m_hasLeveledUp == true)
                    {
                        m_showFinalPhase = true;
                    }
                    else
                    {
                        m_showContinueButton = true;
                    }
                }
                break;
            case Phase.LevelUp:
                {
                }
                break;
            case Phase.LevelUpNextRewards:
                {
                }
                break;
            case Phase.Done:
                {
                }
                break;
        }
    }

    public override void OnBeginTransitionIn()
    {
        // Makes the screen start transparent, if it has a CanvasGroup, before the canvas is shown.
        CanvasGroup group = GetComponent<CanvasGroup>();
        if (group != null)
        {
            group.alpha = 0.0f;
        }
        
        Canvas.enabled = true;
        gameObject.SetActive(true);
    }

    public override void OnTransitionInFinished()
    {
        Canvas.enabled = true;
        gameObject.SetActive(true);

        // A return from the level-up popup jumps the animator straight to the ResultsNextUnlock
        // state and queues the continue button; a fresh entry selects the Skip button instead.
        if (RecreateInFlow == false && m_comingFromPopUp == true)
        {
            m_showContinueButton = true;
            m_animator.Play("ResultsNextUnlock");
        }
        else
        {
            SetSelected(SkipButton.gameObject);
        }
    }

    public override void OnBeginTransitionOut()
    {
        StopSFX();
    }

    public override void OnTransitionOutFinished()
    {
        // Deactivating the GameObject makes the next activation run OnEnable's full award flow;
        // hiding only the canvas leaves the object active, so OnEnable does not fire again on
        // return.
        if (RecreateInFlow == true)
        {
            UIController.Instance.HUD.EnableStoreButton(true);
            gameObject.SetActive(false);
        }
        else
        {
            Canvas.enabled = false;
        }

        StopSFX();
    }

    private void InitialiseNextLevelRewards()
    {
        // For example, at level 5 the phase shows level 6's rewards; if level 6 isn't a valid
        // level, it shows the max-level state.
        int nextLevel = Profile.PlayerProfile.Experience.CurrentLevel + 1;
        IList<GameReward> nextLevelRewards = null;
        if (LevelUpManager.Instance.IsValidLevel(nextLevel) == true)
        {
            nextLevelRewards = LevelUpManager.Instance.GetRewardsFromLevel(nextLevel);
            m_nextUnlockPhase.Initialise(nextLevelRewards, nextLevel);
        }
        else
        {
            m_nextUnlockPhase.InitialiseMaxLevel();
        }
    }

    private void InitialiseLevelUpRewards(int levelsEarned)
    {
        int currentLevel = Profile.PlayerProfile.Experience.CurrentLevel;
        // Recovers the level held before the run: level 5 with 2 levels earned gives prevLevel 3,
        // so the rewards for levels 4 and 5 are activated and handed to the level-up popup. With 0
        // levels earned, both lists are empty.
        int prevLevel = currentLevel - levelsEarned;

        IList<GameReward> allNewRewards;
        IList<LevelUpManager.LevelUpReward> rewards;

        GetRewards(currentLevel, prevLevel, out allNewRewards, out rewards);

        RewardHandler.Instance.ActivateRewards(allNewRewards, false, true, false, false, "levelup");

        // set the data on the popup!
        LevelUpPopUp popup = PopupManager.Instance.GetPopup<LevelUpPopUp>();
        popup.Initialise(rewards);
    }

    private void GetRewards(int currentLevel, int prevLevel, out IList<GameReward> allNewRewards, out IList<LevelUpManager.LevelUpReward> rewards)
    {
        allNewRewards = new List<GameReward>();
        rewards = new List<LevelUpManager.LevelUpReward>();

        // Walks the levels above prevLevel up to currentLevel inclusive, flattening each level's
        // rewards into allNewRewards; the rewards list is also passed by ref to
        // GetRewardsFromLevel.
        for (int levelIndex = prevLevel + 1; levelIndex <= currentLevel; levelIndex++)
        {
            IList<GameReward> levelRewards = LevelUpManager.Instance.GetRewardsFromLevel(levelIndex, ref rewards);
            foreach (GameReward reward in levelRewards)
            {
                allNewRewards.Add(reward);
            }
        }
    }

    private int ApplyExperience()
    {
        // Converts the run's total distance to experience and compares the level before and after
        // AddExperience: level 3 rising to 5 returns 2 and sets m_hasLeveledUp. The old level and
        // experience are read first so the HUD bar can animate from them.
        int experienceEarned = LevelUpManager.ConvertDistanceToExperience((int)Game.Instance.RunStatTracker.TotalDistanceTravelled);
        int startCurrentLevel = Profile.PlayerProfile.Experience.CurrentLevel;
        int startCurrentExperience = Profile.PlayerProfile.Experience.Experience;

		LevelUpManager.Instance.AddExperience(experienceEarned);
        int currentLevel = Profile.PlayerProfile.Experience.CurrentLevel;

        m_hasLeveledUp = (currentLevel > startCurrentLevel);

        int levelsEarned = currentLevel - startCurrentLevel;

        // Kick off the HUD experience stuff
        UIController.Instance.HUD.ExperienceBar.InitialiseAnimation(startCurrentLevel, startCurrentExperience, experienceEarned, levelsEarned, m_experienceDuration);

        return levelsEarned;
    }

    private void InitialiseCurrencyCounter(bool doublerActive)
    {
        int coinCount = (int)Game.Instance.RunStatTracker.SoftCurrencyAccumulated;
        if (doublerActive == true)
        {
            coinCount *= 2;
        }
        
        // The phase receives the raw coin count plus the doubler flag, while the HUD count-up
        // receives the doubled total that was added to the profile.
        m_currencyPhase.Initialise((int)Game.Instance.RunStatTracker.SoftCurrencyAccumulated, m_currencyDuration, doublerActive);
        UIController.Instance.HUD.GarageCurrencyDisplay.InitialiseCurrencyCountUp(RewardType.SoftCurrency, coinCount, m_currencyDuration);
    }

	private void InitialiseCurrencyShardCounter()
	{
		// Shards reuse the currency duration and are counted up unmodified in both the phase and
		// the HUD.
		m_currencyShardPhase.Initialise((int)Game.Instance.RunStatTracker.HardCurrencyAccumulated, m_currencyDuration);
		UIController.Instance.HUD.GarageCurrencyDisplay.InitialiseCurrencyCountUp(RewardType.HardCurrency, (int)Game.Instance.RunStatTracker.HardCurrencyAccumulated, m_currencyDuration);
	}

    private void InitialiseDistanceCounter()
    {
        // Passes this run's best distance with the tracker's GreatestDistance.
        m_distancePhase.Initialise(Game.Instance.RunStatTracker.BestDistanceThisPlayThrough, Game.Instance.RunStatTracker.GreatestDistance, m_distanceDuration);
    }

    private void RecordScore()
    {
        // Only an online run can write a new greatest distance to the profile, and
        // HighScoreSet(true) is recorded with it.
        if (NetworkState.CurrentState == NetworkState.Status.Online && Game.Instance.RunStatTracker.BestDistanceThisPlayThrough > Game.Instance.RunStatTracker.GreatestDistance)
        {
            PlayerProfile.GameStatistics.SetGreatestDistance(Game.Instance.RunStatTracker.BestDistanceThisPlayThrough);
            PlayerProfile.GameStatistics.HighScoreSet(true);
        }
    }

    /// <summary>
    /// Stops the experience, distance and coin counting sounds; this is called both when leaving
    /// begins and when it finishes.
    /// </summary>
    private void StopSFX()
    {
        AudioManager.Instance.StopManagedSFX(FRAudioLibrary.Instance.ExperienceCounting, false);
        AudioManager.Instance.StopManagedSFX(FRAudioLibrary.Instance.DistanceCounting, false);
        AudioManager.Instance.StopManagedSFX(FRAudioLibrary.Instance.CoinCounting, false);
    }

    private void ShowContinueButton()
    {
        if (ForwardButton != null)
        {
            ForwardButton.gameObject.SetActive(true);
            // Also marks the leaderboard screen as entered from the results; the button only takes
            // focus when iOS controllers are enabled.
            UIController.Instance.LeaderBoardScreen.IsComingFromResults = true;

            if (IOSControllerManager.Instance.ControllersEnabled == true)
            {
                SetSelected(ForwardButton.gameObject);
            }
        }
    }

    private void PlayCoinHUDFlash()
    {
        // Starts the HUD coin count-up, the coin flash and its sound at most once per results
        // flow.
        if (m_hasSeenFlash == false)
        {
            UIController.Instance.HUD.GarageCurrencyDisplay.PlayCountUp(RewardType.SoftCurrency);
            UIController.Instance.HUD.GarageCurrencyDisplay.PlayCoinFlash();
            AudioManager.Instance.PlayManagedSFX(FRAudioLibrary.Instance.CoinFlash, false);

            m_hasSeenFlash = true;
        }
    }

    private void PlayShardHUDFlash()
    {
        // Same as the coin flash, for shards, and it reuses the coin flash sound.
        if (m_hasSeenShardFlash == false)
        {
            UIController.Instance.HUD.GarageCurrencyDisplay.PlayCountUp(RewardType.HardCurrency);
            UIController.Instance.HUD.GarageCurrencyDisplay.PlayShardFlash();
            AudioManager.Instance.PlayManagedSFX(FRAudioLibrary.Instance.CoinFlash, false);

            m_hasSeenShardFlash = true;
        }
    }

    private void PlayExperienceBarHUD()
    {
        // Starts the HUD experience bar at most once per results flow.
        if (m_hasSeenExperience == false)
        {
            UIController.Instance.HUD.ExperienceBar.Play(true);

            m_hasSeenExperience = true;
        }
    }
    
    private void FireGameEndAnalyticsEvents()
    {
        // Nothing is sent when Analytics.Event returns null. ContinueType reads Gem for any run
        // that was not a video retry, including runs with no continue.
        AnalyticEvent evt = Analytics.Event("Game End");
        if (evt == null)
        {
            return;
        }

        ProfileGameStatistics stats = PlayerProfile.GameStatistics;
        RunStatTracker tracker = Game.Instance.RunStatTracker;

        evt.AddString("GameMode", "standard");
        evt.AddInt("RunLength", (int)tracker.TotalDistanceTravelled);
        evt.AddString("DeathPosition", tracker.DeathGlobalPosition.ToString());
        evt.AddString("DeathLocalOffset", tracker.DeathLocalTileOffset.ToString());
        evt.AddString("DeathTileName", tracker.DeathTileName);
        evt.AddString("CauseOfDeath", (tracker.DeathByPursuer == true) ? "Pursuer" : "Crash");
        evt.AddInt("MapSeed", MapSeedManager.Instance.Seed);
        evt.AddInt("RunNumber", stats.GameCount);
        evt.AddFloat("RunDuration", tracker.RunDuration);
        evt.AddInt("PlayerXP", PlayerProfile.Experience.Experience);
        evt.AddInt("ContinueUsed", (tracker.IsRetry == true) ? 1 : 0);
        evt.AddString("ContinueType", (tracker.WasVideoRetry == true) ? "Video" : "Gem");
        evt.AddInt("RunsWithoutHighscore", stats.RunsSinceHighScore);
        evt.AddInt("SoftCurrencyEarned", (int)tracker.SoftCurrencyAccumulated);
        evt.AddInt("HardCurrencyEarned", (int)tracker.HardCurrencyAccumulated);
        evt.AddInt("AchievementsUnlocked", tracker.AchievementsCompleted);
        evt.AddInt("DailyMissionsComplete", tracker.DailyMissionsCompleted);
        evt.AddInt("PerksUsed", tracker.PerkSetUsed);
        evt.AddInt("PowerupsCollected", tracker.PowerUpsUsed);

        // Pursuer difficulty values are added only when a pursuer exists, each sampled from its
        // time curve.
        Pursuer pursuer = Game.Instance.Pursuer;
        if (pursuer == true)
        {
            evt.AddFloat("PursuerSpeed", pursuer.EvaluateTimeCurve(Pursuer.DifficultyCurve.PursuerSpeed));
            evt.AddFloat("PursuerStabilityTime", pursuer.EvaluateTimeCurve(Pursuer.DifficultyCurve.LaserStabilityTime));
            evt.AddFloat("PursuerLockDuration", pursuer.EvaluateTimeCurve(Pursuer.DifficultyCurve.LaserLockDuration));
        }

        evt.AddInt("PursuerLastEvade", tracker.LastPursuerEvade);
        evt.AddInt("PursuerFirstEvade", tracker.FirstPursuerEvade);
        evt.AddInt("PursuerEvadeCount", tracker.PursuerEvadedCount);
        evt.AddFloat("PursuerDuration", tracker.AccumRunDuration);

        // The skin is reported only when both a current ship and its skin exist.
        ShipModel model = ShipManager.Instance.CurrentShip;
        if (model != null && model.CurrentSkin != null)
        {
            evt.AddString("SkinID", ShipManager.Instance.CurrentShip.CurrentSkin.Type.ToString());
        }

        DailyMissionSet missionSet = DailyMissionManager.Instance.MissionSet;
        if (missionSet != null)
        {
            // Keys are numbered from 1: index 0 gives MissionID1 and Mission1Completed. Null
            // entries are skipped but keep their number.
            for (int missionIndex = 0; missionIndex < missionSet.Missions.Count; missionIndex++)
            {
                DailyMission mission = missionSet.Missions[missionIndex];
                if (mission != null)
                {
                    evt.AddString(string.Format("MissionID{0}", missionIndex + 1), mission.MissionType.ToString());
                    evt.Add(string.Format("Mission{0}Completed", missionIndex + 1), mission.WasCompletedThisRun);

                    // Cleared after reporting, so the flag starts fresh for the next run.
                    mission.WasCompletedThisRun = false;
                }
            }
        }

        evt.Send();
    }

    /* ==========================================================
     * == Input ====
     * ==========================================================
     */



    public void _OnButtonClick_Skip()
    {  
        // Only the first press counts. It sets the animator's Skip bool and marks the flow
        // completed, so the next advancing IncrementPhase plays all remaining displays; the
        // experience bar starts now unless the player is at max level.
        if (m_flowCompleted == false)
        {  
            m_flowCompleted = true;
            m_animator.SetBool("Skip", true);

            if (LevelUpManager.Instance.PlayerAtMaxLevel == false)
            {
                _PlayExperienceBarHUD();
            }
        }
    }

    /// <summary>
    /// Ends the results flow: clears the one-shot guards, discards the screen recording, switches
    /// the game to the hangar and transitions forward to the leaderboard. Setting RecreateInFlow
    /// and clearing m_comingFromPopUp makes the next activation award a new run.
    /// </summary>
    public void _OnButtonClick_TransitionToNext()
    {
        m_flowCompleted = false;
        m_hasSeenFlash = false;
        m_hasSeenShardFlash = false;
        m_hasSeenExperience = false;

        ScreenRecorder.Instance.DiscardRecording();

        HangarController.Instance.EnterLeaderboard();
        Game.Instance.SetState(Game.GameState.Hangar);

        UIController.Transitioner.Transition(UITransitioner.TransitionType.Forward, this, UIController.LeaderBoardScreen);
        UIController.ReturnToGarageState();

        UIController.Instance.HUD.EnableStoreButton(true);

        m_comingFromPopUp = false;
        RecreateInFlow = true;
    }

    public void _OnButtonClick_ShareScore()
    {
        StartCoroutine(ShareAndroidThing(false));
    }

    /// <summary>
    /// Reads the bundled share image through WWW, since streaming assets may not be plain files,
    /// for example inside an Android APK, and copies it to persistent storage so the share call
    /// gets a real file path. Both message variants join the localized survived text, which
    /// includes the run's best distance, and the challenge text with a full stop.
    /// </summary>
    private IEnumerator ShareAndroidThing(bool cake)
    {
		string uriOfDatasetInObb = Application.streamingAssetsPath + "/fr_social_nometric_800x400_01.png";

		WWW www = new WWW(uriOfDatasetInObb);
		yield return www;

		// share
		{
			File.WriteAllBytes(Application.persistentDataPath + "/fr_social_nometric_800x400_01.png", www.bytes);
			string shareImagePath = Application.persistentDataPath + "/fr_social_nometric_800x400_01.png";

			string survivedText = UILocalise.GetLocalizedString("ID_SOCIAL_SURVIVED", Utilities.FormatDistance(Game.Instance.RunStatTracker.BestDistanceThisPlayThrough));
			string challengeText = UILocalise.GetLocalizedString("ID_SOCIAL_CHALLENGE");

			SocialShareManager.ShareMessage(survivedText + ". " + challengeText, 
														survivedText + ". " + challengeText + " #BreakneckGame",
														"http://share.example/bn",
														shareImagePath);
                                                        
		}
    }

    public void _OnButtonClick_ShareRecording()
    {
        ScreenRecorder.Instance.DisplayRecording();
    }

    /// <summary>
    /// Public forwarders to the guarded HUD methods; IncrementPhase and the Skip handler call
    /// these, and the guards make repeated calls do nothing until the flow resets.
    /// </summary>
    public void _PlayCoinHUDFlash()
    {
        PlayCoinHUDFlash();
    }

    public void _PlayShardHUDFlash()
    {
        PlayShardHUDFlash();
    }

    public void _PlayExperienceBarHUD()
    {
        PlayExperienceBarHUD();
    }
}
