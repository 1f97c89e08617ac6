// Stand-in for Unity's engine: input, screen, Android JNI, logging and WWW. Device state (keys, buttons,
// axes, touches, screen size, Java fields and methods) is set by the stand-in's own calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52,
		Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287,
		F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	// The stand-in's Set* calls give the state held from the next frame on; Input.NextFrame (called by the
	// player loop at the start of each frame) takes it, so "Down"/"Up" hold for exactly one frame.
	public static class Input
	{
		// Pressed/released state of one kind of control, with this frame's and last frame's view.
		class Held<T>
		{
			readonly HashSet<T> m_set = new HashSet<T>();
			HashSet<T> m_now = new HashSet<T>();
			HashSet<T> m_before = new HashSet<T>();

			public void Set(T key, bool down) { if (down) m_set.Add(key); else m_set.Remove(key); }
			public void Next() { m_before = m_now; m_now = new HashSet<T>(m_set); }
			public void Clear() { m_set.Clear(); m_now.Clear(); m_before.Clear(); }
			public bool Get(T key) { return m_now.Contains(key); }
			public bool Down(T key) { return m_now.Contains(key) && !m_before.Contains(key); }
			public bool Up(T key) { return !m_now.Contains(key) && m_before.Contains(key); }
		}

		static readonly Held<KeyCode> s_keys = new Held<KeyCode>();
		static readonly Held<string> s_buttons = new Held<string>();
		static readonly Held<int> s_mouse = new Held<int>();
		static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
		static Touch[] s_touches = new Touch[0];
		static Touch[] s_newTouches;

		// Stand-in only: device state.
		public static void SetKey(KeyCode key, bool down) { s_keys.Set(key, down); }
		public static void SetButton(string name, bool down) { s_buttons.Set(name, down); }
		public static void SetMouseButton(int button, bool down) { s_mouse.Set(button, down); }
		public static void SetAxis(string name, float value) { s_axes[name] = value; }
		public static void SetTouches(params Touch[] touches) { s_newTouches = (Touch[])touches.Clone(); }

		// Stand-in only: nothing held, for a fresh scene.
		internal static void Reset()
		{
			s_keys.Clear();
			s_buttons.Clear();
			s_mouse.Clear();
			s_axes.Clear();
			s_touches = new Touch[0];
			s_newTouches = null;
		}

		// Stand-in only: called by the player loop at the start of each frame. Touches set since the last
		// frame are taken as given; otherwise held touches age as on a device: Began and Moved become
		// Stationary, Ended and Canceled ones are gone.
		internal static void NextFrame()
		{
			s_keys.Next();
			s_buttons.Next();
			s_mouse.Next();
			if (s_newTouches != null)
			{
				s_touches = s_newTouches;
				s_newTouches = null;
				return;
			}
			List<Touch> kept = new List<Touch>();
			foreach (Touch touch in s_touches)
			{
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					continue;
				}
				Touch aged = touch;
				aged.phase = TouchPhase.Stationary;
				aged.deltaPosition = Vector2.zero;
				kept.Add(aged);
			}
			s_touches = kept.ToArray();
		}

		// Unset axes read 0 (Unity throws for an axis missing from its Input Manager).
		public static float GetAxis(string axisName) { float v; return s_axes.TryGetValue(axisName, out v) ? v : 0f; }
		public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

		public static bool GetButton(string buttonName) { return s_buttons.Get(buttonName); }
		public static bool GetKey(KeyCode key) { return s_keys.Get(key); }
		public static bool GetKeyDown(KeyCode key) { return s_keys.Down(key); }
		public static bool GetMouseButton(int button) { return s_mouse.Get(button); }
		public static bool GetMouseButtonDown(int button) { return s_mouse.Down(button); }
		public static bool GetMouseButtonUp(int button) { return s_mouse.Up(button); }

		// Settable here (stand-in); read-only in Unity.
		public static Vector3 mousePosition { get; set; }

		public static int touchCount { get { return s_touches.Length; } }
		public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }
	}

	public static class Screen
	{
		// Settable here (stand-in); read-only in Unity.
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
	}

	// Java is not there: static fields and method results are registered per Java class name by the
	// stand-in's own calls. Anything not registered reads as default (null, 0, false).
	public class AndroidJavaObject : IDisposable
	{
		static readonly Dictionary<string, object> s_fields = new Dictionary<string, object>();
		static readonly Dictionary<string, Func<object[], object>> s_methods = new Dictionary<string, Func<object[], object>>();

		readonly string m_className;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_className = className;
		}

		// Stand-in only: the value of a static field of a Java class.
		public static void RegisterStatic(string className, string fieldName, object value)
		{
			s_fields[className + "." + fieldName] = value;
		}

		// Stand-in only: what a method called on any object of a Java class returns, given its arguments.
		public static void RegisterMethod(string className, string methodName, Func<object[], object> result)
		{
			s_methods[className + "." + methodName] = result;
		}

		public T GetStatic<T>(string fieldName)
		{
			object value;
			return s_fields.TryGetValue(m_className + "." + fieldName, out value) && value is T ? (T)value : default(T);
		}

		public void Call(string methodName, params object[] args) { Invoke(methodName, args); }

		public T Call<T>(string methodName, params object[] args)
		{
			object value = Invoke(methodName, args);
			return value is T ? (T)value : default(T);
		}

		object Invoke(string methodName, object[] args)
		{
			Func<object[], object> method;
			return s_methods.TryGetValue(m_className + "." + methodName, out method) ? method(args) : null;
		}

		// Nothing to release without a Java VM.
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class Debug
	{
		// Stand-in only: raised for every message logged, after it is written to standard error.
		public static event Action<LogType, string> Logged;

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }

		// Scene-view lines: nothing is drawn.
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.Error.WriteLine("[" + type + "] " + text);
			Action<LogType, string> logged = Logged;
			if (logged != null)
			{
				logged(type, text);
			}
		}
	}

	// A yield instruction that keeps a coroutine waiting while keepWaiting is true.
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	// Done at once: file:// urls read the file, anything else fails, as there is no network.
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly byte[] m_bytes = new byte[0];

		public WWW(string url)
		{
			this.url = url;
			if (!url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				error = "no network in the stand-in";
				return;
			}
			string path = new Uri(url).LocalPath;
			try
			{
				m_bytes = File.ReadAllBytes(path);
			}
			catch (IOException e)
			{
				error = "Couldn't open file " + path + ": " + e.Message;
			}
		}

		public string url { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return true; } }
		public byte[] bytes { get { return m_bytes; } }
		public string text { get { return Encoding.UTF8.GetString(m_bytes); } }
		public override bool keepWaiting { get { return false; } }

		public void Dispose() { }
	}
}
