using UnityEngine;

/// <summary>
/// The pursuer's warning HUD in a run. It fades through its canvas group (in game time, so a fade
/// holds while the game is paused); its animator is told when the game resumes.
/// </summary>
public class PursuerHUD : MonoBehaviour
{
    private float m_alphaFrom;
    private float m_alphaTo = 1f;
    private float m_fadeTime;
    private float m_fadeElapsed;
    private float m_delay;

    public float Alpha { get; private set; } = 1f;

    public void Enable()
    {
        gameObject.SetActive(true);
        SetAlpha(1f);
        m_alphaTo = 1f;
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }

    public void FadeOut(float duration)
    {
        StartFade(0f, duration, 0f);
    }

    public void FadeIn(float duration, float delay)
    {
        StartFade(1f, duration, delay);
    }

    public void Unpause()
    {
        Animator animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.SetTrigger("Unpause");
        }
    }

    private void StartFade(float to, float duration, float delay)
    {
        m_alphaFrom = Alpha;
        m_alphaTo = to;
        m_fadeTime = duration;
        m_fadeElapsed = 0f;
        m_delay = delay;
        if (duration <= 0f && delay <= 0f)
        {
            SetAlpha(to);
        }
    }

    private void Update()
    {
        if (Alpha == m_alphaTo)
        {
            return;
        }
        if (m_delay > 0f)
        {
            m_delay -= Time.deltaTime;
            return;
        }
        m_fadeElapsed += Time.deltaTime;
        SetAlpha(m_fadeTime > 0f ? Mathf.Lerp(m_alphaFrom, m_alphaTo, m_fadeElapsed / m_fadeTime) : m_alphaTo);
    }

    private void SetAlpha(float alpha)
    {
        Alpha = alpha;
        CanvasGroup group = GetComponent<CanvasGroup>();
        if (group != null)
        {
            group.alpha = alpha;
        }
    }
}
