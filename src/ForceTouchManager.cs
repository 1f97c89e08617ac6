/*
 * A singleton holding force-touch tuning: a pressure threshold range is mapped onto a speed range
 * through ForceCurve, plus a delta threshold. Each setter clamps its value to 0..1, keeps the
 * minimum at or below the maximum, and reshapes the curve's end keys. Start does the same once so
 * that the curve matches the serialized fields. Force touch counts as enabled only when the player
 * profile has not disabled it and the device support flag is set.
 */
using System.Collections.Generic;
using MelriLor.Core;
using Profile;
using UnityEngine;

public class ForceTouchManager : Singleton<ForceTouchManager>
{		
	public float ForceTouchesDeltaThreshold
	{
		get { return m_forceTouchesDeltaThreshold; }
		set { m_forceTouchesDeltaThreshold = Mathf.Clamp01(value); }
	}


	public float ForceTouchThresholdMin
	{
		get { return m_forceTouchThresholdMin; }
		set
		{
			// With the maximum at 0.7, setting the minimum to 0.9 stores 0.7.
			m_forceTouchThresholdMin = Mathf.Min(Mathf.Clamp01(value), m_forceTouchThresholdMax);
			RecalculateForceCurve();
		}
	}


	public float ForceTouchThresholdMax
	{
		get { return m_forceTouchThresholdMax; }
		set
		{
			m_forceTouchThresholdMax = Mathf.Max(Mathf.Clamp01(value), m_forceTouchThresholdMin);
			RecalculateForceCurve();
		}
	}
	
	
	public float ForceTouchSpeedMin
	{
		get { return m_forceTouchSpeedMin; }
		set
		{
			m_forceTouchSpeedMin = Mathf.Min(Mathf.Clamp01(value), m_forceTouchSpeedMax);
			RecalculateForceCurve();
		}
	}


	public float ForceTouchSpeedMax
	{
		get { return m_forceTouchSpeedMax; }
		set
		{
			m_forceTouchSpeedMax = Mathf.Max(Mathf.Clamp01(value), m_forceTouchSpeedMin);
			RecalculateForceCurve();
		}
	}

	
	public AnimationCurve ForceCurve
	{
		get { return m_forceCurve; }
		private set { m_forceCurve = value; }
	}

	
	public bool ForceTouchEnabled()
	{
		return !PlayerProfile.GameSettings.ForceTouchDisabled && DeviceHasForceTouchSupport;
	}


	public bool DeviceHasForceTouchSupport
	{
		get
		{
			if (!m_haveCheckedForForceTouchSupport)
			{
				// Only the checked flag is recorded here, and the stored support flag is returned.
				m_haveCheckedForForceTouchSupport = true;
			}
			
			return m_deviceHasForceTouchSupport;
		}
	}
	
	
	private void RecalculateForceCurve()
	{
		// Update the animation curve with the new values
		Keyframe zeroPointKeyFrame = m_forceCurve.keys[0];
		zeroPointKeyFrame.time = m_forceTouchThresholdMin; 
		zeroPointKeyFrame.value = m_forceTouchSpeedMin;
		// With the defaults, the first key maps pressure 0.15 to speed 0.15 and the last maps 0.7
		// to 1.0.
		m_forceCurve.MoveKey(0, zeroPointKeyFrame);

		Keyframe lastKeyFrame = m_forceCurve.keys[m_forceCurve.length - 1];
		lastKeyFrame.time = m_forceTouchThresholdMax;
		lastKeyFrame.value = m_forceTouchSpeedMax;
		m_forceCurve.MoveKey(m_forceCurve.length - 1, lastKeyFrame);
	}


	private void Start()
	{
		RegisterForForceTouches();
		// Rebuilding here applies the serialized values to the curve before any setter is used.
		RecalculateForceCurve();

		GameEventManager.Instance.StateChanged += OnGameStateChanged;
	}

		
	private void OnDestroy()
	{
		GameEventManager.Instance.StateChanged -= OnGameStateChanged;
	}
	
	
	private void OnGameStateChanged(Game.GameState state)
	{
		// Clears all touches whenever Game's current state is FreshRun.
		if (Game.Instance.State == Game.GameState.FreshRun)
		{
			ForceClearAllTouches();
		}
	}
	

	public void RegisterForForceTouches()
	{
	}

	public List<ForceTouch> GetTouches()
	{
		List<ForceTouch> touches = new List<ForceTouch>();
		
		return touches;
	}

	private void ForceClearAllTouches()
	{
	}
	
	
	[SerializeField]
	private float m_forceTouchesDeltaThreshold = 0.5f;
	
	[SerializeField]
	private float m_forceTouchThresholdMin = 0.15f;
	
	[SerializeField]
	private float m_forceTouchThresholdMax = 0.7f;
	
	[SerializeField]
	private float m_forceTouchSpeedMin = 0.15f;
	
	[SerializeField]
	private float m_forceTouchSpeedMax = 1.0f;
	
	[SerializeField]
	private AnimationCurve m_forceCurve = AnimationCurve.Linear(0.15f, 0.15f, 0.7f, 1.0f);

	private bool m_haveCheckedForForceTouchSupport = false;
	private bool m_deviceHasForceTouchSupport = false;
}
