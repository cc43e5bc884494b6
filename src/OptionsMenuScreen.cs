/*
 * Shows the options menu as a horizontal carousel of six panels: preferences, three credits pages,
 * special thanks, and an about page with a progress-reset button. Awake swaps key strings for
 * localised text and appends the bundle version to the first about line. Start sizes the carousel
 * panel in pixels from the front end's main area, centres it vertically and sets the item count
 * from the panel enum. Each GUI pass, GuiUpdate caches the text styles and feeds input to the
 * carousel; DrawMainArea then asks the carousel for item positions and sends each visible index to
 * its panel drawer. A reset takes two steps across passes: the button raises a flag, and later
 * passes show an ok/cancel dialog until it is answered.
 */
using System;
using UnityEngine;

	public class OptionsMenuScreen : BaseMainMenuScreen
	{
		/// <summary>
		/// Order matters: DrawCarouselItem casts the carousel item index straight to this enum, so
		/// reordering moves panels. kLast is the count (6) and becomes m_numItems in Start.
		/// </summary>
		public enum EPanels {
			kPreferences,
			kCreditsA,
			kCreditsB,
			kCreditsC,
			kSpecialThanks,
			kAbout,
			kLast
		}

		/// <summary>
		/// Fraction of screen height by which the About title is pushed below the panel top.
		/// </summary>
		private const float		k_fOptionTitleHeight = 0.05f;
		/// <summary>
		/// Preferences inset, as a fraction of the screen, applied on both sides, so the usable
		/// width and height each shrink by twice this value.
		/// </summary>
		private const float		k_fOptionButtonsLeft = 0.05f;
		private const float		k_fOptionButtonsTop = 0.05f;
		/// <summary>
		/// Special thanks fit in one column up to 11 lines; longer lists split into two columns,
		/// with line index 10 the last in the first column.
		/// </summary>
		private const int 		k_nMaxCreditLines = 11;
		private const string	k_sLanguageSheet = "MenuScreens";
		/// <summary>
		/// The titles below are static, so they are localised once for all instances; localising
		/// again would pass already translated text in as keys.
		/// </summary>
		private static bool	g_bLocalisedGlobals = false;

		public GUISkin	m_frontEndGUISkin;
		public GUIStyle m_carouselStyle;
		public Texture	m_carouselItemBackground;
		public Texture	m_carouselItemSelectIcon;
		public Texture	m_carouselItemNonSelectIcon;

		public GuiCarousel	m_carousel = new GuiCarousel();
		/// <summary>
		/// Largest share of the remaining main-area height the carousel panel may use.
		/// </summary>
		public float		m_fCarouselMaxHeight = 0.83f;
		
		public Color	m_headingColour = new Color(0.752f, 0.823f, 0.725f, 1.0f);
		public Color	m_titleColour = new Color(0.576f, 0.635f, 0.55f, 1.0f);
		public Color	m_subtitleColour = new Color(0.552f, 0.89f, 1.0f, 1.0f);
	
		// Nudge credits rects around as text sizes adjust
		public float	m_fCreditsTitleY = 0.075f;
		/// <summary>
		/// Gap between title and columns, as a fraction of panel height; column X and width values
		/// are fractions of panel width added to the panel's x.
		/// </summary>
		public float	m_fContentsOffsetY = 0.01f;
		public float	m_fCreditsColumnAX = 0.2f;
		public float	m_fCreditsColumnAWidth = 0.3f;
		public float	m_fCreditsColumnBX = 0.55f;
		public float	m_fCreditsColumnBWidth = 0.25f;

		// just the one column - for the special thanks only
		public float	m_fSingleColumnX = 0.35f;
		public float	m_fSingleColumnWidth = 0.25f;

		// Other items
		public Color		m_aboutTitleColor = Color.white;
		public Color		m_aboutTextColor = Color.white;
		/// <summary>
		/// Roles and names pair by index; DrawCredits draws only as many lines as the shorter array
		/// holds.
		/// </summary>
		public string[]		m_creditsRoles;
		public string[]		m_creditsNames;
		public string[]		m_creditsBRoles;
		public string[]		m_creditsBNames;
		public string[]		m_creditsCRoles;
		public string[]		m_creditsCNames;
		public string[]		m_specialThanks;
		/// <summary>
		/// Awake appends the bundle version to element 0, so this array needs at least one entry or
		/// Awake throws.
		/// </summary>
		public string[]		m_about;

		// Buttons
		public string		m_sResetLabel = "RESET_BUTTON";
		public GUIManager.GUIImage	m_resetButton;
		public Color		m_resetLabelColor = Color.white;
		/// <summary>
		/// Share of the button rect the label covers, centred; 0.8 by 1.0 leaves a 10% margin left
		/// and right and none vertically.
		/// </summary>
		public Vector2		m_vResetTextSize = new Vector2(0.8f, 1.0f);

		public string		m_sRestoreLabel = "RESTORE_BUTTON";
		public GUIManager.GUIImage	m_restoreButton;
		public Color		m_restoreLabelColor = Color.white;
		public Vector2		m_vRestoreTextSize = new Vector2(0.8f, 1.0f);

		// Private because they get set in Awake using localised text
		private static string		g_sCreditsTitle = "CREDITS_TITLE";
		private static string		g_sSpecialThanksTitle = "SPECIAL_THANKS_TITLE";
		private static string		g_sAboutTitle = "ABOUT_TITLE";
		private static string		g_sResetTitle = "RESET_TITLE";
		private static string		g_sResetMsg = "RESET_MESSAGE";

		// converted to screen pixels at scene start
		float		m_fCarouselYPixels;

		// input this frame
		bool		m_carouselDragged = false;
		/// <summary>
		/// Passed by ref to the carousel each GuiUpdate; OnPushed clears them so each visit starts
		/// without a leftover drag or release.
		/// </summary>
		bool		m_carouselReleased = false;
		
		// sub menu stuff
		bool		m_bShowResetDialogBox = false;
		
		/// <summary>
		/// Null until a GuiUpdate runs with a GUIManager present; DrawCredits draws nothing while
		/// either is null.
		/// </summary>
		GUIStyle	m_titleStyle = null;
		GUIStyle	m_subTitleStyle = null;
		
		/// <summary>
		/// Built in Start; its pixel rect sizes every item and is also the parent for the two
		/// button rects.
		/// </summary>
		GUIManager.GUIImage	m_carouselPanel;
		
		void Awake()
		{
			if (!g_bLocalisedGlobals)
			{
				g_sCreditsTitle = ZalnoviaCore.Localise(g_sCreditsTitle, k_sLanguageSheet);
				g_sSpecialThanksTitle = ZalnoviaCore.Localise(g_sSpecialThanksTitle, k_sLanguageSheet);
				g_sAboutTitle = ZalnoviaCore.Localise(g_sAboutTitle, k_sLanguageSheet);
				g_sResetTitle = ZalnoviaCore.Localise(g_sResetTitle, k_sLanguageSheet);
				g_sResetMsg = ZalnoviaCore.Localise(g_sResetMsg, k_sLanguageSheet);

				g_bLocalisedGlobals = true;
			}
			// Instance labels are localised on every Awake, unlike the static titles above.
			m_sResetLabel = ZalnoviaCore.Localise(m_sResetLabel, k_sLanguageSheet);
			m_sRestoreLabel = ZalnoviaCore.Localise(m_sRestoreLabel, k_sLanguageSheet);

			m_about[0] = m_about[0] + ZalnoviaCore.GetBundleVersion();
			Debug.Log(m_about[0]);
		}
		
		// Use this for initialization
		void Start ()
		{
			// Pixel height left for the carousel: main area minus the dot row offset (fraction of
			// screen height) minus one dot width (fraction of screen width). Example: 900 -
			// 0.05*1080 - 0.02*1920 = 807.6.
			float mainHeightLeft = FrontEnd.Get.m_mainAreaRect.height - FrontEnd.Get.m_fDotsHeightFromBottomBar * Screen.height - FrontEnd.Get.m_fCarouselDotWidth * Screen.width;

			// set up the carousel rectangle
			m_carouselPanel = new GUIManager.GUIImage();
			m_carouselPanel.m_fPosX = 0.0f;
			m_carouselPanel.m_fPosY = 0.0f;
			m_carouselPanel.m_fWidth = m_carousel.m_itemWidth;
			m_carouselPanel.m_fAspectRatio = m_carousel.m_itemAspect;
			// Width is requested as a fraction of the screen but the height is capped, so the
			// resulting pixel rect can come out narrower than asked.
			m_carouselPanel.ComputeRect(null, mainHeightLeft * m_fCarouselMaxHeight);

			// update carousel props if the height restrains width
			m_carousel.m_itemWidth = m_carouselPanel.m_pixelRect.width / Screen.width;
			m_carousel.m_itemSpacing *= m_carousel.m_itemWidth / m_carouselPanel.m_fWidth;

			// Centres the panel vertically by splitting the unused height equally above and below.
			m_fCarouselYPixels = (mainHeightLeft - m_carouselPanel.m_pixelRect.height) * 0.5f;
			
			// compute button rects
			m_resetButton.ComputeRect(m_carouselPanel, -1.0f);
			m_restoreButton.ComputeRect(m_carouselPanel, -1.0f);

			// update number of panels if needed
			m_carousel.m_numItems = (int)EPanels.kLast;
		}
		
		// Update is called once per frame
		void Update ()
		{
		}
		
		/// <summary>
		/// Styles are looked up from the skin only until found, so a missing style is retried each
		/// pass rather than failing once.
		/// </summary>
		public override void GuiUpdate()
		{
			// do a one time caching of the gui styles we need
			if (GUIManager.Get)
			{
				if (m_titleStyle == null)
				{
					m_titleStyle = GUIManager.Skin.FindStyle("OptionsMain");
				}
				if (m_subTitleStyle == null)
				{
					m_subTitleStyle = GUIManager.Skin.FindStyle("OptionsFine");
				}
			}
			// Input is read before the carousel steps, so this pass's drag or release affects this
			// pass's motion.
			m_carousel.UpdateInput(ref m_carouselDragged, ref m_carouselReleased);
			m_carousel.Update();
		}
	
		public override void OnPushed()
		{
			base.OnPushed();

			m_carouselDragged = false;
			m_carouselReleased = false;
		}

		public override void OnPopped()
		{
			base.OnPopped();

			// Stops carousel motion when the screen leaves the stack.
			m_carousel.Stop();
		}

		protected override void DrawBackground()
		{
			base.DrawBackground();
		}

		protected override bool DrawMainArea(Vector2 areaScreenOffset)
		{
			if (!base.DrawMainArea(areaScreenOffset))
				return false;

			// get normalised points for the carousel positions
			float[]	points;
			// One normalised horizontal centre per item, where 0 to 1 spans the screen width.
			m_carousel.CalculatePoints(0.5f, out points);
			
			// and draw the items centrally on these
			float xCenteringOffset = m_carousel.m_itemWidth * 0.5f;
			int itemIdx = 0;
			foreach (float point in points)
			{
				// Draws an item while any part of it may be on screen. Example: item width 0.4
				// gives a margin of 0.2; a centre at -0.1 is drawn from -0.3 of the screen width,
				// a centre at -0.25 is skipped.
				if (point > -xCenteringOffset && point < (1.0f + xCenteringOffset))
				{
					// draw
					DrawCarouselItem(itemIdx, (point - xCenteringOffset) * Screen.width, m_fCarouselYPixels, m_carouselPanel.m_pixelRect.width, m_carouselPanel.m_pixelRect.height);
				}
				// Counts every point, drawn or not, so the index still matches the EPanels value.
				++itemIdx;
			}
						
			// Dot row height as a screen fraction: main area height fraction minus the dot offset.
			m_carousel.DrawDots(m_carouselItemNonSelectIcon, m_carouselItemSelectIcon, 
								FrontEnd.Get.m_mainAreaRect.height / Screen.height - FrontEnd.Get.m_fDotsHeightFromBottomBar, 
									FrontEnd.Get.m_fCarouselDotWidth, FrontEnd.Get.m_fCarouselDotSpace);

			return true;
		}
		
		protected override bool DrawForeground()
		{
			if (!base.DrawForeground())
				return false;
				
			return true;
		}
		
		private bool DrawCarouselItem(int itemIdx, float x, float y,
										float width, float height)
		{
			// store gui color
			Color oldColor = GUI.color;
			// White so the background texture draws untinted; the caller's colour is put back
			// before the panel contents draw.
			GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

			// background
			Rect	backgroundPos = new Rect(x, y, width, height);
			GUI.DrawTexture(backgroundPos, m_carouselItemBackground);
			
			bool	pressedButton = false;
	
			// restore
			GUI.color = oldColor;

			// Switch over the different options
			switch ((EPanels)itemIdx)
			{
			case EPanels.kPreferences:
				{
					// Converts pixels to screen fractions and insets them. Example on 1920 wide: x
					// 480 gives 0.25+0.05 = 0.3; width 960 gives 0.5-0.1 = 0.4.
					DrawPreferences((float)x / Screen.width + k_fOptionButtonsLeft, (float)y / Screen.height + k_fOptionButtonsTop,
						(float)width / Screen.width - k_fOptionButtonsLeft * 2, (float)height / Screen.height - k_fOptionButtonsTop * 2);
				}
				break;
	
			case EPanels.kCreditsA:
				{
					DrawCredits(backgroundPos, m_creditsRoles, m_creditsNames);
				}
				break;
				
			case EPanels.kCreditsB:
				{
					DrawCredits(backgroundPos, m_creditsBRoles, m_creditsBNames);
				}
				break;
	
			case EPanels.kCreditsC:
				{
					DrawCredits(backgroundPos, m_creditsCRoles, m_creditsCNames);
				}
				break;				
				
			case EPanels.kSpecialThanks:
				{
					DrawSpecialThanks(backgroundPos, m_specialThanks);
				}
				break;
				
			case EPanels.kAbout:
				{
					DrawAbout(backgroundPos);
				}
				break;
			}				
	
			return pressedButton;
		}
		
		private void DrawPreferences(float x, float y, float width, float height)
		{
			GUIManager.Get.DrawOptionsLayout(x, y, width, height);
		}

		private void DrawCredits(Rect rectPanel, string[] sRoles, string[] sNames)
		{
			// Both styles come from GuiUpdate's caching; until then the panel shows only its
			// background.
			if (m_subTitleStyle != null && m_titleStyle != null)
			{
				// compute column positions
				float fColumnAX = rectPanel.x + rectPanel.width * m_fCreditsColumnAX;
				float fColumnBX = rectPanel.x + rectPanel.width * m_fCreditsColumnBX;
				
				// vertical offset from top
				float fVerticalPosition = rectPanel.y + rectPanel.height * m_fCreditsTitleY;
				float fOffset = rectPanel.height * m_fContentsOffsetY;

				// save current settings
				Color savedColour = GUI.color;
				TextAnchor savedAlignment = m_subTitleStyle.alignment; 

				// draw 'credits' at top		
				GUI.color = m_headingColour;
	
				GUIContent titleText = new GUIContent(g_sCreditsTitle);
				Vector2 titleSize = m_titleStyle.CalcSize(titleText);
				// Title is centred horizontally using its measured size.
				Rect titleRect = new Rect(rectPanel.x + (rectPanel.width - titleSize.x) * 0.5f, fVerticalPosition, titleSize.x, titleSize.y);
				GUI.Label(titleRect, titleText, m_titleStyle);
				
				// section offset
				fVerticalPosition += titleSize.y + fOffset;
				
				// Calc column rects
				Rect rectColumnA = new Rect(fColumnAX, fVerticalPosition, 
										rectPanel.width * m_fCreditsColumnAWidth, rectPanel.height);

				Rect rectColumnB = new Rect(fColumnBX, fVerticalPosition, 
										rectPanel.width * m_fCreditsColumnBWidth, rectPanel.height);
				
				// Draw them all
				int nLines = Math.Min(sNames.Length, sRoles.Length);
				for (int nLine = 0; nLine < nLines; ++nLine)
				{
					if (nLine < sNames.Length)
					{
						// draw left column
						GUI.color = m_subtitleColour;

						GUIContent nameText = new GUIContent(sNames[nLine]);
						Vector2 nameSize = m_subTitleStyle.CalcSize(nameText);
						rectColumnA.height = nameSize.y;
						// Names sit right-aligned in column A and roles left-aligned in column B,
						// so each pair meets at the gap between columns; each column advances by
						// its own line height.
						m_subTitleStyle.alignment = TextAnchor.MiddleRight;
						GUI.Label(rectColumnA, nameText, m_subTitleStyle);

						rectColumnA.y += nameSize.y;

						// draw right column
						GUI.color = m_titleColour;

						GUIContent roleText = new GUIContent(sRoles[nLine]);
						Vector2 roleSize = m_subTitleStyle.CalcSize(roleText);
						rectColumnB.height = roleSize.y;
						m_subTitleStyle.alignment = TextAnchor.MiddleLeft;
						GUI.Label(rectColumnB, roleText, m_subTitleStyle);

						rectColumnB.y += roleSize.y;
					}
				}
				
				// restore
				GUI.color = savedColour;
				// The style object comes from the shared skin, so the changed alignment would
				// otherwise persist for other users of that style.
				m_subTitleStyle.alignment = savedAlignment;
			}
		}

		private void DrawSpecialThanks(Rect rectPanel, string[] sSpecialThanks)
		{
			// vertical offset from top
			float fVerticalPosition = rectPanel.y + rectPanel.height * m_fCreditsTitleY;
			float fOffset = rectPanel.height * m_fContentsOffsetY;

			// save current settings
			Color savedColour = GUI.color;
			TextAnchor savedAlignment = m_subTitleStyle.alignment; 

			// draw title at top		
			GUI.color = m_headingColour;
			// The alignment is put back at the end of the method, whichever branch runs.
			m_subTitleStyle.alignment = TextAnchor.MiddleRight;

			GUIContent titleText = new GUIContent(g_sSpecialThanksTitle);
			Vector2 titleSize = m_titleStyle.CalcSize(titleText); 
			Rect titleRect = new Rect(rectPanel.x + (rectPanel.width - titleSize.x) * 0.5f, fVerticalPosition, titleSize.x, titleSize.y);
			GUI.Label(titleRect, titleText, m_titleStyle);
			
			// section offset
			fVerticalPosition += titleSize.y + fOffset;
			
			// just single column, unless it's quite long
			if (sSpecialThanks.Length <= k_nMaxCreditLines)
			{
				// compute column positions
				float fSingleColumnX = rectPanel.x + rectPanel.width * m_fSingleColumnX;

				// Calc column rects
				Rect rectSingleColumn = new Rect(fSingleColumnX, fVerticalPosition, 
										rectPanel.width * m_fSingleColumnWidth, rectPanel.height);
				
				// Draw them all
				int nLines = sSpecialThanks.Length;
				for (int nLine = 0; nLine < nLines; ++nLine)
				{
					if (nLine < m_specialThanks.Length)
					{
						GUI.color = m_subtitleColour;

						GUIContent roleText = new GUIContent(sSpecialThanks[nLine]);
						Vector2 roleSize = m_subTitleStyle.CalcSize(roleText);
						rectSingleColumn.height = roleSize.y;
						GUI.Label(rectSingleColumn, roleText, m_subTitleStyle);

						rectSingleColumn.y += roleSize.y;
					}
				}
			}
			else
			{
				// compute column positions
				float fSpecialThanksColumnAX = rectPanel.x + rectPanel.width * m_fCreditsColumnAX;
				float fSpecialThanksColumnBX = rectPanel.x + rectPanel.width * m_fCreditsColumnBX;
					
				// Calc column rects
				Rect rectColumnA = new Rect(fSpecialThanksColumnAX, fVerticalPosition, 
										rectPanel.width * m_fCreditsColumnBWidth, rectPanel.height);

				// Draw them all
				int nLines = sSpecialThanks.Length;
				for (int nLine = 0; nLine < nLines; ++nLine)
				{
					if (nLine < m_specialThanks.Length)
					{
						// draw left column
						GUI.color = m_subtitleColour;

						GUIContent roleText = new GUIContent(sSpecialThanks[nLine]);
						Vector2 roleSize = m_subTitleStyle.CalcSize(roleText);
						rectColumnA.height = roleSize.y;
						GUI.Label(rectColumnA, roleText, m_subTitleStyle);

						rectColumnA.y += roleSize.y;
						if (nLine == k_nMaxCreditLines - 1)
						{
							rectColumnA.x = fSpecialThanksColumnBX;
							rectColumnA.y = fVerticalPosition;
						}
					}
				}
			}
			// restore
			GUI.color = savedColour;
			m_subTitleStyle.alignment = savedAlignment;
		}

		private void DrawAbout(Rect rectPanel)
		{
			// first draw 'About'
			Rect aboutRect = rectPanel;
			Color savedColour = GUI.color;
			
			// The About block starts below the panel top by a fraction of screen height, not of
			// panel height.
			aboutRect.y += Screen.height * k_fOptionTitleHeight;

			Rect aboutTitleRect = aboutRect;
			
			GUIContent aboutTitle = new GUIContent(g_sAboutTitle);
			Vector2 aboutTitleSize = GUIManager.Get.m_headingGUIStyle.CalcSize(aboutTitle); 
			aboutTitleRect.height = aboutTitleSize.y;
			
			GUI.color = m_aboutTitleColor;
			GUI.Label(aboutTitleRect, aboutTitle, GUIManager.Get.m_headingGUIStyle);
			
			aboutRect.y += aboutTitleSize.y;
			
			// now the text
			GUI.color = m_aboutTextColor;

			// The fine style is centred only for these lines and restored straight after.
			TextAnchor restoreAlignment = GUIManager.Get.m_fineGUIStyle.alignment;
			GUIManager.Get.m_fineGUIStyle.alignment = TextAnchor.MiddleCenter;
			for(int i=0; i<m_about.Length; ++i)
			{
				GUIContent aboutLine = new GUIContent(m_about[i]);
				Vector2 aboutLineSize = GUIManager.Get.m_fineGUIStyle.CalcSize(aboutLine); 
				aboutRect.height = aboutLineSize.y;
				GUI.Label(aboutRect, aboutLine, GUIManager.Get.m_fineGUIStyle);
				
				aboutRect.y += aboutLineSize.y;
			}
			GUIManager.Get.m_fineGUIStyle.alignment = restoreAlignment;
			
			// if resetting, show ok/cancel box
			if (m_bShowResetDialogBox)
			{
				bool bOk;
				// Called on each GUI pass while the flag is set; only when it returns true is the
				// answer read from bOk and the flag cleared, so cancelling just closes the dialog.
				if (GUIManager.Get.GUIOkCancelDialog(g_sResetTitle, g_sResetMsg, out bOk, true))
				{
					if (bOk)
					{
						// reset progress
						GameManager.Get.ResetProgress();
					}
					m_bShowResetDialogBox = false;
				}
			}
			else
			{
				// button for clear
				GUI.BeginGroup(rectPanel);
				// Starts as the stored rect and is then replaced through the out parameter; the
				// label below is centred in the returned rect.
				Rect buttonRect = m_resetButton.m_pixelRect;
				// A true result only raises the flag; the dialog replaces the button from the next
				// pass on.
				if (GUIManager.Get.GUIHoldableButton(m_resetButton.m_pixelRect, Vector2.zero, m_resetButton.m_pixelRect, m_resetButton.m_texture, true, out buttonRect, false, 1024.0f))
				{
					// request the ok/cancel box
					m_bShowResetDialogBox = true;
				}
				
				// center the text
				Rect	textRect = GUIManager.CreateRectWithin(buttonRect, 
										(1.0f - m_vResetTextSize.x) * 0.5f, (1.0f - m_vResetTextSize.y) * 0.5f, 
										m_vResetTextSize.x, m_vResetTextSize.y);
				GUI.color = m_resetLabelColor;
				GUI.Label(textRect, new GUIContent(m_sResetLabel), GUIManager.Get.m_bodyGUIStyle);
				
				GUI.color = savedColour;
				GUI.EndGroup();
			}

			// Restores the caller's colour for both branches, since the dialog branch changes
			// nothing itself but the title and text colours were set above.
			GUI.color = savedColour;
		}

	}
