// Stand-in for the game engine (UnityEngine): rigid bodies, moved by Physics.Simulate. Plain, not the engine's code.
namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2
	}

	[System.Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionY = 4,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64
	}

	public enum RigidbodyInterpolation
	{
		None = 0,
		Interpolate = 1
	}

	// Gravity pulls every non-kinematic body, as the engine's default; the ground's colliders hold
	// it up. The inertia is taken as the mass about every axis (no inertia tensor).
	public class Rigidbody : Component
	{
		private const RigidbodyConstraints k_eFreezeRotation = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
		// The engine's default limit on angular speed, in radians per second.
		private const float k_fMaxAngularVelocity = 7f;
		private static readonly Vector3 k_vGravity = new Vector3(0f, -9.81f, 0f);

		// Accumulated since the last step: m_vAccel/m_vAngularAccel per second, m_vDeltaV/m_vDeltaW at once.
		private Vector3 m_vAccel;
		private Vector3 m_vDeltaV;
		private Vector3 m_vAngularAccel;
		private Vector3 m_vDeltaW;

		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public Vector3 centerOfMass { get; set; }
		public RigidbodyConstraints constraints { get; set; }
		public RigidbodyInterpolation interpolation { get; set; }
		public bool isKinematic { get; set; }
		public bool detectCollisions { get; set; } = true;

		public bool freezeRotation
		{
			get { return (constraints & k_eFreezeRotation) == k_eFreezeRotation; }
			set { constraints = value ? constraints | k_eFreezeRotation : constraints & ~k_eFreezeRotation; }
		}

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		public void MovePosition(Vector3 vPosition)
		{
			transform.position = vPosition;
		}

		public void MoveRotation(Quaternion qRotation)
		{
			transform.rotation = qRotation;
		}

		public bool IsSleeping()
		{
			return false;
		}

		public void AddForce(Vector3 vForce, ForceMode eMode = ForceMode.Force)
		{
			Accumulate(ref m_vAccel, ref m_vDeltaV, vForce, eMode);
		}

		public void AddTorque(Vector3 vTorque, ForceMode eMode = ForceMode.Force)
		{
			Accumulate(ref m_vAngularAccel, ref m_vDeltaW, vTorque, eMode);
		}

		public void AddForceAtPosition(Vector3 vForce, Vector3 vPosition)
		{
			AddForce(vForce);
			AddTorque(Vector3.Cross(vPosition - WorldCenterOfMass(), vForce));
		}

		// The force falls off linearly from the explosion to the body's nearest collider point and
		// is zero beyond the radius; it pushes from the explosion point lowered by fUpwards.
		public void AddExplosionForce(float fForce, Vector3 vExplosion, float fRadius, float fUpwards, ForceMode eMode)
		{
			Vector3 vCenter = WorldCenterOfMass();
			Collider coll = GetComponent<Collider>();
			Vector3 vNearest = coll != null ? Vector3.Min(Vector3.Max(vExplosion, coll.bounds.min), coll.bounds.max) : vCenter;
			float fDistance = (vNearest - vExplosion).magnitude;
			if (fRadius > 0f && fDistance > fRadius)
			{
				return;
			}
			float fScale = fRadius > 0f ? 1f - fDistance / fRadius : 1f;
			AddForce((vCenter - (vExplosion - Vector3.up * fUpwards)).normalized * fForce * fScale, eMode);
		}

		private void Accumulate(ref Vector3 vRate, ref Vector3 vDelta, Vector3 v, ForceMode eMode)
		{
			if (eMode == ForceMode.Force)
			{
				vRate += v / mass;
			}
			else
			{
				vDelta += eMode == ForceMode.Impulse ? v / mass : v;
			}
		}

		private Vector3 WorldCenterOfMass()
		{
			return transform.position + transform.rotation * centerOfMass;
		}

		private Vector3 FreezeMove(Vector3 v)
		{
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0)
			{
				v.y = 0f;
			}
			return v;
		}

		// Integrates one fixed step: forces, drag, constraints, then the pose.
		internal void Step(float fDeltaTime)
		{
			Vector3 vAccel = m_vAccel, vDeltaV = m_vDeltaV, vAngularAccel = m_vAngularAccel, vDeltaW = m_vDeltaW;
			m_vAccel = m_vDeltaV = m_vAngularAccel = m_vDeltaW = Vector3.zero;
			if (isKinematic)
			{
				return;
			}
			Vector3 v = FreezeMove((velocity + (vAccel + k_vGravity) * fDeltaTime + vDeltaV) * Mathf.Clamp01(1f - drag * fDeltaTime));
			Vector3 w = (angularVelocity + vAngularAccel * fDeltaTime + vDeltaW) * Mathf.Clamp01(1f - angularDrag * fDeltaTime);
			if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0)
			{
				w.x = 0f;
			}
			if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0)
			{
				w.y = 0f;
			}
			if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0)
			{
				w.z = 0f;
			}
			if (w.magnitude > k_fMaxAngularVelocity)
			{
				w = w.normalized * k_fMaxAngularVelocity;
			}
			velocity = v;
			angularVelocity = w;

			Transform t = transform;
			float fAngle = w.magnitude * fDeltaTime;
			if (fAngle > 0f)
			{
				// Turns about the centre of mass.
				Vector3 vCenter = WorldCenterOfMass();
				t.rotation = Quaternion.AngleAxis(fAngle * Mathf.Rad2Deg, w.normalized) * t.rotation;
				t.position = vCenter - t.rotation * centerOfMass;
			}
			if (v.sqrMagnitude > 0f)
			{
				t.position = t.position + v * fDeltaTime;
			}
		}

		// A collision's push-out and velocity change, less what the constraints freeze.
		internal void Nudge(Vector3 vMove, Vector3 vDeltaV)
		{
			transform.position = transform.position + FreezeMove(vMove);
			velocity = velocity + FreezeMove(vDeltaV);
		}
	}
}
