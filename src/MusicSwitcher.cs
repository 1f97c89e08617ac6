/*
 * Switches between sub-tracks of one music event on the beat. QueueTrackChange sets the event path
 * and the beat synchronizer's tempo, then asks for the menu sub-track. QueueSubTrackChange plays
 * the very first request at once and otherwise stores it as pending. After a half-second start
 * delay, Update counts beats of the chosen type from the BeatObserver's mask. Once a sub-track is
 * pending and at least four beats have passed, it plays that sub-track, raises OnMusicSwitched and
 * clears the mask.
 */
using UnityEngine;
using MelriLor.Core;

public class MusicSwitcher : MonoBehaviour {
    public delegate void MusicSwitched();
    /// <summary>
    /// The event is static, so subscribers hear switches from any instance and stay subscribed
    /// until they remove themselves.
    /// </summary>
    public static event MusicSwitched OnMusicSwitched;

    public SynchronizerData.BeatType SwitchOnBeatType = SynchronizerData.BeatType.DownBeat;
    [UnityEngine.SerializeField]
    private BeatObserver m_beatObserver;
    [UnityEngine.SerializeField]
    private BeatCounter m_beatCounter;

    private int m_nextSubTrack = -1;
    private int m_currentSubTrack = -1;

    public bool ShowDebugCube = false;
    private string m_musicPath = string.Empty;
    private bool m_isFirstTrack = true;

    private int m_beatCount;
    private GameObject m_debugCube;
    private float m_startDelay = 0.5f;

    void Update() {
        if (m_startDelay > 0f) {
            m_startDelay -= Time.deltaTime;
            return;
        }

        // The test passes only when every bit of SwitchOnBeatType is set in the observed mask.
        // Beats are counted even with nothing queued, so after a long idle spell a newly queued
        // change plays on the next matching beat.
        if ((m_beatObserver.beatMask & SwitchOnBeatType) == SwitchOnBeatType) {
            m_beatCount++;

            if (m_nextSubTrack != -1 && m_beatCount >= 4) {
                AudioManager.Instance.PlayManagedMusicWithParameter(m_musicPath, m_nextSubTrack, true, false);
                m_currentSubTrack = m_nextSubTrack;
                m_nextSubTrack = -1;
                m_beatCount = 0;

                if (OnMusicSwitched != null) {
                    OnMusicSwitched();
                }

                // Clearing the mask here keeps the beat that triggered the switch from being
                // counted again on the following frame.
                m_beatObserver.beatMask = SynchronizerData.BeatType.None;
            }
        }
    }

    public void QueueTrackChange(MusicTrackSelector.MusicTrack track) {
        m_musicPath = track.Path;
        m_currentSubTrack = -1;

        var syncer = GetComponentInChildren<BeatSynchronizer>();
        if (syncer != null) {
            syncer.bpm = track.BPM;
        }

        // On the instance's first request this plays the menu sub-track immediately; later calls
        // only queue it, so the new path waits for the beat.
        QueueSubTrackChange((int)MusicTrackSelector.TrackOrder.Menu);
    }

    public void QueueSubTrackChange(int param) {
        // Only the first request this instance ever receives skips the beat wait, because
        // m_isFirstTrack is never set back to true.
        if (m_isFirstTrack) {
            m_isFirstTrack = false;
            m_currentSubTrack = param;
            AudioManager.Instance.PlayManagedMusicWithParameter(m_musicPath, param, true, false);
        } else {
            m_nextSubTrack = param;
        }
    }

    private void UpdateDebugCube() {
        if (ShowDebugCube) {
            if (m_debugCube == null) {
                m_debugCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
                Destroy(m_debugCube.GetComponent<Collider>());
            }
            if (!m_debugCube.activeInHierarchy) {
                m_debugCube.SetActive(true);
            }

            m_debugCube.transform.position = Ship.Instance.BodyTransform.position + (Vector3.up * 1f) + (Vector3.forward * 1.5f);
            m_debugCube.transform.rotation = Ship.Instance.BodyTransform.rotation;
            if ((m_beatObserver.beatMask & SwitchOnBeatType) == SwitchOnBeatType) {
                // A matching beat pops the cube to 1.5 scale and clears the mask; after that the
                // cube shrinks back to scale 1 at 5 units per second.
                m_debugCube.transform.localScale = Vector3.one * 1.5f;
                m_beatObserver.beatMask = SynchronizerData.BeatType.None;
            } else {
                m_debugCube.transform.localScale = Vector3.MoveTowards(m_debugCube.transform.localScale, Vector3.one, Time.deltaTime * 5f);
            }
        } else if (m_debugCube != null && m_debugCube.activeInHierarchy) {
            m_debugCube.SetActive(false);
        }
    }
}
