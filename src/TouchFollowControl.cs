using UnityEngine;

[RequireComponent( typeof( TrajectoryPath ))]
[RequireComponent( typeof( CarPhysics ))]
public class TouchFollowControl : MonoBehaviour
{
	private const float k_fCarPhysicsWhipTurnSpeed = 180.0f;
	private const float k_fScreenInputTop = 0.8f; 
	private const float k_fMinWhipVelocity = 45.0f; 
	private const float k_fMaxWhipVelocity = 270.0f; 
	private const float k_fWhipDamping = 180.0f; 
	private const float k_fWhipVelocityLerp = 0.25f; 
	private const float k_fMinWhipLength = 8.0f; 
	private const float k_fPathDistBehindCar = 5.0f; 
	private const float k_fPathDistInFrontCar = 3.0f; 
	private const float k_fMinTouchDistFromCar = 1.0f; 
	private const float k_fInactivityWaitTime = 5.0f; 
	private const float k_fJunctionSearchRadius = 150.0f; 
	private const float k_fJunctionSearchAhead = 4.0f; 
	
	// Public editor options
	public bool m_bDrawPath = true;
	public bool m_bReverseControls = true;
	public bool m_bSpeedControl = true;
	public bool m_bWhipGrabbing = false;

	public bool m_bWhipRoadSnapping = true;
	
	public bool m_bDrawTouchPad = true;
	public GameObject m_oTouchStartPad = null;
	
	// Internal control variables
	private CarPhysics 		m_carPhysics;
	private TrajectoryPath 	m_trajectoryPath;
	private bool m_bValidFirstTouch = false;
	private int  m_nFollowFingerID = -1;
	private float m_fInactivityTimeout = 0.0f;

	// Whip control variables
	private bool m_bWhipGrabbed 				= false;
	private Vector3	m_vWhipVector 				= Vector3.forward;
	private Quaternion m_qWhipRotation 	        = Quaternion.identity;
	private Vector3	m_vWhipPrevVector 			= Vector3.forward;
	private Quaternion m_qWhipPrevRotation 	    = Quaternion.identity;
	private Vector3	m_vWhipTargetVector 		= Vector3.forward;
	private Quaternion m_qWhipTargetRotation 	= Quaternion.identity;
	private float	m_fWhipVelocity 			= 0.0f; // Degrees per second

	//Check to see if all the required controls are there
	void Awake()
	{
		m_carPhysics = GetComponent<CarPhysics>();
		m_trajectoryPath = GetComponent<TrajectoryPath>();
		SetActiveTouchStartPad(false);
	}

	//Turn on inverted steering mode, grab car controls 
	void OnEnable()
	{
		Debug.Log("TouchFollowControl OnEnable()");
		//To make sure the object can be disabled in the editor
		if( !m_carPhysics )
			return;
		
		m_carPhysics.RestoreSettings();
		m_carPhysics.m_bAngleBasedSteering = true;
		m_carPhysics.m_bProportionalSteering = true;
		if (m_bReverseControls)
			m_vWhipVector = -transform.forward * m_trajectoryPath.m_fMaxThrottlePathLength;
		else
			m_vWhipVector = transform.forward * m_trajectoryPath.m_fMaxThrottlePathLength;
		m_qWhipRotation =  Quaternion.LookRotation(m_vWhipVector, Vector3.up);
		m_fWhipVelocity 			= 0.0f;
		
		if (m_bSpeedControl)
			m_trajectoryPath.m_eThrottleMode = TrajectoryPath.EThrottleMode.k_eTargetDistance;
		else
			m_trajectoryPath.m_eThrottleMode = TrajectoryPath.EThrottleMode.k_eFullThrottle;
		
		m_trajectoryPath.m_bAnimatePath = true;
		m_trajectoryPath.m_bDrawPath = true;
		
		SetActiveTouchStartPad(true);
	}
	
	//Restore control settings
	void OnDisable()
	{
		Debug.Log("TouchFollowControl OnDisable()");
		//To make sure the object can be disabled in the editor
		if( !m_carPhysics )
			return;

		m_carPhysics.RestoreSettings();
		SetActiveTouchStartPad(false);
	}

