using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class DrivingTests
{
	private readonly ITestOutputHelper m_out;
	public DrivingTests(ITestOutputHelper o) { m_out = o; }

	[Theory]
	[InlineData(GameManager.EControlType.kJoyPad, 0.13f, 0.83f, 0.2f, 0.78f)]
	[InlineData(GameManager.EControlType.kSliderBar, 0.5f, 0.9f, 0.6f, 0.9f)]
	[InlineData(GameManager.EControlType.kSliderBar, 0.5f, 0.9f, 0.4f, 0.9f)]
	[InlineData(GameManager.EControlType.kFollow, 0.7f, 0.3f, 0.7f, 0.3f)]
	[InlineData(GameManager.EControlType.kPush, 0.3f, 0.9f, 0.3f, 0.9f)]
	[InlineData(GameManager.EControlType.kDraw, 0.5f, 0.45f, 0.8f, 0.3f)]
	[InlineData(GameManager.EControlType.kGesture, 0.2f, 0.6f, 0.4f, 0.5f)]
	public void Explore(GameManager.EControlType e, float ax, float ay, float bx, float by)
	{
		using (World world = new World())
		{
			world.ToTitle();
			GameManager.Get.ControlType = e;
			GameManager.Get.LoadLevel(0);
			world.RunUntil(() => LevelManager.Get != null && LevelManager.State == LevelManager.ELevelState.k_eWaitToPlay, 2000);
			Engine.Key(KeyCode.S);
			Engine.Frames(2);
			GameObject p = LevelManager.GetPlayer1();
			Camera cam = LevelManager.GetCamera();
			float w = Screen.width, h = Screen.height;
			m_out.WriteLine("cam " + cam.transform.position + " fwd " + cam.transform.forward);
			m_out.WriteLine("car on screen " + cam.WorldToScreenPoint(p.transform.position));
			Engine.TouchDown(1, ax * w, ay * h);
			Engine.Frames(3);
			Engine.TouchMove(1, (ax + bx) * 0.5f * w, (ay + by) * 0.5f * h);
			Engine.Frames(3);
			Engine.TouchMove(1, bx * w, by * h);
			var jp = p.GetComponent<TouchJoyPadControl>();
			foreach (var f in typeof(TouchJoyPadControl).GetFields(System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.Public)) m_out.WriteLine(f.Name + "=" + f.GetValue(jp));
			m_out.WriteLine("enabled " + jp.enabled + " touches " + Input.touchCount);
			for (int i = 0; i < 8; i++) { Engine.Frames(10); m_out.WriteLine("player " + p.transform.position + " fwd " + p.transform.forward + " v " + p.rigidbody.velocity); }
		}
	}
}
