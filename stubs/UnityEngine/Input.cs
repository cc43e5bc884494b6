// Stand-in for the game engine (UnityEngine): touches, mouse, keys and axes, fed by the host through Engine. Plain, not the engine's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	/// <summary>
	/// Only a few of Unity's key codes, with Unity's numbers.
	/// </summary>
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		Space = 32,
		S = 115,
		Menu = 319
	}

	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	// Coordinates from the bottom-left. Finger 0 also drives mouse button 0.
	public static class Input
	{
		private static List<Touch> g_lTouches = new List<Touch>();
		private static HashSet<KeyCode> g_hKeysDown = new HashSet<KeyCode>();
		private static HashSet<KeyCode> g_hKeysUp = new HashSet<KeyCode>();
		private static Dictionary<string, float> g_dAxes = new Dictionary<string, float>();
		private static bool g_bMouseDown;
		private static bool g_bMouseHeld;
		private static bool g_bMouseUp;
		private static Vector3 g_vMouse;
		// Host input waiting for the next frame, and for the frame after.
		private static List<Action> g_lNext = new List<Action>();
		private static List<Action> g_lAfter = new List<Action>();

		public static Touch[] touches { get { return g_lTouches.ToArray(); } }
		public static int touchCount { get { return g_lTouches.Count; } }
		public static Vector3 mousePosition { get { return g_vMouse; } }
		public static bool anyKeyDown { get { return g_hKeysDown.Count > 0 || g_bMouseDown; } }
		public static DeviceOrientation deviceOrientation { get; internal set; } = DeviceOrientation.LandscapeLeft;
		/// <summary>
		/// Never read here: with it off, every finger is still reported, while Unity then reports
		/// one touch.
		/// </summary>
		public static bool multiTouchEnabled { get; set; } = true;

		public static Touch GetTouch(int nIndex) { return g_lTouches[nIndex]; }
		public static bool GetMouseButton(int nButton) { return nButton == 0 && g_bMouseHeld; }
		public static bool GetMouseButtonDown(int nButton) { return nButton == 0 && g_bMouseDown; }
		public static bool GetMouseButtonUp(int nButton) { return nButton == 0 && g_bMouseUp; }
		public static bool GetKeyDown(KeyCode key) { return g_hKeysDown.Contains(key); }
		/// <summary>
		/// An unknown key name gives false here; Unity throws an ArgumentException.
		/// </summary>
		public static bool GetKeyDown(string sName) { return Enum.TryParse(sName, true, out KeyCode e) && GetKeyDown(e); }
		public static bool GetKeyUp(KeyCode key) { return g_hKeysUp.Contains(key); }
		/// <summary>
		/// An axis never set gives 0 here; Unity throws for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string sName) { return g_dAxes.TryGetValue(sName, out float f) ? f : 0f; }

		internal static void Reset()
		{
			g_lTouches.Clear();
			g_hKeysDown.Clear();
			g_hKeysUp.Clear();
			g_dAxes.Clear();
			g_lNext.Clear();
			g_lAfter.Clear();
			g_bMouseDown = g_bMouseHeld = g_bMouseUp = false;
			g_vMouse = Vector3.zero;
			deviceOrientation = DeviceOrientation.LandscapeLeft;
			multiTouchEnabled = true;
		}

		internal static void SetAxis(string sName, float f)
		{
			g_dAxes[sName] = f;
		}

		internal static void Key(KeyCode key)
		{
			g_lNext.Add(() => g_hKeysDown.Add(key));
			g_lAfter.Add(() => g_hKeysUp.Add(key));
		}

		internal static void TouchDown(int nFinger, Vector2 v)
		{
			g_lNext.Add(() =>
			{
				g_lTouches.RemoveAll(t => t.fingerId == nFinger);
				g_lTouches.Add(new Touch { fingerId = nFinger, position = v, phase = TouchPhase.Began });
			});
		}

		internal static void TouchMove(int nFinger, Vector2 v)
		{
			g_lNext.Add(() => Change(nFinger, t => { t.position = v; t.phase = t.phase == TouchPhase.Began ? TouchPhase.Began : TouchPhase.Moved; return t; }));
		}

		internal static void TouchUp(int nFinger)
		{
			Action up = null;
			up = () =>
			{
				int i = g_lTouches.FindIndex(t => t.fingerId == nFinger);
				if (i >= 0 && g_lTouches[i].phase == TouchPhase.Began)
				{
					// Began this frame: it ends in the next one.
					g_lNext.Add(up);
					return;
				}
				Change(nFinger, t => { t.phase = TouchPhase.Ended; return t; });
			};
			g_lNext.Add(up);
		}

		private static void Change(int nFinger, Func<Touch, Touch> change)
		{
			int i = g_lTouches.FindIndex(t => t.fingerId == nFinger);
			if (i >= 0)
			{
				g_lTouches[i] = change(g_lTouches[i]);
			}
		}

		// Step (1) of a frame: age last frame's input, then apply the host's.
		internal static void BeginFrame()
		{
			g_hKeysDown.Clear();
			g_hKeysUp.Clear();
			g_lTouches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < g_lTouches.Count; ++i)
			{
				Touch t = g_lTouches[i];
				t.phase = TouchPhase.Stationary;
				g_lTouches[i] = t;
			}
			List<Action> l = g_lNext;
			g_lNext = g_lAfter;
			g_lAfter = new List<Action>();
			foreach (Action a in l)
			{
				a();
			}
			int n = g_lTouches.FindIndex(t => t.fingerId == 0);
			TouchPhase e = n >= 0 ? g_lTouches[n].phase : TouchPhase.Canceled;
			g_bMouseDown = e == TouchPhase.Began;
			g_bMouseUp = e == TouchPhase.Ended;
			g_bMouseHeld = n >= 0 && e != TouchPhase.Ended && e != TouchPhase.Canceled;
			if (n >= 0)
			{
				Vector2 v = g_lTouches[n].position;
				g_vMouse = new Vector3(v.x, v.y, 0f);
			}
		}
	}
}
