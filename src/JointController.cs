/*
 * Keeps a jointed physics part either locked in its closed pose (kinematic, no collider,
 * unbreakable) or live and breakable. Awake takes a snapshot of the joint settings, transform and
 * full mass, then scales the mass down while attached. When the joint breaks, the part detaches,
 * regains its full mass, and switches itself off after a timeout. Reset rebuilds a destroyed joint
 * from the snapshot and restores the closed pose. SetObjectActive hides or shows the renderers and
 * locks the joint while hidden.
 */
using UnityEngine;

public class JointController : MonoBehaviour
{
	public bool m_bBreakEnabled;

	/// <summary>
	/// While attached, both the mass and the break force are multiplied by this factor. For
	/// example, a mass of 50 becomes 0.5 and a break force of 60 becomes 0.6.
	/// </summary>
	private const float k_fMassScale = 0.01f;

	public int m_nHealthToEnableBreak = 100;

	public float m_fDisappearTimeout = 10f;

	private FlashController m_flashController;

	private Joint m_joint;

	private HingeJoint m_hingeJoint;

	/// <summary>
	/// Zero means no deactivation is pending. Otherwise it holds the absolute Time.time at which
	/// the object is switched off.
	/// </summary>
	private float m_fDeactivateTimer;

	private bool m_bOriginalBreakEnabled;

	private bool m_bObjectActive = true;

	private float m_fRigidbodyMass = 1f;

	private Transform m_tOriginalParent;

	private Vector3 m_vClosedLocalPos;

	private Quaternion m_qClosedLocalRot;

	private Rigidbody m_connectedRigidbody;

	private Vector3 m_vOriginalAxis;

	private Vector3 m_vOriginalAnchor;

	private float m_fOriginalBreakForce = 60f;

	private float m_fOriginalBreakTorque;

	private bool m_bIsAHinge;

	/// <summary>
	/// The concrete joint type is stored so that Reset can add the same kind of joint back.
	/// </summary>
	private System.Type m_originalJointType;

	private JointMotor m_originalMotor;

	private JointLimits m_originalLimits;

	private JointSpring m_originalSpring;

	private bool m_bOriginalUseMotor;

	private bool m_bOriginalUseLimits;

	private bool m_bOriginalUseSpring;

	private void Awake()
	{
		this.m_flashController = base.GetComponent<FlashController>();
		this.m_joint = base.GetComponent<Joint>();
		// Without a Joint nothing is captured and the mass stays unscaled; EnableBreak then
		// returns at once.
		if (this.m_joint == null)
		{
			return;
		}
		this.m_hingeJoint = base.GetComponent<HingeJoint>();
		this.m_fRigidbodyMass = base.rigidbody.mass;
		this.m_tOriginalParent = base.transform.parent;
		this.m_vClosedLocalPos = base.transform.localPosition;
		this.m_qClosedLocalRot = base.transform.localRotation;
		this.m_connectedRigidbody = this.m_joint.connectedBody;
		this.m_vOriginalAxis = this.m_joint.axis;
		this.m_vOriginalAnchor = this.m_joint.anchor;
		this.m_fOriginalBreakForce = this.m_joint.breakForce;
		this.m_fOriginalBreakTorque = this.m_joint.breakTorque;
		this.m_originalJointType = this.m_joint.GetType();
		if (this.m_hingeJoint != null)
		{
			this.m_bIsAHinge = true;
			this.m_originalMotor = this.m_hingeJoint.motor;
			this.m_originalLimits = this.m_hingeJoint.limits;
			this.m_originalSpring = this.m_hingeJoint.spring;
			this.m_bOriginalUseMotor = this.m_hingeJoint.useMotor;
			this.m_bOriginalUseLimits = this.m_hingeJoint.useLimits;
			this.m_bOriginalUseSpring = this.m_hingeJoint.useSpring;
		}
		// The mass is scaled only after m_fRigidbodyMass has kept the full value, which
		// OnJointBreak and Reset rely on.
		base.rigidbody.mass = this.m_fRigidbodyMass * k_fMassScale;
		// The connected chain is read before EnableBreak(false) can clear connectedBody.
		this.SetIgnoreCollisionWithConnectedColliders(true);
		this.m_bOriginalBreakEnabled = this.m_bBreakEnabled;
		this.EnableBreak(this.m_bBreakEnabled, false);
	}

	private void Update()
	{
		if (this.m_fDeactivateTimer > 0f && Time.time > this.m_fDeactivateTimer)
		{
			base.gameObject.active = false;
		}
	}

	/// <summary>
	/// Unity calls this when the joint exceeds its break limits; EnableBreak also calls it directly
	/// for an immediate break.
	/// </summary>
	private void OnJointBreak(float fBreakForce)
	{
		// This must run before connectedBody is cleared, because
		// SetIgnoreCollisionWithConnectedColliders walks the chain starting from connectedBody.
		this.SetIgnoreCollisionWithConnectedColliders(false);
		this.m_joint.connectedBody = null;
		base.transform.parent = null;
		base.rigidbody.mass = this.m_fRigidbodyMass;
		// For example, breaking at Time.time 30 with the default timeout of 10 sets the timer to
		// 40.
		this.m_fDeactivateTimer = Time.time + this.m_fDisappearTimeout;
		if (this.m_flashController != null)
		{
			this.m_flashController.IsEnabled = false;
		}
	}

