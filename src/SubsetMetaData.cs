using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asset for a run of rows inside a set: how many rows it fills and the tiles it draws from, each
/// with a weight.
/// </summary>
public class SubsetMetaData : ScriptableObject
{
	[Serializable]
	public class WeightedTile
	{
		public SceneMetaData Scene;
		public float Weight = 1f;
	}

	public int MinLength = 1;
	public int MaxLength = 1;
	// Weight of this subset when its set picks one.
	public float Weight = 1f;
	public List<WeightedTile> Tiles = new List<WeightedTile>();

	/// <summary>
	/// A weighted pick among the tiles that are not the excluded one, are at most maxLength rows
	/// long and, unless allowRepeatOnX is set, are not copied into column 1. Null when none is left.
	/// </summary>
	public SceneMetaData GetRandomWeightedTileExcluding( SceneMetaData exclude, int maxLength, bool allowRepeatOnX )
	{
		List<SceneMetaData> valid = new List<SceneMetaData>();
		List<float> weights = new List<float>();
		foreach( WeightedTile tile in Tiles )
		{
			SceneMetaData scene = tile.Scene;
			if( scene == null || scene == exclude ) continue;
			if( scene.Length > maxLength ) continue;
			if( scene.RepeatX && !allowRepeatOnX ) continue;
			valid.Add( scene );
			weights.Add( tile.Weight );
		}
		int index = Game.Instance.LevelGenerator.LevelRandom.WeightedIndex( weights );
		return index >= 0 ? valid[ index ] : null;
	}
}
