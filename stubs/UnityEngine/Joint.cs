// Stand-in for the game engine (UnityEngine): joints. Plain, not the engine's code.
namespace UnityEngine
{
	// Joints hold the state the code sets and reads; nothing simulates them (no constraint force and
	// no breaking, so OnJointBreak is never sent). Physics only keeps a body and its connectedBody
	// from colliding, as the engine does by default.
	public class Joint : Component
	{
		public Vector3 anchor { get; set; }
		public Vector3 axis { get; set; } = Vector3.right;
		public float breakForce { get; set; } = Mathf.Infinity;
		public float breakTorque { get; set; } = Mathf.Infinity;
		public Rigidbody connectedBody { get; set; }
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
