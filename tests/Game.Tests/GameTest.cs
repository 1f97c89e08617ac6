using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, as Unity's is: tests run one at a time, each on a fresh scene
// with its own save folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly SceneLoader Scene = new SceneLoader();

	protected GameTest()
	{
		PlayerLoop.Reset();
		PlayerLoop.ThrowExceptions = true;
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		UnityEngine.Random.InitState(1);
	}

	public virtual void Dispose()
	{
		PlayerLoop.Reset();
	}

	// Runs the player loop for the given game time at 50 frames a second.
	protected static void Run(float seconds) { PlayerLoop.Run(seconds, 0.02f); }
}