	//Check if there is a touch. Project a point from the touch screen to the road
	//Request a Car Path object to draw a route to this point on the road. 
	//Allow the last point of the route to be dragged about, and the route will update according to this. 
	void Update()
	{
		UpdateTouchStartPad();

		// While paused or in a cutscene the whip is reset to point along the car's axis and any
		// finger being followed is dropped.
		if (Time.timeScale==0.0f || LevelManager.Get.IsCutsceneControlling(gameObject))
		{
			if (m_bReverseControls)
				m_vWhipVector = -transform.forward * m_trajectoryPath.m_fMaxThrottlePathLength;
			else
				m_vWhipVector = transform.forward * m_trajectoryPath.m_fMaxThrottlePathLength;
			m_qWhipRotation =  Quaternion.LookRotation(m_vWhipVector, Vector3.up);
			
			m_bValidFirstTouch = false;
			m_nFollowFingerID = -1;
			return;
		}
		
		if (Input.touchCount > 0)
		{
			Touch[] oTouches = Input.touches; // Only do one call of the input manager to optimise
			
			// Only the finger that started the drag is tracked; other fingers are ignored until it
			// ends or is cancelled.
			for(int i = 0; i<Input.touchCount; i++)
			{
				Touch oTouch = oTouches[i];
				if (m_nFollowFingerID >= 0)	//We were following a finger
				{
					if (oTouch.fingerId == m_nFollowFingerID)
					{
						if (oTouch.phase == TouchPhase.Ended ||
						    oTouch.phase == TouchPhase.Canceled)
						{
							m_bValidFirstTouch = false;
							m_nFollowFingerID = -1;
						}
						else
						{
							if (m_bValidFirstTouch)
								ProcessTouch(oTouch.position, false);
						}
					}
				}
				else	//We weren't following a finger
				{
					// Only a new touch below 80% of the screen height can start following; touches
					// near the top are left for other UI.
					if ((oTouch.phase == TouchPhase.Began) && 
					    ((((float)oTouch.position.y) / Screen.height) < k_fScreenInputTop))
					{
						m_bValidFirstTouch = true;
						m_nFollowFingerID = oTouch.fingerId;
						ProcessTouch(oTouch.position, true);
					}
				}
			}
		}
		else if (Input.GetMouseButton(0))
		{
			// A mouse drag counts only if the button went down below the input limit; holding the
			// button after starting above it does nothing.
			if (m_bValidFirstTouch == false && Input.GetMouseButtonDown(0))
			{
				if ((((float)Input.mousePosition.y) / Screen.height) < k_fScreenInputTop)
				{
					m_bValidFirstTouch = true;
				}
			}
			if (m_bValidFirstTouch)
			{
				ProcessTouch( Input.mousePosition, Input.GetMouseButtonDown(0) ); 
			}
		}
		else if ( Input.GetAxis("Horizontal") != 0 || Input.GetAxis("Vertical") != 0)
		{
			// Move in the axis direction selected
			Vector3 oUp = LevelManager.GetCameraTransform().up;
			// Camera axes are flattened onto the ground so keys steer relative to the view
			// whatever the camera pitch.
			oUp.y = 0;
			oUp.Normalize();
			Vector3 oRight = LevelManager.GetCameraTransform().right;
			oRight.y = 0;
			oRight.Normalize();
			
			Vector3 vPathEndPoint = oRight * Input.GetAxis("Horizontal") + 
				oUp * Input.GetAxis("Vertical");
			vPathEndPoint = vPathEndPoint.normalized * m_trajectoryPath.m_fMaxThrottlePathLength; 
			// In reverse mode the path is drawn behind the car, so the direction is flipped to
			// keep keys pointing the way the car goes.
			if (m_bReverseControls)
				vPathEndPoint = - vPathEndPoint;
			m_vWhipVector = vPathEndPoint;
			m_qWhipRotation = Quaternion.LookRotation( m_vWhipVector, Vector3.up );
			m_fWhipVelocity = 0.0f;
			m_bWhipGrabbed = true;
			
			if (m_bReverseControls)
				m_trajectoryPath.NewBezierPathToCar( transform.position + vPathEndPoint, k_fPathDistBehindCar );
			else
				m_trajectoryPath.NewBezierPathFromCar( transform.position + vPathEndPoint, k_fPathDistInFrontCar );
			
			//Force settings
			m_carPhysics.RestoreSettings();
			m_trajectoryPath.m_eThrottleMode = TrajectoryPath.EThrottleMode.k_eFullThrottle;
			m_trajectoryPath.m_bAnimatePath = true;
			
			// Any input extends the window in which the path is kept for another 5 seconds of real
			// time; after it the path is cleared.
			m_fInactivityTimeout = LevelManager.RealTime + k_fInactivityWaitTime;
		}
		else				//No touches at all
		{
			if (m_bWhipGrabbed)
			{
				// Set up a new tween
				m_bWhipGrabbed = false;
				// The snap target is chosen once, at release, using the whip velocity of the last
				// drag frame.
				DetermineWhipTargetVector();
			}
			m_bValidFirstTouch = false;
		}

		if (!m_bWhipGrabbed)
		{
			// Below 45 deg/s the whip is treated as stopped and no longer rotates, so damping
			// never has to reach exactly zero.
			if (Mathf.Abs(m_fWhipVelocity) > k_fMinWhipVelocity)
			{
				// Rotate the current whip vector
				m_vWhipVector 		= Quaternion.Euler(0.0f, m_fWhipVelocity * Time.deltaTime, 0.0f) * m_vWhipVector;
				m_qWhipRotation 	= Quaternion.LookRotation( m_vWhipVector, Vector3.up );
	
				if (m_bWhipRoadSnapping)
				{
					// Adjust the whip vector towards the target whip vector 
					float fWhipTargetSign = Quaternion.Angle (m_qWhipTargetRotation, m_qWhipRotation);
					float fWhipTargetCross = Vector3.Cross(m_vWhipTargetVector,m_vWhipVector).y;
					if (fWhipTargetCross < 0.0f)
						fWhipTargetSign = - fWhipTargetSign;
					
					//Check if we're opposite to the rotation we've been going.
					if (Mathf.Sign(fWhipTargetSign) != Mathf.Sign(m_fWhipVelocity))
					{
						// Check we are close enough that we snap to the target vector
						if (Mathf.Abs(fWhipTargetSign) < Mathf.Abs(m_fWhipVelocity * Time.deltaTime))
						{
							m_vWhipVector = (m_vWhipTargetVector * m_vWhipVector.magnitude);
							m_fWhipVelocity = 0;
						}
					}
					else
					{
						// Same signs mean the whip has already passed the target, so it snaps
						// straight back and stops.
						m_vWhipVector = (m_vWhipTargetVector * m_vWhipVector.magnitude);
						m_fWhipVelocity = 0;
					}
				}
				else
				{
					// Apply damping to the whip
					if (m_fWhipVelocity > 0.0f)
					{
						// Damping always moves the velocity toward zero and clamps there, so it
						// never flips direction.
						m_fWhipVelocity -= k_fWhipDamping * Time.deltaTime;
						m_fWhipVelocity = Mathf.Max(0.0f, m_fWhipVelocity);
					}
					else
					{
						m_fWhipVelocity += k_fWhipDamping * Time.deltaTime;
						m_fWhipVelocity = Mathf.Min(0.0f, m_fWhipVelocity);
					}
				}
			}

			if( LevelManager.RealTime <=  m_fInactivityTimeout)
			{
				if (m_bReverseControls)
					m_trajectoryPath.NewBezierPathToCar( transform.position + m_vWhipVector, k_fPathDistBehindCar );
				else
					m_trajectoryPath.NewBezierPathFromCar( transform.position + m_vWhipVector, k_fPathDistInFrontCar );
			}
			else
				m_trajectoryPath.ClearPath();

			// While the whip swings free the path is hidden and gives no throttle, and the turn
			// limits are forced to the whip turn speed.
			m_trajectoryPath.m_eThrottleMode = TrajectoryPath.EThrottleMode.k_eNone;
			m_trajectoryPath.m_bAnimatePath = false;
			m_trajectoryPath.m_bDrawPath = false;
			
			m_carPhysics.m_fMaximumTurn = k_fCarPhysicsWhipTurnSpeed;
			m_carPhysics.m_fMinimumTurn = k_fCarPhysicsWhipTurnSpeed;
		}
		else
			m_trajectoryPath.m_bDrawPath = m_bDrawPath;

		m_trajectoryPath.UpdateMesh();
		ApplyControls();
	}
	
