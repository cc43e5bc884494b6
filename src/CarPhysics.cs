/*
 * Drives a Unity rigidbody car and tracks its health and damage. Update derives local velocity and
 * speed, regenerates health, runs wheel, skidmark, smoke and body-joint visuals, applies steering
 * and pins the body to road height. FixedUpdate recomputes velocity and then applies speed-squared
 * friction and throttle force. Inputs arrive through SetControls and sit in fields that both loops
 * read. Collision callbacks feed ApplyDamage, which uses DetermineDamage and the invulnerability
 * window, raises HealthChanged and handles death. Awake must run before Start: it caches
 * components, converts mph tuning to m/s, snapshots tuning for later restores and sizes the wheel
 * array that Start fills.
 */
using UnityEngine;

public class CarPhysics : MonoBehaviour
{
    /// <summary>
    /// Per-wheel runtime state built by SetupWheel. Front wheels get the steer flag and rear wheels
    /// the drive flag; only drive wheels lay skidmarks.
    /// </summary>
    [System.Serializable]
    private class Wheel
    {
        public Transform    m_tWheelGraphic = null;
        public Transform    m_tTireGraphic = null;
		public bool         m_bDriveWheel = false;
		public bool         m_bSteerWheel = false;
        /// <summary>
        /// Index of the last skidmark this wheel added, passed back into AddSkidMark. It is reset
        /// to -1 whenever skidding stops or the skidmark surface is lost.
        /// </summary>
        public int          m_nLastSkidmark = -1;
        public Vector3      m_vLastEmitPosition = Vector3.zero;
        public float        m_fLastEmitTime = Time.time;
	}

	/// <summary>
	/// Tuning snapshot taken at the end of Awake. Handbrake recovery, the drag switch in
	/// ApplyFriction and RestoreSettings all read it.
	/// </summary>
	[System.Serializable]
	private class Settings
    {
        public float        m_fRigidbodyDrag;
        public float        m_fRigidbodyAngularDrag;
        public RigidbodyConstraints m_eRigidbodyConstraints;
        public Vector3      m_vFrictionMultiplier;
        public float        m_fMaximumTurn;
        public float        m_fMinimumTurn;
        public float        m_fMinSpeedToTurn;
        public float        m_fMaxSpeedToTurn;
    }

    /// <summary>
    /// Result of DetermineCollisionSide, chosen from the dot product of this car's forward axis
    /// with a direction.
    /// </summary>
    public enum ECollisionSide
    {
        k_eNone = -1,
        k_eFront = 0,
        k_eRear = 1,
        k_eLeftOrRight = 2,
    }

    /// <summary>
    /// Multiplies both the friction force and the throttle force before AddForce, so changing it
    /// rescales both together.
    /// </summary>
    private const float k_fMagicForceScale              = 0.02f;
    /// <summary>
    /// Tolerance for the road-height clamp in Update; the body is only moved when it drifts further
    /// than this from the road height.
    /// </summary>
    private const float k_fHeightEpsilon                = 0.001f;

    private const float k_fRigidBodyAngularDrag         = 10.0f;
    /// <summary>
    /// Drag forced onto the rigidbody by ApplyFriction while speed is below the minimum turning
    /// speed.
    /// </summary>
    private const float k_fRigidBodyStopDrag            = 10.0f;

    private const float k_fThrottleSpeed                = 0.5f;
    private const float k_fWheelTurnSpeed               = 10.0f;
    /// <summary>
    /// Wheel-graphic yaw at full steer input when steering is not angle based; steer input 0.5
    /// gives 22.5 degrees.
    /// </summary>
    private const float k_fWheelMaxAngle                = 45.0f;

    /// <summary>
    /// Halves both forces of the steering force pair in ApplySteering.
    /// </summary>
    private const float k_fFixedSteeringOffset          = 0.5f;

	/// <summary>
	/// Standard mph to m/s factor; the 120 mph default top speed becomes about 53.6 m/s.
	/// </summary>
	private const float	k_fMPH2MPS						= 0.44704f;
	private const float	k_fMPS2MPH						= 2.2369363f;

	/// <summary>
	/// In m/s, since it is compared with m_fSpeed; below it, target traction stays at 1.
	/// </summary>
	private const float k_fTractionMinSpeed             = 15.0f;
    /// <summary>
    /// Traction moves toward its target by at most 1 per second. At a 0.02 s step that is 0.02 per
    /// call.
    /// </summary>
    private const float k_fTractionChangeSpeed          = 1.0f;
    private const float k_fTractionFrictionThreshold    = 0.9f;
    /// <summary>
    /// Sideways friction is multiplied by 5 while traction is above 0.9, which gives full grip.
    /// </summary>
    private const float k_fTractionFrictionScaleX       = 5.0f;
    /// <summary>
    /// Forward friction is scaled by 1 + (1 - traction) * 2, so it reaches 3x at zero traction.
    /// </summary>
    private const float k_fTractionFrictionScaleZ       = 2.0f;

    private const float k_fSkidmarkInterval             = 0.02f;

    private const float k_fCrashSoundDamageThreshold    = 10.0f;       // necessary damage to cause crash sound


    /// <summary>
    /// Damage must exceed this for ApplyDamage to trigger the percussive screen flash.
    /// </summary>
    private const float k_fPercFlashDamageThreshold    = 10.0f;

    /// <summary>
    /// Recoil impulse in ApplyDamage is relative velocity times mass times this factor.
    /// </summary>
    private const float k_fRecoilForceScale             = 0.15f;

    /// <summary>
    /// The front and rear thresholds are compared with the raw dot product; the side threshold is
    /// compared with its absolute value.
    /// </summary>
    private const float k_fDotFrontThreshold            = -0.8f;
    private const float k_fDotRearThreshold             = 0.8f;
    private const float k_fDotSideThreshold             = 0.8f;
    /// <summary>
    /// Damage is halved when DetermineDamage classifies the hit as a rear hit.
    /// </summary>
    private const float k_fRearDamageScale              = 0.5f;

    private const float k_fDriftSkidTime                = 2.0f;

    /// <summary>
    /// Squared 60 m. It is compared with the squared horizontal distance to the camera look point,
    /// so no square root is needed.
    /// </summary>
    private const float k_fLowDetailDistSqr             = 60.0f * 60.0f;

    /// <summary>
    /// In m/s, computed in Awake from m_fTopSpeedMPH and later swapped by super cop, consumables
    /// and OverrideTopSpeed.
    /// </summary>
    [System.NonSerialized]
    public float                m_fTopSpeed = 0.0f;
    [System.NonSerialized]
    public float                m_fReverseSpeed = 0.0f;
    [System.NonSerialized]
    public float                m_fMinSpeedToTurn = 0.0f;
    [System.NonSerialized]
    public float                m_fMaxSpeedToTurn = 0.0f;

    /// <summary>
    /// Brake-light material whose _Intensity SetControls sets from the magnitude of negative
    /// throttle.
    /// </summary>
    public Material             m_brakeLights = null;

    /// <summary>
    /// Per-axis scalars on squared local velocity (x sideways, y vertical, z forward). The
    /// handbrake temporarily lowers x.
    /// </summary>
    public Vector3              m_vFrictionMultiplier = new Vector3(2.0f, 5.0f, 1.0f);

    /// <summary>
    /// When set, its localPosition becomes the rigidbody center of mass in Start and again after
    /// each steering force pair.
    /// </summary>
    public Transform            m_tCenterOfMass = null;
    /// <summary>
    /// ApplySteering reads elements 0 and 1 of both arrays, so each needs at least two wheels.
    /// </summary>
    public Transform[]          m_tFrontWheels = null;
    public Transform[]          m_tRearWheels = null;

    public float                m_fTopSpeedMPH					= 120.0f;
    /// <summary>
    /// Seconds to reach top speed. Each physics step's target speed change is capped at throttle *
    /// top speed / this value.
    /// </summary>
    public float                m_fTopSpeedAccelTime			= 2.0f;
    public float				m_fReverseSpeedMPH				= 100.0f;

