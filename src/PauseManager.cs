using System;
using UnityEngine;

/// <summary>
/// Pauses and resumes the game: time stops while paused, and listeners hear each change.
/// </summary>
public static class PauseManager
{
	public static event Action<bool> PauseToggled;

	public static bool IsPaused { get; private set; }

	public static void TogglePause()
	{
		IsPaused = !IsPaused;
		Time.timeScale = IsPaused ? 0f : 1f;
		if (PauseToggled != null)
		{
			PauseToggled(IsPaused);
		}
	}
}
