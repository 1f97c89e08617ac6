using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the results screen's timeline as the clips of its animator do: each phase's clip calls
/// PlayPhase as it starts and IncrementPhase as it ends, and the next clip starts on the "Next"
/// trigger (fade-ins go on by themselves). Phases flagged NoCurrency, NoShards or NoExperience on the
/// animator are left out; with Skip set the clips end at once. The timeline stops at the next-level
/// rewards. Sits on the results screen's object and starts each time it is enabled.
/// </summary>
[RequireComponent(typeof(ResultsScreen))]
public class ResultsScreenFlow : MonoBehaviour
{
    [SerializeField]
    private float m_countClipLength = 2f;
    [SerializeField]
    private float m_fadeClipLength = 0.5f;

    private ResultsScreen m_screen;
    private Animator m_animator;

    private void Awake()
    {
        m_screen = GetComponent<ResultsScreen>();
        m_animator = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        m_animator.SetBool("Skip", false);
        StartCoroutine(Play());
    }

    private IEnumerator Play()
    {
        // The screen's own OnEnable sets the animator flags first.
        yield return null;
        yield return Clip(ResultsScreen.Phase.Distance, m_countClipLength);
        if (!m_animator.GetBool("NoCurrency"))
        {
            yield return Clip(ResultsScreen.Phase.CurrencyFadeIn, m_fadeClipLength);
            yield return Clip(ResultsScreen.Phase.Currency, m_countClipLength);
            m_screen._PlayCoinHUDFlash();
        }
        if (!m_animator.GetBool("NoShards"))
        {
            yield return Clip(ResultsScreen.Phase.CurrencyShards, m_countClipLength);
            m_screen._PlayShardHUDFlash();
        }
        if (!m_animator.GetBool("NoExperience"))
        {
            yield return Clip(ResultsScreen.Phase.ExperienceFadeIn, m_fadeClipLength);
            m_screen._PlayExperienceBarHUD();
            yield return Clip(ResultsScreen.Phase.Experience, m_countClipLength);
        }
        m_screen.PlayPhase(ResultsScreen.Phase.NextLevelRewards);
    }

    private IEnumerator Clip(ResultsScreen.Phase phase, float length)
    {
        m_screen.PlayPhase(phase);
        for (float elapsed = 0f; elapsed < length && !m_animator.GetBool("Skip"); elapsed += Time.deltaTime)
        {
            yield return null;
        }
        m_screen.IncrementPhase(phase);
        m_animator.ResetTrigger("Next");
    }
}