	//Steer controls to follow route
	//Reseting the path feedback in the event that the route no longer exists. 
	void ApplyControls()
	{
		float fThrottle = 0.0f;
		float fSteerLeftRight = 0.0f;
		bool bHandbrake = false;

		//If the game is paused, or the cut scene is playing, don't do any controls.
		if (Time.timeScale==0.0f || LevelManager.Get.IsCutsceneControlling(gameObject))
			return;

		if( LevelManager.RealTime <=  m_fInactivityTimeout )
		{
			if (m_bReverseControls)
				m_trajectoryPath.NewBezierPathToCar( transform.position + m_vWhipVector, k_fPathDistBehindCar );
			else
				m_trajectoryPath.NewBezierPathFromCar( transform.position + m_vWhipVector, k_fPathDistInFrontCar );
		}
		else
			m_trajectoryPath.ClearPath();

		m_trajectoryPath.GetControlsToFollowPath(out fThrottle, out fSteerLeftRight,
		                                         out bHandbrake, true, m_bReverseControls);
		
		m_carPhysics.SetControls(fThrottle, fSteerLeftRight, bHandbrake);
	}
	
	//Mauipulate the route created to the touch point by the player. 
	void ProcessTouch(Vector2 vTouch, bool bFirstTouch)
	{
		Vector3 vWorldPos = LevelManager.GetCamera().ScreenToWorldPoint(new Vector3(vTouch.x, vTouch.y,
		                                                                            LevelManager.GetCamera().nearClipPlane));
		Vector3 vDir = vWorldPos - LevelManager.GetCameraTransform().position;
		Vector3 vDirNorm = vDir.normalized;
		// A ray parallel to the ground never meets the car's plane, so the touch is ignored
		// instead of dividing by zero.
		if (vDirNorm.y == 0.0f)
			return;
		
		// Project ray onto flat 2D horizontal plane so that everything is along the ground, a constant distance away
		float fDist = (vWorldPos.y - transform.position.y) / Mathf.Abs (vDirNorm.y);
		
		// Compute touch position and vector from car
		vDirNorm = vDirNorm * fDist;
		vWorldPos = vWorldPos + vDirNorm;
		
		Vector3 vToTouchPosition = vWorldPos - transform.position;
		// Touches within 1 unit of the car (squared length under 1) give no usable direction, so
		// the path is cleared and the inactivity timer is not refreshed.
		if (vToTouchPosition.sqrMagnitude < 1.0f)
		{
			m_trajectoryPath.ClearPath();
			return;
		}
		
		if (!m_bWhipGrabbed)
		{
			Vector3 vToWhipPosition = vWorldPos - (transform.position + m_vWhipVector);
			// With whip grabbing off, any touch takes the whip; with it on, the touch must land
			// within 8 units (64 squared) of the whip's current end.
			if (!m_bWhipGrabbing || vToWhipPosition.sqrMagnitude <= 64.0f) //Magic distance
			{
				m_bWhipGrabbed = true;
			}
		}
		
		if (m_bWhipGrabbed)
		{
			if (bFirstTouch)
			{
				// Update path length and direction (relative to car)
				m_vWhipVector = (vWorldPos - transform.position);
				// Keeps the whip at least k_fMinWhipLength long; 64 is that length squared, so the
				// two must be changed together.
				if (m_vWhipVector.sqrMagnitude < 64.0f) //Magic distance
				{
					m_vWhipVector = m_vWhipVector.normalized * k_fMinWhipLength;
				}
				m_vWhipPrevVector = m_vWhipVector;
				m_qWhipPrevRotation = m_qWhipRotation = Quaternion.LookRotation( m_vWhipVector, Vector3.up );
				m_fWhipVelocity = 0.0f;
			}
			else
			{
				// Store previous vector so we can work out new whip velocity
				m_vWhipPrevVector = m_vWhipVector;
				m_qWhipPrevRotation = m_qWhipRotation;
				// Update path length and direction (relative to car)
				m_vWhipVector = (vWorldPos - transform.position);
				if (m_vWhipVector.sqrMagnitude < 64.0f) //Magic distance
				{
					m_vWhipVector = m_vWhipVector.normalized * k_fMinWhipLength;
				}
				m_qWhipRotation = Quaternion.LookRotation( m_vWhipVector, Vector3.up );
				
				// Work out new whip velocity
				{
					// Calculate the angle the touch movement has deviated from the car center line, in degs
					float fAngleDelta = Quaternion.Angle(m_qWhipPrevRotation, m_qWhipRotation);
					float fAngleCross = Vector3.Cross(m_vWhipPrevVector, m_vWhipVector).y;
					if (fAngleCross < 0.0f)
						fAngleDelta = - fAngleDelta; //-ve angle if turning left
					
					// Clamp so we don't achieve dizzying speeds
					float fTargetVelocity =  Mathf.Clamp( fAngleDelta / Time.deltaTime,
					                                      -k_fMaxWhipVelocity, k_fMaxWhipVelocity);
					
					// Lerp towards target velocity so it doesn't feel too limited
					m_fWhipVelocity = Mathf.Lerp(m_fWhipVelocity, fTargetVelocity, k_fWhipVelocityLerp);
				}
			}
			
			if (m_bReverseControls)
				m_trajectoryPath.NewBezierPathToCar( transform.position + m_vWhipVector, k_fPathDistBehindCar );
			else
				m_trajectoryPath.NewBezierPathFromCar( transform.position + m_vWhipVector, k_fPathDistInFrontCar );
			
			m_carPhysics.RestoreSettings();
			m_trajectoryPath.m_eThrottleMode = TrajectoryPath.EThrottleMode.k_eFullThrottle;
			m_trajectoryPath.m_bAnimatePath = true;
		}
		
		m_fInactivityTimeout = LevelManager.RealTime + k_fInactivityWaitTime;
	}

