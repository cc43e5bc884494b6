using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The level modes' rules and the endless track, in the host's level scene with the mode's
// objects added.
public class ModeTests
{
	static readonly Vector3 k_vFar = new Vector3(0.0f, 0.25f, 100.0f);

	static void MoveTo(GameObject go, Vector3 v)
	{
		go.transform.position = v;
		Engine.Frames(2);
	}

	// Runs to the level's end page, which must show sPage; true for success.
	static bool Ends(World world, string sPage)
	{
		bool bSuccess = LevelFlowTests.End(world);
		Assert.True(World.Shows(sPage), Engine.DrawnText());
		return bSuccess;
	}

	static GameObject[] Checkpoints(params float[] afZ)
	{
		return afZ.Select(fZ =>
		{
			GameObject go = new GameObject("Checkpoint" + fZ);
			go.transform.position = new Vector3(0.0f, 0.25f, fZ);
			return go;
		}).ToArray();
	}

	// A second AI car, beside the felon.
	static GameObject Guard()
	{
		GameObject go = Scenes.MakeFelonCar(new Vector3(10.0f, 0.25f, 25.0f), null);
		go.name = "Guard";
		return go;
	}

	[Theory]
	[InlineData(false, true, "Mission complete!")]
	[InlineData(true, false, "Mission failed!")]
	public void Chase_StoppedTargetSucceedsTargetPastFailDistanceFails(bool bFar, bool bSuccess, string sPage)
	{
		using (World world = new World())
		{
			LevelFlowTests.Play(world, 0, go => go.GetComponent<ChaseMode>().SetAttribute("FailDistance.50"));
			if (bFar)
			{
				MoveTo(LevelFlowTests.Felon(), k_vFar);
			}
			else
			{
				LevelFlowTests.Kill(LevelFlowTests.Felon());
			}
			Assert.Equal(bSuccess, Ends(world, sPage));
		}
	}

	// The escape level with three checkpoints ahead, these checkpoint times and 30 s on the clock, played.
	private static EscapeMode PlayEscape(World world, bool bAnyOrder, params float[] afTimes)
	{
		EscapeMode escape = null;
		LevelFlowTests.Play(world, 1, go =>
		{
			escape = go.GetComponent<EscapeMode>();
			escape.m_oCheckpoints = Checkpoints(50.0f, 100.0f, 150.0f);
			escape.m_fCheckpointTimes = afTimes;
			escape.m_fTimeLimit = 30.0f;
			escape.m_bAnyCheckpointOrder = bAnyOrder;
		});
		return escape;
	}

	[Fact]
	public void Escape_CheckpointsAddTimeInOrder()
	{
		using (World world = new World())
		{
			EscapeMode escape = PlayEscape(world, false, 10.0f, 20.0f);
			GameObject[] aoCheckpoints = escape.m_oCheckpoints;
			GameObject goPlayer = LevelManager.GetPlayer1();
			Assert.Same(aoCheckpoints[0], LevelManager.GetAllTargets().Single());
			Assert.False(aoCheckpoints[1].activeSelf);

			// Out of order: nothing.
			MoveTo(goPlayer, aoCheckpoints[1].transform.position);
			Assert.Equal(30.0f, escape.m_fTimeLimit);
			MoveTo(goPlayer, aoCheckpoints[0].transform.position);
			Assert.Equal(40.0f, escape.m_fTimeLimit);
			Assert.Same(aoCheckpoints[1], LevelManager.GetAllTargets().Single());
			Assert.False(aoCheckpoints[0].activeSelf);
			Assert.True(aoCheckpoints[1].activeSelf);
			MoveTo(goPlayer, aoCheckpoints[2].transform.position);
			Assert.Equal(40.0f, escape.m_fTimeLimit);
			MoveTo(goPlayer, aoCheckpoints[1].transform.position);
			Assert.Equal(60.0f, escape.m_fTimeLimit);
			Assert.Same(aoCheckpoints[2], LevelManager.GetAllTargets().Single());

			// The last one ends the level, with no more time.
			MoveTo(goPlayer, aoCheckpoints[2].transform.position);
			Assert.True(Ends(world, "You made it!"));
			Assert.Equal(60.0f, escape.m_fTimeLimit);
		}
	}

