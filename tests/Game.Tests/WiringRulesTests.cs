using System;
using UnityEngine;
using Xunit;

// Cross-cutting wiring: what the level hands to the game's long-lived parts is taken back when the level is left.
public class WiringRulesTests
{
	// The level listens to consumable changes while it runs; leaving it (restart or menu) unsubscribes, so a restart
	// leaves one listener (the new level's) and the front end none.
	[Theory]
	[InlineData("Restart", "Mission01Pursuit", 1)]
	[InlineData("Menu", "FrontEnd", 0)]
	public void Level_LeftStopsListeningToConsumables(string sButton, string sScene, int nListeners)
	{
		using (World world = new World())
		{
			LevelFlowTests.Play(world, 0);
			Assert.Single(GameManager.Get.ConsumerableAdded.GetInvocationList());
			World.TapOn("HudPauseSilver.png");
			World.TapOn(sButton);
			int nLoaded = Engine.ScenesLoaded.Count;
			world.RunUntil(() => Engine.ScenesLoaded.IndexOf(sScene, nLoaded) >= 0 && (nListeners == 0 || LevelManager.Get != null), 600);
			Engine.Frames(2);
			Delegate listeners = GameManager.Get.ConsumerableAdded;
			Assert.Equal(nListeners, listeners == null ? 0 : listeners.GetInvocationList().Length);
		}
	}
}
