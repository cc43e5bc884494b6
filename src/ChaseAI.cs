/*
 * Drives a car after a target Transform through a small state machine. With no target it idles.
 * Once the target is within a set flat distance, it waits out an engine-start delay and then
 * passes the target position to NavigateAI every frame. Update measures the distance, starts a
 * respawn when the car's CarPhysics health is gone and the target is far away, and then runs the
 * logic for the current state. ChangeAIState does the entry work for each state.
 */
using UnityEngine;

[RequireComponent(typeof(NavigateAI))]
public class ChaseAI : MonoBehaviour
{
    public Transform m_tTarget;

	/// <summary>
	/// Compared squared against the squared distance; the infinite default lets any finite distance
	/// pass, so waiting ends after only the start delay.
	/// </summary>
	public float m_fWaitForTargetProximity = float.PositiveInfinity;

	public bool m_bStopWhenReachTarget;

    public float m_fStartEngineTime;

	/// <summary>
	/// With the infinite default the distance test below can never pass, so the car never respawns
	/// unless this is set.
	/// </summary>
	public float m_fRespawnDistance = float.PositiveInfinity;
	
	private const float k_fBoostTargetProximity = 30f;
    private const float k_fReachTargetProximity = 10f;

    private const float k_fJunctionSearchRadius = 150f;


    private CarPhysics m_carPhysics;
    private DriveAI m_driveAI;
    private NavigateAI m_navigateAI;
    private EAIState m_eAIState;

    /// <summary>
    /// Zero means the start delay has not begun.
    /// </summary>
    private float m_fWaitTimeout;
    private float m_fDecisionTime;

    private const float k_fMinDecisionInterval = 5f;
    private const float k_fMaxDecisionInterval = 15f;

    private float m_fDecisionInterval = 10f;

    public enum EAIState
    {
        k_eNone,
        k_eNoTarget,
        k_eWaitForTarget,
        k_eNavigateToTarget,
        k_eRespawning
    }


    void Awake()
    {
        m_carPhysics = GetComponent<CarPhysics>();
        m_driveAI = GetComponent<DriveAI>();
        m_navigateAI = GetComponent<NavigateAI>();

        if (m_navigateAI == null)
        {
            Debug.Log("ERROR: " + name + " has no NavigateAI script so cannot navigate - please add it now.");
            enabled = false;
            return;
        }

        // Random.value lies in 0..1, so the interval falls between 5 and 15 seconds; for example
        // 0.3 gives 8.
        m_fDecisionInterval = k_fMinDecisionInterval + Random.value * k_fReachTargetProximity;
        m_fDecisionTime = Time.time + m_fDecisionInterval;
    }


    private void Start()
    {
        ChangeAIState(EAIState.k_eNoTarget);
    }


