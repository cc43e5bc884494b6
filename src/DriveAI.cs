using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// AI driver for one car: it picks throttle, steer and handbrake each frame from its drive state,
/// and turns crash impacts into spins, stuns or takedowns.
/// </summary>
[RequireComponent(typeof(CarPhysics))]
public class DriveAI : MonoBehaviour {
    public enum EDriveState {
        k_eNone,
        k_eStatic,
        k_eDriveToPoint,
        k_eReversing,
        k_eTeleporting,
        k_eLoseControl,
        k_eTakedown,
        k_eStunned
    }
    const float k_fFullThrottleMinDistSqr = 100f;
    const float k_fMinThrottle = 0.1f;
    const float k_fMinThrottleAngle = 45f;
    /// <summary>
    /// 50 m squared.
    /// </summary>
    const float k_fTeleportCamDistSqr = 2500f;
    const int k_nNumReversesBeforeTeleport = 3;
    const float k_fTeleportTimeOut = 10f;
    const float k_fStuckSpeed = 5f;
    /// <summary>
    /// 1 m squared, used both for arriving at the point and for the stuck test.
    /// </summary>
    const float k_fStuckDistSqr = 1f;
    const float k_fMaxImpactVelocityProportion = 0.8f;      //The fastest an enemy car can be moving to take a hit (higher = more takedowns but less realistic)
    const float k_fMaxImpactStrengthVelocity = 50f;         //The velocity that the car must be crashing into us at to have 100% impact strength
    const float k_fImpactStrengthForceScale = 25f;          //Impact strength force multiplier (for if 50mph doesn't feel justs right)
    const float k_fImpactExplosionRadius = 3f;              //Takedown explosion radius
    const float k_fImpactExplosionDepth = 1f;               //Takedown explosion depth (0=all through the centre, 1=all at the bottom)
    const float k_fImpactStrengthTorqueScale = 10000f;      //Impact strength torque multiplier (for if 50mph doesn't feel justs right)
    const float k_fLoseControlDrag = 1f;                    //How much you slow down while losing control (drag)
    const float k_fLoseControlAngularDrag = 1f;             //How much you slow down while spinning (angular drag for a cool spinning effect) 
    const float k_fTakedownDrag = 1f;                       //How much you slow down while performing a takedown (drag)
    const float k_fTakedownFallingDrag = 0.001f;            //How much you slow down while landing a takedown
    const float k_fTakedownAngularDrag = 1f;                //How much you slow down while spinning from a takedown (angular drag for a cool spinning effect) 
    const float k_fLoseControlForceScale = 25f;             //Lose control force multiplier (for if 50mph doesn't feel justs right)
    const float k_fLoseControlTorqueScale = 10000f;         //Lose control torque multiplier (for if 50mph doesn't feel justs right)
    const float k_fLoseControlTime = 2f;                    //Time it takes to lose control
    const float k_fLandedMaxHeightDiff = 0.5f;              //The max height difference when you can land if below this value
    const float k_fTakedownTime = 5f;                       //Takedown timeout
    const float k_fTakedownSettleTime = 0f;                 //How long to let the car settle after a takedown

