// Stand-in only (not Unity API): plays Unity's part in loading a scene, which is not written. It creates
// GameObjects with components, sets their serialized fields by name (private ones too) and gives every
// serialized Component or GameObject reference left unset a blank placeholder object; Load() then wakes the
// objects as Unity does after a scene is read (Awake and OnEnable, then Start on the first frame).
// The example and the tests use it; the game's code never calls it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class SceneLoader
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		readonly List<(GameObject go, bool active)> m_objects = new List<(GameObject, bool)>();

		// A GameObject of the scene with the given components; it wakes when Load() is called.
		public GameObject Add(string name, params Type[] components) { return Add(name, null, components); }
		public GameObject Add(string name, Transform parent, params Type[] components)
		{
			var go = new GameObject(name);
			go.SetActive(false);
			if (parent != null) go.transform.SetParent(parent, false);
			foreach (var t in components) go.AddComponent(t);
			m_objects.Add((go, true));
			return go;
		}
		public T Add<T>(string name, Transform parent = null) where T : Component { return Add(name, parent, typeof(T)).GetComponent<T>(); }

		// Leaves the object inactive after Load(), as one saved inactive in the scene.
		public void Inactive(GameObject go) { int i = m_objects.FindIndex(o => o.go == go); m_objects[i] = (go, false); }

		// Sets a serialized field (or property) by name, whatever its access.
		public static void Set(object target, string field, object value)
		{
			for (var t = target.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(field, Fields | BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(target, value); return; }
				var p = t.GetProperty(field, Fields | BindingFlags.DeclaredOnly);
				if (p != null && p.CanWrite) { p.SetValue(target, value); return; }
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}
		public static object Get(object target, string field)
		{
			for (var t = target.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(field, Fields | BindingFlags.DeclaredOnly);
				if (f != null) return f.GetValue(target);
				var p = t.GetProperty(field, Fields | BindingFlags.DeclaredOnly);
				if (p != null) return p.GetValue(target);
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		// Wires a listener to an event as the scene saves it (Instantiate copies it with the object).
		public static void Wire(Events.UnityEvent unityEvent, Events.UnityAction call) { unityEvent.AddPersistent(call); }

		// Presses the active on-screen buttons whose onClick calls a method of that name, as a player's tap
		// would; "Parent/Handler" presses only those on or under an object of that name. Returns how many were pressed.
		public static int Press(string handler)
		{
			int pressed = 0;
			var parts = handler.Split('/');
			handler = parts[parts.Length - 1];
			foreach (UI.Button button in Object.FindObjectsOfType(typeof(UI.Button)))
				if (button.interactable && button.onClick.ListenerNames().Contains(handler)
					&& (parts.Length == 1 || Under(button.transform, parts[0])))
				{
					button.Press();
					pressed++;
				}
			return pressed;
		}

		// The object itself or one above it has that name.
		static bool Under(Transform t, string name)
		{
			for (; t != null; t = t.parent) if (t.name == name) return true;
			return false;
		}

		// A prefab: an asset GameObject outside the scene, copied into it by Instantiate.
		public static GameObject Prefab(string name, params Type[] components)
		{
			var go = new GameObject(name);
			go.m_asset = true;
			GameObject.s_all.Remove(go);
			foreach (var t in components) go.AddComponent(t);
			return go;
		}

		// Fills the unset serialized references of the scene's components with blank placeholders, then wakes
		// every object of the scene.
		public void Load()
		{
			foreach (var (go, _) in m_objects.ToList())
				foreach (var c in go.GetComponents<Component>()) FillBlanks(c);
			foreach (var (go, active) in m_objects) go.SetActive(active);
		}

		static void FillBlanks(Component c)
		{
			foreach (var f in Cloner.SerializedFields(c.GetType()))
			{
				if (f.IsInitOnly || Cloner.EngineType(f.DeclaringType) || f.GetValue(c) != null) continue;
				var placeholder = Placeholder(f.FieldType, c.gameObject.name + "." + f.Name, c.transform);
				if (placeholder != null) f.SetValue(c, placeholder);
			}
		}

		// A blank object standing for a reference the scene would have held: a GameObject, or a GameObject
		// holding the component type (left inactive for the game's own scripts, so that they do not wake),
		// a child of the referring object, so that each copy of it has its own; engine assets (sprites,
		// clips ...) as Resources makes them.
		static object Placeholder(Type type, string name, Transform parent)
		{
			if (type == typeof(GameObject)) return Child(name, parent);
			if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Component))
			{
				var go = Child(name, parent);
				bool engine = type.Namespace != null && type.Namespace.StartsWith("UnityEngine");
				if (!engine) go.SetActive(false);
				return go.AddComponent(type);
			}
			if (typeof(Object).IsAssignableFrom(type)) return Resources.Placeholder(name, type);
			return null;
		}

		static GameObject Child(string name, Transform parent)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent, false);
			return go;
		}
	}
}
