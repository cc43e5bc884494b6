using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// The options, the loading screen, the daily reward and notifications, and the social services.
public class ServicesTests
{
	// The game's mission leaderboards start at the third mission.
	private const int k_nLeaderboardLevel = 2;
	private const string k_sLeaderboard = "HeatMission03";
	private static readonly string[] k_asHints = { "Ram the felon's car to wreck it.", "Drift round corners to keep your speed." };

	// The app sent to the background and brought back, as the device does.
	private static void Resume()
	{
		Engine.Pause(true);
		Engine.Pause(false);
	}

	// What GUI drew right after the call labelled s (the value under an option, the text under a heading).
	private static string DrawnAfter(string s)
	{
		int n = Engine.Drawn.FindIndex(c => c.m_sText == s);
		Assert.True(n >= 0 && n + 1 < Engine.Drawn.Count, "'" + s + "' not drawn:\n" + Engine.DrawnText());
		return Engine.Drawn[n + 1].m_sText;
	}

	[Theory]
	[InlineData("D-pad", "ControlType", 0, "On")]
	[InlineData("Left handed", "ControlsLeftHanded", 1, "On")]
	[InlineData("Path arrow", "DrawRibbon", 0, "Off")]
	[InlineData("Sound", "SoundOn", 0, "Off")]
	[InlineData("Notifications", "NotificationsOn", 0, "Off")]
	public void EachOptionToggleChangesAndSavesItsSetting(string sOption, string sSaveKey, int nSaved, string sShown)
	{
		using (World world = Front.Open("GuiBtnOptions"))
		{
			World.TapOn(sOption);
			Assert.Equal(nSaved, EncryptedPlayerPrefs.GetInt(sSaveKey, -1));
			Assert.Equal(sShown, DrawnAfter(sOption));
		}
	}

	// Reset sits on the last options panel; OK clears every save, Cancel keeps them.
	[Theory]
	[InlineData("OK", false)]
	[InlineData("Cancel", true)]
	public void ResetProgressClearsTheSavesOnlyWhenConfirmed(string sAnswer, bool bKept)
	{
		using (World world = Front.Open("GuiBtnOptions"))
		{
			World.TapOn("Left handed");
			ZalnoviaSingleton<ZalnoviaStore>.Get.CompletePurchaseForTest("heatinstaram_pack1");
			Front.Swipe(1100.0f, 200.0f);
			Front.Swipe(1100.0f, 200.0f);
			World.TapOn("Reset");
			World.TapOn(sAnswer);
			Assert.Equal(bKept, EncryptedPlayerPrefs.HasKey("ControlsLeftHanded"));
			Assert.Equal(bKept, EncryptedPlayerPrefs.HasKey("InstaRam_Quantity"));
			Assert.Equal(bKept ? 4 : 0, GameManager.Get.GetConsumableQuantity(GameManager.EConsumableType.k_eInstaRam));
		}
	}

	// A mission's load shows its briefing and a hint; leaving a mission shows a tip and goes back to the front end.
	[Theory]
	[InlineData(1, "Mission02Escape")]
	[InlineData(-1, "FrontEnd")]
	public void LoadingScreenShowsTheBriefingAndAHintThenLoadsTheScene(int nLevel, string sScene)
	{
		using (World world = new World())
		{
			world.ToTitle();
			int nLoaded = Engine.ScenesLoaded.Count;
			if (nLevel >= 0)
			{
				GameManager.Get.LoadLevel(nLevel);
			}
			else
			{
				GameManager.Get.UnloadLevel();
			}
			Engine.Frame();
			string sTip = DrawnAfter("Tip");
			if (nLevel >= 0)
			{
				Assert.Equal("Escape mission", DrawnAfter("2  Getaway"));
				Assert.Contains(sTip, k_asHints);
			}
			else
			{
				Assert.False(World.Shows("Escape mission") || string.IsNullOrEmpty(sTip));
			}
			Assert.Equal(new[] { "LoadingScreen_Medium", sScene }, Engine.ScenesLoaded.Skip(nLoaded).Take(2));
		}
	}

