using System.Collections;
using MelriLor.Core;
using UnityEngine;

/// <summary>
/// Moves from one screen to another: both begin at once, and both finish after the transition time
/// (real time, so transitions also run while the game is paused), or at once for an immediate one.
/// The last screen (not popup) transitioned to is the PopupManager's current screen.
/// </summary>
public class UITransitioner : MonoBehaviour
{
    public enum TransitionType
    {
        Forward,
        Backward,
        Immediate
    }

    [SerializeField]
    private float m_duration = 0.3f;

    private int m_running;
    private UIScreen m_latest;

    public bool IsTransitioning
    {
        get { return m_running > 0; }
    }

    public void Transition(TransitionType type, UIScreen from, UIScreen to)
    {
        m_latest = to;
        if (to != null && !(to is UIPopup))
        {
            Singleton<PopupManager>.Instance.CurrentUIScreen = to;
        }

        if (from != null)
        {
            from.OnBeginTransitionOut();
        }
        if (to != null)
        {
            to.OnBeginTransitionIn();
        }

        if (type == TransitionType.Immediate || m_duration <= 0f || !isActiveAndEnabled)
        {
            Finish(from, to);
        }
        else
        {
            m_running++;
            StartCoroutine(FinishAfterDuration(from, to));
        }
    }

    private IEnumerator FinishAfterDuration(UIScreen from, UIScreen to)
    {
        yield return new WaitForSecondsRealtime(m_duration);
        m_running--;
        Finish(from, to);
    }

    private void Finish(UIScreen from, UIScreen to)
    {
        if (to != null)
        {
            to.OnTransitionInFinished();
        }
        // A screen that a later transition went back to stays shown.
        if (from != null && from != m_latest)
        {
            from.OnTransitionOutFinished();
        }
    }
}
