using UnityEngine;

[RequireComponent( typeof( TrajectoryPath ))]
[RequireComponent( typeof( CarPhysics ))]
public class TouchJoyPadControl : MonoBehaviour 
{
	private const float k_fReverseZoneX = 0.1f; 
	private const float k_fStickDiagonal = 0.707106f; 
	private const float k_fMinThrottle = 0.0f; 
	private const float k_fJoyPadToHeadingScale = 2.0f; 
	
	private const string k_sJoyPadBackImg = "HudAnalogueOuterP1.png";
	private const string k_sJoyPadThumbImg = "HudAnalogueInlay.png";
	
	// Public editor options
	public float m_fJoypadCentreX = 0.13f;
	public float m_fJoypadCentreY = 0.83f;
	public float m_fJoypadRadius = 0.12f;
	public float m_fThumbRadius = 0.06f;
	public float m_fDeadZoneX = 0.1f;
	public float m_fDeadZoneY = 0.1f;
	public float m_fMaxReverseSpeed = 5.0f;
	public bool m_bHeadingMode = true;
	public Texture m_joypadBackTexture;
	public Texture m_joypadThumbTexture;
	
	// Internal control variables
	private CarPhysics 		m_carPhysics;
	private TrajectoryPath 	m_trajectoryPath;
	private Vector2 m_vJoypadPosition;
	private bool m_bThumbGrabbed;
	private int	 m_nThumbTouchId = -1;
	
	// Raw GUI values - where items should live on the screen
	private Vector2 m_vJoypadScreenCentre;
	private Vector2 m_vJoypadHalfScreenSize;
	private Vector2 m_vThumbScreenCentre;
	private Vector2 m_vThumbHalfScreenSize;
	private Rect	m_thumbScreenRect;
	   
	private UISprite m_spriteJoyPadBack;
	private UISprite m_spriteJoyPadThumb;


	//Check to see if all the required controls are there
	void Awake()
	{
		m_carPhysics = ((Component)transform).GetComponent<CarPhysics>();
		m_trajectoryPath = ((Component)transform).GetComponent<TrajectoryPath>();

		m_vJoypadPosition = new Vector2(0,0);
	}
	
	void Start()
	{
		UpdateJoyPadScreenCoords();
		
		//Back of pad
		m_spriteJoyPadBack = UI.firstToolkit.addSprite(k_sJoyPadBackImg, 0, 0, -5);
		m_spriteJoyPadBack.setSize(m_vJoypadHalfScreenSize.x*2, m_vJoypadHalfScreenSize.y*2);
		m_spriteJoyPadBack.centerize();
		
		//Thumb			   
		m_spriteJoyPadThumb = UI.firstToolkit.addSprite(k_sJoyPadThumbImg, 0, 0, -6);
		m_spriteJoyPadThumb.setSize(m_vThumbHalfScreenSize.x*2, m_vThumbHalfScreenSize.y*2);
		m_spriteJoyPadThumb.centerize();
		
		//Positions
		Vector3 oPos = m_spriteJoyPadBack.position;			   
		oPos.x = m_vJoypadScreenCentre.x;
		// The sprite toolkit's Y is the negative of the downward screen Y, hence the sign flip.
		oPos.y = -m_vJoypadScreenCentre.y;
		m_spriteJoyPadBack.position = oPos;
		
		oPos = m_spriteJoyPadThumb.position;
		oPos.x = m_vThumbScreenCentre.x;
		oPos.y = -m_vThumbScreenCentre.y;
		m_spriteJoyPadThumb.position = oPos;
		
		m_spriteJoyPadBack.hidden = true;
		m_spriteJoyPadThumb.hidden = true;
	}

	//Turn on inverted steering mode, grab car controls 
	void OnEnable()
	{
		if( !m_carPhysics )
			return;
		
		m_carPhysics.RestoreSettings();
		m_carPhysics.m_bAngleBasedSteering = true;
		m_carPhysics.m_bProportionalSteering = true;
		m_trajectoryPath.m_eThrottleMode = TrajectoryPath.EThrottleMode.k_eTargetDistance;
		m_trajectoryPath.m_bDrawPath = false;
	}

	//Restore control settings
	void OnDisable()
	{
		if( !m_carPhysics )
			return;

		m_carPhysics.RestoreSettings();

		if(m_spriteJoyPadBack != null && m_spriteJoyPadThumb != null)
		{
			m_spriteJoyPadBack.hidden = true;
			m_spriteJoyPadThumb.hidden = true;
		}
	}
	