	public void EnableBreak(bool bEnableBreak = true, bool bImmediateBreak = false)
	{
		if (this.m_joint == null)
		{
			return;
		}
		this.m_bBreakEnabled = bEnableBreak;
		if (this.m_bBreakEnabled)
		{
			// The break threshold shrinks by the same factor as the mass.
			this.m_joint.breakForce = this.m_fOriginalBreakForce * k_fMassScale;
			if (this.m_hingeJoint != null)
			{
				this.m_hingeJoint.useSpring = false;
			}
			base.collider.enabled = true;
			base.rigidbody.isKinematic = false;
			base.rigidbody.detectCollisions = true;
			// The locked branch clears connectedBody, so the captured body is reattached here.
			this.m_joint.connectedBody = this.m_connectedRigidbody;
			this.SetIgnoreCollisionWithConnectedColliders(true);
			if (bImmediateBreak)
			{
				this.OnJointBreak(0f);
			}
		}
		else
		{
			// Locking snaps the part back to its closed pose, makes it unbreakable with infinite
			// force, and takes it out of physics.
			base.transform.localPosition = this.m_vClosedLocalPos;
			base.transform.localRotation = this.m_qClosedLocalRot;
			this.m_joint.breakForce = float.PositiveInfinity;
			if (this.m_hingeJoint != null)
			{
				this.m_hingeJoint.useSpring = true;
			}
			base.collider.enabled = false;
			base.rigidbody.isKinematic = true;
			base.rigidbody.detectCollisions = false;
			this.m_joint.connectedBody = null;
		}
	}

	public void Reset()
	{
		// The joint is null here after Unity has destroyed the broken Joint component, so it is
		// rebuilt from the Awake snapshot.
		if (this.m_joint == null)
		{
			if (this.m_bIsAHinge)
			{
				this.m_hingeJoint = base.gameObject.AddComponent<HingeJoint>();
				this.m_joint = this.m_hingeJoint;
				this.m_hingeJoint.motor = this.m_originalMotor;
				this.m_hingeJoint.limits = this.m_originalLimits;
				this.m_hingeJoint.spring = this.m_originalSpring;
				this.m_hingeJoint.useMotor = this.m_bOriginalUseMotor;
				this.m_hingeJoint.useLimits = this.m_bOriginalUseLimits;
				this.m_hingeJoint.useSpring = this.m_bOriginalUseSpring;
			}
			else
			{
				this.m_joint = base.gameObject.AddComponent(this.m_originalJointType) as Joint;
			}
			this.m_joint.connectedBody = this.m_connectedRigidbody;
			this.m_joint.axis = this.m_vOriginalAxis;
			this.m_joint.anchor = this.m_vOriginalAnchor;
			this.m_joint.breakForce = this.m_fOriginalBreakForce;
			this.m_joint.breakTorque = this.m_fOriginalBreakTorque;
		}
		base.transform.parent = this.m_tOriginalParent;
		base.transform.localPosition = this.m_vClosedLocalPos;
		base.transform.localRotation = this.m_qClosedLocalRot;
		// OnJointBreak restored the full mass, so the mass is scaled down again.
		base.rigidbody.mass = this.m_fRigidbodyMass * k_fMassScale;
		this.EnableBreak(this.m_bOriginalBreakEnabled, false);
		if (this.m_flashController != null)
		{
			this.m_flashController.IsEnabled = true;
		}
		this.m_fDeactivateTimer = 0f;
		base.gameObject.active = true;
		// This only changes the renderers if the object was marked inactive.
		this.SetObjectActive(true);
	}

	/// <summary>
	/// Starting from this joint's connected body, the loop follows each body's own Joint to its
	/// connected body. It sets collision ignoring between this collider and every collider found
	/// along the way.
	/// </summary>
	private void SetIgnoreCollisionWithConnectedColliders(bool bIgnore)
	{
		Rigidbody connectedBody = this.m_joint.connectedBody;
		while (connectedBody != null)
		{
			GameObject goConnected = connectedBody.gameObject;
			if (goConnected.collider)
			{
				Physics.IgnoreCollision(base.collider, goConnected.collider, bIgnore);
			}
			Joint joint = goConnected.GetComponent<Joint>();
			connectedBody = ((!joint) ? null : joint.connectedBody);
		}
	}

	public void SetObjectActive(bool bActive)
	{
		// An expired disappear timer takes precedence over any requested state.
		if (this.m_fDeactivateTimer > 0f && Time.time > this.m_fDeactivateTimer)
		{
			base.gameObject.active = false;
		}
		else if (this.m_bObjectActive != bActive)
		{
			Renderer[] renderers = base.GetComponentsInChildren<Renderer>();
			foreach (Renderer renderer in renderers)
			{
				renderer.enabled = bActive;
			}
			if (bActive)
			{
				this.EnableBreak(this.m_bBreakEnabled, false);
			}
			else
			{
				// Hiding locks the joint but keeps the remembered break flag, so showing the
				// object again restores it.
				bool bBreakEnabled = this.m_bBreakEnabled;
				this.EnableBreak(false, false);
				this.m_bBreakEnabled = bBreakEnabled;
			}
			this.m_bObjectActive = bActive;
		}
	}
}
