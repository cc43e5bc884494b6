using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// AI: the felon follows its route, a chasing car navigates to its target, traffic keeps its lane,
// stops at junction lights, is knocked aside by heavier bodies and is reset to its start. Roads and extra cars are
// built here from plain objects, before the level's own.
public class AiTests
{
	private static Transform Part(Transform tParent, float fX, float fZ)
	{
		Transform t = new GameObject("Part").transform;
		t.parent = tParent;
		t.localPosition = new Vector3(fX, 0.4f, fZ);
		return t;
	}

	// A car body, inactive until its parts are added; bWheels gives it the wheels CarPhysics drives (the front ones on
	// steering pivots).
	private static GameObject Car(string sName, Vector3 vPos, bool bWheels)
	{
		GameObject go = new GameObject(sName);
		go.SetActive(false);
		go.transform.position = vPos;
		go.AddComponent<Rigidbody>();
		go.AddComponent<MeshRenderer>();
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = new Vector3(0.0f, 0.75f, 0.0f);
		box.size = new Vector3(2.0f, 1.5f, 4.0f);
		if (bWheels)
		{
			CarPhysics car = go.AddComponent<CarPhysics>();
			car.m_tFrontWheels = new Transform[] { Part(Part(go.transform, -0.9f, 1.3f), 0.0f, 0.0f), Part(Part(go.transform, 0.9f, 1.3f), 0.0f, 0.0f) };
			car.m_tRearWheels = new Transform[] { Part(go.transform, -0.9f, -1.3f), Part(go.transform, 0.9f, -1.3f) };
		}
		return go;
	}

	// A road along z, 16 wide in four lanes; its box is a trigger that tells traffic which section it is on.
	private static RoadAISection Road(float fX, float fZ, float fLength)
	{
		GameObject go = new GameObject("Road");
		go.transform.position = new Vector3(fX, 0.0f, fZ);
		go.AddComponent<MeshRenderer>();
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(16.0f, 1.0f, fLength);
		box.isTrigger = true;
		return go.AddComponent<RoadAISection>();
	}

	private static RoadAIJunction Junction(float fX, float fZ)
	{
		GameObject go = new GameObject("Junction");
		go.transform.position = new Vector3(fX, 0.0f, fZ);
		RoadAIJunction junction = go.AddComponent<RoadAIJunction>();
		((BoxCollider)junction.collider).size = new Vector3(16.0f, 1.0f, 18.0f);
		return junction;
	}

	// The traffic manager over what is built so far, with its roads linked and routed as the editor leaves them.
	private static TrafficManager Traffic()
	{
		TrafficManager manager = new GameObject("TrafficManager").AddComponent<TrafficManager>();
		manager.LinkRoads();
		manager.GenerateRouting();
		return manager;
	}

	// The felon drives at its route's points in turn.
	[Fact]
	public void TheFelonFollowsItsRoute()
	{
		using (World world = new World())
		{
			DrivingTests.Play(world, GameManager.EControlType.kDPad);
			GameObject goFelon = GameObject.Find("Felon");
			foreach (Vector3 vPoint in goFelon.GetComponent<FollowRouteAI>().m_path.m_vPathPoints.Take(3))
			{
				world.RunUntil(() => (goFelon.transform.position - vPoint).magnitude < 12.0f, 900);
			}
		}
	}

	// A car 95 m from the player that chases it and stops when it gets there, waiting first until the player is
	// within fWait of it.
	private static GameObject Chaser(GameObject goPlayer, float fWait)
	{
		GameObject goChaser = Car("Chaser", new Vector3(24.0f, 0.25f, -92.0f), true);
		ChaseAI chase = goChaser.AddComponent<ChaseAI>();
		chase.m_tTarget = goPlayer.transform;
		chase.m_bStopWhenReachTarget = true;
		if (fWait > 0.0f)
		{
			chase.m_fWaitForTargetProximity = fWait;
			chase.m_fStartEngineTime = 1.0f;
		}
		goChaser.SetActive(true);
		return goChaser;
	}

