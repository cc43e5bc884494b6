/*
 * Runs the front-end title screen. Awake localises the shared dialog strings once per process,
 * sizes the background and icon rectangles from the screen height, and loads a numbered frame
 * sequence. GuiUpdate then cycles those frames through the background image at a fixed rate.
 * GuiDraw runs on every GUI pass and draws the background, a waiting-for-purchase message, debug
 * tools in debug builds, and the start and social buttons, and it handles the Escape quit dialog.
 * Pressing start pushes m_nextPlayScreen onto the controller set through CurrentController, or
 * loads level 0 on a first run with tutorials unfinished, and then frees all but the first frame,
 * which GuiUpdate reloads when it finds the last slot empty.
 */
using UnityEngine;

[AddComponentMenu("FrontEnd/Splash Screen")]
public class SplashScreen : GuiScreen
{
		static string g_sUseNotificationsDialogTitle = "USENOTIF_DIALOG_TITLE";
		static string g_sUseNotificationsDialogMessage = "USENOTIF_DIALOG_MESSAGE";
		static string g_sUseNotificationsDialogYes = "USENOTIF_DIALOG_YES";
		static string g_sUseNotificationsDialogNo = "USENOTIF_DIALOG_NO";

		static string g_sQuitDialogTitle = "QUIT_DIALOG_TITLE";
		static string g_sQuitDialogMessage = "QUIT_DIALOG_MESSAGE";

		static string g_sGooglePlaySignIn = "GOOGLE_PLUS_SIGNIN";
		static string g_sGooglePlaySignOut = "GOOGLE_PLUS_SIGNOUT";
		static string g_sPlayButtonTexture = "GuiBtnBigStartSelected";
		const string k_sLanguageSheet = "MenuScreens";
		/// <summary>
		/// Static, so the key strings are swapped for localised text only once per process; the
		/// same fields hold the key first and the text afterwards, so localising again would pass
		/// translated text back in as a key.
		/// </summary>
		static bool g_bLocalisedGlobals = false;

	public GUIManager.GUIImage m_background;
	// Animated backgrounds - Unity2.x doesn't have any built in GIF animation and they seem to crash if you hook in 3rd party stuff, 
	// so we get around this by using SPLASH_%0d.png where %0d = 1,2,3,... a POT x N pixel sequence of frames
	public string m_sPreAnimationName;
	/// <summary>
	/// GuiUpdate advances one frame every 1/m_animationFPS seconds, for example about 0.033 s at
	/// 30; at 0 the step becomes infinite and the frame never advances.
	/// </summary>
	public int m_animationFPS = 30;
	/// <summary>
	/// Sizes m_animationFrames in Awake and bounds the load and unload loops; GuiUpdate reads slot
	/// m_nAnimationCount - 1 to decide whether frames need reloading.
	/// </summary>
	public int m_nAnimationCount;

	public bool m_bUnlockAllButton = false;

	public GuiScreen m_nextPlayScreen;

	public Texture m_playButtonTexture;
	public Texture m_playButtonGlowTexture;
	public float m_playButtonGlowBorderSize = 16;
	public Color m_playButtonGlowColour = new Color(0, 0, 0, 0);
	public Vector2 m_playButtonPos = new Vector2(0, 0);
	public Vector2 m_playButtonSize = new Vector2(0.1f, 0.1f);

	public Vector2 m_play2ButtonPos = new Vector2(0, 0);
	public Vector2 m_play2ButtonSize = new Vector2(0.1f, 0.1f);

	public GUIManager.GUIImage m_leaderboardIcon;
	public GUIManager.GUIImage m_achievementsIcon;
	public GUIManager.GUIImage m_giftAppIcon;
	public GUIManager.GUIImage m_openFeintIcon;
	public GUIManager.GUIImage m_facebookIcon;
	public GUIManager.GUIImage m_twitterIcon;
	public GUIManager.GUIImage m_zalnoviaIcon;
	public GUIManager.GUIImage m_GooglePlusSignInIcon;
	public GUIManager.GUIImage m_GooglePlusSignOutIcon;
	public GUIManager.GUIImage m_GPGControllerIcon;
	[Range(-1f, 1f)]
	public float m_fGooglePlusLoginTextXOffset = 0;
	public Color m_cLoginTextColor = Color.white;
	
