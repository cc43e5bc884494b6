using UnityEngine;


[RequireComponent(typeof(PointPath))]
[RequireComponent(typeof(DriveAI))]
public class FollowRouteAI : MonoBehaviour 
{
	private const float k_fReachPointDist   = 2.0f;

	private const float k_fLookAhead        = 15.0f;

	public PointPath            m_path;

	private DriveAI             m_driveAI;

    private NavigateAI          m_navigateAI;


    private EFollowState        m_eFollowState = EFollowState.k_eNone;

	private float[]             m_fPointPathDistances;

	private Vector3             m_vStartPosition;

	private int                 m_nNextPathPointIndex;

	public enum EFollowState
	{
		k_eNone,
		k_eFollowPath
	}
	
	public bool IsRouteComplete()
	{
		// A route of two or fewer points never reports itself complete.
		if(m_path == null || m_path.m_vPathPoints == null || m_path.m_vPathPoints.Length <= 2 || m_nNextPathPointIndex < m_path.m_vPathPoints.Length - 1)
		{
			 return false;
		}

		return true;
	}

	void Awake()
	{
		m_driveAI = GetComponent<DriveAI>();
        m_navigateAI = GetComponent<NavigateAI>();
        if(m_driveAI == null)
		{
			Debug.Log("ERROR: " + name + " has no DriveAI script so cannot drive - please add it now.", gameObject);
			enabled = false;
			return;
		}

		// This switches DriveAI to full throttle, so speed is not adjusted here.
		m_driveAI.m_bFullThrottleMode = true;

		if(m_path == null || m_path.m_vPathPoints == null)
		{
			m_path = GetComponent<PointPath>();
		
			if(m_path == null || m_path.m_vPathPoints == null || m_path.m_vPathPoints.Length == 0)
			{
				Debug.LogError("ERROR: " + name + " has no PointPath script so has no route to follow - please add one now.", gameObject);
				enabled = false;
				return;
			}
		}

		// Running distance along the path to each point. For points (0,0,0), (3,4,0) and (3,10,0)
		// this gives 0, 5 and 11.
		m_fPointPathDistances             = new float[m_path.m_vPathPoints.Length];
        m_fPointPathDistances[0] = 0.0f;
        m_fPointPathDistances[0] = 0.0f;
		for(int i = 1; i < m_fPointPathDistances.Length; ++i)
		{
			float fPathDist           = (m_path.m_vPathPoints[i] - m_path.m_vPathPoints[i-1]).magnitude;
			m_fPointPathDistances[i] = 0.0f;
			m_fPointPathDistances[i] = m_fPointPathDistances[i-1] + fPathDist;
		}
			
		m_vStartPosition             = transform.position;
		m_nNextPathPointIndex        = 0;
	}

	void Start()
	{
        ChangeFollowState(EFollowState.k_eFollowPath);
    }

