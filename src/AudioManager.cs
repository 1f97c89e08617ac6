/*
 * Singleton that owns pools of music and SFX AudioSource channels, the event library, and the list
 * of playing events it updates each frame. Play calls look an event up by path in the library's
 * Events tree and start it; the Managed variants also keep the resulting playing event by name, so
 * later calls reuse, restart or stop it. FindFreeChannel hands out channels and can take them from
 * running events. Volume and mute settings are stored in KeyValueStorage and applied to the mixer
 * and sources, and pausing is tracked separately for the app and for device music.
 */
using UnityEngine;

using MelriLor.Core.Storage;
using System.Collections.Generic;

using System;
using Audio;
using MelriLor.Core;

using UnityEngine.Audio;

public class AudioManager : Singleton<AudioManager>
{
	[Serializable]
	public class AudioChannel
	{
		public AudioSource Source;
		
		[NonSerialized]
		public AudioPlayingEvent Event;
		
		[NonSerialized]
		public float PlayTime;
	}
	
	public AudioLibrary Library;
	
	public AudioMixer Mixer;
	
	public AudioMixerGroup MusicMainMixerGroup;
	public AudioMixerGroup SFXMainMixerGroup;
	
	public AudioMixerGroup[] OtherSFXGroups;
	
	public MusicTrackSelector MusicGroup;
	public MusicSwitcher MusicSwitcher;
	
	public int NumberOfSFXChannels;
	public int NumberOfMusicChannels;
	
	public AudioChannel[] MusicChannels;
	public AudioChannel[] SFXChannels;
	
	/// <summary>
	/// Can also be run from the inspector context menu. An array is replaced only when missing or
	/// shorter than the count; a new array is all null, so every slot gets a fresh child object
	/// with an AudioSource, while non-null slots are kept.
	/// </summary>
	[ContextMenu("Create Channels")]
	void OnEnable()
	{
		if(MusicChannels == null || MusicChannels.Length < NumberOfMusicChannels)
			MusicChannels = new AudioChannel[NumberOfMusicChannels];
		
		for(int i = 0; i < NumberOfMusicChannels; i++)
		{
			if(MusicChannels[i] == null)
			{
				GameObject obj = new GameObject();
				obj.transform.parent = transform;
				obj.name = string.Format("Music Channel {0}", i);
				
				MusicChannels[i] = new AudioChannel();
				MusicChannels[i].Source = obj.AddComponent<AudioSource>();
			}
		}
			
		if(SFXChannels == null || SFXChannels.Length < NumberOfSFXChannels)
			SFXChannels = new AudioChannel[NumberOfSFXChannels];
		
		for(int i = 0; i < NumberOfSFXChannels; i++)
		{
			if(SFXChannels[i] == null)
			{
				GameObject obj = new GameObject();
				obj.transform.parent = transform;
				obj.name = string.Format("SFX Channel {0}", i);
			
				SFXChannels[i] = new AudioChannel();
				SFXChannels[i].Source = obj.AddComponent<AudioSource>();
			}
		
		}
	}
	
	/// <summary>
	/// Events join through AddPlayingEvent; removal is queued in m_stoppedEvents and applied at the
	/// end of Update, so events can stop themselves while the list is being iterated.
	/// </summary>
	private List<AudioPlayingEvent> m_playingEvents;
	private List<AudioPlayingEvent> m_stoppedEvents;
	
	/// <summary>
	/// One playing event per name, so repeated managed calls reuse it instead of starting another.
	/// </summary>
	private Dictionary<string, AudioPlayingEvent> m_managedSoundEvents;
	private Dictionary<string, AudioPlayingEvent> m_managedMusicEvents;
	
	public bool MuteMusic
	{
		get
		{
			return m_muteMusic;
		}
		set
		{
			m_muteMusic = value;
			KeyValueStorage.SetValue("Settings_MusicMute", m_muteMusic);
			UpdateMusicVolume();
		}
	}

	public bool MuteSFX
	{
		get
		{
			return m_muteSFX;
		}
		set
		{
			m_muteSFX = value;
			KeyValueStorage.SetValue("Settings_SFXMute", m_muteSFX);
			UpdateSFXVolume();
		}
	}
	
