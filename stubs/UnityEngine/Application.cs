// Stand-in for the game engine (UnityEngine): application, time, screen, device, log, saved settings and resources. Plain, not the engine's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Application
	{
		public static string persistentDataPath { get; internal set; } = Path.Combine(AppContext.BaseDirectory, "PersistentData");
		public static NetworkReachability internetReachability { get; internal set; }

		// Inside a frame the load waits for the end of the frame; outside it runs now.
		public static void LoadLevel(string sName)
		{
			Engine.QueueLoad(sName, false);
		}

		public static void LoadLevelAdditive(string sName)
		{
			Engine.QueueLoad(sName, true);
		}

		public static AsyncOperation LoadLevelAsync(string sName)
		{
			return Engine.QueueLoad(sName, false);
		}

		public static void Quit()
		{
			Scene.Broadcast("OnApplicationQuit", null);
			Engine.QuitRequested = true;
		}

		public static void OpenURL(string sUrl)
		{
			Debug.Log("OpenURL: " + sUrl);
		}
	}

	// Set by Engine.Frame: each frame is one fixed step of fixedDeltaTime * timeScale.
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1280;
		public static int height { get; internal set; } = 720;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
	}

	// Plain fixed values of this stand-in.
	public static class SystemInfo
	{
		public static string deviceModel { get { return "Host"; } }
		public static string deviceName { get { return "Host"; } }
		public static string operatingSystem { get { return "Host"; } }
		public static int processorCount { get { return 4; } }
	}

	// Lines go to Engine.Log (and the console while Engine.EchoLog).
	public static class Debug
	{
		// A release build unless the host says otherwise (Engine.SetDebugBuild).
		public static bool isDebugBuild { get; internal set; }

		public static void Log(object message, Object context = null)
		{
			Engine.AddLog("Log: ", message);
		}

		public static void LogWarning(object message, Object context = null)
		{
			Engine.AddLog("Warning: ", message);
		}

		public static void LogError(object message, Object context = null)
		{
			Engine.AddLog("Error: ", message);
		}

		public static void Break()
		{
		}
	}

	// Kept in <persistentDataPath>/PlayerPrefs.txt, written on every change: one "type key value" a line, tab-separated, escaped.
	public static class PlayerPrefs
	{
		private static Dictionary<string, object> g_dPrefs;

		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		private static Dictionary<string, object> Prefs
		{
			get
			{
				if (g_dPrefs == null)
				{
					g_dPrefs = new Dictionary<string, object>();
					if (File.Exists(FilePath))
					{
						foreach (string sLine in File.ReadAllLines(FilePath))
						{
							string[] a = sLine.Split('\t');
							if (a.Length == 3)
							{
								string sValue = Unescape(a[2]);
								g_dPrefs[Unescape(a[1])] = a[0] == "i" ? int.Parse(sValue, CultureInfo.InvariantCulture) : a[0] == "f" ? float.Parse(sValue, CultureInfo.InvariantCulture) : (object)sValue;
							}
						}
					}
				}
				return g_dPrefs;
			}
		}

		// Read again from the file on next use.
		internal static void Reload()
		{
			g_dPrefs = null;
		}

		private static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		private static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; ++i)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					c = s[++i];
					c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
				}
				sb.Append(c);
			}
			return sb.ToString();
		}

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> p in Prefs)
			{
				string sType = p.Value is int ? "i" : p.Value is float ? "f" : "s";
				sb.Append(sType).Append('\t').Append(Escape(p.Key)).Append('\t').Append(Escape(Convert.ToString(p.Value, CultureInfo.InvariantCulture))).Append('\n');
			}
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, sb.ToString());
		}

		// A null key is the empty one, as the engine's native side takes it.
		private static void Set(string sKey, object value)
		{
			Prefs[sKey ?? string.Empty] = value;
			Save();
		}

		private static T Get<T>(string sKey, T defaultValue)
		{
			return Prefs.TryGetValue(sKey ?? string.Empty, out object o) && o is T t ? t : defaultValue;
		}

		public static void SetInt(string sKey, int nValue) { Set(sKey, nValue); }
		public static void SetFloat(string sKey, float fValue) { Set(sKey, fValue); }
		public static void SetString(string sKey, string sValue) { Set(sKey, sValue ?? ""); }
		public static int GetInt(string sKey, int nDefault = 0) { return Get(sKey, nDefault); }
		public static float GetFloat(string sKey, float fDefault = 0f) { return Get(sKey, fDefault); }
		public static string GetString(string sKey, string sDefault = "") { return Get(sKey, sDefault); }
		public static bool HasKey(string sKey) { return Prefs.ContainsKey(sKey ?? string.Empty); }

		public static void DeleteKey(string sKey)
		{
			if (Prefs.Remove(sKey ?? string.Empty))
			{
				Save();
			}
		}

		public static void DeleteAll()
		{
			Prefs.Clear();
			Save();
		}
	}

	// Resources.Load gives what the host registered (Engine.RegisterResource); see Load for the rest.
	public static class Resources
	{
		internal static Dictionary<string, Object> g_dRegistered = new Dictionary<string, Object>();
		internal static Dictionary<string, Object> g_dPlaceholders = new Dictionary<string, Object>();

		public static Object Load(string sPath)
		{
			return Load(sPath, typeof(Object));
		}

		// Unregistered art is a blank placeholder of the asked type named after the path; a TextAsset
		// is read from <app folder>/Resources/<path>.txt; anything else unregistered is null.
		public static Object Load(string sPath, Type type)
		{
			if (g_dRegistered.TryGetValue(sPath, out Object o) && o && type.IsInstanceOfType(o))
			{
				return o;
			}
			if (type == typeof(TextAsset))
			{
				string sFile = Path.Combine(AppContext.BaseDirectory, "Resources", sPath + ".txt");
				return File.Exists(sFile) ? new TextAsset(File.ReadAllText(sFile)) { name = Path.GetFileName(sPath) } : null;
			}
			if (type != typeof(Texture) && type != typeof(Texture2D) && type != typeof(AudioClip) && type != typeof(Material) && type != typeof(Font))
			{
				return null;
			}
			string sKey = type.Name + ":" + sPath;
			if (!g_dPlaceholders.TryGetValue(sKey, out o))
			{
				o = type == typeof(Texture2D) ? new Texture2D(64, 64) : (Object)Activator.CreateInstance(type, true);
				o.name = sPath;
				g_dPlaceholders[sKey] = o;
			}
			return o;
		}

		// Scene objects, inactive ones too (not prefab templates), or loaded assets of the type.
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return Scene.FindAll(type, true);
		}

		public static void UnloadAsset(Object assetToUnload)
		{
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { isDone = true };
		}
	}
}
