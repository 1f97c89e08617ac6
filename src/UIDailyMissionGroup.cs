using MelriLor.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Heading and mission list for either the day's primary missions or the bonus missions.
/// </summary>
public class UIDailyMissionGroup : MonoBehaviour
{
    public UIDailyMissionPopulator Populator;
    public Text Title;

    public string PrimaryMissionsKey = "ID_DM_PRIMARY_MISSIONS_DAY_FORMAT";
    public string BonusMissionsKey = "ID_DM_BONUS_MISSIONS";

    /// <summary>
    /// A hard reset reloads today's set even when the manager is already initialised, and it also
    /// rebuilds the list entries.
    /// </summary>
    public void Initialise(bool doHardReset=false)
    {
        DailyMissionManager mgr = Singleton<DailyMissionManager>.Instance;

        if (!mgr.IsInitialised || doHardReset)
        {
            //this will initialise the Daily Mission Manager
            mgr.LoadTodaysMissionSet();
        }
        else
        {
            //if we "load" a main mission set again, we need to check we didnt complete all
            //daily missions, and now should be transitioning to the bonus missions
            if (mgr.IsDoingBonusMissions && mgr.IsAllMissionsCollected)
            {
                //transition to bonus misions
                mgr.ResetBonusMissions();
            }
        }

        // Runs after any reload or bonus reset, so the entries show the current mission set.
        Populator.Populate(doHardReset);

        if (!mgr.IsDoingBonusMissions)
        {
            if (Title != null)
            {
                // RewardIndex is zero-based, so index 0 appears as day 1.
                Title.text = UILocalise.GetLocalizedString(PrimaryMissionsKey, (mgr.RewardIndex + 1));
            }
        }
        else
        {
            if (Title != null)
            {
                Title.text = UILocalise.GetLocalizedString(BonusMissionsKey);
            }
        }
    }
}
