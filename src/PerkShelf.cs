using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The run HUD's shelf of perks in use: a perk played looped stays on it (after the delay given)
/// until stopped.
/// </summary>
public class PerkShelf : MonoBehaviour
{
    private readonly Dictionary<PerkData, float> m_playing = new Dictionary<PerkData, float>();

    /// <summary>
    /// The perks showing now.
    /// </summary>
    public List<PerkData> ActivePerks
    {
        get
        {
            var active = new List<PerkData>();
            foreach (KeyValuePair<PerkData, float> perk in m_playing)
            {
                if (Time.time >= perk.Value)
                {
                    active.Add(perk.Key);
                }
            }
            return active;
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        m_playing.Clear();
        gameObject.SetActive(false);
    }

    public void PlayLooped(PerkData perk, float delay)
    {
        if (perk != null && !m_playing.ContainsKey(perk))
        {
            m_playing.Add(perk, Time.time + delay);
        }
    }

    public void StopPerk(PerkData perk)
    {
        if (perk != null)
        {
            m_playing.Remove(perk);
        }
    }
}
