// Stand-in for Unity's engine: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject), Instantiate and Destroy, and the messages Unity sends to scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId = 1;
		readonly int m_id = s_nextId++;
		string m_name = "";
		internal bool m_destroyed;
		internal bool m_destroyQueued;

		public string name { get { return m_name; } set { m_name = value ?? ""; } }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return m_id; }

		static bool IsNull(Object o) { return (object)o == null || o.m_destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
		public override int GetHashCode() { return m_id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			PlayerLoop.QueueDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// allowDestroyingAssets is ignored in this stub, so an asset is destroyed like any other
		/// object; Unity refuses to destroy an asset unless that argument is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (!IsNull(obj)) obj.DestroyNow(); }
		/// <summary>
		/// This stub does nothing here, so the call leaves the object as it was; Unity keeps the
		/// object alive when a new scene is loaded.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		internal virtual void DestroyNow() { m_destroyed = true; }

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null, null); }
		public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, null, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.Clone(original, parent, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, null, position, rotation); }

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (var go in GameObject.s_all.ToArray())
			{
				if (!go || !go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
				foreach (var c in go.m_components)
					if (type.IsInstanceOfType(c) && c && (!(c is Behaviour b) || b.enabled)) found.Add(c);
			}
			return found.ToArray();
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			Messages.Send(so, "Awake");
			Messages.Send(so, "OnEnable");
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;
		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject != null ? m_gameObject.transform : null; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public new string name { get { return m_gameObject != null ? m_gameObject.name : base.name; } set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; } }
		public bool CompareTag(string t) { return gameObject.CompareTag(t); }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>() { return gameObject.GetComponentsInParent<T>(); }

		internal bool m_awoken;
		internal bool m_enabledCalled;

		internal override void DestroyNow()
		{
			if (m_destroyed) return;
			if (this is Transform) { gameObject.DestroyNow(); return; }
			SetLive(false);
			if (m_awoken) Messages.Send(this, "OnDestroy");
			m_gameObject?.m_components.Remove(this);
			base.DestroyNow();
		}

		// Brings the component's Awake / OnEnable / OnDisable in line with its object's state.
		internal void SetLive(bool live)
		{
			if (m_destroyed) return;
			bool enabled = !(this is Behaviour b) || b.m_enabled;
			if (live && !m_awoken)
			{
				m_awoken = true;
				Messages.Send(this, "Awake");
				if (m_destroyed || !gameObject.activeInHierarchy) return;
			}
			if (!(this is Behaviour)) return;
			if (live && enabled && !m_enabledCalled)
			{
				m_enabledCalled = true;
				PlayerLoop.Register((Behaviour)this);
				Messages.Send(this, "OnEnable");
			}
			else if ((!live || !enabled) && m_enabledCalled)
			{
				m_enabledCalled = false;
				Messages.Send(this, "OnDisable");
			}
		}
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (gameObject != null && gameObject.activeInHierarchy) SetLive(true);
			}
		}
		public bool isActiveAndEnabled { get { return m_enabled && gameObject != null && gameObject.activeInHierarchy; } }
		internal bool m_started;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName)
		{
			var m = Messages.Find(GetType(), methodName, 0);
			return m == null ? null : StartCoroutine((IEnumerator)m.Invoke(this, null));
		}
		public void StopCoroutine(Coroutine routine) { PlayerLoop.StopCoroutine(this, routine, null); }
		public void StopCoroutine(IEnumerator routine) { PlayerLoop.StopCoroutine(this, null, routine); }
		public void StopAllCoroutines() { PlayerLoop.StopAllCoroutines(this); }

		public void Invoke(string methodName, float time) { PlayerLoop.QueueInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { PlayerLoop.QueueInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { PlayerLoop.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { PlayerLoop.CancelInvoke(this, methodName); }
		public bool IsInvoking(string methodName) { return PlayerLoop.IsInvoking(this, methodName); }
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> s_all = new List<GameObject>();
		internal readonly List<Component> m_components = new List<Component>();
		bool m_activeSelf = true;
		internal bool m_asset;
		string m_tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			s_all.Add(this);
			Transform t = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			t.m_gameObject = this;
			m_components.Add(t);
			foreach (var type in components)
				if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
		}

		public Transform transform { get { return (Transform)m_components[0]; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public string tag { get { return m_tag; } set { m_tag = value; } }
		public bool CompareTag(string t) { return m_tag == t; }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (m_destroyed || !m_activeSelf) return false;
				var p = transform.parent;
				return p == null ? !m_asset : p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool before = activeInHierarchy;
			m_activeSelf = value;
			if (before != activeInHierarchy) Propagate(activeInHierarchy);
		}

		// Sends Awake/OnEnable or OnDisable to the object and its children after an activation change.
		internal void Propagate(bool live)
		{
			if (!live) PlayerLoop.StopCoroutinesOf(this);
			foreach (var c in m_components.ToArray())
			{
				if (live && !activeInHierarchy) return;
				c.SetLive(live);
			}
			foreach (var child in transform.m_children.ToArray())
				if (child.gameObject.m_activeSelf) child.gameObject.Propagate(live);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return type.IsInstanceOfType(transform) ? transform : ReplaceTransform(type);
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && GetComponent(t) == null) AddComponent(t);
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			if (activeInHierarchy) c.SetLive(true);
			return c;
		}

		Component ReplaceTransform(Type type)
		{
			var old = transform;
			var t = (Transform)Activator.CreateInstance(type, true);
			t.m_gameObject = this;
			t.CopyFrom(old);
			m_components[0] = t;
			return t;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (var c in m_components) if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
			return null;
		}
		public T[] GetComponents<T>() { return m_components.Where(c => c is T && !c.m_destroyed).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return m_components.Where(c => type.IsInstanceOfType(c) && !c.m_destroyed).ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public Component GetComponentInChildren(Type type) { return (Component)Collect(type, false).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public T GetComponentInParent<T>() { return GetComponentsInParent<T>().FirstOrDefault(); }
		public T[] GetComponentsInParent<T>()
		{
			var list = new List<T>();
			for (var t = transform; t != null; t = t.parent)
				if (t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		List<object> Collect(Type type, bool includeInactive)
		{
			var list = new List<object>();
			if (!includeInactive && !activeInHierarchy) return list;
			list.AddRange(GetComponents(type));
			foreach (var child in transform.m_children)
				list.AddRange(child.gameObject.Collect(type, includeInactive));
			return list;
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null); }
		/// <summary>
		/// A name that no component answers is skipped silently in this stub; Unity's SendMessage
		/// requires a receiver by default and logs an error when none is found.
		/// </summary>
		public void SendMessage(string methodName, object value)
		{
			foreach (var c in m_components.ToArray()) Messages.Send(c, methodName, value);
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (var go in s_all)
					if (go && go.activeInHierarchy && go.transform.parent == null && go.name == parts[0])
					{
						var t = parts.Length == 1 ? go.transform : go.transform.Find(parts[1]);
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			return s_all.FirstOrDefault(go => go && go.activeInHierarchy && go.name == name);
		}
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
		public static GameObject FindWithTag(string tag) { return s_all.FirstOrDefault(go => go && go.activeInHierarchy && go.tag == tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return s_all.Where(go => go && go.activeInHierarchy && go.tag == tag).ToArray(); }

		/// <summary>
		/// This stub gives every primitive a BoxCollider, whatever the type; Unity picks a collider
		/// to match the shape: a SphereCollider for a sphere, a CapsuleCollider for a capsule or
		/// cylinder, and a MeshCollider for a plane or quad.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			go.AddComponent<BoxCollider>();
			return go;
		}

		internal override void DestroyNow()
		{
			if (m_destroyed) return;
			bool live = activeInHierarchy;
			if (live) Propagate(false);
			foreach (var child in transform.m_children.ToArray()) child.gameObject.DestroyNow();
			foreach (var c in m_components.ToArray().Reverse())
			{
				if (c is Transform) continue;
				c.DestroyNow();
			}
			transform.SetParent(null, false);
			transform.m_destroyed = true;
			s_all.Remove(this);
			m_destroyed = true;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal readonly IEnumerator m_routine;
		internal object m_waitFor;
		internal float m_resumeTime;
		internal int m_yieldFrame;
		internal bool m_done;
		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_owner = owner; m_routine = routine; m_stack.Push(routine); }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float m_until;
		public WaitForSecondsRealtime(float time) { m_until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_until; } }
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_predicate;
		public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
		public override bool keepWaiting { get { return !m_predicate(); } }
	}

	// Finds and calls Unity's messages (Awake, Start, Update, OnTriggerEnter ...) by name, as the engine does:
	// the most derived declaration of the name wins, whatever its access.
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> s_cache = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo Find(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			if (s_cache.TryGetValue(key, out var found)) return found;
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount && !m.IsAbstract && !m.ContainsGenericParameters);
				if (found != null) break;
			}
			s_cache[key] = found;
			return found;
		}

		internal static bool Has(Object target, string name) { return Find(target.GetType(), name, 0) != null; }

		internal static object Send(Object target, string name, object arg = null)
		{
			var m = arg == null ? Find(target.GetType(), name, 0) : null;
			object[] args = null;
			if (m == null)
			{
				m = Find(target.GetType(), name, 1);
				if (m == null) return null;
				args = new[] { arg };
			}
			try
			{
				var result = m.Invoke(target, args);
				if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
				return result;
			}
			catch (TargetInvocationException e)
			{
				// Unity logs a script's exception and goes on with the next script.
				Debug.LogException(e.InnerException);
				if (PlayerLoop.ThrowExceptions) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				return null;
			}
		}
	}
}
