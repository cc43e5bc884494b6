/*
 * Steers the car from a horizontal slider driven by touch, mouse drag or the horizontal axis.
 * Update turns input into a 0–1 slider position and hands it to ApplyControls. ApplyControls turns
 * that position into a point around the car, relative to the camera, builds a Bezier path to it,
 * and feeds the path-following controls to CarPhysics. OnEnable and OnDisable switch CarPhysics
 * steering modes on and back off, and OnGUI draws the slider.
 */
using UnityEngine;

[RequireComponent(typeof(CarPhysics))]
[RequireComponent(typeof(TrajectoryPath))]
public class TouchSliderBarControl : MonoBehaviour
{
	//////////////////////////////////////////////////////////////////////////
	// CONSTS
	//////////////////////////////////////////////////////////////////////////
	private const float k_fCarPhysicsTurnSpeed = 360.0f; //To turn with the camera.

	//////////////////////////////////////////////////////////////////////////
	// PUBLIC MEMBERS
	//////////////////////////////////////////////////////////////////////////
	public float m_fSliderWidth			= 0.8f;	// Percentage of screen width slider covers
	public float m_fSliderHeight		= 0.1f;	// Percentage from bottom of screen of slider
	public float	m_fSliderButtonWidth	= 0.05f;	// Percentage of screen width button covers
	public float m_fSliderButtonHeight	= 0.05f;	// Percentage of screen height button covers
	public float m_fSliderPointDistance	= 20.0f; // Distance of drive toward point
	public bool m_bReverseControls = true;
	
	public GUISkin m_hudGUISkin;

	//////////////////////////////////////////////////////////////////////////
	// PRIVATE MEMBERS
	//////////////////////////////////////////////////////////////////////////
	private CarPhysics m_carPhysics;
	private TrajectoryPath m_trajectoryPath;
	private Camera m_camera;

	private float m_fSliderPosition		= 0.5f;	// 0 - 1.0
	private bool m_bGrabbedButton = false;

	//////////////////////////////////////////////////////////////////////////

	void Awake()
	{
		m_carPhysics        = transform.GetComponent<CarPhysics>();
		m_trajectoryPath    = transform.GetComponent<TrajectoryPath>();
		// Takes the first Camera the scene search finds; ApplyControls reads its orientation.
		m_camera            = FindObjectOfType(typeof(Camera)) as Camera;
	}

	void OnEnable()
	{
		if(!m_carPhysics)
		{
			return;
		}

       // Settings are restored before the angle-based and proportional steering flags are set, so
       // the slider starts from the physics defaults.
       m_carPhysics.RestoreSettings();

       m_carPhysics.m_bAngleBasedSteering = true;
       m_carPhysics.m_bProportionalSteering = true;
       m_trajectoryPath.m_bDrawPath = true;
	}

	void OnDisable()
	{
		if(!m_carPhysics)
		{
			return;
		}

        m_carPhysics.RestoreSettings();
	}

	void Update()
	{
		if (Time.timeScale == 0.0f)
		{
			// Frozen time recentres the slider without applying controls.
			m_fSliderPosition = 0.5f;
			return;
		}

		// Calculate slider and slider button positions
		float fSliderLeft = (Screen.width - Screen.width * m_fSliderWidth) * 0.5f;
		// Centre of the slider button in bottom-up screen coordinates, to match touch positions.
		// It is passed by ref but never modified.
		Vector2 vSliderButtonCentre = new Vector2(fSliderLeft + Screen.width * m_fSliderWidth * m_fSliderPosition, Screen.height * m_fSliderHeight);
		Vector2 vHalfButtonSize = new Vector2(Screen.width * m_fSliderButtonWidth * 0.5f, Screen.height * m_fSliderButtonHeight * 0.5f);

		// Apply input to slider
		if(Input.touchCount > 0)
		{
			Touch[] touches = Input.touches;
			for (int i = 0, len = Input.touchCount; i < len; ++i)
			{
				Touch finger = touches[i];
				// Button
				if(finger.phase != TouchPhase.Ended && finger.phase != TouchPhase.Canceled)
				{
					ProcessTouch(finger.position, fSliderLeft, ref vSliderButtonCentre, ref vHalfButtonSize);
				}
			}
		}
		else if(Input.GetMouseButton(0))
		{
			Vector2 vMousePos = Input.mousePosition;
			ProcessTouch(vMousePos, fSliderLeft, ref vSliderButtonCentre, ref vHalfButtonSize);
		}
		else if(Input.GetAxis("Horizontal") != 0.0f)
		{
			// Use steering axis
			m_fSliderPosition = (Input.GetAxis("Horizontal") + 1.0f) * 0.5f;
			m_bGrabbedButton = true;			
		}
        else if (Input.GetAxis("Vertical") > 0)
        {//Reset to centre if you press forward
            m_fSliderPosition = 0.5f;
            m_bGrabbedButton = true;
        }
		else
		{
			// With no input the button is released and the slider recentres. A frame whose touches
			// have all ended does not reach this branch.
			m_fSliderPosition = 0.5f;
			m_bGrabbedButton = false;
		}


		ApplyControls();
	}
	
