using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// For a list filled at run time: only the populated entries that are shown play their
/// selection animations; hidden entries have their animator turned off.
/// </summary>
public class PopulatedSelectableAnimationTriggerToggler : MonoBehaviour
{
	private List<Selectable> m_selectables = new List<Selectable>();

	public void SetPopulatedSelectables(List<Selectable> selectables)
	{
		m_selectables = selectables ?? new List<Selectable>();
	}

	public void Refresh()
	{
		foreach (Selectable selectable in m_selectables)
		{
			if (selectable == null)
			{
				continue;
			}
			Animator animator = selectable.GetComponent<Animator>();
			if (animator != null)
			{
				animator.enabled = selectable.gameObject.activeInHierarchy;
			}
		}
	}
}
