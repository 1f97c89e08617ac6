/*
 * Mirrors the audio manager's mute flags and volume levels onto two toggles and two sliders, and
 * writes user changes back. When the object is enabled it detaches the controls' change listeners,
 * copies the current settings in, and then reattaches the listeners. Each of the four public
 * handlers forwards one control's new value to the matching AudioManager property.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioSettingsTrigger : MonoBehaviour {


    public Toggle SFXMute;
    public Toggle MusicMute;
    public Slider SFXVolume;
    public Slider MusicVolume;

    void OnEnable() {
        // Remove event handlers from the sliders before setting the values manually
        Utilities.DisableEventListeners(SFXMute.onValueChanged);
        Utilities.DisableEventListeners(MusicMute.onValueChanged);
        Utilities.DisableEventListeners(SFXVolume.onValueChanged);
        Utilities.DisableEventListeners(MusicVolume.onValueChanged);

        // Update the display value
        SFXMute.isOn = AudioManager.Instance.MuteSFX;
        MusicMute.isOn = AudioManager.Instance.MuteMusic;
        SFXVolume.value = AudioManager.Instance.SFXVolume;
        MusicVolume.value = AudioManager.Instance.MusicVolume;

        // The listeners are reattached only after all four values are set, so later user edits
        // reach the handlers below.
        Utilities.EnableEventListeners(SFXMute.onValueChanged);
        Utilities.EnableEventListeners(MusicMute.onValueChanged);
        Utilities.EnableEventListeners(SFXVolume.onValueChanged);
        Utilities.EnableEventListeners(MusicVolume.onValueChanged);
    }

    public void OnSFXMuteChanged(bool setting) {
        AudioManager.Instance.MuteSFX = setting;
    }

    public void OnMusicMuteChanged(bool setting) {
        AudioManager.Instance.MuteMusic = setting;
    }

    public void OnSFXVolumeChanged(float setting) {
        AudioManager.Instance.SFXVolume = setting;
    }

    public void OnMusicVolumeChanged(float setting) {
        AudioManager.Instance.MusicVolume = setting;
    }
}
