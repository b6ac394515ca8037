// Stand-in for the Unity engine: renderers, materials, meshes, textures and text meshes as blank art placeholders (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FilterMode { Bilinear }
	public enum TextureWrapMode { Clamp }
	public enum RenderTextureFormat { ARGB32 }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();

		public static Shader Find(string name)
		{
			Shader shader;
			// Any name yields a shader, made on first request, whereas the engine's Shader.Find
			// returns null for a shader it cannot find.
			if (!s_shaders.TryGetValue(name, out shader) || shader == null)
				s_shaders[name] = shader = new Shader { name = name };
			return shader;
		}

		public static int PropertyToID(string name)
		{
			int id;
			if (!s_ids.TryGetValue(name, out id))
				s_ids[name] = id = s_ids.Count + 1;
			return id;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<int, object> m_properties = new Dictionary<int, object>();

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = -1;

		public Material(Shader shader)
		{
			this.shader = shader;
			color = Color.white;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			renderQueue = source.renderQueue;
			foreach (var pair in source.m_properties)
				m_properties[pair.Key] = pair.Value;
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return Get<Texture>(Shader.PropertyToID("_MainTex")); } set { SetTexture("_MainTex", value); } }

		T Get<T>(int id) { object v; return m_properties.TryGetValue(id, out v) && v is T ? (T)v : default(T); }

		public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
		public void SetColor(int id, Color value) { m_properties[id] = value; }
		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
		public Color GetColor(int id) { return Get<Color>(id); }
		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
		public void SetFloat(int id, float value) { m_properties[id] = value; }
		public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
		public void SetTexture(int id, Texture value) { m_properties[id] = value; }
	}

	public class Renderer : Component
	{
		static Material s_default;
		[SerializeField] Material[] m_materials;
		readonly HashSet<Material> m_instances = new HashSet<Material>();

		public bool enabled = true;

		// A renderer starts with one slot holding the engine's shared default material.
		Material[] Slots
		{
			get
			{
				if (m_materials == null)
				{
					if (s_default == null)
						s_default = new Material(Shader.Find("Standard")) { name = "Default-Material" };
					m_materials = new[] { s_default };
				}
				return m_materials;
			}
		}

		Material Instance(int i)
		{
			Material m = Slots[i];
			if (m != null && !m_instances.Contains(m))
			{
				m = new Material(m) { name = m.name + " (Instance)" };
				m_instances.Add(m);
				m_materials[i] = m;
			}
			return m;
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])Slots.Clone(); }
			set { m_materials = (Material[])value.Clone(); }
		}

		public Material material { get { return Slots.Length > 0 ? Instance(0) : null; } }

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < Slots.Length; i++)
					Instance(i);
				return (Material[])m_materials.Clone();
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class Sprite : Object { }

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0];
		Vector3[] m_normals = new Vector3[0];
		Vector2[] m_uv = new Vector2[0];
		Color[] m_colors = new Color[0];
		int[] m_triangles = new int[0];

		public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])m_normals.Clone(); } set { m_normals = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])m_uv.Clone(); } set { m_uv = (Vector2[])value.Clone(); } }
		public Color[] colors { get { return (Color[])m_colors.Clone(); } set { m_colors = (Color[])value.Clone(); } }
		/// <summary>
		/// No index is checked against the vertex count, whereas the engine rejects with an error
		/// triangles that refer to missing vertices.
		/// </summary>
		public int[] triangles { get { return (int[])m_triangles.Clone(); } set { m_triangles = (int[])value.Clone(); } }
		public Bounds bounds { get; set; }

		/// <summary>
		/// Empty here; in the engine this is only a hint for meshes updated often, so skipping it
		/// changes no mesh data.
		/// </summary>
		public void MarkDynamic() { }
		// As the engine documents, reorders the vertices (first use in the triangles first) and remaps the triangles.
		public void Optimize()
		{
			var order = new List<int>();
			var index = new int[m_vertices.Length];
			for (int i = 0; i < index.Length; i++) index[i] = -1;
			foreach (int t in m_triangles) if (index[t] < 0) { index[t] = order.Count; order.Add(t); }
			for (int i = 0; i < index.Length; i++) if (index[i] < 0) { index[i] = order.Count; order.Add(i); }
			Vector3[] vertices = m_vertices, normals = m_normals;
			Vector2[] uv = m_uv;
			Color[] colors = m_colors;
			m_vertices = order.ConvertAll(i => vertices[i]).ToArray();
			if (normals.Length == index.Length) m_normals = order.ConvertAll(i => normals[i]).ToArray();
			if (uv.Length == index.Length) m_uv = order.ConvertAll(i => uv[i]).ToArray();
			if (colors.Length == index.Length) m_colors = order.ConvertAll(i => colors[i]).ToArray();
			for (int i = 0; i < m_triangles.Length; i++) m_triangles[i] = index[m_triangles[i]];
		}

		public void RecalculateNormals()
		{
			var sums = new Vector3[m_vertices.Length];
			for (int i = 0; i + 2 < m_triangles.Length; i += 3)
			{
				int a = m_triangles[i], b = m_triangles[i + 1], c = m_triangles[i + 2];
				Vector3 n = Vector3.Cross(m_vertices[b] - m_vertices[a], m_vertices[c] - m_vertices[a]);
				sums[a] += n;
				sums[b] += n;
				sums[c] += n;
			}
			for (int i = 0; i < sums.Length; i++)
				sums[i] = sums[i].normalized;
			m_normals = sums;
		}

		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0)
			{
				bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 min = m_vertices[0], max = m_vertices[0];
			foreach (Vector3 v in m_vertices)
			{
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}
	}

	public class MeshFilter : Component
	{
		Mesh m_owned;

		public Mesh sharedMesh;

		// Reading mesh gives this filter its own copy of the shared mesh, as the engine does.
		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null || sharedMesh != m_owned)
				{
					Mesh copy = new Mesh();
					if (sharedMesh != null)
					{
						copy.name = sharedMesh.name + " Instance";
						copy.vertices = sharedMesh.vertices;
						copy.normals = sharedMesh.normals;
						copy.uv = sharedMesh.uv;
						copy.colors = sharedMesh.colors;
						copy.triangles = sharedMesh.triangles;
						copy.bounds = sharedMesh.bounds;
					}
					sharedMesh = m_owned = copy;
				}
				return m_owned;
			}
			set { sharedMesh = m_owned = value; }
		}
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class RenderTexture : Texture
	{
		public bool generateMips { get; set; }

		/// <summary>
		/// The depth and format arguments are ignored, and Create allocates nothing, unlike the
		/// engine's render texture.
		/// </summary>
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
		}

		public bool Create() { return true; }
		public void DiscardContents() { }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
	}
}