	//Characterises the resting position of the joy pad's thumb. As well as calculating its true clamped magintude. 
	//Check if there is a touch. Depending on the angle of the thumb stick, create a route on the road
	//If there hasnt been a touch, check for mouse input and treat this as a touch input. 
	void Update()
	{
		UpdateJoyPadScreenCoords();
		
		m_spriteJoyPadBack.hidden = !LevelManager.Get.IsHUDWanted();
		m_spriteJoyPadThumb.hidden = !LevelManager.Get.IsHUDWanted();
		
		if(LevelManager.Get.IsHUDWanted())
		{
		    //Positions
		    Vector3 oPosBack = m_spriteJoyPadBack.position;			   
		    oPosBack.x = m_vJoypadScreenCentre.x;
		    oPosBack.y = -m_vJoypadScreenCentre.y;
		    m_spriteJoyPadBack.position = oPosBack;
		    
		    Vector3 oPos = m_spriteJoyPadThumb.position;
		    oPos.x = m_vThumbScreenCentre.x;
		    oPos.y = -m_vThumbScreenCentre.y;
		    m_spriteJoyPadThumb.position = oPos;
		}
		
		if (Time.timeScale==0.0f || LevelManager.Get.IsCutsceneControlling(gameObject))
		{
			m_vJoypadPosition.x = m_vJoypadPosition.y = 0;
			return;
		}
		
		if (Input.touchCount > 0)
		{
			Touch[] oTouches = Input.touches; // Only do one call of the input manager to optimise
			
			for(int i=0; i<Input.touchCount; i++)
			{
				Touch oTouch = oTouches[i];
				if ((oTouch.phase != TouchPhase.Ended) && 
				    (oTouch.phase != TouchPhase.Canceled))
				{
					ProcessTouch(oTouch.fingerId, oTouch.position);
				}
				else if (m_bThumbGrabbed && oTouch.fingerId == m_nThumbTouchId)
				{
					m_bThumbGrabbed = false;
					m_vJoypadPosition.x = m_vJoypadPosition.y = 0;
				}
			}
		}
		else if (Input.GetMouseButton(0))
		{
			ProcessTouch(0, Input.mousePosition);
		}
		else
		{
			m_vJoypadPosition.x = Input.GetAxis("Horizontal");
			m_vJoypadPosition.y = Input.GetAxis("Vertical");
			
			// Keyboard input is normalized so a diagonal is not stronger than a single axis.
			if ( m_vJoypadPosition.x != 0 || m_vJoypadPosition.y != 0)
				m_vJoypadPosition = m_vJoypadPosition.normalized;
			
			m_bThumbGrabbed = false;
		}
		
		// Modify the input based on the deadzone
		m_vJoypadPosition.x = ( Mathf.Max( Mathf.Abs(m_vJoypadPosition.x) - m_fDeadZoneX, 0.0f ) / (1.0f - m_fDeadZoneX) ) * Mathf.Sign(m_vJoypadPosition.x);
		m_vJoypadPosition.y = ( Mathf.Max( Mathf.Abs(m_vJoypadPosition.y) - m_fDeadZoneY, 0.0f ) / (1.0f - m_fDeadZoneY) ) * Mathf.Sign(m_vJoypadPosition.y);

		ApplyControls();
	}

