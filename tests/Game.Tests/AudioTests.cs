/*
 * Tests play audio events through an AudioManager and check which of its channels holds each
 * playing event and which clip it plays. AddManager gives the manager the library loaded from
 * Resources, a new mixer, four SFX channels and two music channels. ChannelOf finds a playing
 * event's channel. MakeEvent builds events whose clips are named by sample index, so Plays can
 * turn a run of plays into a string like "001001". The last test wires the beat components and a
 * track selector by hand, then counts down-beats frame by frame until the music section changes.
 */
using System.Collections.Generic;
using System.Linq;
using Audio;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

// Events of the shipped library play by path on AudioManager's channels; play modes, settings and
// the beat-synced music switch.
public class AudioTests : GameTest
{
	/// <summary>
	/// The only track given to the selector in the music test; its sections are expected to play
	/// clips named "Group1Menu", "Group1Run" and "Group1Danger".
	/// </summary>
	const string Music = "Music/Group1";

	/// <summary>
	/// Only adds and configures the manager without loading, so the music test can add its own
	/// components to the same scene before Scene.Load.
	/// </summary>
	AudioManager AddManager(SceneLoader scene)
	{
		var manager = scene.Add<AudioManager>("AudioManager");
		manager.Library = Resources.Load<AudioLibrary>("Audio/AudioLibrary");
		manager.Mixer = new AudioMixer();
		manager.NumberOfSFXChannels = 4;
		manager.NumberOfMusicChannels = 2;
		return manager;
	}

	/// <summary>
	/// Loads the scene and steps one 0.02 s frame, so the manager has started before a test plays
	/// anything.
	/// </summary>
	AudioManager StartManager()
	{
		var manager = AddManager(Scene);
		Scene.Load();
		Run(0.02f);
		return manager;
	}

	static AudioManager.AudioChannel ChannelOf(AudioManager manager, IPlayingAudioEvent playing)
	{
		// Searches SFX and music channels together; SingleOrDefault gives null once no channel
		// holds the event, which is how freed channels are asserted.
		return manager.SFXChannels.Concat(manager.MusicChannels).SingleOrDefault(c => c.Event == playing);
	}

	[Fact]
	public void PlayingAnEventByPathStartsAChannelWithItsClipAndStoppingFreesIt()
	{
		var manager = StartManager();

		var shot = manager.PlaySFX("SFX/World/LaserShot");
		var beep = manager.PlaySFX("SFX/World/ZoneBeep1");
		var channel = ChannelOf(manager, shot);

		Assert.Equal("LaserShot", channel.Source.clip.name);
		Assert.True(channel.Source.isPlaying);
		// The channel is freed and silent right after Stop(true), before any frame runs, while the
		// beep keeps its own channel.
		shot.Stop(true);
		Assert.Null(channel.Event);
		Assert.False(channel.Source.isPlaying);
		Assert.NotNull(ChannelOf(manager, beep));
		// The beep is never stopped, so its channel being empty after 1.1 s shows that a finished
		// sound releases its channel by itself.
		Run(1.1f);
		Assert.Null(ChannelOf(manager, beep));
	}

	[Fact]
	public void ManagedSfxKeepOneInstancePerPathUntilStoppedOrGivenAnotherParameter()
	{
		var manager = StartManager();

		// A second play of the same managed path returns the same instance on a single channel;
		// after StopManagedSFX the lookup is null and the next play makes a new one.
		var impact = manager.PlayManagedSFX("SFX/World/LaserImpact");
		Assert.Same(impact, manager.PlayManagedSFX("SFX/World/LaserImpact"));
		Assert.Single(manager.SFXChannels, c => c.Event == impact);
		manager.StopManagedSFX("SFX/World/LaserImpact", true);
		Assert.Null(manager.GetManagedSFX("SFX/World/LaserImpact"));
		Assert.NotSame(impact, manager.PlayManagedSFX("SFX/World/LaserImpact"));

		// Repeating parameter 2 returns the same instance; switching to parameter 0 replaces it,
		// takes the old one off its channel and plays clip "Diamond1".
		var third = manager.PlayManagedSFXWithParameter("SFX/World/Diamond", 2);
		Assert.Same(third, manager.PlayManagedSFXWithParameter("SFX/World/Diamond", 2));
		var first = manager.PlayManagedSFXWithParameter("SFX/World/Diamond", 0);
		Assert.NotSame(third, first);
		Assert.Null(ChannelOf(manager, third));
		Assert.Equal("Diamond1", ChannelOf(manager, first).Source.clip.name);
	}

