/*
 * Turns a finger or mouse drag into a path on the ground plane at the car's height and has the car
 * follow that path through TrajectoryPath. Each active touch is cast from the camera onto that
 * plane. A touch that has just begun starts a new path from the car, and later positions extend
 * it. Every frame, ApplyControls has TrajectoryPath consume the path and convert it into drive,
 * steer and drift values for CarPhysics. In dynamic mode the drag is taken relative to where it
 * began and re-anchored at the car, so the finger can start anywhere.
 */
using UnityEngine;

[RequireComponent(typeof(TrajectoryPath))]
[RequireComponent(typeof(CarPhysics))]
public class TouchDrawControl : MonoBehaviour
{
    public bool         m_bDynamicControls      = false;

    private CarPhysics      m_carPhysics;
    private TrajectoryPath  m_trajectoryPath;
    private Camera          m_camera;

    private Vector3         m_vOrigin;

    /// <summary>
    /// Used as both the minimum and the maximum turn while this control is active.
    /// </summary>
    private const float     k_fCarPhysicsTurnSpeed = 360.0f;

    private void Awake()
    {
        m_carPhysics = transform.GetComponent<CarPhysics>();
        m_trajectoryPath = transform.GetComponent<TrajectoryPath>();
        // Uses whichever Camera the search returns to project touches.
        m_camera = FindObjectOfType(typeof(Camera)) as Camera;
    }

    private void OnEnable()
    {
        if (!m_carPhysics) { return; }
        m_carPhysics.RestoreSettings();
        m_carPhysics.m_fMaximumTurn = k_fCarPhysicsTurnSpeed;
        m_carPhysics.m_fMinimumTurn = k_fCarPhysicsTurnSpeed;
        m_carPhysics.m_bAngleBasedSteering = true;
        m_carPhysics.m_bProportionalSteering = true;

        m_trajectoryPath.m_bDrawPath = true;
    }

    private void OnDisable()
    {
        if (!m_carPhysics) { return; }
        m_carPhysics.RestoreSettings();
    }

    private void Update()
    {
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
                    ProcessTouch(touch.position, touch.phase == TouchPhase.Began);
                }
            }
        }
        else if (Input.GetMouseButton(0))
        {
            ProcessTouch(Input.mousePosition, Input.GetMouseButtonDown(0));
        }

        ApplyControls();
    }

    private void ApplyControls()
    {
        float   fDrive = 0.0f;
        float   fSteer = 0.0f;
        bool    bDrift = false;

        if (Time.timeScale == 0.0f || LevelManager.Get.IsCutsceneControlling(gameObject)) { return; }

        m_trajectoryPath.EatPath();
        m_trajectoryPath.GetControlsToFollowPath(out fDrive, out fSteer, out bDrift, false, false);

        m_carPhysics.SetControls(fDrive, fSteer, bDrift);
    }

    private void ProcessTouch(Vector2 vTouch, bool bFirstTouch)
    {
        Vector3 vNearClipTouchPoint = m_camera.ScreenToWorldPoint(new Vector3(vTouch.x, vTouch.y, m_camera.nearClipPlane));
        Vector3 vDirection = vNearClipTouchPoint - m_camera.transform.position;

        // normalize direction vector
        Vector3 tMoveVec = vDirection.normalized;

        // can't get a reasonable result if this value is zero
        if (tMoveVec.y == 0f) { return; }

        // determine the multiple of tMoveVec that will get to  the overlap plane y
        float fDistMult = (vNearClipTouchPoint.y - this.transform.position.y) / Mathf.Abs(tMoveVec.y);
        tMoveVec *= fDistMult;
        vNearClipTouchPoint += tMoveVec;

        if (m_bDynamicControls)
        {
            if (bFirstTouch)
            {
                m_vOrigin = vNearClipTouchPoint;
            }

            // On the first touch this yields the car position. A later drag from (5,0,5) to
            // (7,0,5) places the point 2 units along x from the car.
            vNearClipTouchPoint = transform.position + (vNearClipTouchPoint - m_vOrigin);
        }

        if (bFirstTouch)
        {
            m_trajectoryPath.NewPathFromCar(vNearClipTouchPoint, 0f);
        }
        else
        {
            m_trajectoryPath.AddPathPoint(vNearClipTouchPoint);
        }
    }
}
