using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Driving: each control scheme that ControlManager selects from the options moves the player's car
// as the scheme says. The car starts at the origin heading along +z, so x is to its right and z ahead of it.
public class DrivingTests
{
	// A pursuit level, started from the title screen with the options' control scheme and hand (and what addToLevel
	// builds in the level scene), at its first frame of play (a key ends the wait for the player). Answers the car.
	internal static GameObject Play(World world, GameManager.EControlType eControls = GameManager.EControlType.kPush, bool bLeftHanded = false, Action<GameObject> addToLevel = null)
	{
		world.ToTitle();
		Scenes.g_levelExtras = addToLevel;
		GameManager.Get.ControlType = eControls;
		GameManager.Get.IsControlLeftHanded = bLeftHanded;
		GameManager.Get.LoadLevel(0);
		world.RunUntil(() => LevelManager.Get != null && LevelManager.State == LevelManager.ELevelState.k_eWaitToPlay, 600);
		Engine.Key(KeyCode.S);
		world.RunUntil(() => LevelManager.State == LevelManager.ELevelState.k_ePlaying, 3);
		return LevelManager.GetPlayer1();
	}

	// Finger 1 put down at A and dragged to B (fractions of the screen from its top-left), then 1.5 s of driving.
	private static Vector3 Drag(GameObject goCar, float fX0, float fY0, float fX1, float fY1)
	{
		Engine.TouchDown(1, fX0 * Screen.width, fY0 * Screen.height);
		Engine.Frames(3);
		Engine.TouchMove(1, fX1 * Screen.width, fY1 * Screen.height);
		Engine.Frames(90);
		return goCar.transform.position;
	}

	// The side (-1 left, 0 neither, 1 right) and way (-1 back, 0 still, 1 ahead) the car went.
	private static void AssertWent(Vector3 vPos, int nSide, int nAhead, string sWhat)
	{
		Func<float, int> sign = f => Mathf.Abs(f) < 1.0f ? 0 : (int)Mathf.Sign(f);
		Assert.True(sign(vPos.x) == nSide && sign(vPos.z) == nAhead, sWhat + " took the car to " + vPos);
	}

	// The joypad (on the right of a right-handed player) and the slider are grabbed and pulled; Follow drives to the
	// touch, Push away from it; Draw follows the line drawn, Gesture the finger's move from where it landed (here
	// left of the car). The slider's reverse controls, its default, steer against the thumb. Follow leaves touches
	// in the top fifth of the screen to the HUD.
	[Theory]
	[InlineData(GameManager.EControlType.kJoyPad, 0.87f, 0.83f, 0.94f, 0.78f, 1, 1)]
	[InlineData(GameManager.EControlType.kSliderBar, 0.5f, 0.9f, 0.6f, 0.9f, -1, 1)]
	[InlineData(GameManager.EControlType.kFollow, 0.7f, 0.3f, 0.7f, 0.3f, 1, 1)]
	[InlineData(GameManager.EControlType.kFollow, 0.7f, 0.1f, 0.7f, 0.1f, 0, 0)]
	[InlineData(GameManager.EControlType.kPush, 0.3f, 0.9f, 0.3f, 0.9f, 1, 1)]
	[InlineData(GameManager.EControlType.kDraw, 0.5f, 0.45f, 0.8f, 0.3f, 1, 1)]
	[InlineData(GameManager.EControlType.kGesture, 0.2f, 0.6f, 0.4f, 0.5f, 1, 1)]
	public void ADragSteersTheCarAsItsSchemeSays(GameManager.EControlType eControls, float fX0, float fY0, float fX1, float fY1, int nSide, int nAhead)
	{
		using (World world = new World())
		{
			AssertWent(Drag(Play(world, eControls), fX0, fY0, fX1, fY1), nSide, nAhead, eControls.ToString());
		}
	}

	// A finger put down in the middle of a D-pad button ("Up", "Down", "Left" or "Right").
	internal static void Press(GameObject goCar, int nFinger, string sButton)
	{
		TouchDPadControl dpad = goCar.GetComponent<TouchDPadControl>();
		float fHalf = dpad.m_fDPadButtonSize * 0.5f * Screen.width;
		Vector2 v = (Vector2)typeof(TouchDPadControl).GetField("m_vDPad" + sButton + "Position").GetValue(dpad);
		Engine.TouchDown(nFinger, v.x * Screen.width + fHalf, v.y * Screen.height + fHalf);
	}

	// Each D-pad button held by a finger of its own: Up drives, Down reverses, Right steers, Up and Down cancel.
	[Theory]
	[InlineData("Up Right", 1, 1)]
	[InlineData("Down", 0, -1)]
	[InlineData("Up Down", 0, 0)]
	public void DPadButtonsDriveAndSteer(string sButtons, int nSide, int nAhead)
	{
		using (World world = new World())
		{
			GameObject goCar = Play(world, GameManager.EControlType.kDPad);
			string[] asButtons = sButtons.Split(' ');
			for (int i = 0; i < asButtons.Length; ++i)
			{
				Press(goCar, i + 1, asButtons[i]);
			}
			Engine.Frames(90);
			AssertWent(goCar.transform.position, nSide, nAhead, sButtons);
		}
	}

