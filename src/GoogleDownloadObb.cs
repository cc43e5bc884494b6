/*
 * Shows a loading screen that waits for the main expansion (OBB) file and then opens the
 * "FrontEnd" level once that file has been loaded through the WWW cache. Start sets up the icon
 * layout and asks GooglePlayDownloader for the expansion path. If the main file is already present
 * it starts loading at once; otherwise it starts a fetch, and OnGUI polls for the file each frame
 * while animating a downloading icon. LoadFrontEnd is guarded by m_bUnpackStarted, so the repeated
 * calls from OnGUI start only one load. From then on OnGUI shows the loading icon and a
 * percentage.
 */
using UnityEngine;
using System.Collections;

public class GoogleDownloadObb : MonoBehaviour
{
	string m_expPath;
	bool m_bStartLoading = false;
	bool m_bUnpackStarted = false;

	public Texture2D m_background;
	Rect m_loadingRect;
	Rect m_downloadingRect;
	Rect m_textRect;

	public Texture2D[] m_downloadingTextures;
	int m_nLoadingTextureIndex = 0;
	float m_fLoadingWidth;
	public Texture2D[] m_loadingTextures;
	int m_nDownloadingTextureIndex = 0;
	float m_fDownloadingWidth;

	/// <summary>
	/// Starts at float.MinValue so the first frame advances the animation at once. Both icon
	/// animations share this timer, which moves the frame on every m_fSpeed seconds.
	/// </summary>
	float m_fIconTimer = float.MinValue;
	public float m_fSpeed = 0.25f;

	/// <summary>
	/// Stays null until LoadFrontEnd starts a load. OnGUI reads its progress for the percentage
	/// label.
	/// </summary>
	WWW m_wwwCache = null;

	// Use this for initialization
	void Start ()
	{
		if(m_loadingTextures != null && m_loadingTextures.Length > 0)
		{
			m_fLoadingWidth = m_loadingTextures[0].width;
			m_loadingRect = new Rect(Screen.width * 0.1f, Screen.height * 0.9f, m_loadingTextures[0].width, m_loadingTextures[0].height);		
			// Places the status label just right of the loading icon, 5 pixels in and 5 pixels
			// down, and stretches it to the screen's right edge.
			m_textRect = new Rect(Screen.width * 0.1f + m_fLoadingWidth + 5.0f, Screen.height * 0.9f + 5.0f, Screen.width - (Screen.width * 0.1f + m_fLoadingWidth + 5.0f), 20);
		}
		if(m_downloadingTextures != null && m_downloadingTextures.Length > 0)
		{
			m_fDownloadingWidth = m_downloadingTextures[0].width;
			m_downloadingRect = new Rect(Screen.width * 0.1f, Screen.height * 0.9f, m_downloadingTextures[0].width, m_downloadingTextures[0].height);
		}

		m_expPath = GooglePlayDownloader.GetExpansionFilePath();

		// An empty path leaves nothing started, and OnGUI then shows the storage message instead.
		if (!string.IsNullOrEmpty(m_expPath))
		{
			string mainPath = GooglePlayDownloader.GetMainOBBPath(m_expPath);
			if(string.IsNullOrEmpty(mainPath))
			{
				Debug.Log( "SmashCops GoogleDownloadObb Lauching GooglePlayDownloader Fetch");
				GooglePlayDownloader.FetchOBB();
			}
			else
			{
				StartCoroutine(LoadFrontEnd(mainPath));
			}
		}
	}

	void OnGUI()
	{
		if(m_background)
		{
			GUI.DrawTexture( new Rect(0, 0, Screen.width, Screen.height), m_background, ScaleMode.ScaleAndCrop );
		}

		if (string.IsNullOrEmpty(m_expPath))
		{
			GUI.Label(m_textRect, "External storage is not available!");
		}
		else if (m_bUnpackStarted)
		{
			if(m_loadingTextures != null && m_loadingTextures.Length > 0)
			{
				GUI.DrawTexture(m_loadingRect, m_loadingTextures[m_nLoadingTextureIndex]);
				if(Time.time > m_fIconTimer)
				{
					m_nLoadingTextureIndex++;
					if(m_nLoadingTextureIndex >= m_loadingTextures.Length)
						m_nLoadingTextureIndex = 0;	
					m_fIconTimer = Time.time + m_fSpeed;
				}
			}
			
			int percentage = 0;
			if(m_wwwCache != null)
				percentage = (int)Mathf.Floor(m_wwwCache.progress * 100);
			GUI.Label(m_textRect, "Please wait..." + percentage + "%");
		}
		else
		{
			if(m_downloadingTextures != null && m_downloadingTextures.Length > 0)
			{
				GUI.DrawTexture(m_downloadingRect, m_downloadingTextures[m_nDownloadingTextureIndex]);
				if(Time.time > m_fIconTimer)
				{
					m_nDownloadingTextureIndex++;
					if(m_nDownloadingTextureIndex >= m_downloadingTextures.Length)
						m_nDownloadingTextureIndex = 0;			
					m_fIconTimer = Time.time + m_fSpeed;
				}
			}
			GUI.Label(m_textRect, "Downloading");
			// Polls each frame until the fetched main file appears. LoadFrontEnd's flag ignores
			// calls made after the first one.
			string mainPath = GooglePlayDownloader.GetMainOBBPath(m_expPath);
			if(Debug.isDebugBuild)
				GUI.Label(new Rect(10, 10, Screen.width - 10, 20), "Main = ..." + ((mainPath == null) ? " NOT AVAILABLE" : mainPath.Substring(m_expPath.Length)));
			if (!string.IsNullOrEmpty(mainPath))
			{
				StartCoroutine(LoadFrontEnd(mainPath));
			}
		}
	}

	void Update()
	{
		// Only landscape device readings are applied, so portrait or face-up readings leave the
		// screen orientation unchanged.
		if(Screen.orientation != (ScreenOrientation)Input.deviceOrientation)
		{
			if(Input.deviceOrientation == DeviceOrientation.LandscapeLeft || Input.deviceOrientation == DeviceOrientation.LandscapeRight)
			{
				Screen.orientation = (ScreenOrientation)Input.deviceOrientation;
			}
		}
	}

	IEnumerator LoadFrontEnd(string mainOBBPath)
	{
		if(!m_bUnpackStarted)
		{
			// The flag is set before the first yield and is never cleared. After an error the
			// screen keeps showing the progress label and no new load starts.
			m_bUnpackStarted = true;

			string uri = "file://" + mainOBBPath;
			Debug.Log( "SmashCops GoogleDownloadObb unpacking from cache " + uri );
			
			// Version 0 is the cache version key for this file URI. The coroutine resumes when the
			// load finishes or fails.
			m_wwwCache = WWW.LoadFromCacheOrDownload(uri, 0);
            yield return m_wwwCache;

			if (m_wwwCache.error != null)
			{
				Debug.Log( "SmashCops wwww error " + m_wwwCache.error );
			}
			else
			{
				Debug.Log("SmashCops GoogleDownloadObb Load Front End");
				Application.LoadLevel("FrontEnd");
			}
		}
	}
}
