using UnityEngine;
using Xunit;

// The front end's screen stack, the title screen and the level select.
public class FrontEndTests
{
	private const string k_sPlay = "GuiBtnBigStartSelected";
	private const string k_sQuitTitle = "Quit";
	private const string k_sLockedHeading = "MISSION LOCKED";

	private static GuiScreen Current
	{
		get { return FrontEnd.Get.CurrentScreen; }
	}

	private static void ToLevelSelect(World world)
	{
		world.ToTitle();
		World.TapOn(k_sPlay);
		Engine.Frames(5);
		Assert.IsType<MainMenuScreen>(Current);
	}

	private static void Back()
	{
		Engine.Key(KeyCode.Escape);
		Engine.Frames(4);
	}

	// A finger dragged across the carousel from x0 to x1 (GUI coordinates), then lifted, and the carousel left to settle.
	private static void Drag(float x0, float x1, int nSteps)
	{
		Engine.TouchDown(0, x0, 360.0f);
		for (int i = 1; i <= nSteps; ++i)
		{
			Engine.TouchMove(0, x0 + (x1 - x0) * i / nSteps, 360.0f);
			Engine.Frame();
		}
		Engine.TouchUp(0);
		Engine.Frames(60);
	}

	private static bool LoadingScreenLoaded()
	{
		return Engine.ScenesLoaded.Exists(s => s.StartsWith("LoadingScreen_"));
	}

	// ---- front-end navigation ----

	[Fact]
	public void BottomBarChangesTheScreenOverTheTitleAndBackReturnsToTheTitle()
	{
		using (World world = new World())
		{
			ToLevelSelect(world);
			Assert.True(World.Shows("GuiBtnMissionsSelected"), Engine.DrawnText());

			World.TapOn("GuiBtnGarage");
			Assert.IsType<GarageScreen>(Current);
			Assert.True(World.Shows("GuiBtnGarageSelected"), Engine.DrawnText());

			World.TapOn("GuiBtnOptions");
			Assert.IsType<OptionsMenuScreen>(Current);

			// Each change replaced the screen above the title, so one Back is enough, and it does not also open the
			// title's quit dialog.
			Back();
			Assert.IsType<SplashScreen>(Current);
			Assert.True(World.Shows(k_sPlay), Engine.DrawnText());
			Assert.False(World.Shows(k_sQuitTitle), Engine.DrawnText());
		}
	}

	// Coming back to the front end (after a level) opens the return screen over the title.
	[Fact]
	public void FrontEndLoadedAgainOpensOnTheLevelSelectOverTheTitle()
	{
		using (World world = new World())
		{
			world.ToTitle();
			Application.LoadLevel(Scenes.k_sFrontEndScene);
			Engine.Frames(5);
			Assert.IsType<MainMenuScreen>(Current);

			Back();
			Assert.IsType<SplashScreen>(Current);
		}
	}

	[Fact]
	public void MenuKeyOpensTheOptions()
	{
		using (World world = new World())
		{
			ToLevelSelect(world);
			Engine.Key(KeyCode.Menu);
			Engine.Frames(3);
			Assert.IsType<OptionsMenuScreen>(Current);
		}
	}

	// ---- title screen ----

	// Play on the first run with the tutorial unfinished starts the tutorial level; otherwise it opens the level select.
	[Theory]
	[InlineData(true, false, true)]
	[InlineData(false, false, false)]
	[InlineData(true, true, false)]
	public void PlayStartsTheTutorialOnlyOnTheFirstRunWithTheTutorialUnfinished(bool bTutorialLevel, bool bSecondRun, bool bLoadsTutorial)
	{
		using (World world = new World())
		{
			if (bSecondRun)
			{
				world.ToTitle();
				world.Restart();
			}
			world.ToTitle();
			if (bTutorialLevel)
			{
				((MainMenuScreen)Object.FindObjectOfType(typeof(MainMenuScreen))).m_levelList[0].m_eType = GameManager.ELevelType.k_eTutorial;
			}

			World.TapOn(k_sPlay);
			Engine.Frames(2);
			Assert.Equal(bLoadsTutorial, LoadingScreenLoaded());
			if (bLoadsTutorial)
			{
				Assert.Equal(0, GameManager.Get.CurrentLevelIndex);
			}
			else
			{
				Assert.IsType<MainMenuScreen>(Current);
			}
		}
	}