	// Cached
	GUIStyle m_buttonGUIStyle;
	GUIStyle m_headingGUIStyle;
	GUIStyle m_continueGUIStyle;

	// Dynamic
	float m_fAnimationTime;
	int m_nCurrentAnimationFrame;
	/// <summary>
	/// Assigned by the owner through CurrentController; the start button pushes the next screen
	/// only when both this and m_nextPlayScreen are set.
	/// </summary>
	IGuiScreenController m_currentController = null;

	// Animation
	Texture[] m_animationFrames;

	/// <summary>
	/// Kept across GUI passes because the OK/Cancel dialog must be drawn on every pass until it
	/// reports an answer.
	/// </summary>
	bool m_bShowQuitDialogBox = false;

	// Unity

	public void	Awake()
	{
			if (g_bLocalisedGlobals == false)
			{
					g_sUseNotificationsDialogTitle = ZalnoviaCore.Localise(g_sUseNotificationsDialogTitle, k_sLanguageSheet);
					g_sUseNotificationsDialogMessage = ZalnoviaCore.Localise(g_sUseNotificationsDialogMessage, k_sLanguageSheet);
					g_sUseNotificationsDialogYes = ZalnoviaCore.Localise(g_sUseNotificationsDialogYes, k_sLanguageSheet);
					g_sUseNotificationsDialogNo = ZalnoviaCore.Localise(g_sUseNotificationsDialogNo, k_sLanguageSheet);
					g_sQuitDialogTitle = ZalnoviaCore.Localise(g_sQuitDialogTitle, k_sLanguageSheet);
					g_sQuitDialogMessage = ZalnoviaCore.Localise(g_sQuitDialogMessage, k_sLanguageSheet);
					g_sGooglePlaySignIn = ZalnoviaCore.Localise(g_sGooglePlaySignIn, k_sLanguageSheet);
					g_sGooglePlaySignOut = ZalnoviaCore.Localise(g_sGooglePlaySignOut, k_sLanguageSheet);

					g_bLocalisedGlobals = true;
			}

			// Unlike the static strings, this runs on every Awake and replaces any texture
			// assigned in the inspector with the localised asset.
			m_playButtonTexture = ZalnoviaCore.LocaliseAsset(g_sPlayButtonTexture) as Texture;
		
		// Background image, etc.
		m_background.ComputeRect(null, Screen.height * 2);
		// Uses the screen height left below the leaderboard icon's normalised Y, less 5%. At a
		// height of 1000 with m_fPosY 0.8, (1000 - 800) * 0.95 = 190, and every icon below is
		// sized with that same value.
		float fScale = (Screen.height - (m_leaderboardIcon.m_fPosY * Screen.height)) * 0.95f;
		
		// Social and promotion button
		m_leaderboardIcon.ComputeRect(null, fScale);
		m_achievementsIcon.ComputeRect(null, fScale);
		m_giftAppIcon.ComputeRect(null, fScale);
		m_openFeintIcon.ComputeRect(null, fScale);
		m_facebookIcon.ComputeRect(null, fScale);
		m_twitterIcon.ComputeRect(null, fScale);
		m_zalnoviaIcon.ComputeRect(null, fScale);
		m_GooglePlusSignInIcon.ComputeRect(null, fScale);
		m_GooglePlusSignOutIcon.ComputeRect(null, fScale);
		m_GPGControllerIcon.ComputeRect(null, fScale);
		// Animation
		m_animationFrames = new Texture[m_nAnimationCount];
		LoadAnimation();

	}

	void	Start()
	{
	}

	void LoadAnimation()
	{
		for (int i = 0; i < m_nAnimationCount; i++)
		{
			// Frame names come from string.Format with i + 1, so resources are numbered from 1; a
			// missing resource, or one that is not a Texture, leaves a null slot.
			m_animationFrames[i] = Resources.Load(string.Format(m_sPreAnimationName, i + 1)) as Texture;
		}
	}