	// A car chasing the player drives to it and stops there. With a wall (collision layer 10) hiding the player it
	// goes by the road network instead, junction to junction by the routes worked out for them, until it sees the
	// player again.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void AChaserDrivesToItsTargetAndStops(bool bWall)
	{
		using (World world = new World())
		{
			Vector3[] avJunctions = { new Vector3(30.0f, 0.0f, -90.0f), new Vector3(30.0f, 0.0f, -45.0f), new Vector3(30.0f, 0.0f, 0.0f) };
			Action<GameObject> addWall = go =>
			{
				GameObject goWall = new GameObject("Wall");
				goWall.layer = 10;
				goWall.transform.position = new Vector3(-7.0f, 1.0f, -30.0f);
				goWall.AddComponent<BoxCollider>().size = new Vector3(66.0f, 4.0f, 2.0f);
				Road(30.0f, -67.5f, 29.0f);
				Road(30.0f, -22.5f, 29.0f);
				foreach (Vector3 v in avJunctions)
				{
					Junction(v.x, v.z);
				}
				Traffic();
			};
			GameObject goPlayer = DrivingTests.Play(world, GameManager.EControlType.kDPad, false, bWall ? addWall : null);
			GameObject goChaser = Chaser(goPlayer, 0.0f);
			DriveAI drive = goChaser.GetComponent<DriveAI>();
			bool bDriven = false;
			List<Vector3> lvVia = new List<Vector3>();
			world.RunUntil(() =>
			{
				if (Array.IndexOf(avJunctions, drive.m_vDrivePoint) >= 0 && (lvVia.Count == 0 || lvVia[lvVia.Count - 1] != drive.m_vDrivePoint))
				{
					lvVia.Add(drive.m_vDrivePoint);
				}
				bDriven |= drive.DriveState == DriveAI.EDriveState.k_eDriveToPoint;
				return bDriven && drive.DriveState == DriveAI.EDriveState.k_eNone;
			}, 600);
			Assert.True((goChaser.transform.position - goPlayer.transform.position).magnitude < 12.0f, "chaser stopped at " + goChaser.transform.position);
			Assert.Equal(bWall ? avJunctions : new Vector3[0], lvVia);
		}
	}

	// A chaser told to wait for its target stays put while the player is farther than that, and starts its engine a
	// second after the player comes near.
	[Fact]
	public void AChaserWaitsForItsTargetToComeNear()
	{
		using (World world = new World())
		{
			GameObject goPlayer = DrivingTests.Play(world, GameManager.EControlType.kDPad);
			GameObject goChaser = Chaser(goPlayer, 50.0f);
			DriveAI drive = goChaser.GetComponent<DriveAI>();
			Engine.Frames(120);
			Assert.Equal(DriveAI.EDriveState.k_eNone, drive.DriveState);
			goPlayer.transform.position = new Vector3(24.0f, 0.25f, -50.0f);
			Engine.Frames(45);
			Assert.Equal(DriveAI.EDriveState.k_eNone, drive.DriveState);
			Engine.Frames(30);
			Assert.Equal(DriveAI.EDriveState.k_eDriveToPoint, drive.DriveState);
		}
	}

	// A traffic car keeps to the middle of the lane it started in, on one section and the next. At the end of its
	// section it waits while the junction's lights (changing every 4 s) are with the other road, and drives on as they
	// change; with no lights it drives straight through.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TrafficKeepsItsLaneAndStopsAtTheLights(bool bLights)
	{
		using (World world = new World())
		{
			GameObject goTraffic = null;
			DrivingTests.Play(world, GameManager.EControlType.kDPad, false, go =>
			{
				Road(90.0f, 0.0f, 60.0f);
				RoadAIJunction junction = Junction(90.0f, 38.0f);
				Road(90.0f, 76.0f, 60.0f);
				goTraffic = Car("Traffic", new Vector3(95.0f, 0.25f, 0.0f), false);
				goTraffic.AddComponent<TrafficAI>().m_fAcceleration = 5.0f;
				goTraffic.SetActive(true);
				Traffic().m_fTrafficLightWaitTime = 4.0f;
				junction.m_bHasTrafficLights = bLights;
			});
			Func<Vector3> pos = () => goTraffic.transform.position;
			world.RunUntil(() => pos().z > 20.0f, 300);
			Assert.InRange(pos().x, 95.8f, 96.2f);
			world.RunUntil(() => pos().z > 29.5f, 300);
			Engine.Frames(60);
			Assert.Equal(bLights, pos().z < 30.5f);
			world.RunUntil(() => pos().z > 30.5f, 300);
			Assert.True(!bLights || Time.time % 4.0f < 0.5f, "left at " + Time.time);
			world.RunUntil(() => pos().z > 60.0f, 600);
			Assert.InRange(pos().x, 95.8f, 96.2f);
		}
	}

