using UnityEngine;
using UnityEngine.UI;

using MelriLor.Core;

/// <summary>
/// Between-zone summary. Distance counting starts from the previous zone's distance, and the state
/// is reset when a fresh run begins.
/// </summary>
public class UIBetweenZoneDisplay : MonoBehaviour
{
    private const string BetweenZoneKey = "ID_ZONE_FORMAT";
    
    public Text ZoneNumber;
    public Text ZoneTitle;
    public Text ZoneSubtitle;

    public Text CurrentDistance;
    public Text BestDistance;

    [SerializeField]
    private Slider m_distanceSlider;

    [SerializeField]
    private Transform m_bestDistanceInfo;

    [SerializeField]
    private Text ShardCounter;
    
    private Animator m_animator;

    private int m_previousZoneDistance;

    private bool m_newBestPreviouslyReached;

    private bool m_isNewBest;

    private bool m_setNewBestFlagInAnimator;

    [SerializeField]
    private bool m_playCountingSound = true;
    
    private void Awake()
    {
        m_animator = GetComponent<Animator>();
    }
    
    private void Start()
    {
        GameEventManager.Instance.StateChanged += OnGameStateChanged;
    }

    private void OnDestroy()
    {
        GameEventManager.Instance.StateChanged -= OnGameStateChanged;
    }

    private void OnGameStateChanged(Game.GameState state)
    {
        // Reads Game.Instance.State rather than the state argument.
        if (Game.Instance.State == Game.GameState.FreshRun)
        {
            m_animator.SetBool("NewBest", false);
            m_previousZoneDistance = 0;
            m_newBestPreviouslyReached = false;
        }
    }

    private bool IsFirstPlaythrough()
    {
        // A greatest distance of zero counts as a first playthrough, so no new best and no
        // best-distance info are shown.
        return Game.Instance.RunStatTracker.GreatestDistance==0;
    }

    public void Play(int zoneNumber, string zoneTitle, string zoneSubtitle)
    {
        int currentDistance = Game.Instance.RunStatTracker.DistanceTravelled;
        int bestDistance = Game.Instance.RunStatTracker.GreatestDistance;

        // A new best needs a previous best, an online connection and a strictly greater distance.
        // An equal distance is not a new best.
        m_isNewBest = !IsFirstPlaythrough() && NetworkState.CurrentState == NetworkState.Status.Online && currentDistance > bestDistance;


        // In animation, while playing (Playing leading to distance counting) the animation still counts as the previous frame,
        // IE we are off by one, so set a flag when playing and if not playing check no reached it in the frame before then enable the sound
        
        m_setNewBestFlagInAnimator = m_isNewBest && !m_newBestPreviouslyReached;

        m_animator.SetBool("Play", true);
        
        // zoneNumber is zero-based, so zone 0 is shown as 1.
        Utilities.SetText(ZoneNumber, UILocalise.GetLocalizedString(BetweenZoneKey, zoneNumber+1));
        Utilities.SetText(ZoneTitle, UILocalise.GetLocalizedString(zoneTitle));
        Utilities.SetText(ZoneSubtitle, zoneSubtitle);

        // The text starts at the previous zone's distance so the counter animates upward from
        // there.
        Utilities.SetText(CurrentDistance, Utilities.FormatDistanceWithMeasurement(m_previousZoneDistance));
        Utilities.SetText(BestDistance, Utilities.FormatDistanceWithMeasurement(bestDistance));

        PremiumManager pm = Singleton<PremiumManager>.Instance;
        if (pm)
        {
            if (pm.ShardCollectionEnabled)
            {
                ShardCounter.transform.parent.gameObject.SetActive(true);
                int shardCount = pm.NumberShardsCollectedInSection(zoneNumber);
                int totalCount = pm.NumberOfShardsPerZone;
                Utilities.SetText(ShardCounter, string.Format("{0} / {1}", shardCount, totalCount));
            }
            else
            {
                ShardCounter.transform.parent.gameObject.SetActive(false);
            }
        }
        
        if (IsFirstPlaythrough() || NetworkState.CurrentState == NetworkState.Status.Offline || m_setNewBestFlagInAnimator)
        {
            m_bestDistanceInfo.gameObject.SetActive(false);
        }
        else
        {
            m_bestDistanceInfo.gameObject.SetActive(true);
        }
        
        AnimateDistanceValuesAndSlider(currentDistance, bestDistance);

        m_previousZoneDistance = currentDistance;
        // Kept for the next zone of the same run, and reset by OnGameStateChanged on FreshRun.
        m_newBestPreviouslyReached = m_isNewBest;
    }

