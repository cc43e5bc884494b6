using UnityEngine;
using Xunit;

// Cross-cutting slips between sibling blocks of the game's code.
public class SiblingRulesTests
{
	// A ram with no felon ahead throws the car straight on at the ram's own strength, as one at a felon does; the
	// insta-ram strength is for the insta-ram alone.
	[Theory]
	[InlineData(20.0f, 60.0f)]
	[InlineData(40.0f, 10.0f)]
	public void ARamAtNothingThrowsTheCarAtTheRamsStrength(float fRam, float fInstaRam)
	{
		using (World world = new World())
		{
			GameObject goCar = DrivingTests.Play(world, GameManager.EControlType.kDPad);
			TouchRamControl ram = goCar.GetComponent<TouchRamControl>();
			ram.m_fRamStrength = fRam;
			ram.m_fInstaRamStrength = fInstaRam;
			RammingTests.Park(goCar, -30.0f, 0.0f);
			RammingTests.TapRamButton();
			float fSpeed = goCar.rigidbody.velocity.magnitude;
			Assert.True(Mathf.Abs(fSpeed - fRam) < Mathf.Abs(fSpeed - fInstaRam), "speed " + fSpeed);
		}
	}
}
