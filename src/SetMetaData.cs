using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asset for a set (a zone's look): its start and end tiles, the subsets its sections are built
/// from, its ground tiles and doodads, and when and how often it appears.
/// </summary>
public class SetMetaData : ScriptableObject
{
	// Localisation key of the zone's name.
	public string Name;
	public bool Enabled = true;
	public SceneMetaData StartTile;
	public SceneMetaData EndTile;
	// The schema's section length is multiplied by this.
	public float SectionLengthModifier = 1f;
	// First and last section index the set may appear at; 0 or below leaves that end open.
	public int AppearanceStart;
	public int AppearanceEnd;
	// Weight of the set among the sets valid for a section.
	public float Frequency = 1f;
	public List<SubsetMetaData> Subsets = new List<SubsetMetaData>();
	public List<ResourcesObject> GroundTiles = new List<ResourcesObject>();
	public List<DoodadData> Doodads = new List<DoodadData>();

	/// <summary>
	/// A weighted pick among the subsets not yet used (not in the given list); null when all are.
	/// </summary>
	public SubsetMetaData GetRandomWeightedValidSubset( List<SubsetMetaData> previousSubsets )
	{
		List<SubsetMetaData> valid = new List<SubsetMetaData>();
		foreach( SubsetMetaData subset in Subsets )
		{
			if( subset != null && !previousSubsets.Contains( subset ) )
			{
				valid.Add( subset );
			}
		}
		return PickWeighted( valid );
	}

	public SubsetMetaData GetRandomWeightedSubset()
	{
		return PickWeighted( Subsets.FindAll( subset => subset != null ) );
	}

	/// <summary>
	/// One of the set's ground tiles, at random; null when the set has none.
	/// </summary>
	public ResourcesObject GetGroundTile()
	{
		if( GroundTiles.Count == 0 ) return null;
		return GroundTiles[ Game.Instance.LevelGenerator.LevelRandom.Range( 0, GroundTiles.Count ) ];
	}

	/// <summary>
	/// Lets go of the loaded ground prefabs once the section's tiles are built.
	/// </summary>
	public void UnloadGroundResources()
	{
		foreach( ResourcesObject ground in GroundTiles )
		{
			ground.Unload();
		}
	}

	private SubsetMetaData PickWeighted( List<SubsetMetaData> subsets )
	{
		List<float> weights = subsets.ConvertAll( subset => subset.Weight );
		int index = Game.Instance.LevelGenerator.LevelRandom.WeightedIndex( weights );
		return index >= 0 ? subsets[ index ] : null;
	}
}
