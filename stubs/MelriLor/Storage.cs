// Stand-in for the maker's core framework: key-value storage kept in a JSON file under Application.persistentDataPath (MelriLor.Core.Storage).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace MelriLor.Core.Storage
{
	// One stored value (text).
	public class Value
	{
		readonly string m_text;

		public Value(string text) { m_text = text; }

		public static implicit operator Value(string text) { return new Value(text); }
		public static explicit operator string(Value value) { return value == null ? null : value.m_text; }

		public override string ToString() { return m_text; }
	}

	// A stored map of named values.
	public class DictionaryValue
	{
		readonly Dictionary<string, Value> m_values;

		public DictionaryValue(Dictionary<string, Value> values)
		{
			m_values = new Dictionary<string, Value>(values);
		}

		// A missing key throws KeyNotFoundException.
		public Value this[string key]
		{
			get { return m_values[key]; }
		}

		public bool TryGetValue(string key, out string value)
		{
			Value found;
			bool has = m_values.TryGetValue(key, out found);
			value = has ? (string)found : null;
			return has;
		}

		internal Dictionary<string, object> ToJsonObject()
		{
			var result = new Dictionary<string, object>();
			foreach (KeyValuePair<string, Value> pair in m_values)
			{
				result[pair.Key] = (string)pair.Value;
			}
			return result;
		}
	}

	// Values by key (bool, float or a DictionaryValue), saved to KeyValueStorage.json on every change.
	public static class KeyValueStorage
	{
		static Dictionary<string, object> s_values;
		static string s_loadedFrom;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "KeyValueStorage.json"); }
		}

		internal static void Reload() { s_values = null; }

		public static bool TryGetKeyValue(string key, out DictionaryValue value)
		{
			object found;
			Values.TryGetValue(key, out found);
			value = found as DictionaryValue;
			return value != null;
		}

		public static void SetDictionary(string key, Dictionary<string, Value> values)
		{
			Set(key, new DictionaryValue(values));
		}

		public static void SetValue(string key, bool value)
		{
			Set(key, value);
		}

		public static void SetValue(string key, float value)
		{
			Set(key, value);
		}

		public static object GetValue(string key, object defaultValue)
		{
			object found;
			return Values.TryGetValue(key, out found) ? found : defaultValue;
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			var json = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> pair in s_values)
			{
				var dictionary = pair.Value as DictionaryValue;
				json[pair.Key] = dictionary != null ? dictionary.ToJsonObject() : pair.Value;
			}
			File.WriteAllText(FilePath, JSON.Serialise(json));
		}

		// Read from the file on first use, and again when persistentDataPath has changed.
		static Dictionary<string, object> Values
		{
			get
			{
				string path = FilePath;
				if (s_values == null || s_loadedFrom != path)
				{
					s_values = new Dictionary<string, object>();
					s_loadedFrom = path;
					var stored = File.Exists(path) ? JSON.Deserialise(File.ReadAllText(path)) as Dictionary<string, object> : null;
					if (stored != null)
					{
						foreach (KeyValuePair<string, object> pair in stored)
						{
							s_values[pair.Key] = FromJson(pair.Value);
						}
					}
				}
				return s_values;
			}
		}

		static object FromJson(object value)
		{
			var dictionary = value as Dictionary<string, object>;
			if (dictionary != null)
			{
				var values = new Dictionary<string, Value>();
				foreach (KeyValuePair<string, object> pair in dictionary)
				{
					values[pair.Key] = pair.Value == null ? null : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				}
				return new DictionaryValue(values);
			}
			if (value is long || value is double)
			{
				return Convert.ToSingle(value, CultureInfo.InvariantCulture);
			}
			return value;
		}
	}
}
