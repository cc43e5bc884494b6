/*
 * Drives a traffic car's rigidbody along a chain of RoadAISection road pieces, using a state
 * machine of driving, stuck and resetting that runs when UpdateAI is called. Entering a road
 * section's trigger makes it the current section and registers the car there. At the end of a
 * section the car picks the least busy next section and steers toward it until its trigger is
 * entered. ChangeAIState moves the car's registration between the section's driving and
 * non-driving lists, and it restores the physics settings. Collisions with equal-mass bodies, or
 * weak hits from heavier ones, leave the car stuck. Hard hits from heavier bodies throw it with
 * impulses and start a reset. The reset teleports the car back to its spawn point, hidden, once
 * the camera's look point is far enough away.
 */
using UnityEngine;

public class TrafficAI : MonoBehaviour
{
	public float m_fAcceleration = 1.0f;
	public float m_fMaxSpeed = 10.0f;
	public float m_fTurnSpeed = 90.0f;
	/// <summary>
	/// Compared with the impact strength, relative speed / 50 clamped to 0..1; at 0.2, a heavier
	/// body hitting at 10 units/s or more counts as a crash.
	/// </summary>
	public float m_fCrashSensitivity = 0.2f;

	public enum EAIState
	{
		k_eNone = 0,
		k_eDriving,
		k_eStuck,
		k_eResetting
	};
	
    /// <summary>
    /// The car starts in Driving, but it only follows a road once a section's trigger has set one.
    /// </summary>
    private EAIState m_eAIState = EAIState.k_eDriving;

	public enum EResetState
	{
		k_eNone = 0,
		k_eWaitingToReset,
		k_eWaitingForNoCollision,
		k_eWaitingToBeVisible,
		k_eResetDone
	};
	
	private const float k_fRigidBodyMass = 300.0f;
	private const float k_fRigidBodyDrag = 2.0f;
	private const float k_fRigidBodyAngularDrag = 0.5f;

	/// <summary>
	/// Squared so it can be compared with sqrMagnitude; 50 units measured flat on the XZ plane.
	/// </summary>
	private const float k_fResetCamDistSqr = 50.0f * 50.0f;

	/// <summary>
	/// Units ahead, along the section's forward axis, that the steering target is pushed.
	/// </summary>
	private const float k_fLookAhead = 4.0f;

	/// <summary>
	/// The stuck timer is reloaded on every new stuck event or blocking contact; the reset timer
	/// only starts when the car first becomes stuck.
	/// </summary>
	private const float k_fStuckTime = 3.0f;
	private const float k_fResetTime = 10.0f;
	private const float k_fResetAvoidCollisionHeight = 100.0f;

	/// <summary>
	/// Passed straight to ChooseLeastBusyRoad when picking the next section.
	/// </summary>
	private const int k_nMaxDisabledTraffic = 5;

	private const float k_fMaxImpactStrengthVelocity = 50.0f;
	private const float k_fCrashDrag = 1.0f;
	private const float k_fCrashAngularDrag = 0.5f;
	/// <summary>
	/// Multiplied by impact strength and mass, so the sideways impulse changes velocity by up to 25
	/// units/s whatever the mass.
	/// </summary>
	private const float k_fCrashStrengthForceScale = 25.0f;
	private const float k_fCrashExplosionRadius = 3.0f;
	private const float k_fCrashExplosionDepth = 1.0f;
	private const float k_fCrashStrengthTorqueScale = 10000.0f;

	private Transform m_transform = null;
	private Rigidbody m_rigidbody = null;

    private Vector3 m_vStartPosition = Vector3.zero;
    private Quaternion m_qStartRotation = Quaternion.identity;

    private EResetState m_eResetState = EResetState.k_eNone;

    private float m_fCurrentSpeed = 0.0f;

	private float m_fStuckTimer = 0.0f;
	private float m_fResetTimer = 0.0f;

    /// <summary>
    /// The current pair is set by OnTriggerEnter. The next pair is only set between leaving a
    /// section in ChooseNextRoadSection and entering the next one.
    /// </summary>
    private GameObject m_oCurrRoadSection = null;
	private GameObject m_oNextRoadSection = null;

