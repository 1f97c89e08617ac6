// Stand-in for Unity's engine: Animator, legacy Animation and ParticleSystem. No controllers or clips run:
// each keeps the parameters, states and play state set on it, for the game and tests to read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal int m_hash;
		internal float m_normalizedTime;

		public int shortNameHash { get { return m_hash; } }
		public float normalizedTime { get { return m_normalizedTime; } }
		public bool IsName(string name) { return Animator.StringToHash(name) == m_hash; }
	}

	// There is no controller: a parameter exists once it is set, and Play sets the current state directly.
	public sealed class Animator : Behaviour
	{
		// A copy made by Instantiate starts with no parameters or states, as from a fresh controller.
		[NonSerialized] readonly Dictionary<int, bool> m_bools = new Dictionary<int, bool>();
		[NonSerialized] readonly Dictionary<int, int> m_ints = new Dictionary<int, int>();
		[NonSerialized] readonly Dictionary<int, float> m_floats = new Dictionary<int, float>();
		[NonSerialized] readonly Dictionary<int, AnimatorStateInfo> m_states = new Dictionary<int, AnimatorStateInfo>();

		public float speed { get; set; } = 1f;

		// 32-bit FNV-1a of the UTF-8 bytes: the same name always gives the same id.
		public static int StringToHash(string name)
		{
			uint hash = 2166136261;
			foreach (byte b in Encoding.UTF8.GetBytes(name))
			{
				hash = (hash ^ b) * 16777619;
			}
			return unchecked((int)hash);
		}

		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { m_bools[id] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { bool v; return m_bools.TryGetValue(id, out v) && v; }

		// A trigger is a bool that stays set until reset (no transition consumes it here); GetBool reads it.
		public void SetTrigger(string name) { SetBool(name, true); }
		public void SetTrigger(int id) { SetBool(id, true); }
		public void ResetTrigger(string name) { SetBool(name, false); }
		public void ResetTrigger(int id) { SetBool(id, false); }

		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
		public void SetInteger(int id, int value) { m_ints[id] = value; }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public int GetInteger(int id) { int v; return m_ints.TryGetValue(id, out v) ? v : 0; }

		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value) { m_floats[id] = value; }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { float v; return m_floats.TryGetValue(id, out v) ? v : 0f; }

		public void Play(string stateName) { Play(StringToHash(stateName), -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
		public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
		public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }

		// Layer -1 means the first layer; a normalized time of -infinity means "from the start" here.
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			AnimatorStateInfo info = new AnimatorStateInfo();
			info.m_hash = stateNameHash;
			info.m_normalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
			m_states[Math.Max(0, layer)] = info;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo info;
			m_states.TryGetValue(layerIndex, out info);
			return info;
		}
	}

	public sealed class AnimationState
	{
		internal AnimationState(string name, float length)
		{
			this.name = name;
			this.length = length;
		}

		public string name { get; set; }
		public float time { get; set; }
		public float length { get; private set; }
		public float speed { get; set; } = 1f;
		public bool enabled { get; set; }
		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}
	}

	// Legacy animation: states are made on first use, one second long; time does not advance by itself.
	public sealed class Animation : Behaviour, IEnumerable
	{
		[NonSerialized] readonly List<AnimationState> m_states = new List<AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState state in m_states)
				{
					if (state.name == name)
					{
						return state;
					}
				}
				AnimationState created = new AnimationState(name, 1f);
				m_states.Add(created);
				return created;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState state in m_states)
				{
					if (state.enabled)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			foreach (AnimationState state in m_states)
			{
				if (state.name == name)
				{
					return state.enabled;
				}
			}
			return false;
		}

		// Stops and rewinds the other states; one already playing goes on without rewinding, as in Unity.
		public bool Play(string animation)
		{
			AnimationState target = this[animation];
			foreach (AnimationState state in m_states)
			{
				if (state != target && state.enabled)
				{
					state.enabled = false;
					state.time = 0f;
				}
			}
			target.enabled = true;
			return true;
		}

		public IEnumerator GetEnumerator() { return m_states.ToArray().GetEnumerator(); }
	}

	// No particles are made: the system keeps its play state, its simulated time and its settings.
	public sealed class ParticleSystem : Component
	{
		bool m_playing;
		Color m_startColor = Color.white;
		bool m_emission = true;

		public bool isPlaying { get { return m_playing; } }
		public float time { get; set; }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.m_playing = true;
			}
		}

		// Fast-forwards by t seconds (from zero when restart is set) and leaves the system paused.
		public void Simulate(float t, bool withChildren, bool restart)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				if (restart)
				{
					ps.time = 0f;
				}
				ps.time += t;
				ps.m_playing = false;
			}
		}

		[Obsolete("startColor is deprecated: use main.startColor.")]
		public Color startColor { get { return m_startColor; } set { m_startColor = value; } }

		[Obsolete("enableEmission is deprecated: use emission.enabled.")]
		public bool enableEmission { get { return m_emission; } set { m_emission = value; } }

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}
	}
}
