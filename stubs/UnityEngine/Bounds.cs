// Stand-in for the game engine (UnityEngine): axis-aligned box. Plain, not the engine's code.
namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's Bounds, this stub defines no == or != operators, so two Bounds can be
	/// compared only through Equals, which here is the default field-by-field struct comparison.
	/// </summary>
	public struct Bounds
	{
		private Vector3 m_vCenter;
		private Vector3 m_vExtents;

		public Bounds(Vector3 vCenter, Vector3 vSize)
		{
			m_vCenter = vCenter;
			m_vExtents = vSize * 0.5f;
		}

		public Vector3 center { get { return m_vCenter; } set { m_vCenter = value; } }
		public Vector3 extents { get { return m_vExtents; } set { m_vExtents = value; } }
		public Vector3 size { get { return m_vExtents * 2f; } set { m_vExtents = value * 0.5f; } }
		public Vector3 min { get { return m_vCenter - m_vExtents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return m_vCenter + m_vExtents; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 vMin, Vector3 vMax)
		{
			m_vExtents = (vMax - vMin) * 0.5f;
			m_vCenter = vMin + m_vExtents;
		}

		public void Encapsulate(Vector3 v)
		{
			SetMinMax(Vector3.Min(min, v), Vector3.Max(max, v));
		}

		public void Encapsulate(Bounds b)
		{
			Encapsulate(b.min);
			Encapsulate(b.max);
		}

		// Touching faces count as intersecting, as in the engine.
		public bool Intersects(Bounds b)
		{
			Vector3 vMin = min, vMax = max, vBMin = b.min, vBMax = b.max;
			return vMin.x <= vBMax.x && vMax.x >= vBMin.x && vMin.y <= vBMax.y && vMax.y >= vBMin.y && vMin.z <= vBMax.z && vMax.z >= vBMin.z;
		}

		public bool Contains(Vector3 v)
		{
			Vector3 vMin = min, vMax = max;
			return v.x >= vMin.x && v.x <= vMax.x && v.y >= vMin.y && v.y <= vMax.y && v.z >= vMin.z && v.z <= vMax.z;
		}

		public override string ToString() { return "Center: " + m_vCenter + ", Extents: " + m_vExtents; }
	}
}
