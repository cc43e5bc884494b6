using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The tutorial, the intro cutscene and the camera, in the host's level scene.
public class TutorialCameraTests
{
	private static readonly Vector3 k_vStartLocation = new Vector3(20.0f, 0.25f, 0.0f);
	private static readonly Vector3 k_vHelicopterLocator = new Vector3(30.0f, 15.0f, 40.0f);
	private static readonly Vector3 k_vCameraLocator = new Vector3(-80.0f, 60.0f, 90.0f);
	private const float k_fIntroLength = 3.0f;

	// Level 0 played as a level of type eType, with what the job needs added to the LevelManager object before it
	// wakes; runs until the level has started.
	internal static void PlayLevel(World world, GameManager.ELevelType eType, Action<GameObject> extras)
	{
		world.ToTitle();
		((MainMenuScreen)UnityEngine.Object.FindObjectOfType(typeof(MainMenuScreen))).m_levelList[0].m_eType = eType;
		Scenes.g_levelExtras = extras;
		GameManager.Get.LoadLevel(0);
		world.RunUntil(() => LevelManager.Get != null && LevelManager.State != LevelManager.ELevelState.k_eNone, 600);
	}

	// A tutorial level with these lessons; the first tap starts play.
	internal static void PlayTutorial(World world, Action<GameObject> extras, Func<GameObject, Tutorial.TutorialState[]> lessons)
	{
		PlayLevel(world, GameManager.ELevelType.k_eTutorial, go =>
		{
			if (extras != null)
			{
				extras(go);
			}
			go.AddComponent<Tutorial>().m_tutorialStates = lessons(go);
		});
		world.RunUntil(() => LevelManager.State == LevelManager.ELevelState.k_eWaitToPlay, 60);
	}

	// A lesson that shows its text until eSuccess; the controls neither drive nor steer the car.
	internal static Tutorial.TutorialState Lesson(string sText, Tutorial.ESuccessState eSuccess, float fValue = 0.0f)
	{
		Tutorial.TutorialState state = new Tutorial.TutorialState();
		state.m_oSpawnObjects = new GameObject[0];
		state.m_lessons = new GUIManager.GUIImage[] { new GUIManager.GUIImage { m_fPosX = 0.1f, m_fPosY = 0.1f, m_fWidth = 0.1f, m_fAspectRatio = 1.0f, m_texture = new Texture2D(64, 64) { name = "Lesson" } } };
		state.m_lessonText = new GUIManager.GUIText { m_sText = sText, m_fPosX = 0.1f, m_fPosY = 0.2f, m_fWidth = 0.8f, m_fHeight = 0.2f };
		state.m_lessonSearchWords = new string[0];
		state.m_lessonReplaceImages = new GUIManager.GUIImage[0];
		state.m_tailoredLessons = new Tutorial.TailoredLesson[0];
		state.m_oCheckpoints = new GameObject[0];
		state.m_bKeepLessonDisplayed = true;
		state.m_bCanDrive = false;
		state.m_bCanSteer = false;
		state.m_eSuccessState = eSuccess;
		state.m_eSuccessValue = fValue;
		return state;
	}

	// A lesson that lasts longer than any test.
	internal static Tutorial.TutorialState Wait()
	{
		return Lesson("WAIT", Tutorial.ESuccessState.k_eTime, 100.0f);
	}

	internal static GameObject Spot(string sName, Vector3 vPosition, float fYaw = 0.0f)
	{
		GameObject go = new GameObject(sName);
		go.transform.position = vPosition;
		go.transform.rotation = Quaternion.Euler(0.0f, fYaw, 0.0f);
		return go;
	}

	// The steering guide's ring around vCentre, under the LevelManager object.
	private static TouchGuide MakeGuide(GameObject goLevel, Vector3 vCentre)
	{
		GameObject go = Spot("TouchGuide", vCentre);
		go.transform.parent = goLevel.transform;
		TouchGuide guide = go.AddComponent<TouchGuide>();
		guide.m_oTouchGuideMesh = GuidePart(go, true);
		guide.m_oTouchPoint = GuidePart(go, false);
		guide.m_oTouchPointTouched = GuidePart(go, true);
		guide.m_oTargetRing = GuidePart(go, false);
		return guide;
	}

