/*
 * Bundles a scene, its target tile and parent with a list of ground prefabs. The list starts with
 * capacity LEVEL_WIDTH but no entries, and AddPrefab appends to it.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TileDef
{
    public SceneMetaData m_scene;
	public GameObject m_parent;
	public Tile m_targetTile;
	public List< ResourcesObject > m_groundPrefabs = new List< ResourcesObject >( LevelGenerator.LEVEL_WIDTH );
	
	public TileDef( SceneMetaData scene, Tile targetTile, GameObject parent )
	{
		m_scene = scene;
		m_parent = parent;
		m_targetTile = targetTile;
	}

	public void AddPrefab( ResourcesObject groundPrefab )
    {
        m_groundPrefabs.Add( groundPrefab );
    }
}