	// In any order: all are targets at once, each adds its own time, and the last of them ends the level.
	[Fact]
	public void Escape_AnyOrderCheckpointsEachAddTheirTime()
	{
		using (World world = new World())
		{
			EscapeMode escape = PlayEscape(world, true, 10.0f, 20.0f, 5.0f);
			GameObject[] aoCheckpoints = escape.m_oCheckpoints;
			GameObject goPlayer = LevelManager.GetPlayer1();
			Assert.Equal(aoCheckpoints, LevelManager.GetAllTargets());
			MoveTo(goPlayer, aoCheckpoints[2].transform.position);
			Assert.Equal(35.0f, escape.m_fTimeLimit);
			MoveTo(goPlayer, aoCheckpoints[0].transform.position);
			Assert.Equal(45.0f, escape.m_fTimeLimit);
			Assert.True(LevelManager.Get.CanScore());
			MoveTo(goPlayer, aoCheckpoints[1].transform.position);
			Assert.Equal(65.0f, escape.m_fTimeLimit);
			Assert.True(Ends(world, "You made it!"));
		}
	}

	// Out of time fails, unless any number of checkpoints will do.
	[Theory]
	[InlineData(false, "Out of time!")]
	[InlineData(true, "You made it!")]
	public void Escape_RunningOutOfTime(bool bAnyCount, string sPage)
	{
		using (World world = new World())
		{
			LevelFlowTests.Play(world, 1, go =>
			{
				EscapeMode escape = go.GetComponent<EscapeMode>();
				escape.SetAttribute("TimeLimit.2");
				escape.m_bAnyCheckpointCount = bAnyCount;
			});
			Engine.Frames(100);
			Assert.True(LevelManager.Get.CanScore());
			Assert.Equal(bAnyCount, Ends(world, sPage));
			Assert.InRange(LevelManager.PlayTime, 2.0f, 2.1f);
		}
	}

	[Fact]
	public void EscapeRace_PositionsFollowCheckpointProgress()
	{
		using (World world = new World())
		{
			EscapeRace race = null;
			LevelFlowTests.Play(world, 1, go =>
			{
				go.GetComponent<EscapeMode>().m_oCheckpoints = Checkpoints(50.0f, 100.0f, 150.0f);
				race = go.AddComponent<EscapeRace>();
				race.m_oVehicles = new GameObject[] { GameObject.Find("Player"), LevelFlowTests.Felon() };
			});
			GameObject goPlayer = LevelManager.GetPlayer1();
			GameObject goFelon = LevelFlowTests.Felon();
			DriveAI felonAI = goFelon.GetComponent<DriveAI>();
			Assert.True(LevelManager.Get.IsARace());
			// Nobody through a checkpoint: the felon is nearer the first.
			Assert.Equal(1, race.GetRacePosition(goFelon));
			Assert.Equal(2, race.GetRacePosition(goPlayer));

			MoveTo(goPlayer, new Vector3(0.0f, 0.25f, 50.0f));
			Assert.Equal(1, race.GetRacePosition(goPlayer));
			Assert.Equal(2, race.GetRacePosition(goFelon));
			Assert.False(felonAI.m_bCatchupIsDrivingAway);

			// Past all three along the line of the checkpoints, one a frame.
			MoveTo(goFelon, new Vector3(0.0f, 0.25f, 170.0f));
			Engine.Frames(2);
			Assert.Equal(1, race.GetRacePosition(goFelon));
			Assert.Equal(2, race.GetRacePosition(goPlayer));
			Assert.True(felonAI.m_bCatchupIsDrivingAway);
			Assert.Equal(2, LevelManager.Get.CalcLevelScore().m_nTimeGrade);
		}
	}