	private static GameObject GuidePart(GameObject goGuide, bool bRenderer)
	{
		GameObject go = Spot("GuidePart", goGuide.transform.position);
		go.transform.parent = goGuide.transform;
		if (bRenderer)
		{
			go.AddComponent<MeshRenderer>();
		}
		return go;
	}

	// Holds a finger on the guide's ring at fAngle degrees (from world +x, clockwise seen from above).
	private static void SteerTo(TouchGuide guide, float fAngle)
	{
		float fRad = fAngle * Mathf.Deg2Rad;
		Vector3 vScreen = LevelManager.GetCamera().WorldToScreenPoint(guide.transform.position + new Vector3(Mathf.Cos(fRad), 0.0f, -Mathf.Sin(fRad)) * 4.0f);
		Engine.TouchDown(0, vScreen.x, Screen.height - vScreen.y);
		Engine.Frames(3);
	}

	// A ram (on the keyboard) sends the car ahead, towards the felon when it is in reach.
	internal static void Ram()
	{
		Engine.Key(KeyCode.Space);
		Engine.Frames(2);
	}

	internal static void AssertNear(Vector3 vExpected, Vector3 vActual, float fTolerance)
	{
		Assert.True((vExpected - vActual).magnitude <= fTolerance, "expected " + vExpected + ", was " + vActual);
	}

	// Two-way steering on the guide's ring, then a ram, then a checkpoint reached, each passes its lesson; the
	// last ends the level in success and the level counts as completed.
	[Fact]
	public void TutorialLessonsAdvanceOnSteeringRammingAndCheckpointsAndTheLastEndsTheLevelInSuccess()
	{
		using (World world = new World())
		{
			TouchGuide guide = null;
			PlayTutorial(world, go => guide = MakeGuide(go, Scenes.k_vPlayerStart), go =>
			{
				Tutorial.TutorialState checkpoints = Lesson("PASS THE CHECKPOINT", Tutorial.ESuccessState.k_eCheckpoints);
				checkpoints.m_oCheckpoints = new GameObject[] { Spot("Checkpoint", new Vector3(0.0f, 0.25f, 12.0f)) };
				return new Tutorial.TutorialState[] { Lesson("STEER", Tutorial.ESuccessState.k_eSteeredBothWays, 30.0f), Lesson("RAM", Tutorial.ESuccessState.k_eRammed), checkpoints };
			});

			SteerTo(guide, 30.0f);
			Assert.Equal(LevelManager.ELevelState.k_ePlaying, LevelManager.State);
			Assert.True(World.Shows("STEER"), Engine.DrawnText());
			SteerTo(guide, -30.0f);
			Assert.True(World.Shows("RAM"), Engine.DrawnText());

			Engine.TouchUp(0);
			Engine.Frames(2);
			Ram();
			Assert.True(World.Shows("PASS THE CHECKPOINT"), Engine.DrawnText());

			world.RunUntil(() => LevelManager.State == LevelManager.ELevelState.k_eOutro, 120);
			Assert.True(GameManager.Get.IsLevelCompleted(0));
		}
	}

	// A one-way steering lesson whose value is not above the finger's angle puts its guide on the other side, and is
	// passed there.
	[Fact]
	public void AOneWaySteeringLessonPassesWhereItsGuidePoints()
	{
		using (World world = new World())
		{
			TouchGuide guide = null;
			PlayTutorial(world, go => guide = MakeGuide(go, Scenes.k_vPlayerStart), go => new Tutorial.TutorialState[] { Lesson("STEER", Tutorial.ESuccessState.k_eSteered, -30.0f), Wait() });
			SteerTo(guide, 30.0f);
			Assert.True(World.Shows("WAIT"), Engine.DrawnText());
		}
	}