	private RoadAISection m_currRoadAISection = null;
	private RoadAISection m_nextRoadAISection = null;
	
	/// <summary>
	/// Read from the first section that accepts the car's position and then kept for every later
	/// section, so the car holds the same relative lane; the flag clears once it has been read.
	/// </summary>
	private float m_fLaneFactor = 0.0f;
	private bool m_bInitLaneFactor = true;

    /// <summary>
    /// Whether the car travels along the section's positive direction; it is set from the car's
    /// heading on entry and flipped at dead ends.
    /// </summary>
    private bool m_bDrivePositive = true;

	void Awake()
	{
		m_transform = transform;
		m_rigidbody = rigidbody;
	}
	
	public void Start()
	{
        // Snaps the car to road height before recording the spawn pose that resets return to.
        m_transform.position = new Vector3(m_transform.position.x, LevelManager.GetRoadHeight(), m_transform.position.z);
        m_vStartPosition = m_transform.position;
        m_qStartRotation = m_transform.rotation;

		m_rigidbody.mass = k_fRigidBodyMass;
		m_rigidbody.drag = k_fRigidBodyDrag;
		m_rigidbody.angularDrag = k_fRigidBodyAngularDrag;
		// Freezing Y position and X/Z rotation keeps the car flat on the road; crashes lift these
		// constraints, and leaving Driving's successor states restores them.
		m_rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionY;
		m_rigidbody.interpolation = RigidbodyInterpolation.None;

		if (GameManager.Get.PlatformPowerIndex == 0) // low power platforms don't like interpolation
		{
			m_rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		}
	}
	
	/// <summary>
	/// Not called by Unity itself, so something else must call it each frame. A cheap update makes
	/// the rigidbody kinematic, so physics stops simulating it while MovePosition and MoveRotation
	/// still place it.
	/// </summary>
	public void UpdateAI(bool bCheapUpdate = false)
	{
		float fDeltaTime = Time.deltaTime;

		m_rigidbody.isKinematic = bCheapUpdate;

		switch (m_eAIState)
		{
			case EAIState.k_eDriving:
			
                // The fallback target is one unit straight ahead; it is replaced in both branches
                // that keep driving.
                Vector3 v = m_transform.position + m_transform.forward;

                if (m_oCurrRoadSection && m_currRoadAISection)
                {
					// Steers to the lane point level with the car, pushed 4 units ahead in the
					// driving direction, so the car drifts into its lane.
					int nLane = m_currRoadAISection.GetLaneFactorLane(m_fLaneFactor, m_bDrivePositive);
					m_currRoadAISection.GetCorrectedLanePos(m_transform.position, nLane, out v);
					v += m_currRoadAISection.GetForwardNormal() * (m_bDrivePositive ? k_fLookAhead : -k_fLookAhead);

                    if (m_currRoadAISection.GetPosReachedEnd(m_transform.position, m_bDrivePositive))
                    {
                        ChooseNextRoadSection();

						// At a dead end the speed is zeroed each frame, so the car stays stopped
						// until a next section becomes available.
						if (m_nextRoadAISection == null) // you can't go any further
						{
							m_fCurrentSpeed = 0.0f;
							return;
						}
                    }
                }
				else if (m_oNextRoadSection && m_nextRoadAISection)
				{
					// Aims at the lane end of the next section facing the car, since its entry is
					// the opposite end from its driving direction.
					int nLane = m_nextRoadAISection.GetLaneFactorLane(m_fLaneFactor, m_bDrivePositive);
					m_nextRoadAISection.GetEndLanePos(!m_bDrivePositive, nLane, out v);
				}
				else
				{
					// With no section known, the car neither turns nor moves.
					return;
				}

                // Keeps the target level with the road so that the look rotation only yaws.
                v.y = LevelManager.GetRoadHeight();
				
				Vector3 TargetLookAt = v - m_transform.position;
				
				Quaternion StartRotation = m_transform.rotation;
				Quaternion WantedRotation = Quaternion.LookRotation(TargetLookAt, Vector3.up);

				float fAngleToTurn = Quaternion.Angle(m_transform.rotation, WantedRotation);
				float fMaxTurnThisFrame = m_fTurnSpeed * fDeltaTime;
				// Same capped slerp as a turn rate: 90°/s at 0.02 s allows 1.8° per frame.
				float fSlerpAlpha = Mathf.Min(fMaxTurnThisFrame / fAngleToTurn, 1.0f);
				m_rigidbody.MoveRotation(Quaternion.Slerp(StartRotation, WantedRotation, fSlerpAlpha));
				
                // Example: acceleration 1 and delta 0.5 add 0.5 units/s per frame, until the speed
                // reaches the maximum.
                m_fCurrentSpeed += m_fAcceleration * fDeltaTime;
                if (m_fCurrentSpeed > m_fMaxSpeed) {
                    m_fCurrentSpeed = m_fMaxSpeed;
                }

                float frameSpeed = m_fCurrentSpeed * fDeltaTime;
                m_rigidbody.MovePosition(m_transform.position + (m_transform.forward * frameSpeed));

				// Only possible once a crash has removed the rotation constraints.
				if (m_transform.up.y < 0.0f) // if we're upside down
				{
					ChangeAIState(EAIState.k_eStuck);
				}

				break;

			case EAIState.k_eStuck:
			
				// The reset timer runs only while the stuck timer is positive, so blocking contact
				// has to keep renewing the stuck state for the full 10 seconds before a reset
				// begins. If the contact ends, driving resumes after 3 seconds.
				m_fStuckTimer -= fDeltaTime;
				
				if (m_fStuckTimer > 0.0f)
				{
					m_fResetTimer -= fDeltaTime;
                    
					if (m_fResetTimer <= 0.0f)
					{
						ChangeAIState(EAIState.k_eResetting);
					}
				}
			    else
				{
					ChangeAIState(EAIState.k_eDriving);
				}
			    
				break;
			
			case EAIState.k_eResetting:
			
				// Advances the reset sub-state each frame; ChangeAIState then clears it and sets
				// full speed for driving.
				UpdateReset();
				
				if (m_eResetState == EResetState.k_eResetDone)
				{
					ChangeAIState(EAIState.k_eDriving);
				}
			    
				break;
			
			default:
			
				break;
		}
	}

