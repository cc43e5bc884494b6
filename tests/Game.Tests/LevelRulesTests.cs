using UnityEngine;
using Xunit;

// Review of the level's own rules (LevelManager, modes, tutorial, HUD): slips that give a wrong result in play.
public class LevelRulesTests
{
	const string k_sHealthBarImage = "HudHealthBarBckgrnd.png";

	// A tutorial lesson that sets the player's health leaves the health bar up for good only when the tutorial asks for it;
	// otherwise the bar is gone a few seconds into play.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void Tutorial_HealthBarStaysUpOnlyWhenTheTutorialAsks(bool bAlwaysDisplayHealth)
	{
		using (World world = new World())
		{
			TutorialCameraTests.PlayTutorial(world, null, go =>
			{
				go.GetComponent<Tutorial>().m_bAlwaysDisplayHealth = bAlwaysDisplayHealth;
				Tutorial.TutorialState state = TutorialCameraTests.Wait();
				state.m_nPlayerHealth = 50;
				return new Tutorial.TutorialState[] { state };
			});
			World.Tap(Screen.width * 0.5f, Screen.height * 0.5f);
			Assert.Equal(LevelManager.ELevelState.k_ePlaying, LevelManager.State);
			Engine.Frames(250);
			Assert.Equal(bAlwaysDisplayHealth, World.Shows(k_sHealthBarImage));
		}
	}
}
