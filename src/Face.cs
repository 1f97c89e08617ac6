using System;
using UnityEngine;

/// <summary>
/// A triangle of a shadow mesh: its three vertex indices, the indices of its three edges in the
/// object's edge list, and its normal.
/// </summary>
[Serializable]
public class Face
{
	public int[] indices = new int[3];
	public int[] edges = new int[3];
	public Vector3 normal;
}
