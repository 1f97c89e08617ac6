// The start. Unity is the host of the game's scripts: it loads a scene, creates its objects with their
// serialized fields and runs the player loop. Scenes are not written, so this program does that part
// (Scene.cs builds the scene's objects), steps the player loop at 60 frames a second and prints what
// the game shows each second, and each screen or popup as it opens and each sound as it
// starts (+) or stops (-). The player's actions
// come from the command line; the game starts on the garage screen:
//   --frames N              frames to run (default 3600)
//   --seed N                the map seed and the engine's random seed (default 1)
//   --hold KEY@T0-T1        hold a key (UnityEngine.KeyCode name, e.g. LeftArrow) from T0 to T1 (seconds
//                           of the device's clock, which runs on while the game is paused)
//   --touch X@T0-T1         hold a touch at X (0 left edge .. 1 right edge of the screen) from T0 to T1
//   --offline T0-T1         the device has no network from T0 to T1
//   --press HANDLER@T       at time T, press the on-screen buttons whose handler is HANDLER, e.g.
//                           _OnButtonClick_Play (garage), _OnButtonClick_TransitionToResults (retry)
// Saves (profile, prefs) are kept under the stand-in's persistent data folder, so a second run of the
// program sees the first one's best distance.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

static class Program
{
	const float FrameTime = 1f / 60f;

	static int Main(string[] args)
	{
		int frames = 3600, seed = 1;
		var holds = new List<(KeyCode key, float from, float to)>();
		var touches = new List<(float x, float from, float to)>();
		var presses = new List<(string handler, float at)>();
		var offline = new List<(float from, float to)>();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			var at = args[i + 1].Split('@');
			var times = at.Length > 1 ? at[1].Split('-') : new string[0];
			switch (args[i])
			{
				case "--frames": frames = int.Parse(args[i + 1]); break;
				case "--seed": seed = int.Parse(args[i + 1]); break;
				case "--hold": holds.Add(((KeyCode)Enum.Parse(typeof(KeyCode), at[0]), Float(times[0]), Float(times[1]))); break;
				case "--touch": touches.Add((Float(at[0]), Float(times[0]), Float(times[1]))); break;
				case "--press": presses.Add((at[0], Float(times[0]))); break;
				case "--offline": var span = args[i + 1].Split('-'); offline.Add((Float(span[0]), Float(span[1]))); break;
				default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
			}
		}

		UnityEngine.Random.InitState(seed);
		var scene = new Scene(seed);
		scene.Load();
		Console.WriteLine("best distance so far: " + Profile.PlayerProfile.GameStatistics.GreatestDistance + "m");
		int nextSecond = 0;
		string lastScreen = null, lastOnline = null, lastBanner = null;
		var sounds = new HashSet<string>();
		for (int frame = 0; frame < frames; frame++)
		{
			foreach (var h in holds) Input.SetKey(h.key, holds.Exists(o => o.key == h.key && Time.unscaledTime >= o.from && Time.unscaledTime < o.to));
			MelriLor.Core.NetworkState.CurrentState = offline.Exists(o => Time.unscaledTime >= o.from && Time.unscaledTime < o.to)
				? MelriLor.Core.NetworkState.Status.Offline : MelriLor.Core.NetworkState.Status.Online;
			var held = touches.FindAll(t => Time.unscaledTime >= t.from && Time.unscaledTime < t.to);
			Input.SetTouches(held.ConvertAll(t => new Touch { fingerId = 0, position = new Vector2(t.x * UnityEngine.Screen.width, 100f), phase = TouchPhase.Stationary }).ToArray());
			foreach (var p in presses.FindAll(p => p.at >= Time.unscaledTime && p.at < Time.unscaledTime + FrameTime))
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "t={0,5:0.0}s  press {1}: {2} button(s)", Time.unscaledTime, p.handler, SceneLoader.Press(p.handler)));
			PlayerLoop.Step(FrameTime);

			string screen = scene.TopScreen();
			if (screen != lastScreen)
			{
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "t={0,5:0.0}s  screen {1}", Time.unscaledTime, screen));
				foreach (var line in scene.ScreenLines()) Console.WriteLine("         " + line);
				lastScreen = screen;
			}
			string banner = scene.Banner();
			if (banner != lastBanner && banner != null)
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "t={0,5:0.0}s  banner {1}", Time.unscaledTime, banner));
			lastBanner = banner;
			var playing = new HashSet<string>();
			foreach (var source in UnityEngine.Object.FindObjectsOfType<AudioSource>())
				if (source.isPlaying && source.clip != null) playing.Add(source.clip.name);
			if (!playing.SetEquals(sounds))
			{
				var change = new List<string>();
				foreach (var name in playing) if (!sounds.Contains(name)) change.Add("+" + name);
				foreach (var name in sounds) if (!playing.Contains(name)) change.Add("-" + name);
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "t={0,5:0.0}s  sound {1}", Time.unscaledTime, string.Join(" ", change)));
				sounds = playing;
			}
			string online = scene.OnlineStatus();
			if (online != lastOnline)
			{
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "t={0,5:0.0}s  {1}", Time.unscaledTime, online));
				lastOnline = online;
			}
			if (Time.unscaledTime >= nextSecond)
			{
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "t={0,5:0.0}s  {1}", Time.unscaledTime, scene.Describe()));
				foreach (var line in scene.ReportLines()) Console.WriteLine("         " + line);
				nextSecond++;
			}
		}
		Console.WriteLine(scene.Totals());
		return 0;
	}

	static float Float(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
}
