// Stand-in for Unity's engine: cameras, lights, renderers, meshes, materials, shaders and quality settings.
// Nothing is drawn: each type keeps the values set on it, and meshes combine for real.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ColorSpace { Uninitialized = -1, Gamma = 0, Linear = 1 }

	public sealed class Camera : Behaviour
	{
		// Every enabled camera on an active object, in the order they were enabled.
		static readonly List<Camera> s_enabled = new List<Camera>();

		public float fieldOfView { get; set; } = 60f;
		public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0.02f);

		public static Camera main
		{
			get
			{
				foreach (Camera cam in s_enabled)
				{
					if (cam.gameObject.tag == "MainCamera")
					{
						return cam;
					}
				}
				return null;
			}
		}

		public static Camera[] allCameras { get { return s_enabled.ToArray(); } }

		void OnEnable() { s_enabled.Add(this); }
		void OnDisable() { s_enabled.Remove(this); }
	}

	public sealed class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
	}

	public class Renderer : Component
	{
		// As in Unity, a renderer always has a material (a blank default one until one is set).
		Material m_material = new Material((Shader)null);
		// True once m_material is this renderer's own copy (or was set through material); a clone makes its own.
		[NonSerialized] bool m_instanced;

		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get { return m_material; }
			set { m_material = value; m_instanced = false; }
		}

		// As in Unity, the first read copies the shared material, so changes stay on this renderer.
		public Material material
		{
			get
			{
				if (!m_instanced && m_material != null)
				{
					Material copy = new Material(m_material);
					copy.name = m_material.name + " (Instance)";
					m_material = copy;
					m_instanced = true;
				}
				return m_material;
			}
			set { m_material = value; m_instanced = true; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_mesh;
		[NonSerialized] bool m_instanced;

		public Mesh sharedMesh
		{
			get { return m_mesh; }
			set { m_mesh = value; m_instanced = false; }
		}

		// As in Unity, the first read copies the shared mesh (or makes an empty one if there is none).
		public Mesh mesh
		{
			get
			{
				if (m_mesh == null)
				{
					m_mesh = new Mesh();
					m_instanced = true;
				}
				else if (!m_instanced)
				{
					Mesh copy = m_mesh.Copy();
					copy.name = m_mesh.name + " Instance";
					m_mesh = copy;
					m_instanced = true;
				}
				return m_mesh;
			}
			set { m_mesh = value; m_instanced = true; }
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	// One submesh only: the stand-in keeps a single triangle list.
	public sealed class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0];
		Vector3[] m_normals = new Vector3[0];
		Vector2[] m_uv = new Vector2[0];
		int[] m_triangles = new int[0];

		public Mesh() { }

		// Reading or writing an array copies it, as in Unity.
		public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])m_normals.Clone(); } set { m_normals = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])m_uv.Clone(); } set { m_uv = (Vector2[])value.Clone(); } }
		public int[] triangles { get { return (int[])m_triangles.Clone(); } set { m_triangles = (int[])value.Clone(); } }
		public int vertexCount { get { return m_vertices.Length; } }

		internal Mesh Copy()
		{
			Mesh copy = new Mesh();
			copy.m_vertices = m_vertices;
			copy.m_normals = m_normals;
			copy.m_uv = m_uv;
			copy.m_triangles = m_triangles;
			return copy;
		}

		// Replaces this mesh's data with the given meshes one after another, each moved by its matrix when
		// useMatrices is set. Normals and uvs missing from some meshes are filled with zeros.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			List<Vector3> verts = new List<Vector3>();
			List<Vector3> norms = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<int> tris = new List<int>();
			bool anyNormals = false;
			bool anyUv = false;

			foreach (CombineInstance item in combine)
			{
				Mesh source = item.mesh;
				if (source == null)
				{
					continue;
				}
				Matrix4x4 m = item.transform;
				int offset = verts.Count;
				int count = source.m_vertices.Length;
				bool hasNormals = source.m_normals.Length == count;
				bool hasUv = source.m_uv.Length == count;
				anyNormals |= hasNormals && count > 0;
				anyUv |= hasUv && count > 0;

				for (int i = 0; i < count; i++)
				{
					verts.Add(useMatrices ? m.MultiplyPoint3x4(source.m_vertices[i]) : source.m_vertices[i]);
					Vector3 n = hasNormals ? source.m_normals[i] : Vector3.zero;
					norms.Add(useMatrices && hasNormals ? m.MultiplyVector(n).normalized : n);
					uvs.Add(hasUv ? source.m_uv[i] : Vector2.zero);
				}
				foreach (int index in source.m_triangles)
				{
					tris.Add(index + offset);
				}
			}

			m_vertices = verts.ToArray();
			m_normals = anyNormals ? norms.ToArray() : new Vector3[0];
			m_uv = anyUv ? uvs.ToArray() : new Vector2[0];
			m_triangles = tris.ToArray();
		}

		// Sending the data to the graphics card: nothing to do without one.
		public void UploadMeshData(bool markNoLongerReadable) { }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Vector4> m_vectors = new Dictionary<string, Vector4>();
		readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> m_scales = new Dictionary<string, Vector2>();

		public Shader shader { get; set; }

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_vectors = new Dictionary<string, Vector4>(source.m_vectors);
			m_floats = new Dictionary<string, float>(source.m_floats);
			m_textures = new Dictionary<string, Texture>(source.m_textures);
			m_colors = new Dictionary<string, Color>(source.m_colors);
			m_offsets = new Dictionary<string, Vector2>(source.m_offsets);
			m_scales = new Dictionary<string, Vector2>(source.m_scales);
		}

		public void SetVector(string name, Vector4 value) { m_vectors[name] = value; }
		public Vector4 GetVector(string name) { Vector4 v; return m_vectors.TryGetValue(name, out v) ? v : new Vector4(0f, 0f, 0f, 0f); }
		public void SetFloat(string name, float value) { m_floats[name] = value; }
		public float GetFloat(string name) { float v; return m_floats.TryGetValue(name, out v) ? v : 0f; }
		public void SetTexture(string name, Texture value) { m_textures[name] = value; }
		public Texture GetTexture(string name) { Texture v; return m_textures.TryGetValue(name, out v) ? v : null; }
		public void SetColor(string name, Color value) { m_colors[name] = value; }
		public Color GetColor(string name) { Color v; return m_colors.TryGetValue(name, out v) ? v : new Color(0f, 0f, 0f, 0f); }
		public void SetTextureOffset(string name, Vector2 value) { m_offsets[name] = value; }
		public Vector2 GetTextureOffset(string name) { Vector2 v; return m_offsets.TryGetValue(name, out v) ? v : Vector2.zero; }
		public void SetTextureScale(string name, Vector2 value) { m_scales[name] = value; }
		public Vector2 GetTextureScale(string name) { Vector2 v; return m_scales.TryGetValue(name, out v) ? v : Vector2.one; }
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		static readonly HashSet<string> s_keywords = new HashSet<string>();
		static readonly Dictionary<string, Vector4> s_vectors = new Dictionary<string, Vector4>();
		static readonly Dictionary<string, float> s_floats = new Dictionary<string, float>();

		Shader() { }

		// Every name is found: the stand-in has no shader files, so a shader is just its name.
		public static Shader Find(string name)
		{
			Shader shader;
			if (!s_shaders.TryGetValue(name, out shader))
			{
				shader = new Shader();
				shader.name = name;
				s_shaders[name] = shader;
			}
			return shader;
		}

		public bool isSupported { get { return true; } }

		public static void EnableKeyword(string keyword) { s_keywords.Add(keyword); }
		public static void DisableKeyword(string keyword) { s_keywords.Remove(keyword); }
		public static bool IsKeywordEnabled(string keyword) { return s_keywords.Contains(keyword); }

		public static void SetGlobalVector(string name, Vector4 value) { s_vectors[name] = value; }
		public static Vector4 GetGlobalVector(string name) { Vector4 v; return s_vectors.TryGetValue(name, out v) ? v : new Vector4(0f, 0f, 0f, 0f); }
		public static void SetGlobalFloat(string name, float value) { s_floats[name] = value; }
		public static float GetGlobalFloat(string name) { float v; return s_floats.TryGetValue(name, out v) ? v : 0f; }
	}

	public static class Graphics
	{
		// Stand-in only: what the last Blit drew with (null material = plain copy) and how many Blits ran.
		public static int BlitCount { get; private set; }
		public static Material LastBlitMaterial { get; private set; }
		public static int LastBlitPass { get; private set; }

		public static void Blit(Texture source, RenderTexture dest) { Blit(source, dest, null, -1); }

		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
		{
			BlitCount++;
			LastBlitMaterial = mat;
			LastBlitPass = pass;
		}
	}

	public static class QualitySettings
	{
		static readonly string[] s_names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int s_level = s_names.Length - 1;

		public static string[] names { get { return (string[])s_names.Clone(); } }

		public static int GetQualityLevel() { return s_level; }
		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			s_level = Math.Max(0, Math.Min(s_names.Length - 1, index));
		}

		// Settable here: in Unity it comes from the player settings.
		public static ColorSpace activeColorSpace { get; set; } = ColorSpace.Gamma;
	}

	// Editor drawing aids: nothing is drawn.
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale) { }
	}
}
