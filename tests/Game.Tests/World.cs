using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh game for one test, started from the boot scene as the host starts it, with its own save and expansion
// folders. Restart() is the next run of the app on the same saves.
public sealed class World : IDisposable
{
	public readonly string m_sSaveDir;
	public readonly string m_sObbDir;
	private readonly bool m_bDebugBuild;
	private readonly bool m_bInternet;

	// The device's settings as the host reads them: external storage, a development build, a network.
	public World(bool bExternalStorage = true, bool bDebugBuild = false, bool bInternet = false)
	{
		m_bDebugBuild = bDebugBuild;
		m_bInternet = bInternet;
		string sRoot = Path.Combine(Path.GetTempPath(), "carchase-" + Guid.NewGuid().ToString("N"));
		m_sSaveDir = Path.Combine(sRoot, "save");
		m_sObbDir = bExternalStorage ? Path.Combine(sRoot, "obb") : string.Empty;
		Engine.EchoLog = false;
		Restart();
	}

	public void Restart()
	{
		ZalnoviaAnalytics.g_asEvents.Clear();
		LocalNotifications.CancelAll();
		if (m_sObbDir.Length > 0)
		{
			Scenes.MakeObb(m_sObbDir);
		}
		Scenes.Start(m_sSaveDir, m_sObbDir, bDebugBuild: m_bDebugBuild, bInternet: m_bInternet);
	}

	// Boots into the front end and runs until the title screen is up.
	public void ToTitle()
	{
		RunUntil(() => FrontEnd.Get != null && FrontEnd.Get.CurrentScreen != null, 600);
		Engine.Frames(60);
	}

	public void RunUntil(Func<bool> bDone, int nMaxFrames)
	{
		for (int i = 0; i < nMaxFrames && !bDone(); ++i)
		{
			Engine.Frame();
		}
		Assert.True(bDone(), "not reached in " + nMaxFrames + " frames; log:\n" + string.Join("\n", Engine.Log.TakeLast(20)) + "\nscreen:\n" + Engine.DrawnText());
	}

	// The first thing GUI drew last frame whose text or texture name is s.
	public static Rect Find(string s)
	{
		Engine.DrawCall call = Engine.Drawn.FirstOrDefault(c => c.m_sText == s || c.m_sTexture == s);
		Assert.True(call != null, "'" + s + "' not drawn; screen:\n" + Engine.DrawnText());
		return call.m_rect;
	}

	public static bool Shows(string s)
	{
		return Engine.Drawn.Any(c => c.m_sText == s || c.m_sTexture == s);
	}

	// A tap at the point, delivered over the next frames (press, release, and one to act on it).
	public static void Tap(float x, float y)
	{
		Engine.Tap(x, y);
		Engine.Frames(3);
	}

	public static void TapOn(string s)
	{
		Rect r = Find(s);
		Tap(r.x + r.width * 0.5f, r.y + r.height * 0.5f);
	}

	public static string[] Errors()
	{
		return Engine.Log.Where(s => s.StartsWith("Error:")).ToArray();
	}

	public void Dispose()
	{
		Engine.Reset();
		try
		{
			Directory.Delete(Path.GetDirectoryName(m_sSaveDir), true);
		}
		catch (IOException)
		{
		}
	}
}
