using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Props and pickups, the car's effects and sound, and the debug clock, in the host's level scene.
public class PropsEffectsTests
{
	private const float k_fTimePenalty = 10.0f;
	private const float k_fRoadHeight = 0.25f;

	// The player's car as the host builds it, with a body that flashes, a blob shadow, a bumper that can break off
	// below half health, siren clips and the damage it takes from scenery.
	private static GameObject PlayerCar(float fSceneryDamage)
	{
		GameObject go = Scenes.MakePlayerCarPrefab(Scenes.k_asCarPrefabs[0]);
		go.GetComponent<CarPhysics>().m_fSceneryDamageTaken = fSceneryDamage;
		CarSound sound = go.GetComponent<CarSound>();
		sound.m_sirenSound = Asset<AudioClip>("Siren");
		sound.m_wailSound = Asset<AudioClip>("Wail");
		sound.m_sirenDieSound = Asset<AudioClip>("SirenDie");
		GameObject goBody = Child(go, "Body", new Vector3(0.0f, 1.0f, 0.0f));
		goBody.AddComponent<MeshRenderer>().sharedMaterial = Asset<Material>("CruiserSkin");
		goBody.AddComponent<FlashController>().m_flashMaterial = Asset<Material>("Flash");
		Child(go, "Shadow", Vector3.zero).AddComponent<BlobShadowController>();
		GameObject goBumper = Child(go, "Bumper", new Vector3(0.0f, 0.5f, 1.8f));
		goBumper.AddComponent<Rigidbody>();
		goBumper.AddComponent<BoxCollider>().size = new Vector3(1.8f, 0.4f, 0.3f);
		HingeJoint hinge = goBumper.AddComponent<HingeJoint>();
		hinge.connectedBody = go.GetComponent<Rigidbody>();
		hinge.breakForce = 60.0f;
		goBumper.AddComponent<JointController>().m_nHealthToEnableBreak = 50;
		return go;
	}

	private static T Asset<T>(string sName) where T : UnityEngine.Object
	{
		return (T)Resources.Load(sName, typeof(T));
	}

	private static GameObject Child(GameObject goParent, string sName, Vector3 vLocal)
	{
		GameObject go = new GameObject(sName);
		go.transform.parent = goParent.transform;
		go.transform.localPosition = vLocal;
		return go;
	}

	// A box across the road ahead of the car (z), a trigger or solid.
	private static GameObject Box(string sName, float fZ, Vector3 vSize, bool bTrigger)
	{
		GameObject go = new GameObject(sName);
		go.transform.position = new Vector3(0.0f, k_fRoadHeight, fZ);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = vSize;
		box.isTrigger = bTrigger;
		return go;
	}

	// A pursuit level with the player's car, played.
	private static GameObject Pursuit(World world, GameObject goCar, Action<GameObject> extras = null)
	{
		if (goCar != null)
		{
			Engine.RegisterResource(Scenes.k_asCarPrefabs[0], goCar);
		}
		TutorialCameraTests.PlayLevel(world, GameManager.ELevelType.k_ePursuit, extras);
		world.RunUntil(() => LevelManager.State == LevelManager.ELevelState.k_eWaitToPlay, 60);
		Engine.Key(KeyCode.S);
		world.RunUntil(() => LevelManager.State == LevelManager.ELevelState.k_ePlaying, 10);
		return LevelManager.GetPlayer1();
	}

	private static AudioSource Siren(GameObject goCar)
	{
		// CarSound's sources: engine, siren, skid, crash, ram.
		return goCar.GetComponentsInChildren<AudioSource>()[1];
	}

	private static GameObject Part(GameObject goCar, string sName)
	{
		return goCar.GetComponentsInChildren<Transform>().First(t => t.name == sName).gameObject;
	}

	private static Renderer Body(GameObject goCar)
	{
		return Part(goCar, "Body").GetComponent<Renderer>();
	}

