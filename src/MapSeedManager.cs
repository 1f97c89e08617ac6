using MelriLor.Core;
using UnityEngine;

/// <summary>
/// Holds the map seed: the level generator builds the level from it, so the same seed gives the
/// same level; ghost replays and the end-of-game report record it.
/// </summary>
public class MapSeedManager : Singleton<MapSeedManager>
{
	[SerializeField]
	private int m_seed = 1;

	public int Seed
	{
		get { return m_seed; }
		set { m_seed = value; }
	}
}
