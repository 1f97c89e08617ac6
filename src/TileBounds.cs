using UnityEngine;

/// <summary>
/// Added to a loaded tile's root: works out the space the tile takes, its 2000-unit square grown
/// to hold the colliders placed in it.
/// </summary>
public class TileBounds : MonoBehaviour
{
	private const float TILE_SIZE = 2000f;

	public Bounds Bounds { get; private set; }

	public void SetupTile()
	{
		Bounds bounds = new Bounds( transform.position, new Vector3( TILE_SIZE, 0f, TILE_SIZE ) );
		foreach( Collider collider in GetComponentsInChildren<Collider>( true ) )
		{
			Bounds other = collider.bounds;
			Vector3 min = new Vector3( Mathf.Min( bounds.min.x, other.min.x ), Mathf.Min( bounds.min.y, other.min.y ), Mathf.Min( bounds.min.z, other.min.z ) );
			Vector3 max = new Vector3( Mathf.Max( bounds.max.x, other.max.x ), Mathf.Max( bounds.max.y, other.max.y ), Mathf.Max( bounds.max.z, other.max.z ) );
			bounds = new Bounds( ( min + max ) * 0.5f, max - min );
		}
		Bounds = bounds;
	}
}
