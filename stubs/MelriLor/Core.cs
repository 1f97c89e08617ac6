// Stand-in for the maker's core framework (MelriLor.Core): singletons, logging, parameters, network state, timeouts, smoothing, value holders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace MelriLor.Core
{
	// A component with one object per scene: Instance finds it, or makes a GameObject named after T with it.
	// Subclasses declare their own Awake, so nothing here relies on one.
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		static T s_instance;

		public static T Instance
		{
			get
			{
				// Unity's == : a destroyed instance counts as null and is dropped.
				if (s_instance == null)
				{
					s_instance = FindObjectOfType<T>();
					if (s_instance == null)
					{
						s_instance = new GameObject(typeof(T).Name).AddComponent<T>();
					}
				}
				return s_instance;
			}
		}
	}

	// Debug-level messages are shown only when ShowDebug is on, as in a release build.
	public static class Log
	{
		public static bool ShowDebug;
		public static void Debug(string message) { if (ShowDebug) UnityEngine.Debug.Log(message); }
		public static void Info(string message) { UnityEngine.Debug.Log(message); }
		public static void Warning(string message) { UnityEngine.Debug.LogWarning(message); }
		public static void Error(string message) { UnityEngine.Debug.LogError(message); }
	}

	// Values kept between launches (in PlayerPrefs).
	public static class Parameters
	{
		const string SecurityScoreKey = "MelriLor.Parameters.SecurityScore";

		public static int SecurityScore
		{
			get { return PlayerPrefs.GetInt(SecurityScoreKey, 0); }
			set { PlayerPrefs.SetInt(SecurityScoreKey, value); }
		}
	}

	public static class Utils
	{
		// No on-screen debug text in the stand-in: the message goes to the log.
		public static void LogToScreen(string message, float x, float y)
		{
			UnityEngine.Debug.Log(message);
		}

		public static int ToInt32(object value)
		{
			return Convert.ToInt32(value, CultureInfo.InvariantCulture);
		}
	}

	// The device's connection state; online unless set otherwise.
	public class NetworkState
	{
		public enum Status
		{
			Online,
			Offline
		}

		static Status s_state = Status.Online;

		public static event Action<Status> NetworkStateChanged;

		public static Status CurrentState
		{
			get { return s_state; }
			set
			{
				if (s_state == value)
				{
					return;
				}
				s_state = value;
				if (NetworkStateChanged != null)
				{
					NetworkStateChanged(value);
				}
			}
		}

		public static bool IsOnline
		{
			get { return s_state == Status.Online; }
		}
	}

	// Has expired once the timeout has passed (real time) since the time was last saved; made, it saves the time.
	public class Timeout
	{
		float m_timeout;
		float m_savedTime;

		public Timeout(float seconds)
		{
			m_timeout = seconds;
			SaveTime();
		}

		public void SaveTime()
		{
			m_savedTime = Time.unscaledTime;
		}

		public void SetTimeout(float seconds)
		{
			m_timeout = seconds;
		}

		public bool HasExpired()
		{
			return Time.unscaledTime - m_savedTime >= m_timeout;
		}
	}

	public static class SmoothingUtilities
	{
		public static Smoother FloatLerp(MonoBehaviour host, float from, float to, float seconds, Action<float> onChanged)
		{
			return new Smoother(host, from, to, seconds, onChanged);
		}

		// Played, it waits Delay seconds, then moves from→to over the given seconds on its host's coroutine,
		// reporting the value each frame, and raises OnFinished at the end.
		public class Smoother
		{
			readonly MonoBehaviour m_host;
			readonly float m_from;
			readonly float m_to;
			readonly float m_seconds;
			readonly Action<float> m_onChanged;

			public float Delay { get; set; }

			public event Action<Smoother> OnFinished;

			public Smoother(MonoBehaviour host, float from, float to, float seconds, Action<float> onChanged)
			{
				m_host = host;
				m_from = from;
				m_to = to;
				m_seconds = seconds;
				m_onChanged = onChanged;
			}

			public void Play()
			{
				m_host.StartCoroutine(Run());
			}

			IEnumerator Run()
			{
				if (Delay > 0f)
				{
					yield return new WaitForSeconds(Delay);
				}
				for (float elapsed = 0f; elapsed < m_seconds; elapsed += Time.deltaTime)
				{
					m_onChanged(Mathf.Lerp(m_from, m_to, elapsed / m_seconds));
					yield return null;
				}
				m_onChanged(m_to);
				if (OnFinished != null)
				{
					OnFinished(this);
				}
			}
		}
	}

	// A plain int holder (no obfuscation in the stand-in).
	public struct ObfuscatedInt
	{
		readonly int m_value;

		public ObfuscatedInt(int value) { m_value = value; }

		public static implicit operator ObfuscatedInt(int value) { return new ObfuscatedInt(value); }
		public static explicit operator int(ObfuscatedInt value) { return value.m_value; }

		public override string ToString() { return m_value.ToString(); }
	}

	// A plain float holder (no obfuscation in the stand-in).
	public struct ObfuscatedFloat
	{
		readonly float m_value;

		public ObfuscatedFloat(float value) { m_value = value; }

		public static implicit operator ObfuscatedFloat(float value) { return new ObfuscatedFloat(value); }
		public static explicit operator float(ObfuscatedFloat value) { return value.m_value; }
		public static ObfuscatedFloat operator +(ObfuscatedFloat a, float b) { return new ObfuscatedFloat(a.m_value + b); }

		public override string ToString() { return m_value.ToString(); }
	}

	public static class ListExtensions
	{
		// Removes each of the given items (its first occurrence) from the list.
		public static void RemoveRange<T>(this List<T> list, IEnumerable<T> items)
		{
			foreach (T item in items)
			{
				list.Remove(item);
			}
		}
	}
}
