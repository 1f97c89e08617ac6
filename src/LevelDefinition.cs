using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A definition that describes the length, width, and content of a level.
/// </summary>
public class LevelDefinition 
{
	public class LevelTile
	{
		private bool m_valid = false;
		
		public int x = -1;
		public int y = -1;
		private TileManager.TileType m_category = TileManager.TileType.Invalid;

		private SceneMetaData m_tile = null;
		private ResourcesObject m_groundPrefab;

		private bool m_loaded = false;
		
		public bool Valid { get { return m_valid; } }

        public bool Empty { get; private set; }
							
		public TileManager.TileType Category { get { return m_category; } }


		public SceneMetaData Scene 
		{
			get { return m_tile; }
		}
		
		public ResourcesObject GroundPrefab 
		{
			get { return m_groundPrefab; }
			set { m_groundPrefab = value; }
		}

		public void AttachTile(SceneMetaData tile, TileManager.TileType category)
		{
			m_tile = tile;
			m_valid = true;
			m_category = category;
		}

        public void AttachBlank()
        {
            // A blank tile counts as Valid, so GetMaxTileLength stops at it just as it stops at a
            // real tile.
            Empty = true;
            m_valid = true;
        }

        public void Reset()
        {
            m_loaded = false;
            m_valid = false;
            m_tile = null;
            m_groundPrefab = null;
            Empty = false;
        }

	}
	
	public LevelDefinition(int length, int width, TileManager.TileState state)
	{
		m_tileLength = length; 
		m_tileWidth = width; 
		TileState = state;
		
		// Tiles are stored row by row. For example, with width 3, i = 7 gives x = 1 and y = 2.
		for (int i = 0; i < (length * width); i++)
		{
			LevelTile t = new LevelTile();
			t.x = i % width;
			t.y = i / width;
			m_tiles.Add(t);
		}
		
	}

	public int TileLength { get { return m_tileLength; } }
	public int TileWidth { get { return m_tileWidth; } }
	public TileManager.TileState TileState { get; set; }
    public int CurrentRow { get; set; } // horribly incorrectly named. try TileColumn instead!

	public void Reset()
	{
		CurrentRow = 0;
		foreach (LevelTile tile in m_tiles)
		{
			tile.Reset();
		}
	}
	
	public LevelTile GetTile(int x, int y)
	{
		// Only the flat index is range-checked, so an x outside 0 to width - 1 lands in a
		// neighbouring row. For example, with width 3, (3, 0) returns tile (0, 1).
		int i = x + (y * m_tileWidth);
		if (i >= 0 && i < m_tiles.Count) return m_tiles[i];
		return null;
	}
	
	/// <summary>
	/// This returns the distance along y, from 1 to 3, to the first valid tile or the map edge. It
	/// returns 4 when the next three tiles are all free.
	/// </summary>
	public int GetMaxTileLength(LevelTile tile)
	{
		// Scan out to maximum tile length looking for a tile, or an empty space (ie off the end of the map)
		for (int i = 1; i < 4 /*hard code max tile length for themes*/; ++i)
		{
			var adjacentTile = GetTile (tile.x, tile.y + i);
			if (adjacentTile == null)
				return i; // cap the tile length
			if (adjacentTile.Valid)
				return i; // stop at it if a tile is here
		}
		// 4 will throw a problem. must limit to 3x3
		return 4;
	}

	private List<LevelTile> m_tiles = new List<LevelTile>();
	private int m_tileLength;
	private int m_tileWidth;
}