	// The leaderboards show the kept best; once signed in they also bring the player's own best back as the level's
	// record (in the game's hundredths).
	[Fact]
	public void SignInOnTheTitleLetsTheLeaderboardsBringBackTheOwnBest()
	{
		using (World world = new World())
		{
			world.ToTitle();
			int nNoRecord = GameManager.Get.GetLevelRecordTime(2);
			GameManager.Get.ReportScore(4321, "Mission03");
			World.TapOn("GuiBtnLeaderboards");
			Assert.Equal(nNoRecord, GameManager.Get.GetLevelRecordTime(2));

			World.TapOn("GuiBtnGPlusSignIn");
			Assert.True(ZalnoviaSocial.Get.IsLoggedIn(ZalnoviaSocial.ESocialProvider.k_eGooglePlayGameServices));
			Assert.True(World.Shows("GuiBtnGPlusSignOut"), Engine.DrawnText());

			World.TapOn("GuiBtnLeaderboards");
			Assert.Contains("Log: Social: leaderboard HeatMission03: Player 4321", Engine.Log);
			Assert.Equal(4321, GameManager.Get.GetLevelRecordTime(2));

			World.TapOn("GuiBtnGPlusSignOut");
			Assert.False(ZalnoviaSocial.Get.IsLoggedIn(ZalnoviaSocial.ESocialProvider.k_eGooglePlayGameServices));
			Assert.True(World.Shows("GuiBtnGPlusSignIn"), Engine.DrawnText());
		}
	}

	// A development build draws the title's debug buttons over it; a release build does not.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void OnlyADevelopmentBuildShowsTheTitlesDebugButtons(bool bDebugBuild)
	{
		using (World world = new World(bDebugBuild: bDebugBuild))
		{
			world.ToTitle();
			Assert.Equal(bDebugBuild, World.Shows("Unlock"));
			Assert.Equal(bDebugBuild, World.Shows("Consumables"));
		}
	}

	// Back on the title asks first: OK quits, Cancel closes the dialog and stays.
	[Theory]
	[InlineData("OK", true)]
	[InlineData("Cancel", false)]
	public void BackOnTheTitleAsksBeforeQuitting(string sAnswer, bool bQuits)
	{
		using (World world = new World())
		{
			world.ToTitle();
			Back();
			Assert.True(World.Shows(k_sQuitTitle), Engine.DrawnText());
			World.TapOn(k_sPlay);
			Assert.IsType<SplashScreen>(Current);

			World.TapOn(sAnswer);
			Assert.Equal(bQuits, Engine.QuitRequested);
			// A quit ends the frames with the dialog still the last thing drawn; Cancel closes it.
			Assert.Equal(bQuits, World.Shows(k_sQuitTitle));
		}
	}

	// ---- level select ----

	[Fact]
	public void AnUnlockedLevelTappedLoadsItsSceneThroughTheLoadingScreen()
	{
		using (World world = new World())
		{
			ToLevelSelect(world);
			// The second level's panel shows at the right edge beside the first.
			Rect r = World.Find("GETAWAY");
			World.Tap(Screen.width - 20.0f, r.center.y);
			world.RunUntil(() => Engine.ScenesLoaded.Contains(Scenes.k_asLevelScenes[1]), 300);
			int nLoading = Engine.ScenesLoaded.IndexOf("LoadingScreen_Medium");
			Assert.InRange(nLoading, 0, Engine.ScenesLoaded.IndexOf(Scenes.k_asLevelScenes[1]) - 1);
			Assert.Equal(1, GameManager.Get.CurrentLevelIndex);
			Assert.Equal(1, EncryptedPlayerPrefs.GetInt("CurrentLevel", -1));
		}
	}

	[Fact]
	public void ALockedLevelTappedShowsTheLockedPanelAndLoadsNothing()
	{
		using (World world = new World())
		{
			ToLevelSelect(world);
			Drag(1000.0f, 400.0f, 10);
			World.TapOn(Scenes.k_asLevelNames[Scenes.k_nLockedLevel].ToUpper());
			Assert.True(World.Shows(k_sLockedHeading), Engine.DrawnText());
			Assert.True(World.Shows("Earn " + Scenes.k_nLockedLevelPoints + " more stars to unlock it"), Engine.DrawnText());
			Engine.Frames(30);
			Assert.False(LoadingScreenLoaded());
		}
	}

	// The locked panel closes on Back or its own back button, and that press does not leave the level select.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TheLockedPanelClosesWithoutLeavingTheLevelSelect(bool bBackKey)
	{
		using (World world = new World())
		{
			ToLevelSelect(world);
			Drag(1000.0f, 400.0f, 10);
			World.TapOn(Scenes.k_asLevelNames[Scenes.k_nLockedLevel].ToUpper());
			if (bBackKey)
			{
				Back();
			}
			else
			{
				World.TapOn("GuiBtnBack");
			}
			Engine.Frames(3);
			Assert.False(World.Shows(k_sLockedHeading), Engine.DrawnText());
			Assert.IsType<MainMenuScreen>(Current);
		}
	}

	// A finger that drags the carousel a little and lifts over a level moves the carousel; it does not start the level.
	[Fact]
	public void ADragReleasedOverALevelDoesNotStartIt()
	{
		using (World world = new World())
		{
			ToLevelSelect(world);
			Drag(640.0f, 610.0f, 3);
			Assert.False(LoadingScreenLoaded());
			Assert.True(World.Find("BANK JOB").x > 0.0f, Engine.DrawnText());
		}
	}
}
