/*
 * Turns four on-screen direction buttons, the keyboard axes, or touch and mouse input into drive
 * and steer values for CarPhysics each frame. Update clears the four pressed flags and sets them
 * from active touches, from the left mouse button, or failing both from the Vertical and
 * Horizontal axes. ApplyControls then sums the flags into drive and steer commands. OnGUI draws
 * the same screen-fraction rectangles that ProcessTouch tests, nudging pressed ones outward, so
 * the flags also drive the visual feedback. While the component is active, angle-based steering is
 * off, and disabling it restores the car's settings.
 */
using UnityEngine;

[RequireComponent(typeof(TrajectoryPath))]
[RequireComponent(typeof(CarPhysics))]
public class TouchDPadControl : MonoBehaviour
{
    /// <summary>
    /// Positions are fractions of the screen measured from the top-left, as GUI rectangles use. Up
    /// and down sit on the right, and left and right sit on the left.
    /// </summary>
    public Vector2  m_vDPadUpPosition       = new Vector2(0.68f, 0.75f);
    public Vector2  m_vDPadDownPosition     = new Vector2(0.83f, 0.75f);
    public Vector2  m_vDPadLeftPosition     = new Vector2(0.02f, 0.75f);
    public Vector2  m_vDPadRightPosition    = new Vector2(0.17f, 0.75f);

    /// <summary>
    /// Width and height are both this fraction of the screen width, so buttons stay square; on a
    /// 1920-wide screen each is 326.4 pixels.
    /// </summary>
    public float    m_fDPadButtonSize       = 0.17f;
    /// <summary>
    /// Offset for a pressed button, also a fraction of screen width.
    /// </summary>
    public float    m_fDPadButtonMovement   = 0.01f;

    public Texture  m_dPadUpTexture;
    public Texture  m_dPadDownTexture;
    public Texture  m_dPadLeftTexture;
    public Texture  m_dPadRightTexture;

    private CarPhysics      m_carPhysics;
    private TrajectoryPath  m_trajectoryPath;

    private bool            m_bUpPressed            = false;
    private bool            m_bDownPressed          = false;
    private bool            m_bLeftPressed          = false;
    private bool            m_bRightPressed         = false;

    private void Awake()
    {
        m_carPhysics = transform.GetComponent<CarPhysics>();
        m_trajectoryPath = transform.GetComponent<TrajectoryPath>();
        // Lets Update see several touches at once, so steer and drive buttons can be held
        // together.
        Input.multiTouchEnabled = true;
    }

    private void OnEnable()
    {
        if (!m_carPhysics) { return; }
        m_carPhysics.RestoreSettings();
        m_carPhysics.m_bAngleBasedSteering = false;

        m_trajectoryPath.m_bDrawPath = false;
    }

    private void OnDisable()
    {
        if (!m_carPhysics) { return; }
        m_carPhysics.RestoreSettings();
    }

    private void Update()
    {
        // The flags describe only this frame. Clearing them before the pause check means a paused
        // game draws every button unpressed.
        m_bUpPressed = false;
        m_bDownPressed = false;
        m_bLeftPressed = false;
        m_bRightPressed = false;

        if (Time.timeScale == 0.0f) { return; }

        if (Input.touchCount > 0)
        {
            Touch[] touches = Input.touches;
            int iCount = Input.touchCount;

            for (int i = 0; i < iCount; ++i)
            {
                Touch touch = touches[i];
                if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
                {
                    ProcessTouch(touch.position);
                }
            }
        }
        else if (Input.GetMouseButton(0))
        {
            ProcessTouch(Input.mousePosition);
        }
        else
        {
            // Keyboard axes are read only when there is no touch and no mouse press.
            if (Input.GetAxis("Vertical") > 0.0f)
            {
                m_bUpPressed = true;
            }

            if (Input.GetAxis("Vertical") < 0.0f)
            {
                m_bDownPressed = true;
            }

            if (Input.GetAxis("Horizontal") < 0.0f)
            {
                m_bLeftPressed = true;
            }

            if (Input.GetAxis("Horizontal") > 0.0f)
            {
                m_bRightPressed = true;
            }
        }

        ApplyControls();
    }