	public float MusicVolume
	{
		get
		{
			// Reads as 0 while muted, and the stored volume is kept for unmuting.
			return m_muteMusic ? 0 : m_musicVolume;
		}
		set
		{
			m_musicVolume = value;
			KeyValueStorage.SetValue("Settings_MusicVolume", m_musicVolume);
			UpdateMusicVolume();
		}
	}
	
	public float SFXVolume
	{
		get
		{
			return m_muteSFX ? 0 : m_sfxVolume;
		}
		set
		{
			m_sfxVolume = value;
			KeyValueStorage.SetValue("Settings_SFXVolume", m_sfxVolume);
			
			UpdateSFXVolume();
		}
	}

	private float m_musicVolume;
	private float m_sfxVolume;
	
	private bool m_muteMusic;
	private bool m_muteSFX;

	public bool IsMusicPausedForDeviceMusic { get; set; }

	 
	/// <summary>
	/// Volumes and mute flags are read back from storage; the volumes default to 0.95 and 0.9.
	/// </summary>
	void Start()
	{
		m_sfxVolume = (float)KeyValueStorage.GetValue("Settings_SFXVolume", 0.95f);
		m_musicVolume = (float)KeyValueStorage.GetValue("Settings_MusicVolume", 0.9f);
		m_muteSFX = (bool)KeyValueStorage.GetValue("Settings_SFXMute", false);
		m_muteMusic = (bool)KeyValueStorage.GetValue("Settings_MusicMute", false);
		
		UpdateMusicVolume();
		UpdateSFXVolume();
		
		m_managedSoundEvents = new Dictionary<string, AudioPlayingEvent>();
		m_managedMusicEvents = new Dictionary<string, AudioPlayingEvent>();
	}
	
	/// <summary>
	/// The lists exist from construction, so AddPlayingEvent works before Start runs.
	/// </summary>
	public AudioManager()
	{
		m_playingEvents = new List<AudioPlayingEvent>();
		m_stoppedEvents = new List<AudioPlayingEvent>();
	}

	public void Update()
	{
		for(int i = 0; i < m_playingEvents.Count; i++)
		{
			var instance = m_playingEvents[i];
			if(instance.IsPlaying)
			{
				instance.Update();
			}
			else
			{
				// A stopped event is only queued here; the RemoveRange after the loop takes it
				// out.
				RemovePlayingEvent(instance);
			}
		}
		m_playingEvents.RemoveRange(m_stoppedEvents);
		m_stoppedEvents.Clear();
	}
	
	public void AddPlayingEvent(AudioPlayingEvent e)
	{
		if(!m_playingEvents.Contains(e))
		{
			m_playingEvents.Add(e);
		}
	}
	
	public void RemovePlayingEvent(AudioPlayingEvent e)
	{
		if(!m_stoppedEvents.Contains(e))
		{
			m_stoppedEvents.Add(e);
		}
	}
	
	private void UpdateMusicVolume()
	{
		// Maps the 0–1 volume linearly onto -80 to 0 dB: 1 gives 0, 0.9 gives -8, 0 gives -80.
		// Mute is set on each source, not on the mixer.
		Mixer.SetFloat("MusicVolume", -80 * (1 - m_musicVolume));

		foreach(var channel in MusicChannels)
		{
			channel.Source.mute = m_muteMusic;
		}
	}
	
	private void UpdateSFXVolume()
	{
		Mixer.SetFloat("SFXVolume", -80 * (1 - m_sfxVolume));
		
		foreach(var channel in SFXChannels)
		{
			channel.Source.mute = m_muteSFX;
		}

		if(OtherSFXGroups != null)
		{
			foreach(var group in OtherSFXGroups)
			{
				// Each extra group is set through a parameter named after the group plus "Volume"
				// on its own mixer.
				group.audioMixer.SetFloat(group.name + "Volume", -80 * (1 - m_sfxVolume));
			}
		}	
	}

