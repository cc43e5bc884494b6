using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class TutorialCameraTests
{
	private readonly ITestOutputHelper m_out;
	public TutorialCameraTests(ITestOutputHelper o) { m_out = o; }

	[Fact]
	public void Explore()
	{
		using (World world = new World())
		{
			var sw = System.Diagnostics.Stopwatch.StartNew();
			world.ToTitle();
			m_out.WriteLine("title " + Time.frameCount + " " + sw.ElapsedMilliseconds);
			GameManager.Get.LoadLevel(0);
			world.RunUntil(() => LevelManager.Get != null, 2000);
			m_out.WriteLine("lm " + Time.frameCount + " " + LevelManager.State + " " + sw.ElapsedMilliseconds);
			world.RunUntil(() => LevelManager.State == LevelManager.ELevelState.k_eWaitToPlay, 2000);
			m_out.WriteLine("wait " + Time.frameCount + " " + sw.ElapsedMilliseconds + " ts " + Time.timeScale);
			GameObject p = LevelManager.GetPlayer1();
			m_out.WriteLine("player " + p.name + " " + p.transform.position + " cam " + LevelManager.GetCameraScript().transform.position);
			World.Tap(640, 360);
			m_out.WriteLine("state " + LevelManager.State + " ts " + Time.timeScale);
			m_out.WriteLine(string.Join("\n", Engine.Log.TakeLast(30)));
			m_out.WriteLine(string.Join(",", p.GetComponentsInChildren<Component>().Select(c => c.GetType().Name)));
			m_out.WriteLine(string.Join(",", LevelManager.Get.GetComponentsInChildren<Component>().Select(c => c.GetType().Name)));
			m_out.WriteLine("SC " + LevelManager.Get.SuperCopsAvailable + " IR " + LevelManager.Get.InstaRamsAvailable);
		}
	}
}
