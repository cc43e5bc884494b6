using System;
using System.Linq;
using UnityEngine;
using Xunit;

// A level's flow from the intro to its end pages, the pause menu and the consumables,
// in the host's level scene.
public class LevelFlowTests
{
	const string k_sFrontEnd = "FrontEnd";
	const string k_sLevel0 = "Mission01Pursuit";
	static readonly Vector3 k_vOutOfBounds = new Vector3(0.0f, 0.25f, -60.0f);

	// Boots to the title and loads level nLevel (with what fExtras adds to its LevelManager object) up to the wait
	// for the player's tap.
	internal static void Load(World world, int nLevel, Action<GameObject> fExtras = null)
	{
		world.ToTitle();
		Scenes.g_levelExtras = fExtras;
		GameManager.Get.LoadLevel(nLevel);
		world.RunUntil(() => LevelManager.Get != null && LevelManager.State == LevelManager.ELevelState.k_eWaitToPlay, 300);
	}

	internal static void Play(World world, int nLevel, Action<GameObject> fExtras = null)
	{
		Load(world, nLevel, fExtras);
		World.Tap(Screen.width * 0.5f, Screen.height * 0.5f);
		Assert.Equal(LevelManager.ELevelState.k_ePlaying, LevelManager.State);
	}

	// Runs until the level ends and its page is up; true for success (the outro), false for failure.
	internal static bool End(World world)
	{
		world.RunUntil(() => LevelManager.State == LevelManager.ELevelState.k_eOutro || LevelManager.State == LevelManager.ELevelState.k_eFail, 300);
		Engine.Frames(1);
		return LevelManager.State == LevelManager.ELevelState.k_eOutro;
	}

	internal static void Kill(GameObject go)
	{
		go.GetComponent<CarPhysics>().SetHealth(0);
	}

	internal static GameObject Felon()
	{
		return GameObject.Find("Felon");
	}

	// A save of an earlier run, read by the next start of the app.
	static void Saved(World world, string sKey, int nValue)
	{
		world.ToTitle();
		EncryptedPlayerPrefs.SetInt(sKey, nValue);
		world.Restart();
	}

	static void RunUntilLoaded(World world, string sScene)
	{
		int nLoaded = Engine.ScenesLoaded.Count;
		world.RunUntil(() => Engine.ScenesLoaded.Skip(nLoaded).Contains(sScene), 600);
		Assert.StartsWith("LoadingScreen_", Engine.ScenesLoaded[nLoaded]);
	}

	// An area the player must not stay in, behind the start.
	static void OutOfBoundsBehind(GameObject goLevel)
	{
		GameObject go = new GameObject("OutOfBounds");
		go.tag = LevelManager.k_sOutOfBoundsTag;
		go.transform.position = k_vOutOfBounds;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(40.0f, 10.0f, 40.0f);
	}

	[Fact]
	public void Level_WaitsForTapThenSuccessSavesScoreUnlocksAndContinues()
	{
		using (World world = new World())
		{
			// The third mission needs 5 stars (10 points); the second holds 4 points from an earlier run.
			Saved(world, "Mission02_HighScore", 4);
			Load(world, 0);
			world.RunUntil(() => Time.timeScale == 0.0f, 300);
			Engine.Frames(30);
			Assert.Equal(LevelManager.ELevelState.k_eWaitToPlay, LevelManager.State);
			World.TapOn("HudPauseSilver.png");
			Assert.Equal(LevelManager.ELevelState.k_eWaitToPlay, LevelManager.State);
			World.TapOn("Resume");
			World.Tap(Screen.width * 0.5f, Screen.height * 0.5f);
			Assert.Equal(LevelManager.ELevelState.k_ePlaying, LevelManager.State);
			Assert.Equal(1.0f, Time.timeScale);

			Kill(Felon());
			Assert.True(End(world));
			Assert.True(World.Shows("Mission complete!"), Engine.DrawnText());
			Assert.Equal((int)(LevelManager.PlayTime * 100), EncryptedPlayerPrefs.GetInt("Mission01_RecordTime", -1));
			Assert.Equal(7, EncryptedPlayerPrefs.GetInt("Mission01_HighScore", -1));
			Assert.False(GameManager.Get.IsLevelLocked(2));
			Assert.Equal(1, EncryptedPlayerPrefs.GetInt("Mission03_Unlocked", 0));

			// The score tally, then the rewards (the unlocked mission), then the way on to the next mission.
			world.RunUntil(() => World.Shows("Continue"), 600);
			World.TapOn("Continue");
			world.RunUntil(() => World.Shows("Menu"), 600);
			World.TapOn("Continue");
			RunUntilLoaded(world, "Mission02Escape");
			Assert.Equal(1, GameManager.Get.CurrentLevelIndex);
		}
	}

