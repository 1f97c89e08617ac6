using MelriLor.Core;

/// <summary>
/// Counts up the shards (hard currency) picked up in the run.
/// </summary>
public class ResultsCurrencyShardPhase : ResultsCountPhase
{
    public bool EarnedMoreThanZero { get; private set; }

    protected override string CountSFX
    {
        get { return Singleton<FRAudioLibrary>.Instance.CoinCounting; }
    }

    public void Initialise(int shards, float duration)
    {
        EarnedMoreThanZero = shards > 0;
        SetCount(shards, duration);
    }

    public void Play(bool animate)
    {
        PlayCount(animate);
    }
}