    private void ApplyControls()
    {
        float   fDrive      = 0.0f;
        float   fSteer      = 0.0f;
        bool    bDrift      = false;

        // Paused or cutscene-driven frames send nothing to CarPhysics.
        if (Time.timeScale == 0.0f || LevelManager.Get.IsCutsceneControlling(gameObject)) { return; }

        // Drive command
        if (m_bUpPressed)
        {
            fDrive++;
        }

        if (m_bDownPressed)
        {
            fDrive--;
        }

        // Turn command
        if (m_bLeftPressed)
        {
            fSteer--;
        }

        if (m_bRightPressed)
        {
            fSteer++;
        }

        // Opposite buttons cancel, so up and down together give a drive of 0; each sum already
        // lies within -1 to 1.
        fSteer = Mathf.Clamp(fSteer, -1.0f, 1.0f);
        fDrive = Mathf.Clamp(fDrive, -1.0f, 1.0f);

        // Drift is always false in this scheme.
        m_carPhysics.SetControls(fDrive, fSteer, bDrift);
    }

    private void ProcessTouch(Vector2 vTouch)
    {
        // Touch and mouse positions count y from the bottom, while the rectangles count from the
        // top, so y is flipped first.
        vTouch.y = Screen.height - vTouch.y;

        Rect rectUp = new Rect(m_vDPadUpPosition.x * Screen.width, m_vDPadUpPosition.y * Screen.height, m_fDPadButtonSize * Screen.width, m_fDPadButtonSize * Screen.width);
        Rect rectDown = new Rect(m_vDPadDownPosition.x * Screen.width, m_vDPadDownPosition.y * Screen.height, m_fDPadButtonSize * Screen.width, m_fDPadButtonSize * Screen.width);
        Rect rectLeft = new Rect(m_vDPadLeftPosition.x * Screen.width, m_vDPadLeftPosition.y * Screen.height, m_fDPadButtonSize * Screen.width, m_fDPadButtonSize * Screen.width);
        Rect rectRight = new Rect(m_vDPadRightPosition.x * Screen.width, m_vDPadRightPosition.y * Screen.height, m_fDPadButtonSize * Screen.width, m_fDPadButtonSize * Screen.width);

        // The else-if chain lets one touch press at most one button, but several fingers can press
        // several.
        if (rectUp.Contains(vTouch))
        {
            m_bUpPressed = true;
        }
        else if (rectDown.Contains(vTouch))
        {
            m_bDownPressed = true;
        }
        else if (rectLeft.Contains(vTouch))
        {
            m_bLeftPressed = true;
        }
        else if (rectRight.Contains(vTouch))
        {
            m_bRightPressed = true;
        }
    }

    private void OnGUI()
    {
        if (!LevelManager.Get.IsHUDWanted()) { return; }

        // Each pressed button shifts away from the pad by the movement offset: up moves up, down
        // moves down, left moves left and right moves right.
        float fUpPressed = (m_bUpPressed) ? m_fDPadButtonMovement * Screen.width : 0.0f;
        float fDownPressed = (m_bDownPressed) ? m_fDPadButtonMovement * Screen.width : 0.0f;
        float fLeftPressed = (m_bLeftPressed) ? m_fDPadButtonMovement * Screen.width : 0.0f;
        float fRightPressed = (m_bRightPressed) ? m_fDPadButtonMovement * Screen.width : 0.0f;
        Rect rectUp = new Rect(m_vDPadUpPosition.x * Screen.width, m_vDPadUpPosition.y * Screen.height - fUpPressed, m_fDPadButtonSize * Screen.width, m_fDPadButtonSize * Screen.width);
        Rect rectDown = new Rect(m_vDPadDownPosition.x * Screen.width, m_vDPadDownPosition.y * Screen.height + fDownPressed, m_fDPadButtonSize * Screen.width, m_fDPadButtonSize * Screen.width);
        Rect rectLeft = new Rect(m_vDPadLeftPosition.x * Screen.width - fLeftPressed, m_vDPadLeftPosition.y * Screen.height, m_fDPadButtonSize * Screen.width, m_fDPadButtonSize * Screen.width);
        Rect rectRight = new Rect(m_vDPadRightPosition.x * Screen.width + fRightPressed, m_vDPadRightPosition.y * Screen.height, m_fDPadButtonSize * Screen.width, m_fDPadButtonSize * Screen.width);

        // A button without a texture is not drawn but still responds to touches.
        if (m_dPadUpTexture)
        {
            GUI.DrawTexture(rectUp, m_dPadUpTexture);
        }

        if (m_dPadDownTexture)
        {
            GUI.DrawTexture(rectDown, m_dPadDownTexture);
        }

        if (m_dPadLeftTexture)
        {
            GUI.DrawTexture(rectLeft, m_dPadLeftTexture);
        }

        if (m_dPadRightTexture)
        {
            GUI.DrawTexture(rectRight, m_dPadRightTexture);
        }
    }
}
