/*
 * Loads the resource's prefab and places a copy in the scene; if the load fails, it logs an error
 * and returns null.
 */
using UnityEngine;

/// <summary>
/// Creates scene objects from ResourcesObject assets.
/// </summary>
public static class GameResourcesObject
{
	public static GameObject Instantiate( ResourcesObject resource )
	{
		GameObject prefab = resource.Load();
		if( prefab == null )
		{
			Debug.LogError( "GameResourcesObject - Could not load " + resource.ResourcePath );
			return null;
		}
		GameObject instance = Object.Instantiate( prefab );
		// Gives the copy the prefab's own name, without the "(Clone)" suffix Unity adds.
		instance.name = prefab.name;
		return instance;
	}
}
