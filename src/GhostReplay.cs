/*
 * Records a timed sequence of positions, tagged with a start time, a sample period and the map
 * seed, and can replay, shrink, save and load it. Start must run before AddEntry because it
 * creates the list. GetPositionAtTime interpolates between stored samples and is the basis of
 * Resample. ResizeToFit alternates Condense, which drops the middle of evenly spaced runs, with
 * Resample at a longer period until the estimated byte size fits. The file format has one value
 * per line: version, time stamp, seed, period, count, then four lines per entry.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using MelriLor.Core;
using UnityEngine;


public class GhostReplay
{
	private const int GhostFileVersion = 1;
	
	public struct ReplayEntry
	{
		public Vector3 position;

		public float timeStamp;
	}
	/// <summary>
	/// UTC ticks taken when Start runs.
	/// </summary>
	public long m_timeStamp;
	public float m_samplePeriod;
	public int m_mapSeed;
	public List<ReplayEntry> m_replayEntries;
	
	/// <summary>
	/// Initial capacity, so recording rarely has to grow the list.
	/// </summary>
	const int PreallocatedEntries = 51200;

	public GhostReplay()
	{
		
	}
	
	public void Start(float sample_period)
	{
		m_timeStamp = DateTime.UtcNow.Ticks;
		m_samplePeriod = sample_period;
		// The seed from MapSeedManager is stored so the replay can be matched to its map.
		m_mapSeed = Singleton<MapSeedManager>.Instance.Seed;
		m_replayEntries = new List<ReplayEntry>(PreallocatedEntries);
	}
	
	public void AddEntry(ReplayEntry new_entry)
	{
		m_replayEntries.Add(new_entry);
	}
	
	public Vector3 GetPositionAtTime(float time)
	{
		// Looks for the adjacent pair where entry_0.timeStamp <= time < entry_1.timeStamp. A time
		// before the first entry or at or after the last falls through to the final position. An
		// empty list makes the final indexing throw.
		for (int i = 0; i < m_replayEntries.Count - 1; i++)
		{
			ReplayEntry entry_0 = m_replayEntries[i];
			ReplayEntry entry_1 = m_replayEntries[i+1];

			if (entry_0.timeStamp <= time && entry_1.timeStamp > time)
			{
				if (i == m_replayEntries.Count - 1)
				{
					return entry_0.position;
				}

				//Don't let certain axes run backwards
				if (entry_0.position.z > entry_1.position.z)
				{
					// When z decreases across the pair, the later sample is returned outright
					// instead of a point between them.
					return entry_1.position;
				}

				// Example: entries at 1.0 and 1.5 with time 1.2 give delta 0.4, so the result is
				// 40% of the way to entry_1.
				float delta = (time - entry_0.timeStamp) / (entry_1.timeStamp - entry_0.timeStamp);
				delta = Mathf.Clamp(delta, 0, 1);
				return Vector3.Lerp(entry_0.position, entry_1.position, delta);
			}
		}
		
		Debug.Log("GhostReplay: Falling back to final position");
		//return last entry
		return m_replayEntries[m_replayEntries.Count -1].position;
	}
	
	public int GetSize()
	{
		if (m_replayEntries.Count == 0)
		{
			return 0;
		}
		// Bytes per entry as marshalled, not the size of the text file. Each entry is four floats,
		// so 1000 entries give 16000.
		int replay_entry_size = System.Runtime.InteropServices.Marshal.SizeOf(m_replayEntries[0]);
		return m_replayEntries.Count * replay_entry_size;
	}
	
	public void ResizeToFit(int max_size)
	{
		int size = GetSize();
		long start_time = DateTime.UtcNow.Ticks;
		Debug.Log(string.Format("GhostReplay: Resizing to fit {0} (current {1})",max_size, size));
		
		// A size exactly equal to max_size passes this check, but the loop below does not run.
		if (size < max_size)
		{
			Debug.Log("GhostReplay: No resize required");
			return;
		}
		
		while (size > max_size)
		{
			Debug.Log(string.Format("GhostReplay: Current {0} max {1}", size, max_size));
			Condense();
			int new_size = GetSize();
			Debug.Log(string.Format("GhostReplay: Condensed to {0}", new_size));
			
			size = new_size;	
			
			if (size > max_size)
			{
				// Example: size 32000 and max 16000 give factor 2, so the period grows by 2.2
				// times. The extra 10% usually makes one pass enough.
				float factor = (float)size / (float)max_size;
				float new_sample_period = m_samplePeriod * (factor * 1.1f);
				
				Resample(new_sample_period);
				size = GetSize();
				Debug.Log(string.Format("GhostReplay: Resized to {0}", GetSize()));
			}
		}
		Debug.Log(string.Format("GhostReplay: Resize took {0} ms", TimeSpan.FromTicks( (DateTime.UtcNow.Ticks - start_time)).TotalMilliseconds));
	}
	
	bool TimeDeltasApproximatelyEqual(float time_delta_0, float time_delta_1)
	{
		// Time steps within 0.02 seconds count as equal.
		const float small_delta_time = 0.02f;
		return Mathf.Abs(time_delta_1 - time_delta_0) < small_delta_time;
	}
	
	bool PositionDeltasApproximatelyEqual(Vector3 pos_delta_0, Vector3 pos_delta_1)
	{
		// Position steps count as equal only when every axis is within 0.1.
		const float tiny_delta_dist = 0.1f;
		return (Mathf.Abs(pos_delta_0.x - pos_delta_1.x) < tiny_delta_dist) &&
		(Mathf.Abs(pos_delta_0.y - pos_delta_1.y) < tiny_delta_dist) &&
		(Mathf.Abs(pos_delta_0.z - pos_delta_1.z) < tiny_delta_dist);
	}
	
	//Look for equal positions, replace with single entry	
	public void Condense()
	{
		long start_time = DateTime.UtcNow.Ticks;
		int count = m_replayEntries.Count;
		Debug.Log(string.Format("GhostReplay: Condensing {0} entries", count));
		
		bool found = false;
		do
		{
			found = false;
			for (int i = 0; i < m_replayEntries.Count - 1; i++)
			{
				ReplayEntry entry_0 = m_replayEntries[i];
				ReplayEntry entry_1 = m_replayEntries[i+1];
				Vector3 delta_0 = entry_1.position - entry_0.position;
				float time_delta_0 = entry_1.timeStamp - entry_0.timeStamp;
				
				List<ReplayEntry> to_remove = new List<ReplayEntry>();
				// Collects entries i+1 onward while each step matches the i to i+1 step. At the
				// first mismatch, a run of two or more matching steps removes entries i+1 through
				// j-1, keeping i and j. Example: z values 0,1,2,3,5 at one-second steps leave
				// 0,3,5. A run reaching the list end without a mismatch removes nothing. After
				// each removal the scan restarts from the start until a full pass finds nothing.
				for (int j = i+1; j < m_replayEntries.Count - 1; j++)
				{
					ReplayEntry entry_a = m_replayEntries[j];
					ReplayEntry entry_b = m_replayEntries[j+1];
					Vector3 delta_n = entry_b.position - entry_a.position;
					float time_delta_n = entry_b.timeStamp - entry_a.timeStamp;
					
					if (!PositionDeltasApproximatelyEqual(delta_0, delta_n) || !TimeDeltasApproximatelyEqual(time_delta_0, time_delta_n))
					{
						if (j != (i + 1))
						{
							entry_0.position += delta_0 * (j - i);
							entry_0.timeStamp += time_delta_0 * (j - i);
							found = true;
						}
						break;
					}
					to_remove.Add(entry_a);
				}
				
				if (found)
				{
					foreach (ReplayEntry r in to_remove)
					{
						m_replayEntries.Remove(r);
					}
					break;
				}
			}
		}
		while (found);
		
		Debug.Log(string.Format("GhostReplay: Condensed {0} to {1} entries", count, m_replayEntries.Count));
		Debug.Log(string.Format("GhostReplay: Condense took {0} ms", TimeSpan.FromTicks( (DateTime.UtcNow.Ticks - start_time)).TotalMilliseconds));
	}
	
	public void Resample(float new_period)
	{
		Debug.Log(string.Format("GhostReplay: Resampling to {0} from {1}", new_period, m_samplePeriod));
		//Construct a set of entries with new period
		List<ReplayEntry> new_entries = new List<ReplayEntry>();
		// Needs at least one entry.
		float max_time = m_replayEntries[m_replayEntries.Count - 1].timeStamp;
		// Samples from t = 0 up to but not including max_time, then appends the exact last entry
		// so the end point survives. Example: max_time 1.0 with period 0.3 gives 0, 0.3, 0.6, 0.9,
		// 1.0. Each GetPositionAtTime call scans linearly from the start.
		for (float t = 0 ; t < max_time; t += new_period)
		{
			ReplayEntry	new_entry;
			new_entry.timeStamp = t;
			new_entry.position = GetPositionAtTime(t);
			new_entries.Add(new_entry);
		}
		ReplayEntry last_entry;
		last_entry.timeStamp = m_replayEntries[m_replayEntries.Count - 1].timeStamp;
		last_entry.position = m_replayEntries[m_replayEntries.Count - 1].position;
		new_entries.Add(last_entry);
		
		//change members
		m_replayEntries = new_entries;
		// Updating the period lets a later ResizeToFit pass scale from the new value.
		m_samplePeriod = new_period;
	}
	
	public void SaveToDisk(string filename)
	{
		// Overwrites any existing file.
		TextWriter writer = new StreamWriter(filename, false, Encoding.UTF8);
		//Version number
		writer.WriteLine(GhostFileVersion.ToString());
		writer.WriteLine(m_timeStamp.ToString());
		writer.WriteLine(m_mapSeed.ToString());
		writer.WriteLine(m_samplePeriod.ToString());
		writer.WriteLine(m_replayEntries.Count.ToString());
		foreach (ReplayEntry r in m_replayEntries)
		{
			writer.WriteLine(r.timeStamp.ToString());
			// Positions are rounded to two decimals while timestamps use the default float format,
			// so a loaded replay holds rounded positions.
			writer.WriteLine(r.position.x.ToString("0.00"));
			writer.WriteLine(r.position.y.ToString("0.00"));
			writer.WriteLine(r.position.z.ToString("0.00"));
		}
		writer.Close();
	}
	
	public bool LoadFromDisk(string filename)
	{
		Debug.Log("GhostReplay: Loading replay from file - " + filename);
		TextReader reader = new StreamReader(filename, Encoding.UTF8);
		
		//Version number
		int version_number = 0;
		if (!int.TryParse(reader.ReadLine(), out version_number))
		{
			Debug.Log("Couldn't parse version number, aborting");
			return false;
		}
		
		// Only version 1 files are accepted.
		if (version_number != GhostFileVersion)
		{
			Debug.Log(string.Format("GhostReplay: Version number mismatch ({0} != {1}), not loading replay", version_number, GhostFileVersion));
			return false;
		}

		if (!long.TryParse(reader.ReadLine(), out m_timeStamp))
		{
			Debug.Log("GhostReplay: Validation error, aborting load");
			return false;
		}

		if (!int.TryParse(reader.ReadLine(), out m_mapSeed))
		{
			Debug.Log("GhostReplay: Validation error, aborting load");
			return false;
		}

		if (!float.TryParse(reader.ReadLine(), out m_samplePeriod))
		{
			Debug.Log("GhostReplay: Validation error, aborting load");
			return false;
		}

		int count = 0;
		if (!int.TryParse(reader.ReadLine(), out count))
		{
			Debug.Log("GhostReplay: Validation error, aborting load");
			return false;
		}

		// Fields already parsed and this fresh list replace the current data before entries are
		// checked, so a failed load leaves them partly overwritten.
		m_replayEntries = new List<ReplayEntry>();

		string timestamp_string = reader.ReadLine();
		// Reads groups of four lines until end of file. The count from the header is compared only
		// afterwards.
		while (timestamp_string != null)
		{
			ReplayEntry new_entry = new ReplayEntry();

			if (!float.TryParse(timestamp_string, out new_entry.timeStamp))
			{
				Debug.Log("GhostReplay: Validation error, aborting load");
				return false;
			}

			if (!float.TryParse(reader.ReadLine(), out new_entry.position.x))
			{
				Debug.Log("GhostReplay: Validation error, aborting load");
				return false;
			}

			if (!float.TryParse(reader.ReadLine(), out new_entry.position.y))
			{
				Debug.Log("GhostReplay: Validation error, aborting load");
				return false;
			}
			
			if (!float.TryParse(reader.ReadLine(), out new_entry.position.z))
			{
				Debug.Log("GhostReplay: Validation error, aborting load");
				return false;
			}
			m_replayEntries.Add(new_entry);

			timestamp_string = reader.ReadLine();
		}

		reader.Close();

		if (count != m_replayEntries.Count)
		{
			Debug.Log(string.Format("GhostReplay: Entry count mismatch ({0} != {1}), not loading replay", count, m_replayEntries.Count));
			return false;
		}
		Debug.Log(string.Format("GhostReplay: Loaded replay - seed {0} period {1} entries {2}", m_mapSeed, m_samplePeriod, m_replayEntries.Count));
		return true;
	}
	
	public GhostReplay Clone()
	{
		GhostReplay ghost = new GhostReplay();
		ghost.m_timeStamp = m_timeStamp;
		ghost.m_mapSeed = m_mapSeed;
		ghost.m_samplePeriod = m_samplePeriod;
		// ReplayEntry is a struct, so the new list holds copies of the entries, and adding to or
		// removing from one replay's list leaves the other unchanged.
		ghost.m_replayEntries = new List<ReplayEntry>(m_replayEntries);
		return ghost;
	}
}
