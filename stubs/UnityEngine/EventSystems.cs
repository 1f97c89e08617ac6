// Stand-in for Unity's engine: UnityEngine.EventSystems (EventSystem selection state, navigation event data).
// Stand-in only: EventSystem.pointerOverGameObject is the device state IsPointerOverGameObject() reports.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public enum MoveDirection
	{
		Left,
		Up,
		Right,
		Down,
		None
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class AxisEventData : BaseEventData
	{
		public MoveDirection moveDir { get; set; }

		public AxisEventData(EventSystem eventSystem) : base(eventSystem)
		{
			moveDir = MoveDirection.None;
		}
	}

	public class EventSystem : MonoBehaviour
	{
		static readonly List<EventSystem> s_enabled = new List<EventSystem>();

		GameObject m_selected;

		// The last enabled event system, or null when none is enabled.
		public static EventSystem current
		{
			get { return s_enabled.Count > 0 ? s_enabled[s_enabled.Count - 1] : null; }
		}

		public GameObject currentSelectedGameObject
		{
			get { return m_selected; }
		}

		// True while a selection change is in progress.
		public bool alreadySelecting { get; private set; }

		// Stand-in only: whether the pointer is over a UI object.
		public bool pointerOverGameObject { get; set; }

		public bool IsPointerOverGameObject()
		{
			return pointerOverGameObject;
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			if (alreadySelecting)
			{
				Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
				return;
			}
			alreadySelecting = true;
			m_selected = selected;
			alreadySelecting = false;
		}

		void OnEnable()
		{
			s_enabled.Remove(this);
			s_enabled.Add(this);
		}

		void OnDisable()
		{
			s_enabled.Remove(this);
		}
	}
}
