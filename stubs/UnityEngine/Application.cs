// Stand-in for Unity's engine: Application, PlayerPrefs (a dictionary kept in a file under persistentDataPath),
// Resources (assets are JSON files of serialized fields under the game's Resources folder; text files are
// TextAssets; a missing sprite, texture, clip, mesh or prefab is a blank placeholder) and TextAsset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class Application
	{
		static string s_dataPath;
		/// <summary>
		/// Always true in this stub, whereas Unity gives false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		// The app's version, as the player settings give it (stand-in: settable).
		public static string version { get; set; } = "1.0";
		// A temp folder unless set (stand-in): the profile, prefs and saves are kept here.
		public static string persistentDataPath
		{
			get
			{
				if (s_dataPath == null) s_dataPath = Path.Combine(Path.GetTempPath(), "game-stand-in");
				Directory.CreateDirectory(s_dataPath);
				return s_dataPath;
			}
			// Unity's persistentDataPath has no setter; this stub's setter also drops the loaded
			// PlayerPrefs, so the next read comes from the new folder's file.
			set { s_dataPath = value; PlayerPrefs.Reload(); }
		}
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		// The URLs opened, newest last (stand-in: nothing is opened).
		public static readonly List<string> OpenedURLs = new List<string>();
		public static void OpenURL(string url) { OpenedURLs.Add(url); }

		// Scenes are not written: loading one makes an empty root object named after the scene.
		[Obsolete("Use SceneManager.LoadScene")]
		public static void LoadLevelAdditive(string name) { new GameObject(name); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> s_values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		internal static void Reload() { s_values = null; }
		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (s_values == null)
					s_values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
				return s_values;
			}
		}
		/// <summary>
		/// Each set writes the whole prefs file at once in this stub, while Unity keeps changes in
		/// memory until Save is called or the application quits.
		/// </summary>
		static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); Save(); }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		/// <summary>
		/// Any stored number is read here, so a value set with SetFloat comes back truncated, while
		/// Unity gives the default when the stored type differs.
		/// </summary>
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? (int)v.GetDouble() : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? (float)v.GetDouble() : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
	}

	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}

	public class TextAsset : Object
	{
		public TextAsset() { }
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; } = "";
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
	}

	public static class Resources
	{
		// The game's Resources folder, copied next to the program by the build.
		public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
		static readonly string[] TextExtensions = { ".txt", ".tsv", ".csv", ".bytes", ".xml" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			// A missing sprite, texture, clip, mesh, material or prefab gives a blank placeholder
			// in this stub, where Unity returns null.
			return LoadCached(path, type) ?? Placeholder(path, type);
		}

		static Object LoadCached(string path, Type type)
		{
			if (s_cache.TryGetValue(path, out var cached) && cached && type.IsInstanceOfType(cached)) return cached;
			var asset = LoadFile(path, type);
			if (asset != null) s_cache[path] = asset;
			return asset;
		}

		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
		public static Object[] LoadAll(string path, Type type)
		{
			var dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir)) return new Object[0];
			return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => Path.ChangeExtension(Path.GetRelativePath(Root, f), null).Replace('\\', '/'))
				.Distinct().Select(p => LoadCached(p, type)).Where(o => o != null).ToArray();
		}

		/// <summary>
		/// Both do nothing in this stub, and UnloadUnusedAssets returns nothing, where Unity frees
		/// the assets' memory and returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }
		public static void UnloadAsset(Object asset) { }

		static Object LoadFile(string path, Type type)
		{
			var basePath = Path.Combine(Root, path);
			var json = basePath + ".json";
			if (File.Exists(json) && type != typeof(TextAsset))
			{
				using (var doc = JsonDocument.Parse(File.ReadAllText(json)))
				{
					var root = doc.RootElement;
					var assetType = root.TryGetProperty("$type", out var t) ? FindType(t.GetString()) : type;
					if (assetType == null || !type.IsAssignableFrom(assetType) || assetType.IsAbstract) return null;
					var asset = (Object)Activator.CreateInstance(assetType, true);
					asset.name = Path.GetFileName(path);
					JsonAssets.Fill(asset, root);
					if (asset is ScriptableObject) { Messages.Send(asset, "Awake"); Messages.Send(asset, "OnEnable"); }
					return asset;
				}
			}
			foreach (var ext in TextExtensions.Concat(new[] { ".json" }))
				if (File.Exists(basePath + ext) && type.IsAssignableFrom(typeof(TextAsset)))
					return new TextAsset(File.ReadAllText(basePath + ext)) { name = Path.GetFileName(path) };
			return null;
		}

		// A blank placeholder for art that is not written: a sprite, texture, clip, mesh, material or prefab.
		internal static Object Placeholder(string path, Type type)
		{
			string name = Path.GetFileName(path);
			if (type == typeof(GameObject)) return SceneLoader.Prefab(name);
			if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f)).Named(name);
			if (type == typeof(AudioClip)) return AudioClip.Create(name, 44100, 1, 44100, false);
			if (typeof(Texture).IsAssignableFrom(type) || type == typeof(Mesh) || type == typeof(Material))
				return ((Object)Activator.CreateInstance(type == typeof(Texture) ? typeof(Texture2D) : type, true)).Named(name);
			return null;
		}

		static T Named<T>(this T o, string name) where T : Object { o.name = name; return o; }

		internal static Type FindType(string name)
		{
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				var t = asm.GetType(name);
				if (t != null) return t;
			}
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
				var t = types.FirstOrDefault(x => x.Name == name || x.FullName == name);
				if (t != null) return t;
			}
			return null;
		}
	}

	// Fills an object's serialized fields from JSON by field name, as Unity's JsonUtility does; a reference to
	// another asset is written as its Resources path.
	internal static class JsonAssets
	{
		internal static void Fill(object target, JsonElement json)
		{
			foreach (var f in Cloner.SerializedFields(target.GetType()))
				if (!f.IsInitOnly && json.TryGetProperty(f.Name, out var value)) f.SetValue(target, Convert(value, f.FieldType, f.GetValue(target)));
			if (target is ISerializationCallbackReceiver receiver) receiver.OnAfterDeserialize();
		}

		static object Convert(JsonElement v, Type type, object existing)
		{
			if (v.ValueKind == JsonValueKind.Null) return null;
			if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (type == typeof(bool)) return v.ValueKind == JsonValueKind.True;
			if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt64());
			if (type.IsPrimitive) return System.Convert.ChangeType(v.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture);
			if (typeof(Object).IsAssignableFrom(type)) return Resources.Load(v.GetString(), type);
			if (type == typeof(LayerMask)) return (LayerMask)v.GetInt32();
			if (type.IsArray)
			{
				var items = v.EnumerateArray().Select(e => Convert(e, type.GetElementType(), null)).ToArray();
				var array = Array.CreateInstance(type.GetElementType(), items.Length);
				for (int i = 0; i < items.Length; i++) array.SetValue(items[i], i);
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var e in v.EnumerateArray()) list.Add(Convert(e, type.GetGenericArguments()[0], null));
				return list;
			}
			var obj = existing ?? Activator.CreateInstance(type, true);
			Fill(obj, v);
			return obj;
		}
	}
}
