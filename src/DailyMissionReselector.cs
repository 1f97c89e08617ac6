using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Keeps a controller's selection in the mission list: when nothing active is selected, the collect
/// button of the first mission waiting to be collected is selected.
/// </summary>
public class DailyMissionReselector : MonoBehaviour
{
	public List<UIDailyMission> Missions { get; set; }

	private void LateUpdate()
	{
		EventSystem eventSystem = EventSystem.current;
		if (Missions == null || eventSystem == null)
		{
			return;
		}

		GameObject selected = eventSystem.currentSelectedGameObject;
		if (selected != null && selected.activeInHierarchy)
		{
			return;
		}

		foreach (UIDailyMission mission in Missions)
		{
			if (mission.MissionState == UIDailyMission.State.Complete && mission.CollectButton.gameObject.activeInHierarchy)
			{
				eventSystem.SetSelectedGameObject(mission.CollectButton.gameObject);
				return;
			}
		}
	}
}