	// On the car's way a prop that scores as a felon kill, a donut piece and a wall that costs time; a timed
	// lesson then ends the level in success, the piece is saved, and the next run's level leaves it out.
	[Fact]
	public void SmashedPropScoresDonutPieceIsCollectedAndSavedAndPenaltyCostsTime()
	{
		using (World world = new World())
		{
			GameObject goProp = null, goDonut = null;
			Action<GameObject> course = go =>
			{
				GameObject goDebris = new GameObject("Debris");
				goProp = Box("Hydrant", 6.0f, new Vector3(2.0f, 2.0f, 1.0f), true);
				goProp.SetActive(false);
				PropController prop = goProp.AddComponent<PropController>();
				prop.m_oDestroyPrefabs = new GameObject[] { goDebris };
				prop.m_bScoreAsFelonKill = true;
				goProp.SetActive(true);
				goDonut = Box("DonutPiece", 10.0f, new Vector3(1.0f, 2.0f, 1.0f), true);
				go.GetComponent<LevelManager>().m_donuts = new DonutController[] { goDonut.AddComponent<DonutController>() };
				Box("Barrier", 16.0f, new Vector3(10.0f, 2.0f, 1.0f), false).AddComponent<PenaltyController>().m_fTimePenalty = k_fTimePenalty;
			};
			TutorialCameraTests.PlayTutorial(world, course, go => new Tutorial.TutorialState[] { TutorialCameraTests.Lesson("WAIT", Tutorial.ESuccessState.k_eTime, 3.0f) });
			World.Tap(200.0f, 400.0f);
			TutorialCameraTests.Ram();
			Engine.Frames(60);

			Assert.False(goProp.activeSelf);
			Assert.True(GameObject.Find("Debris_Hydrant").activeSelf);
			Assert.Equal(1, LevelManager.Get.CalcLevelScore().m_nFelonKills);
			Assert.True(goDonut.GetComponent<DonutController>().HasBeenCollected);
			Assert.True(LevelManager.PlayTime > k_fTimePenalty && LevelManager.PlayTime < k_fTimePenalty + 2.0f, "play time " + LevelManager.PlayTime);
			world.RunUntil(() => LevelManager.State == LevelManager.ELevelState.k_eOutro, 180);

			world.Restart();
			TutorialCameraTests.PlayLevel(world, GameManager.ELevelType.k_ePursuit, course);
			Assert.Equal(1, GameManager.Get.GetLevelOwnedDonutPiecesBitMask(0));
			Assert.False(goDonut.activeSelf);
		}
	}

	// A crash into scenery flashes the car's body and, at half health, frees its bumper; the crash's
	// jolt breaks its joint, and the bumper comes off and is gone after its timeout.
	[Fact]
	public void CrashFlashesTheCarAndABreakablePartComesOffBelowItsHealth()
	{
		using (World world = new World())
		{
			GameObject goCar = Pursuit(world, PlayerCar(2.0f), go => Box("Wall", 16.0f, new Vector3(10.0f, 2.0f, 1.0f), false));
			GameObject goBumper = Part(goCar, "Bumper");
			Joint joint = goBumper.GetComponent<Joint>();
			Assert.True(float.IsPositiveInfinity(joint.breakForce) && !goBumper.GetComponent<Collider>().enabled);

			TutorialCameraTests.Ram();
			world.RunUntil(() => Body(goCar).sharedMaterial.name == "Flash", 60);
			Engine.Frames(10);
			Assert.Equal("CruiserSkin", Body(goCar).sharedMaterial.name);
			int nHealth = goCar.GetComponent<CarPhysics>().GetHealth();
			Assert.True(nHealth > 0 && nHealth <= 50, "health " + nHealth);
			Assert.True(goBumper.GetComponent<JointController>().m_bBreakEnabled && goBumper.GetComponent<Collider>().enabled);
			Assert.False(joint);
			Assert.Null(goBumper.transform.parent);
			Engine.Frames(9 * 60);
			Assert.True(goBumper.activeSelf);
			Engine.Frames(2 * 60);
			Assert.False(goBumper.activeSelf);
		}
	}

