/*
 * Subclasses call SetCount to store the target and duration and show zero, then call PlayCount to
 * reveal the phase and count. m_counting is non-null only while the Count coroutine runs, which
 * lets Stop and StopCounting tell a running count from a finished one.
 */
using System.Collections;
using MelriLor.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A results phase that counts a number up on its text, with a looping count sound while counting.
/// Stopped, or played without animation, it shows the final number at once.
/// </summary>
public abstract class ResultsCountPhase : MonoBehaviour
{
    [SerializeField]
    protected Text m_countText;

    private Coroutine m_counting;
    private int m_target;
    private float m_duration;

    /// <summary>
    /// The number shown now.
    /// </summary>
    public int Shown { get; private set; }

    protected abstract string CountSFX { get; }

    protected virtual string Format(int value)
    {
        return Utilities.FormatCurrency(value);
    }

    protected void SetCount(int target, float duration)
    {
        m_target = target;
        m_duration = duration;
        Show(0);
    }

    protected void PlayCount(bool animate)
    {
        gameObject.SetActive(true);
        StopCounting();
        // A zero duration skips the coroutine, which also keeps Count from dividing by zero.
        if (animate && m_duration > 0f)
        {
            m_counting = StartCoroutine(Count());
        }
        else
        {
            Show(m_target);
        }
    }

    public void Stop()
    {
        // Only an unfinished count jumps to its target here.
        if (m_counting != null)
        {
            StopCounting();
            Show(m_target);
        }
    }

    private void StopCounting()
    {
        if (m_counting != null)
        {
            StopCoroutine(m_counting);
            m_counting = null;
            Singleton<AudioManager>.Instance.StopManagedSFX(CountSFX, false);
        }
    }

    private IEnumerator Count()
    {
        Singleton<AudioManager>.Instance.PlayManagedSFX(CountSFX, true);
        for (float elapsed = 0f; elapsed < m_duration; elapsed += Time.deltaTime)
        {
            // With target 100 and duration 2, an elapsed time of 0.5 shows 25. The loop ends
            // before elapsed reaches the duration, so the exact target is set after it.
            Show(Mathf.RoundToInt(Mathf.Lerp(0f, m_target, elapsed / m_duration)));
            yield return null;
        }
        Show(m_target);
        m_counting = null;
        Singleton<AudioManager>.Instance.StopManagedSFX(CountSFX, false);
    }

    private void Show(int value)
    {
        Shown = value;
        m_countText.text = Format(value);
    }
}