    /// <summary>
    /// Scales the duration by progress toward the best distance. For example, 500 of 1000 gives a
    /// ratio of 0.5 and 1.25 s. Lerp clamps the ratio at 1, so the maximum is 1.5 s. A best of 0
    /// gives NaN or infinity here.
    /// </summary>
    private float calculateAnimateTime(int currentDistance, int bestDistance)
    {
        var lerpScale = ((float)currentDistance) / bestDistance; // relative to best distance, so if achieved best distance = 1.

        return Mathf.Lerp(1.0f, 1.5f, lerpScale);
    }

    private void AnimateDistanceValuesAndSlider(int currentDistance, int bestDistance)
    {
        int originalBestDistance = bestDistance;

        // Once the current distance exceeds the best, the best is raised to match, so the slider
        // ends at full and the new-best counter runs.
        if (currentDistance > bestDistance)
        {
            bestDistance = currentDistance;
        }

        var animateTime = calculateAnimateTime(currentDistance, bestDistance);

        // Animate the progress slider
        // Deactivate the slider if it's the first playthrough, no need to show it taking the distance player has already done away!
        if (!IsFirstPlaythrough() && NetworkState.CurrentState == NetworkState.Status.Online && !m_newBestPreviouslyReached)
        {
            var sliderLerp = SmoothingUtilities.FloatLerp(this, (float)m_previousZoneDistance / (float)bestDistance, (float)currentDistance / (float)bestDistance, animateTime, OnSliderChanged);
            sliderLerp.Delay = 1.0f;
            sliderLerp.Play();
        }
        else
        {
            m_distanceSlider.value = 1.0f;
        }

        // Animate the best distance
        if (currentDistance == bestDistance)
        {
            // Being done separate to distance counting in case of that needing off by one fix,
            // the animation itself works well in the next frame if the best distance is incremented earlier
            // but the traveled distance is incremented on frame early, so there's a need to be able to animate the best distance
            // seperately with an offset where apporpriate
            var newBestReachedLerp = SmoothingUtilities.FloatLerp(this, originalBestDistance, bestDistance, animateTime, OnBestDistanceChanged);
            newBestReachedLerp.Delay = 1.0f;
            newBestReachedLerp.Play();
        }

        // Animate the distance value at the end
        var lerp = SmoothingUtilities.FloatLerp(this, m_previousZoneDistance, currentDistance, animateTime, OnDistanceChanged);
        lerp.Delay = 1.0f;
        lerp.OnFinished += OnCountingFinished;
        lerp.Play();
    }

    private void OnDistanceChanged(float newValue)
    {
        Utilities.SetText(CurrentDistance, Utilities.FormatDistanceWithMeasurement((int)newValue));

        // The animator's NewBest flag is set on the first counting tick rather than in Play, so
        // the animation lines up with the one-frame lag described above.
        if (m_setNewBestFlagInAnimator)
        {
            // let animation know that its time for it to take over before sounds start 
            m_setNewBestFlagInAnimator = false;
            m_animator.SetBool("NewBest", true);
        }
        
        if (m_playCountingSound)
            Singleton<AudioManager>.Instance.PlayManagedSFX(Singleton<FRAudioLibrary>.Instance.DistanceCounting, true);
    }
    
    private void OnBestDistanceChanged(float newValue)
    {
        Utilities.SetText(BestDistance, Utilities.FormatDistanceWithMeasurement((int)newValue));
    }

    private void OnSliderChanged(float newValue)
    {
        m_distanceSlider.value = newValue;
    }

    /// <summary>
    /// Unsubscribes itself so the smoother does not keep a reference to this handler.
    /// </summary>
    private void OnCountingFinished(SmoothingUtilities.Smoother smoother)
    {
        smoother.OnFinished -= OnCountingFinished;
        Singleton<AudioManager>.Instance.StopManagedSFX(Singleton<FRAudioLibrary>.Instance.DistanceCounting, false);
    }

    public void Stop()
    {
        m_animator.SetBool("Play", false);
    }
}
