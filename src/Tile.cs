/*
 * One grid cell of the level, holding its loaded root object, scene data and column offset. A tile
 * can defer to another tile through m_overrideTile, and GetTileData and GetRoot fall back to that
 * tile when they have nothing of their own.
 */
using System;
using UnityEngine;

[Serializable]
public class Tile 
{
	private const float TILE_SIZE = 2000f;
	
	public bool m_loaded;
	public bool m_isLoadable;
	public int m_X;
	public int m_Y;
	public GameObject m_root;
	public Tile m_overrideTile;
	public TileSet m_tileSet;
	public SceneMetaData m_tileData;
	public int m_columnOffset;
    
	public void AttachGameObject( GameObject gameObject, string name ) 
    {
        m_root = gameObject;
        m_loaded = true;
        // Column 1 sits at x 0: X 0, Y 3 lands at (-2000, 0, 6000).
        m_root.transform.position = new Vector3( TILE_SIZE * ( m_X - 1 ), 0f, TILE_SIZE * m_Y );
		m_root.name = m_X + "_" + m_Y + " - " + name;
		m_overrideTile = null;
    }
	
	public void OverrideTile( Tile overrideTile )
	{
		m_overrideTile = overrideTile;
		m_root = null;
    }
	
	/// <summary>
	/// Moves the root by whole tiles along x and keeps the running offset; a tile with no root
	/// still updates the offset.
	/// </summary>
	public void Shift( int direction ) 
    {
		if( direction == 0 ) return;
		if( m_root )
        {
			m_root.transform.Translate( Vector3.right * direction * TILE_SIZE );
		}
		m_columnOffset += direction;
	}
	
	public void FlagLoading()
	{
		m_isLoadable = true;
	}
	
	public void AttachMetaData( SceneMetaData sceneData )
	{
		m_tileData = sceneData;
	}
	
	/// <summary>
	/// Scene data and the override link survive a Reset.
	/// </summary>
	public void Reset()
	{
		m_loaded = false;
		m_isLoadable = false;
		m_root = null;
		m_columnOffset = 0;
	}
	
	public int GetLength()
	{
		if( m_tileData != null )
		{
			return m_tileData.Length;
		}
		// -1 marks a tile without scene data; the override is not consulted here.
		return -1;
	}
    
    public SceneMetaData GetTileData()
    {
		if( m_tileData != null ) 
        {
			return m_tileData;
		}
		if( m_overrideTile != null )
		{
			return m_overrideTile.GetTileData();
		}
		return null;
	}
	
	public GameObject GetRoot()
	{
		if( m_root )
		{
			return m_root;
		}
		if( m_overrideTile != null && m_overrideTile.m_root != null )
		{
			return m_overrideTile.m_root;
		}
		return null;
	}
}