	/// <summary>
	/// Keeps frame 0 as the background so the screen still has an image, then frees the other
	/// frames and nulls their slots. That null last slot is what makes GuiUpdate reload the
	/// sequence.
	/// </summary>
	void UnloadAnimation()
	{
		if (m_animationFrames.Length > 0)
		{
			m_background.m_texture = m_animationFrames[0];
		}

		for (int i = 1; i < m_nAnimationCount; i++)
		{
			Texture tex = m_animationFrames[i];
			m_animationFrames[i] = null;
			Resources.UnloadAsset(tex);
		}
	}

	public override void GuiUpdate()
	{
		// An empty last slot means frames were unloaded after Start was pressed, so they are
		// reloaded before animating again; with m_nAnimationCount of 0 there is nothing to
		// check.
		if (m_animationFrames.Length > 0 && m_animationFrames[m_nAnimationCount - 1] == null)
		{
			// A pass that reloads frames does not step the animation; stepping resumes on the next
			// pass.
			LoadAnimation();
		}
		else if (m_animationFrames.Length > 0)
		{
			float fAnimationRate = 1.0f / m_animationFPS;
			m_fAnimationTime += Time.deltaTime;
			// Catches up on several frames after a slow pass and keeps the remainder, so at 30 fps
			// a 0.1 s delta advances about three frames.
			while (m_fAnimationTime > fAnimationRate)
			{
				m_nCurrentAnimationFrame += 1;
				if (m_nCurrentAnimationFrame >= m_animationFrames.Length)
				{
					m_nCurrentAnimationFrame = 0;
				}
				m_fAnimationTime -= fAnimationRate;
			}
			m_background.m_texture = m_animationFrames[m_nCurrentAnimationFrame];
		}
	}

	void DebugSwitchLanguage(string sLangCode)
	{
		Language.SwitchLanguage(sLangCode);
		
		// We have to quit the app, because localised resources wont load again after the language has been changed
		Application.Quit();
	}

