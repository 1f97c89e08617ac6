/*
 * Shows the player's soft currency, hard currency and tokens, each through a Counter that Update
 * refreshes every frame unless one of the two hold flags is set. Each counter aims at the
 * profile's current amount less its undisplayed part. StartCount zeroes that part and starts a
 * timed count from a chosen value. ActivateRewards uses StartCount from the count now shown, and
 * PlayCountUp uses it from the value InitialiseCurrencyCountUp stored, so that call must come
 * first. CounterOf and CurrencyOf map the three reward types to counters and profile currencies;
 * any other type gives null and is ignored.
 */
using System.Collections.Generic;
using Profile;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD's coin, shard and token counts. An amount added to the profile with its display deferred
/// is not shown until the HUD counts it in (PlayCountUp after InitialiseCurrencyCountUp, or
/// ActivateRewards); while DelayUpdateUntilAnimationStarts or DeductDuplicateSkinValue is set the
/// counts hold still.
/// </summary>
public class UIGarageCurrencyDisplay : MonoBehaviour
{
    [SerializeField]
    private Text m_softText;
    [SerializeField]
    private Text m_hardText;
    [SerializeField]
    private Text m_tokenText;
    [SerializeField]
    private float m_rewardCountDuration = 1f;

    /// <summary>
    /// Count state per currency: From and Duration set the counted range and time, Elapsed advances
    /// in Update while Counting is set, and Shown keeps the last value written, which is 0 until
    /// the first Update.
    /// </summary>
    private class Counter
    {
        public float From;
        public float Duration;
        public float Elapsed;
        public bool Counting;
        public int Shown;
    }

    private readonly Counter m_soft = new Counter();
    private readonly Counter m_hard = new Counter();
    private readonly Counter m_tokens = new Counter();

    public bool DelayUpdateUntilAnimationStarts { get; set; }
    public bool DeductDuplicateSkinValue { get; set; }

    public int ShownSoftCurrency { get { return m_soft.Shown; } }
    public int ShownHardCurrency { get { return m_hard.Shown; } }

    /// <summary>
    /// Counts each currency of the rewards in, from the count shown to the profile's.
    /// </summary>
    public void ActivateRewards(IList<GameReward> rewards)
    {
        DelayUpdateUntilAnimationStarts = false;
        foreach (GameReward reward in rewards)
        {
            ProfileCurrency currency = CurrencyOf(reward.Type);
            if (currency != null)
            {
                Counter counter = CounterOf(reward.Type);
                // Starting from counter.Shown continues the count from what is on screen; a type
                // listed twice just restarts its count from there.
                StartCount(counter, currency, counter.Shown, m_rewardCountDuration);
            }
        }
    }

    /// <summary>
    /// Sets up a count of the last amount earned, up to the profile's, to be played by PlayCountUp.
    /// </summary>
    public void InitialiseCurrencyCountUp(RewardType type, int amount, float duration)
    {
        Counter counter = CounterOf(type);
        ProfileCurrency currency = CurrencyOf(type);
        if (counter != null && currency != null)
        {
            // The count starts amount below the profile's current value: current 150 and amount 50
            // give From 100. Counting is cleared, so Update keeps showing the plain target until
            // PlayCountUp starts the count.
            counter.From = currency.Current - amount;
            counter.Duration = duration;
            counter.Counting = false;
        }
    }

    public void PlayCountUp(RewardType type)
    {
        Counter counter = CounterOf(type);
        ProfileCurrency currency = CurrencyOf(type);
        if (counter != null && currency != null)
        {
            StartCount(counter, currency, counter.From, counter.Duration);
        }
    }

    public void PlayCoinFlash()
    {
        Flash("CoinFlash");
    }

    public void PlayShardFlash()
    {
        Flash("ShardFlash");
    }

    private void Flash(string trigger)
    {
        Animator animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.SetTrigger(trigger);
        }
    }

    private void StartCount(Counter counter, ProfileCurrency currency, float from, float duration)
    {
        DelayUpdateUntilAnimationStarts = false;
        // Zeroing Undisplayed makes the whole profile amount the count's end point.
        currency.Undisplayed = 0;
        counter.From = from;
        counter.Duration = duration;
        counter.Elapsed = 0f;
        counter.Counting = true;
    }

    private void Update()
    {
        // While either flag is set no counter advances, so Elapsed stops too and a running count
        // resumes where it left off.
        if (DelayUpdateUntilAnimationStarts || DeductDuplicateSkinValue)
        {
            return;
        }
        UpdateCounter(m_soft, PlayerProfile.SoftCurrency, m_softText);
        UpdateCounter(m_hard, PlayerProfile.HardCurrency, m_hardText);
        UpdateCounter(m_tokens, PlayerProfile.Tokens, m_tokenText);
    }

    private void UpdateCounter(Counter counter, ProfileCurrency currency, Text text)
    {
        // Without a running count the display snaps to this value.
        int target = currency.Current - currency.Undisplayed;
        if (counter.Counting)
        {
            counter.Elapsed += Time.deltaTime;
            if (counter.Elapsed < counter.Duration)
            {
                // With From 100, target 150, Duration 1 and Elapsed 0.5 this gives 125. With
                // Duration 0 or less the else branch ends the count on its first frame.
                target = Mathf.RoundToInt(Mathf.Lerp(counter.From, target, counter.Elapsed / counter.Duration));
            }
            else
            {
                // Once time is up the exact target is shown, so rounding never leaves the count
                // short of it.
                counter.Counting = false;
            }
        }
        counter.Shown = target;
        if (text != null)
        {
            text.text = Utilities.FormatCurrency(target);
        }
    }

    private Counter CounterOf(RewardType type)
    {
        switch (type)
        {
            case RewardType.SoftCurrency:
                return m_soft;
            case RewardType.HardCurrency:
                return m_hard;
            case RewardType.Tokens:
                return m_tokens;
        }
        return null;
    }

    private static ProfileCurrency CurrencyOf(RewardType type)
    {
        switch (type)
        {
            case RewardType.SoftCurrency:
                return PlayerProfile.SoftCurrency;
            case RewardType.HardCurrency:
                return PlayerProfile.HardCurrency;
            case RewardType.Tokens:
                return PlayerProfile.Tokens;
        }
        return null;
    }
}