	public IPlayingAudioEvent PlaySFX(string name)
	{
		// The name is a path below the Events root, without the root's own name, e.g.
		// "Music/Menu".
		var node = Library.Events.GetNodeByName(name);
		if(node == null || node.Event == null)
		{
			return null;
		}
		return node.Event.Play();
	}

	public IPlayingAudioEvent PlayManagedSFX(string name, bool continuePrevious = false)
	{
		// An existing entry is replayed; with continuePrevious on an event still playing, Play
		// returns at once and nothing restarts.
		if(m_managedSoundEvents.ContainsKey(name))
		{
			m_managedSoundEvents[name].Play(continuePrevious);
			return m_managedSoundEvents[name];
		}
		else
		{
			var ple = PlaySFX(name);
			if(ple != null)
			{
				m_managedSoundEvents.Add(name, (AudioPlayingEvent)ple);
				return m_managedSoundEvents[name];
			}
		}
		return null;
	}
	
	public IPlayingAudioEvent PlayManagedSFXWithParameter(string name, int param, bool continuePrevious = false)
	{
		if(m_managedSoundEvents.ContainsKey(name))
		{
			// A different parameter stops the old instance, fading if its event has a fade-out,
			// and starts a new one with the new parameter under the same name.
			if(m_managedSoundEvents[name].Event.PlayMode.GetParameter() != param)
			{
				m_managedSoundEvents[name].Stop();
				m_managedSoundEvents.Remove(name);

				var ple = PlaySFXWithParameter(name, param);
				if(ple != null)
				{
					m_managedSoundEvents.Add(name, (AudioPlayingEvent)ple);
					return m_managedSoundEvents[name];
				}
				return null;
			}
			else
			{
				m_managedSoundEvents[name].Play(continuePrevious);
			}
			return m_managedSoundEvents[name];
		}
		else
		{
			var ple = PlaySFXWithParameter(name, param);
			if(ple != null)
			{
				m_managedSoundEvents.Add(name, (AudioPlayingEvent)ple);
				return m_managedSoundEvents[name];
			}
		}
		return null;
	}
	
	public void StopManagedSFX(string name, bool immediate = false)
	{
		if(m_managedSoundEvents.ContainsKey(name))
		{
			m_managedSoundEvents[name].Stop(immediate);
			m_managedSoundEvents.Remove(name);
		}
	}
	
	public IPlayingAudioEvent PlaySFXWithParameter(string name, int param)
	{
		var node = Library.Events.GetNodeByName(name);
		if(node == null || node.Event == null)
		{
			return null;
		}
		// PlayMode belongs to the AudioEvent, so the parameter stays set for its later plays too.
		node.Event.PlayMode.SetParameter(param);
		return node.Event.Play();
	}
	
	public void SetEventParameter(string name, int param)
	{
		var node = Library.Events.GetNodeByName(name);
		if(node == null || node.Event == null)
		{
			return;
		}
		node.Event.PlayMode.SetParameter(param);
	}
	
	public void RestartEvent(string name)
	{
		var node = Library.Events.GetNodeByName(name);
		if(node == null || node.Event == null)
		{
			return;
		}
		node.Event.PlayMode.Restart();
	}
	
	public void StopAllSFX(bool immediate = false)
	{
		// Stop only queues removal through RemovePlayingEvent, so the list does not change while
		// it is iterated.
		for(int i = 0; i < m_playingEvents.Count; i++)
		{
			var instance = m_playingEvents[i];
			if(!instance.IsMusic)
			{
				instance.Stop(immediate);
			}
		}
	}
	
	public IPlayingAudioEvent PlayMusic(string name, bool stopOther = true, bool stopImmediate = false)
	{
		var node = Library.Events.GetNodeByName(name);
		if(node == null || node.Event == null)
		{
			return null;
		}
	
		// A music channel already playing this event marks it as the duplicate; with stopOther
		// every occupied channel, the duplicate included, is stopped first. Play(true) then
		// restarts the duplicate with its stored sample if that stop left it idle, or returns at
		// once if it is still fading.
		AudioPlayingEvent duplicate = null;
		
		foreach(var channel in MusicChannels)
		{
			if(channel.Event != null)
			{
				if(channel.Event.Event == node.Event)
				{
					duplicate = channel.Event;
				}
			
				if(stopOther)
				{
					channel.Event.Stop(stopImmediate);
				}
			}
		}
		if(duplicate != null)
		{
			duplicate.Play(true);
			return duplicate;
		}
		
		return node.Event.Play();
	}
	
