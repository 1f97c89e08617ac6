using UnityEngine;

/// <summary>
/// Asset pointing at a prefab under Resources, so the prefab is loaded only when a tile needs it
/// and can be let go again afterwards.
/// </summary>
public class ResourcesObject : ScriptableObject
{
	// Resources path of the prefab.
	public string ResourcePath;

	private GameObject m_loaded;

	public GameObject Load()
	{
		if( m_loaded == null )
		{
			m_loaded = Resources.Load<GameObject>( ResourcePath );
		}
		return m_loaded;
	}

	public void Unload()
	{
		m_loaded = null;
	}
}