    /// <summary>
    /// Called when the current section's end is reached. With no candidate the car stays on its
    /// section, and the caller stops it. With a new section the car unregisters from the old one
    /// and clears it, so UpdateAI steers by the next section until its trigger is entered.
    /// </summary>
    void ChooseNextRoadSection()
    {
        if (m_oCurrRoadSection && m_currRoadAISection)
        {
            RoadAISection Next = m_currRoadAISection.ChooseLeastBusyRoad(m_bDrivePositive, k_nMaxDisabledTraffic);

			if (Next == null) // you can't go any further
			{
				return;
			}

            // The current section comes back when the road goes no further this way: only the
            // direction flips, and the car stays on the same section.
            if (Next == m_currRoadAISection) // turn around
            {
                m_bDrivePositive = !m_bDrivePositive;
                return;
            }

            m_nextRoadAISection = Next;
            if (m_nextRoadAISection)
            {
                m_oNextRoadSection = (Next).gameObject;
                // The direction comes from the vector to the next section's origin, not from the
                // car's heading.
                Vector3 v = m_oNextRoadSection.transform.position - m_transform.position;
                m_bDrivePositive = m_nextRoadAISection.GetDriveDirection(v);
            }

            m_currRoadAISection.RemoveTrafficVehicle(gameObject, m_eAIState == EAIState.k_eDriving);

            m_oCurrRoadSection = null;
            m_currRoadAISection = null;
        }
    }
	