	public IPlayingAudioEvent PlayMusicWithParameter(string name, int param, bool stopOther = true, bool stopImmediate = false)
	{
		var node = Library.Events.GetNodeByName(name);
		if(node == null || node.Event == null)
		{
			return null;
		}
		
		// The parameter is set before the scan, so a new play uses it, while a resumed duplicate
		// keeps its stored sample.
		node.Event.PlayMode.SetParameter(param);
	
		AudioPlayingEvent duplicate = null;
		
		foreach(var channel in MusicChannels)
		{
			if(channel.Event != null)
			{
				if(channel.Event.Event == node.Event)
				{
					duplicate = channel.Event;
				}
			
				if(stopOther)
				{
					channel.Event.Stop(stopImmediate);
				}
			}
		}
		if(duplicate != null)
		{
			duplicate.Play(true);
			return duplicate;
		}
		
		return node.Event.Play();
	}

	
	public void StopAllMusic(bool immediate = false)
	{
		for(int i = 0; i < m_playingEvents.Count; i++)
		{
			var instance = m_playingEvents[i];
			if(instance.IsMusic)
			{
				instance.Stop(immediate);
			}
		}
	}
	
	public IPlayingAudioEvent PlayManagedMusic(string name, bool stopOther = true, bool stopImmediate = false)
	{
		if(m_managedMusicEvents.ContainsKey(name))
		{
			m_managedMusicEvents[name].Play(true);
			return m_managedMusicEvents[name];
		}
		else
		{
			var ple = PlayMusic(name, stopOther, stopImmediate);
			if(ple != null)
			{
				m_managedMusicEvents.Add(name, (AudioPlayingEvent)ple);
				return m_managedMusicEvents[name];
			}
		}
		return null;
	}
	
	public IPlayingAudioEvent PlayManagedMusicWithParameter(string name, int param, bool stopOther = true, bool stopImmediate = false)
	{
		if(m_managedMusicEvents.ContainsKey(name))
		{			
			// A stopped entry, or one with a different parameter, is replaced by a fresh play; an
			// unchanged one resumes with Play(true).
			if(!m_managedMusicEvents[name].IsPlaying || m_managedMusicEvents[name].Event.PlayMode.GetParameter() != param)
			{
				m_managedMusicEvents[name].Stop(stopImmediate);
				m_managedMusicEvents.Remove(name);
				
				var ple = PlayMusicWithParameter(name, param, stopOther, stopImmediate);
				if(ple != null)
				{
					m_managedMusicEvents.Add(name, (AudioPlayingEvent)ple);
					// While device music holds the music paused, the new event is paused at once
					// so it stays silent until UnpauseMusicForDeviceMusic plays it.
					if(AudioManager.Instance.IsMusicPausedForDeviceMusic)
					{
						m_managedMusicEvents[name].Pause(true);
					}
					return m_managedMusicEvents[name];
				}
				return null;
			}
			else
			{
				m_managedMusicEvents[name].Play(true);
				
				if(AudioManager.Instance.IsMusicPausedForDeviceMusic)
				{
					m_managedMusicEvents[name].Pause(true);
				}
			}
			return m_managedMusicEvents[name];

		}
		else
		{
			var ple = PlayMusicWithParameter(name, param, stopOther, stopImmediate);
			if(ple != null)
			{
				m_managedMusicEvents.Add(name, (AudioPlayingEvent)ple);
				if(AudioManager.Instance.IsMusicPausedForDeviceMusic)
				{
					m_managedMusicEvents[name].Pause(true);
				}
				return m_managedMusicEvents[name];
			}
		}
		return null;
	}
	public IPlayingAudioEvent GetManagedSFX(string name)
	{
		if(m_managedSoundEvents.ContainsKey(name))
		{
			return m_managedSoundEvents[name];
		}
		
		return null;
	}
	