	[Theory]
	[InlineData(false, "Your car is wrecked!")]
	[InlineData(true, "You left the area!")]
	public void Failure_ShowsReasonCountsAttemptOffersConsumables(bool bOutOfBounds, string sReason)
	{
		using (World world = new World())
		{
			Play(world, 0, bOutOfBounds ? OutOfBoundsBehind : null);
			if (bOutOfBounds)
			{
				LevelManager.GetPlayer1().transform.position = k_vOutOfBounds;
			}
			else
			{
				Kill(LevelManager.GetPlayer1());
			}
			Assert.False(End(world));
			// Out of bounds for 3 s of play.
			Assert.Equal(bOutOfBounds, LevelManager.PlayTime > 3.0f);
			Assert.True(World.Shows(sReason), Engine.DrawnText());
			Assert.Equal(0.0f, Time.timeScale);
			Assert.Equal(1, EncryptedPlayerPrefs.GetInt("Mission01_Attempts", 0));
			Assert.False(EncryptedPlayerPrefs.HasKey("Mission01_RecordTime"));

			// The offer: a button for each consumable with the stock left; a press starts buying its pack.
			World.Find("HudInstaramCounter");
			World.TapOn("HudSuperCopPlate");
			Assert.Contains("Log: Store: purchase started: heatsupercop_pack4", Engine.Log);
			Assert.Equal(1, GameManager.Get.GetConsumableQuantity(GameManager.EConsumableType.k_eSuperCop));
		}
	}

	// Paused by the HUD's button, by the back key, or by the app going to the background (and coming back).
	[Theory]
	[InlineData("Button")]
	[InlineData("Key")]
	[InlineData("App")]
	public void Pause_StopsTimeAndResumeRestartsIt(string sBy)
	{
		using (World world = new World())
		{
			Play(world, 0);
			if (sBy == "Button")
			{
				World.TapOn("HudPauseSilver.png");
			}
			else if (sBy == "Key")
			{
				Engine.Key(KeyCode.Escape);
				Engine.Frames(4);
			}
			else
			{
				Engine.Pause(true);
				Engine.Pause(false);
				Engine.Frames(2);
			}
			Assert.True(LevelManager.IsPaused);
			Assert.Equal(0.0f, Time.timeScale);
			float fPlayTime = LevelManager.PlayTime;
			Engine.Frames(30);
			Assert.Equal(fPlayTime, LevelManager.PlayTime);
			Assert.True(World.Shows("Paused"), Engine.DrawnText());

			World.TapOn("Resume");
			Assert.False(LevelManager.IsPaused);
			Assert.Equal(1.0f, Time.timeScale);
			Engine.Frames(30);
			Assert.True(LevelManager.PlayTime > fPlayTime);
			Assert.False(World.Shows("Paused"));
		}
	}

	[Theory]
	[InlineData("Restart", k_sLevel0)]
	[InlineData("Menu", k_sFrontEnd)]
	public void PauseMenu_RestartAndExitLoadTheirScenes(string sButton, string sScene)
	{
		using (World world = new World())
		{
			Play(world, 0);
			World.TapOn("HudPauseSilver.png");
			World.TapOn(sButton);
			RunUntilLoaded(world, sScene);
			Assert.Equal(1.0f, Time.timeScale);
		}
	}

	[Theory]
	[InlineData(GameManager.EConsumableType.k_eSuperCop, "HudSuperCopPlate.png", "SuperCop_Quantity")]
	[InlineData(GameManager.EConsumableType.k_eInstaRam, "HudPeripheralHintBlob.png", "InstaRam_Quantity")]
	public void Consumable_UseLowersStockOfNextLevel(GameManager.EConsumableType eType, string sButton, string sSaveKey)
	{
		using (World world = new World())
		{
			Func<int> fAvailable = () => eType == GameManager.EConsumableType.k_eSuperCop ? LevelManager.Get.SuperCopsAvailable : LevelManager.Get.InstaRamsAvailable;
			Play(world, 0);
			Assert.Equal(1, fAvailable());
			if (eType == GameManager.EConsumableType.k_eInstaRam)
			{
				// The first press is a plain ram; an insta-ram may follow once it has started.
				World.TapOn(sButton);
				Engine.Frames(30);
			}
			World.TapOn(sButton);
			Assert.Equal(0, fAvailable());
			Assert.Equal(0, GameManager.Get.GetConsumableQuantity(eType));
			Assert.Equal(0, EncryptedPlayerPrefs.GetInt(sSaveKey, -1));

			World.TapOn("HudPauseSilver.png");
			World.TapOn("Restart");
			RunUntilLoaded(world, k_sLevel0);
			world.RunUntil(() => LevelManager.Get != null, 60);
			Assert.Equal(0, fAvailable());
		}
	}