	public float                m_fMinSpeedToTurnMPH			= 5.0f;
	public float                m_fMaxSpeedToTurnMPH			= 50.0f;

	/// <summary>
	/// Turn rates fed into EvaluateSpeedToTurn. With both defaults at 90, the curve is flat except
	/// at low speed without throttle.
	/// </summary>
	public float                m_fMaximumTurn                  = 90.0f;
    public float                m_fMinimumTurn                  = 90.0f;

    /// <summary>
    /// When true, steer input is treated as a desired yaw in degrees instead of a -1..1 fraction.
    /// </summary>
    public bool                 m_bAngleBasedSteering           = false;
    public bool                 m_bProportionalSteering         = false;
    public float                m_fProportionalSteeringScale    = 3.0f;
    /// <summary>
    /// Proportional turn speed clamps |steer| into this range before multiplying it by the scale.
    /// </summary>
    public float                m_fProportionalSteeringMinAngle = 45.0f;
    public float                m_fProportionalSteeringMaxAngle = 90.0f;

    /// <summary>
    /// Velocity in the car's local frame, recomputed in both Update and FixedUpdate and zeroed
    /// while the body sleeps.
    /// </summary>
    public Vector3              m_vRelativeVelocity = Vector3.zero;
    public float                m_fSpeed = 0.0f;                // MPS

    public Vector3              m_vRelativeVelocityMPH = Vector3.zero;
    public float                m_fSpeedMPH = 0.0f;             // in case people care

    /// <summary>
    /// Sideways speed in m/s above which drive wheels lay skidmarks, even without the handbrake.
    /// </summary>
    public float                m_fSkidTolerance                = 5.0f;

    /// <summary>
    /// Recharge starts below the min value, stops at the max value, waits out the time (in seconds)
    /// after the last damage, and adds the speed in health per second.
    /// </summary>
    public float                m_fHealthRechargeMin            = 0.0f;
    public float                m_fHealthRechargeMax            = 0.0f;
    public float                m_fHealthRechargeTime           = 5.0f;
    public float                m_fHealthRechargeSpeed          = 10.0f;


    public float                m_fDamageTaken = 0.5f;
    public float                m_fDamageDealt = 1.0f;
	[System.NonSerialized]
	public float				m_fCollisionMultipiler = 1.0f;
	public float                m_fExtraDamageTaken = 0.25f;
    public float                m_fExtraDamageDealt = 2.0f;
    public float                m_fExtraTopSpeedMPH = 180.0f;
    public float                m_fSceneryDamageTaken = 0.0f;

    public float                m_fRacingTyresDepleteRate       = 1.0f;      

    [System.NonSerialized]
    public bool                 m_bImmortal = false;
    [System.NonSerialized]
    public bool                 m_bUpdateVFX = true;

    private Transform           m_transform = null;
    private Rigidbody           m_rigidbody = null;
    private CarSound            m_carSound = null;
    private CarVFX              m_carVFX = null;
    private HealthBar           m_healthBar = null;
    private Settings            m_settingsBackup = null;

    /// <summary>
    /// Set each frame when the car is over 60 m from the camera look point; it hides joint objects,
    /// skips wheel-graphic updates and suppresses skid smoke.
    /// </summary>
    private bool                m_bLowDetailUpdate = false;

    private Wheel[]             m_wheels = null;
    /// <summary>
    /// Overwritten by each wheel set up with a child, so the last such wheel's tire size wins; 0.4
    /// stays if none has one.
    /// </summary>
    private float               m_fWheelRadius = 0.4f;

    private Vector3             m_vLocalSteeringColumn = Vector3.zero;

    private bool                m_bCanSteer = true;
    private bool                m_bCanDrive = true;

    private float               m_fThrottle = 0.0f;
    private float               m_fSteer = 0.0f;
    private bool                m_bHandbrake = false;

    private float               m_fTurnSpeed = 0.0f;
    /// <summary>
    /// Grip between 0 and 1. It is rate-limited in ApplyFriction and applied squared to throttle
    /// force.
    /// </summary>
    private float               m_fTraction = 1.0f;

    /// <summary>
    /// Press time, friction factors and the ramp timer of the handbrake; the x factor halves
    /// sideways friction while the handbrake is held.
    /// </summary>
    private float               m_fHandbrakeTime = 0.0f;
    private float               m_fHandbrakeXFrictionFactor = 0.5f;
    private float               m_fHandbrakeZFrictionFactor = 1.0f;
    private float               m_fHandbrakeTimer = 1.0f;
    /// <summary>
    /// Skidmark surface adopted from trigger contacts; null means no marks are drawn.
    /// </summary>
    private Skidmarks           m_skidmarks = null;

    /// <summary>
    /// Health from 0 to 100; the health bar receives it scaled to 0..1.
    /// </summary>
    private float               m_fHealth = 100.0f;
    private bool                m_bHealthRecharge = false;
    private float               m_fLastDamageTime = 0.0f;

    private JointController[]   m_jointControllers = null;
    private FlashController[]   m_flashControllers = null;

    /// <summary>
    /// Time.time at which invulnerability ends, and the one object it applies to (null means every
    /// object).
    /// </summary>
    private float               m_fInvulnerableTimer = 0.0f;
    private GameObject          m_oInvulnerableAgainstObject = null;

    /// <summary>
    /// Body joint, its original connected body and its original local position. UpdateVFX and Halt
    /// detach and reattach the joint using these.
    /// </summary>
    private ConfigurableJoint   m_bodyConfigJoint = null;
    private Rigidbody           m_bodyConfigJointConnectedRigidbody = null;
    private Vector3             m_vBodyJointOrigin = new Vector3();

	private bool				m_bUseConsumables = false;
	/// <summary>
	/// Values restored by DeactivateSuperCop and by clearing UseConsumables; OverrideTopSpeed
	/// rewrites the stored top speed.
	/// </summary>
	private float               m_fOrgDamageTaken;
	private float               m_fOrgDamageDealt;
    private float               m_fOrgTopSpeed;
    private float               m_fExtraTopSpeed;

	/// <summary>
	/// While true, ApplyDamage only plays a bump sound and skips all damage, recoil and effects.
	/// </summary>
	private 						bool	m_bIsSuperCop;
	/// <summary>
	/// Object set by SetInstaramObject. Any collision callback that sees it clears it;
	/// OnCollisionStay first turns an ongoing contact into a fresh hit.
	/// </summary>
	private GameObject 				m_InstaramTakedownObject;

	//---------------------------------------------------------------------

