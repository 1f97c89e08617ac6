/*
 * Lets scene objects start and stop sound effects and music through AudioManager by name, using
 * either the serialized AudioEvent or a string passed in. Each play method returns silently on a
 * null or empty name. Otherwise it stores the returned handle in LastPlayedEvent, which StopSFX,
 * StopMusic and ResetEvent then act on. The StopAll methods go to the manager instead and do not
 * use that handle.
 */
using Audio;
using MelriLor.Core;
using UnityEngine;

public class AudioTrigger : MonoBehaviour {
    [AudioEvent(true, true)]
    public string AudioEvent;

    [Tooltip("This will be set to the last triggered audio event")]
    public IPlayingAudioEvent LastPlayedEvent;

    /// <summary>
    /// When true, PlayMusic and PlayMusic(string) pass false as the third PlayMusic argument. The
    /// WithFade variants always pass false and the WithoutFade variants always pass true, whatever
    /// this field is set to.
    /// </summary>
    public bool FadeMusic = true;

    public void PlaySFX() {
        if (string.IsNullOrEmpty(AudioEvent)) {
            return;
        }
        LastPlayedEvent = AudioManager.Instance.PlaySFX(AudioEvent);
    }

    /// <summary>
    /// Only a true argument plays the configured event; false does nothing and leaves
    /// LastPlayedEvent unchanged.
    /// </summary>
    public void PlaySFXOnTrue(bool toggle) {
        if (!toggle) {
            return;
        }
        if (string.IsNullOrEmpty(AudioEvent)) {
            return;
        }
        LastPlayedEvent = AudioManager.Instance.PlaySFX(AudioEvent);
    }

    public void PlaySFXString(string audio) {
        if (string.IsNullOrEmpty(audio)) {
            return;
        }
        LastPlayedEvent = AudioManager.Instance.PlaySFX(audio);
    }

    public void PlayMusic() {
        if (string.IsNullOrEmpty(AudioEvent)) {
            return;
        }
        LastPlayedEvent = AudioManager.Instance.PlayMusic(AudioEvent, true, !FadeMusic);
    }

    public void PlayMusicWithFade() {
        if (string.IsNullOrEmpty(AudioEvent)) {
            return;
        }
        LastPlayedEvent = AudioManager.Instance.PlayMusic(AudioEvent, true, false);
    }

    public void PlayMusicWithoutFade() {
        if (string.IsNullOrEmpty(AudioEvent)) {
            return;
        }
        LastPlayedEvent = AudioManager.Instance.PlayMusic(AudioEvent, true, true);
    }

    public void PlayMusic(string audio) {
        if (string.IsNullOrEmpty(audio)) {
            return;
        }
        LastPlayedEvent = AudioManager.Instance.PlayMusic(audio, true, !FadeMusic);
    }

    public void PlayMusicWithFade(string audio) {
        if (string.IsNullOrEmpty(audio)) {
            return;
        }
        LastPlayedEvent = AudioManager.Instance.PlayMusic(audio, true, false);
    }

    public void PlayMusicWithoutFade(string audio) {
        if (string.IsNullOrEmpty(audio)) {
            return;
        }
        LastPlayedEvent = AudioManager.Instance.PlayMusic(audio, true, true);
    }

    /// <summary>
    /// StopSFX and StopMusic do the same thing: both stop whichever handle was stored last, sound
    /// effect or music. They do nothing before the first successful play.
    /// </summary>
    public void StopSFX() {
        if (LastPlayedEvent != null) {
            LastPlayedEvent.Stop(false);
        }
    }

    public void StopAllSFX() {
        AudioManager.Instance.StopAllSFX(false);
    }

    public void StopMusic() {
        if (LastPlayedEvent != null) {
            LastPlayedEvent.Stop(false);
        }
    }

    public void StopAllMusic() {
        AudioManager.Instance.StopAllMusic(false);
    }

    public void ResetEvent() {
        if (LastPlayedEvent != null) {
            LastPlayedEvent.Restart();
        }
    }
}