	private void ApplyControls()
	{
		float	accel = 0.0f;
		float	steer = 0.0f;
		bool	handbrake = false;

		if (Time.timeScale == 0.0f || LevelManager.Get.IsCutsceneControlling(gameObject))
			return;

		// Look direction of 'up' and use a circle to find normals and offset
		if(m_bGrabbedButton)
		{
			// Starts from the camera's down vector flattened onto the ground plane. Rotating it by
			// position × 360 degrees means 0.5 turns 180 degrees to the camera's flattened up, and
			// 0.25 turns 90 degrees.
			Vector3 v = -m_camera.transform.up;
			v.y = 0;
			v.Normalize();

			float fAngle = m_bReverseControls ? -m_fSliderPosition * k_fCarPhysicsTurnSpeed : m_fSliderPosition * k_fCarPhysicsTurnSpeed;
			Quaternion rot = Quaternion.AngleAxis(fAngle, Vector3.up);

			Vector3 v2 = (rot * v);
			Vector3 pos = transform.position;
			// Targets a point m_fSliderPointDistance units from the car along the rotated
			// direction.
			pos += v2 * m_fSliderPointDistance;
            m_trajectoryPath.NewBezierPathFromCar(pos, 0);
		}

		// Runs even when nothing is grabbed, so the car keeps following the last path built.
		m_trajectoryPath.GetControlsToFollowPath(out accel, out steer, out handbrake, true, false);
		m_carPhysics.SetControls(accel, steer, handbrake);
	}

	private void ProcessTouch(Vector2 vTouch, float fSliderLeft, ref Vector2 vSliderCentre, ref Vector2 vHalfButtonSize)
	{
		// A touch must start inside the button's box to grab it; after that, only its x matters
		// and is clamped across the slider's width.
		if (!m_bGrabbedButton)
		{
			// Look for grab
			if(vTouch.x > vSliderCentre.x - vHalfButtonSize.x
				&& vTouch.x < vSliderCentre.x + vHalfButtonSize.x
				&& vTouch.y > vSliderCentre.y - vHalfButtonSize.y
				&& vTouch.y < vSliderCentre.y + vHalfButtonSize.y)
			{
				m_bGrabbedButton = true;
			}
		}
		else
		{
			m_fSliderPosition = Mathf.Clamp01((vTouch.x - fSliderLeft) / (Screen.width * m_fSliderWidth));
		}
	}
	
	void OnGUI()
    {
        if (!LevelManager.Get.IsHUDWanted())
            return;

		if(m_hudGUISkin)
		{
			GUIStyle sliderStyle = m_hudGUISkin.horizontalSlider;
			GUIStyle thumbStyle = m_hudGUISkin.horizontalSliderThumb;
			
			// Slider button width
			thumbStyle.fixedWidth = Screen.width * m_fSliderButtonWidth;

			float fSliderLeft = (Screen.width - Screen.width * m_fSliderWidth) * 0.5f;
			// The GUI measures y down from the top, so the top edge is flipped from the bottom-up
			// height fraction and offset by half the button height.
			float fSliderTop = Screen.height - Screen.height * m_fSliderHeight - Screen.height * m_fSliderButtonHeight * 0.5f;
			Rect sliderRect = new Rect(fSliderLeft, fSliderTop, Screen.width * m_fSliderWidth, Screen.height * m_fSliderButtonHeight);
			
			// Draws the slider for display only; the value it returns is discarded, so the slider
			// position comes from Update alone.
			GUI.HorizontalSlider(sliderRect, m_fSliderPosition, 0.0f, 1.0f, sliderStyle, thumbStyle);
		}
	}	
}
