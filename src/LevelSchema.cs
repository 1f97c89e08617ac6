using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asset with the level's overall rules: the empty tile before the first section, the default
/// ground, how many sections a set must wait before it comes back, and section lengths by index.
/// </summary>
public class LevelSchema : ScriptableObject
{
	public SceneMetaData m_emptyTile;
	public ResourcesObject m_defaultGroundPrefab;
	// A set is not picked again within this many sections; 0 allows repeats.
	public int m_sectionRepeatControl;
	// Section length in rows by section index; the first range holding the index is used, and the
	// last range serves every index past the listed ones.
	public List<RangeData> m_sectionLengths = new List<RangeData>();

	public int GetLengthForIndex( int index )
	{
		if( m_sectionLengths.Count == 0 )
		{
			Debug.LogError( "LevelSchema - No section lengths." );
			return 0;
		}
		foreach( RangeData range in m_sectionLengths )
		{
			if( range.IsWithin( index ) )
			{
				return range.GetValue();
			}
		}
		return m_sectionLengths[ m_sectionLengths.Count - 1 ].GetValue();
	}
}