	[Fact]
	public void AnEventWithAStolenChannelStillSetsTheVolumeOfItsOtherClips()
	{
		var manager = StartManager();
		var sample = ScriptableObject.CreateInstance<AudioSample>();
		for (int i = 0; i < 2; i++)
		{
			// Two looping one-second clips (44100 samples at 44100 Hz), so each play of the event
			// holds two channels.
			sample.Clips.Add(new AudioSample.SampleClip { Clip = AudioClip.Create(i.ToString(), 44100, 1, 44100, false), Loop = true });
		}
		var audioEvent = ScriptableObject.CreateInstance<AudioEvent>();
		audioEvent.Samples.Add(new AudioEvent.EventSample { Sample = sample });
		var pair = audioEvent.Play();
		Run(0.1f);
		// The 0.1 s run makes the first play's channels older than this second play's; together
		// the two plays fill all four SFX channels.
		audioEvent.Play();
		var thief = MakeEvent(AudioEvent.PlayModeType.Simple, 1);
		thief.Samples[0].Sample.Clips[0].ChannelSelection = ChannelSelection.StealOldest;
		// With every channel busy, StealOldest takes one of the first play's channels, leaving it
		// exactly one; the volume set next must still reach that remaining source.
		thief.Play();
		Assert.Single(manager.SFXChannels, c => c.Event == pair);

		pair.Volume = 0.5f;

		Assert.Equal(0.5f, manager.SFXChannels.Single(c => c.Event == pair).Source.volume);
	}

	/// <summary>
	/// Each parameter adds one sample with a single non-looping one-second clip named by its index,
	/// so clip names read as sample indices.
	/// </summary>
	static AudioEvent MakeEvent(AudioEvent.PlayModeType mode, params int[] parameters)
	{
		var audioEvent = ScriptableObject.CreateInstance<AudioEvent>();
		audioEvent.Mode = mode;
		for (int i = 0; i < parameters.Length; i++)
		{
			var sample = ScriptableObject.CreateInstance<AudioSample>();
			sample.Clips.Add(new AudioSample.SampleClip { Clip = AudioClip.Create(i.ToString(), 44100, 1, 44100, false) });
			audioEvent.Samples.Add(new AudioEvent.EventSample { Sample = sample, Parameter = parameters[i] });
		}
		return audioEvent;
	}

	/// <summary>
	/// Each play is stopped at once so its channel is free for the next.
	/// </summary>
	static string Plays(AudioManager manager, AudioEvent audioEvent, int count)
	{
		var played = new List<string>();
		for (int i = 0; i < count; i++)
		{
			var playing = audioEvent.Play();
			played.Add(ChannelOf(manager, playing).Source.clip.name);
			playing.Stop(true);
		}
		return string.Concat(played);
	}

	[Fact]
	public void RandomModeFollowsWeightsAndAvoidsRepeatsWhenAsked()
	{
		var manager = StartManager();

		// Weights 3, 1 and 0 over 400 plays give an expected 300 zeros; the 270 to 330 range
		// allows for chance, with the random state seeded in the GameTest constructor, and weight
		// 0 must never play "2".
		string weighted = Plays(manager, MakeEvent(AudioEvent.PlayModeType.Random, 3, 1, 0), 400);
		var noRepeats = MakeEvent(AudioEvent.PlayModeType.Random, 1, 1);
		noRepeats.NoRepeats = true;
		string alternating = Plays(manager, noRepeats, 40);

		Assert.DoesNotContain("2", weighted);
		Assert.InRange(weighted.Count(c => c == '0'), 270, 330);
		Assert.DoesNotContain("00", alternating);
		Assert.DoesNotContain("11", alternating);
	}

	[Fact]
	public void SequentialModeRepeatsEachSampleItsParameterTimesThenCyclesOrHoldsTheLast()
	{
		var manager = StartManager();
		// Parameters 2 and 1 play sample 0 twice, then sample 1 once; with Cycle this repeats as
		// "001001".
		var cycling = MakeEvent(AudioEvent.PlayModeType.Sequential, 2, 1);
		cycling.Cycle = true;

		Assert.Equal("001001", Plays(manager, cycling, 6));
		// Without Cycle the last sample is held after the sequence ends: "00" then "111".
		Assert.Equal("00111", Plays(manager, MakeEvent(AudioEvent.PlayModeType.Sequential, 2, 1), 5));
	}

