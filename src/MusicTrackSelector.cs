/*
 * Chooses which music group plays and asks the audio manager's MusicSwitcher for sub-tracks by
 * name. Groups are entries of MusicTrackPaths, stepped through with wraparound. Each sub-track
 * request casts a TrackOrder value to the parameter the switcher plays. SetDefaultTrack or
 * IncrementTrack must run before CurrentGroup or SetMenuMusicSubTrack, because the group index
 * starts at -1.
 */
using UnityEngine;
using MelriLor.Core;
using System;

public class MusicTrackSelector : MonoBehaviour {
    /// <summary>
    /// The order matters: each member's integer value, from Menu 0 to Outro 4, is the parameter
    /// sent to MusicSwitcher.
    /// </summary>
    public enum TrackOrder {
        Menu,
        Run,
        Danger,
        Finale,
        Outro
    }

    [Serializable]
    public class MusicTrack {
        public string Path;
        public int BPM;
    }

    public MusicTrack[] MusicTrackPaths;

    public string CurrentGroup {
        get {
            return MusicTrackPaths[m_currentGroupIndex].Path;
        }
    }

    private int m_currentGroupIndex = -1;
    private int m_currentTrack = -1;

    public int CurrentTrackIndex {
        get {
            return m_currentTrack;
        }
    }

    private int MaxTrackIndex {
        get {
            return (int)TrackOrder.Outro;
        }
    }

    /// <summary>
    /// Resetting to -1 and then incrementing lands on group 0.
    /// </summary>
    public void SetDefaultTrack() {
        m_currentGroupIndex = -1;
        IncrementTrack();
    }

    public void IncrementTrack() {
        m_currentGroupIndex++;
        // The index wraps around: with three groups, index 2 steps to 0.
        if (m_currentGroupIndex >= MusicTrackPaths.Length) {
            m_currentGroupIndex = 0;
        }

        m_currentTrack = 0;
    }

    public void SetMenuMusicSubTrack() {
        AudioManager.Instance.MusicSwitcher.QueueTrackChange(MusicTrackPaths[m_currentGroupIndex]);
        AudioManager.Instance.MusicSwitcher.QueueSubTrackChange((int)TrackOrder.Menu);
    }

    public void SetRunSubTrack() {
        AudioManager.Instance.MusicSwitcher.QueueSubTrackChange((int)TrackOrder.Run);
    }

    public void ReturnToRunSubTrack() {
        AudioManager.Instance.MusicSwitcher.QueueSubTrackChange((int)TrackOrder.Run);
    }

    public void SetDangerSubTrack() {
        AudioManager.Instance.MusicSwitcher.QueueSubTrackChange((int)TrackOrder.Danger);
    }

    public void SetFinaleSubTrack() {
        AudioManager.Instance.MusicSwitcher.QueueSubTrackChange((int)TrackOrder.Finale);
    }

    public void SetOutroSubTrack() {
        AudioManager.Instance.MusicSwitcher.QueueSubTrackChange((int)TrackOrder.Outro);
    }

    private void DecrementTrack() {
        m_currentGroupIndex--;
        if (m_currentGroupIndex < 0) {
            m_currentGroupIndex = MusicTrackPaths.Length - 1;
        }

        m_currentTrack = 0;
    }

    private void IncrementSubTrack() {
        m_currentTrack++;
        // MaxTrackIndex is Outro's value, 4, so this index wraps from 3 back to 0, and
        // DecrementSubTrack wraps 0 around to 3.
        if (m_currentTrack >= MaxTrackIndex) {
            m_currentTrack = 0;
        }
    }

    private void DecrementSubTrack() {
        m_currentTrack--;
        if (m_currentTrack < 0) {
            m_currentTrack = MaxTrackIndex - 1;
        }
    }
}