	//Determine which way to "snap" the whip when the player releases their finger from the screen. 
	void DetermineWhipTargetVector()
	{
		// Falls back to straight ahead of the car; it is flipped along with every other target when
		// reverse controls are on.
		m_vWhipTargetVector = transform.forward;

		RoadAIJunction oJunction = LevelManager.Get.GetClosestJunction(transform.position, k_fJunctionSearchRadius );
		
		if (oJunction != null)
		{
			// A point 4 units ahead inside the junction means the car is entering it, so the whip
			// snaps to the exit on the side it was swinging toward.
			if (oJunction.IsPointWithin(transform.position + transform.forward * k_fJunctionSearchAhead))
			{
				// Go with the movement of the whip, but stick the the road network exits
				Vector3 vTestRight = m_fWhipVelocity > 0.0f ? transform.right : - transform.right;
				bool bDriveRight;
				RoadAISection oTestRoad = oJunction.GetExitRoadFacing(vTestRight, out bDriveRight, -1.0f);
				if (oTestRoad != null)
				{
					if (bDriveRight)
						m_vWhipTargetVector = oTestRoad.transform.forward;
					else
						m_vWhipTargetVector = - oTestRoad.transform.forward;
				}
				else
				{
					// No valid exit for that turn, just got straight ahead
				}
			}
			else
			{
				// Find the closest road and use that for snapping
				Vector3 vLineEnd;
				RoadAISection oTestRoad = oJunction.GetClosestRoad(transform.position, out vLineEnd);
				if (oTestRoad != null)
				{
					// The result is negated, so the snap follows the road axis opposite to what
					// GetDriveDirection reports for the car's heading.
					bool bDriveForward = ! oTestRoad.GetDriveDirection( transform.forward );
					if (bDriveForward)
						m_vWhipTargetVector = oTestRoad.transform.forward;
					else
						m_vWhipTargetVector = - oTestRoad.transform.forward;
				}
				else
				{
					// Shouldn't really happen, but if it did... just go straight ahead
				}
			}
		}
		else
		{
			// Not in a junction, just go straight ahead
		}
		
		if (m_bReverseControls)
			m_vWhipTargetVector = m_vWhipTargetVector * -1.0f;
		
		// Create a quaternion for the new vector
		m_qWhipTargetRotation = Quaternion.LookRotation( m_vWhipTargetVector, Vector3.up );
	}
	