	// A part made free to break off (its health passed) while the car drives steadily stays on: nothing jolts
	// its joint.
	[Fact]
	public void ABreakablePartStaysOnWhileTheCarDrivesSteadily()
	{
		using (World world = new World())
		{
			Engine.RegisterResource(Scenes.k_asCarPrefabs[0], PlayerCar(0.0f));
			GameObject goCar = DrivingTests.Play(world, GameManager.EControlType.kDPad);
			GameObject goBumper = Part(goCar, "Bumper");
			DrivingTests.Press(goCar, 1, "Up");
			Engine.Frames(60);
			goCar.GetComponent<CarPhysics>().SetHealth(40);
			Engine.Frames(60);
			Assert.True(goBumper.GetComponent<JointController>().m_bBreakEnabled && goBumper.GetComponent<Joint>());
			Assert.Equal(goCar.transform, goBumper.transform.parent);
		}
	}

	// A wrecked car turns dark and its siren dies away, though the game is over.
	[Fact]
	public void WreckedCarGoesDarkAndItsSirenDies()
	{
		using (World world = new World())
		{
			GameObject goCar = Pursuit(world, PlayerCar(10.0f), go =>
			{
				go.GetComponent<LevelManager>().m_darkCarShader = Shader.Find("DarkCar");
				Box("Wall", 16.0f, new Vector3(10.0f, 2.0f, 1.0f), false);
			});
			TutorialCameraTests.Ram();
			world.RunUntil(() => goCar.GetComponent<CarPhysics>().GetHealth() == 0, 60);
			Engine.Frames(30);
			Assert.True(LevelManager.Get.IsGameOver());
			Assert.Equal("CruiserSkinDark", Body(goCar).sharedMaterial.name);
			Assert.True(Siren(goCar).isPlaying && Siren(goCar).clip.name == "SirenDie");
		}
	}

	// The siren sounds, the shadow sits on the road under the car, and a super cop gives the car its skin for
	// the super cop's time.
	[Fact]
	public void SirenShadowAndSuperCopSkinFollowTheCar()
	{
		using (World world = new World())
		{
			GameObject goCar = Pursuit(world, PlayerCar(0.0f));
			Transform tShadow = Part(goCar, "Shadow").transform;
			Assert.True(Siren(goCar).isPlaying && Siren(goCar).clip.name == "Siren");

			World.TapOn("HudSuperCopPlate.png");
			Assert.Equal("CruiserSupercop", Body(goCar).sharedMaterial.name);
			TutorialCameraTests.Ram();
			Engine.Frames(30);
			Vector3 vCar = goCar.transform.position;
			Assert.True(vCar.z > 5.0f);
			TutorialCameraTests.AssertNear(new Vector3(vCar.x, k_fRoadHeight + 0.05f, vCar.z), tShadow.position, 0.01f);

			Engine.Frames(8 * 60);
			Assert.Equal("CruiserSkin", Body(goCar).sharedMaterial.name);
		}
	}

	// Outside tutorials the siren starts fast, then a standing car's pips and stays quiet; a tutorial's never sounds.
	[Theory]
	[InlineData(GameManager.ELevelType.k_ePursuit)]
	[InlineData(GameManager.ELevelType.k_eTutorial)]
	public void SirenOfAStandingCarGoesQuiet(GameManager.ELevelType eType)
	{
		using (World world = new World())
		{
			GameObject goCar = PlayerCar(0.0f);
			if (eType == GameManager.ELevelType.k_eTutorial)
			{
				Engine.RegisterResource(Scenes.k_asCarPrefabs[0], goCar);
				TutorialCameraTests.PlayTutorial(world, null, go => new Tutorial.TutorialState[] { TutorialCameraTests.Wait() });
				World.Tap(200.0f, 400.0f);
				goCar = LevelManager.GetPlayer1();
			}
			else
			{
				goCar = Pursuit(world, goCar);
			}
			Assert.Equal(eType == GameManager.ELevelType.k_ePursuit, Siren(goCar).isPlaying);
			Engine.Frames(6 * 60);
			for (int i = 0; i < 6 * 60; ++i)
			{
				Engine.Frame();
				Assert.False(Siren(goCar).isPlaying);
			}
			Assert.True(goCar.GetComponent<CarPhysics>().m_fSpeed < 0.1f);
		}
	}

