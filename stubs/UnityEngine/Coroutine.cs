// Stand-in for the game engine (UnityEngine): what a coroutine can wait for. Plain, not the engine's code.
using System.Collections;
using System.IO;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	// Game time (scaled by Time.timeScale).
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_fSeconds;

		public WaitForSeconds(float fSeconds)
		{
			m_fSeconds = fSeconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal object m_oWait;
		internal int m_nYieldFrame;
		internal float m_fUntil;
		internal bool m_bDone;
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public int priority { get; set; }
	}

	// No network: a local path or file:// URL is read at once, anything else fails.
	public class WWW
	{
		public string error { get; private set; }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }

		private WWW(string sUrl)
		{
			string sPath = sUrl.StartsWith("file://") ? sUrl.Substring(7) : sUrl;
			if (sPath.Contains("://"))
			{
				error = "Cannot connect to destination host";
				return;
			}
			try
			{
				File.ReadAllBytes(sPath);
			}
			catch (System.Exception)
			{
				error = "Couldn't open file " + sPath;
			}
		}

		public static WWW LoadFromCacheOrDownload(string sUrl, int nVersion)
		{
			return new WWW(sUrl);
		}
	}
}