	//Set touch pad active on screen. 
	void SetActiveTouchStartPad(bool bActive)
	{
		if (!m_bDrawTouchPad)
			return;
		if (m_oTouchStartPad == null)
			return;
		if (m_oTouchStartPad.activeSelf == bActive)
			return;
		
		m_oTouchStartPad.SetActive(bActive);
	}
	
	//Update the active status of the start pad. Recalculate the rotation of the trajectory path on screen. 
	void UpdateTouchStartPad()
	{
		if (m_oTouchStartPad == null)
			return;

		// The start pad shows only while the HUD is wanted and the player has been idle past the
		// timeout.
		SetActiveTouchStartPad(LevelManager.Get.IsHUDWanted() && LevelManager.RealTime > m_fInactivityTimeout );
		
		Vector3 vToCamera = LevelManager.GetCameraTransform().position - m_oTouchStartPad.transform.position;
		vToCamera.y = 0.0f;
		float fToCameraDist = vToCamera.magnitude;
		// If the camera is straight above the pad the flattened vector is zero and the pad keeps
		// its last rotation.
		if (fToCameraDist > 0.0f)
		{
			vToCamera = vToCamera / fToCameraDist;
			m_oTouchStartPad.transform.rotation = Quaternion.LookRotation(vToCamera, Vector3.up);
		}
	}
}
