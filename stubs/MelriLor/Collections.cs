// Stand-in for the maker's core framework: a dictionary Unity can serialize (MelriLor.Core.Collections).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelriLor.Core.Collections
{
	// Serialized as two parallel lists, "keys" and "values"; the dictionary is rebuilt from them after loading.
	[Serializable]
	public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
	{
		[SerializeField]
		List<TKey> keys = new List<TKey>();

		[SerializeField]
		List<TValue> values = new List<TValue>();

		public void OnBeforeSerialize()
		{
			keys.Clear();
			values.Clear();
			foreach (KeyValuePair<TKey, TValue> pair in this)
			{
				keys.Add(pair.Key);
				values.Add(pair.Value);
			}
		}

		public void OnAfterDeserialize()
		{
			Clear();
			for (int i = 0; i < Math.Min(keys.Count, values.Count); i++)
			{
				this[keys[i]] = values[i];
			}
		}
	}
}
