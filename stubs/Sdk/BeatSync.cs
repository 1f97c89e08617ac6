// Stand-in for the beat synchronizer package: beats counted from the bpm and the stand-in's clock.
using System;
using UnityEngine;

namespace SynchronizerData
{
	// Where in the beat a moment falls: on the beat, halfway to the next, or three quarters (leading into it).
	[Flags]
	public enum BeatType
	{
		None = 0,
		DownBeat = 1,
		OffBeat = 2,
		UpBeat = 4
	}
}

// The music's clock: beats elapsed since it started, at bpm beats a minute (real time, as audio plays).
public class BeatSynchronizer : MonoBehaviour
{
	public int bpm = 120;

	public double BeatPosition { get; private set; }

	void Update()
	{
		BeatPosition += Time.unscaledDeltaTime * bpm / 60.0;
	}
}

// Marks its observers with the beats its synchronizer passed: each frame's marks stand until its next LateUpdate.
public class BeatCounter : MonoBehaviour
{
	public BeatSynchronizer synchronizer;
	public BeatObserver[] observers = new BeatObserver[0];

	long m_quarter = -1;
	SynchronizerData.BeatType m_marked;

	void LateUpdate()
	{
		if (synchronizer == null)
		{
			synchronizer = FindObjectOfType<BeatSynchronizer>();
			if (synchronizer == null)
			{
				return;
			}
		}

		// The quarter-beats reached since the last frame.
		SynchronizerData.BeatType passed = SynchronizerData.BeatType.None;
		long quarter = (long)Math.Floor(synchronizer.BeatPosition * 4.0);
		for (long q = m_quarter + 1; q <= quarter; ++q)
		{
			switch (q % 4)
			{
			case 0: passed |= SynchronizerData.BeatType.DownBeat; break;
			case 2: passed |= SynchronizerData.BeatType.OffBeat; break;
			case 3: passed |= SynchronizerData.BeatType.UpBeat; break;
			}
		}
		m_quarter = quarter;

		foreach (BeatObserver observer in observers)
		{
			if (observer != null)
			{
				observer.beatMask = (observer.beatMask & ~m_marked) | passed;
			}
		}
		m_marked = passed;
	}
}

// Holds the beats its counters last marked.
public class BeatObserver : MonoBehaviour
{
	public SynchronizerData.BeatType beatMask;
}
