using System.IO;
using UnityEngine;
using Xunit;

// A ghost records timed positions with the map seed, is resampled and condensed to fit, and
// goes to disk and back.
public class GhostReplayTests : GameTest
{
	// Straight flight along z for 16 samples, then a drift to the right for 4.
	static GhostReplay Record(float period)
	{
		var ghost = new GhostReplay();
		ghost.Start(period);
		for (int i = 0; i <= 20; i++)
		{
			float x = i > 16 ? (i - 16) * 5f : 0f;
			ghost.AddEntry(new GhostReplay.ReplayEntry { timeStamp = i * period, position = new Vector3(x, 0f, i * 10f) });
		}
		return ghost;
	}

	[Fact]
	public void RecordedGhostResamplesAndRoundTripsThroughDisk()
	{
		MapSeedManager.Instance.Seed = 42;
		var ghost = Record(0.25f);
		Assert.Equal(new Vector3(0f, 0f, 15f), ghost.GetPositionAtTime(0.375f));

		ghost.Resample(1f);
		Assert.Equal(new[] { 0f, 1f, 2f, 3f, 4f, 5f }, ghost.m_replayEntries.ConvertAll(e => e.timeStamp));
		Assert.Equal(new Vector3(20f, 0f, 200f), ghost.m_replayEntries[5].position);

		Directory.CreateDirectory(Application.persistentDataPath);
		string file = Path.Combine(Application.persistentDataPath, "ghost.txt");
		ghost.SaveToDisk(file);
		var loaded = new GhostReplay();
		Assert.True(loaded.LoadFromDisk(file));
		Assert.Equal(42, loaded.m_mapSeed);
		Assert.Equal(1f, loaded.m_samplePeriod);
		Assert.Equal(ghost.m_replayEntries, loaded.m_replayEntries);
		Assert.Equal(new Vector3(5f, 0f, 170f), loaded.Clone().GetPositionAtTime(4.25f));
	}

	[Fact]
	public void ResizeToFitCondensesStraightFlightBeforeResampling()
	{
		var ghost = Record(0.25f);
		ghost.ResizeToFit(ghost.GetSize() / 2);
		// The straight part collapses to its ends; the drift stays sample by sample.
		Assert.Equal(6, ghost.m_replayEntries.Count);
		Assert.Equal(0.25f, ghost.m_samplePeriod);
		Assert.Equal(new Vector3(0f, 0f, 85f), ghost.GetPositionAtTime(2.125f));

		ghost.ResizeToFit(3 * 16);
		Assert.True(ghost.GetSize() <= 3 * 16);
		Assert.True(ghost.m_samplePeriod > 0.25f);
	}

	[Fact]
	public void LoadFromDiskRejectsAnotherVersionOrAShortFile()
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		string file = Path.Combine(Application.persistentDataPath, "ghost.txt");
		File.WriteAllText(file, "2\n0\n1\n0.25\n0\n");
		Assert.False(new GhostReplay().LoadFromDisk(file));
		File.WriteAllText(file, "1\n0\n1\n0.25\n2\n0\n1\n2\n3\n");
		Assert.False(new GhostReplay().LoadFromDisk(file));
	}
}