	// A level with a traffic car in a lane of a road 95 m to the player's right. Answers the car.
	private static GameObject TrafficOnARoad(World world)
	{
		GameObject goTraffic = null;
		DrivingTests.Play(world, GameManager.EControlType.kDPad, false, go =>
		{
			Road(90.0f, 0.0f, 60.0f);
			goTraffic = Car("Traffic", new Vector3(95.0f, 0.25f, 0.0f), false);
			goTraffic.AddComponent<TrafficAI>();
			goTraffic.SetActive(true);
			Traffic();
		});
		return goTraffic;
	}

	// A traffic car reset far from the camera goes back to its start, hidden, and shows there once the spot has stayed
	// clear for 3 s, then drives on. The road it starts on is no car in its way.
	[Fact]
	public void AResetTrafficCarShowsAgainAtItsStart()
	{
		using (World world = new World())
		{
			GameObject goTraffic = TrafficOnARoad(world);
			Vector3 vStart = goTraffic.transform.position;
			goTraffic.transform.position = new Vector3(70.0f, vStart.y, 40.0f);
			goTraffic.GetComponent<TrafficAI>().ChangeAIState(TrafficAI.EAIState.k_eResetting);
			Engine.Frames(2);
			Assert.False(goTraffic.renderer.enabled);
			world.RunUntil(() => goTraffic.renderer.enabled, 600);
			Assert.True((goTraffic.transform.position - vStart).magnitude < 0.5f, "shown at " + goTraffic.transform.position);
			world.RunUntil(() => goTraffic.transform.position.z > vStart.z + 2.0f, 300);
		}
	}

	// A hard hit from a heavier body knocks a traffic car aside, no faster than the crash's full strength (25 m/s) and
	// the hit's own speed give it.
	[Fact]
	public void AHardHitFromAHeavierBodyKnocksATrafficCarAside()
	{
		using (World world = new World())
		{
			GameObject goTraffic = TrafficOnARoad(world);
			GameObject goTruck = Car("Truck", new Vector3(88.0f, 0.25f, 0.0f), false);
			goTruck.rigidbody.mass = 1000.0f;
			goTruck.SetActive(true);
			goTruck.rigidbody.velocity = Vector3.right * 20.0f;
			float fSpeed = 0.0f;
			world.RunUntil(() => (fSpeed = Mathf.Max(fSpeed, goTraffic.rigidbody.velocity.magnitude)) > 10.0f && goTraffic.rigidbody.velocity.magnitude < fSpeed, 60);
			Assert.True(fSpeed < 45.0f, "knocked at " + fSpeed + " m/s");
		}
	}
}

// HUD: the clock, bulletins, guide arrows, consumable counts and the health bar follow the level. Read
// from what GUI drew: the sprite toolkit's images by name and its texts as labels.
public class HudTests
{
	private static Engine.DrawCall[] Drawn(string sTexture)
	{
		return Engine.Drawn.Where(c => c.m_sTexture == sTexture).ToArray();
	}

	// The clock's digits and colons, left to right (they share the colons' line).
	private static string Clock()
	{
		float fY = World.Find(":").y;
		return string.Concat(Engine.Drawn.Where(c => c.m_sKind == "Label" && c.m_rect.y == fY).OrderBy(c => c.m_rect.x).Select(c => c.m_sText));
	}

	// The number drawn nearest the plate (the counter's text sits beside its plate).
	private static string Count(string sPlate)
	{
		Vector2 v = World.Find(sPlate).center;
		return Engine.Drawn.Where(c => c.m_sKind == "Label" && c.m_sText.All(char.IsDigit)).OrderBy(c => (c.m_rect.center - v).sqrMagnitude).First().m_sText;
	}

