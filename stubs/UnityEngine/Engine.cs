// Stand-in for the game engine's host (not engine API): scenes, resources, frames, input and the log, for host/ and the tests.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Engine
	{
		private class Load
		{
			public string m_sName;
			public bool m_bAdditive;
			public AsyncOperation m_op;
		}

		private static Dictionary<string, Action> g_dScenes = new Dictionary<string, Action>();
		private static Action<string> g_defaultScene;
		private static List<Load> g_lLoads = new List<Load>();
		private static bool g_bInFrame;
		private static bool g_bLoading;
		private static HashSet<int> g_hFingersDown = new HashSet<int>();

		public static List<string> ScenesLoaded { get; } = new List<string>();
		public static List<string> Log { get; } = new List<string>();
		public static bool EchoLog { get; set; } = true;
		public static bool QuitRequested { get; internal set; }

		// Destroys every object (kept ones and templates too) without messages, and clears
		// everything but persistentDataPath; PlayerPrefs are read again from the file.
		public static void Reset()
		{
			Scene.Clear();
			g_dScenes.Clear();
			g_defaultScene = null;
			g_lLoads.Clear();
			g_bInFrame = g_bLoading = false;
			Resources.g_dRegistered.Clear();
			Resources.g_dPlaceholders.Clear();
			ScenesLoaded.Clear();
			Log.Clear();
			Input.Reset();
			g_hFingersDown.Clear();
			Time.time = Time.deltaTime = Time.realtimeSinceStartup = g_fFixedTime = 0f;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			Time.fixedDeltaTime = 0.02f;
			SetScreen(1280, 720);
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			Application.internetReachability = NetworkReachability.NotReachable;
			QuitRequested = false;
			AudioListener.pause = false;
			AudioListener.volume = 1f;
			Debug.isDebugBuild = false;
			PlayerPrefs.Reload();
		}

		public static void SetScreen(int nWidth, int nHeight)
		{
			Screen.width = nWidth;
			Screen.height = nHeight;
		}

		public static void SetPersistentDataPath(string sPath)
		{
			Application.persistentDataPath = sPath;
			PlayerPrefs.Reload();
		}

		public static void SetDeviceOrientation(DeviceOrientation e)
		{
			Input.deviceOrientation = e;
		}

		public static void SetInternetReachable(bool b)
		{
			Application.internetReachability = b ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
		}

		// A development build (Debug.isDebugBuild) or a release one.
		public static void SetDebugBuild(bool b)
		{
			Debug.isDebugBuild = b;
		}

		public static void RegisterScene(string sName, Action builder)
		{
			g_dScenes[sName] = builder;
		}

		// For scene names that have no builder of their own.
		public static void SetDefaultScene(Action<string> builder)
		{
			g_defaultScene = builder;
		}

		// As Application.LoadLevel, now.
		public static void LoadScene(string sName)
		{
			QueueLoad(sName, false);
			RunLoads();
		}

		// A GameObject registered is a prefab template (build it inactive): never updated or found,
		// kept through loads; Instantiate gives an active copy.
		public static void RegisterResource(string sPath, Object obj)
		{
			Resources.g_dRegistered[sPath] = obj;
			if (obj is GameObject go)
			{
				MarkTemplate(go);
			}
		}

		private static void MarkTemplate(GameObject go)
		{
			go.m_bTemplate = true;
			foreach (Transform t in go.m_transform.m_lChildren)
			{
				MarkTemplate(t.m_go);
			}
		}

		// One frame: input, fixed step and physics, Start/Update, coroutines, LateUpdate, OnRenderObject, OnGUI,
		// then queued destroys and level loads.
		// Each frame stands for this much real time: a 60 frames per second device.
		private const float k_fFrameTime = 1f / 60f;
		private const int k_nMaxFixedSteps = 4;
		private static float g_fFixedTime;

		public static void Frame()
		{
			Time.frameCount++;
			Time.deltaTime = k_fFrameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += k_fFrameTime;
			g_fFixedTime += Time.deltaTime;
			g_bInFrame = true;
			try
			{
				Input.BeginFrame();
				Scene.StartPending();
				// Fixed steps keep pace with game time, as many as it has run past (a few at most).
				for (int i = 0; i < k_nMaxFixedSteps && Time.fixedDeltaTime > 0f && g_fFixedTime >= Time.fixedDeltaTime * 0.999f; ++i)
				{
					g_fFixedTime -= Time.fixedDeltaTime;
					Scene.Broadcast("FixedUpdate", null, true);
					Physics.Simulate(Time.fixedDeltaTime);
				}
				g_fFixedTime = Mathf.Min(g_fFixedTime, Time.fixedDeltaTime);
				Scene.StartPending();
				Scene.Broadcast("Update", null, true);
				Scene.RunCoroutines();
				Scene.Broadcast("LateUpdate", null, true);
				// Sent after each camera renders the scene.
				foreach (Camera camera in Live<Camera>())
				{
					Scene.Broadcast("OnRenderObject", null, true);
				}
				GUI.BeginFrame();
				Scene.Broadcast("OnGUI", null, true);
				GUI.EndFrame();
			}
			finally
			{
				g_bInFrame = false;
			}
			Scene.FlushDestroys();
			RunLoads();
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n && !QuitRequested; ++i)
			{
				Frame();
			}
		}

		// Input: x, y in GUI coordinates (from the top-left), turned into the engine's.
		// A tap is made by the first finger not held down.
		public static void Tap(float x, float y)
		{
			int nFinger = 0;
			while (g_hFingersDown.Contains(nFinger))
			{
				++nFinger;
			}
			TouchDown(nFinger, x, y);
			TouchUp(nFinger);
		}

		public static void TouchDown(int nFinger, float x, float y)
		{
			g_hFingersDown.Add(nFinger);
			Input.TouchDown(nFinger, new Vector2(x, Screen.height - y));
		}

		public static void TouchMove(int nFinger, float x, float y)
		{
			Input.TouchMove(nFinger, new Vector2(x, Screen.height - y));
		}

		public static void TouchUp(int nFinger)
		{
			g_hFingersDown.Remove(nFinger);
			Input.TouchUp(nFinger);
		}

		public static void Key(KeyCode e)
		{
			Input.Key(e);
		}

		public static void SetAxis(string sName, float f)
		{
			Input.SetAxis(sName, f);
		}

		public static void Pause(bool b)
		{
			Scene.Broadcast("OnApplicationPause", b);
		}

		// Every component of type T on a live object (active, not destroyed, not a template);
		// behaviours only when enabled.
		internal static IEnumerable<T> Live<T>() where T : Component
		{
			foreach (GameObject go in Scene.g_lObjects.ToArray())
			{
				if (!Scene.IsLive(go))
				{
					continue;
				}
				foreach (Component c in go.m_lComponents.ToArray())
				{
					if (c is T t && Scene.IsLive(c))
					{
						yield return t;
					}
				}
			}
		}

		internal static void AddLog(string sPrefix, object message)
		{
			string sLine = sPrefix + (message == null ? "Null" : message.ToString());
			Log.Add(sLine);
			if (EchoLog)
			{
				Console.WriteLine(sLine);
			}
		}

		// Loads wait for the end of the frame; outside a frame (and not inside another load's
		// builder) they run now. An unknown name goes to the default builder, if any.
		internal static AsyncOperation QueueLoad(string sName, bool bAdditive)
		{
			if (!g_dScenes.ContainsKey(sName) && g_defaultScene == null)
			{
				Debug.LogError("Level '" + sName + "' couldn't be loaded: no builder is registered for it.");
				return null;
			}
			Load load = new Load { m_sName = sName, m_bAdditive = bAdditive, m_op = new AsyncOperation() };
			g_lLoads.Add(load);
			if (!g_bInFrame)
			{
				RunLoads();
			}
			return load.m_op;
		}

		private static void RunLoads()
		{
			if (g_bLoading)
			{
				return;
			}
			g_bLoading = true;
			try
			{
				while (g_lLoads.Count > 0)
				{
					Load load = g_lLoads[0];
					g_lLoads.RemoveAt(0);
					if (!load.m_bAdditive)
					{
						foreach (GameObject go in Scene.g_lObjects.ToArray())
						{
							if (go.m_transform.m_parent == null && !go.m_bKeep && !go.m_bTemplate)
							{
								Scene.DestroyNow(go);
							}
						}
					}
					ScenesLoaded.Add(load.m_sName);
					if (g_dScenes.TryGetValue(load.m_sName, out Action builder))
					{
						builder();
					}
					else
					{
						g_defaultScene(load.m_sName);
					}
					load.m_op.isDone = true;
				}
			}
			finally
			{
				g_bLoading = false;
			}
		}
	}
}