	private void Awake()
	{
		m_transform = transform;
        m_rigidbody = rigidbody;

        m_carSound = GetComponent<CarSound>();
        m_carVFX = GetComponent<CarVFX>();
        m_healthBar = GetComponent<HealthBar>();
        m_jointControllers = GetComponentsInChildren<JointController>();

        m_flashControllers = GetComponentsInChildren<FlashController>();

        m_bodyConfigJoint = GetComponentInChildren<ConfigurableJoint>();
        if (m_bodyConfigJoint)
        {
            m_bodyConfigJointConnectedRigidbody = m_bodyConfigJoint.connectedBody;
            m_vBodyJointOrigin = m_bodyConfigJoint.transform.localPosition;
        }

        m_vLocalSteeringColumn = Vector3.zero;

        // Sized here from both arrays but filled in Start, so both arrays must be assigned before
        // Awake.
        m_wheels = new Wheel[m_tFrontWheels.Length + m_tRearWheels.Length];

        m_rigidbody.angularDrag = k_fRigidBodyAngularDrag;
        // Freezes pitch, roll and vertical position. These values are captured in the backup
        // below, so RestoreSettings returns to them.
        m_rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ| RigidbodyConstraints.FreezePositionY;
		m_rigidbody.interpolation = RigidbodyInterpolation.None;
        
        // On platform power index 0, interpolation is enabled and freezeRotation freezes all three
        // rotation axes.
        if (GameManager.Get.PlatformPowerIndex == 0)
        {
			m_rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
            m_rigidbody.freezeRotation = true;
        }

        // All speed tuning is authored in mph and used in m/s; for example, the 50 mph default
        // max-speed-to-turn becomes about 22.4 m/s.
        m_fTopSpeed = Convert_Miles_Per_Hour_To_Meters_Per_Second(m_fTopSpeedMPH);
        m_fReverseSpeed = Convert_Miles_Per_Hour_To_Meters_Per_Second(m_fReverseSpeedMPH);
		m_fMinSpeedToTurn = Convert_Miles_Per_Hour_To_Meters_Per_Second(m_fMinSpeedToTurnMPH);
		m_fMaxSpeedToTurn = Convert_Miles_Per_Hour_To_Meters_Per_Second(m_fMaxSpeedToTurnMPH);

        m_fExtraTopSpeed = Convert_Miles_Per_Hour_To_Meters_Per_Second(m_fExtraTopSpeedMPH);


		// The backup is taken after drag and constraints are configured above, so it records those
		// values, not the prefab's.
		m_settingsBackup = new Settings();
        m_settingsBackup.m_fRigidbodyDrag = m_rigidbody.drag;
        m_settingsBackup.m_fRigidbodyAngularDrag = m_rigidbody.angularDrag;
        m_settingsBackup.m_eRigidbodyConstraints = m_rigidbody.constraints;
        m_settingsBackup.m_vFrictionMultiplier = m_vFrictionMultiplier;
        m_settingsBackup.m_fMaximumTurn = m_fMaximumTurn;
        m_settingsBackup.m_fMinimumTurn = m_fMinimumTurn;
        m_settingsBackup.m_fMinSpeedToTurn = m_fMinSpeedToTurn;
        m_settingsBackup.m_fMaxSpeedToTurn = m_fMaxSpeedToTurn;

		// Originals restored when super cop or consumables end.
		m_fOrgDamageTaken = m_fDamageTaken;
		m_fOrgDamageDealt = m_fDamageDealt;
        m_fOrgTopSpeed = m_fTopSpeed;
    }

	private void Start()
	{
        // Wheels first, then center of mass; both read inspector references filled before Start.
        SetupAllWheels();
        SetupCenterOfMass();
	}

	//---------------------------------------------------------------------

    private void SetupAllWheels()
    {
        // Front wheels fill the first slots and rear wheels follow, in array order.
        int nIndex = 0;

        foreach (Transform tWheelTransform in m_tFrontWheels)
        {
            m_wheels[nIndex] = SetupWheel(tWheelTransform, true);
            nIndex++;
        }

        foreach (Transform tWheelTransform in m_tRearWheels)
        {
            m_wheels[nIndex] = SetupWheel(tWheelTransform, false);
            nIndex++;
        }
    }

    private Wheel SetupWheel(Transform tWheelTransform, bool bIsFrontWheel)
    {
        Wheel wheel = new Wheel();

        wheel.m_tWheelGraphic = tWheelTransform;

        // For now, set tire to half of width / height of wheel (assuming first child is graphic)
        if (tWheelTransform.childCount > 0)
        {
            // GetComponentsInChildren includes the wheel transform itself at index 0, so index 1
            // is its first descendant. Radius is half the renderer bounds height; a 0.7 m tall
            // tire gives 0.35 m.
            wheel.m_tTireGraphic = tWheelTransform.GetComponentsInChildren<Transform>()[1];
            m_fWheelRadius = wheel.m_tTireGraphic.renderer.bounds.size.y / 2.0f;
        }
        else
        {
            Debug.Log(name + " has its wheels set up incorrectly : " + tWheelTransform.name + " has no child graphical wheel object.");
        }


        // Front wheels only steer and rear wheels only drive; nothing marks a wheel as both.
        if (bIsFrontWheel)
        {
            wheel.m_bSteerWheel = true;
        }
        else
        {
            wheel.m_bDriveWheel = true;
        }

        return wheel;
    }

    private void SetupCenterOfMass()
    {
        if (m_tCenterOfMass != null)
        {
            // localPosition is relative to the marker's parent, so it matches the rigidbody's
            // local frame when the marker is a direct child of the car.
            m_rigidbody.centerOfMass = m_tCenterOfMass.localPosition;
        }
    }

    //---------------------------------------------------------------------

	private void Update()
	{
        // Nothing runs while paused, including health recharge and the road-height clamp.
        if (Time.timeScale == 0.0f)
        {
            return;
        }

		Vector3	vCameraLookAt = LevelManager.Get.GetCameraLookPoint();

		Vector3	vDistance = m_transform.position - vCameraLookAt;

        // To increase performance, any added behaviour that is not crucial gameplay wise should go in here when doing low detail updates
		vDistance.y = 0.0f;
        float fDistSqr = vDistance.sqrMagnitude;
		// A car 70 m away gives 4900 > 3600, so it switches to low-detail updates.
		m_bLowDetailUpdate = fDistSqr > k_fLowDetailDistSqr ? true : false;

        // Recomputed here as well as in FixedUpdate, so visuals and steering use the velocity of
        // this frame.
        m_vRelativeVelocity = m_transform.InverseTransformDirection(m_rigidbody.velocity);
        if (m_rigidbody.IsSleeping())
        {
            m_vRelativeVelocity = Vector3.zero;
        }
        m_fSpeed = m_vRelativeVelocity.magnitude;
        m_vRelativeVelocityMPH = m_vRelativeVelocity * k_fMPS2MPH;
        m_fSpeedMPH = m_fSpeed * k_fMPS2MPH;

        UpdateHealthRecharge();

		// Dead cars lose drive and steer here; they stay off until CanDrive and CanSteer are set
		// again.
		if (m_fHealth <= 0)
		{
			m_bCanDrive = m_bCanSteer = false;
		}

        if (m_carVFX)
        {
			m_carVFX.SetTargetMarkerActive(LevelManager.Get.IsHUDWanted() && (int)m_fHealth > 0);
        }

        // Visuals and steering run every frame, after health has been updated.
        UpdateVFX();
        ApplySteering();

        // Clamp the Y position for consistency
        if (Mathf.Abs(m_rigidbody.position.y - LevelManager.GetRoadHeight()) > k_fHeightEpsilon)
        {
            m_rigidbody.MovePosition(new Vector3(m_rigidbody.position.x, LevelManager.GetRoadHeight(), m_rigidbody.position.z));
        }
	}

    public void FixedUpdate()
    {
        // Physics forces also pause while a cutscene controls this car.
        if (Time.timeScale == 0.0f 
			|| LevelManager.Get.IsCutsceneControlling(gameObject))
        {
            return;
        }

        m_vRelativeVelocity = m_transform.InverseTransformDirection(m_rigidbody.velocity);
        if (m_rigidbody.IsSleeping())
        {
            m_vRelativeVelocity = Vector3.zero;
        }
        m_fSpeed = m_vRelativeVelocity.magnitude;
        m_vRelativeVelocityMPH = m_vRelativeVelocity * k_fMPS2MPH;
        m_fSpeedMPH = m_fSpeed * k_fMPS2MPH;

        // Friction runs first, so the traction it updates this step scales this step's throttle.
        ApplyFriction();
        ApplyThrottle();
    }

    //---------------------------------------------------------------------

