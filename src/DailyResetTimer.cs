using System;
using UnityEngine;
using UnityEngine.Events;
using MelriLor.Core;
using MelriLor.PCubed;
using MelriLor.PCubed.Services;

/// <summary>
/// The daily reset, at midnight UTC of the server's clock. When the day changes it moves the daily
/// missions on to the new day and then calls the scene's listeners (OnDayReset).
/// </summary>
public class DailyResetTimer : Singleton<DailyResetTimer>
{
	[SerializeField]
	private UnityEvent m_onDayReset = new UnityEvent();

	private int m_day = -1;

	public static DateTime Now
	{
		get { return CoreObjectManager.ServiceManager.GetService<TimeService>().ComputedCurrentServerTime; }
	}

	/// <summary>The day number (days since 1 January 1970, UTC).</summary>
	public static int Today
	{
		get { return (int)(Now - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalDays; }
	}

	public static TimeSpan TimeToReset
	{
		get { return Now.Date.AddDays(1) - Now; }
	}

	private void Update()
	{
		int today = Today;
		if (m_day == -1)
		{
			m_day = today;
		}
		else if (today != m_day)
		{
			m_day = today;
			Singleton<DailyMissionManager>.Instance.OnDayReset();
			m_onDayReset.Invoke();
		}
	}

	/// <summary>The time left to the reset as hours:minutes:seconds.</summary>
	public string GetTimeString()
	{
		TimeSpan left = TimeToReset;
		return string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
	}
}
