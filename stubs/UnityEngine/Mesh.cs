// Stand-in for the game engine (UnityEngine): meshes and mesh filters, state only (nothing is drawn). Plain, not the engine's code.
namespace UnityEngine
{
	public class Mesh : Object
	{
		private Vector3[] m_avVertices = new Vector3[0];
		private Vector3[] m_avNormals = new Vector3[0];
		private Vector2[] m_avUV = new Vector2[0];
		private Color[] m_aColors = new Color[0];
		private int[] m_anTriangles = new int[0];
		// The mesh filter this mesh is the per-filter copy of (see MeshFilter.mesh).
		internal MeshFilter m_owner;

		// The arrays are copied in and out, as the engine does.
		public Vector3[] vertices { get { return (Vector3[])m_avVertices.Clone(); } set { m_avVertices = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])m_avNormals.Clone(); } set { m_avNormals = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])m_avUV.Clone(); } set { m_avUV = (Vector2[])value.Clone(); } }
		public Color[] colors { get { return (Color[])m_aColors.Clone(); } set { m_aColors = (Color[])value.Clone(); } }

		// Setting the triangles recalculates the bounds, as in the engine.
		public int[] triangles
		{
			get { return (int[])m_anTriangles.Clone(); }
			set { m_anTriangles = (int[])value.Clone(); RecalculateBounds(); }
		}

		public Bounds bounds { get; set; }

		public void Clear()
		{
			m_avVertices = new Vector3[0];
			m_avNormals = new Vector3[0];
			m_avUV = new Vector2[0];
			m_aColors = new Color[0];
			m_anTriangles = new int[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			Bounds b = new Bounds(m_avVertices.Length > 0 ? m_avVertices[0] : Vector3.zero, Vector3.zero);
			foreach (Vector3 v in m_avVertices)
			{
				b.Encapsulate(v);
			}
			bounds = b;
		}

		internal Mesh Copy()
		{
			Mesh mesh = new Mesh();
			mesh.name = name + " Instance";
			mesh.m_avVertices = m_avVertices;
			mesh.m_avNormals = m_avNormals;
			mesh.m_avUV = m_avUV;
			mesh.m_aColors = m_aColors;
			mesh.m_anTriangles = m_anTriangles;
			mesh.bounds = bounds;
			return mesh;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		// The first read gives this filter its own copy of the shared mesh (a new empty mesh if none).
		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null || sharedMesh.m_owner != this)
				{
					sharedMesh = sharedMesh == null ? new Mesh() : sharedMesh.Copy();
					sharedMesh.m_owner = this;
				}
				return sharedMesh;
			}
			set
			{
				sharedMesh = value;
				if (value != null)
				{
					value.m_owner = this;
				}
			}
		}
	}

	public static class Graphics
	{
		// Nothing is rendered.
		public static void DrawMesh(Mesh mesh, Vector3 vPosition, Quaternion qRotation, Material material, int nLayer, Camera camera)
		{
		}
	}
}