    private void UpdateHealthRecharge()
    {
		// The int cast makes health below 1 count as dead, so it never recharges.
		if ((int)m_fHealth == 0)
		{
			return;
		}

        if (Time.timeScale == 0.0f 
			|| LevelManager.Get.IsCutsceneControlling(gameObject))
        {
            return;
        }

        // Recharge only starts below the min value after a quiet period; with min 30 and time 5, a
        // car at 20 health last hit 6 seconds ago starts charging.
        if (m_fHealth < m_fHealthRechargeMin && Time.time - m_fLastDamageTime > m_fHealthRechargeTime)
        {
            m_bHealthRecharge = true;
        }

        if (m_bHealthRecharge)
        {
            // Health rises at the recharge speed per second and stops at whichever cap it reaches
            // first: the recharge max or the level's player start health.
            m_fHealth += m_fHealthRechargeSpeed * Time.deltaTime;
            if (m_fHealth >= m_fHealthRechargeMax)
            {
                m_fHealth = m_fHealthRechargeMax;
                m_bHealthRecharge = false;
            }
            if (m_fHealth >= LevelManager.Get.m_nPlayerStartHealth)
            {
                m_fHealth = LevelManager.Get.m_nPlayerStartHealth;
                m_bHealthRecharge = false;
            }

            if (HealthChanged != null)
            {
                HealthChanged(m_fHealth);
            }
            if (m_healthBar != null)
            {
                m_healthBar.Health = m_fHealth * 0.01f;
            }

            // Damage taken after charging began cancels the charge until another full quiet period
            // passes.
            if (Time.time - m_fLastDamageTime < m_fHealthRechargeTime)
            {
                m_bHealthRecharge = false;
            }
        }
    }

    private void UpdateVFX()
    {
		// Everything below, including wheel graphics and skidmarks, freezes when this flag is off.
		if (!m_bUpdateVFX)
		{
			return;
		}
		
		if (m_carVFX)
		{
			m_carVFX.EmitEngineSmoke(m_fHealth, m_fSpeed);
			// Fire shows whenever health is below the recharge max value.
			if (m_fHealth < m_fHealthRechargeMax)
			{
				m_carVFX.SetFireActive(true);
			}
			else
			{
				m_carVFX.SetFireActive(false);
			}
		}

		for (int i = 0; i < m_jointControllers.Length; i++)
        {
            // Each joint is switched to breakable once health drops to its threshold; on platform
            // index 0, non-player joints are forced to break.
            if (!m_jointControllers[i].m_bBreakEnabled && (int)m_fHealth <= m_jointControllers[i].m_nHealthToEnableBreak)
            {
                bool bForceBreak = (GameManager.Get.PlatformPowerIndex == 0 && !LevelManager.Get.IsAPlayer(gameObject));
                m_jointControllers[i].EnableBreak(true, bForceBreak);
            }

            m_jointControllers[i].SetObjectActive(!m_bLowDetailUpdate);
        }

        // During a cutscene the body is made kinematic, detached and eased back to its rest pose;
        // afterwards it is reattached to its original body.
        if (m_bodyConfigJoint != null)
        {
            if (LevelManager.Get.IsCutsceneControlling(gameObject))
            {
                if (!m_bodyConfigJoint.rigidbody.isKinematic)
                {
                    m_bodyConfigJoint.rigidbody.isKinematic = true;
                }
                if (m_bodyConfigJoint.connectedBody != null)
                {
                    m_bodyConfigJoint.connectedBody = null;
                }

                // Interpolate to identity
                float   fStopDist = 1.0f * Time.deltaTime;
                Vector3 vDistance = m_vBodyJointOrigin - m_bodyConfigJoint.transform.localPosition;
                float   fDist = vDistance.magnitude;
                if (fDist > fStopDist)
                {
                    vDistance = vDistance / fDist * fStopDist;
                }
                m_bodyConfigJoint.transform.localPosition += vDistance;

                float fAngle = Quaternion.Angle(m_bodyConfigJoint.transform.localRotation, Quaternion.identity);
                float fMaxRotateAmount = 90.0f * Time.deltaTime;
                // Rotates at up to 90 degrees per second. 30 degrees off at 0.02 s gives a slerp
                // fraction of 0.06, which is 1.8 degrees. At 0 degrees the division gives infinity
                // and Min picks 1.
                float fRotateAmount = Mathf.Min(fMaxRotateAmount / fAngle, 1.0f);
                m_bodyConfigJoint.transform.localRotation = Quaternion.Slerp(m_bodyConfigJoint.transform.localRotation, Quaternion.identity, fRotateAmount);
            }
            else
            {
                if (m_bodyConfigJoint.rigidbody.isKinematic)
                {
                    m_bodyConfigJoint.rigidbody.isKinematic = false;
                }
                if (m_bodyConfigJoint.connectedBody != m_bodyConfigJointConnectedRigidbody)
                {
                    m_bodyConfigJoint.connectedBody = m_bodyConfigJointConnectedRigidbody;
                }
            }

        }

        // Cancel any skidmarks if the Skidmarks object being used have been disabled.
        if (m_skidmarks && !m_skidmarks.collider.enabled)
        {
            m_skidmarks = null;
            for (int i = 0; i < m_wheels.Length; i++)
            {
                m_wheels[i].m_nLastSkidmark = -1;
            }
        }

        // Rotate the wheels
        for (int i = 0; i < m_wheels.Length; i++)
        {
            if (m_wheels[i] == null)
            {
                continue;
            }

            // Update those skidmarks mister!
            if (m_wheels[i].m_bDriveWheel && m_skidmarks)
            {
                // Skidding is judged from sideways local speed only.
                float fSkidSpeed = Mathf.Abs(m_vRelativeVelocity.x);
                if (fSkidSpeed > m_fSkidTolerance || m_bHandbrake)
                {
                    Vector3 vSkidMarkPosition = m_wheels[i].m_tWheelGraphic.position - Vector3.up * m_fWheelRadius;
                    vSkidMarkPosition.y = LevelManager.GetRoadHeight();
                    int nPrevSkidmark = m_wheels[i].m_nLastSkidmark;
                    // The previous index lets AddSkidMark continue the same strip; the returned
                    // index is stored for the next frame.
                    m_wheels[i].m_nLastSkidmark = m_skidmarks.AddSkidMark(vSkidMarkPosition, Vector3.up, 1.0f, m_wheels[i].m_nLastSkidmark);

                    if (m_carSound)
                    {
                        // Skid volume is sideways speed times 0.1, clamped; 7 m/s gives 0.7.
                        m_carSound.Skid(true, Mathf.Clamp01(fSkidSpeed * 0.1f));
                    }

                    // Smoke is emitted only when a new mark index came back, and never in low
                    // detail.
                    if (!m_bLowDetailUpdate && m_carVFX && m_wheels[i].m_nLastSkidmark != nPrevSkidmark)
                    {
                        m_carVFX.EmitSkidSmoke(vSkidMarkPosition, fSkidSpeed);
                        m_wheels[i].m_vLastEmitPosition = vSkidMarkPosition;
                        m_wheels[i].m_fLastEmitTime = Time.time;
                    }
                }
                else
                {
                    // Breaking the chain makes the next skid start a new strip.
                    m_wheels[i].m_nLastSkidmark = -1;
                    if (m_carSound)
                    {
                        m_carSound.Skid(false, 1.0f);
                    }
                }
            }

            if (!m_bLowDetailUpdate)
            {
                // Steering yaw goes on the wheel's parent, so the wheel's own spin below stays
                // independent of it.
                if (m_wheels[i].m_bSteerWheel && m_bCanSteer)
                {
                    // Use angular steering for wheels
                    Vector3 vNewWheelAngles = m_wheels[i].m_tWheelGraphic.parent.localEulerAngles;
                    if (m_bAngleBasedSteering)
                    {
                        // In angle mode, steer is degrees clamped to plus or minus 45.
                        vNewWheelAngles.y = Mathf.Clamp(m_fSteer, -45.0f, k_fWheelMaxAngle);
                    }
                    else
                    {
                        vNewWheelAngles.y = m_fSteer * k_fWheelMaxAngle;
                    }
                    m_wheels[i].m_tWheelGraphic.parent.localEulerAngles = vNewWheelAngles;

                    if (m_wheels[i].m_tTireGraphic)
                    {
                        // Spin rate is forward speed over radius in radians per second, converted
                        // to degrees for this frame; 10 m/s on a 0.4 m wheel is about 1432 degrees
                        // per second.
                        m_wheels[i].m_tTireGraphic.Rotate(Vector3.right * (m_vRelativeVelocity.z / m_fWheelRadius) * Time.deltaTime * Mathf.Rad2Deg);
                    }
                }
                else if (!m_bHandbrake && m_wheels[i].m_bDriveWheel && m_wheels[i].m_tTireGraphic)
                {
                    m_wheels[i].m_tTireGraphic.Rotate(Vector3.right * (m_vRelativeVelocity.z / m_fWheelRadius) * Time.deltaTime * Mathf.Rad2Deg);
                }
            }
        }
    }