	// The D-pad chosen in the pause menu's options drives the car once play resumes.
	[Fact]
	public void ControlsChosenInThePauseMenuDriveOnResume()
	{
		using (World world = new World())
		{
			GameObject goCar = Play(world);
			World.TapOn("HudPauseSilver.png");
			World.TapOn("D-pad");
			World.TapOn("Resume");
			Assert.True(goCar.GetComponent<TouchDPadControl>().enabled);
			Press(goCar, 1, "Down");
			Engine.Frames(90);
			AssertWent(goCar.transform.position, 0, -1, "Down after the pause menu");
		}
	}

	// The joypad sits on the steering hand's side (mirrored for a left-handed player) and only a touch on its thumb
	// grabs it; how far the thumb is pulled up sets the speed (the path's length against its full-throttle length).
	[Theory]
	[InlineData(true, 0.13f, 0.25f, 10.0f, 100.0f)]
	[InlineData(false, 0.13f, 0.25f, 0.0f, 0.01f)]
	[InlineData(false, 0.87f, 0.04f, 0.1f, 2.0f)]
	public void TheJoypadIsOnTheHandsSideAndItsPullSetsTheSpeed(bool bLeftHanded, float fX, float fPull, float fMinSpeed, float fMaxSpeed)
	{
		using (World world = new World())
		{
			GameObject goCar = Play(world, GameManager.EControlType.kJoyPad, bLeftHanded);
			Drag(goCar, fX, 0.83f, fX, 0.83f - fPull);
			float fSpeed = goCar.rigidbody.velocity.magnitude;
			Assert.True(fSpeed >= fMinSpeed && fSpeed <= fMaxSpeed, "speed " + fSpeed);
		}
	}

	// A thumb lifted off the joypad lets it go, also while another finger stays on the screen.
	[Fact]
	public void TheJoypadLetsGoWhenItsThumbLiftsWhileAnotherFingerStaysDown()
	{
		using (World world = new World())
		{
			GameObject goCar = Play(world, GameManager.EControlType.kJoyPad);
			Engine.TouchDown(0, 0.5f * Screen.width, 0.5f * Screen.height);
			Drag(goCar, 0.87f, 0.83f, 0.87f, 0.6f);
			Engine.TouchUp(1);
			Engine.Frames(5);
			Assert.Equal(0.0f, goCar.GetComponent<CarPhysics>().GetThrottle());
		}
	}

	// The length of drawn line left ahead of the car sets its throttle, which falls to nothing at the line's end.
	[Fact]
	public void TheDrawnLineLeftAheadSetsTheThrottle()
	{
		using (World world = new World())
		{
			CarPhysics car = Play(world, GameManager.EControlType.kDraw).GetComponent<CarPhysics>();
			Engine.TouchDown(1, 0.5f * Screen.width, 0.45f * Screen.height);
			Engine.Frames(3);
			Engine.TouchMove(1, 0.5f * Screen.width, 0.3f * Screen.height);
			Engine.Frame();
			Engine.TouchUp(1);
			Engine.Frames(40);
			float fThrottle = car.GetThrottle();
			Engine.Frames(120);
			Assert.InRange(fThrottle, 0.1f, 0.9f);
			Assert.Equal(0.0f, car.GetThrottle());
			Assert.True(car.transform.position.z > 5.0f, "car at " + car.transform.position);
		}
	}
}

// Ramming: the ram button throws the player's car at the nearest felon ahead; pressed again while the
// ram recharges, it spends an insta-ram from stock. Played with the D-pad, which leaves the taps on the meter alone
// (Push would take them for pushes and steer).
public class RammingTests
{
	// The felon stopped fDist ahead of the player's car (behind it when negative), turned by fYaw from its heading.
	internal static GameObject Park(GameObject goCar, float fDist, float fYaw)
	{
		GameObject goFelon = GameObject.Find("Felon");
		goFelon.transform.position = goCar.transform.position + goCar.transform.forward * fDist;
		goFelon.transform.rotation = goCar.transform.rotation * Quaternion.Euler(0.0f, fYaw, 0.0f);
		goFelon.GetComponent<CarPhysics>().Halt();
		return goFelon;
	}

	// A tap on the ram meter, where the HUD draws its plate.
	internal static void TapRamButton()
	{
		Rect r = Engine.Drawn.First(c => c.m_sTexture != null && c.m_sTexture.StartsWith("HudRamCharg")).m_rect;
		World.Tap(r.center.x, r.center.y);
	}