	public override void GuiDraw()
	{
		GameManager gameManager = GameManager.Get;
		if (gameManager)
		{
			GUIManager guiManager = GUIManager.Get;
			FrontEnd frontEnd = FrontEnd.Get;

			if (guiManager && frontEnd)
			{
				// Styles are looked up lazily and cached; while any is still missing, the whole
				// draw is skipped and the lookup is retried on the next pass.
				if (m_buttonGUIStyle == null)
				{
					m_buttonGUIStyle = GUIManager.Skin.FindStyle("Button");
				}
				if (m_headingGUIStyle == null)
				{
					m_headingGUIStyle = GUIManager.Skin.FindStyle("Heading");
				}
				if (m_continueGUIStyle == null)
				{
					m_continueGUIStyle = GUIManager.Skin.FindStyle("Body");
				}

				if (m_buttonGUIStyle == null ||
					m_headingGUIStyle == null ||
					m_continueGUIStyle == null)
				{
					return;
				}

				// Draw background
				m_background.Draw();
				guiManager.m_logoHeat.Draw();

				// purchase?
				if (gameManager.IsWaitingForPurchase == true)
				{
					// Truncating (t * 3) % 3 cycles through 0, 1 and 2 every third of a second; at
					// t = 1.5 it gives 4.5 % 3 = 1.5, so "..". The early return below hides and
					// disables every other control while a purchase is pending.
					int nNumberOfDots = (int)((Time.realtimeSinceStartup * 3.0f) % 3.0f);
					string sDots;
					if (nNumberOfDots == 0)
					{
						sDots = ".";
					}
					else if (nNumberOfDots == 1)
					{
						sDots = "..";
					}
					else
					{
						sDots = "...";
					}

					GUIManager.Get.GUIMessageDialog(GUIManager.g_sWaitingForPurchaseMsg, sDots);
					return;
				}

				// Debug - Reset
				if (Debug.isDebugBuild == true)
				{
					// Debug buttons sit in the top row, at widths and positions given as fractions
					// of the screen.
					if (GUI.Button(new Rect(0f * Screen.width, 0f * Screen.height, 0.15f * Screen.width, 0.075f * Screen.height), new GUIContent("Reset")) == true)
					{
						GameManager.Get.ResetProgress();
					}
					// Debug - Unlock everything
					if (GUI.Button(new Rect(0.15f * Screen.width, 0f * Screen.height, 0.15f * Screen.width, 0.075f * Screen.height), new GUIContent("Unlock")) == true)
					{
						GameManager.Get.DebugUnlockEverything();
					}
					// Debug - Add consumables
					if (GUI.Button(new Rect(0.3f * Screen.width, 0.0f * Screen.height, 0.25f * Screen.width, 0.075f * Screen.height), new GUIContent("Consumables")) == true)
					{
						GameManager.Get.DebugAddConsumables();
					}
					// Debug - change language
					Font origFont = GUIManager.Skin.button.font;
					Color origColour = GUIManager.Skin.button.normal.textColor;

					GUIManager.Skin.button.font = guiManager.GetStyle(GUIManager.EGUIStyle.k_eFine).font;

					float fXPos = 0.0f * Screen.width;
					float fYPos = 0.075f * Screen.height;
					float fWidth = 0.075f * Screen.width;
					float fHeight = 0.075f * Screen.height;
					GUI.Label(new Rect(fXPos, fYPos, fWidth, fHeight), new GUIContent("Select and Restart"), guiManager.GetStyle(GUIManager.EGUIStyle.k_eFine));
					fXPos += fWidth;
					if (GUI.Button(new Rect(fXPos, fYPos, fWidth, fHeight), new GUIContent("System lang")) == true)
					{
						DebugSwitchLanguage(ZalnoviaCore.GetSystemLanguageString());
					}
					fXPos += fWidth;

					string[] asLanguages = Language.GetLanguages();
					for (int i = 0; i < asLanguages.Length; i++)
					{
						// Only the current language's button is drawn in red, because the colour
						// is restored after each button.
						if (Language.LanguageCodeToString(Language.CurrentLanguage()) == asLanguages[i])
						{
							GUIManager.Skin.button.normal.textColor = Color.red;
						}
						if (GUI.Button(new Rect(fXPos, fYPos, fWidth, fHeight), new GUIContent(asLanguages[i])) == true)
						{
							DebugSwitchLanguage(asLanguages[i]);
						}
						GUIManager.Skin.button.normal.textColor = origColour;

						fXPos += fWidth;
						// Starts a new row once another button of this width would run past the
						// right edge of the screen.
						if (fXPos > Screen.width - fWidth)
						{
							fXPos = 0.0f;
							fYPos += fHeight;
						}
					}

					GUIManager.Skin.button.font = origFont;
					GUIManager.Skin.button.normal.textColor = origColour;

					// Display the last internet DateTime in the corner of the screen
					string sDateTime = (InternetDateTime.Get.Last.HasValue == true) ? InternetDateTime.Get.Last.Value.ToString() : "No DateTime Recieved";
					GUI.Label(new Rect(0.6f * Screen.width, 0.0f * Screen.height, 0.3f * Screen.width, 0.075f * Screen.height), new GUIContent(sDateTime));
				}

				// Show a big sexy START button
				Rect startRect = GUIManager.CreateRect(m_playButtonPos.x, m_playButtonPos.y, m_playButtonSize.x, m_playButtonTexture);
				bool bStart = guiManager.GUIHoldableButton(
					startRect , Vector2.zero, startRect, 
					m_playButtonTexture, 
					true, true, true, m_playButtonGlowTexture, 
					m_playButtonGlowColour, m_playButtonGlowBorderSize, out startRect, true);

				ZalnoviaSocial zalnoviaSocial = ZalnoviaSocial.Get;
				if (zalnoviaSocial)
				{
					bool bAchievements = zalnoviaSocial.UseAchievements;
					bool bLeaderboards = zalnoviaSocial.UseLeaderboards;

					Rect rLeaderboardRect;
					// The && chain short-circuits, so the leaderboard button is not drawn at all
					// unless leaderboards are in use and the icon has a texture.
					if (bLeaderboards == true &&
						m_leaderboardIcon.m_texture != null &&
						guiManager.GUIHoldableButton(
										m_leaderboardIcon.m_pixelRect, Vector2.zero, m_leaderboardIcon.m_pixelRect, m_leaderboardIcon.m_texture,
										zalnoviaSocial.LeaderboardsAvailable, out rLeaderboardRect, false) == true)
					{
						// Go to leaderboard
						zalnoviaSocial.ShowLeaderboards(string.Empty);
						// Also asks the game manager for the scores of level 0 when the
						// leaderboard opens.
						gameManager.RequestLevelScores(0);
					}

					Rect rAchievementsRect;
					if (bAchievements == true &&
						m_achievementsIcon.m_texture != null &&
						guiManager.GUIHoldableButton(
										m_achievementsIcon.m_pixelRect, Vector2.zero, m_achievementsIcon.m_pixelRect, m_achievementsIcon.m_texture,
										zalnoviaSocial.AchievementsAvailable, out rAchievementsRect, false) == true)
					{
						// Go to achievements
						zalnoviaSocial.ShowAchievements();
					}
				}
				//GooglePlayGames
				if (m_GooglePlusSignInIcon.m_texture && zalnoviaSocial)
				{
					// The sign-in state chooses which icon and rect to draw, so a single button
					// slot toggles between logging in and logging out.
					bool bIsSignedIn = zalnoviaSocial.IsLoggedIn(ZalnoviaSocial.ESocialProvider.k_eGooglePlayGameServices);
					Rect rRect = m_GooglePlusSignInIcon.m_pixelRect;
					Texture image = m_GooglePlusSignInIcon.m_texture;
					if (bIsSignedIn)
					{
						rRect = m_GooglePlusSignOutIcon.m_pixelRect;
						image = m_GooglePlusSignOutIcon.m_texture;
					}
					
					Rect rGooglePlayRect;
					if (image != null &&
						guiManager.GUIHoldableButton(
										rRect, Vector2.zero, rRect, image,
										true, out rGooglePlayRect, false) == true)
					{
						// Sign in or out
						if (!bIsSignedIn)
						{
							zalnoviaSocial.LogIn(ZalnoviaSocial.ESocialProvider.k_eGooglePlayGameServices, false);
						}
						else
						{
							zalnoviaSocial.LogOut(ZalnoviaSocial.ESocialProvider.k_eGooglePlayGameServices);
						}
					}
				}
				// The controller icon is only drawn as an image, with no click handling.
				if (m_GPGControllerIcon.m_texture)
					m_GPGControllerIcon.Draw();
				
				// Draw the Zalnovia logo
				if (m_zalnoviaIcon.m_texture)
				{
					Rect rRect;
					if (guiManager.GUIHoldableButton(m_zalnoviaIcon.m_pixelRect, Vector2.zero, m_zalnoviaIcon.m_pixelRect, m_zalnoviaIcon.m_texture, true, out rRect, false) == true)
					{
						// Open the Zalnovia web page
						Web.ShowWebPage(frontEnd.m_sHutchURL);
					}
				}
				
				if (bStart == true)
				{
					bool bGotoTutorial = false;

					// Start a level, unless this is the first boot, in which case we start with the tutorial
					if (gameManager.NumAppStarts == 1)
					{
						if (gameManager.AllTutorialsCompleted() == false)
						{
							bGotoTutorial = true;
						}
					}

					if (bGotoTutorial == false)
					{
						// Go to mode select
						if (m_currentController != null && m_nextPlayScreen != null)
						{
							// Single-player mode is set before the next screen is pushed.
							gameManager.In2PlayerMode = false;
							m_currentController.PushScreen(m_nextPlayScreen);
						}
					}
					else
					{
						if (gameManager)
						{
							gameManager.LoadLevel(0);
						}
					}

					// Unload animation
					UnloadAnimation();
				}

				// Escape only raises the flag; the dialog then stays up on later passes until it
				// is answered.
				if ( Input.GetKeyDown( KeyCode.Escape ) )
				{
					m_bShowQuitDialogBox = true;
				}
				if ( m_bShowQuitDialogBox )
				{
					bool bOk = false;
					// Returns true once the player answers, with bOk set for OK; either answer
					// clears the flag, and only OK quits.
					if( GUIManager.Get.GUIOkCancelDialog( g_sQuitDialogTitle, g_sQuitDialogMessage,out bOk, true ) )
					{
						if ( bOk )
						{
							Application.Quit();
						}
						m_bShowQuitDialogBox = false;
					}
				}
			}
		}
	}


	// IGuiScreen

	public override IGuiScreenController CurrentController
	{
		// The controller is stored so that GuiDraw can push m_nextPlayScreen onto it when start is
		// pressed.
		get	{ return m_currentController; }
		set	{ m_currentController = value; }
	}
}
