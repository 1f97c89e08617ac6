/*
 * Asset that describes a prefab to place, a count, a rotation range and per-axis Min/Max bounds.
 */
using UnityEngine;

public class DoodadData : ScriptableObject 
{
	public GameObject DoodadPrefab;
	public int Number;
	public Vector3 RotationMin;
	public Vector3 RotationMax;
	public float MinX;
	public float MaxX;
	public float MinY;
	public float MaxY;
	public float MinZ;
	public float MaxZ;
}