    private void ApplyFriction()
    {
        // Create new frictional acceleration vector using velocity squared and friction scalars
        Vector3 vFriction = new Vector3(	m_vRelativeVelocity.x * m_vRelativeVelocity.x * m_vFrictionMultiplier.x, 
                                            m_vRelativeVelocity.y * m_vRelativeVelocity.y * m_vFrictionMultiplier.y, 
                                            m_vRelativeVelocity.z * m_vRelativeVelocity.z * m_vFrictionMultiplier.z);

        // flip the frictional values if the velocity is positive (cuz velocity squared sucks)
        if (m_vRelativeVelocity.x > 0.0f)
            vFriction.x = -vFriction.x;

        if (m_vRelativeVelocity.y > 0.0f)
            vFriction.y = -vFriction.y;

        if (m_vRelativeVelocity.z > 0.0f)
            vFriction.z = -vFriction.z;

        // Figure out if we're skidding, thus causing loss of traction
        float fTargetTraction = 1.0f;
        if (m_fSpeed > k_fTractionMinSpeed)
        {
            fTargetTraction = Mathf.Clamp01(Mathf.Abs(m_vRelativeVelocity.z) / m_fSpeed);
        }
        
        float fChange = Mathf.Clamp(fTargetTraction - m_fTraction, -k_fTractionChangeSpeed * Time.deltaTime, k_fTractionChangeSpeed * Time.deltaTime);
        m_fTraction += fChange;

        vFriction.x *= (m_fTraction > k_fTractionFrictionThreshold) ? k_fTractionFrictionScaleX : 1.0f;
        vFriction.z *= 1.0f + (1.0f - m_fTraction) * k_fTractionFrictionScaleZ;



        // If the speed is too slow, then cause the drag to behave like rolling friction to bring the car to a slow stop
        // NOTE: can't turn if friction is 0.0f
        if (m_fSpeed < m_fMinSpeedToTurn)
        {
            if (m_rigidbody.drag != k_fRigidBodyStopDrag)
                m_rigidbody.drag = k_fRigidBodyStopDrag;
        }
        else
        {
            if (m_rigidbody.drag != m_settingsBackup.m_fRigidbodyDrag)
                m_rigidbody.drag = m_settingsBackup.m_fRigidbodyDrag;
        }

        // Apply friction to the car
        m_rigidbody.AddForce(m_transform.TransformDirection(vFriction) * m_rigidbody.mass * k_fMagicForceScale);
    }

    private void ApplyThrottle()
    {
        // Does nothing without drive permission or with zero throttle.
        if (m_bCanDrive && m_fThrottle != 0.0f)
        {
            float fForce = 0.0f;

            if (m_fThrottle > 0.0f)
            {
                // The change is capped by the accel rate and by the remaining gap to throttle *
                // top speed (floored at 0). Top 53.6, accel time 2, full throttle at 50 m/s gives
                // min(26.8, 3.6) = 3.6.
                float fMaxChange = Mathf.Max(m_fThrottle * m_fTopSpeed - m_vRelativeVelocity.z, 0.0f);
                float fForwardSpeed = Mathf.Min(m_fThrottle * m_fTopSpeed / m_fTopSpeedAccelTime, fMaxChange);

                // The change is squared, so force shrinks sharply near the target speed; drag is
                // added into the factor so the push overcomes it.
                fForce = fForwardSpeed * Mathf.Abs(fForwardSpeed) * (1.0f + m_rigidbody.drag) * m_rigidbody.mass;
            }
            else
            {
                // Here both values are negative and Max picks the smaller push; the target is
                // throttle times reverse speed, while the rate term uses m_fTopSpeed.
                float fMaxChange = Mathf.Min(m_fThrottle * m_fReverseSpeed - m_vRelativeVelocity.z, 0.0f);
                float fReverseSpeed = Mathf.Max(m_fThrottle * m_fTopSpeed / m_fTopSpeedAccelTime, fMaxChange);

                // Multiplying by the absolute value squares the magnitude but keeps the sign, so
                // the force points backward.
                fForce = fReverseSpeed * Mathf.Abs(fReverseSpeed) * (1.0f + m_rigidbody.drag) * m_rigidbody.mass;
            }

            // Traction 0.5 leaves a quarter of the force.
            fForce *= m_fTraction * m_fTraction;

            m_rigidbody.AddForce(m_transform.forward * fForce * k_fMagicForceScale);
        }
    }

    public void ApplySteering()
    {
        if (m_bCanSteer && m_fSteer != 0.0f)
        {
            // Axle midpoints come from the first two wheels of each array.
            Vector3 vFrontAxlePos = (m_tFrontWheels[0].position + m_tFrontWheels[1].position) * 0.5f;
            Vector3 vRearAxlePos = (m_tRearWheels[0].position + m_tRearWheels[1].position) * 0.5f;

            if (m_bAngleBasedSteering)
            {
                float fDesiredAngle = m_fSteer;

                if (m_bProportionalSteering)
                {
                    // An angle of 60 with the defaults gives 60 * 3 = 180 degrees per second; an
                    // angle of 10 is raised to 45, giving 135.
                    m_fTurnSpeed = Mathf.Clamp(Mathf.Abs(fDesiredAngle), m_fProportionalSteeringMinAngle, m_fProportionalSteeringMaxAngle) * m_fProportionalSteeringScale;
                }
                else
                {
                    m_fTurnSpeed = EvaluateSpeedToTurn(m_fSpeed);
                }

                // The turn direction is flipped while throttle is negative.
                if (m_fThrottle < 0)
                {
                    m_fTurnSpeed = -m_fTurnSpeed;
                }

                float fAmountToRotate = m_fTurnSpeed * Time.deltaTime;

                // The yaw change per frame is limited to turn speed times delta time; 90 degrees
                // per second at 0.02 s allows 1.8 degrees.
                m_rigidbody.MoveRotation(m_rigidbody.rotation * Quaternion.Euler(0.0f, Mathf.Clamp(fDesiredAngle, -fAmountToRotate, fAmountToRotate), 0.0f));
            }
            else
            {
                m_fTurnSpeed = EvaluateSpeedToTurn(m_fSpeed);

                if (m_fThrottle < 0)
                {
                    m_fTurnSpeed = -m_fTurnSpeed;
                }

                // Equal and opposite sideways forces go at the rear and front axles, scaled by
                // mass and angular drag, so together they yaw the car.
                float fForce = m_fTurnSpeed * m_fSteer * (1.0f + m_rigidbody.angularDrag) * m_rigidbody.mass;

                m_rigidbody.AddForceAtPosition(m_transform.right * -fForce * k_fFixedSteeringOffset * Time.deltaTime, vRearAxlePos);

                // Center of mass sits at the rear axle before the front force is added and is
                // reset to the marker afterwards; without a marker it stays at the rear axle.
                m_rigidbody.centerOfMass = m_transform.InverseTransformPoint(vRearAxlePos);

                m_rigidbody.AddForceAtPosition(m_transform.right * fForce * k_fFixedSteeringOffset * Time.deltaTime, vFrontAxlePos);

                if (m_tCenterOfMass != null)
                {
                    m_rigidbody.centerOfMass = m_tCenterOfMass.localPosition;
                }
            }
        }
        else
        {
            // Clearing the turn speed when not steering means it only describes the current turn.
            m_fTurnSpeed = 0.0f;
        }
    }