	/// <summary>
	/// Runs one step of the reset sub-state machine. Two transitions recurse so that the following
	/// state also runs in the same frame. The stuck timer is reused as the clear-of-collision
	/// countdown.
	/// </summary>
	public void UpdateReset() 
    {
        float fDeltaTime = Time.deltaTime;
		
		switch (m_eResetState)
		{
			case EResetState.k_eNone:
			
				m_eResetState = EResetState.k_eWaitingToReset;
			
                UpdateReset();
					
				break;
				
			case EResetState.k_eWaitingToReset:
						
				Vector3 RelativePos = m_transform.position - m_vStartPosition;
				// A car already within 1 unit of its spawn point finishes at once, with no
				// teleport.
				if (RelativePos.sqrMagnitude > 1.0f)
				{
					Vector3 FlatCamLookPoint = m_transform.position - LevelManager.Get.GetCameraLookPoint();
					FlatCamLookPoint.y = 0.0f;
					if (FlatCamLookPoint.sqrMagnitude > k_fResetCamDistSqr)
					{
                        // Happens only when the car is more than 50 flat units from the camera
                        // look point. Hiding the car and making its collider a trigger lets it sit
                        // at the spawn point without pushing others.
                        m_transform.position = m_vStartPosition;
                        m_transform.rotation = m_qStartRotation;
                        renderer.enabled = false;
                        collider.isTrigger = true;
						m_eResetState = EResetState.k_eWaitingForNoCollision;
                        m_fStuckTimer = k_fStuckTime;
                        // Recursing runs the no-collision step now, so this frame's delta is
                        // already taken off the 3-second countdown.
                        UpdateReset();
					}
				}
				else
				{
					m_eResetState = EResetState.k_eResetDone;
				}
				
				break;
				
			case EResetState.k_eWaitingForNoCollision:
			
				m_fStuckTimer -= fDeltaTime;
				
				if (m_fStuckTimer < 0.0f)
				{
						// The spawn point must stay clear for a full countdown. Any collision or
						// solid trigger lifts the car 100 units up and restarts the countdown, and
						// the next expiry moves it back down and waits again.
						if (m_transform.position == m_vStartPosition)
						{
							m_eResetState = EResetState.k_eWaitingToBeVisible;
						}
						else
						{
							m_transform.position = m_vStartPosition;
							m_fStuckTimer = k_fStuckTime;
						}
				}
				
				break;
				
			case EResetState.k_eWaitingToBeVisible:
			
				// The spawn point, not the car's last position, must be more than 50 flat units
				// from the camera look point before the car reappears and becomes solid again.
				Vector3 FlatCPTPoint = m_transform.position - LevelManager.Get.GetCameraLookPoint();
                FlatCPTPoint.y = 0.0f;
				
				if (FlatCPTPoint.sqrMagnitude > k_fResetCamDistSqr)
				{
					renderer.enabled = true;
					collider.isTrigger = false;
					m_eResetState = EResetState.k_eResetDone;
				}
				
				break;
				
			case EResetState.k_eResetDone:
			
				break;
				
			default:
			
				break;
		}
	}

	/// <summary>
	/// Runs exit work for the old state and then entry work for the new one, before storing the new
	/// state. Moving the car between the section's driving and non-driving registrations keeps that
	/// section's counts correct; the bool argument selects which list.
	/// </summary>
	public void ChangeAIState(EAIState eNewAIState) 
	{
		switch (m_eAIState)
		{
			case EAIState.k_eDriving:
				if (m_currRoadAISection != null)
				{
					m_currRoadAISection.RemoveTrafficVehicle(gameObject, true);
					m_currRoadAISection.AddTrafficVehicle(gameObject, false);
				}
				break;

			case EAIState.k_eStuck:
				// Leaving Stuck undoes whatever constraints a crash set. Callers that want other
				// constraints set them after this call.
				m_fStuckTimer = 0.0f;
                m_rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionY;
				break;
				
			case EAIState.k_eResetting:
				if (eNewAIState != EAIState.k_eResetting)
				{
					m_eResetState = EResetState.k_eNone;
				}
				// After a reset, or any move out of Resetting, the car resumes at full speed with
				// no acceleration ramp.
				m_fCurrentSpeed = m_fMaxSpeed;
				break;
		}

		switch (eNewAIState)
		{
			case EAIState.k_eDriving:
				m_rigidbody.mass = k_fRigidBodyMass;
				m_rigidbody.drag = k_fRigidBodyDrag;
				m_rigidbody.angularDrag = k_fRigidBodyAngularDrag;
				m_rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionY;

                if (m_currRoadAISection != null) {
                    m_currRoadAISection.RemoveTrafficVehicle(gameObject, false);
                    m_currRoadAISection.AddTrafficVehicle(gameObject, true);
                }
				break;

			case EAIState.k_eStuck:
				m_fStuckTimer = k_fStuckTime;
				// Renewing Stuck while already stuck reloads only the 3-second timer, so the
				// 10-second reset countdown carries on.
				if (m_eAIState != EAIState.k_eStuck)
				{
					m_fResetTimer = k_fResetTime;
				}
				m_fCurrentSpeed = 0.0f;
				break;
				
			case EAIState.k_eResetting:
				// Repeated calls while already resetting keep the reset progress.
				if (m_eAIState != EAIState.k_eResetting)
				{
					m_eResetState = EResetState.k_eWaitingToReset;
				}
				break;
		}

		m_eAIState = eNewAIState;
	}