	private static readonly DateTime k_dtDay = new DateTime(2030, 6, 15, 12, 0, 0, DateTimeKind.Local);

	// The local time server's date: the reward is added when it is a later day than the last reward, and once.
	[Theory]
	[InlineData(24, 1)]
	[InlineData(1, 0)]
	public void NewDayByTheTimeServerAddsTheDailyRewardOnce(int nHoursLater, int nRewards)
	{
		using (TimeServer server = new TimeServer(k_dtDay))
		using (World world = new World())
		{
			world.ToTitle();
			server.SetTime(k_dtDay);
			server.SetTime(k_dtDay.AddHours(nHoursLater));
			Resume();
			Assert.Equal(nRewards, EncryptedPlayerPrefs.GetInt("Reward_k_eSuperCop", 0));

			GameManager.Get.RewardNotificationAndDailyReward();
			Resume();
			Assert.False(GameManager.Get.HasNotificationAndDailyReward());
			Assert.Equal(1 + nRewards, GameManager.Get.GetConsumableQuantity(GameManager.EConsumableType.k_eSuperCop));
		}
	}

	// The time is asked for when the app starts, so a start a day on from the last reward gives the daily
	// reward at the main menu, once.
	[Fact]
	public void AStartADayOnGivesTheDailyRewardAtTheMainMenuOnce()
	{
		using (TimeServer server = new TimeServer(k_dtDay))
		using (World world = new World())
		{
			world.ToTitle();
			TimeServer.Received(k_dtDay);
			World.TapOn("GuiBtnBigStartSelected");

			server.m_dtNow = k_dtDay.AddDays(1.0);
			TimeServer.NewProcess();
			world.Restart();
			world.ToTitle();
			TimeServer.Received(server.m_dtNow);
			for (int i = 0; i < 2; ++i)
			{
				World.TapOn("GuiBtnBigStartSelected");
				Engine.Key(KeyCode.Escape);
				Engine.Frames(4);
			}
			Assert.Equal(1, EncryptedPlayerPrefs.GetInt("Reward_k_eSuperCop", 0));
		}
	}

	// With a mission past, going to the background schedules the notification; once it has fired, coming back
	// credits its reward, unless notifications are off.
	[Theory]
	[InlineData(true, 1)]
	[InlineData(false, 0)]
	public void FiredNotificationCreditsItsReward(bool bNotificationsOn, int nCredited)
	{
		using (World world = new World())
		{
			world.ToTitle();
			GameManager.Get.LevelComplete(0, new LevelManager.ScoreRecord { m_nTime = 6000, m_nRating = 4 });
			GameManager.Get.IsNotificationsOn = bNotificationsOn;
			Engine.Pause(true);
			Assert.Equal(nCredited, LocalNotifications.g_scheduled.Count);
			foreach (LocalNotifications.Scheduled scheduled in LocalNotifications.g_scheduled)
			{
				scheduled.m_dtFireTime = DateTime.Now;
			}
			Engine.Pause(false);
			Assert.Equal(nCredited, EncryptedPlayerPrefs.GetInt("Reward_k_eInstaRam", 0));
		}
	}

	[Fact]
	public void RecordTimeIsReportedAndAFriendsBetterTimeBecomesTheFriendRecord()
	{
		using (World world = new World())
		{
			world.ToTitle();
			World.TapOn("GuiBtnGPlusSignIn");
			GameManager.Get.LevelComplete(k_nLeaderboardLevel, new LevelManager.ScoreRecord { m_nTime = 4500, m_nRating = 4 });
			World.TapOn("GuiBtnLeaderboards");
			Assert.Contains("Log: Social: leaderboard " + k_sLeaderboard + ": Player 4500", Engine.Log);
			Assert.Equal(4500, GameManager.Get.GetLevelRecordTime(k_nLeaderboardLevel));

			FeedScore("Alice", 30000);
			Assert.Equal(3000, GameManager.Get.GetLevelFriendRecordTime(k_nLeaderboardLevel));
			Assert.Equal("Alice", GameManager.Get.GetLevelFriendRecordName(k_nLeaderboardLevel));
			Assert.Equal(3000, EncryptedPlayerPrefs.GetInt("Mission03_FriendRecordTime", -1));
		}
	}

