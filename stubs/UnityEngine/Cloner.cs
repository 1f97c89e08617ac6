// Stand-in for Unity's engine: Instantiate's copy of an object with its serialized fields; a GameObject is
// copied with its children and components, and references inside the copied hierarchy point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is Component comp && !(original is Transform))
			{
				var goCopy = (GameObject)Clone(comp.gameObject, parent, position, rotation);
				int index = comp.gameObject.m_components.IndexOf(comp);
				return goCopy.m_components[index];
			}
			if (original is Transform tr) return ((GameObject)Clone(tr.gameObject, parent, position, rotation)).transform;
			if (original is GameObject go) return CloneGameObject(go, parent, position, rotation);

			var copy = (Object)Activator.CreateInstance(original.GetType(), true);
			CopyFields(original, copy, new Dictionary<Object, Object>());
			copy.name = original.name + "(Clone)";
			if (copy is ScriptableObject)
			{
				Messages.Send(copy, "Awake");
				Messages.Send(copy, "OnEnable");
			}
			return copy;
		}

		static GameObject CloneGameObject(GameObject original, Transform parent, Vector3? position, Quaternion? rotation)
		{
			var map = new Dictionary<Object, Object>();
			var root = Build(original, map);
			foreach (var pair in map.ToList())
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, map);
			root.name = original.name + "(Clone)";
			var t = root.transform;
			if (parent != null) t.SetParent(parent, false);
			if (position.HasValue)
			{
				t.position = position.Value;
				t.rotation = rotation.Value;
			}
			else if (parent != null)
			{
				t.localPosition = original.transform.localPosition;
				t.localRotation = original.transform.localRotation;
			}
			if (original.activeSelf) root.SetActive(true);
			return root;
		}

		// Makes the copy's objects inactive with their components (no messages yet) and maps old to new.
		static GameObject Build(GameObject original, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(original.name);
			copy.SetActive(false);
			copy.layer = original.layer;
			copy.tag = original.tag;
			map[original] = copy;
			var ot = original.transform;
			if (ot is RectTransform) copy.AddComponent<RectTransform>();
			var ct = copy.transform;
			ct.localPosition = ot.localPosition;
			ct.localRotation = ot.localRotation;
			ct.localScale = ot.localScale;
			if (ot is RectTransform ro) { var rc = (RectTransform)ct; rc.sizeDelta = ro.sizeDelta; rc.pivot = ro.pivot; }
			map[ot] = ct;
			foreach (var c in original.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				var cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.m_gameObject = copy;
				copy.m_components.Add(cc);
				map[c] = cc;
			}
			foreach (var child in ot.m_children)
			{
				var childCopy = Build(child.gameObject, map);
				childCopy.transform.SetParent(ct, false);
				if (child.gameObject.activeSelf) childCopy.SetActive(true);
			}
			return copy;
		}

		internal static bool EngineType(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine"); }

		// The fields Unity serializes (copies, saves, loads): public or [SerializeField], not [NonSerialized],
		// static or const. The engine's own types keep their state in fields that are all serialized.
		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (var t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engine = EngineType(t);
				foreach (var f in t.GetFields(Fields))
				{
					if (f.IsLiteral || f.IsNotSerialized) continue;
					if (t == typeof(Behaviour) && f.Name != "m_enabled") continue;
					if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) yield return f;
				}
			}
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (var f in SerializedFields(from.GetType()))
			{
				if (f.IsInitOnly && !EngineType(f.DeclaringType)) continue;
				f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			// A null field of a [Serializable] class type stays null in the copy here, whereas
			// Unity's serializer does not keep such nulls and gives the clone a new default
			// instance.
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
			if (value is Delegate) return null;
			if (value is Object o) return o && map.TryGetValue(o, out var mapped) ? mapped : value;
			var type = value.GetType();
			if (depth > 10) return value;
			if (value is Events.UnityEventBase events)
			{
				var copy = (Events.UnityEventBase)Activator.CreateInstance(type, true);
				events.CopyPersistentTo(copy, old => map.TryGetValue(old, out var mapped) ? mapped : old);
				return copy;
			}
			if (value is Array array)
			{
				var copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)value) copy.Add(CopyValue(item, map, depth + 1));
				return copy;
			}
			if (type.IsValueType && EngineType(type)) return value;
			if (type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null || type.IsValueType)
			{
				var copy = type.IsValueType ? value : Activator.CreateInstance(type, true);
				foreach (var f in SerializedFields(type))
					if (!f.IsInitOnly) f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
				return copy;
			}
			// Any other reference, such as an instance of a class without [Serializable], is
			// shared with the original here; Unity does not serialize such a field, so the clone
			// keeps the value its own construction gave it.
			return value;
		}
	}
}