    public bool m_bIsStatic = false;
    [System.NonSerialized]
    public bool m_bCatchupCustomDrivingAway = false;    //Custom catching-up checks
    [System.NonSerialized]
    public bool m_bCatchupIsDrivingAway = false;        //Custom catching-up checks
    public bool m_bCatchupActive = true;                //If we slow down if the player is too far away and driving towards us (if they are behind, drive slower)
    public float m_fCatchupDistance = 150f;             //How far away is far enough to slow down for?
    public float m_fCatchupThrottle = 0.5f;             //How much to slow down if too far away?
    public float m_fBackoffTime = 1f;                   //How long to back off?
    public float m_fBackoffThrottle = 0.5f;             //How much to slow down by when backing off?
    public float m_fRamStrength = 50f;					//Force applied when we hit the player.
    public float m_fBoostTime = 1f;                     //How long to boost for?
    public float m_fBoostThrottle = 1.5f;               //How fast to boost?
    public bool m_bFullThrottleMode = false;            //If you're heading in the general area, you just gun it
    public bool m_bProportionalSteering = true;         //If we steer with more thrust? (http://en.wikipedia.org/wiki/Proportional_control)
    public float m_fProportionalSteeringScale = 3f;     //Strength of the proportional controller (higher = more thrust when oversteering)
    public float m_fProportionalSteeringMinAngle = 30f; //Turn angle to limit the proportional steering (improves realism, because cars don't change their steer so much they're usually quite gradual correctionss)
    public float m_fProportionalSteeringMaxAngle = 180f;//Turn angle to limit the proportional steering (improves realism, because cars don't change their steer so much they're usually quite gradual correctionss)
    public float m_fMinHandbrakeSpeed = 10f;            //Using the handbrake can be pretty useful (if it's faster than this speed)
    public float m_fMinHandbrakeAngle = 45f;            //And it's most useful around corners (if the target point is at least this angle to us)
    public float m_fMaxSteerAngle = 45f;                //Steering degrees for fully-clockwise (not needed if m_bAngleBasedSteering is enabled)
    public float m_fStuckReverseTime = 2f;              //How long do we have to be less than 5 metres away from the same place until we reverse?
    public float m_fReverseTime = 2f;                   //How long do we reverse for?
    public float m_fTakedownSensitivity = 0.5f;         //How strong our crash needs to be to cause a takedown
    public float m_fLoseControlSensitivity = 0.2f;      //How strong our crash needs to be to make us lose control
    public float m_fSideLoseControlSensitivity = 0.5f;  //How strong our crash needs to be to make us lose control (from the side)
    public float m_fStunTime = 3f;                      //How long are we stunned after colliding with the cub?

    bool m_bIsCarPhysicsEnabled = true;                 //Remember the car physics state so we can set it back

    CarPhysics m_carPhysics = null;				        //Car physical simulation
    CarVFX m_carVFX = null;				                //Car visual effects
    EDriveState m_eDriveState;							//Current drive state
    public Vector3 m_vDrivePoint;						//Destination
    Vector3 m_vStuckPoint;								//Where were we stuck (if we go stuck)
    float m_fStuckTimer;								//Stuck reverse timer
    float m_fReverseTimer;								//Reversing timer
    int m_nNumRecentReverses;							//Number of times we've reversed recently (if enough and not on a timeout, just teleport)
    float m_fTeleportTimer;							    //Teleporting timeout
    float m_fBackoffTimer;                              //Backoff timer: when we hit a player we cannot back off for a while
    float m_fBoostTimer;                                //Boost timer
    float m_fStunTimer;                                 //Stunned timer

    [System.NonSerialized]
    public Action HitByPlayer = null;                   //Did I get hit by the player?
    [System.NonSerialized]
    public Action Killed = null;                        //Did I die?

    GameObject m_oCollisionVehicle;
    Vector3 m_vPointOfImpact;
    float m_fImpactStrength;
    Vector3 m_vImpactVelocity;
    float m_fTakedownTimer;
    float m_fSettleTimer;
    GameObject m_InstaramTakedownObject;                //Which object have we collided with (if any) that was a special instaram takedown object?

    void Awake () {
        //Get our car physics
        m_carPhysics = transform.GetComponent<CarPhysics>();
        m_carVFX = GetComponent<CarVFX>();
        if (m_carPhysics == null) {
            Debug.Log("ERROR: " + name + " has no CarPhysics script so cannot move - please add it now.");
            return;
        }
        // Remembered so the spin states can put CarPhysics back as it was rather than always
        // enabling it.
        m_bIsCarPhysicsEnabled = m_carPhysics.enabled;

        //Override some car physics settings
        m_carPhysics.m_bAngleBasedSteering = true;
        // Angle-based steering is forced on here, so the angle branches in Update are the ones
        // used unless something clears the flag later.
        m_carPhysics.m_bProportionalSteering = m_bProportionalSteering;
        m_carPhysics.m_fProportionalSteeringScale = m_fProportionalSteeringScale;
        m_carPhysics.m_fProportionalSteeringMinAngle = m_fProportionalSteeringMinAngle;
        m_carPhysics.m_fProportionalSteeringMaxAngle = m_fProportionalSteeringMaxAngle;

        //Remember our position
        m_vStuckPoint = transform.position;

        //Run it on the static mode if it's just a static offroad car
        if (m_bIsStatic) {
            ChangeDriveState(EDriveState.k_eStatic);
        }
    }