	// The intro puts its actors (and the camera) on their locators; once it is over and play starts, the camera
	// follows the player's car again.
	[Fact]
	public void IntroCutscenePlaysItsActorsAndHandsTheCameraBack()
	{
		using (World world = new World())
		{
			Cutscene intro = null;
			PlayLevel(world, GameManager.ELevelType.k_ePursuit, go => intro = MakeIntro(go));
			Engine.Frames(30);

			Assert.Equal(LevelManager.ELevelState.k_eIntro, LevelManager.State);
			AssertNear(k_vHelicopterLocator, GameObject.Find("Helicopter").transform.position, 0.01f);
			AssertNear(k_vCameraLocator, LevelManager.GetCameraScript().transform.position, 0.01f);

			world.RunUntil(() => LevelManager.State == LevelManager.ELevelState.k_eWaitToPlay, 200);
			World.Tap(200.0f, 400.0f);
			Engine.Frames(60);
			Assert.True(intro.IsFinished());
			Vector3 vPlayerView = LevelManager.GetPlayer1().transform.position + Vector3.up * 40.0f;
			Assert.True((LevelManager.GetCameraScript().transform.position - vPlayerView).magnitude <= 20.0f, "camera at " + LevelManager.GetCameraScript().transform.position);
		}
	}

	// An intro cutscene: a helicopter and the main camera on locators under its animation root.
	private static Cutscene MakeIntro(GameObject goLevel)
	{
		GameObject goRoot = new GameObject("IntroRoot");
		Engine.AddAnimationState(goRoot.AddComponent<Animation>(), "Intro", k_fIntroLength);
		GameObject go = new GameObject("Intro");
		go.SetActive(false);
		Cutscene intro = go.AddComponent<Cutscene>();
		intro.m_oAnimationRoot = goRoot;
		intro.m_actors = new Cutscene.Actor[] { Actor(Cutscene.EActorType.k_eTransformOnly, new GameObject("Helicopter"), goRoot, k_vHelicopterLocator), Actor(Cutscene.EActorType.k_eCamera, goLevel.GetComponentInChildren<Camera>().gameObject, goRoot, k_vCameraLocator) };
		intro.m_sounds = new Cutscene.Sound[0];
		go.SetActive(true);
		goLevel.GetComponent<LevelManager>().m_oIntroCutsceneObject = go;
		return intro;
	}

	private static Cutscene.Actor Actor(Cutscene.EActorType eType, GameObject goActor, GameObject goRoot, Vector3 vLocator)
	{
		GameObject goLocator = Spot(goActor.name + "Locator", vLocator, 45.0f);
		goLocator.transform.parent = goRoot.transform;
		return new Cutscene.Actor { m_eActorType = eType, m_oGameObject = goActor, m_oTransformLocator = goLocator };
	}

	// A tap in the intro skips it to its last half second, except in a tutorial.
	[Theory]
	[InlineData(GameManager.ELevelType.k_ePursuit, LevelManager.ELevelState.k_eWaitToPlay)]
	[InlineData(GameManager.ELevelType.k_eTutorial, LevelManager.ELevelState.k_eIntro)]
	public void TapInTheIntroSkipsItOutsideTutorials(GameManager.ELevelType eType, LevelManager.ELevelState eAfterTap)
	{
		using (World world = new World())
		{
			Cutscene intro = null;
			PlayLevel(world, eType, go => intro = MakeIntro(go));
			Engine.Frames(10);
			World.Tap(200.0f, 400.0f);
			Assert.Equal(eAfterTap, LevelManager.State);
			Assert.Equal(eAfterTap == LevelManager.ELevelState.k_eIntro, intro.GetTimeFromEnd() > 2.0f);
		}
	}

	// The camera follows the car, and a lesson restarting on its time limit snaps it behind the car at the
	// lesson's start.
	[Fact]
	public void CameraFollowsTheCarAndSnapsBehindItWhenALessonRestarts()
	{
		using (World world = new World())
		{
			PlayTutorial(world, null, go => TimedLessons(true));
			World.Tap(200.0f, 400.0f);
			Ram();
			Engine.Frames(60);
			Transform tCar = LevelManager.GetPlayer1().transform;
			Transform tCamera = LevelManager.GetCameraScript().transform;
			Assert.True(tCar.position.x > k_vStartLocation.x + 15.0f, "car at " + tCar.position);
			Assert.True((tCamera.position - (tCar.position + Vector3.up * 40.0f)).magnitude <= 20.0f, "camera at " + tCamera.position);

			world.RunUntil(() => (tCar.position - k_vStartLocation).magnitude < 0.01f, 180);
			AssertNear(k_vStartLocation + Vector3.up * 40.0f - Vector3.right * 20.0f, tCamera.position, 0.01f);
			Assert.True(World.Shows("DRIVE FAR"), Engine.DrawnText());
		}
	}

