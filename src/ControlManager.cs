/*
 * Keeps one slot per control type in an array indexed by the GameManager.EControlType value, and
 * switches the car between input schemes. SelectControlType turns every stored control off,
 * configures the component behind the chosen type, enables only that one, and then passes side
 * settings to a TouchRamControl if the object has one. Follow and Push share one
 * TouchFollowControl, and Draw and Gesture share one TouchDrawControl, so each pair differs only
 * by the flags set here. The other setters reach into the Follow and JoyPad slots to change
 * display and handedness options.
 */
using UnityEngine;

[RequireComponent(typeof(TouchFollowControl))]
[RequireComponent(typeof(TouchJoyPadControl))]
public class ControlManager : MonoBehaviour
{
    private MonoBehaviour[]     m_controls;

    private void Awake()
    {
        // Sized for the seven enum slots filled below. Slots whose component is missing stay null,
        // because RequireComponent guarantees only TouchFollowControl and TouchJoyPadControl.
        m_controls = new MonoBehaviour[7];

        m_controls[(int)GameManager.EControlType.kDPad] = GetComponent<TouchDPadControl>();
        m_controls[(int)GameManager.EControlType.kJoyPad] = GetComponent<TouchJoyPadControl>();
        m_controls[(int)GameManager.EControlType.kSliderBar] = GetComponent<TouchSliderBarControl>();
        m_controls[(int)GameManager.EControlType.kFollow] = GetComponent<TouchFollowControl>();
        m_controls[(int)GameManager.EControlType.kPush] = GetComponent<TouchFollowControl>();
        m_controls[(int)GameManager.EControlType.kDraw] = GetComponent<TouchDrawControl>();
        m_controls[(int)GameManager.EControlType.kGesture] = GetComponent<TouchDrawControl>();
        
    }

    public void SelectControlType(GameManager.EControlType eControlType, bool bRamControlLeft = true, bool bRamControlRight = true)
    {
        // Disables every stored control first, so only the one enabled at the end is active;
        // shared components sit in two slots and are simply toggled twice.
        for (int ctrlIter = 0; ctrlIter < m_controls.Length; ++ctrlIter)
        {
            if (m_controls[ctrlIter])
            {
                // On an active object, enabling before disabling sends even an already-off control
                // through OnEnable and then OnDisable, so the OnDisable teardown of the touch
                // controls shown here, which restores the car settings, runs each time.
                m_controls[ctrlIter].enabled = true;
                m_controls[ctrlIter].enabled = false;
            }
        }

        // With no component for the chosen type, all controls stay disabled and the ram control is
        // left untouched.
        if (m_controls[(int)eControlType] == null)
        {
            return;
        }

        switch (eControlType)
        {
            case GameManager.EControlType.kFollow:
                {
                    TouchFollowControl pusherControl = m_controls[(int)eControlType] as TouchFollowControl;
                    pusherControl.m_bReverseControls = false;
                    pusherControl.m_bSpeedControl = true;
                    break;
                }

            case GameManager.EControlType.kPush:
                {
                    TouchFollowControl pusherControl = m_controls[(int)eControlType] as TouchFollowControl;
                    pusherControl.m_bReverseControls = true;
                    pusherControl.m_bSpeedControl = false;
                    break;
                }

            case GameManager.EControlType.kDraw:
                {
                    TouchDrawControl drawControl = m_controls[(int)eControlType] as TouchDrawControl;
                    drawControl.m_bDynamicControls = false;
                    break;
                }

            case GameManager.EControlType.kGesture:
                {
                    TouchDrawControl drawControl = m_controls[(int)eControlType] as TouchDrawControl;
                    drawControl.m_bDynamicControls = true;
                    break;
                }
        }

        m_controls[(int)eControlType].enabled = true;

        TouchRamControl ramControl = GetComponent<TouchRamControl>();
        if (ramControl)
        {
            ramControl.m_bLeftSideOfScreenActive = bRamControlLeft;
            ramControl.m_bRightSideOfScreenActive = bRamControlRight;
            ramControl.SwitchSides();
        }
    }

    public void SetDrawPath(bool bDrawPathOn)
    {
        if (m_controls[(int)GameManager.EControlType.kFollow])
        {
            TouchFollowControl pusherControl = m_controls[(int)GameManager.EControlType.kFollow] as TouchFollowControl;
            pusherControl.m_bDrawPath = bDrawPathOn;
        }
    }

    public void SetTouchPad(bool bDrawTouchPadOn)
    {
        if (m_controls[(int)GameManager.EControlType.kFollow])
        {
            TouchFollowControl pusherControl = m_controls[(int)GameManager.EControlType.kFollow] as TouchFollowControl;
            pusherControl.m_bDrawTouchPad = bDrawTouchPadOn;
        }
    }

    public void SetControlsLeftHanded(bool bIsControlLeftHanded)
    {
        if (m_controls[(int)GameManager.EControlType.kJoyPad])
        {
            TouchJoyPadControl joypadControl = m_controls[(int)GameManager.EControlType.kJoyPad] as TouchJoyPadControl;
            // A joypad centre left of mid-screen counts as left-handed. Mirroring around 0.5 flips
            // it (0.8 becomes 0.2), and a setting that already matches leaves it alone.
            bool bCurrentlyLeftHanded = (joypadControl.m_fJoypadCentreX < 0.5f);

            if (bIsControlLeftHanded != bCurrentlyLeftHanded)
            {
                joypadControl.m_fJoypadCentreX = 1.0f - joypadControl.m_fJoypadCentreX;
            }
        }
    }
}