	// Escort (level 3): losing the escorted car fails, arresting the felons succeeds. Escort with a target: stopping
	// or losing the target succeeds, losing the escort fails.
	[Theory]
	[InlineData(false, "Felon", false, "Mission failed!")]
	[InlineData(false, "Guard", true, "Escort complete!")]
	[InlineData(true, "Felon", true, "Mission complete!")]
	[InlineData(true, "Guard", false, "Mission failed!")]
	[InlineData(true, "Far", true, "Mission complete!")]
	public void Escort_SuccessAndFailure(bool bWithTarget, string sCase, bool bSuccess, string sPage)
	{
		using (World world = new World())
		{
			LevelFlowTests.Play(world, bWithTarget ? 0 : 2, go =>
			{
				if (bWithTarget)
				{
					go.GetComponent<ChaseMode>().enabled = false;
					EscortWithTargetMode mode = go.AddComponent<EscortWithTargetMode>();
					mode.m_oEscortTargets = new GameObject[] { LevelFlowTests.Felon() };
					mode.m_oEscort = new GameObject[] { Guard() };
					mode.m_fFailDistance = 50.0f;
				}
				else
				{
					go.GetComponent<EscortMode>().m_oFelons = new GameObject[] { Guard() };
				}
			});
			if (sCase == "Far")
			{
				MoveTo(LevelFlowTests.Felon(), k_vFar);
			}
			else
			{
				LevelFlowTests.Kill(GameObject.Find(sCase));
			}
			Assert.Equal(bSuccess, Ends(world, sPage));
		}
	}

	// A tile template 50 long, with the trigger that tells the player's car it has entered the tile. Plain: start
	// anchor at the origin, end anchor at the far end, the trigger on a child in the middle. City: anchors coded by
	// side at both ends of a tile centred on its origin, the trigger on the tile itself.
	static GameObject Tile(bool bCity)
	{
		GameObject go = new GameObject(bCity ? "CityStraight" : "Straight");
		go.SetActive(false);
		go.tag = "Environment Tile";
		Child(go, bCity ? "Anchor1000" : "AnchorStartOne", new Vector3(0.0f, 0.0f, bCity ? -25.0f : 0.0f));
		Child(go, bCity ? "Anchor0010" : "AnchorEndOne", new Vector3(0.0f, 0.0f, bCity ? 25.0f : 50.0f));
		BoxCollider trigger = (bCity ? go : Child(go, "Trigger", new Vector3(0.0f, 0.0f, 25.0f))).AddComponent<BoxCollider>();
		trigger.isTrigger = true;
		trigger.size = new Vector3(20.0f, 10.0f, 10.0f);
		Engine.RegisterResource(go.name, go);
		return go;
	}

	static GameObject Child(GameObject goParent, string sName, Vector3 vLocal)
	{
		GameObject go = new GameObject(sName);
		go.transform.parent = goParent.transform;
		go.transform.localPosition = vLocal;
		return go;
	}

	static bool TileAt(float fZ)
	{
		return GameObject.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Any(t => t.gameObject.tag == "Environment Tile" && t.position.z == fZ);
	}

	// The randomiser rides on the player's car (the car prefab); tiles are 50 apart from the origin.
	[Theory]
	[InlineData(false, 25.0f)]
	[InlineData(true, 0.0f)]
	public void EndlessTrack_AddsTilesAheadAndRemovesThemBehind(bool bCity, float fTriggerZ)
	{
		using (World world = new World())
		{
			LevelFlowTests.Play(world, 0, go =>
			{
				GameObject goCar = Resources.Load(GameManager.Get.GetVehiclePrefabResourceName(GameManager.Get.CurrentVehicle), typeof(GameObject)) as GameObject;
				GameObject[] aoTiles = { Tile(bCity) };
				if (bCity)
				{
					goCar.AddComponent<EndlessTrackRandomiserCity>().oTiles = aoTiles;
				}
				else
				{
					goCar.AddComponent<EndlessTrackRandomiser>().oTiles = aoTiles;
				}
			});
			GameObject goPlayer = LevelManager.GetPlayer1();
			Assert.True(TileAt(0.0f));
			for (int i = 0; i < 3; ++i)
			{
				MoveTo(goPlayer, new Vector3(0.0f, 0.25f, 50.0f * i + fTriggerZ));
				Assert.True(TileAt(50.0f * (i + 1)), "no tile ahead of tile " + i);
				Assert.False(TileAt(50.0f * (i + 2)));
			}
			// Two tiles on, the first is gone; the one just left stays.
			Assert.False(TileAt(0.0f));
			Assert.True(TileAt(50.0f));
		}
	}
}
