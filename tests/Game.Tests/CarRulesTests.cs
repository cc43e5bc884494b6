using UnityEngine;
using Xunit;

// The rules of the car and its effects: how a hit moves a car (in the host's level scene), how the handbrake takes
// and gives back grip, how a wake scrolls.
public class CarRulesTests
{
	private const float k_fSpeed = 15.0f;

	// The player's car, turned to head along +x at 15 m/s, runs head-on into the felon stopped 6 m ahead and facing
	// it (its AI off). The hit hurts the player, and the recoil throws the player back along its way: it ends slower
	// than the even split of the hit leaves it, and with no speed sideways.
	[Fact]
	public void AHeadOnHitRecoilsTheCarBackAlongItsWay()
	{
		using (World world = new World())
		{
			GameObject goCar = DrivingTests.Play(world, GameManager.EControlType.kDPad);
			CarPhysics car = goCar.GetComponent<CarPhysics>();
			GameObject goFelon = GameObject.Find("Felon");
			goFelon.GetComponent<FollowRouteAI>().enabled = false;
			goFelon.GetComponent<NavigateAI>().enabled = false;
			goFelon.GetComponent<DriveAI>().enabled = false;
			goFelon.GetComponent<CarPhysics>().Halt();
			goFelon.transform.position = goCar.transform.position + Vector3.right * 6.0f;
			goFelon.transform.rotation = Quaternion.Euler(0.0f, -90.0f, 0.0f);
			goCar.transform.rotation = Quaternion.Euler(0.0f, 90.0f, 0.0f);
			goCar.rigidbody.velocity = Vector3.right * k_fSpeed;

			world.RunUntil(() => car.GetHealth() < 100, 30);
			Engine.Frames(2);
			Vector3 v = goCar.rigidbody.velocity;
			Assert.True(Mathf.Abs(v.z) < 0.5f && v.x < k_fSpeed * 0.45f, "player's velocity after the hit " + v);
		}
	}

	// The handbrake halves the car's sideways grip; let go, the grip comes back over as long as it was held. Pulled
	// again before the grip is back, it halves it again and keeps it so while held.
	[Fact]
	public void TheHandbrakePulledAgainWhileTheGripReturnsHoldsIt()
	{
		using (World world = new World())
		{
			DrivingTests.Play(world, GameManager.EControlType.kDPad);
			GameObject goFelon = GameObject.Find("Felon");
			goFelon.GetComponent<DriveAI>().enabled = false;
			CarPhysics car = goFelon.GetComponent<CarPhysics>();
			float fGrip = car.m_vFrictionMultiplier.x;
			car.SetControls(0.0f, 0.0f, true);
			Engine.Frames(60);
			car.SetControls(0.0f, 0.0f, false);
			Engine.Frames(20);
			Assert.InRange(car.m_vFrictionMultiplier.x, fGrip * 0.6f, fGrip * 0.9f);
			car.SetControls(0.0f, 0.0f, true);
			Engine.Frames(30);
			Assert.Equal(fGrip * 0.5f, car.m_vFrictionMultiplier.x, 3);
		}
	}

	// A wake's bump maps scroll at their set speeds: a second's scroll is the same in the first second and the next.
	[Fact]
	public void AWakeScrollsAtItsSetSpeed()
	{
		using (World world = new World())
		{
			GameObject go = new GameObject("Wake");
			go.SetActive(false);
			AnimateNormalBlendWake wake = go.AddComponent<AnimateNormalBlendWake>();
			wake.materialToAnimate = new Material(Shader.Find("Wake"));
			wake.objectsToAssignMaterialTo = new GameObject[0];
			wake.bumpOffsetASpeed = new Vector2(1.0f, 0.0f);
			Object.DontDestroyOnLoad(go);
			go.SetActive(true);
			System.Reflection.FieldInfo field = typeof(AnimateNormalBlendWake).GetField("setVectorA", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			Engine.Frames(50);
			float fFirst = ((Vector4)field.GetValue(wake)).x;
			Engine.Frames(50);
			float fSecond = ((Vector4)field.GetValue(wake)).x - fFirst;
			Assert.True(fFirst > 0.0f && Mathf.Abs(fSecond - fFirst) < fFirst * 0.01f, "scrolled " + fFirst + " then " + fSecond);
		}
	}
}
