using System;
using System.Collections.Generic;

/// <summary>
/// What a shadow volume keeps of one object added to it: its vertex and index counts, which combined
/// mesh it went into and where its triangles start there, its faces and edges, and the faces next to
/// each edge (kept as a list too, as the dictionary is not serialised).
/// </summary>
[Serializable]
public class MeshShadowObjectData
{
	public int numVertices;
	public int numIndices;
	public int staticMeshIndex;
	public int startIndex;
	public List<Face> faces;
	public List<Edge> edges;
	[NonSerialized]
	public Dictionary<Edge, List<int>> edgeNeighbours;
	public List<EdgesIntermediate> m_intermediateEdges;
}