	// The clock reads the time played, the counters the consumables in stock. The player drives into the felon, parked
	// facing it, after 3 s of play (a health change shows the bar 3 s after the last, here the start's): the health
	// bar comes up over the player's car with the health left. An insta-ram takes the felon down, which the bulletin
	// board announces while the insta-ram count drops. Bulletin and bar go 3 s (of game time) later.
	[Fact]
	public void TheHudFollowsTheChase()
	{
		using (World world = new World())
		{
			GameObject goCar = DrivingTests.Play(world, GameManager.EControlType.kDPad);
			Engine.Frames(210);
			int nTime = (int)(LevelManager.PlayTime * 100.0f);
			Assert.Equal(string.Format("{0:00}:{1:00}:{2:00}", nTime / 6000, nTime / 100 % 60, nTime % 100), Clock());
			int nInstaRams = LevelManager.Get.InstaRamsAvailable;
			Assert.Equal(nInstaRams.ToString(), Count("HudInstaramCounter.png"));
			Assert.Equal(LevelManager.Get.SuperCopsAvailable.ToString(), Count("HudSuperCopCounterPlate.png"));
			Assert.Empty(Drawn("HudHealthBarBckgrnd.png"));

			RammingTests.Park(goCar, 12.0f, 180.0f).GetComponent<DriveAI>().ChangeDriveState(DriveAI.EDriveState.k_eStatic);
			DrivingTests.Press(goCar, 1, "Up");
			Engine.Frames(60);
			Engine.TouchUp(1);
			int nHealth = goCar.GetComponent<CarPhysics>().GetHealth();
			Assert.InRange(nHealth, 1, 99);
			Engine.DrawCall[] aBar = Drawn("HudHealthBarBckgrnd.png");
			Assert.Single(aBar);
			Vector3 vCar = LevelManager.GetCamera().WorldToScreenPoint(goCar.transform.position);
			Assert.InRange(aBar[0].m_rect.center.x, vCar.x - 2.0f, vCar.x + 2.0f);
			Assert.True(aBar[0].m_rect.yMax < Screen.height - vCar.y, "bar at " + aBar[0].m_rect + ", car at " + vCar);
			Assert.InRange(goCar.GetComponent<HealthBar>().Health, nHealth / 100.0f, (nHealth + 1) / 100.0f);

			RammingTests.InstaRam(goCar, 90.0f);
			Engine.Frames(20);
			Assert.Single(Drawn("HudBulletinPlateGood.png"));
			World.Find("FELON TAKEDOWN!");
			Assert.Equal((nInstaRams - 1).ToString(), Count("HudInstaramCounter.png"));
			world.RunUntil(() => !World.Shows("FELON TAKEDOWN!") && Drawn("HudHealthBarBckgrnd.png").Length == 0, 900);
		}
	}

	// A target off the screen gets an arrow at the screen's edge towards it (the felon, right of the view, to the
	// right); one on the screen, or one no longer alive, gets none.
	[Theory]
	[InlineData(80.0f, 0.0f, 100, true)]
	[InlineData(0.0f, 15.0f, 100, false)]
	[InlineData(80.0f, 0.0f, 0, false)]
	public void AGuideArrowPointsAtATargetOffTheScreen(float fX, float fZ, int nHealth, bool bArrow)
	{
		using (World world = new World())
		{
			DrivingTests.Play(world, GameManager.EControlType.kDPad);
			GameObject goFelon = GameObject.Find("Felon");
			goFelon.transform.position = new Vector3(fX, 0.25f, fZ);
			goFelon.GetComponent<CarPhysics>().SetHealth(nHealth);
			Engine.Frames(40);
			Engine.DrawCall[] aArrows = Drawn("HudArrowRadar.png");
			Assert.Equal(bArrow, aArrows.Length == 1);
			Assert.True(!bArrow || aArrows[0].m_rect.center.x > Screen.width * 0.75f, "arrow at " + (bArrow ? aArrows[0].m_rect.ToString() : ""));
		}
	}
}