    public float EvaluateSpeedToTurn(float fSpeed)
    {
        // Below max-speed-to-turn, the rate is max turn times the square of speed over that
        // threshold, raised to min turn while throttle is held. With 90 and 22.4 m/s, 11.2 m/s
        // gives 22.5 before that floor.
        if (fSpeed < m_fMaxSpeedToTurn)
        {
            float fLerp = fSpeed / m_fMaxSpeedToTurn;
            float fTurnSpeed = m_fMaximumTurn * fLerp * fLerp;
            
            if (m_fThrottle != 0.0f)
            {
                fTurnSpeed = Mathf.Max(fTurnSpeed, m_fMinimumTurn);
            }
            
            return fTurnSpeed;
        }
        else if (fSpeed < m_fTopSpeed)
        {
            // Between the threshold and top speed, the rate falls quadratically from max turn
            // toward min turn at top speed.
            float fLerp = 1.0f - (fSpeed - m_fMaxSpeedToTurn) / (m_fTopSpeed - m_fMaxSpeedToTurn);

            return m_fMinimumTurn + (m_fMaximumTurn - m_fMinimumTurn) * fLerp * fLerp;
        }
        else
        {
            return m_fMinimumTurn;
        }
    }

    //---------------------------------------------------------------------

    public FlashController[] FlashControllers
    {
        get { return m_flashControllers; }
    }

    //---------------------------------------------------------------------

    public void RestoreSettings()
    {
        // Null only before Awake. Top speed and damage values are left as they are.
        if (m_settingsBackup == null)
        {
            return;
        }

        m_rigidbody.drag = m_settingsBackup.m_fRigidbodyDrag;
        m_rigidbody.angularDrag = m_settingsBackup.m_fRigidbodyAngularDrag;
        m_rigidbody.constraints = m_settingsBackup.m_eRigidbodyConstraints;
        m_vFrictionMultiplier = m_settingsBackup.m_vFrictionMultiplier;
        m_fMaximumTurn = m_settingsBackup.m_fMaximumTurn;
        m_fMinimumTurn = m_settingsBackup.m_fMinimumTurn;
        m_fMinSpeedToTurn = m_settingsBackup.m_fMinSpeedToTurn;
        m_fMaxSpeedToTurn = m_settingsBackup.m_fMaxSpeedToTurn;
    }

    public void Halt()
    {
        // Includes this object's own rigidbody; kinematic bodies are skipped.
        Rigidbody[] bodies = GetComponentsInChildren<Rigidbody>(); 
        foreach (Rigidbody body in bodies)
        {
			if (!body.isKinematic)
			{
                body.velocity = Vector3.zero;
                body.angularVelocity = Vector3.zero;
            }
        }

        if (m_bodyConfigJoint)
        {
            // The body is reset to zero position, not its recorded origin; UpdateVFX reattaches it
            // once no cutscene controls the car.
            m_bodyConfigJoint.rigidbody.isKinematic = true;
            m_bodyConfigJoint.connectedBody = null;
            m_bodyConfigJoint.transform.localPosition = Vector3.zero;
            m_bodyConfigJoint.transform.localRotation = Quaternion.identity;
        }

        m_fThrottle = m_fSteer = 0.0f;
    }

    public void Revive()
    {
        // Restores full health but not CanDrive or CanSteer.
        SetHealth(100, false);

        for (int i = 0; i < m_jointControllers.Length; i++)
        {
            m_jointControllers[i].Reset();
        }

        foreach (FlashController fc in m_flashControllers)
        {
            fc.Darken(false);
        }
    }

    //---------------------------------------------------------------------

    public void SetControls(float fInThrottle, float fInSteer, bool bInHandbrake)
    {
		// Stored values are read by the next Update and FixedUpdate.
		m_fThrottle = fInThrottle;
        m_fSteer = fInSteer;

        if (m_brakeLights)
        {
            if (m_fThrottle < 0)
            {
                // Throttle -0.6 lights the brakes at 0.6.
                m_brakeLights.SetFloat("_Intensity", Mathf.Abs(m_fThrottle));
            }
            else
            {
                m_brakeLights.SetFloat("_Intensity", 0.0f);
            }
        }
        

        // On the press edge only, the time is recorded and sideways friction is cut to half the
        // backup value.
        if (bInHandbrake)
        {
            if (!m_bHandbrake)
            {
                m_bHandbrake = true;
                m_fHandbrakeTime = Time.time;
                m_vFrictionMultiplier.x = m_settingsBackup.m_vFrictionMultiplier.x * m_fHandbrakeXFrictionFactor;
                m_vFrictionMultiplier.z = m_settingsBackup.m_vFrictionMultiplier.z * m_fHandbrakeZFrictionFactor;
            }
        }
        else if (m_bHandbrake)
        {
            m_bHandbrake = false;
            {
                StartCoroutine(StopHandbraking(Mathf.Min(5.0f, (Time.time - m_fHandbrakeTime))));
            }
        }
    }

    private System.Collections.IEnumerator StopHandbraking(float fSeconds)
    {
        // The gap is captured once, so each frame adds an equal share of it.
        float   fDiff = m_settingsBackup.m_vFrictionMultiplier.x - m_vFrictionMultiplier.x;
        m_fHandbrakeTimer = 1.0f;

        // Sideways friction ramps back linearly over fSeconds while m_fHandbrakeTimer runs from 1
        // to 0. The loop also ends once the handbrake is pressed again, which keeps its grip.
        while (m_vFrictionMultiplier.x < m_settingsBackup.m_vFrictionMultiplier.x && !m_bHandbrake)
        {
            m_vFrictionMultiplier.x += fDiff * (Time.deltaTime / fSeconds);
            m_fHandbrakeTimer -= (Time.deltaTime / fSeconds);
            yield return 0;
        }
        // Snaps exactly to the backup value unless the handbrake was pressed again.
        if (!m_bHandbrake)
        {
            m_vFrictionMultiplier.x = m_settingsBackup.m_vFrictionMultiplier.x;
        }
        m_fHandbrakeTimer = 0.0f;
    }

    public float GetThrottle()
    {
        return m_fThrottle;
    }

    //---------------------------------------------------------------------

    public int GetHealth()
    {
        // Truncates, so 0.6 health reports 0.
        return (int)m_fHealth;
    }

    public void SetHealth(int nNewHealth, bool bAlwaysShow = false)
    {
        // Clamped to 0..100. Unlike ApplyDamage, it does not reset the last-damage time.
        m_fHealth = Mathf.Clamp(nNewHealth, 0, 100);

        // Clamp health when immortal.
        if (m_bImmortal && m_fHealth <= 0.0f)
        {
            m_fHealth = 1.0f;
        }

        if (HealthChanged != null)
        {
            HealthChanged(m_fHealth);
        }
        if (m_healthBar != null)
        {
            if (bAlwaysShow)
            {
                m_healthBar.AlwaysShowHealth();
            }
            m_healthBar.Health = m_fHealth * 0.01f;
        }
    }

    public bool CanSteer
    {
        get { return m_bCanSteer; }
        set { m_bCanSteer = value; }
    }

    public bool CanDrive
    {
        get { return m_bCanDrive; }
        set { m_bCanDrive = value; }
    }

