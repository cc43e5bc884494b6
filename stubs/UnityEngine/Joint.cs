// Stand-in for the game engine (UnityEngine): joints. Plain, not the engine's code.
namespace UnityEngine
{
	// Every joint holds its body fixed to its connectedBody, in the pose it had when connected (no hinge
	// swing). After a physics step, the force that keeps the body with the connected body (its mass times the
	// acceleration that takes it to the connected body's velocity) breaks the joint past breakForce:
	// OnJointBreak(force) is sent and the joint is removed. Physics keeps the two bodies from colliding.
	public class Joint : Component
	{
		private Rigidbody m_connectedBody;
		private Vector3 m_vHeldPosition;
		private Quaternion m_qHeldRotation = Quaternion.identity;

		public Vector3 anchor { get; set; }
		public Vector3 axis { get; set; } = Vector3.right;
		public float breakForce { get; set; } = Mathf.Infinity;
		public float breakTorque { get; set; } = Mathf.Infinity;

		public Rigidbody connectedBody
		{
			get { return m_connectedBody; }
			set
			{
				m_connectedBody = value;
				if (value != null)
				{
					m_vHeldPosition = value.transform.InverseTransformPoint(transform.position);
					m_qHeldRotation = Quaternion.Inverse(value.transform.rotation) * transform.rotation;
					// The body moves with what it is connected to from the start.
					Rigidbody rb = GetComponent<Rigidbody>();
					if (rb != null)
					{
						rb.velocity = ConnectedVelocity(transform.position);
						rb.angularVelocity = value.angularVelocity;
					}
				}
			}
		}

		// The connected body's velocity at a world point.
		private Vector3 ConnectedVelocity(Vector3 vPoint)
		{
			return m_connectedBody.velocity + Vector3.Cross(m_connectedBody.angularVelocity, vPoint - m_connectedBody.transform.position);
		}

		internal void Hold(float fDeltaTime)
		{
			Rigidbody rb = GetComponent<Rigidbody>();
			if (m_connectedBody == null || rb == null || rb.isKinematic)
			{
				return;
			}
			Transform tConnected = m_connectedBody.transform;
			Vector3 vHeld = tConnected.TransformPoint(m_vHeldPosition);
			Vector3 vVelocity = ConnectedVelocity(vHeld);
			float fForce = rb.mass * (vVelocity - rb.velocity).magnitude / fDeltaTime;
			if (fForce > breakForce)
			{
				SendMessage("OnJointBreak", fForce, SendMessageOptions.DontRequireReceiver);
				Destroy(this);
				return;
			}
			transform.position = vHeld;
			transform.rotation = tConnected.rotation * m_qHeldRotation;
			rb.velocity = vVelocity;
			rb.angularVelocity = m_connectedBody.angularVelocity;
		}
	}

	public class HingeJoint : Joint
	{
		public JointLimits limits { get; set; }
		public JointMotor motor { get; set; }
		public JointSpring spring { get; set; }
		public bool useLimits { get; set; }
		public bool useMotor { get; set; }
		public bool useSpring { get; set; }
	}

	public class ConfigurableJoint : Joint
	{
	}

	public struct JointLimits
	{
	}

	public struct JointMotor
	{
	}

	public struct JointSpring
	{
	}
}