	// A friend's time slower than the friend record, or any friend time while signed out, leaves the record as it is.
	[Theory]
	[InlineData(200000, true)]
	[InlineData(30000, false)]
	public void FriendScoreLeavesTheFriendRecord(long nScore, bool bSignedIn)
	{
		using (World world = new World())
		{
			world.ToTitle();
			if (bSignedIn)
			{
				World.TapOn("GuiBtnGPlusSignIn");
			}
			FeedScore("Alice", nScore);
			Assert.Equal(12000, GameManager.Get.GetLevelFriendRecordTime(k_nLeaderboardLevel));
			Assert.Equal("Zalnovia", GameManager.Get.GetLevelFriendRecordName(k_nLeaderboardLevel));
		}
	}

	// The stand-in keeps only this machine's player: a friend's score arrives as the service raises it, by its event.
	private static void FeedScore(string sFriend, long nScore)
	{
		FieldInfo field = typeof(ZalnoviaSocial).GetField("loadScoresSucceededEvent", BindingFlags.Static | BindingFlags.NonPublic);
		Action<string, List<GPGScore>> loaded = (Action<string, List<GPGScore>>)field.GetValue(null);
		loaded(k_sLeaderboard, new List<GPGScore> { new GPGScore { playerId = sFriend, displayName = sFriend, value = nScore } });
	}

	// An HTTP server on 127.0.0.1 (a free port) whose replies carry the Date it is set to, made the game's time server
	// for the app's next run (the game reads it when it first asks); on dispose it is stopped and the setting restored.
	private sealed class TimeServer : IDisposable
	{
		private const string k_sServerUrlVariable = "TIME_SERVER_URL";
		private readonly HttpListener m_listener = new HttpListener();
		private readonly string m_sOldUrl = Environment.GetEnvironmentVariable(k_sServerUrlVariable);
		public DateTime m_dtNow;

		public TimeServer(DateTime dtNow)
		{
			m_dtNow = dtNow;
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int nPort = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			string sUrl = "http://127.0.0.1:" + nPort + "/";
			m_listener.Prefixes.Add(sUrl);
			m_listener.Start();
			Task.Run(Serve);
			Environment.SetEnvironmentVariable(k_sServerUrlVariable, sUrl);
			NewProcess();
		}

		// A new run of the app is a new process: its time is asked for afresh (replies to the last run's requests
		// go to the old instance).
		public static void NewProcess()
		{
			typeof(InternetDateTime).GetField("g_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		}

		private void Serve()
		{
			try
			{
				while (true)
				{
					HttpListenerContext context = m_listener.GetContext();
					context.Response.Headers["Date"] = m_dtNow.ToUniversalTime().ToString("r");
					context.Response.Close();
				}
			}
			catch (Exception)
			{
			}
		}

		// The server's time from now on, once the game has received it (the game asks when it comes back).
		public void SetTime(DateTime dt)
		{
			m_dtNow = dt;
			Resume();
			Received(dt);
		}

		// Waits in real time for the game's time to be dt.
		public static void Received(DateTime dt)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (InternetDateTime.Get.Last != dt && watch.ElapsedMilliseconds < 5000)
			{
				Thread.Sleep(10);
			}
			Assert.True(InternetDateTime.Get.Last == dt, "the time server's reply did not arrive");
		}

		public void Dispose()
		{
			m_listener.Close();
			Environment.SetEnvironmentVariable(k_sServerUrlVariable, m_sOldUrl);
			NewProcess();
		}
	}
}