	/// <summary>
	/// While resetting, only the no-collision wait reacts: the car is lifted and the countdown
	/// restarts. Otherwise, equal-mass bodies such as other cars at 300 make the car stuck when the
	/// contact lies ahead of it. Heavier bodies either crash it or make it stuck, depending on
	/// impact strength.
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		if (m_eAIState == EAIState.k_eResetting)
		{
			if (m_eResetState == EResetState.k_eWaitingForNoCollision)
			{
				m_transform.position = m_vStartPosition + Vector3.up * k_fResetAvoidCollisionHeight;
				m_fStuckTimer = k_fStuckTime;
			}
			return;
		}

		if (collision.gameObject.rigidbody && collision.gameObject.rigidbody.mass == m_rigidbody.mass)
		{
            if (collision.contacts.Length > 0)
            {
                Vector3 VecToCollision = collision.contacts[0].point - m_transform.position;
				float fDot = Vector3.Dot(m_transform.forward, VecToCollision);
				
				if (fDot > 0.0f || collision.gameObject.rigidbody.mass > m_rigidbody.mass) // moving towards or into wall at best
				{
					ChangeAIState(EAIState.k_eStuck);
                }
            }
		}
		else if (collision.gameObject.rigidbody && collision.gameObject.rigidbody.mass > m_rigidbody.mass) // crashing into a heavier object
		{
			// Example: relative speed 20 gives 20/50 = 0.4, at least the default 0.2, so this
			// counts as a crash.
			float fImpactStrength = Mathf.Clamp01(collision.relativeVelocity.magnitude / k_fMaxImpactStrengthVelocity);
			
			if (fImpactStrength >= m_fCrashSensitivity)
			{
                m_rigidbody.drag = k_fCrashDrag;
                m_rigidbody.angularDrag = k_fCrashAngularDrag;
                m_rigidbody.constraints = RigidbodyConstraints.None;
				Vector3 vExplosionDir = (collision.contacts[0].point - m_transform.position).normalized;
				// The sideways axis is perpendicular to the direction to the contact. Its sign,
				// and that of the up torque, depends on which side of it the other body's centre
				// lies.
				Vector3 vExplosionRight = Vector3.Cross(vExplosionDir, Vector3.up);
				Vector3 vExplosionUp = Vector3.up;
				Vector3 VecSelfToOther = collision.gameObject.transform.position - collision.contacts[0].point;
				float fCrossProd = Vector3.Dot(vExplosionRight, VecSelfToOther);
				if (fCrossProd < 0.0f)
				{
                    vExplosionRight = -vExplosionRight;
					vExplosionUp = -vExplosionUp;
                }
                // Impulses are scaled by mass, so the changes in velocity and spin do not depend
                // on the car's mass.
                m_rigidbody.AddForce(vExplosionRight * fImpactStrength * k_fCrashStrengthForceScale * m_rigidbody.mass, ForceMode.Impulse);
                m_rigidbody.AddTorque(vExplosionRight * fImpactStrength * k_fCrashStrengthTorqueScale * (1.0f + m_rigidbody.angularDrag) * m_rigidbody.mass, ForceMode.Impulse);
                m_rigidbody.AddTorque(vExplosionUp * fImpactStrength * k_fCrashStrengthTorqueScale * (1.0f + m_rigidbody.angularDrag) * m_rigidbody.mass, ForceMode.Impulse);
				// After a crash the car goes straight into the reset sequence, which teleports it
				// once it is off camera.
				ChangeAIState(EAIState.k_eResetting);
			}
			else
			{
				ChangeAIState(EAIState.k_eStuck);
				// Set after ChangeAIState because leaving an earlier Stuck state restores the
				// default constraints; this order keeps Y rotation frozen while position Y and X/Z
				// rotation are freed.
				m_rigidbody.constraints = RigidbodyConstraints.FreezeRotationY;
			}
		}
	}

	/// <summary>
	/// The same tests as OnCollisionEnter but without impulses, so that lasting contact keeps
	/// renewing Stuck or Resetting each physics step.
	/// </summary>
	void OnCollisionStay(Collision collision)
	{
		if (m_eAIState == EAIState.k_eResetting)
		{
			if (m_eResetState == EResetState.k_eWaitingForNoCollision)
			{
				m_transform.position = m_vStartPosition + Vector3.up * k_fResetAvoidCollisionHeight;
				m_fStuckTimer = k_fStuckTime;
			}
			return;
		}
		
		if (collision.gameObject.rigidbody && collision.gameObject.rigidbody.mass == m_rigidbody.mass)
		{
			if (collision.contacts.Length > 0)
			{
				Vector3 VecToCollision = collision.contacts[0].point - m_transform.position;
				float fDot = Vector3.Dot(m_transform.forward, VecToCollision);
				
				if (fDot > 0.0f || collision.gameObject.rigidbody.mass > m_rigidbody.mass) // moving towards or into wall at best
				{
					ChangeAIState(EAIState.k_eStuck);
				}
			}
		}
		else if (collision.gameObject.rigidbody && collision.gameObject.rigidbody.mass > m_rigidbody.mass) // crashing into a heavier object
		{
			float fImpactStrength = Mathf.Clamp01(collision.relativeVelocity.magnitude / k_fMaxImpactStrengthVelocity);
			
			if (fImpactStrength >= m_fCrashSensitivity)
			{
				ChangeAIState(EAIState.k_eResetting);
			}
			else
			{
				ChangeAIState(EAIState.k_eStuck);
			}
		}
	}

	void OnTriggerEnter(Collider coll)
	{
		// Because the car is a trigger during reset, overlap shows up here too and restarts the
		// clear-wait. Other triggers, such as the road sections, block nothing.
		if (m_eAIState == EAIState.k_eResetting && m_eResetState == EResetState.k_eWaitingForNoCollision && !coll.isTrigger)
		{
			m_transform.position = m_vStartPosition + Vector3.up * k_fResetAvoidCollisionHeight;
			m_fStuckTimer = k_fStuckTime;
		}
		
        // Any road section entered becomes current, with the car unregistered from the old section
        // first and registered on the new one under its current state.
        RoadAISection CollRoad = coll.gameObject.GetComponent<RoadAISection>();
        if (CollRoad)
        {
            if (m_currRoadAISection) {
				m_currRoadAISection.RemoveTrafficVehicle(gameObject, m_eAIState == EAIState.k_eDriving);
            }
			// The direction comes from the car's heading, so a car that has turned around keeps
			// its new direction.
			m_bDrivePositive = CollRoad.GetDriveDirection(m_transform.forward);
			if (m_bInitLaneFactor == true)
			{
				if (CollRoad.GetDriveLaneFactor(m_transform.position, m_bDrivePositive, out m_fLaneFactor))
				{
					m_bInitLaneFactor = false;
				}
			}
            m_oCurrRoadSection = (CollRoad).gameObject;
            m_currRoadAISection = CollRoad;
            m_oNextRoadSection = null;
            m_nextRoadAISection = null;
			// Clearing the next section above returns UpdateAI to the current-section branch.
			m_currRoadAISection.AddTrafficVehicle(gameObject, m_eAIState == EAIState.k_eDriving);
        }
	}
}
