// Stand-in for the game engine (UnityEngine): transforms, a hierarchy of local position, rotation and scale. Plain, not the engine's code.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal List<Transform> m_lChildren = new List<Transform>();
		private Vector3 m_vLocalPosition = Vector3.zero;
		private Quaternion m_qLocalRotation = Quaternion.identity;
		private Vector3 m_vLocalScale = Vector3.one;

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return m_vLocalPosition; }
			set { m_vLocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_qLocalRotation; }
			set { m_qLocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_vLocalScale; }
			set { m_vLocalScale = value; }
		}

		public Vector3 position
		{
			get { return m_parent == null ? m_vLocalPosition : m_parent.TransformPoint(m_vLocalPosition); }
			// A NaN or infinite value is stored as given, unlike Unity, which logs an error and
			// keeps the old position.
			set { m_vLocalPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? m_qLocalRotation : m_parent.rotation * m_qLocalRotation; }
			set { m_qLocalRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return m_qLocalRotation.eulerAngles; }
			set { m_qLocalRotation = Quaternion.Euler(value); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 lossyScale
		{
			get { return m_parent == null ? m_vLocalScale : Vector3.Scale(m_parent.lossyScale, m_vLocalScale); }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(m_vLocalPosition, m_qLocalRotation, m_vLocalScale);
				return m_parent == null ? m : m_parent.localToWorldMatrix * m;
			}
		}

		public int childCount { get { return m_lChildren.Count; } }

		// Setting the parent keeps the world position, rotation and (roughly) scale.
		public Transform parent
		{
			get { return m_parent; }
			set
			{
				if (ReferenceEquals(value, m_parent))
				{
					return;
				}
				Vector3 vPos = position;
				Quaternion q = rotation;
				Vector3 vScale = lossyScale;
				bool bWas = m_go.activeInHierarchy;
				SetParentRaw(value);
				position = vPos;
				rotation = q;
				m_vLocalScale = value == null ? vScale : Div(vScale, value.lossyScale);
				if (m_go.activeInHierarchy != bWas && !m_go.m_bTemplate)
				{
					Scene.Activated(m_go, !bWas);
				}
			}
		}

		internal void SetParentRaw(Transform p)
		{
			m_parent?.m_lChildren.Remove(this);
			m_parent = p;
			p?.m_lChildren.Add(this);
		}

		internal Transform Root()
		{
			return m_parent == null ? this : m_parent.Root();
		}

		internal Transform Child(string sName)
		{
			return m_lChildren.Find(t => t.m_go.name == sName);
		}

		private static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		private static Vector3 Div(Vector3 a, Vector3 b)
		{
			return new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z));
		}

		public Vector3 TransformPoint(Vector3 v)
		{
			Vector3 vLocal = m_vLocalPosition + m_qLocalRotation * Vector3.Scale(m_vLocalScale, v);
			return m_parent == null ? vLocal : m_parent.TransformPoint(vLocal);
		}

		public Vector3 InverseTransformPoint(Vector3 v)
		{
			Vector3 vParent = m_parent == null ? v : m_parent.InverseTransformPoint(v);
			return Div(Quaternion.Inverse(m_qLocalRotation) * (vParent - m_vLocalPosition), m_vLocalScale);
		}

		public Vector3 TransformDirection(Vector3 v)
		{
			return rotation * v;
		}

		public Vector3 InverseTransformDirection(Vector3 v)
		{
			return Quaternion.Inverse(rotation) * v;
		}

		public void LookAt(Vector3 vWorldPosition)
		{
			Vector3 vDir = vWorldPosition - position;
			if (vDir.sqrMagnitude > 0f)
			{
				rotation = Quaternion.LookRotation(vDir, Vector3.up);
			}
		}

		// Euler angles in degrees, about the local axes.
		public void Rotate(Vector3 vEulers)
		{
			m_qLocalRotation = m_qLocalRotation * Quaternion.Euler(vEulers);
		}

		public void RotateAround(Vector3 vPoint, Vector3 vAxis, float fAngle)
		{
			Quaternion q = Quaternion.AngleAxis(fAngle, vAxis);
			position = vPoint + q * (position - vPoint);
			rotation = q * rotation;
		}

		public IEnumerator GetEnumerator()
		{
			return m_lChildren.ToArray().GetEnumerator();
		}
	}
}
