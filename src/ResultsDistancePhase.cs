/*
 * Counts up the run's distance with the distance sound and distance formatting. The greatest
 * distance is written straight to its own text and is not counted. Play always animates, so only a
 * zero duration shows the final value at once.
 */
using MelriLor.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts up the best distance of the run, beside the player's greatest distance.
/// </summary>
public class ResultsDistancePhase : ResultsCountPhase
{
    [SerializeField]
    private Text m_greatestDistanceText;

    protected override string CountSFX
    {
        get { return Singleton<FRAudioLibrary>.Instance.DistanceCounting; }
    }

    protected override string Format(int value)
    {
        return Utilities.FormatDistanceWithMeasurement(value);
    }

    public void Initialise(int distance, int greatestDistance, float duration)
    {
        SetCount(distance, duration);
        m_greatestDistanceText.text = Utilities.FormatDistanceWithMeasurement(greatestDistance);
    }

    public void Play()
    {
        PlayCount(true);
    }
}