	public void StopManagedMusic(string name, bool immediate = false)
	{
		if(m_managedMusicEvents.ContainsKey(name))
		{
			m_managedMusicEvents[name].Stop(immediate);
			m_managedMusicEvents.Remove(name);
		}
	}
	
	/// <summary>
	/// A free channel is returned at once, and channels whose event is fixed and playing are never
	/// taken. Otherwise StealOldest picks the largest PlayTime (between 3.0 s and 5.5 s it takes
	/// the 5.5 s one) and StealQuietest the lowest source volume; any other selection leaves no
	/// candidate, so null comes back when all channels are busy.
	/// </summary>
	public AudioChannel FindFreeChannel(bool isMusic, ChannelSelection selection)
	{
		var channels = isMusic ? MusicChannels : SFXChannels;
		
		AudioChannel candidateChannel = null;
		
		foreach(var channel in channels)
		{
			if(channel.Event == null)
			{
				// The returned channel's output is reset to the main music or SFX group.
				channel.Source.outputAudioMixerGroup = isMusic ? MusicMainMixerGroup : SFXMainMixerGroup;
				return channel;
			}
			else if(channel.Event.IsFixed && channel.Event.IsPlaying)
			{
				continue;
			}
			
			if(selection == ChannelSelection.StealOldest)
			{
				if(candidateChannel == null || candidateChannel.PlayTime < channel.PlayTime)
				{
					candidateChannel = channel;
				}
			}
			else if(selection == ChannelSelection.StealQuietest)
			{
				if(candidateChannel == null || candidateChannel.Source.volume > channel.Source.volume)
				{
					candidateChannel = channel;
				}
			}
		}
		
		if(candidateChannel != null)
		{
			candidateChannel.Source.outputAudioMixerGroup = isMusic ? MusicMainMixerGroup : SFXMainMixerGroup;
		}
		return candidateChannel;
	}
	
	/// <summary>
	/// Set while the app has paused audio, so ending the device-music pause does not resume music
	/// during it.
	/// </summary>
	private bool m_isMusicPaused = false;
	
	/// <summary>
	/// SFX sources are paused directly; music goes through each event's immediate Pause so its
	/// PlayTime stops too, and is skipped when device music already paused it.
	/// </summary>
	public void PauseAudio()
	{
		m_isMusicPaused = true;
		
		foreach(var channel in SFXChannels)
		{
			channel.Source.Pause();
		}
	
		if(!IsMusicPausedForDeviceMusic)
		{
			foreach(var channel in MusicChannels)
			{
				if(channel.Event != null)
				{
					channel.Event.Pause(true);
				}
			}
		}
	}
	
	public void UnPauseAudio()
	{
		m_isMusicPaused = false;
		
		foreach(var channel in SFXChannels)
		{
			channel.Source.UnPause();
		}
	
		if(!IsMusicPausedForDeviceMusic)
		{
			foreach(var channel in MusicChannels)
			{
				if(channel.Event != null)
				{
					// Play(true) on a paused event resets PlayTime to 0 and plays its stored
					// sample again through m_sample.Play rather than unpausing the sources; for an
					// event on several channels, later calls return at once because IsPlaying is
					// already true.
					channel.Event.Play(true);
				}
			}
		}
	}
	
	public void PauseMusicForDeviceMusic()
	{
		IsMusicPausedForDeviceMusic = true;
		foreach(var channel in MusicChannels)
		{
			if(channel != null && channel.Event != null)
			{
				channel.Event.Pause(true);
			}
		}
	}
	
	public void UnpauseMusicForDeviceMusic()
	{
		IsMusicPausedForDeviceMusic = false;
		
		if(!m_isMusicPaused)
		{
			foreach(var channel in MusicChannels)
			{
				if(channel != null && channel.Event != null)
				{
					channel.Event.Play(true);
				}
			}
		}
	}
}
