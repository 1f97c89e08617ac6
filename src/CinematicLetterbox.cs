using MelriLor.Core;
using UnityEngine;

/// <summary>
/// Black bars at the top and bottom of the screen for cinematic moments. They slide in or out over
/// the slide time, or at once.
/// </summary>
public class CinematicLetterbox : Singleton<CinematicLetterbox>
{
    [SerializeField]
    private RectTransform m_topBar;
    [SerializeField]
    private RectTransform m_bottomBar;
    [SerializeField]
    private float m_barHeight = 100f;
    [SerializeField]
    private float m_slideTime = 0.5f;

    private float m_target;

    public bool IsLetterBoxOn
    {
        get { return m_target > 0f; }
    }

    /// <summary>
    /// How far the bars are in, from 0 (out) to 1 (in).
    /// </summary>
    public float Amount { get; private set; }

    public void EnableLetterboxing(bool immediate)
    {
        SetTarget(1f, immediate);
    }

    public void DisableLetterboxing(bool immediate)
    {
        SetTarget(0f, immediate);
    }

    private void SetTarget(float target, bool immediate)
    {
        m_target = target;
        if (immediate || m_slideTime <= 0f)
        {
            Amount = target;
            ApplyBars();
        }
    }

    private void Update()
    {
        if (Amount != m_target)
        {
            Amount = Mathf.MoveTowards(Amount, m_target, Time.unscaledDeltaTime / m_slideTime);
            ApplyBars();
        }
    }

    private void ApplyBars()
    {
        if (m_topBar != null)
        {
            m_topBar.localPosition = new Vector3(0f, (1f - Amount) * m_barHeight, 0f);
        }
        if (m_bottomBar != null)
        {
            m_bottomBar.localPosition = new Vector3(0f, -(1f - Amount) * m_barHeight, 0f);
        }
    }
}
