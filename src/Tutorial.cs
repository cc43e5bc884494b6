/*
 * Runs a scripted tutorial as a queue of TutorialState entries, taken in the order set in the
 * inspector. Awake localises the lesson text, records and hides each state's spawn objects, lays
 * out the lesson rectangles and subscribes to game events. The first state starts on the first
 * Update after the intro. SetupState applies a state's limits to the player car, ram control and
 * HUD. Success comes either from checks in Update (distance, steering angle, timer, checkpoints)
 * or from event handlers. Every path goes through StatePerformed, which ignores any success type
 * the current state does not want. It then advances through ChangeState, which calls EndTutorials
 * once the queue is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tutorial : MonoBehaviour
{	
	/// <summary>
	/// Fraction of the lesson text width taken off each side. A 400-pixel rect moves right by 10
	/// and shrinks to 380.
	/// </summary>
	private const float k_fLessonTextBorder = 0.025f;
	private const float k_fLessonCloseTime = 5.0f;
	/// <summary>
	/// Greatest allowed gap, in the units GetCurrentAngle returns, between the guide angle and a
	/// steering target.
	/// </summary>
	private const float k_fSteeringAngleTolerance = 5.0f;
	private const string k_sInGameLanguageSheet = "InGame";
	private const string k_sTutorialLanguageSheet = "TutorialText";

	public TutorialState[] m_tutorialStates;
	public bool m_bAlwaysDisplayHealth = false;

	/// <summary>
	/// Chooses how a state is completed. k_eNone has no success check, and IsCompleted treats a
	/// state with it as finished.
	/// </summary>
	public enum ESuccessState
	{
		k_eNone = 0,
		k_eTime,
		k_eDrove,
		k_eSteered,
		k_eSteeredBothWays,
		k_eRammed,
		k_eInstaRammed,
		k_eSuperCopUsed,
		k_eCheckpoints,
		k_eSmashFelon,
		k_eKillFelon
	}

	[System.Serializable]
	public enum ESide
	{
		k_eNeutral = 0,
		k_eLeft,
		k_eRight
	}

	[System.Serializable]
	public enum ELayout
	{
		k_eNeutral = 0,
		k_eTablet,
		k_ePhone
	}

	[System.Serializable]
	public class TutorialState
	{
		public GameObject m_startLocation;
		public GameObject[] m_oSpawnObjects;
		[System.NonSerialized]
		public Vector3[] m_vPositions;
		public bool m_bUnspawn;

		public GUIManager.GUIImage[] m_lessons;
		public GUIManager.GUIText m_lessonText;
		[System.NonSerialized]
		public GUIStyle m_lessonTextStyle;
		public string[] m_lessonSearchWords;
		public GUIManager.GUIImage[] m_lessonReplaceImages;
		public TailoredLesson[] m_tailoredLessons = null;
		public bool m_bKeepLessonDisplayed = false;

		public int m_nPlayerHealth;

		public bool m_bCanSteer = true;
		public bool m_bCanDrive = true;
		public bool m_bCanRam = true;
		public bool m_bCanSuperCop = true;
		public bool m_bImmortal = false;
		public bool m_bRestartOnTimeLimit = true;
		public float m_fTimeLimit;
		public bool m_bDisplayArrow = true;
		public bool m_bDisplayTouchPad = true;

		public ESuccessState m_eSuccessState;
		/// <summary>
		/// Meaning depends on the success state: distance for k_eDrove, steering angle for both
		/// steering states, and seconds for k_eTime.
		/// </summary>
		public float m_eSuccessValue;
		public GameObject[] m_oCheckpoints;

		public bool m_bFreeze;
		public bool m_bFlash;

		public float m_fSuccessDelay;
		public AudioClip m_successSound;
		public float m_fSuccessVolume = 1.0f;
	}

	[System.Serializable]
	public class TailoredLesson
	{
		public GUIManager.GUIImage m_image;
		public bool m_bAlwaysOn;
		public ESide m_eDisplaySide = ESide.k_eNeutral;
		public ELayout m_eDisplayLayout = ELayout.k_eTablet;
	}
	
	/// <summary>
	/// Also true before the first state starts and after the queue runs out, because m_currentState
	/// is null then.
	/// </summary>
	public bool IsCompleted
	{
		get
		{
			if(m_tutorialStates != null && m_tutorialStates.Length > 0 )
			{
				if( m_currentState == null || m_currentState.m_eSuccessState == ESuccessState.k_eNone)
				{
					return true;
				}
			}
			return false;
		}
	}
		
	Queue<TutorialState> m_states;
	TutorialState m_currentState;
	/// <summary>
	/// Null means no time limit is running. m_fCurrentSuccessDelayTimer works the same way for the
	/// pause after a success.
	/// </summary>
	float? m_fCurrentTutorialTimer = null;
	float? m_fCurrentSuccessDelayTimer = null;
	Vector3 m_vStartingPosition;
	bool m_bReady = false;
	/// <summary>
	/// Far-off spot where spawn objects are parked while hidden.
	/// </summary>
	Vector3 m_vHide = new Vector3(100000.0f, 100000.0f, 100000.0f);

	CheckpointManager m_checkpointManager;
	float? m_fLessonCloseTimer = null;

	bool m_bSteeredPositive = false;
	bool m_bSteeredNegative = false;
	float m_fTimedStateTimer;
	float m_fSteerTarget;

	CameraScript m_cameraScript;
	IngameHUD m_ingameHUD;
	TouchRamControl m_ramControl;
	CarPhysics m_carPhysics;
	public TouchGuide m_touchGuide = null;

	bool m_bDrawLessons = true;

	public string m_sSuccessMessage = "TUTORIAL_SUCCESS_DEFAULT";
	public float m_fTutorialCarSpeed = 120.0f;
	public Color m_lessonBlankWordColor = new Color(0.95f, 0.95f, 0.95f, 1.0f);

	/// <summary>
	/// Set by the level's input event and cleared in SetupState. Once set, it hides tailored
	/// lessons that are not always on.
	/// </summary>
	bool m_lessonRecievedInput = false;

    private void Awake()
    {	
		for(int i = 0; i < m_tutorialStates.Length; ++i)
		{
			m_tutorialStates[i].m_lessonText.m_sText = ZalnoviaCore.Localise( m_tutorialStates[i].m_lessonText.m_sText, k_sTutorialLanguageSheet );
		}
	
		m_sSuccessMessage = ZalnoviaCore.Localise( m_sSuccessMessage, k_sInGameLanguageSheet );

		m_cameraScript = LevelManager.GetCameraScript();

		//setup tutorial array
		if(m_tutorialStates != null && m_tutorialStates.Length > 0 )
		{
			// Copies the array, so dequeuing leaves m_tutorialStates intact for SetupLessonStyles
			// and IsCompleted.
			m_states = new Queue<TutorialState>(m_tutorialStates);
			foreach(TutorialState state in m_tutorialStates)
			{
				state.m_vPositions = new Vector3[state.m_oSpawnObjects.Length];
				for(int j = 0; j < state.m_oSpawnObjects.Length; ++j)
				{
					state.m_vPositions[j] = state.m_oSpawnObjects[j].transform.position;
					// The position is recorded first, so moving the object away does not lose
					// where it belongs.
					state.m_oSpawnObjects[j].transform.position = m_vHide;
					GameObjectSetActive(state.m_oSpawnObjects[j], false);
				}
				foreach(GUIManager.GUIImage lesson in state.m_lessons)
				{
					lesson.ComputeRect(null, -1.0f);
				}
				foreach(TailoredLesson lesson in state.m_tailoredLessons)
				{
					lesson.m_image.ComputeRect(null, -1.0f);
				}
				state.m_lessonText.ComputeRect(null, -1.0f);
				state.m_lessonText.m_pixelRect.x += state.m_lessonText.m_pixelRect.width * k_fLessonTextBorder;
				// Applies the border on both sides after the left edge has moved, then rounds the
				// rect to whole pixels.
				state.m_lessonText.m_pixelRect.width *= 1.0f - (k_fLessonTextBorder * 2.0f);
				GUIManager.RoundRect(ref state.m_lessonText.m_pixelRect);
				foreach(GUIManager.GUIImage replaceImage in state.m_lessonReplaceImages)
				{
					replaceImage.ComputeRect(null, -1.0f);					
				}
			}
		}
		else
		{
			// With no states the component switches off, and returning here skips all event
			// subscriptions.
			enabled = false;
			return;
		}

		//setup player overrides
		GameObject player1 = LevelManager.GetPlayer1();
		m_carPhysics = player1.GetComponent<CarPhysics>();
		
		m_ingameHUD = FindObjectOfType(typeof(IngameHUD)) as IngameHUD;
		m_ramControl = player1.GetComponent<TouchRamControl>();
		
		if (m_states != null)
		{
			m_ramControl.RamStarted += RamPerformed;
			LevelManager.Get.SuperCopActivated += SuperCopPerformed;
		}
		m_touchGuide = GetComponentInChildren<TouchGuide>();

		LevelManager.Get.InputRecieved += InputRecieved;
    }

	private void Start()
	{
		// Runs after every Awake, using the CarPhysics found there to cap the player's speed for
		// the whole tutorial.
		m_carPhysics.OverrideTopSpeed(m_fTutorialCarSpeed);
	}

	/// <summary>
	/// Called from OnGUI every frame, but each state picks its style only once because of the null
	/// check. The heading style is kept unless the text is taller than its rect. In that case the
	/// body style is used, and the replacement images shrink by the ratio of "M" widths. A 20-pixel
	/// heading "M" and a 15-pixel body "M" give 0.75, so a 40×40 image becomes 30×30.
	/// </summary>
	private void SetupLessonStyles()
	{
		if(GUIManager.Get == null)
			return;

		for(int i = 0; i < m_tutorialStates.Length; ++i)
		{
			TutorialState state = m_tutorialStates[i];
			if(state.m_lessonTextStyle == null)
			{
				state.m_lessonTextStyle = GUIManager.Get.m_headingGUIStyle;
				float height = state.m_lessonTextStyle.CalcHeight(new GUIContent(state.m_lessonText.m_sText), state.m_lessonText.m_pixelRect.width);
				if(height > state.m_lessonText.m_pixelRect.height)
				{
					state.m_lessonTextStyle = GUIManager.Get.m_bodyGUIStyle;

					Vector2 headStyleVec = GUIManager.Get.m_headingGUIStyle.CalcSize(new GUIContent("M"));
					Vector2 bodyStyleVec = state.m_lessonTextStyle.CalcSize(new GUIContent("M"));
					float multiplyScale = bodyStyleVec.x / headStyleVec.x;
					for(int j = 0; j < state.m_lessonReplaceImages.Length; ++j)
					{
						state.m_lessonReplaceImages[j].m_pixelRect.width *= multiplyScale;
						state.m_lessonReplaceImages[j].m_pixelRect.height *= multiplyScale;
					}
				}
			}
		}
	}

	/// <summary>
	/// Besides the active flag, it toggles each child Renderer and DriveAI directly so hidden
	/// objects neither draw nor drive.
	/// </summary>
	void GameObjectSetActive(GameObject oObject, bool bActive = true)
	{
		oObject.active = bActive;
		Renderer[] renderes = oObject.GetComponentsInChildren<Renderer>();
		foreach(Renderer r in renderes)
		{
			r.enabled = bActive;
		}
		DriveAI[] driveAIs = oObject.GetComponentsInChildren<DriveAI>();
		foreach(DriveAI ai in driveAIs)
		{
			ai.enabled = bActive;
		}
	}
	
    public void Update()
	{
		if(LevelManager.State == LevelManager.ELevelState.k_eIntro)
			return;

		// The first state is started here, not in Start, so its setup waits until the intro level
		// state is over.
		if(!m_bReady)
		{
			ChangeState();
			m_bReady = true;
		}

		// While a success delay is pending, every other check is skipped. When it runs out, the
		// time limit is cleared and the next state begins.
		if(m_fCurrentSuccessDelayTimer != null)
		{
			if(Time.time > m_fCurrentSuccessDelayTimer)
			{
				m_fCurrentTutorialTimer = null;
				m_fCurrentSuccessDelayTimer = null;
				ChangeState();
			}
			else
			{
				return;
			}
		}

		if(m_currentState != null && 
			!m_currentState.m_bKeepLessonDisplayed && 
			m_fLessonCloseTimer != null && 
			Time.time > m_fLessonCloseTimer)
		{
			m_fLessonCloseTimer = null;
			m_bDrawLessons = false;
		}
		// A restart runs SetupState again, which puts the spawn objects, the player and a new time
		// limit back in place.
		if(m_currentState != null && 
			m_fCurrentTutorialTimer != null && 
			Time.time > m_fCurrentTutorialTimer)
		{
			if(m_currentState.m_bRestartOnTimeLimit)
			{
				SetupState();
			}
			else
			{
				ChangeState();
			}
		}

		if(m_currentState == null)
			return;

		switch(m_currentState.m_eSuccessState)
		{
		case ESuccessState.k_eDrove:
			Vector3 offset = m_vStartingPosition - LevelManager.GetPlayer1().transform.position;
			// Counts straight-line distance from where SetupState left the player, in any
			// direction. A value of 50 succeeds once the car is 50 units away.
			if(offset.magnitude >= m_currentState.m_eSuccessValue)
			{
				StatePerformed(ESuccessState.k_eDrove);
			}
			break;
		case ESuccessState.k_eSteered:
			float angleDiff = Mathf.Abs(m_touchGuide.GetCurrentAngle() - m_fSteerTarget);
			if(angleDiff < k_fSteeringAngleTolerance)
			{
				StatePerformed(ESuccessState.k_eSteered);
			}
			break;
		case ESuccessState.k_eSteeredBothWays:
			if(!m_bSteeredPositive)
			{
				// The positive target is +|value| and the negative one is -|value|. With 30, an
				// angle of 27 meets the positive side (3 < 5), and -28 meets the negative side,
				// since |-28 + 30| = 2. Only the first side reached plays the sound here. The
				// second triggers StatePerformed, which plays it itself.
				float pAngleDiff = Mathf.Abs(m_touchGuide.GetCurrentAngle() - Mathf.Abs(m_currentState.m_eSuccessValue));
				if(pAngleDiff < k_fSteeringAngleTolerance)
				{
					m_bSteeredPositive = true;
					// Shows the guide for the remaining side, using the argument order SetupState
					// uses for positive and negative.
					m_touchGuide.Show(false, true);
					if(!m_bSteeredNegative && m_currentState.m_successSound != null)
					{
						GUIManager.Get.PlayAudioClip(m_currentState.m_successSound, m_currentState.m_fSuccessVolume);
					}
				}
			}
			if(!m_bSteeredNegative)
			{
				float nAngleDiff = Mathf.Abs(m_touchGuide.GetCurrentAngle() + Mathf.Abs(m_currentState.m_eSuccessValue));
				if(nAngleDiff < k_fSteeringAngleTolerance)
				{
					m_bSteeredNegative = true;
					m_touchGuide.Show(true, false);
					if(!m_bSteeredPositive && m_currentState.m_successSound != null)
					{
						GUIManager.Get.PlayAudioClip(m_currentState.m_successSound, m_currentState.m_fSuccessVolume);
					}
				}
			}
			if(m_bSteeredPositive && m_bSteeredNegative)
			{
				StatePerformed(ESuccessState.k_eSteeredBothWays);
			}
			break;
		case ESuccessState.k_eCheckpoints:
			if(m_checkpointManager != null)
			{
				// The manager is ticked here. Completion arrives through its LastCheckpointHit
				// event. Ram, super cop and felon states are completed only by their event
				// handlers.
				m_checkpointManager.Update();
			}
			break;
		case ESuccessState.k_eTime:
			if(Time.time > m_fTimedStateTimer)
			{
				StatePerformed(ESuccessState.k_eTime);
			}
			break;
		}
	}

	public void ChangeState()
	{
		if (m_currentState != null)
		{
			// Objects of the finished state are hidden only when it asks to unspawn. Otherwise
			// they stay in play for later states.
			if(m_currentState.m_oSpawnObjects != null && m_currentState.m_bUnspawn)
			{
				foreach(GameObject obj in m_currentState.m_oSpawnObjects)
				{
					GameObjectSetActive(obj, false);
				}
			}
		}
		m_currentState = null;
		if (m_states != null && m_states.Count > 0)
		{
			m_currentState = m_states.Dequeue();
			SetupState();
		}
		else
		{
			EndTutorials();
		}
	}

	/// <summary>
	/// Used both for entering a state and for restarting it after its time limit.
	/// </summary>
	private void SetupState()
	{
		m_fCurrentSuccessDelayTimer = null;

		GameObject player1 = LevelManager.GetPlayer1();
		if(m_currentState.m_oSpawnObjects != null)
		{
			for(int j = 0; j < m_currentState.m_oSpawnObjects.Length; ++j)
			{
				m_currentState.m_oSpawnObjects[j].transform.position = m_currentState.m_vPositions[j];
				GameObjectSetActive(m_currentState.m_oSpawnObjects[j], true);

				DriveAI ai = m_currentState.m_oSpawnObjects[j].GetComponentInChildren<DriveAI>();
				if(ai != null)
				{
					LevelManager.SetTarget(m_currentState.m_oSpawnObjects[j]);
					// Removing the handlers before adding them stops restarts from subscribing
					// twice, so each hit is reported once.
					ai.HitByPlayer -= SmashFelonPerformed;
					ai.Killed -= KillFelonPerformed;
					ai.HitByPlayer += SmashFelonPerformed;
					ai.Killed += KillFelonPerformed;
				}
			}
		}
		m_carPhysics.CanDrive = m_currentState.m_bCanDrive;
		m_carPhysics.CanSteer = m_currentState.m_bCanSteer;
		// Zero or less leaves the player's current health as it is.
		if(m_currentState.m_nPlayerHealth > 0)
		{
			m_carPhysics.SetHealth(m_currentState.m_nPlayerHealth, m_bAlwaysDisplayHealth);
		}
		m_carPhysics.m_bImmortal = m_currentState.m_bImmortal;

		if (m_currentState.m_bCanDrive)
			m_carPhysics.Halt();

		if(m_currentState.m_startLocation != null)
		{
			player1.transform.rotation = m_currentState.m_startLocation.transform.rotation;
			player1.transform.position = m_currentState.m_startLocation.transform.position;
			m_cameraScript.m_tTarget = player1.transform;
			m_cameraScript.Snap();
			// Halted again after the teleport and camera snap, so the player starts still at the
			// new spot.
			m_carPhysics.Halt();
		}

		// Taken after any teleport, so k_eDrove measures from the state's real starting point.
		m_vStartingPosition = player1.transform.position;

		m_ramControl.m_bCanRam = m_currentState.m_bCanRam;
		LevelManager.Get.m_bCanSuperCop = m_currentState.m_bCanSuperCop;

		// Limits of 0.1 seconds or less count as no limit. A limit of 10 sets the deadline to now
		// plus 10.
		if(m_currentState.m_fTimeLimit > 0.1f)
		{
			m_fCurrentTutorialTimer = Time.time + m_currentState.m_fTimeLimit;
		}
		else
		{
			m_fCurrentTutorialTimer = null;
		}

		if (m_currentState.m_oCheckpoints != null && m_currentState.m_oCheckpoints.Length > 0)
		{
			// A new manager is made each time the state is set up. A restart therefore starts the
			// checkpoints over.
			m_checkpointManager = new CheckpointManager(m_currentState.m_oCheckpoints);
			m_checkpointManager.LastCheckpointHit += LastCheckpointHit;
		}

		if(m_currentState.m_bFreeze)
		{
			LevelManager.Get.ChangeLevelState(LevelManager.ELevelState.k_eWaitToPlay);
		}
		// The lesson timer is reset on every setup. m_bDrawLessons is only switched on here when
		// the state has lessons.
		m_fLessonCloseTimer = Time.time + k_fLessonCloseTime;
		if(m_currentState.m_lessons != null && m_currentState.m_lessons.Length > 0)
		{
			m_bDrawLessons = true;
		}
		if(m_touchGuide != null)
		{
			if(m_currentState.m_eSuccessState == ESuccessState.k_eSteered)
			{
				// The target sign is chosen from the guide's current angle. With value 30, an
				// angle of 0 aims at +30 and an angle of 40 aims at -30.
				if(m_currentState.m_eSuccessValue > m_touchGuide.GetCurrentAngle())
				{
					m_fSteerTarget = m_currentState.m_eSuccessValue;
					m_touchGuide.SetTargetAngle(m_currentState.m_eSuccessValue);
					m_touchGuide.Show(true, false);
				}
				else
				{
					m_fSteerTarget = -m_currentState.m_eSuccessValue;
					m_touchGuide.SetTargetAngle(-m_currentState.m_eSuccessValue);
					m_touchGuide.Show(false, true);
				}
			}
			else if(m_currentState.m_eSuccessState == ESuccessState.k_eSteeredBothWays)
			{
				m_touchGuide.SetTargetAngle(Mathf.Abs(m_currentState.m_eSuccessValue));
				m_touchGuide.Show(true, true);
				m_bSteeredPositive = false;
				m_bSteeredNegative = false;
			}
			else
			{
				m_touchGuide.Hide();
			}
		}
		if(m_currentState.m_eSuccessState == ESuccessState.k_eTime)
		{
			m_fTimedStateTimer = Time.time + m_currentState.m_eSuccessValue;
		}
		LevelManager.Get.DisplayDrawPath(m_currentState.m_bDisplayArrow);
		LevelManager.Get.DisplayTouchPad(m_currentState.m_bDisplayTouchPad);

		// Both button highlights are cleared first. Only the one matching this state's success
		// type is then turned on.
		m_ingameHUD.m_bSuperCopBounce = false;
		m_ramControl.m_bInstaRamBounce = false;
		switch (m_currentState.m_eSuccessState)
		{
			case ESuccessState.k_eSuperCopUsed:
			{
				m_ingameHUD.m_bSuperCopBounce = true;
				break;
			}
			case ESuccessState.k_eRammed:
			case ESuccessState.k_eInstaRammed:
			{
				m_ramControl.m_bInstaRamBounce = true;
				break;
			}
		}

		m_lessonRecievedInput = false;
	}

	/// <summary>
	/// Gives back full control and shows the path and touch pad again. SendMessage passes the
	/// localised success message to components on this GameObject.
	/// </summary>
	public void EndTutorials()
	{
		GameObject player1 = LevelManager.GetPlayer1();
		CarPhysics carPhysics = player1.GetComponent<CarPhysics>();
		carPhysics.CanDrive = true;
		carPhysics.CanSteer = true;
		m_carPhysics.m_bImmortal = false;
		m_ramControl.m_bCanRam = true;
		m_bDrawLessons = false;

		m_checkpointManager = null;
		LevelManager.Get.DisplayDrawPath(true);
		LevelManager.Get.DisplayTouchPad(true);

		if(m_tutorialStates != null && m_tutorialStates.Length > 0 )
		{ 
            SendMessage("OnLevelSuccessInstant", m_sSuccessMessage);
		}

		m_ingameHUD.m_bSuperCopBounce = false;
		m_ramControl.m_bInstaRamBounce = false;
	}

	void StatePerformed(ESuccessState state)
	{
		// Events that do not match the current state's success type are dropped. An insta-ram does
		// not complete a plain ram lesson, for example.
		if(m_currentState != null && m_currentState.m_eSuccessState == state)
		{
			if(m_currentState.m_bFlash)
			{
				LevelManager.Get.PerformFlash();
			}
			if(m_currentState.m_successSound != null)
			{
				GUIManager.Get.PlayAudioClip(m_currentState.m_successSound, m_currentState.m_fSuccessVolume);
			}

			// A delay of 0.01 seconds or less moves on at once. A longer one is handled by the
			// timer in Update.
			if(m_currentState.m_fSuccessDelay > 0.01f)
			{
				m_fCurrentSuccessDelayTimer = Time.time + m_currentState.m_fSuccessDelay;
			}
			else
			{
				ChangeState();
			}
		}
	}

	void RamPerformed(TouchRamControl.ERamType eRamType)
	{
		// Every ram type other than k_eRam counts as an insta-ram.
		if(eRamType == TouchRamControl.ERamType.k_eRam)
		{
			StatePerformed(ESuccessState.k_eRammed);
		}
		else
		{
			StatePerformed(ESuccessState.k_eInstaRammed);
		}
	}

	void SuperCopPerformed()
	{
		StatePerformed(ESuccessState.k_eSuperCopUsed);
	}

	void SmashFelonPerformed()
	{
		StatePerformed(ESuccessState.k_eSmashFelon);
	}

	void KillFelonPerformed()
	{
		StatePerformed(ESuccessState.k_eKillFelon);
	}

	void LastCheckpointHit()
	{
		StatePerformed(ESuccessState.k_eCheckpoints);
	}

	void OnGUI()
	{
		// Lessons are hidden while the level flashes or is paused.
		if(m_bDrawLessons && m_currentState!=null && m_currentState.m_lessons != null && m_currentState.m_lessons.Length > 0 && !LevelManager.Get.IsFlashing() && !LevelManager.IsPaused)
		{
			SetupLessonStyles();
			foreach(GUIManager.GUIImage lesson in m_currentState.m_lessons)
			{
				if(GameManager.Get.IsControlLeftHanded)
				{
					float x = lesson.m_pixelRect.x;
					// Mirrors the rect for left-handed play. On a 1024-wide screen, x 100 and
					// width 200 become x 724. x is put back after drawing because the rect is
					// stored on the state.
					lesson.m_pixelRect.x = Screen.width - (lesson.m_pixelRect.x + lesson.m_pixelRect.width);
					GUI.DrawTexture(lesson.m_pixelRect, lesson.m_texture);
					lesson.m_pixelRect.x = x;
				}
				else
				{
					GUI.DrawTexture(lesson.m_pixelRect, lesson.m_texture);
				}
			}
			float lessonTextX = m_currentState.m_lessonText.m_pixelRect.x;
			if(GameManager.Get.IsControlLeftHanded)
			{
				m_currentState.m_lessonText.m_pixelRect.x = Screen.width - (m_currentState.m_lessonText.m_pixelRect.x + m_currentState.m_lessonText.m_pixelRect.width);
			}
			Color col = GUI.color;
			GUI.color = m_lessonBlankWordColor;
			// The replacement images and search words are handed over with the text, and black is
			// passed as a colour.
			m_currentState.m_lessonText.Draw(m_currentState.m_lessonTextStyle, Color.black, m_currentState.m_lessonSearchWords, m_currentState.m_lessonReplaceImages);
			m_currentState.m_lessonText.m_pixelRect.x = lessonTextX;
			GUI.color = col;
		}

		if(m_bDrawLessons && m_currentState!=null && m_currentState.m_tailoredLessons != null && m_currentState.m_tailoredLessons.Length > 0 && !LevelManager.Get.IsFlashing() && !LevelManager.IsPaused)
		{
			foreach(TailoredLesson lesson in m_currentState.m_tailoredLessons)
			{
				if (GameManager.Get.IsControlLeftHanded && lesson.m_eDisplaySide == ESide.k_eRight)
				{
					continue;
				}
				if(!GameManager.Get.IsControlLeftHanded && lesson.m_eDisplaySide == ESide.k_eLeft)
				{
					continue;
				}
				// Only lessons marked for the phone layout are drawn. Tablet and neutral lessons
				// are always skipped.
				if(lesson.m_eDisplayLayout != ELayout.k_ePhone)
				{
					continue;
				}
				if(!lesson.m_bAlwaysOn && m_lessonRecievedInput)
				{
					continue;
				}
				GUI.DrawTexture(lesson.m_image.m_pixelRect, lesson.m_image.m_texture);
			}
		}
	}

	/// <summary>
	/// Tells whether a touch at vScreenPos should count. Ram states accept only the ram button, the
	/// super cop state only its HUD button, and every other case accepts any position.
	/// </summary>
	public bool UnPauseTutorial(Vector2 vScreenPos)
	{
		if (m_currentState == null)
			return true;
		
		switch (m_currentState.m_eSuccessState)
		{
			case ESuccessState.k_eRammed:
			{
				return m_ramControl.IsOnRamButton(vScreenPos, true);
			}
			case ESuccessState.k_eInstaRammed:
			{
				return m_ramControl.IsOnRamButton(vScreenPos, true);
			}
			case ESuccessState.k_eSuperCopUsed:
			{
				return m_ingameHUD.IsOnSuperCopButton(vScreenPos);
			}
		}
		return true;
	}

	void InputRecieved()
	{
		m_lessonRecievedInput = true;
	}
}