	// A lesson that can't be passed within its 3 s limit, from a start location facing +x, then another.
	private static Tutorial.TutorialState[] TimedLessons(bool bRestartOnTimeLimit)
	{
		Tutorial.TutorialState drive = Lesson("DRIVE FAR", Tutorial.ESuccessState.k_eDrove, 1000.0f);
		drive.m_startLocation = Spot("Start", k_vStartLocation, 90.0f);
		drive.m_fTimeLimit = 3.0f;
		drive.m_bRestartOnTimeLimit = bRestartOnTimeLimit;
		return new Tutorial.TutorialState[] { drive, Lesson("NEXT", Tutorial.ESuccessState.k_eTime, 100.0f) };
	}

	// Without a restart, a lesson out of time is passed over: the next one shows and the car stays where it is.
	[Fact]
	public void LessonOutOfTimeWithoutRestartGoesOnToTheNext()
	{
		using (World world = new World())
		{
			PlayTutorial(world, null, go => TimedLessons(false));
			World.Tap(200.0f, 400.0f);
			Ram();
			world.RunUntil(() => World.Shows("NEXT"), 240);
			Assert.True(LevelManager.GetPlayer1().transform.position.x > k_vStartLocation.x + 15.0f);
		}
	}

	// Checkpoints count only in their order (within a collider's bounds, or near one without), and a ram in a
	// checkpoint lesson doesn't pass it.
	[Fact]
	public void CheckpointsCountOnlyInTheirOrder()
	{
		using (World world = new World())
		{
			GameObject goFirst = null, goSecond = null;
			PlayTutorial(world, null, go =>
			{
				goSecond = Spot("Second", new Vector3(0.0f, 0.25f, 8.0f));
				goFirst = Spot("First", new Vector3(0.0f, 0.25f, 20.0f));
				BoxCollider box = goFirst.AddComponent<BoxCollider>();
				box.isTrigger = true;
				box.size = new Vector3(10.0f, 2.0f, 2.0f);
				Tutorial.TutorialState checkpoints = Lesson("CHECKPOINTS", Tutorial.ESuccessState.k_eCheckpoints);
				checkpoints.m_oCheckpoints = new GameObject[] { goFirst, goSecond };
				return new Tutorial.TutorialState[] { checkpoints, Lesson("NEXT", Tutorial.ESuccessState.k_eTime, 100.0f) };
			});
			World.Tap(200.0f, 400.0f);
			Assert.True(goFirst.activeSelf && !goSecond.activeSelf);
			Ram();
			world.RunUntil(() => LevelManager.GetPlayer1().transform.position.z > 25.0f, 120);
			Engine.Frames(30);
			Assert.True(!goFirst.activeSelf && goSecond.activeSelf);
			Assert.True(World.Shows("CHECKPOINTS"), Engine.DrawnText());
		}
	}

	// A follower sits at its offset from the car, or, smoothing, at its offset from the mean of the car's last ten
	// positions.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void SmoothFollowTargetFollowsTheCar(bool bSmoothing)
	{
		using (World world = new World())
		{
			PlayTutorial(world, null, go => new Tutorial.TutorialState[] { Wait() });
			World.Tap(200.0f, 400.0f);
			Transform tCar = LevelManager.GetPlayer1().transform;
			SmoothFollowTarget follower = new GameObject("Follower").AddComponent<SmoothFollowTarget>();
			follower.m_vTargetPos = tCar;
			follower.UseSmoothing = bSmoothing;
			follower.Offset = new Vector3(0.0f, 10.0f, -10.0f);
			List<Vector3> lvCar = new List<Vector3>();
			for (int i = 0; i < 30; ++i)
			{
				if (i == 10)
				{
					Engine.Key(KeyCode.Space);
				}
				Engine.Frame();
				lvCar.Add(tCar.position);
				Vector3 vExpected = tCar.position;
				if (bSmoothing)
				{
					vExpected = Vector3.zero;
					for (int k = 0; k < 10; ++k)
					{
						vExpected += lvCar[Mathf.Max(0, lvCar.Count - 1 - k)] * 0.1f;
					}
				}
				AssertNear(vExpected + follower.Offset, follower.transform.position, 0.01f);
			}
			Assert.True(tCar.position.z > 5.0f);
		}
	}
}