    public bool UseConsumables
    {
        get
        {
            return m_bUseConsumables;
        }
        set
        {
            m_bUseConsumables = value;

            // True with super cop on applies the extra values, true without it changes nothing,
            // and false restores the originals; m_bIsSuperCop is not touched.
            if (m_bUseConsumables && LevelManager.Get.IsSuperCopOn)
            {
                m_fDamageDealt = m_fExtraDamageDealt;
                m_fDamageTaken = m_fExtraDamageTaken;

                m_fTopSpeed = m_fExtraTopSpeed;
            }
            else if (!m_bUseConsumables)
            {
                m_fDamageTaken = m_fOrgDamageTaken;
                m_fDamageDealt = m_fOrgDamageDealt;
                m_fTopSpeed = m_fOrgTopSpeed;
            }
        }
    }

    public Vector3 LocalSteeringColumn
    {
        get { return m_vLocalSteeringColumn; }
    }

    public ECollisionSide DetermineCollisionSide(Vector3 vNormalVelocity)
    {
        // A dot of -0.9 gives front, 0.9 gives rear and 0.3 gives side. None is returned only at
        // exactly plus or minus 0.8, or for NaN.
        float fDot = Vector3.Dot(m_transform.forward, vNormalVelocity);

        if (Mathf.Abs(fDot) < k_fDotSideThreshold)
        {
            return ECollisionSide.k_eLeftOrRight;
        }

        if (fDot < k_fDotFrontThreshold)
        {
            return ECollisionSide.k_eFront;
        }
        else if (fDot > k_fDotRearThreshold)
        {
            return ECollisionSide.k_eRear;
        }
        return ECollisionSide.k_eNone;
    }

    public void DoTakedownRecoil(Collision collision)
    { 
        // Null collisions are ignored.
        if (collision != null)
        {
            DoTakedownRecoil(collision.relativeVelocity);
        }
    }

    public void DoTakedownRecoil(Vector3 vRelativeVelocity)
    {
        // Impulse opposite to the relative velocity, scaled by mass and 0.85; skipped in the
        // tutorial.
        if (GameManager.Get.CurrentLevelType != GameManager.ELevelType.k_eTutorial)
        {
            Vector3 vForce = -vRelativeVelocity * m_rigidbody.mass * 0.85f;
            m_rigidbody.AddForce(vForce, ForceMode.Impulse);
        }
    }

    public void MakeInvulnerableAgainst(GameObject oInvulnerableAgainstObject, float fInvulnerableTime)
    {
        // Stores an absolute end time. A null object makes the car invulnerable against every
        // object.
        m_fInvulnerableTimer = Time.time + fInvulnerableTime;
        m_oInvulnerableAgainstObject = oInvulnerableAgainstObject;
    }

    public bool IsInvulnerableAgainst(GameObject oTestObject)
    {
        // The end time is inclusive.
        if (Time.time <= m_fInvulnerableTimer)
        {
            if (m_oInvulnerableAgainstObject == null || oTestObject == m_oInvulnerableAgainstObject)
            {
                return true;
            }
        }
        return false;
    }

	public float GetCollisionMultipilier()
	{
		// Read on the instigator by its victim's ApplyDamage; it applies during this car's window
		// whatever object is hit.
		if (Time.time <= m_fInvulnerableTimer)
		{
			return m_fCollisionMultipiler;
		}
		return 1.0f;
	}

	private float Convert_Miles_Per_Hour_To_Meters_Per_Second(float fValue){ return fValue * k_fMPH2MPS; }
    private float Convert_Meters_Per_Second_To_Miles_Per_Hour(float fValue){ return fValue * k_fMPS2MPH; }

    //---
    
	public void SetInstaramObject(GameObject instaramObject)
	{
		m_InstaramTakedownObject = instaramObject;
	}

	//---
	
	private void OnCollisionEnter(Collision collision)
	{
		// Dead cars take no more hits and drop any pending instaram object.
		if (GetHealth() <= 0)
		{
			m_InstaramTakedownObject = null;
			return;
		}

		if (m_InstaramTakedownObject && m_InstaramTakedownObject == collision.gameObject)
		{
			m_InstaramTakedownObject = null;
		}

		ApplyDamage(collision);
	}

	private void OnCollisionStay(Collision collision)
	{
		if (GetHealth() <= 0)
		{
			m_InstaramTakedownObject = null;
			return;
		}

		// While an instaram object is pending, an ongoing contact is processed once as a new hit
		// through OnCollisionEnter, then cleared.
		if (m_InstaramTakedownObject)
		{
			OnCollisionEnter(collision);
			m_InstaramTakedownObject = null;
		}
	}

	private void OnCollisionExit(Collision collision)
	{
		if (m_InstaramTakedownObject && m_InstaramTakedownObject == collision.gameObject)
		{
			m_InstaramTakedownObject = null;
		}

		if (GetHealth() <= 0)
		{
			m_InstaramTakedownObject = null;
			return;
		}
	}

	public void ApplyDamage(Collision collision)
	{
        GameObject  oCollisionObject = collision.gameObject;
		if (oCollisionObject)
		{
            // Damage, sounds, recoil and effects only happen while the level is in the playing
            // state.
            if (LevelManager.State != LevelManager.ELevelState.k_ePlaying)
                return;

            // If you're a supercop, don't recieve damage from colliding.
            if (m_bIsSuperCop)
            {
                // Do the bumper sound though.
                if (m_carSound)
                {
                    m_carSound.Bump();
                }
                return;
            }

            CarPhysics  instigator = oCollisionObject.GetComponent<CarPhysics>();
            // Only the first contact point is used for the effect position and normal.
            Vector3     vHitPoint = collision.contacts[0].point;
			Vector3		vRelativeVelocity = collision.relativeVelocity;
			Vector3		vNormal = collision.contacts[0].normal;
			float		fDamage = 0.0f;

			// Damage starts at zero; DetermineDamage returns it unchanged when no rule applies.
			fDamage = DetermineDamage(fDamage, oCollisionObject, vRelativeVelocity);

			// Negligible impacts
			if (fDamage < 1.0f)
			{
				if (m_carSound)
				{
					m_carSound.Bump();
				}
				// Besides the sound, a negligible hit also skips recoil, flashes and effects.
				return;
			}
			
			// An invulnerable or already dead car keeps its health but still gets the sound,
			// recoil, impact effect and flashes below.
			if (!IsInvulnerableAgainst(oCollisionObject) && m_fHealth > 0)
			{
                CarSound    otherCarSound = oCollisionObject.GetComponent<CarSound>();
                if (instigator != null)
                {
                    // The instigator's multiplier only differs from 1 during the instigator's own
                    // invulnerability window.
                    fDamage *= instigator.GetCollisionMultipilier();
                }

                m_fHealth -= fDamage;

				// Clamp health when immortal.
				if (m_bImmortal && m_fHealth <= 0.0f)
				{
					m_fHealth = 1.0f;
				}

                if (HealthChanged != null)
                {
                    HealthChanged(m_fHealth);
                }
                m_fLastDamageTime = Time.time;
			    if (m_healthBar != null)
			    {
				    m_healthBar.Health = m_fHealth * 0.01f;
			    }

				// The cast means 0.6 health truncates to 0, so the car dies and health is set to
				// exactly 0.
				if ((int)m_fHealth <= 0 && !m_bImmortal)
				{
					m_fHealth = 0;
                    
                    if (HealthChanged != null)
                    {
                        HealthChanged(m_fHealth);
                    }

                    foreach (FlashController fc in m_flashControllers)
                    {
                        fc.Darken(true);
                    }

                    if (m_carVFX)
                    {
                        m_carVFX.Explode();
                    }
                    // The explosion sound comes from this car, or from the other car when this one
                    // has no CarSound.
                    if (m_carSound)
                    {
                        m_carSound.Explode(true);
                    }
                    else if (otherCarSound)
					{
						otherCarSound.Explode(false);
					}

					// Lets other components on this GameObject react to the death; none is
					// required.
					SendMessage("OnCollisionDeath", collision, SendMessageOptions.DontRequireReceiver);

					// A kill is scored when a player caused it or the dead car is a felon.
					if (LevelManager.Get.IsAPlayer(oCollisionObject) || LevelManager.Get.IsAFelon(gameObject))
					{
						LevelManager.Get.ScoreKill(gameObject, true, false);
					}
				}
			}
 
			if (m_carSound)
			{
				// Traffic cars get their own impact sound; otherwise damage above 10 crashes and
				// anything less bumps.
				TrafficAI	trafficAI = oCollisionObject.GetComponent<TrafficAI>();
				if (trafficAI != null)
				{
					m_carSound.TrafficImpact();
				}
				else if (fDamage > k_fCrashSoundDamageThreshold)
				{
					m_carSound.Crash();
				}
				else
				{
					m_carSound.Bump();
				}
			}

            // Recoil is along the relative velocity; 20 m/s on a 1000 kg car gives an impulse of
            // 3000.
            m_rigidbody.AddForce(vRelativeVelocity * m_rigidbody.mass * k_fRecoilForceScale, ForceMode.Impulse);

			if (m_carVFX != null)
			{
                // Sparks only spawn when the other car is still alive.
                bool bSpawnSpark = instigator != null && instigator.m_fHealth > 0;
                m_carVFX.Impact(vHitPoint, vNormal, fDamage, bSpawnSpark);
			}

            foreach (FlashController fc in m_flashControllers)
            {
                fc.Flash();
            }

            // Percussive Maintenance
            if (instigator != null)
            {
                if (LevelManager.Get.IsAPlayer(gameObject) || LevelManager.Get.IsAPlayer(instigator.gameObject))
                {
                    if (fDamage > k_fPercFlashDamageThreshold && GameManager.Get.PlatformPowerIndex > 0)
                    {
                        LevelManager.Get.DoPercussiveFlash();
                    }
                }
            }
		}
		else
		{
			Debug.LogError("Trying to apply damage to '" + name + "' when the collision object is null!");
		}
	}
    
