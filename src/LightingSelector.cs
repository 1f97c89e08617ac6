/*
 * Picks one lighting preset per calendar day and applies it to the scene. In play mode Awake asks
 * IsNewDay: on a new day SelectNewDailyLighting draws a preset not yet seen and saves its index in
 * PlayerPrefs, otherwise SelectDailyLighting reloads that saved index. SetHangarLighting and
 * SetRunLighting then apply the chosen preset and raise LightingChanged. The debug Increment and
 * Decrement methods cycle through the list starting from the saved index. Seen flags are kept in
 * PlayerPrefs under each preset's name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Profile;

[ExecuteInEditMode]
public class LightingSelector : MonoBehaviour
{
    [SerializeField]
    private List<LightingPreset> m_lightingSets = new List<LightingPreset>();
    [SerializeField]
    private bool m_useDefaultLighting = false;
    [SerializeField]
    private bool m_forceDifferentLighting = false;
    [SerializeField]
    private LightingPreset m_defaultLightingSet = null;

    private LightingPreset m_chosenLighting = null;
    private LightingPreset m_previousSet = null;
    private List<LightingPreset> m_lightingShuffleBag;
    private bool m_isInHangar = false;

    /// <summary>
    /// Raised with the applied preset after SetHangarLighting, SetRunLighting and the debug cycling
    /// methods apply it.
    /// </summary>
    public Action<LightingPreset> LightingChanged;

    /// <summary>
    /// -1 means debug cycling has not started; the first Increment or Decrement call seeds it from
    /// the saved daily index.
    /// </summary>
    private int m_debugLightingIndex = -1;

    void Awake()
    {
        CheckForNewLighting();
    }

    private void CheckForNewLighting()
    {
        // In edit mode no daily roll is made; the default preset is used only when
        // m_useDefaultLighting is set, otherwise the current choice is kept.
        if (Application.isPlaying)
        {
            if (IsNewDay())
                SetCurrentLighting(SelectNewDailyLighting());
            else
                SetCurrentLighting(SelectDailyLighting());
        }
        else if (m_useDefaultLighting)
        {
            SetCurrentLighting(m_defaultLightingSet);
        }
    }

    private void SetCurrentLighting(LightingPreset newLighting)
    {
        m_previousSet = m_chosenLighting;

        // The outgoing preset's resources are released before the reference is replaced.
        if (m_chosenLighting)
            m_chosenLighting.UnloadResources();

        m_chosenLighting = newLighting;
    }

    // DEV ONLY
    [ContextMenu("Reset Dailies")]
    public void Reset()
    {
        // With no Date key, the next IsNewDay call returns true, so a fresh roll follows.
        PlayerPrefs.DeleteKey("Date");
        PlayerPrefs.DeleteKey("DailyLighting");

        for (int i = 0; i < m_lightingSets.Count; i++)
        {
            if (PlayerPrefs.HasKey(m_lightingSets[i].name))
            {
                PlayerPrefs.DeleteKey(m_lightingSets[i].name);
            }
        }
    }

    public void SetHangarLighting()
    {
        // In play mode the day is rechecked here, so a date change since Awake rolls a new preset
        // before the hangar is lit.
        CheckForNewLighting();

        if (m_chosenLighting == null)
            return;

        m_chosenLighting.ApplySceneSettings();
        m_chosenLighting.ApplyRunSettings(true);

        m_isInHangar = true;

        if (LightingChanged != null)
            LightingChanged(m_chosenLighting);
    }

    public void SetRunLighting()
    {
        // Unlike the hangar path, no day check is made; the preset from the last check or debug
        // step is reused.
        if (m_chosenLighting == null)
            return;

        m_chosenLighting.ApplySceneSettings();
        m_chosenLighting.ApplyRunSettings(false);

        m_isInHangar = false;

        if (LightingChanged != null)
            LightingChanged(m_chosenLighting);
    }

    public void ApplyLUTSettingsOnCamera(Camera cam)
    {
        m_chosenLighting.ApplyLUTSettingsOnCamera(cam);
    }

    public void MoveSceneObjectToDeathCamera(Camera cam)
    {
        m_chosenLighting.MoveSceneObjectToDeathCamera(cam);
    }

    #region Daily Functions

    private bool IsNewDay()
    {
        // The date is stored as a count of days, so the same day number in a later month is a new
        // day.
        int today = (int)(System.DateTime.Now.Ticks / System.TimeSpan.TicksPerDay);
        if (!PlayerPrefs.HasKey("Date"))
        {
            PlayerPrefs.SetInt("Date", today);
            return true;
        }
        if (PlayerPrefs.GetInt("Date") == today)
        {
            return false;
        }
        else
        {
            PlayerPrefs.SetInt("Date", today);
            return true;
        }
    }

    /// <summary>
    /// Experimental new seen/unseen lighting daily.
    /// </summary>
    /// <returns>New LightingPreset.</returns>
    private LightingPreset SelectNewDailyLighting()
    {
        m_lightingShuffleBag = new List<LightingPreset>();

        // Count how many lightings we have NOT seen

        int lightingsNotSeen = 0;
        foreach (LightingPreset set in m_lightingSets)
        {
            if (PlayerPrefs.GetInt(set.name, 0) == 0)
                lightingsNotSeen++;
        }

        GameStatistics gameStats = PlayerProfile.GameStatistics;
        int numUniqueLightingSeen = m_lightingSets.Count - lightingsNotSeen;
        // Reported before any reset, so once every preset has been seen the statistic equals the
        // list size.
        gameStats.SetWeatherConditionsSeen(numUniqueLightingSeen);

        // Once every preset has been seen, all are marked unseen while the count stays 0, so every
        // preset goes into the bag below (the last one seen may come again).
        if (lightingsNotSeen == 0)
        {
            ResetSeenLightings();
        }

        LightingPreset set_to_be_used = null;

        // When nothing has been seen yet, the first preset in the list is used rather than a
        // random one.
        if (lightingsNotSeen == m_lightingSets.Count)
        {
            // If we have not used any, then we can count it as a free roll
            set_to_be_used = m_lightingSets[0];
        }
        else
        {
            // Add all the unseen lighting sets into the shuffle bag
            foreach (LightingPreset set in m_lightingSets)
            {
                if (PlayerPrefs.GetInt(set.name, 0) == 0)
                {
                    m_lightingShuffleBag.Add(set);
                }
            }

            // The int overload's upper bound is exclusive. Example: 5 presets with 2 seen leave 3
            // in the bag, so index is 0, 1 or 2.
            int index = UnityEngine.Random.Range(0, m_lightingShuffleBag.Count);
            // Let the next function know which set we used
            set_to_be_used = m_lightingShuffleBag[index];
        }

        // Marking the pick as seen keeps it out of the bag until every preset has been seen.
        PlayerPrefs.SetInt(set_to_be_used.name, 1);

        int total_index = -1;

        // The list index, not the bag index, is stored, because SelectDailyLighting indexes
        // m_lightingSets with it; if a preset appears twice, its first position is used.
        for (int i = 0; i < m_lightingSets.Count; i++)
        {
            if (m_lightingSets[i] == set_to_be_used)
            {
                total_index = i;
                break;
            }
        }

        PlayerPrefs.SetInt("DailyLighting", total_index);


        return set_to_be_used;
    }

    /// <summary>
    /// Previous daily selection system.
    /// </summary>
    /// <returns>Lighting.</returns>
    private LightingPreset SelectDailyLighting()
    {
        LightingPreset set = m_lightingSets[PlayerPrefs.GetInt("DailyLighting", 0)];
        return set;
    }

    private void ResetSeenLightings()
    {
        foreach (LightingPreset set in m_lightingSets)
        {
            PlayerPrefs.SetInt(set.name, 0);
        }
    }

    #endregion

    public void IncrementLighting()
    {
        if (m_debugLightingIndex == -1)
        {
            m_debugLightingIndex = PlayerPrefs.GetInt("DailyLighting", 0);
        }

        ++m_debugLightingIndex;

        // Wraps past the end: with 3 presets and a saved index of 2, the first call moves to 0.
        if (m_debugLightingIndex >= m_lightingSets.Count)
        {
            m_debugLightingIndex = 0;
        }

        SetCurrentLighting(m_lightingSets[m_debugLightingIndex]);

        m_chosenLighting.ApplySceneSettings();
        // Run settings are applied, not hangar ones, and nothing is written to PlayerPrefs, so the
        // next day check is unaffected.
        m_chosenLighting.ApplyRunSettings(false);

        if (LightingChanged != null)
            LightingChanged(m_chosenLighting);
    }

    public void DecrementLighting()
    {
        if (m_debugLightingIndex == -1)
        {
            m_debugLightingIndex = PlayerPrefs.GetInt("DailyLighting", 0);
        }

        --m_debugLightingIndex;

        // Wraps below zero to the last preset: with 3 presets and a saved index of 0, the first
        // call moves to 2.
        if (m_debugLightingIndex < 0)
        {
            m_debugLightingIndex = m_lightingSets.Count - 1;
        }

        SetCurrentLighting(m_lightingSets[m_debugLightingIndex]);

        m_chosenLighting.ApplySceneSettings();
        m_chosenLighting.ApplyRunSettings(false);

        if (LightingChanged != null)
            LightingChanged(m_chosenLighting);
    }
}
