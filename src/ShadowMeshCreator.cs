using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the mesh a shadow volume is cut from: the object's vertices (with any extra vertices that
/// close its open edges) followed by a copy of each pushed the extrusion distance straight down in
/// the world, so vertex i + count is the far partner of vertex i. Its triangles are the object's own
/// (with the extra closing ones) until the volume is generated for a light.
/// </summary>
public static class ShadowMeshCreator
{
	public static Mesh CalculateShadowMesh(Mesh mesh, float extrusion, Transform trans, ref List<Vector3> newVerts, ref List<Vector3> newNormals, ref List<int> newIndices)
	{
		Vector3[] meshVerts = mesh.vertices;
		Vector3[] meshNormals = mesh.normals;

		List<Vector3> verts = new List<Vector3>(meshVerts);
		verts.AddRange(newVerts);
		List<Vector3> normals = new List<Vector3>(meshNormals.Length == meshVerts.Length ? meshNormals : new Vector3[meshVerts.Length]);
		normals.AddRange(newNormals);

		// The mesh is combined in the object's space and moved by its transform later, so the world
		// offset is brought into that space, scale included.
		Vector3 offset = trans.worldToLocalMatrix.MultiplyVector(Vector3.down * extrusion);
		int count = verts.Count;
		for (int i = 0; i < count; i++)
		{
			verts.Add(verts[i] + offset);
			normals.Add(normals[i]);
		}

		List<int> triangles = new List<int>(mesh.triangles);
		triangles.AddRange(newIndices);

		Mesh shadowMesh = new Mesh();
		shadowMesh.name = mesh.name + " Shadow";
		shadowMesh.vertices = verts.ToArray();
		shadowMesh.normals = normals.ToArray();
		shadowMesh.triangles = triangles.ToArray();
		return shadowMesh;
	}
}
