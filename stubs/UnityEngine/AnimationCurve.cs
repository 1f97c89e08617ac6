// Stand-in for Unity's engine: keyframed curves (Keyframe, AnimationCurve).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A curve point: value at time, with the slopes arriving (in) and leaving (out).</summary>
	[Serializable]
	public struct Keyframe
	{
		private float m_Time;
		private float m_Value;
		private float m_InTangent;
		private float m_OutTangent;

		public Keyframe(float time, float value)
			: this(time, value, 0f, 0f)
		{
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = inTangent;
			m_OutTangent = outTangent;
		}

		public float time { get { return m_Time; } set { m_Time = value; } }
		public float value { get { return m_Value; } set { m_Value = value; } }
		public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
		public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
	}

	/// <summary>
	/// Keys kept in time order. Evaluate holds the first/last value outside the keys and between
	/// two keys follows the cubic Hermite spline of their values and tangents.
	/// </summary>
	[Serializable]
	public class AnimationCurve
	{
		private List<Keyframe> m_Curve = new List<Keyframe>();

		public AnimationCurve()
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		/// <summary>A copy of the keys; setting replaces them all (sorted by time).</summary>
		public Keyframe[] keys
		{
			get { return m_Curve.ToArray(); }
			set
			{
				m_Curve = new List<Keyframe>(value ?? new Keyframe[0]);
				SortKeys();
			}
		}

		public int length { get { return m_Curve.Count; } }

		public float Evaluate(float time)
		{
			int count = m_Curve.Count;
			if (count == 0)
			{
				return 0f;
			}
			if (time <= m_Curve[0].time)
			{
				return m_Curve[0].value;
			}
			if (time >= m_Curve[count - 1].time)
			{
				return m_Curve[count - 1].value;
			}
			int i = 0;
			while (time >= m_Curve[i + 1].time)
			{
				i++;
			}
			Keyframe k0 = m_Curve[i];
			Keyframe k1 = m_Curve[i + 1];
			// An infinite tangent marks a stepped segment: hold the left value.
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
			{
				return k0.value;
			}
			float dt = k1.time - k0.time;
			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}

		/// <summary>
		/// Adds a key with a smooth tangent (the slope between its neighbours); returns its index, or
		/// -1 when a key already sits at that time.
		/// </summary>
		public int AddKey(float time, float value)
		{
			if (IndexOfTime(time, -1) >= 0)
			{
				return -1;
			}
			int index = InsertIndex(time);
			float tangent = 0f;
			if (m_Curve.Count > 0)
			{
				Keyframe before = index > 0 ? m_Curve[index - 1] : new Keyframe(time, value);
				Keyframe after = index < m_Curve.Count ? m_Curve[index] : new Keyframe(time, value);
				if (after.time != before.time)
				{
					tangent = (after.value - before.value) / (after.time - before.time);
				}
			}
			m_Curve.Insert(index, new Keyframe(time, value, tangent, tangent));
			return index;
		}

		/// <summary>
		/// Replaces the key at index with key and re-sorts; if another key already has key's time, the
		/// old key's time is kept. Returns the key's new index.
		/// </summary>
		public int MoveKey(int index, Keyframe key)
		{
			if (index < 0 || index >= m_Curve.Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			if (IndexOfTime(key.time, index) >= 0)
			{
				key.time = m_Curve[index].time;
			}
			m_Curve.RemoveAt(index);
			int newIndex = InsertIndex(key.time);
			m_Curve.Insert(newIndex, key);
			return newIndex;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}

		public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
		{
			return new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}

		private int IndexOfTime(float time, int skip)
		{
			for (int i = 0; i < m_Curve.Count; i++)
			{
				if (i != skip && m_Curve[i].time == time)
				{
					return i;
				}
			}
			return -1;
		}

		private int InsertIndex(float time)
		{
			int index = 0;
			while (index < m_Curve.Count && m_Curve[index].time <= time)
			{
				index++;
			}
			return index;
		}

		private void SortKeys()
		{
			// Stable insertion sort by time (keys come in nearly ordered).
			for (int i = 1; i < m_Curve.Count; i++)
			{
				Keyframe k = m_Curve[i];
				int j = i - 1;
				while (j >= 0 && m_Curve[j].time > k.time)
				{
					m_Curve[j + 1] = m_Curve[j];
					j--;
				}
				m_Curve[j + 1] = k;
			}
		}
	}
}
