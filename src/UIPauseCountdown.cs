using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The resume countdown on the run screen (the object of its countdown animator): shown, it counts
/// down in real time (the game is still paused), showing the seconds left, and at zero tells the run
/// screen the countdown is over, as the countdown clip's end event does.
/// </summary>
public class UIPauseCountdown : MonoBehaviour
{
    [SerializeField]
    private RunScreen m_runScreen;
    [SerializeField]
    private Text m_text;
    [SerializeField]
    private float m_seconds = 3f;

    private float m_remaining;

    private void OnEnable()
    {
        m_remaining = m_seconds;
        ShowRemaining();
    }

    private void Update()
    {
        if (m_remaining <= 0f)
        {
            return;
        }
        m_remaining -= Time.unscaledDeltaTime;
        ShowRemaining();
        if (m_remaining <= 0f)
        {
            m_runScreen.OnCountdownOver();
        }
    }

    private void ShowRemaining()
    {
        if (m_text != null)
        {
            m_text.text = Mathf.CeilToInt(Mathf.Max(0f, m_remaining)).ToString();
        }
    }
}
