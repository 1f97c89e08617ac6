/*
 * Each public method plays one fixed sandworm sound path through AudioManager.PlayManagedSFX with
 * the same false flag, so callers pick a sound by method rather than by path.
 */
using UnityEngine;
using MelriLor.Core;

public class SandwormAudioEvents : MonoBehaviour
{
	const string EnterSFX = "SFX/Worms/Enter";
	const string ExitSFX = "SFX/Worms/Exit";
	const string ScreamSFX = "SFX/Worms/Scream";	
	const string MechanicsSFX = "SFX/Worms/Mechanics";

	public void PlayEnterSFX() {
		AudioManager.Instance.PlayManagedSFX(EnterSFX, false);
	}

	public void PlayExitSFX() {
		AudioManager.Instance.PlayManagedSFX(ExitSFX, false);
	}

	public void PlayMechanicalSFX() {
		AudioManager.Instance.PlayManagedSFX(MechanicsSFX, false);
	}

	public void PlayScreamSFX() {
		AudioManager.Instance.PlayManagedSFX(ScreamSFX, false);
	}
}
