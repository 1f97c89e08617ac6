// Stand-in for Unity's engine: UnityEngine.Events (UnityAction, UnityEvent and the listener on/off state).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public enum UnityEventCallState
	{
		Off = 0,
		EditorAndRuntime = 1,
		RuntimeOnly = 2
	}

	// Holds the listeners of an event. In this stand-in the listeners added with AddListener play the part of
	// Unity's persistent (inspector-wired) calls and form one switchable set at index 0: GetPersistentEventCount()
	// is 1, and SetPersistentListenerState(0, Off) mutes Invoke until the state is set back on.
	[Serializable]
	public abstract class UnityEventBase
	{
		readonly List<Delegate> m_listeners = new List<Delegate>();
		// The listeners saved with the scene (wired in the editor): Instantiate copies these only.
		readonly List<Delegate> m_persistent = new List<Delegate>();
		UnityEventCallState m_state = UnityEventCallState.RuntimeOnly;

		public int GetPersistentEventCount()
		{
			return 1;
		}

		public void SetPersistentListenerState(int index, UnityEventCallState state)
		{
			if (index != 0)
			{
				throw new ArgumentOutOfRangeException(nameof(index));
			}
			m_state = state;
		}

		// Stand-in only: the names of the methods listening, for SceneLoader.Press.
		internal IEnumerable<string> ListenerNames()
		{
			foreach (var d in m_listeners) yield return d.Method.Name;
		}

		// Stand-in only: a listener saved with the scene, as SceneLoader.Wire sets one.
		internal void AddPersistent(Delegate call)
		{
			m_listeners.Add(call);
			m_persistent.Add(call);
		}

		// Stand-in only: Instantiate's copy keeps the saved listeners, those on copied objects calling
		// the copies.
		internal void CopyPersistentTo(UnityEventBase to, Func<Object, Object> copied)
		{
			foreach (var d in m_persistent)
				to.AddPersistent(d.Target is Object o && copied(o) != o ? Delegate.CreateDelegate(d.GetType(), copied(o), d.Method) : d);
		}

		public void RemoveAllListeners()
		{
			m_listeners.Clear();
		}

		private protected void AddCall(Delegate call)
		{
			m_listeners.Add(call);
		}

		private protected void RemoveCall(Delegate call)
		{
			m_listeners.RemoveAll(d => d.Equals(call));
		}

		// The listeners to call now (a copy, so listeners may add or remove listeners), or none while muted.
		private protected Delegate[] CallsToInvoke()
		{
			return m_state == UnityEventCallState.Off ? new Delegate[0] : m_listeners.ToArray();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction call)
		{
			RemoveCall(call);
		}

		public void Invoke()
		{
			foreach (UnityAction call in CallsToInvoke())
			{
				call();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			RemoveCall(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in CallsToInvoke())
			{
				call(arg0);
			}
		}
	}
}
