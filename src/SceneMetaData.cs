using UnityEngine;

/// <summary>
/// Asset describing one tile scene: the scene loaded for it, how many rows it covers, whether it
/// is copied into the second column, and how many times in a row it may be picked.
/// </summary>
public class SceneMetaData : ScriptableObject
{
	// Name of the scene; loading it gives a root object of the same name.
	public string ScenePath;
	// Rows covered by the tile (1 to 3).
	public int Length = 1;
	// The tile spans both columns, so it is also placed in column 1.
	public bool RepeatX;
	// Times in a row the tile may be picked; a negative value means no limit.
	public int RepeatMax = -1;
}