    void Update() {
        if (Time.timeScale==0f || LevelManager.Get.IsCutsceneControlling(this.gameObject)) {
            // The stuck timer is pushed forward every paused or cutscene frame. Otherwise the
            // pause would count as stuck time and force a reverse on resume. SetControls is not
            // called on these frames.
            m_fStuckTimer = Time.time + m_fStuckReverseTime;
            return;
        }

        //Get our local velocity
        Vector3 vLocalVelocity = transform.InverseTransformDirection(rigidbody.velocity);

        //Control variables
        float fThrottle = 0f;				//Final throttle
        float fSteer = 0f;					//Final steer
        bool bHandbrake = false;			//Final handbrake

        //Notify that we've been killed
        if (m_carPhysics.GetHealth() <= 0)
        {
            // This fires on every Update while health stays at or below zero, not once. Handlers
            // must tolerate repeats.
            if (Killed != null)
            {
                Killed();
            }
        }

        //Drive to a point
        switch (m_eDriveState) {
            case EDriveState.k_eDriveToPoint: {
                    //Determine the vector to the target position
                    Vector3 vToTarget = m_vDrivePoint - transform.position;
                    // Height is ignored, so slopes change neither the distance tests nor the turn
                    // angle.
                    vToTarget.y = 0f;

                    //We're already there? Stop moving then
                    if (vToTarget.sqrMagnitude < k_fStuckDistSqr) {
                        m_fStuckTimer = Time.time + m_fStuckReverseTime;
                        break;
                    }

                    //Determine the angle we need to turn
                    Quaternion thisRot = transform.rotation;
                    Quaternion targetRot = Quaternion.LookRotation(vToTarget, Vector3.up);
                    // Quaternion.Angle is unsigned (0..180), and it also counts any pitch or roll
                    // of the car against the flat target rotation.
                    float fAngleDiff = Quaternion.Angle(thisRot, targetRot);

                    //Determine left or right
                    Vector3 vCross = Vector3.Cross(transform.forward, vToTarget);
                    float fCrossDir = vCross.y;
                    // A negative cross y means the target is to our left, so negative steer turns
                    // left.
                    if (fCrossDir < 0f) {
                        fAngleDiff = -fAngleDiff;
                    }

                    //Set the car's steering
                    if (m_carPhysics.m_bAngleBasedSteering) {
                        fSteer = fAngleDiff;
                    } else {
                        // For example, a 22.5 degree error with a 45 degree max steer gives 0.5.
                        fSteer = Mathf.Clamp(fAngleDiff / m_fMaxSteerAngle, -1f, 1f);
                    }

                    //Set the car's controls
                    if (m_bFullThrottleMode && vToTarget.sqrMagnitude>k_fFullThrottleMinDistSqr) {
                        fThrottle = 1f;
                    } else {
                        if (m_carPhysics.m_bAngleBasedSteering) {
                            // Angle mode: throttle falls by 1 for every 45 degrees of steer and is
                            // clamped to 0.1..1. The 1.1 start keeps small errors at full
                            // throttle. For example, 9 degrees gives 0.9, 45 degrees or more gives
                            // 0.1, and 0 degrees gives 1.1, which is clamped to 1.
                            fThrottle = Mathf.Clamp(1.1f - Mathf.Abs(fSteer / k_fMinThrottleAngle), k_fMinThrottle, 1f);
                        } else {
                            fThrottle = Mathf.Clamp(1.1f - Mathf.Abs(fSteer), k_fMinThrottle, 1f);
                        }
                    }

                    //Back off if we're too far in front and driving towards us
                    if (m_bCatchupActive) {
                        GameObject oPlayer = LevelManager.GetPlayer1();
                        Vector3 vPlayerToUs = transform.position - oPlayer.transform.position;
                        float fPlayerDistSqr = vPlayerToUs.sqrMagnitude;
                        // Squared distances are compared. 150 m gives 22500.
                        if (fPlayerDistSqr > m_fCatchupDistance * m_fCatchupDistance) {
                            // With custom checks on, m_bCatchupIsDrivingAway is left as set by
                            // other code.
                            if (!m_bCatchupCustomDrivingAway) {
                                // A positive value means we face away from the player, so we are
                                // ahead and pulling away.
                                float fDotVelocity = Vector3.Dot(transform.forward, vPlayerToUs);
                                m_bCatchupIsDrivingAway = fDotVelocity>0f;
                            }
                            if (m_bCatchupIsDrivingAway) {
                                fThrottle = Mathf.Min(fThrottle, m_fCatchupThrottle);
                            }
                        }
                    }

                    //Back off if crashed into player
                    if (m_fBackoffTimer > Time.time) {
                        fThrottle = Mathf.Min(fThrottle, m_fBackoffThrottle);
                    }

                    //Boost for a short while if our backoff timer has expired
                    if (m_fBoostTimer > Time.time) {
                        fThrottle = m_fBoostThrottle;
                    }

                    //Use our handbrake?
                    if (Mathf.Abs(fAngleDiff) > m_fMinHandbrakeAngle && vLocalVelocity.z > m_fMinHandbrakeSpeed) {
                        bHandbrake = true;
                    }

                    //Check if we're stuck
                    Vector3 vStuckDist = transform.position - m_vStuckPoint;
                    // The stuck point follows the car whenever it moves more than 1 m from it. We
                    // count as stuck only after staying within 1 m for m_fStuckReverseTime.
                    if (vStuckDist.sqrMagnitude>k_fStuckDistSqr) {
                        m_vStuckPoint = transform.position;
                        m_fStuckTimer = Time.time + m_fStuckReverseTime;
                    }

                    //Reset the recent reverses counter after a while
                    if (Time.time - m_fReverseTimer > m_fStuckReverseTime * 2f) {
                        m_nNumRecentReverses = 0;
                    }

                    //Stuck? Reverse or Teleport
                    if (Time.time > m_fStuckTimer) {
                        // The count rises on each entry to reversing, so the third reverse inside
                        // the window teleports instead.
                        if (this.IsCompletelyStuck()) {
                            ChangeDriveState(EDriveState.k_eTeleporting);
                        } else {
                            ChangeDriveState(EDriveState.k_eReversing);
                        }
                    }

                    //No health? Stop driving to point
                    if (m_carPhysics.GetHealth() <= 0) {
                        ChangeDriveState(EDriveState.k_eNone);
                    }
                }
                break;

            //Reversing state
            case EDriveState.k_eReversing: {
                    //Reverse
                    fThrottle = -1f;

                    //Go back to the drive state if our reverse timer expires
                    if (Time.time > m_fReverseTimer) {
                        ChangeDriveState(EDriveState.k_eDriveToPoint);
                    }
                }
                break;

            //Teleporting
            case EDriveState.k_eTeleporting: {
                    //Determine the distance of the teleport point and us to the camera
                    Vector3 vCamToUs = transform.position - LevelManager.Get.GetCameraLookPoint();
                    Vector3 vCamToTarget = m_vDrivePoint - LevelManager.Get.GetCameraLookPoint();
                    vCamToUs.y = vCamToTarget.y = 0;

                    //Only teleport if we're far from both of us
                    if ((vCamToUs.sqrMagnitude>k_fTeleportCamDistSqr && vCamToTarget.sqrMagnitude>k_fTeleportCamDistSqr) || Time.time>m_fTeleportTimer) {
                        //Teleport to the drive point
                        transform.position = m_vDrivePoint;

                        //Fix the rotation too
                        Vector3 vForward = transform.forward;
                        // The pitch is dropped so the car lands level, keeping its heading.
                        vForward.y = 0f;
                        transform.rotation = Quaternion.LookRotation(vForward, Vector3.up);

                        //Go back to the drive state
                        ChangeDriveState(EDriveState.k_eDriveToPoint);
                    }
                }
                break;

            case EDriveState.k_eLoseControl: {
                    //If we're off the ground, reset the settle timer, we can't land
                    if (Mathf.Abs(transform.position.y - LevelManager.GetRoadHeight()) > k_fLandedMaxHeightDiff || rigidbody.velocity.sqrMagnitude>1f) {
                        m_fSettleTimer = Time.time;
                    }
                    
                    //Settled or timeout
                    if (Time.time > m_fSettleTimer || Time.time > m_fTakedownTimer) {
                        ChangeDriveState(EDriveState.k_eDriveToPoint);
                    }
                }
                break;

            case EDriveState.k_eTakedown: {
                    //If we're off the ground, reset the settle timer, we can't land
                    if (Mathf.Abs(transform.position.y - LevelManager.GetRoadHeight()) > k_fLandedMaxHeightDiff || rigidbody.velocity.sqrMagnitude>1f) {
                        m_fSettleTimer = Time.time;
                    }

                    //Settled or timeout
                    if (Time.time>m_fSettleTimer || Time.time>m_fTakedownTimer) {
                        if (m_bIsStatic) {
                            ChangeDriveState(EDriveState.k_eStatic);
                        } else {
                            ChangeDriveState(EDriveState.k_eDriveToPoint);
                        }
                    }

                    //If we're falling, use a bit of drag
                    if (rigidbody.velocity.y<0f) {
                        // Once falling starts, drag drops to near zero for the rest of the state;
                        // nothing here raises it again.
                        rigidbody.drag = k_fTakedownFallingDrag;
                    }
                }
                break;

            case EDriveState.k_eStunned: {
                    //Wait until the stun timer has expired
                    if (Time.time > m_fStunTimer) {
                        ChangeDriveState(EDriveState.k_eDriveToPoint);
                    }
                }
                break;
        }

        //Set the car's control
        m_carPhysics.SetControls(fThrottle, fSteer, bHandbrake);
    }

