/*
 * Builds shadow-volume geometry for static meshes and keeps it in a few combined meshes.
 * AddStaticMesh welds each source mesh's vertices by position and records its faces, undirected
 * edges and the faces around each edge. It passes a copy of the mesh to
 * ShadowMeshCreator.CalculateShadowMesh and merges the result in world space into the current
 * combined mesh, starting a new one before the merge would pass 65500 vertices. That adjacency is
 * kept in m_staticMeshesData, together with which combined mesh holds the object and where its
 * triangles start. GenerateShadowVolumes and GenerateShadowVolumes2 then rewrite each combined
 * mesh's triangle list for a light's direction from that stored data, turning lit faces into caps
 * and edges on the lit region's border into quads that join each vertex to its far copy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class ShadowVolume : MonoBehaviour
{
	/// <summary>
	/// The combined mesh that new objects are merged into, always the last entry of m_staticMeshes
	/// once set. Unity doesn't save this private field because it has no [SerializeField], so after
	/// a reload it is null and AddStaticMesh calls Initialise, which appends a fresh mesh instead
	/// of reusing the last stored one.
	/// </summary>
	private Mesh m_currentStaticMesh;
    
    /// <summary>
    /// Combined shadow meshes, each filled until adding the next object would pass 65500 vertices;
    /// MeshShadowObjectData.staticMeshIndex is an index into this list.
    /// </summary>
    [SerializeField]
    private List<Mesh> m_staticMeshes = new List<Mesh>();
    
    /// <summary>
    /// One entry per added object, in the order AddStaticMesh was called. The Generate methods scan
    /// the whole list for each combined mesh and pick entries by staticMeshIndex, so the order of
    /// entries within one mesh sets the vertex offsets used there.
    /// </summary>
    [SerializeField]
    private List<MeshShadowObjectData> m_staticMeshesData = new List<MeshShadowObjectData>();
    
    /// <summary>
    /// Returns the live list, not a copy, so callers that change it change what the Generate
    /// methods iterate.
    /// </summary>
    public List<Mesh> StaticShadowMeshes
    {
        get { return m_staticMeshes; }
    }

	void Start()
	{

	}

	void Update()
	{

	}
        
    /// <summary>
    /// Appends an empty mesh and makes it current; calling it again leaves the previous mesh in the
    /// list as it is.
    /// </summary>
    public void Initialise()
    {
        m_staticMeshes.Add(new Mesh());
        m_currentStaticMesh = m_staticMeshes[m_staticMeshes.Count - 1];
        m_currentStaticMesh.name = "ShadowVolumeMesh0";
    }

    /// <summary>
    /// Builds adjacency for the given mesh without storing it and logs each edge that borders only
    /// one face; Build only reads the mesh, and trans is not used.
    /// </summary>
    public void DebugManifold(Mesh mesh, Transform trans)
    {
        MeshShadowObjectData data = new MeshShadowObjectData();
        Build(ref data, ref mesh);
    
        DebugManifold(ref data, ref mesh);
        data = null;
    }

	/// <summary>
	/// Registers one object: its shadow mesh is baked into world space with trans and merged into
	/// the current combined mesh, and its adjacency is kept for later passes. Call order matters to
	/// the Generate methods, since each object's vertex block follows the blocks of objects added
	/// earlier to the same combined mesh.
	/// </summary>
	public void AddStaticMesh(Mesh mesh, Transform trans)
	{
        // Covers the first call and the case where the unsaved current mesh was lost on reload.
        if (m_currentStaticMesh == null)
        {
            Initialise();
        }
        MeshShadowObjectData data = new MeshShadowObjectData();
    
        bool checkManifold = true;
        // The working mesh gets its own copies of positions, normals and triangles, so Build and
        // the shadow mesh creator never change the caller's mesh.
        Mesh workingMesh = new Mesh();
        Vector3[] verts = new Vector3[mesh.vertices.Length];
        Vector3[] normals = new Vector3[mesh.normals.Length];
        int[] indices = new int[mesh.triangles.Length];
        mesh.vertices.CopyTo(verts, 0);
        mesh.normals.CopyTo(normals, 0);
        mesh.triangles.CopyTo(indices, 0);
        workingMesh.vertices = verts;
        workingMesh.normals = normals;
        workingMesh.triangles = indices;
        data.numVertices = mesh.vertices.Length;
        data.numIndices = mesh.triangles.Length;
        // Build welds vertices by position, so every face index in data points at the first vertex
        // seen at that position, and all of them are below numVertices.
        Build(ref data, ref workingMesh);
        
        List<Vector3> newVerts = new List<Vector3>();
        List<Vector3> newNormals = new List<Vector3>();
        List<int> newIndices = new List<int>();
        
        // newVerts and newIndices are still empty here, so these counts equal the working mesh's
        // own vertex and index counts; numVertices is the offset the Generate methods add to reach
        // a vertex's far copy.
        data.numVertices = workingMesh.vertices.Length + newVerts.Count;
        data.numIndices = workingMesh.triangles.Length + newIndices.Count;

        Mesh shadowMesh = ShadowMeshCreator.CalculateShadowMesh(workingMesh, 2.0f, trans, ref newVerts, ref newNormals, ref newIndices);
        workingMesh = null;

        // For example, 60000 current vertices plus a 6000-vertex shadow mesh gives 66000, so the
        // object goes into a fresh empty mesh; a single shadow mesh above 65500 still lands on its
        // own in a new mesh.
        if ((shadowMesh.vertexCount + m_currentStaticMesh.vertexCount) > 65500)
        {
            m_staticMeshes.Add(new Mesh());
            m_currentStaticMesh = m_staticMeshes[m_staticMeshes.Count - 1];
            m_currentStaticMesh.name = "ShadowVolumeMesh" + (m_staticMeshes.Count);
        }
        
        // Index count before the merge, which is where this object's triangles begin in the
        // combined mesh; it is zero when a new mesh was just started.
        int startIndex = m_currentStaticMesh.triangles.Length;

        // The existing combined mesh keeps the identity matrix, while the new shadow mesh is moved
        // into world space by the object's localToWorldMatrix.
        CombineInstance[] combine = new CombineInstance[2];
        combine[0].mesh = m_currentStaticMesh;
        combine[0].subMeshIndex = 0;
        combine[0].transform = Matrix4x4.identity;

        combine[1].mesh = shadowMesh;
        combine[1].subMeshIndex = 0;
        combine[1].transform = trans.localToWorldMatrix;

        Mesh newMesh = new Mesh();
        newMesh.name = m_currentStaticMesh.name;
        // The third argument is Unity's useMatrices flag, so the matrices above are applied; with
        // mergeSubMeshes true, both inputs end up in one submesh.
        newMesh.CombineMeshes(combine, true, checkManifold);
        
        // The merged mesh replaces the last list entry, which is the current mesh, because new
        // meshes are only ever appended at the end.
        m_staticMeshes[m_staticMeshes.Count - 1] = newMesh;
        m_currentStaticMesh = m_staticMeshes[m_staticMeshes.Count - 1];
        
        data.staticMeshIndex = m_staticMeshes.Count - 1;
        data.startIndex = startIndex;
        m_staticMeshesData.Add(data);
        // The entry added above is this same object, so the flattened edge list is stored with it.
        SerialiseMeshData(ref data);
    }

    /// <summary>
    /// Fills data.faces, data.edges and data.edgeNeighbours from the mesh's triangles. Face k comes
    /// from triangle indices 3k to 3k+2, and each edge's neighbour list holds the faces that use
    /// it. Vertices at equal positions share the index seen first: if vertices 3 and 7 both sit at
    /// (1,0,0) and 3 comes first, every triangle using 7 is recorded with 3.
    /// </summary>
    private void Build(ref MeshShadowObjectData data, ref Mesh mesh)
    {
        Dictionary<Vector3, int> sharedVertices = new Dictionary<Vector3, int>();

        data.faces = new List<Face>();
        data.edges = new List<Edge>();

        int[] indices = mesh.triangles;
        Vector3[] verts = mesh.vertices;
        // The comparer decides which Edge keys count as the same edge.
        data.edgeNeighbours = new Dictionary<Edge, List<int>>(new Edge.EdgeEqualityComparer());

        for (int i = 0; i < indices.Length; i+=3)
        {
            Face face = new Face();
            for (int j = 0; j < 3; j++)
            {
                int index = indices[i + j];
                Vector3 vert = verts[index];
                if (!sharedVertices.ContainsKey(vert))
                {
                    sharedVertices.Add(vert, index);
                }
                else
                {
                    index = sharedVertices[vert];
                }
                face.indices[j] = index;
            }
            List<int> sortList = new List<int>(face.indices);
            sortList.Sort();

            // Work out the normal of the face
            Vector3 v0 = verts[face.indices[0]];
            Vector3 v1 = verts[face.indices[1]];
            Vector3 v2 = verts[face.indices[2]];
            // The normal follows the triangle's winding, (v1-v0)×(v2-v0); for a degenerate
            // triangle Normalize leaves a zero vector.
            face.normal = Vector3.Cross(v1 - v0, v2 - v0);
            face.normal.Normalize();

            // AddEdge ignores direction, so an edge shared by two faces maps to one entry in
            // data.edges, stored in the direction the first face used it.
            int edgeIndex1 = AddEdge(ref data, face.indices[0], face.indices[1]);
            int edgeIndex2 = AddEdge(ref data, face.indices[1], face.indices[2]);
            int edgeIndex3 = AddEdge(ref data, face.indices[2], face.indices[0]);
            face.edges[0] = edgeIndex1;
            face.edges[1] = edgeIndex2;
            face.edges[2] = edgeIndex3;
            data.faces.Add(face);

            // i / 3 is this face's index in data.faces.
            AddNeighbour(ref data.edgeNeighbours, data.edges[edgeIndex1], i / 3);
            AddNeighbour(ref data.edgeNeighbours, data.edges[edgeIndex2], i / 3);
            AddNeighbour(ref data.edgeNeighbours, data.edges[edgeIndex3], i / 3);
        }
    }

    /// <summary>
    /// For each edge with only one neighbouring face, removes the first triangle whose three
    /// indices equal that face's welded indices in the same order. Returns true, and writes the
    /// shortened list back to the mesh, whenever such an edge exists, even if no triangle matched.
    /// data is not updated.
    /// </summary>
    private bool CheckManifoldDeleteVerts(ref MeshShadowObjectData data, ref Mesh mesh)
    {
        List<int> deleteVerts = new List<int>();
        int[] indices = mesh.triangles;

        List<int> newIndices = null;
        foreach(KeyValuePair<Edge, List<int>> kv in data.edgeNeighbours)
        {
            if (kv.Value.Count == 1)
            {
                // The copy of the index list is made only once the first open edge is found.
                if (newIndices == null)
                {
                    newIndices = new List<int>(indices);
                }
                Face face = data.faces[kv.Value[0]];
                int index = face.indices[0];
                int index2 = face.indices[1];
                int index3 = face.indices[2];

                for(int i = 0; i < newIndices.Count; i+=3)
                {
                    if(newIndices[i] == index &&
                       newIndices[i + 1] == index2 &&
                       newIndices[i + 2] == index3)
                    {
                        newIndices.RemoveRange(i, 3);
                        break;
                    }
                }
            }
        }
        if(newIndices != null)
        {
            mesh.triangles = newIndices.ToArray();
            return true; 
        }
        return false;
    }
    
    /// <summary>
    /// Closes open edges by adding, for each open face, a copy with the negated normal. The copy's
    /// vertices sit at the same positions, are shared by position through newVertsMap and are
    /// numbered after the mesh's own vertices; their indices go to newIndices for the caller to
    /// append. For example, with 100 mesh vertices the first copied face gets indices 100, 101 and
    /// 102.
    /// </summary>
    private void CheckManifold(ref MeshShadowObjectData data, ref Mesh mesh, out List<Vector3> newVerts, out List<Vector3> newNormals, out List<int> newIndices)
    {
        newVerts = new List<Vector3>();
        newNormals = new List<Vector3>();
        newIndices = new List<int>();
        
        List<Edge> newEdges = new List<Edge>();
        Dictionary<Vector3, int> newVertsMap = new Dictionary<Vector3, int>();
        int numFaces = data.faces.Count;
        int numVertices = mesh.vertices.Length;

        int openFaceIndex = 0;
        bool invalidEdges = true;
        // Each pass handles one open edge and then breaks out, because adding to edgeNeighbours
        // during a foreach over it would throw; the scan restarts until a full pass finds no edge
        // with a single face.
        while(invalidEdges)
        {
            invalidEdges = false;
            foreach (KeyValuePair<Edge, List<int>> kv in data.edgeNeighbours)
            {
                if (kv.Value.Count == 1)
                {
                    openFaceIndex = kv.Value[0];
                    Face face = data.faces[kv.Value[0]];
                    int index = face.indices[0];
                    int index2 = face.indices[1];
                    int index3 = face.indices[2];

                    Vector3 v0 = mesh.vertices[index];
                    Vector3 v1 = mesh.vertices[index2];
                    Vector3 v2 = mesh.vertices[index3];

                    // Normals are negated so the copied vertices face away from the side the
                    // originals face.
                    int newVertexIndex1 = AddNewVertex(ref newVertsMap, ref newVerts, ref newNormals, v0, -mesh.normals[index]);
                    int newVertexIndex2 = AddNewVertex(ref newVertsMap, ref newVerts, ref newNormals, v1, -mesh.normals[index2]);
                    int newVertexIndex3 = AddNewVertex(ref newVertsMap, ref newVerts, ref newNormals, v2, -mesh.normals[index3]);

                    Face newFace = new Face();
                    newFace.indices[0] = numVertices + newVertexIndex1;
                    newFace.indices[1] = numVertices + newVertexIndex2;
                    newFace.indices[2] = numVertices + newVertexIndex3;
                    newFace.normal = Vector3.Cross(v1 - v0, v2 - v0) * -1.0f;
                    newFace.normal.Normalize();
                    data.faces.Add(newFace);

                    Edge edge1 = new Edge(index, index2);
                    Edge edge2 = new Edge(index2, index3);
                    Edge edge3 = new Edge(index3, index);

                    // The open face's edges are appended again rather than looked up, so
                    // data.edges can hold repeats of the same edge.
                    data.edges.Add(edge1);
                    data.edges.Add(edge2);
                    data.edges.Add(edge3);

                    Edge newEdge1 = new Edge(newFace.indices[0], newFace.indices[1]);
                    Edge newEdge2 = new Edge(newFace.indices[1], newFace.indices[2]);
                    Edge newEdge3 = new Edge(newFace.indices[2], newFace.indices[0]);
                    data.edges.Add(newEdge1);
                    data.edges.Add(newEdge2);
                    data.edges.Add(newEdge3);

                    // Reset the links between the edges and faces
                    AddNeighbour(ref data.edgeNeighbours, edge1, data.faces.Count - 1);
                    AddNeighbour(ref data.edgeNeighbours, edge2, data.faces.Count - 1);
                    AddNeighbour(ref data.edgeNeighbours, edge3, data.faces.Count - 1);
                    // The copied edges are linked to the open face at index openFaceIndex, and the
                    // original edges to the new face. That gives each of them a second neighbour.
                    AddNeighbour(ref data.edgeNeighbours, newEdge1, openFaceIndex);
                    AddNeighbour(ref data.edgeNeighbours, newEdge2, openFaceIndex);
                    AddNeighbour(ref data.edgeNeighbours, newEdge3, openFaceIndex);

                    newIndices.Add(newFace.indices[0]);
                    newIndices.Add(newFace.indices[1]);
                    newIndices.Add(newFace.indices[2]);
                    invalidEdges = true;
                    break;
                }
            }
        }
    }
    
    /// <summary>
    /// Lists every edge that borders just one face, together with that face's index, and logs the
    /// list only when at least one was found.
    /// </summary>
    private void DebugManifold(ref MeshShadowObjectData data, ref Mesh mesh)
    {
        string debugString = string.Empty;
        foreach (KeyValuePair<Edge, List<int>> kv in data.edgeNeighbours)
        {
            if (kv.Value.Count == 1)
            {
                debugString += "Edge (" + kv.Key.index1 + ", " + kv.Key.index2 + ") => ";
                foreach (int i in kv.Value)
                {
                    debugString += i + ",";
                }
                debugString += "\r\n";
            }
        }
        if (debugString.Length > 1)
        {
            Debug.Log("Mesh " + mesh.name + " Does not have proper manifold edges\r\n" + debugString);
        }
    }
    
    /// <summary>
    /// Looks for an edge with the same two indices in either order and returns its position, or
    /// appends a new one. For example, after face (0,1,2) added edge (1,2), face (2,1,3) asking for
    /// (2,1) gets that same index back. The search is linear in the number of edges so far.
    /// </summary>
    private int AddEdge(ref MeshShadowObjectData data, int index1, int index2)
    {
        Edge newEdge = new Edge(index1, index2);
        int index = data.edges.FindIndex(e => (((e.index1 == index1) && (e.index2 == index2)) || ((e.index2 == index1) && (e.index1 == index2))));
        if (index >= 0)
        {
            return index;
        }
        data.edges.Add(newEdge);
        return data.edges.Count - 1;
    }
    
    /// <summary>
    /// Returns the index in newVertices of the vertex at this position, adding it with its normal
    /// the first time; a later vertex at the same position keeps the first normal.
    /// </summary>
    private int AddNewVertex(ref Dictionary<Vector3, int> posMap, ref List<Vector3> newVertices, ref List<Vector3> newNormals, Vector3 vertex, Vector3 normal)
    {
        if (!posMap.ContainsKey(vertex))
        {
            posMap.Add(vertex, newVertices.Count);
            newVertices.Add(vertex);
            newNormals.Add(normal);
            return newVertices.Count - 1;
        }
        return posMap[vertex];
    }

    /// <summary>
    /// Appends face index i to the edge's list, creating the list on first use; duplicates aren't
    /// filtered, so linking the same face twice counts it twice.
    /// </summary>
    private void AddNeighbour(ref Dictionary<Edge, List<int>> edgeNeighbours, Edge edge, int i)
    {
        if(!edgeNeighbours.ContainsKey(edge))
        {
            List<int> newList = new List<int>();
            newList.Add(i);
            edgeNeighbours.Add(edge, newList);
        }
        else
        {
            edgeNeighbours[edge].Add(i);
        }
    }
    
    /// <summary>
    /// Unity doesn't serialize Dictionary fields, so the edge-to-faces map is copied into a list of
    /// EdgesIntermediate pairs that can be saved; each face list is shared with the map, not
    /// copied.
    /// </summary>
    private void SerialiseMeshData(ref MeshShadowObjectData meshData)
    {
        meshData.m_intermediateEdges = new List<EdgesIntermediate>();
        foreach (KeyValuePair<Edge, List<int>> kvp in meshData.edgeNeighbours)
        {
            EdgesIntermediate newIntermediate = new EdgesIntermediate();
            newIntermediate.edge = kvp.Key;
            newIntermediate.faces = kvp.Value;
            meshData.m_intermediateEdges.Add(newIntermediate);
        }
    }
    
    /// <summary>
    /// Rebuilds edgeNeighbours from the saved pairs with the same comparer as Build; two saved
    /// edges that the comparer treats as equal would make Add throw.
    /// </summary>
    private void DeSerialiseMeshData(ref MeshShadowObjectData meshData)
    {
        meshData.edgeNeighbours = new Dictionary<Edge, List<int>>(new Edge.EdgeEqualityComparer());
        foreach (EdgesIntermediate kvp in meshData.m_intermediateEdges)
        {
            Edge newEdge = new Edge(kvp.edge.index1, kvp.edge.index2);
            meshData.edgeNeighbours.Add(newEdge, kvp.faces);
        }
    }
    
    /// <summary>
    /// Rewrites the triangle list of every combined mesh for the given light and leaves vertices
    /// unchanged. lightDir is the opposite of the light's forward, so a face whose normal has a
    /// positive dot product with it faces the light.
    /// </summary>
    public void GenerateShadowVolumes(Light light)
    {
        Vector3 lightDir = -light.transform.forward;
        lightDir.Normalize();
        for (int x = 0; x < m_staticMeshes.Count; x++)
        {
            Mesh mesh = m_staticMeshes[x];
        
            List<int> indices = new List<int>(mesh.triangles.Length);
            Vector2[] uvs = mesh.uv;
            int[] triangles = mesh.triangles;
            Vector3[] verts = mesh.vertices;

            int shadowMeshCountData = 0;

            for (int y = 0; y < m_staticMeshesData.Count; y++)
            {
                if(m_staticMeshesData[y].staticMeshIndex != x)
                {
                    continue;
                }

                MeshShadowObjectData meshData = m_staticMeshesData[y];
                // Restores edgeNeighbours, which IsSilhouetteEdge reads; meshData is the stored
                // entry, so the rebuilt map stays on it.
                DeSerialiseMeshData(ref meshData);

                int numVerts = meshData.numVertices;

                for (int i = 0; i < meshData.faces.Count; i++)
                {
                    int index = meshData.faces[i].indices[0];
                    int index2 = meshData.faces[i].indices[1];
                    int index3 = meshData.faces[i].indices[2];
                    Face face = meshData.faces[i];
                    Vector3 normal = meshData.faces[i].normal;
                    float NdL = Vector3.Dot(normal, lightDir);
                    // Faces not facing the light, within 0.00001, are drawn from the far copies to
                    // form the back cap. With numVerts 8 and an offset of 16, face (0,1,2) becomes
                    // 24,25,26 here, while a lit face becomes 16,17,18.
                    if (NdL <= 0.00001f)
                    {
                        indices.Add(index + numVerts + shadowMeshCountData);
                        indices.Add(index2 + numVerts + shadowMeshCountData);
                        indices.Add(index3 + numVerts + shadowMeshCountData);
                        continue;
                    }
                    indices.Add(index + shadowMeshCountData);
                    indices.Add(index2 + shadowMeshCountData);
                    indices.Add(index3 + shadowMeshCountData);

                    Vector3 v0 = verts[index];
                    Vector3 v1 = verts[index2];
                    Vector3 v2 = verts[index3];

                    // Check edges for a silhouette
                    Edge edge = new Edge(index, index2);
                    Edge edge2 = new Edge(index2, index3);
                    Edge edge3 = new Edge(index3, index);

                    index += shadowMeshCountData;
                    index2 += shadowMeshCountData;
                    index3 += shadowMeshCountData;

                    // Only lit faces reach this check, so it is true when the neighbour across the
                    // edge is unlit, and each such edge is emitted once, from its lit side. The
                    // triangles (a, b', b) and (a, a', b'), where ' adds numVerts, form a quad
                    // from the edge to its far copy.
                    if (IsSilhouetteEdge(ref meshData, ref lightDir, ref edge, ref face, i))
                    {
                        indices.Add(index);
                        indices.Add(index2 + numVerts);
                        indices.Add(index2);

                        indices.Add(index);
                        indices.Add(index + numVerts);
                        indices.Add(index2 + numVerts);
                    }

                    if (IsSilhouetteEdge(ref meshData, ref lightDir, ref edge2, ref face, i))
                    {
                        indices.Add(index2);
                        indices.Add(index3 + numVerts);
                        indices.Add(index3);

                        indices.Add(index2);
                        indices.Add(index2 + numVerts);
                        indices.Add(index3 + numVerts);
                    }

                    if (IsSilhouetteEdge(ref meshData, ref lightDir, ref edge3, ref face, i))
                    {
                        indices.Add(index3);
                        indices.Add(index3 + numVerts);
                        indices.Add(index);

                        indices.Add(index);
                        indices.Add(index3 + numVerts);
                        indices.Add(index + numVerts);
                    }
                }

                // Each object's vertices and their far copies follow the previous object's in the
                // combined mesh, so later objects' indices are shifted by the counts before them.
                shadowMeshCountData += numVerts * 2;
            }

            // The UVs read earlier are written back unchanged; UploadMeshData(false) keeps the
            // mesh readable, which later passes need in order to read its triangles and vertices.
            mesh.uv = uvs;
            mesh.triangles = indices.ToArray();
            mesh.UploadMeshData(false);
        }
    }
    
    /// <summary>
    /// Variant that needs no edge-to-face map and counts edges instead. Each lit face gets both a
    /// near and a far cap, and faces turned away add nothing. For each of its edges, a lit face
    /// adds one to the edge's counter when its winding runs the edge in the stored direction and
    /// subtracts one otherwise.
    /// </summary>
    public void GenerateShadowVolumes2(Light light)
    {
        Vector3 lightDir = -light.transform.forward;
        lightDir.Normalize();
        
        for (int x = 0; x < m_staticMeshes.Count; x++)
        {
            Mesh mesh = m_staticMeshes[x];
            
            List<int> indices = new List<int>(mesh.triangles.Length);
            int[] triangles = mesh.triangles;

            int shadowMeshCountData = 0;
            
            for (int y = 0; y < m_staticMeshesData.Count; y++)
            {
                if (m_staticMeshesData[y].staticMeshIndex != x)
                {
                    continue;
                }
            
                MeshShadowObjectData meshData = m_staticMeshesData[y];
            
                int numVerts = meshData.numVertices;
                string debugString = string.Empty;
                for (int i = 0; i < meshData.faces.Count; i++)
                {
                    Face face = meshData.faces[i];
                    int index = meshData.faces[i].indices[0];
                    int index2 = meshData.faces[i].indices[1];
                    int index3 = meshData.faces[i].indices[2];
                    Vector3 normal = meshData.faces[i].normal;
                    float NdL = Vector3.Dot(normal, lightDir);
                    if (NdL > 0.00001f)
                    {
                        indices.Add(index + shadowMeshCountData);
                        indices.Add(index2 + shadowMeshCountData);
                        indices.Add(index3 + shadowMeshCountData);
                    
                        indices.Add(index + numVerts + shadowMeshCountData);
                        indices.Add(index2 + numVerts + shadowMeshCountData);
                        indices.Add(index3 + numVerts + shadowMeshCountData);
                        debugString += "Face (";
                        foreach (int k in face.indices)
                        {
                            debugString += k +",";
                        }
                        debugString += ")\r\n";
                        for (int j = 0; j < face.edges.Length; j++)
                        {
                            Edge currentEdge = meshData.edges[face.edges[j]];
                            // face.edges[j] was built from indices j and j+1 mod 3, so this tests
                            // the direction. Lit faces (0,1,2) and (2,1,3) sharing edge (1,2) give
                            // +1 and -1 and cancel, while an edge used by one lit face keeps ±1
                            // and becomes a silhouette.
                            if(currentEdge.index1 == face.indices[j] && currentEdge.index2 == face.indices[(j + 1) % 3])
                            {
                                currentEdge.counter++;
                            }
                            else
                            {
                                currentEdge.counter--;
                            }
                            debugString += "Edge (" + currentEdge.index1 + ", " + currentEdge.index2 + ") => " + currentEdge.counter + " ((" +currentEdge.index1  +", "+face.indices[j]+"))";
                            debugString += "\r\n";
                        }
                    }
                }
                for (int i = 0; i < meshData.edges.Count; i++)
                {
                    Edge edge = meshData.edges[i];

                    // Each unit of positive count emits the quad (a, b', b), (a, a', b') between
                    // the edge and its far copy, and negative counts use the opposite winding;
                    // both loops step the counter back toward zero.
                    while(edge.counter > 0)
                    {
                        indices.Add(edge.index1 + shadowMeshCountData);
                        indices.Add(edge.index2 + numVerts + shadowMeshCountData);
                        indices.Add(edge.index2 + shadowMeshCountData);
                    
                        indices.Add(edge.index1 + shadowMeshCountData);
                        indices.Add(edge.index1 + numVerts + shadowMeshCountData);
                        indices.Add(edge.index2 + numVerts + shadowMeshCountData);
                        edge.counter--;
                    }
                    while (edge.counter < 0)
                    {
                        indices.Add(edge.index2 + shadowMeshCountData);
                        indices.Add(edge.index2 + numVerts + shadowMeshCountData);
                        indices.Add(edge.index1 + shadowMeshCountData);
                    
                        indices.Add(edge.index2 + numVerts + shadowMeshCountData);
                        indices.Add(edge.index1 + numVerts + shadowMeshCountData);
                        indices.Add(edge.index1 + shadowMeshCountData);
                        edge.counter++;
                    }
                }

                shadowMeshCountData += numVerts * 2;
            }
            // Only the triangle list is replaced, and UploadMeshData(false) keeps the mesh
            // readable for later passes.
            mesh.triangles = indices.ToArray();
            mesh.UploadMeshData(false);
        }
    }
    
    /// <summary>
    /// True when the edge has exactly two neighbouring faces and exactly one of them faces the
    /// light, using the callers' 0.00001 threshold. Dot products of 0.5 for this face and -0.3 for
    /// the neighbour give true, while 0.5 and 0.2 give false. An edge with one face, or with three
    /// or more, is never a silhouette here.
    /// </summary>
    private bool IsSilhouetteEdge(ref MeshShadowObjectData meshData, ref Vector3 lightDir, ref Edge edge, ref Face face, int faceIdx)
    {
        try
        {
        if (meshData.edgeNeighbours[edge].Count != 2)
        {
            return false;
        }
        }
        catch (Exception)
        {
            Debug.Log("FD");
        }
        int neighbourIdx = 0;
        // Picks the first neighbour whose index differs from faceIdx; if the list holds only
        // faceIdx, the face is compared with itself and the result is false.
        for (int z = 0; z < meshData.edgeNeighbours[edge].Count; z++)
        {
            neighbourIdx = meshData.edgeNeighbours[edge][z];
            if (neighbourIdx != faceIdx)
            {
                break;
            }
        }
        Face neighFace = meshData.faces[neighbourIdx];
        
        float NdL1 = Vector3.Dot(neighFace.normal, lightDir);
        float NdL2 = Vector3.Dot(face.normal, lightDir);

        if (NdL1 <= 0.00001f && NdL2 > 0.00001f)
        {
            return true;
        }
        if(NdL1 > 0.00001f && NdL2 <= 0.00001f)
        {
            return true;
        }
        return false;
    }
}
