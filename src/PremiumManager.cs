using System.Collections.Generic;
using MelriLor.Core;
using UnityEngine;

/// <summary>
/// Shards: how many are placed in each section, which have been collected (kept between launches,
/// so a collected shard is not placed again), and the coin doubler bought in the store.
/// Section s holds the shard indices NumberOfShardsPerZone * (s - 2) onwards; the first section
/// has none.
/// </summary>
public class PremiumManager : Singleton<PremiumManager>
{
	private const string CollectedKey = "PremiumManager.CollectedShards";

	public bool ShardCollectionEnabled = true;
	public int NumberOfShardsPerZone = 1;
	// Prefab with a PremiumPickUp and a trigger collider.
	public GameObject PremiumPickupPrefab;

	private HashSet<int> m_collected;

	public bool CoinDoublerActive
	{
		get { return Profile.PlayerProfile.GameSettings.HasPurchasedDoubler; }
	}

	/// <summary>
	/// True for a shard index that has not been collected yet.
	/// </summary>
	public bool IndexValid( int index )
	{
		return index >= 0 && !Collected.Contains( index );
	}

	public int NumberShardsCollectedInSection( int zone )
	{
		int first = NumberOfShardsPerZone * ( zone - 2 );
		int count = 0;
		for( int index = first; index < first + NumberOfShardsPerZone; index++ )
		{
			if( Collected.Contains( index ) ) count++;
		}
		return count;
	}

	public void CollectShard( int index )
	{
		if( !Collected.Add( index ) ) return;
		List<string> indices = new List<string>();
		foreach( int collected in m_collected )
		{
			indices.Add( collected.ToString() );
		}
		PlayerPrefs.SetString( CollectedKey, string.Join( ",", indices ) );
		PlayerPrefs.Save();
	}

	private HashSet<int> Collected
	{
		get
		{
			if( m_collected == null )
			{
				m_collected = new HashSet<int>();
				foreach( string entry in PlayerPrefs.GetString( CollectedKey, "" ).Split( ',' ) )
				{
					int index;
					if( int.TryParse( entry, out index ) ) m_collected.Add( index );
				}
			}
			return m_collected;
		}
	}
}
