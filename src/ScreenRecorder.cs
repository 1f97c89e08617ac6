/*
 * Keeps the replay-recording choice in the player profile's game settings and a PreviewAvailable
 * flag. ReplayKitAvailable returns false, so ReplayKitEnabled is false whatever the stored setting
 * is.
 */
using MelriLor.Core;
using Profile;

public class ScreenRecorder : Singleton<ScreenRecorder>
{
	public bool PreviewAvailable;
	
	public bool m_recordingEnabled = false;

	// Use this for initialization
	void Start() 
	{
	}
	
	void OnDestroy()
	{

	}
	
	public void StartRecording()
	{
		if(!PlayerProfile.GameSettings.ReplayKitEnabled) return;
	}
	
	public void StopRecording()
	{
		if(!PlayerProfile.GameSettings.ReplayKitEnabled) return;
	}
	
	public void DisplayRecording()
	{
		if(!PlayerProfile.GameSettings.ReplayKitEnabled) return;
	}
	
	public void DiscardRecording()
	{
		if(!PlayerProfile.GameSettings.ReplayKitEnabled) return;
		// Cleared only when the setting is on; OnPreviewFinished goes through here too.
		PreviewAvailable = false;
	}
	
	public void ToggleRecordingEnabled(bool enabled)
	{
		// Changes the profile value but does not call Save.
		PlayerProfile.GameSettings.ReplayKitEnabled = enabled;
	}
	
	public bool ReplayKitAvailable()
	{
		return false;
	}
	
	public bool ReplayKitEnabled()
	{
		if(!ReplayKitAvailable()) return false;
		if(!PlayerProfile.GameSettings.ReplayKitEnabled) return false;
		return true;
	}

	private void OnStartRecordingError()
	{
	}
	
	private void OnStopRecordingError()
	{
	}
	
	private void OnPreviewAvailable()
	{
		PreviewAvailable = true;
	}
	
	private void OnPreviewFinished()
	{
		DiscardRecording();
	}
}