    /// <summary>
    /// Runs the old state's exit work first, then the new state's entry work, and only then stores
    /// the new state. The exit branch relies on m_eDriveState still being the old state. When going
    /// from lose control to takedown, physics is re-enabled on exit and disabled again on entry.
    /// </summary>
    public void ChangeDriveState(EDriveState eNewDriveState) {
        //Currently disabling CarPhysics in some states, so we need to enable it by default here
        //CarPhysics should remain enabled all the time to ease this control burden
        switch (m_eDriveState) {
            case EDriveState.k_eDriveToPoint:
                {
                }
                break;

            case EDriveState.k_eReversing:
                {
                }
                break;

            case EDriveState.k_eTeleporting:
                {
                }
                break;

            case EDriveState.k_eLoseControl:
                {
                    m_carPhysics.RestoreSettings();
                    m_carPhysics.enabled = m_bIsCarPhysicsEnabled;
                    // Removes roll but keeps pitch.
                    transform.rotation = Quaternion.LookRotation(transform.forward, Vector3.up);
                }
                break;

            case EDriveState.k_eTakedown:
                {
                    m_carPhysics.RestoreSettings();
                    m_carPhysics.enabled = m_bIsCarPhysicsEnabled;
                    // The car is snapped back to road height before it is levelled.
                    transform.position = new Vector3(transform.position.x, LevelManager.GetRoadHeight(), transform.position.z);      //A car never takes off (avoids problems with AI's cars getting hit, flying and picking up instaram objects)
                    transform.rotation = Quaternion.LookRotation(transform.forward, Vector3.up);
                    // Pitch is removed as well, so the car ends flat on its heading.
                    Vector3 vForward = transform.forward;
                    vForward.y = 0f;
                    transform.rotation = Quaternion.LookRotation(vForward, Vector3.up);
                    // Undoes any takedown camera FOV change.
                    LevelManager.GetCameraScript().m_fTargetFOV = LevelManager.GetCameraScript().m_fDefaultFOV;
                }
                break;

            case EDriveState.k_eStunned:
                {
                    m_carPhysics.RestoreSettings();
                    m_carPhysics.enabled = m_bIsCarPhysicsEnabled;
                    transform.rotation = Quaternion.LookRotation(transform.forward, Vector3.up);
                }
                break;
        }

        switch (eNewDriveState) {
            case EDriveState.k_eNone: {
                    m_carPhysics.Halt();
                }
                break;

            case EDriveState.k_eDriveToPoint: {
                    m_fStuckTimer = Time.time + m_fStuckReverseTime;
                }
                break;

            case EDriveState.k_eReversing: {
                    m_fReverseTimer = Time.time + m_fReverseTime;
                    m_nNumRecentReverses += 1;
                }
                break;

            case EDriveState.k_eTeleporting: {
                    m_fTeleportTimer = Time.time + k_fTeleportTimeOut;
                }
                break;

            case EDriveState.k_eLoseControl: {
                    //Increase the drag for decaying force
                    rigidbody.drag = k_fLoseControlDrag;
                    rigidbody.angularDrag = k_fLoseControlAngularDrag;

                    // Only the Y-rotation freeze bit is cleared; other constraints stay.
                    rigidbody.constraints &= ~RigidbodyConstraints.FreezeRotationY;     //Unfreeze rotation so we can lose control

                    //Apply force from impact
                    m_carPhysics.enabled = false;
                    Vector3 vForceDirection = (transform.position - m_vPointOfImpact).normalized;
                    // Scaling by mass with Impulse gives a velocity change of strength × 25 m/s.
                    // For example, strength 0.4 gives 10 m/s.
                    rigidbody.AddForce(vForceDirection * m_fImpactStrength * k_fLoseControlForceScale * rigidbody.mass, ForceMode.Impulse);
                    rigidbody.AddTorque(Vector3.up * m_fImpactStrength * k_fLoseControlTorqueScale * (1f + rigidbody.angularDrag) * rigidbody.mass, ForceMode.Impulse);

                    //How long before we start resisting our car's control
                    m_fTakedownTimer = Time.time + k_fLoseControlTime;
                }
                break;

            case EDriveState.k_eTakedown: {
                    //Increase the drag for decaying force
                    rigidbody.drag = k_fTakedownDrag;
                    rigidbody.angularDrag = k_fTakedownAngularDrag;

                    // All constraints are replaced, so the car can tumble on every axis.
                    rigidbody.constraints = RigidbodyConstraints.None;     //Let's see if an unclamped rotation feels a bit more satisfying 

                    //Apply force from impact
                    m_carPhysics.enabled = false;
                    if (m_carVFX) {
                        m_carVFX.SetTargetMarkerActive(false);
                    }
                    rigidbody.AddExplosionForce(m_fImpactStrength * k_fImpactStrengthForceScale * rigidbody.mass, m_vPointOfImpact, k_fImpactExplosionRadius, k_fImpactExplosionDepth, ForceMode.Impulse);
                    Vector3 vTorqueDirection = (m_vPointOfImpact - transform.position).normalized;
                    // The axis is horizontal and at right angles to the impact direction, so the
                    // car tips over away from the hit instead of spinning flat.
                    Vector3 vTorqueAxis = Vector3.Cross(vTorqueDirection, Vector3.up);
                    rigidbody.AddTorque(vTorqueAxis * m_fImpactStrength * k_fImpactStrengthTorqueScale * (1f + rigidbody.angularDrag) * rigidbody.mass, ForceMode.Impulse);

                    //How long before we can land again
                    m_fTakedownTimer = Time.time + k_fTakedownTime;

                    //Do slow-mo for takedowns, so they're more exciting
                    if (LevelManager.Get.IsAPlayer(gameObject) || LevelManager.Get.IsAPlayer(m_oCollisionVehicle)) {
                        LevelManager.Get.DoSlowMotion();
                    }

                    //Score Multi-Kill: add this takedown to the list, this is used for scoring bonus points
                    if (LevelManager.Get.IsAPlayer(m_oCollisionVehicle)) {
                        // Only takedowns caused by a player are scored.
                        LevelManager.Get.ScoreTakedown(gameObject, m_carPhysics.DetermineCollisionSide(m_vImpactVelocity.normalized));
                    }
                }
                break;

            // Stun applies no impulse; it only raises drag and hands the car to the rigidbody for
            // m_fStunTime.
            case EDriveState.k_eStunned: {
                    //Increase the drag for decaying force
                    rigidbody.drag = k_fLoseControlDrag;
                    rigidbody.angularDrag = k_fLoseControlAngularDrag;

                    rigidbody.constraints &= ~RigidbodyConstraints.FreezeRotationY;     //Unfreeze rotation so we can lose control

                    //Apply force from impact
                    m_carPhysics.enabled = false;

                    //How long before we start resisting our car's control
                    m_fStunTimer = Time.time + m_fStunTime;
                }
                break;
        }
        m_eDriveState = eNewDriveState;
    }