	// Time graded on the overrun past the 120 s target, health on the share left; the sum gives the half-stars.
	[Theory]
	[InlineData(0.0f, 100, 1, 1, 1000, 7)]
	[InlineData(138.0f, 60, 2, 2, 600, 3)]
	[InlineData(160.0f, 50, 3, 3, 400, 0)]
	[InlineData(300.0f, 10, 4, 4, 200, 0)]
	public void Score_GradesTimeAndHealthIntoRating(float fPenalty, int nHealth, int nTimeGrade, int nHealthGrade, int nPoints, int nRating)
	{
		using (World world = new World())
		{
			Play(world, 0);
			LevelManager.Get.ApplyTimePenalty(fPenalty);
			LevelManager.GetPlayer1().GetComponent<CarPhysics>().SetHealth(nHealth);
			LevelManager.ScoreRecord score = LevelManager.Get.CalcLevelScore();
			Assert.Equal(nTimeGrade, score.m_nTimeGrade);
			Assert.Equal(nHealthGrade, score.m_nHealthGrade);
			Assert.Equal(nPoints, score.m_nTotalPoints);
			Assert.Equal(nRating, score.m_nRating);
		}
	}

	// A slower run or a lower rating leaves the saved record and high score; a better one replaces them.
	[Theory]
	[InlineData(1, 9, false)]
	[InlineData(300000, 2, true)]
	public void Record_IsReplacedOnlyByABetterRun(int nSavedTime, int nSavedRating, bool bBeaten)
	{
		using (World world = new World())
		{
			Saved(world, "Mission01_RecordTime", nSavedTime);
			EncryptedPlayerPrefs.SetInt("Mission01_HighScore", nSavedRating);
			Play(world, 0);
			Kill(Felon());
			Assert.True(End(world));
			Assert.Equal(bBeaten ? (int)(LevelManager.PlayTime * 100) : nSavedTime, GameManager.Get.GetLevelRecordTime(0));
			Assert.Equal(bBeaten ? 7 : nSavedRating, EncryptedPlayerPrefs.GetInt("Mission01_HighScore", -1));
		}
	}

	// Once an end is pending, the other kind of end that follows within the delay is ignored.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void End_FirstOfSuccessOrFailureCounts(bool bSuccessFirst)
	{
		using (World world = new World())
		{
			Play(world, 0);
			Kill(bSuccessFirst ? Felon() : LevelManager.GetPlayer1());
			Engine.Frames(5);
			Kill(bSuccessFirst ? LevelManager.GetPlayer1() : Felon());
			Assert.Equal(bSuccessFirst, End(world));
			Assert.True(World.Shows(bSuccessFirst ? "Mission complete!" : "Your car is wrecked!"), Engine.DrawnText());
			Assert.Equal(bSuccessFirst, EncryptedPlayerPrefs.HasKey("Mission01_RecordTime"));
		}
	}

	// The deadline for leaving the area moves on while the player is back inside it.
	[Fact]
	public void OutOfBounds_ShortStayIsForgiven()
	{
		using (World world = new World())
		{
			Play(world, 0, OutOfBoundsBehind);
			LevelManager.GetPlayer1().transform.position = k_vOutOfBounds;
			Engine.Frames(150);
			LevelManager.GetPlayer1().transform.position = Scenes.k_vPlayerStart;
			Engine.Frames(1);
			LevelManager.GetPlayer1().transform.position = k_vOutOfBounds;
			Engine.Frames(150);
			Assert.True(LevelManager.Get.CanScore());
		}
	}

	// With no open mission after this one, Continue is greyed and going on (the back key) leaves for the menu.
	[Fact]
	public void Success_WithNoNextLevelContinueFallsBackToMenu()
	{
		using (World world = new World())
		{
			Play(world, 1);
			LevelManager.GetPlayer1().transform.position = Scenes.k_vCheckpoint;
			Assert.True(End(world));
			world.RunUntil(() => World.Shows("Menu"), 600);
			Assert.Equal(-1, GameManager.Get.GetNextLevel(false));
			Engine.Key(KeyCode.Escape);
			RunUntilLoaded(world, k_sFrontEnd);
			Assert.Null(GameManager.Get.NextLevelRequested);
		}
	}
}