	// A siren that went quiet comes back fast once the car moves again.
	[Fact]
	public void SirenComesBackFastFromQuiet()
	{
		using (World world = new World())
		{
			GameObject goCar = Pursuit(world, PlayerCar(0.0f));
			Engine.Frames(12 * 60);
			Assert.False(Siren(goCar).isPlaying);
			TutorialCameraTests.Ram();
			world.RunUntil(() => Siren(goCar).isPlaying, 120);
			Assert.Equal("Siren", Siren(goCar).clip.name);
		}
	}

	// A car sliding sideways over a skid surface leaves marks on it, more each frame it slides (the mesh is
	// sent again each frame), and skids aloud, with its smoke or without any (no error); one going straight does not.
	[Theory]
	[InlineData(45.0f, true, true)]
	[InlineData(45.0f, true, false)]
	[InlineData(0.0f, false, true)]
	public void SlidingCarLeavesSkidmarks(float fYaw, bool bSlides, bool bSmoke)
	{
		using (World world = new World())
		{
			Skidmarks skidmarks = null;
			GameObject goPrefab = PlayerCar(0.0f);
			goPrefab.GetComponent<CarVFX>().m_skidSmoke.m_bUse = bSmoke;
			Engine.RegisterResource(Scenes.k_asCarPrefabs[0], goPrefab);
			TutorialCameraTests.PlayTutorial(world, go => skidmarks = Box("Tarmac", 0.0f, new Vector3(60.0f, 1.0f, 60.0f), true).AddComponent<Skidmarks>(), go =>
			{
				Tutorial.TutorialState wait = TutorialCameraTests.Wait();
				wait.m_startLocation = TutorialCameraTests.Spot("Start", Scenes.k_vPlayerStart, fYaw);
				return new Tutorial.TutorialState[] { wait };
			});
			World.Tap(200.0f, 400.0f);
			GameObject goCar = LevelManager.GetPlayer1();
			Vector3[] avBefore = skidmarks.GetComponent<MeshFilter>().mesh.vertices;
			Func<Vector3[]> marks = () => skidmarks.GetComponent<MeshFilter>().mesh.vertices.Where((v, i) => v != avBefore[i]).ToArray();
			TutorialCameraTests.Ram();
			Engine.Frames(10);
			float fSkidVolume = goCar.GetComponentsInChildren<AudioSource>()[2].volume;
			int nMarksEarly = marks().Length;
			Engine.Frames(20);

			Vector3[] avMarks = marks();
			Assert.Equal(bSlides, avMarks.Length > nMarksEarly && nMarksEarly >= 4);
			Assert.Empty(World.Errors());
			Assert.Equal(bSlides, fSkidVolume > 0.0f);
			Vector3 vCar = goCar.transform.position;
			foreach (Vector3 v in avMarks)
			{
				Assert.True(Mathf.Abs(v.y - 0.02f) < 0.001f && v.z > -3.0f && v.z < vCar.z + 3.0f, "mark at " + v + ", car at " + vCar);
			}
		}
	}

	// In a development build with the debug option on, the HUD clock shows the frame rate (60 frames each
	// second here); with it off, the level's time.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void DebugOptionPutsTheFrameRateOnTheHudClock(bool bDebugOption)
	{
		using (World world = new World())
		{
			Engine.SetDebugBuild(true);
			Pursuit(world, null, go =>
			{
				GameManager.Get.IsDebugGUIOn = bDebugOption;
				go.AddComponent<DebugGUI>();
			});
			Engine.Frames(2 * 60);
			float fExpected = bDebugOption ? 60.0f : LevelManager.PlayTime;
			Assert.True(Mathf.Abs(Clock() - fExpected) < 0.1f, "clock " + Clock() + ", expected " + fExpected);
		}
	}

	// The HUD clock as drawn, in seconds: the digits around its two colons (mm:ss:hh).
	private static float Clock()
	{
		string[] asLabels = Engine.Drawn.Where(c => c.m_sKind == "Label").Select(c => c.m_sText).ToArray();
		int n = Array.IndexOf(asLabels, ":");
		Assert.True(n >= 2 && asLabels[n + 3] == ":", Engine.DrawnText());
		string s = string.Concat(asLabels.Skip(n - 2).Take(8));
		return int.Parse(s.Substring(0, 2)) * 60 + int.Parse(s.Substring(3, 2)) + int.Parse(s.Substring(6, 2)) * 0.01f;
	}
}
