using UnityEngine;
using Xunit;

// The rules of the car and its effects: how a hit moves a car (in the host's level scene), how a wake scrolls.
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