	void Update()
	{
		// Nothing updates while the game is paused or a cutscene owns this object.
		if(Time.timeScale == 0.0f || LevelManager.Get.IsCutsceneControlling(gameObject))
		{
			return;
		}

		switch(m_eFollowState)
		{
			case EFollowState.k_eFollowPath:
			
				// Work out how far around the path (from the first path segment) that
				// we've travelled so far...
				Vector3 vNextPathPt  = m_path.m_vPathPoints[m_nNextPathPointIndex];
				Vector3 vToNext      = transform.position - vNextPathPt;

				float fSoFar         = 0.0f;
				Vector3 vPointToGoTo = vNextPathPt;;
				// For the first point there is no earlier path point, so the position where
				// following began stands in as the segment start.
				Vector3 vBack        = m_nNextPathPointIndex == 0 ? m_vStartPosition - vNextPathPt : m_path.m_vPathPoints[m_nNextPathPointIndex-1] - vNextPathPt;

				float fBackLength    = vBack.magnitude;
				if(fBackLength > 0.0f)
				{
					Vector3 vBackNormalized   = vBack * (1.0f/fBackLength);
					// This is the distance still to go to the next point along its segment, not
					// the distance travelled. It is clamped to the segment length and goes
					// negative once the vehicle passes the next point.
					fSoFar = Mathf.Min(Vector3.Dot(vBackNormalized, vToNext), fBackLength);
				}
				
				// Does the drive point fit between the previous and next segment path points 
				// OR is the point somewhere later along the path...
				if(fSoFar >= k_fLookAhead)
				{
					// The look-ahead point still lies on the current segment, (fSoFar - 15) units
					// back from the next point towards the previous one.
					Vector3 vToLookAheadPt = vBack / fBackLength * (fSoFar - k_fLookAhead);
					vPointToGoTo           = vNextPathPt + vToLookAheadPt;
				}
				else
				{
					// Look along all the path segment lengths from the next one onwards to figure
					// out which path segment the drive point occurs on...
					float fDesiredDist = k_fLookAhead - fSoFar;
					// If the look-ahead runs past the last point, no segment matches and the
					// vehicle keeps aiming at the next point.
					for(int i = m_nNextPathPointIndex; i < m_path.m_vPathPoints.Length - 1; ++i)
					{
						float fPrevSegmentDist = (m_fPointPathDistances[i+1] - m_fPointPathDistances[i]);
            			if(fPrevSegmentDist >= fDesiredDist)
						{
							// Found the right segment, so can work out the drive point along it...
							Vector3 vPrevSegmentVec      = m_path.m_vPathPoints[i+1] - m_path.m_vPathPoints[i];
							Vector3 vPrevSegmentPointOff = vPrevSegmentVec * (1.0f/fPrevSegmentDist) * fDesiredDist;
							vPointToGoTo                 = m_path.m_vPathPoints[i] + vPrevSegmentPointOff;
							break;
						}
						else
						{
							// No lest along the path by the segment dist so far...
							fDesiredDist -= fPrevSegmentDist;
						}
					}
				}

				// Set the drive point...
				if(m_navigateAI)
				{
					m_navigateAI.m_vTargetPoint = vPointToGoTo;

                    // Returning here skips the advance below, so the route index stays put until
                    // NavigateAI is driving to its target.
                    if (m_navigateAI.NavState != NavigateAI.ENavState.k_eDriveToTarget)
                        return;
				
                }
                else
                {
                    m_driveAI.m_vDrivePoint = vPointToGoTo;
                }
				
				// If we're close to the drive point, advance to the next one in the path. 
				// If we're at the end we either restart or stop.
				if(fSoFar < k_fReachPointDist)
				{
					m_nNextPathPointIndex++;
					
					if(m_nNextPathPointIndex >= m_path.m_vPathPoints.Length)
					{
						if(m_path.m_bRepeatingPath)
						{
							m_nNextPathPointIndex = 0;
						}
						else
						{
							ChangeFollowState(EFollowState.k_eNone);
							return;
						}
					}
				}


			break;
		}
	}


	public void ChangeFollowState(EFollowState eNewFollowState)
	{
		switch(m_eFollowState)
		{
			case EFollowState.k_eNone:
			break;

			case EFollowState.k_eFollowPath:
			break;
		}
		
		switch(eNewFollowState)
		{
			case EFollowState.k_eNone:
                if (m_navigateAI)
                    m_navigateAI.ChangeNavState(NavigateAI.ENavState.k_eNone);
                else
				    m_driveAI.ChangeDriveState(DriveAI.EDriveState.k_eNone);
				break;

			case EFollowState.k_eFollowPath:

				// The start position is reset on every switch into following, so the first segment
				// runs from wherever the vehicle is at that moment.
				m_vStartPosition = transform.position;

                if (m_navigateAI)
                {
                    m_navigateAI.m_vTargetPoint = m_path.m_vPathPoints[m_nNextPathPointIndex];
                    m_navigateAI.ChangeNavState(NavigateAI.ENavState.k_eDriveToTarget);
                }
                else
                    m_driveAI.ChangeDriveState(DriveAI.EDriveState.k_eDriveToPoint);

                break;
		}

		m_eFollowState = eNewFollowState;
	}
	
}