    public EDriveState DriveState {
        get { return m_eDriveState; }
    }

    public bool IsCompletelyStuck() {
        // With the default of 3, the third recent reverse returns true.
        return m_nNumRecentReverses>=k_nNumReversesBeforeTeleport;
    }

    public void DoBackOff() {
        m_fBackoffTimer = Time.time + m_fBackoffTime;
    }

    public void DoBoost() {
        m_fBoostTimer = Time.time + m_fBoostTime; 
    }

    public void SetInstaramObject(GameObject instaramObject) {
        m_InstaramTakedownObject = instaramObject;
    }

    void OnCollisionEnter(Collision collision) {
        //Special for instaram, sometimes the instaram collider works/is registered, sometimes it's not?! So we need to check for instaram takedowns specially to give that 'Insta-' effect
        //(Instaram spawned away from AI car and it hit the AI but didn't register a collision) so use the "m_InstaramTakedownObject" to 'save' this takedown until we 'stay' in the collision
        bool bForceCollideSideAngle = false;
        bool bTakedownAttempt = false;
        // A pending instaram object is used up on its first matching contact. It forces a takedown
        // attempt and skips the moving-away test.
        if (m_InstaramTakedownObject && m_InstaramTakedownObject == collision.gameObject) {
            m_InstaramTakedownObject = null;
            bForceCollideSideAngle = true;
            bTakedownAttempt = true;
        }

        //If we're already destroyed, no point in any of this, just reset the instaram object just in case, and exit
        if (m_carPhysics && m_carPhysics.GetHealth() <= 0) {
            m_InstaramTakedownObject = null;
            return;
        }

        //Are we hit by a car?
        CarPhysics colliderPhysics = collision.gameObject.GetComponent<CarPhysics>();
        if (colliderPhysics != null) {
            //Are we hit by a player?
            if (LevelManager.Get.IsAPlayer(collision.gameObject)) {
                if (HitByPlayer != null) {
                    HitByPlayer();
                }
            }

            //Always collide with the player, but only collide with other enemies if we're a felon
            if (LevelManager.Get.IsAPlayer(collision.gameObject) || !LevelManager.Get.IsAFelon(gameObject)) {
                //If we're able to be hit
                if (m_eDriveState != EDriveState.k_eNone && m_eDriveState != EDriveState.k_eTakedown) {
                    //Determine force and direction of collision
                    float fCollisionMagnitude = collision.relativeVelocity.magnitude;
                    Vector3 vCollisionDir = collision.relativeVelocity / fCollisionMagnitude;

                    //Remember collision variables
                    m_oCollisionVehicle = collision.gameObject;
                    m_vPointOfImpact = collision.contacts[0].point;

                    //This impact came from an instaram object, so I want it to connect even if travelling opposite ways
                    if (!bForceCollideSideAngle) {
                        //Determine whether the car we're being hit by is moving towards us or away (we shouldn't take hits from cars right on our tail)
                        float fCollisionVelZ = -Vector3.Dot(rigidbody.velocity, vCollisionDir);
                        float fCollisionForwardSpeed = fCollisionVelZ / fCollisionMagnitude;
                        if (fCollisionForwardSpeed > k_fMaxImpactVelocityProportion) {
                            return;     //Don't let it affect us
                        }
                    }

                    //Determine where the car collided with
                    CarPhysics.ECollisionSide eCollisionDir = colliderPhysics.DetermineCollisionSide(-vCollisionDir);
                    // Hits on the other car's rear never change our state.
                    if (eCollisionDir != CarPhysics.ECollisionSide.k_eRear) {
                        //Use the force from the collision to strength the impact
                        m_fImpactStrength = Mathf.Clamp01(fCollisionMagnitude / k_fMaxImpactStrengthVelocity);
                        m_vImpactVelocity = collision.relativeVelocity;

                        //If the car that hit us is invulnerable against us (super-cub), ensure our impact sensitivity is reached regardless
                        if (colliderPhysics.IsInvulnerableAgainst(this.gameObject)) {
                            m_fImpactStrength = Mathf.Max(m_fImpactStrength, m_fTakedownSensitivity);
                        }

                        //Determine our collision side too: if we're hit on the left or right, use our lose-control sensitivity, instead of our takedown sensitivity
                        CarPhysics.ECollisionSide ourCollisionSide = m_carPhysics.DetermineCollisionSide(vCollisionDir);

                        //If we're far enough away from the player and we've been taken down relative to our sensitivity, let's do a takedown, else just lose control
                        if (LevelManager.Get.CanScore() && m_fImpactStrength >= m_fTakedownSensitivity) {
                            if (eCollisionDir==CarPhysics.ECollisionSide.k_eFront || bTakedownAttempt) {
                                if (ourCollisionSide != CarPhysics.ECollisionSide.k_eRear) {
                                    ChangeDriveState(EDriveState.k_eTakedown);
                                    colliderPhysics.DoTakedownRecoil(collision);
                                    return;
                                }
                            }
                        }
                        //Lose control (but not if we're on a takedown - we need it to be consistent)
                        if (eCollisionDir == CarPhysics.ECollisionSide.k_eLeftOrRight) {
                            //If we're not taken down from the back, lose control cus we're hit on our side
                            if (m_fImpactStrength>=m_fSideLoseControlSensitivity && m_eDriveState!=EDriveState.k_eLoseControl) {
                                //Set our impact strength to a halved magnitude (as we shouldn't spin around like we've been hit from the front)
                                m_fImpactStrength *= 0.5f;
                                ChangeDriveState(EDriveState.k_eLoseControl);
                                // This must come after ChangeDriveState, which sets a 2 second
                                // limit on entry. Side spins are cut to 1 second.
                                m_fTakedownTimer = Time.time + 1f;
                            }
                        } else if (m_fImpactStrength>=m_fLoseControlSensitivity && m_eDriveState!=EDriveState.k_eLoseControl) { 
                            ChangeDriveState(EDriveState.k_eLoseControl);
                        }
                    }
                }
            }
        }
    }