    private float DetermineDamage(float fDamage, GameObject collisionObject, Vector3 vRelativeVelocity)
    {
        // Damage from cars uses both cars' multipliers. Plain scenery (no JointController) uses
        // the scenery factor. Joint objects deal none.
        if (collisionObject && collisionObject.collider)
	    {
            CarPhysics instigator = collisionObject.GetComponent<CarPhysics>();
            JointController    joint = collisionObject.GetComponent<JointController>();

            if (instigator != null)
            {
                float fRelativeSpeed = vRelativeVelocity.magnitude;
                if (fRelativeSpeed == 0.0f)
                {
                    return 0.0f;
                }

                Vector3 vRelativeDirection = vRelativeVelocity / fRelativeSpeed;

                // Measured against the other car's forward axis; dots at or below -0.8 leave
                // damage at 0, and small negative dots give negative damage, which ApplyDamage
                // treats as negligible.
                float fDot = Vector3.Dot(collisionObject.collider.transform.forward, vRelativeDirection);

                if (fDot > k_fDotFrontThreshold)
                {
                    // Relative speed 20 with dot 0.9, damage taken 0.5 and dealt 1 gives 9, halved
                    // to 4.5 if this car is hit from the rear.
                    fDamage = fDot * fRelativeSpeed * m_fDamageTaken * instigator.m_fDamageDealt;

                    // Rear collsion scale?
                    ECollisionSide side = DetermineCollisionSide(vRelativeDirection);
                    if (side == ECollisionSide.k_eRear)
                    {
                        fDamage *= k_fRearDamageScale;
                    }
                }
            }
            else if (joint == null)
            {
                // The velocity is not normalized here, so speed is in the dot; a dot of -12 with
                // scenery damage 0.5 gives 6, and the default of 0 makes scenery harmless.
                float fDot = Vector3.Dot(m_transform.forward, vRelativeVelocity);
                if (fDot < -0.5f)
                {
                    fDamage = Mathf.Abs(fDot) * m_fSceneryDamageTaken;
                }
            }
	    }
	    else
	    {
            Debug.LogError("Trying to determine the damage from a collision when the collision object is null or the collider is null!");
	    }

        return fDamage;
    }

    private void OnTriggerEnter(Collider coll)
    {
        // The first Skidmarks surface touched is kept until the car leaves it.
        if (m_skidmarks == null)
        {
            Skidmarks skidmark = coll.gameObject.GetComponent<Skidmarks>();
            if (skidmark)
            {
                m_skidmarks = skidmark;
            }
        }

		// Fires on entry and again on every stay frame while a player is inside an out-of-bounds
		// trigger.
		if (coll.tag == "Out Of Bounds" && LevelManager.Get.IsAPlayer(gameObject))
		{
			LevelManager.Get.PlayerOutOfBounds();
		}
    }

    private void OnTriggerStay(Collider coll)
    {
        if (m_skidmarks == null)
        {
            Skidmarks skidmark = coll.gameObject.GetComponent<Skidmarks>();
            if (skidmark)
            {
                m_skidmarks = skidmark;
            }
        }

		if (coll.tag == "Out Of Bounds" && LevelManager.Get.IsAPlayer(gameObject))
		{
			LevelManager.Get.PlayerOutOfBounds();
		}
    }

    private void OnTriggerExit(Collider coll)
    {
        if (m_skidmarks != null)
        {
            Skidmarks skidmark = coll.gameObject.GetComponent<Skidmarks>();
            // Only leaving the adopted surface clears it, and then every wheel restarts its mark
            // chain.
            if (skidmark == m_skidmarks)
            {
                m_skidmarks = null;

                foreach (Wheel wheel in m_wheels)
                {
                        if (wheel != null)
                    {
                        wheel.m_nLastSkidmark = -1;
                    }
                }
            }
        }
    }

	public void ActivateSuperCop()
	{
		// The extras take effect and the flag makes ApplyDamage ignore collision damage.
		m_fDamageDealt = m_fExtraDamageDealt;
		m_fDamageTaken = m_fExtraDamageTaken;

		m_fTopSpeed = m_fExtraTopSpeed;

		m_bIsSuperCop = true;
	}

	public void DeactivateSuperCop()
	{
		// Restores the originals, including any top speed set by OverrideTopSpeed while super cop
		// was on.
		m_fDamageTaken = m_fOrgDamageTaken;
		m_fDamageDealt = m_fOrgDamageDealt;
        m_fTopSpeed = m_fOrgTopSpeed;

		m_bIsSuperCop = false;
	}

    public void OverrideTopSpeed(float fSpeed)
    {
        // Takes mph; for example, 100 becomes about 44.7 m/s. It is stored as the original and
        // applied at once unless super cop is active.
        m_fOrgTopSpeed = Convert_Miles_Per_Hour_To_Meters_Per_Second(fSpeed);
        if (!m_bIsSuperCop)
        {
            m_fTopSpeed = m_fOrgTopSpeed;
        }
    }

    public void SetAttribute(string sArgument)
    {
        // The argument splits at the first dot, so "DamageTaken.0.5" gives name DamageTaken and
        // value 0.5. Arguments without a dot and unknown names are ignored.
        int nArg = sArgument.IndexOf('.');
        if (nArg == -1)
        {
            return;
        }

        string sAttribute = sArgument.Substring(0, nArg);
        string sValue = sArgument.Substring(nArg + 1);

        if (sAttribute == "TopSpeed")
        {
            m_fTopSpeedMPH = float.Parse(sValue);
            OverrideTopSpeed(m_fTopSpeedMPH);
        }
        else if(sAttribute == "DamageTaken")
        {
            // The damage values set here are not stored as originals, so deactivating super cop or
            // consumables overwrites them.
            m_fDamageTaken = float.Parse(sValue);
        }
        else if (sAttribute == "DamageDealt")
        {
            m_fDamageDealt = float.Parse(sValue);
        }
    }

    /// <summary>
    /// Invoked with the new health after each change from recharge, SetHealth and ApplyDamage.
    /// </summary>
    public System.Action<float>    HealthChanged = null;
}