    private void Update()
    {
        // Stays zero with no target, but the state is then NoTarget or Respawning, and neither
        // reads it.
        float fSqrDistToTarget = 0;

        if (m_tTarget != null)
        {
            Vector3 vDistToTarget = m_tTarget.position - transform.position;
            // Height is dropped so only ground-plane distance counts; squared values are compared
            // with squared limits.
            vDistToTarget.y = 0f;
            fSqrDistToTarget = vDistToTarget.sqrMagnitude;

            if (m_carPhysics.GetHealth() <= 0 && fSqrDistToTarget > m_fRespawnDistance * m_fRespawnDistance)
            {
                ChangeAIState(EAIState.k_eRespawning);
            }
        }
        else
        {
            // A respawn in progress continues even without a target; ChangeAIState turns its end
            // into NoTarget.
            if (m_eAIState != EAIState.k_eRespawning)
            {
                ChangeAIState(EAIState.k_eNoTarget);
            }
        }

        switch (m_eAIState)
        {
            case EAIState.k_eNoTarget:
                if (m_tTarget != null)
                {
                    ChangeAIState(EAIState.k_eWaitForTarget);
                }
                break;

            case EAIState.k_eWaitForTarget:
                if (m_fWaitTimeout == 0f)
                {
                    // The timeout is set once, when the target first comes in range; later frames
                    // only wait for Time.time to pass it.
                    if (fSqrDistToTarget < m_fWaitForTargetProximity * m_fWaitForTargetProximity)
                    {
                        m_fWaitTimeout = Time.time + m_fStartEngineTime;
                    }
                }
                else if (Time.time > m_fWaitTimeout)
                {
                    ChangeAIState(EAIState.k_eNavigateToTarget);
                }
                break;

            case EAIState.k_eNavigateToTarget:
                {
                    // m_tTarget is non-null here because Update would already have switched to
                    // NoTarget. Refreshing the point every frame follows a moving target.
                    m_navigateAI.m_vTargetPoint = m_tTarget.position;

                    if (Time.time > m_fDecisionTime)
                    {
                        m_fDecisionTime = Time.time + m_fDecisionInterval;
                    }

                    // Within 10 units (squared 100) the car enters None, which Update has no case
                    // for, so it stays stopped until the target is lost or a respawn starts.
                    if (m_bStopWhenReachTarget && fSqrDistToTarget < k_fReachTargetProximity * k_fReachTargetProximity)
                    {
                        ChangeAIState(EAIState.k_eNone);
                    }
                }
                break;

            case EAIState.k_eRespawning:
                // The car is revived only once DriveAI is no longer teleporting. This includes the
                // case where no teleport was ever started.
                if (m_driveAI.DriveState != DriveAI.EDriveState.k_eTeleporting)
                {
                    m_carPhysics.Revive();

                    ChangeAIState(EAIState.k_eWaitForTarget);
                }
                break;
        }
    }


    public void ChangeAIState(EAIState eNewAIState)
    {
        // A missing target overrides any request, so states that read m_tTarget are never entered
        // without one.
        if (m_tTarget == null)
        {
            eNewAIState = EAIState.k_eNoTarget;
        }

        switch (m_eAIState)
        {
            case EAIState.k_eNone:
                break;

            case EAIState.k_eNoTarget:
                break;

            case EAIState.k_eWaitForTarget:
                break;

            case EAIState.k_eNavigateToTarget:
                break;

            case EAIState.k_eRespawning:
                break;
        }

        switch (eNewAIState)
        {
            case EAIState.k_eNone:
                m_navigateAI.ChangeNavState(NavigateAI.ENavState.k_eNone);
                break;

            case EAIState.k_eNoTarget:
                m_navigateAI.ChangeNavState(NavigateAI.ENavState.k_eNone);
                break;

            case EAIState.k_eWaitForTarget:
                m_navigateAI.ChangeNavState(NavigateAI.ENavState.k_eNone);

                // Clearing the timeout restarts the proximity check and start delay, for example
                // after a respawn.
                m_fWaitTimeout = 0f;
                break;

            case EAIState.k_eNavigateToTarget:
                m_navigateAI.m_vTargetPoint = m_tTarget.position;
                m_navigateAI.ChangeNavState(NavigateAI.ENavState.k_eDriveToTarget);
                break;

            case EAIState.k_eRespawning:
                // Update requests Respawning every frame while the car is dead and far away; this
                // guard starts the teleport only on entry. If no junction lies within 150 units of
                // the target, no teleport starts.
                if (m_eAIState != EAIState.k_eRespawning)
                {
                    RoadAIJunction tClosestJunction = LevelManager.Get.GetClosestJunction(m_tTarget.position, k_fJunctionSearchRadius);
                    if (tClosestJunction != null)
                    {
                        m_navigateAI.ChangeNavState(NavigateAI.ENavState.k_eNone);

                        m_driveAI.m_vDrivePoint = tClosestJunction.transform.position;
                        m_driveAI.ChangeDriveState(DriveAI.EDriveState.k_eTeleporting);
                    }
                }
                break;
        }
        // The state is stored last so the entry code above can still check the previous state.
        m_eAIState = eNewAIState;
    }

	void OnCollisionStay(Collision collision)
    {
        // While the car keeps touching its target, DriveAI is asked to back off on each physics
        // step.
        if (m_tTarget != null && collision.gameObject == m_tTarget.gameObject)
        {
            m_driveAI.DoBackOff();
        }
    }  
}
