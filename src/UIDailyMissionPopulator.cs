/*
 * Builds a fixed number of mission rows from a prefab and refreshes them from the daily mission
 * manager's current mission set. Rows are created once and reused on later Populate calls, and a
 * hard reset destroys and recreates them. Creation also hands the rows' collect buttons to
 * optional sibling components that handle animation triggers and reselection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MelriLor.Core;

public class UIDailyMissionPopulator : MonoBehaviour
{
    public UIDailyMission DailyMissionPrefab;

    private List<UIDailyMission> m_missionEntries;

    public void Populate(bool doHardReset)
    {
        var missionManager = Singleton<DailyMissionManager>.Instance;
        DailyMissionSet missionSet = missionManager.MissionSet;
        List<DailyMission> missions = missionSet.Missions;
        
        // A hard reset destroys the rows and nulls the list, so the null check below rebuilds them
        // from scratch.
        if (doHardReset && m_missionEntries != null)
        {
            foreach (var entry in m_missionEntries)
            {
                Destroy(entry.gameObject);
            }
            m_missionEntries.Clear();
            m_missionEntries = null;
        }

        if (m_missionEntries == null)
        {
            CreateMissionEntries();
        }

        // Loops over rows, not missions: the set must hold at least MissionsPerSet missions, and
        // mission i is shown in row i.
        for (int i = 0; i < m_missionEntries.Count; i++)
        {
            PopulateMissionEntry(missions[i], m_missionEntries[i]);
        }

        var reselector = GetComponent<ButtonGroupReselector>();
        if (reselector != null)
        {
            reselector.ReselectNextMessage();
        }
    }

    private void PopulateMissionEntry(DailyMission mission, UIDailyMission entry)
    {
        entry.Initialise(mission);
        entry.SetDescription(mission.GetFormatedDescription());
        entry.SetProgress(mission.ProgressRatio, mission.Progress, mission.ProgressTarget);

        // Complete but uncollected shows the collect button, complete and collected shows the
        // tick, and anything not complete, even if flagged collected, shows as in progress.
        if (mission.IsComplete && !mission.IsCollected)
        {
            entry.SetCompleteState();
        }
        else if (mission.IsComplete)
        {
            entry.SetCollectedState();
        }
        else
        {
            entry.SetInProgressState();
        }
    }

    private void CreateMissionEntries()
    {
        List<Selectable> selectableEntries = new List<Selectable>();

        m_missionEntries = new List<UIDailyMission>(DailyMissionManager.MissionsPerSet);

        for (int i = 0; i < DailyMissionManager.MissionsPerSet; i++)
        {
            var entryGo = Instantiate(DailyMissionPrefab.gameObject) as GameObject;
            entryGo.gameObject.SetActive(true);
            entryGo.transform.SetParent(transform, false);
            // Appending each row keeps sibling order equal to mission index.
            entryGo.transform.SetAsLastSibling();
            m_missionEntries.Add(entryGo.GetComponent<UIDailyMission>());
            selectableEntries.Add(m_missionEntries[i].CollectButton);
        }

        var animationTriggerToggler = GetComponent<PopulatedSelectableAnimationTriggerToggler>();

        if (animationTriggerToggler != null)
        {
            animationTriggerToggler.SetPopulatedSelectables(selectableEntries);
            animationTriggerToggler.Refresh();
        }

        var reselector = GetComponent<DailyMissionReselector>();

        if (reselector != null)
        {
            reselector.Missions = m_missionEntries;
        }
    }
}