    void OnCollisionStay(Collision collision) {
        //This collision might be from the instaram object
        if (m_InstaramTakedownObject && m_InstaramTakedownObject == collision.gameObject) {
            // Ongoing contact with the pending instaram object replays the enter logic once.
            // The object is then cleared.
            OnCollisionEnter(collision);
            m_InstaramTakedownObject = null;
        }
    }

    void OnCollisionExit(Collision collision) {
        //This collision might be from the instaram object
        if (m_InstaramTakedownObject && m_InstaramTakedownObject == collision.gameObject) {
            m_InstaramTakedownObject = null;
        }

        //If we're already destroyed, no point in any of this, just reset the instaram object just in case, and exit
        if (m_carPhysics && m_carPhysics.GetHealth() <= 0) {
            m_InstaramTakedownObject = null;
            return;
        }
    }

    void OnCollisionDeath(Collision collision) {
        if (collision!=null && collision.gameObject) {
            // Uses the first contact point only.
            OnCollisionDeath(collision.gameObject, collision.contacts[0].point, collision.relativeVelocity);
        }
    }

    void OnCollisionDeath(GameObject collisionObject, Vector3 vPointOfImpact, Vector3 vRelativeVelocity = default(Vector3)) {
        if (collisionObject) {
            //Are we hit by a car?
            CarPhysics colliderPhysics = collisionObject.GetComponent<CarPhysics>();
            if (colliderPhysics != null) {
                //If we're able to be hit
                if (m_eDriveState != EDriveState.k_eNone && m_eDriveState != EDriveState.k_eTakedown) {
                    if (LevelManager.Get.CanScore()) {
                        //Remember collision variables
                        m_oCollisionVehicle = collisionObject;
                        m_vPointOfImpact = vPointOfImpact;
                        // Death always counts as a full-strength takedown.
                        m_fImpactStrength = 1f;

                        ChangeDriveState(EDriveState.k_eTakedown);
                        colliderPhysics.DoTakedownRecoil(vRelativeVelocity);
                    }
                }
            }
        } else {
            Debug.LogError("Trying to perform an OnCollisionDeath event on '" + name + "' but the collision object is null!");
        }
    }

}
