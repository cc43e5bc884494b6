// Stand-in for the game engine (UnityEngine): renderers, state only (nothing is drawn). Plain, not the engine's code.
namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material[] m_aMaterials = new Material[0];

		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get { return m_aMaterials.Length > 0 ? m_aMaterials[0] : null; }
			set
			{
				if (m_aMaterials.Length == 0)
				{
					m_aMaterials = new Material[1];
				}
				m_aMaterials[0] = value;
			}
		}

		// The array is copied in and out, as the engine does.
		public Material[] sharedMaterials
		{
			get { return (Material[])m_aMaterials.Clone(); }
			set { m_aMaterials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		// The first read gives this renderer its own copy of the shared material. The art's material
		// is not here: a renderer without one gets a blank material.
		public Material material
		{
			get
			{
				Material shared = sharedMaterial;
				if (shared == null || shared.m_owner != this)
				{
					Material instance = shared == null ? new Material() : new Material(shared);
					instance.name = (shared == null ? "Default-Material" : shared.name) + " (Instance)";
					instance.m_owner = this;
					sharedMaterial = instance;
				}
				return m_aMaterials[0];
			}
			set
			{
				sharedMaterial = value;
			}
		}

		// World box of the mesh's bounds; with no mesh, a unit box at the position scaled by lossyScale.
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter == null || filter.sharedMesh == null)
				{
					return new Bounds(transform.position, transform.lossyScale);
				}
				Bounds local = filter.sharedMesh.bounds;
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 e = local.extents;
				Vector3 vExtents = new Vector3(
					Mathf.Abs(m[0, 0]) * e.x + Mathf.Abs(m[0, 1]) * e.y + Mathf.Abs(m[0, 2]) * e.z,
					Mathf.Abs(m[1, 0]) * e.x + Mathf.Abs(m[1, 1]) * e.y + Mathf.Abs(m[1, 2]) * e.z,
					Mathf.Abs(m[2, 0]) * e.x + Mathf.Abs(m[2, 1]) * e.y + Mathf.Abs(m[2, 2]) * e.z);
				return new Bounds(m.MultiplyPoint3x4(local.center), vExtents * 2f);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}
}