	//Steer controls to follow route.
	void ApplyControls()
	{
		float fThrottle = 0.0f;
		float fSteerLeftRight = 0.0f;
		bool bHandbrake = false;
		
		//If the game is paused, or the cut scene is playing, don't do any controls.
		if (Time.timeScale==0.0f || LevelManager.Get.IsCutsceneControlling(gameObject))
			return;
		
		// If in heading mode, treat the control stick as a heading and make the car try to follow it
		if (m_bHeadingMode)
		{
			float fHeadingLength = m_vJoypadPosition.magnitude;
			
			Vector3 oUp = LevelManager.GetCameraTransform().up;
			oUp.y = 0;
			oUp.Normalize();
			Vector3 oRight = LevelManager.GetCameraTransform().right;
			oRight.y = 0;
			oRight.Normalize();
			
			Vector3 vPathEndPoint = oRight * m_vJoypadPosition.x + oUp * m_vJoypadPosition.y;
			// Stick deflection sets the path length, up to twice the maximum throttle path length
			// at full tilt.
			vPathEndPoint = vPathEndPoint.normalized * fHeadingLength * m_trajectoryPath.m_fMaxThrottlePathLength * k_fJoyPadToHeadingScale; 
			
			// Set up the path
			m_trajectoryPath.NewBezierPathFromCar(transform.position + vPathEndPoint, 0.0f);
			
			m_trajectoryPath.GetControlsToFollowPath(out fThrottle, out fSteerLeftRight, out bHandbrake, true, false);
		}
		else
		{
			// Directly map joy pad controls to steering
			fSteerLeftRight = Mathf.Clamp(m_vJoypadPosition.x, -1.0f, 1.0f);
			
			// Throttle is full only while the thumb is held, so keyboard input in direct mode
			// steers without driving.
			if (m_bThumbGrabbed)
			{
				fThrottle = 1.0f;
			}
			
			// Pulling almost straight down reverses the throttle, but only while forward speed is
			// below m_fMaxReverseSpeed.
			if ( Mathf.Abs(fSteerLeftRight) < k_fReverseZoneX && m_vJoypadPosition.y < -m_fDeadZoneY )
			{
				if ( transform.InverseTransformDirection( rigidbody.velocity ).z < m_fMaxReverseSpeed)
				{
					fThrottle = - fThrottle;
				}
			}
		}
		
		m_carPhysics.SetControls(fThrottle, fSteerLeftRight, bHandbrake);
	}
	
	//Include device resolution depedancy -> Just use the screen size, since hardcoded values for left and right hand player actually use the screen size too. 	
	void UpdateJoyPadScreenCoords()
	{
		// Calc screen space positions
		m_vJoypadScreenCentre.x = Screen.width * m_fJoypadCentreX;
		m_vJoypadScreenCentre.y = Screen.height * m_fJoypadCentreY;
		m_vJoypadHalfScreenSize.x = Screen.width * m_fJoypadRadius; 
		// Both half sizes are taken from the screen width so the pad stays round on any aspect
		// ratio.
		m_vJoypadHalfScreenSize.y = Screen.width * m_fJoypadRadius; 
		
		m_vThumbScreenCentre.x = m_vJoypadScreenCentre.x + m_vJoypadPosition.x * m_vJoypadHalfScreenSize.x;
		// Screen Y here runs downward, so positive stick Y moves the thumb up.
		m_vThumbScreenCentre.y = m_vJoypadScreenCentre.y - m_vJoypadPosition.y * m_vJoypadHalfScreenSize.y;
		m_vThumbHalfScreenSize.x = Screen.width * m_fThumbRadius;
		m_vThumbHalfScreenSize.y = Screen.width  * m_fThumbRadius;
		
		m_thumbScreenRect.x = m_vThumbScreenCentre.x - m_vThumbHalfScreenSize.x;
		m_thumbScreenRect.y = m_vThumbScreenCentre.y - m_vThumbHalfScreenSize.y;
		m_thumbScreenRect.width = m_vThumbHalfScreenSize.x*2;
		m_thumbScreenRect.height = m_vThumbHalfScreenSize.y*2;
	}
	
	//Process a touch AND act on it. 
	void ProcessTouch(int nTouchId, Vector2 vTouch)
	{
		// Touch input has Y up from the bottom; it is flipped to match the downward-Y layout used
		// for the pad rects.
		vTouch.y = Screen.height - vTouch.y;
		
		if (!m_bThumbGrabbed)
		{
			// A grab must start on the thumb itself; the first frame only records the finger and
			// does not move the stick.
			if (m_thumbScreenRect.Contains(vTouch))
			{
				m_bThumbGrabbed = true;
				m_nThumbTouchId = nTouchId;
			}
		}
		else if (m_nThumbTouchId == nTouchId)
		{
			// Convert screen pos to joypad axys -1 to 1
			m_vJoypadPosition = vTouch - m_vJoypadScreenCentre;
			m_vJoypadPosition.x /= m_vJoypadHalfScreenSize.x; 
			m_vJoypadPosition.y /= m_vJoypadHalfScreenSize.y; 
			
			// Keep thumb stick clamped to circle
			float fStickLength = m_vJoypadPosition.magnitude;
			// Stick is held inside the unit circle; e.g. a touch at (1.2, 0.9) has length 1.5 and
			// becomes (0.8, 0.6).
			if (fStickLength > 1.0f)
				m_vJoypadPosition /= fStickLength;
			
			// Flip up / down
			m_vJoypadPosition.y = - m_vJoypadPosition.y;
		}
	}
}