	[Fact]
	public void MuteAndVolumeReachTheMixerAndAreReadBackOnTheNextStart()
	{
		var manager = StartManager();

		// A music volume of 0.5 reaches the mixer as -40 dB.
		manager.MusicVolume = 0.5f;
		manager.MuteSFX = true;
		float db;
		Assert.True(manager.Mixer.GetFloat("MusicVolume", out db));
		Assert.Equal(-40f, db, 3);
		Assert.All(manager.SFXChannels, c => Assert.True(c.Source.mute));
		// The manager is destroyed and a second one is built the same way in a new scene; it reads
		// back the -40 dB and the SFX mute while music stays unmuted.
		Object.Destroy(manager.gameObject);
		Run(0.02f);
		var scene = new SceneLoader();
		var next = AddManager(scene);
		scene.Load();
		Run(0.02f);

		Assert.True(next.Mixer.GetFloat("MusicVolume", out db));
		Assert.Equal(-40f, db, 3);
		Assert.True(next.MuteSFX);
		Assert.False(next.MuteMusic);
		Assert.All(next.SFXChannels, c => Assert.True(c.Source.mute));
	}

	// Steps frames until the playing section changes; returns the down-beats marked for the frames run.
	static int DownBeatsUntilSectionChanges(AudioManager manager, BeatObserver observer, out bool onBeat)
	{
		var channel = manager.MusicChannels.Single(c => c.Event != null);
		string section = channel.Source.clip.name;
		int downBeats = 0;
		onBeat = false;
		// The loop ends when the channel is freed, its clip changes, or 5 s of game time (250
		// frames) pass, so a switch that never happens cannot hang the test.
		for (float end = Time.time + 5f; channel.Event != null && channel.Source.clip.name == section && Time.time < end; )
		{
			// Read before the frame is stepped, so on exit onBeat holds the mask from just before
			// the frame in which the section changed.
			onBeat = (observer.beatMask & SynchronizerData.BeatType.DownBeat) != 0;
			downBeats += onBeat ? 1 : 0;
			Run(0.02f);
		}
		return downBeats;
	}

	[Fact]
	public void MusicSwitcherChangesSectionOnlyOnADownBeatAndWaitsFourOfThem()
	{
		var manager = AddManager(Scene);
		// The beat counter reports to the observer through the synchronizer; the switcher's
		// private m_beatObserver field is set through SceneLoader.Set.
		var music = Scene.Add("Music", typeof(MusicSwitcher), typeof(BeatSynchronizer), typeof(BeatCounter), typeof(BeatObserver));
		var observer = music.GetComponent<BeatObserver>();
		music.GetComponent<BeatCounter>().observers = new[] { observer };
		music.GetComponent<BeatCounter>().synchronizer = music.GetComponent<BeatSynchronizer>();
		SceneLoader.Set(music.GetComponent<MusicSwitcher>(), "m_beatObserver", observer);
		manager.MusicSwitcher = music.GetComponent<MusicSwitcher>();
		manager.MusicGroup = manager.gameObject.AddComponent<MusicTrackSelector>();
		manager.MusicGroup.MusicTrackPaths = new[] { new MusicTrackSelector.MusicTrack { Path = Music, BPM = 120 } };
		Scene.Load();
		Run(0.02f);
		bool onBeat;

		manager.MusicGroup.SetDefaultTrack();
		manager.MusicGroup.SetMenuMusicSubTrack();
		// The menu section starts right away, with no frame run.
		Assert.Equal("Group1Menu", manager.MusicChannels.Single(c => c.Event != null).Source.clip.name);
		manager.MusicGroup.SetRunSubTrack();
		// Switching to the run section waits until the frame after a down-beat.
		DownBeatsUntilSectionChanges(manager, observer, out onBeat);
		Assert.True(onBeat);
		Assert.Equal("Group1Run", manager.MusicChannels.Single(c => c.Event != null).Source.clip.name);
		manager.MusicGroup.SetDangerSubTrack();
		// The danger switch is expected after exactly four counted down-beats.
		Assert.Equal(4, DownBeatsUntilSectionChanges(manager, observer, out onBeat));
		Assert.True(onBeat);
		Assert.Equal("Group1Danger", manager.MusicChannels.Single(c => c.Event != null).Source.clip.name);
	}
}
