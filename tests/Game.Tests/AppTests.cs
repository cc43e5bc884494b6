using System.IO;
using UnityEngine;
using Xunit;

// The boot scene and the app's start with its saved progress.
public class AppTests
{
	// ---- boot ----

	[Fact]
	public void BootWithTheMainExpansionFileLoadsTheFrontEnd()
	{
		using (World world = new World())
		{
			world.RunUntil(() => FrontEnd.Get != null, 300);
			Assert.Equal(new[] { Scenes.k_sBootScene, Scenes.k_sFrontEndScene }, Engine.ScenesLoaded.GetRange(0, 2));
		}
	}

	[Fact]
	public void BootWithoutExternalStorageSaysSoAndLoadsNothing()
	{
		using (World world = new World(false))
		{
			Engine.Frames(120);
			Assert.True(World.Shows("External storage is not available!"), Engine.DrawnText());
			Assert.Equal(new[] { Scenes.k_sBootScene }, Engine.ScenesLoaded);
		}
	}

	// The folder is there but the main file is not (yet): the download is asked for, the screen says so and the
	// file is looked for on every GUI pass; once it arrives the front end loads.
	[Fact]
	public void BootWaitsForTheExpansionFileToArriveThenLoadsTheFrontEnd()
	{
		using (World world = new World())
		{
			string sFile = Path.Combine(world.m_sObbDir, Scenes.k_sMainObbFile);
			File.Delete(sFile);
			Engine.Frames(60);
			Assert.True(World.Shows("Downloading"), Engine.DrawnText());
			Assert.Contains(Engine.Log, s => s.StartsWith("Warning: GooglePlayDownloader"));
			Assert.Equal(new[] { Scenes.k_sBootScene }, Engine.ScenesLoaded);

			File.WriteAllBytes(sFile, new byte[1]);
			world.RunUntil(() => FrontEnd.Get != null, 300);
		}
	}

	// ---- app start and saved progress ----

	[Fact]
	public void FirstStartMigratesOldSavesAndCountsItAndTheNextStartReadsBackWhatItSaved()
	{
		using (World world = new World())
		{
			// What an older version left: plain values, under a renamed key, the same key, and a per-item key.
			PlayerPrefs.SetInt("TotalCopKills", 4);
			PlayerPrefs.SetInt("SoundOn", 0);
			PlayerPrefs.SetInt("InstaRamQuantity", 6);
			world.ToTitle();
			GameManager gm = GameManager.Get;
			Assert.Equal(1, gm.NumAppStarts);
			Assert.Equal(4, gm.TotalCopKills);
			Assert.False(gm.IsSoundOn);
			Assert.Equal(6, gm.GetConsumableQuantity(GameManager.EConsumableType.k_eInstaRam));
			Assert.False(PlayerPrefs.HasKey("TotalCopKills"));
			Assert.False(PlayerPrefs.HasKey("InstaRamQuantity"));
			Assert.Equal(0, EncryptedPlayerPrefs.GetInt("SoundOn", -1));

			// The first run: a car, options, and a level finished as a level ends it.
			gm.CurrentVehicle = 1;
			gm.ControlType = GameManager.EControlType.kSliderBar;
			gm.IsControlLeftHanded = true;
			gm.LevelComplete(0, new LevelManager.ScoreRecord { m_nTime = 4500, m_nFelonTDs = 2 });

			world.Restart();
			world.ToTitle();
			gm = GameManager.Get;
			Assert.Equal(2, gm.NumAppStarts);
			Assert.Equal(1, gm.CurrentVehicle);
			Assert.Equal(GameManager.EControlType.kSliderBar, gm.ControlType);
			Assert.True(gm.IsControlLeftHanded);
			Assert.False(gm.IsSoundOn);
			Assert.Equal(2, gm.TotalFelonTDs);
			Assert.Equal(4, gm.TotalCopKills);
			Assert.Equal(4500, gm.GetLevelRecordTime(0));
			Assert.Equal(1, gm.NextLevelIndex);

			// The level select opens on the next level, with the first level's record beside it.
			World.TapOn("GuiBtnBigStartSelected");
			Engine.Frames(5);
			Assert.True(World.Shows("0:45.00"), Engine.DrawnText());
			Assert.True(World.Find("GETAWAY").x < Screen.width * 0.5f, Engine.DrawnText());
		}
	}

	// Stars enough to unlock a later level, read back at the next start: the level list is set up whole.
	[Fact]
	public void StarsThatUnlockALaterLevelAreReadBackAtTheNextStart()
	{
		using (World world = new World())
		{
			world.ToTitle();
			Assert.True(GameManager.Get.IsLevelLocked(Scenes.k_nLockedLevel));
			GameManager.Get.LevelComplete(0, new LevelManager.ScoreRecord { m_nTime = 4500, m_nRating = 2 * Scenes.k_nLockedLevelPoints });

			world.Restart();
			world.ToTitle();
			Assert.Empty(World.Errors());
			Assert.False(GameManager.Get.IsLevelLocked(Scenes.k_nLockedLevel));
			Assert.Equal(1, GameManager.Get.NextLevelIndex);
		}
	}

	// A save whose value was edited (its check kept) or that has no check at all reads as its default.
	[Theory]
	[InlineData("7|{0}")]
	[InlineData("7")]
	public void ATamperedSaveReadsAsItsDefault(string sTampered)
	{
		using (World world = new World())
		{
			world.ToTitle();
			GameManager.Get.TotalFelonTDs = 3;
			string sSaved = PlayerPrefs.GetString("GameTotalFelonTDs");
			Assert.StartsWith("3|", sSaved);
			PlayerPrefs.SetString("GameTotalFelonTDs", string.Format(sTampered, sSaved.Substring(2)));

			world.Restart();
			world.ToTitle();
			Assert.Equal(0, GameManager.Get.TotalFelonTDs);
		}
	}

	// An old plain value does not overwrite a value already saved under the new name, and the old key goes.
	[Fact]
	public void MigrationKeepsAnExistingEncryptedValueAndDropsTheOldKey()
	{
		using (World world = new World())
		{
			world.ToTitle();
			GameManager.Get.TotalCopKills = 9;
			PlayerPrefs.SetInt("TotalCopKills", 4);

			world.Restart();
			world.ToTitle();
			Assert.Equal(9, GameManager.Get.TotalCopKills);
			Assert.False(PlayerPrefs.HasKey("TotalCopKills"));
		}
	}
}
