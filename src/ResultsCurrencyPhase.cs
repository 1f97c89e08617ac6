using MelriLor.Core;
using UnityEngine;

/// <summary>
/// Counts up the coins of the run; with the coin doubler it counts to twice the coins picked up and
/// shows the doubler badge.
/// </summary>
public class ResultsCurrencyPhase : ResultsCountPhase
{
    [SerializeField]
    private GameObject m_doublerBadge;

    public bool EarnedMoreThanZero { get; private set; }

    protected override string CountSFX
    {
        get { return Singleton<FRAudioLibrary>.Instance.CoinCounting; }
    }

    public void Initialise(int coins, float duration, bool doubler)
    {
        EarnedMoreThanZero = coins > 0;
        SetCount(doubler ? coins * 2 : coins, duration);
        m_doublerBadge.SetActive(doubler);
    }

    /// <summary>
    /// Shows the phase (its fade-in), before it counts.
    /// </summary>
    public void Enable()
    {
        gameObject.SetActive(true);
    }

    public void Play(bool animate)
    {
        PlayCount(animate);
    }
}
