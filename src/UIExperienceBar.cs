using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's level and progress toward the next level. After a run it is set up with the values
/// from before the run and plays the gain, level by level, up to the profile's values.
/// </summary>
public class UIExperienceBar : MonoBehaviour
{
    [SerializeField]
    private Text m_levelText;
    [SerializeField]
    private Image m_fill;

    private float m_from;
    private float m_to;
    private float m_duration;
    private float m_elapsed;
    private bool m_initialised;
    private bool m_playing;

    /// <summary>
    /// The level shown, with the fraction of the way to the next one (4.5 = level 4, half way).
    /// </summary>
    public float Shown { get; private set; }

    public void InitialiseAnimation(int startLevel, int startXP, int xpEarned, int levelsEarned, float duration)
    {
        m_from = Progress(startLevel, startXP);
        m_to = Progress(Profile.PlayerProfile.Experience.CurrentLevel, Profile.PlayerProfile.Experience.Experience);
        m_duration = duration;
        m_initialised = true;
        m_playing = false;
        Show(m_from);
    }

    /// <summary>
    /// Plays the gain set up by InitialiseAnimation, over its duration when animated, else at once.
    /// </summary>
    public void Play(bool animate)
    {
        if (!m_initialised)
        {
            return;
        }
        m_elapsed = 0f;
        m_playing = animate && m_duration > 0f;
        if (!m_playing)
        {
            Finish();
        }
    }

    private void Update()
    {
        if (m_playing)
        {
            m_elapsed += Time.deltaTime;
            Show(Mathf.Lerp(m_from, m_to, m_elapsed / m_duration));
            if (m_elapsed >= m_duration)
            {
                Finish();
            }
        }
        else if (!m_initialised)
        {
            Show(Progress(Profile.PlayerProfile.Experience.CurrentLevel, Profile.PlayerProfile.Experience.Experience));
        }
    }

    private void Finish()
    {
        m_playing = false;
        m_initialised = false;
        Show(m_to);
    }

    private static float Progress(int level, int experience)
    {
        LevelUpManager levels = LevelUpManager.Instance;
        int required = levels.IsValidLevel(level + 1) ? levels.GetExperienceRequiredForLevel(level + 1) : 0;
        return required > 0 ? level + Mathf.Clamp01((float)experience / required) : level;
    }

    private void Show(float progress)
    {
        Shown = progress;
        int level = Mathf.FloorToInt(progress);
        m_levelText.text = level.ToString();
        m_fill.fillAmount = progress - level;
    }
}
