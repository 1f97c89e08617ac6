// The start. Unity is the host of the game's scripts: it loads a scene, creates its objects with their
// serialized fields and runs the player loop. Scenes are not written, so this program does that part
// (Scene.cs builds the scene's objects), steps the player loop and prints what the game shows each
// second of game time. The player's actions come from the command line:
//   --frames N          frames to run (default 600, at 60 frames a second)
//   --seed N            the seed of the engine's random numbers
//   --hold KEY@T0-T1    hold a key (UnityEngine.KeyCode name) from game time T0 to T1 seconds
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

static class Program
{
	const float FrameTime = 1f / 60f;

	static int Main(string[] args)
	{
		int frames = 600;
		var holds = new List<(KeyCode key, float from, float to)>();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
				case "--frames": frames = int.Parse(args[i + 1]); break;
				case "--seed": UnityEngine.Random.InitState(int.Parse(args[i + 1])); break;
				case "--hold":
					var parts = args[i + 1].Split('@', '-');
					holds.Add(((KeyCode)Enum.Parse(typeof(KeyCode), parts[0]), Float(parts[1]), Float(parts[2])));
					break;
				default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
			}
		}

		var scene = new Scene();
		scene.Load();
		int nextSecond = 0;
		for (int frame = 0; frame < frames; frame++)
		{
			foreach (var h in holds) Input.SetKey(h.key, Time.time >= h.from && Time.time < h.to);
			PlayerLoop.Step(FrameTime);
			if (Time.time >= nextSecond)
			{
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "t={0,5:0.0}s  {1}", Time.time, scene.Describe()));
				nextSecond++;
			}
		}
		return 0;
	}

	static float Float(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
}