	// An insta-ram: the button pressed to ram at nothing (the felon parked behind), the car stopped, then the felon
	// parked 8 m ahead, turned by fYaw, and the button pressed again while the ram recharges.
	internal static void InstaRam(GameObject goCar, float fYaw)
	{
		Park(goCar, -30.0f, 0.0f);
		TapRamButton();
		Engine.Frames(20);
		goCar.GetComponent<CarPhysics>().Halt();
		Park(goCar, 8.0f, fYaw);
		TapRamButton();
	}

	// A ram, or an insta-ram, into the felon's side damages it and takes it down; one that takes its last health
	// wrecks it, which counts as a kill as well and whose bulletin pushes in at once over the takedown's. Only the
	// insta-ram spends stock.
	[Theory]
	[InlineData(false, 100)]
	[InlineData(true, 100)]
	[InlineData(false, 10)]
	public void ARamIntoTheFelonsSideTakesItDown(bool bInstaRam, int nHealth)
	{
		using (World world = new World())
		{
			GameObject goCar = DrivingTests.Play(world, GameManager.EControlType.kDPad);
			int nStock = LevelManager.Get.InstaRamsAvailable;
			GameObject goFelon = GameObject.Find("Felon");
			CarPhysics felon = goFelon.GetComponent<CarPhysics>();
			felon.SetHealth(nHealth);
			if (bInstaRam)
			{
				InstaRam(goCar, 90.0f);
			}
			else
			{
				Park(goCar, 8.0f, 90.0f);
				TapRamButton();
			}
			Engine.Frames(20);

			LevelManager.ScoreRecord score = LevelManager.Get.CalcLevelScore();
			Assert.True(felon.GetHealth() < nHealth, "felon health " + felon.GetHealth());
			Assert.Equal(DriveAI.EDriveState.k_eTakedown, goFelon.GetComponent<DriveAI>().DriveState);
			Assert.Equal(1, score.m_nFelonTDs);
			Assert.Equal(nHealth > 10 ? 0 : 1, score.m_nFelonKills);
			Assert.Equal(nHealth > 10, LevelManager.Get.IsAlive(goFelon));
			Assert.Equal(bInstaRam ? nStock - 1 : nStock, LevelManager.Get.InstaRamsAvailable);
			World.Find(nHealth > 10 ? "FELON TAKEDOWN!" : "FELON WRECKED!");
		}
	}

	// A finger held on the D-pad or the joypad keeps driving while another taps the ram button.
	[Theory]
	[InlineData(GameManager.EControlType.kDPad)]
	[InlineData(GameManager.EControlType.kJoyPad)]
	public void ARamTappedWhileAFingerDrivesRamsAndTheFingerDrivesOn(GameManager.EControlType eControls)
	{
		using (World world = new World())
		{
			GameObject goCar = DrivingTests.Play(world, eControls);
			if (eControls == GameManager.EControlType.kDPad)
			{
				DrivingTests.Press(goCar, 0, "Up");
			}
			else
			{
				Engine.TouchDown(0, 0.87f * Screen.width, 0.83f * Screen.height);
				Engine.Frames(3);
				Engine.TouchMove(0, 0.87f * Screen.width, 0.6f * Screen.height);
			}
			Engine.Frames(30);
			GameObject goFelon = Park(goCar, 8.0f, 90.0f);
			TapRamButton();
			Engine.Frames(20);
			Assert.True(goFelon.GetComponent<CarPhysics>().GetHealth() < 100, "felon health " + goFelon.GetComponent<CarPhysics>().GetHealth());
			Assert.True(goCar.GetComponent<CarPhysics>().GetThrottle() > 0.0f);
		}
	}

	// Rammed in the back the felon only spins out; head on it goes down, and the ram keeps the rammer from harm by
	// its target for a second, so the player is not hurt either way.
	[Theory]
	[InlineData(0.0f, DriveAI.EDriveState.k_eLoseControl, 0)]
	[InlineData(180.0f, DriveAI.EDriveState.k_eTakedown, 1)]
	public void WhereTheRamHitsDecidesTheTakedown(float fYaw, DriveAI.EDriveState eState, int nTakedowns)
	{
		using (World world = new World())
		{
			GameObject goCar = DrivingTests.Play(world, GameManager.EControlType.kDPad);
			GameObject goFelon = Park(goCar, 8.0f, fYaw);
			TapRamButton();
			Engine.Frames(20);
			Assert.True(goFelon.GetComponent<CarPhysics>().GetHealth() < 100);
			Assert.Equal(eState, goFelon.GetComponent<DriveAI>().DriveState);
			Assert.Equal(nTakedowns, LevelManager.Get.CalcLevelScore().m_nFelonTDs);
			Assert.Equal(100, goCar.GetComponent<CarPhysics>().GetHealth());
		}
	}
}
