/*
 * Runs the front-end menu scene as a singleton MonoBehaviour. On Awake it localises its inspector
 * strings and textures, passes rank, hint, notification and consumable data to GameManager,
 * computes pixel rects for the top bar, bottom bar and overlay panels from a 4:3 reference area,
 * and pushes the first screens. Screens sit on a stack: only the top one gets GuiUpdate from
 * Update and GuiDraw from OnGUI, and PushScreen and PopScreen keep each screen's CurrentController
 * in step with its OnPushed and OnPopped calls. Update also drives a backdrop zoom state machine
 * and an animation frame counter, while OnGUI fades a black-tinted backdrop over the first drawn
 * screens.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FrontEnd : MonoBehaviour, IGuiScreenController
{
	// Singleton
	private static FrontEnd g_instance = null;
	/// <summary>
	/// Holds the first FrontEnd whose Awake ran. OnDestroy on any instance resets it to null, so
	/// callers must check for null, as OnGUI does.
	/// </summary>
	public static FrontEnd Get { get { return g_instance; } }

	// Public members
	public int m_nIddictionEndYear = 2012;
	public int m_nIddictionEndMonth = 4;
	public int m_nIddictionEndDay = 17;
	public string[] m_sHints = { "HINT_0", "HINT_1" };
	public string[] m_sTutorialHints = { "TUTORIAL_HINT_0", "TUTORIAL_HINT_1" };
    public GameManager.RankDef[] m_rankList;
    public GameManager.ConsumableDef[] m_consumableList;
    public GameManager.Notification[] m_notificationList;
    /// <summary>
    /// For SuperCop and InstaRam entries, ApplyLatestABTestData may overwrite the inspector
    /// quantities at startup and again whenever new A/B data arrives.
    /// </summary>
    public GameManager.ConsumableReward[] m_dailyReward;
	public GameManager.OpenFeintItem[] m_openFientAcheivementIds;
	public GameManager.OpenFeintItem[] m_openFientLeaderboardIds;
	public AudioClip m_musicAudioClip = null;
	public float m_fMusicVolume = 1.0f;
	public GuiScreen m_initialScreen = null;
	public GuiScreen m_returnScreen = null;
	public Texture[] m_animationFrames = null;
	public int m_animationFPS = 30;
	public float m_fBackdropZoomMin = 1;
	public float m_fBackdropZoomMax = 2;
	public float m_fBackdropZoomSpeed = 0.05f;
	public GUIStyle m_topBarStyle;
	public GUIStyle m_bottomBarStyle;
	public GUIManager.GUIImage m_topBar;
	public GUIManager.GUIImage m_topBarBackBox;
	public GUIManager.GUIImage m_topBarBackEnd;
	public GUIManager.GUIImage m_ratingStar;
	public GUIManager.GUIImage m_ratingText;
	public GUIManager.GUIImage m_rankBadge;
	public GUIManager.GUIImage m_rankText;
	public float m_fTopBarRetractX = 0.8f;
	public float m_fTopBarOffset = 0.1f;
	public GUIManager.GUIPushButton m_superCopPushButton;
	public GUIManager.GUIPushButton m_instaRamButton;
	public GUIManager.GUIButton m_skipToBonusButton;
	public GUIManager.GUIImage m_bottomBar;
	public GUIManager.GUIImage m_bottomBarBackBox;
	public GUIManager.GUIImage m_bottomBarBackEnd;
	public GUIManager.GUIImage m_homeGlow;
	public GUIManager.GUIImage m_homeButton;
	public Color m_homeGlowColor = new Color(0.807f, 1.0f, 0.745f, 1.0f);
	public BottomBarButtonWithCounter m_garageScreenButton;
	public float m_fPremiumOffsetGarageScreenButton = 0.0f;
	public BottomBarButton m_optionsButton;
	public float m_fPremiumOffsetOptionsScreenButton = 0.0f;
	public BottomBarButton m_missionScreenButton;
	public float m_fPremiumOffsetMissionScreenButton = 0.0f;
	public BottomBarButton m_cartScreenButton;

	public float m_fDotsHeightFromBottomBar = 0.02f;
	public float m_fCarouselDotWidth = 0.015f;
	public float m_fCarouselDotSpace = 0.008f;
	
	public GUIManager.GUIImage m_interstitialPanelBackground;
	/// <summary>
	/// Not serialized. Awake builds it as a 1x1 texture filled with m_interstitialOverlayColor, so
	/// inspector edits to the texture itself have no effect.
	/// </summary>
	[NonSerialized]
	public Texture2D m_interstitialOverlayTexture;
	public GUIManager.GUIImage m_interstitialBackButton;

	public string m_sInterstitialPanelHeadingStyleName = "Heading";
	public string m_sInterstitialPanelBodyStyleName = "Body";
	public string m_sInterstitialPanelFineStyleName = "Fine";
	public Color m_interstitialOverlayColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);

	public int m_nDonutInterstitualShownAt = 1;
	public int m_nDonutInterstitualReminderShownAt = 15;
	private const string k_sDonutInterstitialTexture = "GuiDonutInterstitial";
	private const string k_sSkipToBonusTexture = "GuiBtnBonusMissions";
	public GUIManager.GUIImage m_donutInterstitial;
	public GUIManager.GUIImage m_donutInterstitialBackButton;
	public Color m_donutInterstitialTextColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
	public string m_sDonutInterstitialTopText = "DONUT_INTERSTITIAL_TOP";
	public string m_sDonutInterstitialBottomText = "DONUT_INTERSTITIAL_BOT";
	public GUIManager.GUIImage m_donutInterstitialTopText;
	public GUIManager.GUIImage m_donutInterstitialBottomText;
	public TextAnchor m_donutInterstitialTopTextAnchor = TextAnchor.MiddleRight;
	public TextAnchor m_donutInterstitialMiddleTextAnchor = TextAnchor.MiddleRight;
	public TextAnchor m_donutInterstitialBottomTextAnchor = TextAnchor.MiddleRight;
	
	public string m_sDonutInterstitialTopTextReminder = "DONUT_REMINDER_TOP";
	public string m_sDonutInterstitialMiddleTextReminder = "DONUT_REMINDER_MID";
	public string m_sDonutInterstitialBottomTextReminder = "DONUT_REMINDER_BOT";
	public GUIManager.GUIImage m_donutInterstitialTopTextReminder;
	public GUIManager.GUIImage m_donutInterstitialMiddleTextReminder;
	public GUIManager.GUIImage m_donutInterstitialBottomTextReminder;

	public GUIManager.GUIImage m_rewardInterstitial;
	public GUIManager.GUIText m_rewardInterstitialTopText;
	public TextAnchor m_rewardInterstitialTopTextAnchor = TextAnchor.MiddleRight;
	public Color m_rewardInterstitialTopTextColor = Color.white;
	public GUIManager.GUIText m_rewardInterstitialMiddleText;
	public TextAnchor m_rewardInterstitialMiddleTextAnchor = TextAnchor.MiddleRight;
	public Color m_rewardInterstitialMiddleTextColor = Color.white;
	public GUIManager.GUIText m_rewardInterstitialBottomText;
	public TextAnchor m_rewardInterstitialBottomTextAnchor = TextAnchor.MiddleRight;
	public Color m_rewardInterstitialBottomTextColor = Color.white;

	public bool m_rewardInterstitialOn = false;

	public string m_sLockedReactionPanelHeadingStyleName = "Heading";
	public string m_sLockedReactionPanelBodyStyleName = "Body";

	/// <summary>
	/// One layout per locked-reaction panel type. Awake localises every entry in m_texts in place
	/// and lays out the icons and texts inside m_lockedReactionPanel.
	/// </summary>
	[System.Serializable]
	public class LockedReactionPanelLayout
	{
		public ELockedReactionPanelType m_type;
		public GUIManager.GUIText[] m_texts;
		public string[] m_iconWords;
		public GUIManager.GUIImage[] m_icons;

		/// <summary>
		/// Lays out icons first, then texts. Each rect is computed against the given parent, so the
		/// parent's own rect must already be computed.
		/// </summary>
		public void ComputeRects(GUIManager.GUIImage parent)
		{
			foreach (GUIManager.GUIImage image in m_icons)
			{
				image.ComputeRect(parent);
			}

			foreach (GUIManager.GUIText text in m_texts)
			{
				text.ComputeRect(parent);
			}
		}
	}

	public GUIManager.GUIImage m_lockedReactionPanel;
	public GUIManager.GUIImage m_lockedReactionBackButton;

	public LockedReactionPanelLayout[] m_lockedPanels;

	public GUIManager.GUIImage m_recommendedCarLayout;
	public GUIManager.GUIImage m_recommendedBottomBar;
	public GUIManager.GUIImage m_swapCarButton;
	public Vector2 m_swapCarTextOffset;
	public string m_sSwapTextStyle = "MissionNumber";
	public string m_sKeepTextStyle = "Heading";
	public GUIManager.GUIImage m_keepCarButton;
	public Vector2 m_keepCarTextOffset;
	public GUIManager.GUIImage m_recommendedCarText;
	public Color m_recommendedCarColorTitleText = new Color(0.0f, 0.0f, 0.0f, 1.0f);
	public string m_sRecommendedCarText = "RECOMMENDED_CAR";
	public GUIManager.GUIImage m_recommendedCarName;
	public GUIManager.GUIImage m_recommendedCarSubText;
	public string m_sRecommendedCarSubText = "RECOMMENDED_CAR_SUB";
	public GUIManager.GUIImage m_recommendedCarSkinLayout;
	/// <summary>
	/// Built in Awake the same way as the interstitial overlay: a single pixel of
	/// m_recommendedCarOverlayColor.
	/// </summary>
	[NonSerialized]
	public Texture2D m_recommendedCarOverlayTexture;
	public Color m_recommendedCarOverlayColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	public string m_sSwapText = "SWAP_BUTTON";
	public string m_sKeepText = "KEEP_BUTTON";

	public GUIManager.GUIImage m_TakeToStoreButton;
	public string m_sTakeToStoreTextStyle = "MissionNumber";
	public Vector2 m_TakeToStoreTextOffset = new Vector2();
	public string m_sTakeToStoreText = "OK_BUTTON";

	public GUIManager.GUIImage m_rentalCarText;
	public Color m_rentalCarColorTitleText = new Color(1.0f, 0.0f, 0.0f, 1.0f);
	public string m_sRentalCarText = "RENTAL_CAR";
	public GUIManager.GUIImage m_rentalCarName;
	public GUIManager.GUIImage m_rentalCarSubText;
	public string m_sRentalCarSubText = "RENTAL_CAR_SUB";
	
	public string m_sFaceBookURL = "http://www.facebook.com/ExampleStudio";
	public string m_sTwitterURL = "http://www.twitter.com/examplestudio";
	public string m_sHutchURL = "http://www.studio.example/";
	public string m_sGiftAppURL = "https://buy.itunes.apple.com/WebObjects/MZFinance.woa/wa/giftSongsWizard?gift=1&salableAdamId=APP_ID&productType=C&pricingParameter=STDQ";
	public string m_sReviewTitle = "REVIEW_TITLE";
	public string m_sReviewMessage = "REVIEW_MESSAGE";
	public string m_sReviewITunesURL = "http://itunes.apple.com/gb/app/smash-cops/idAPP_ID?mt=8&uo=4";
	
	/// <summary>
	/// m_nPlaysBeforeAds and m_nPlaysBeforeAdsReturn serve as defaults; ApplyLatestABTestData
	/// replaces them with A/B attribute values and passes the current value as the fallback
	/// argument.
	/// </summary>
	public int m_nFrustrationFailureLimit = 3;
	public int m_nPlaysBeforeAds = 3;
	public int m_nPlaysBeforeAdsReturn = 50;

    private const string k_sFELanguageSheet = "FrontEnd";
    private const string k_sHintsLanguageSheet = "HintsTips";

	// Private members
	[NonSerialized]
	public Rect m_backdropRect;
	/// <summary>
	/// Index into m_animationFrames, advanced at m_animationFPS by Update and wrapped back to 0
	/// past the last frame. m_backdropRect above is rebuilt from the zoom every Update.
	/// </summary>
	[NonSerialized]
	public int m_currentAnimationFrame;
	/// <summary>
	/// Both rects are set once in Awake. The main area excludes the scaled top and bottom bars,
	/// while the no-top-bar variant excludes only the bottom bar.
	/// </summary>
	[NonSerialized]
	public Rect m_mainAreaRect;
	[NonSerialized]
	public Rect m_mainAreaNoTopBarRect;
	/// <summary>
	/// A 4:3 region centred horizontally and sized to the full screen height. The locked-reaction
	/// panel is laid out inside it.
	/// </summary>
	private GUIManager.GUIImage m_guiScreen = null;
	
	private EBackdropState m_eBackdropState = EBackdropState.k_eNone;
	private float m_fBackdropZoom = 1;
	/// <summary>
	/// Parameter fed to SmoothStep. Only values from 0 to 1 change the zoom, and
	/// ChangeBackdropState resets it to 0 on entering either zoom state.
	/// </summary>
	private float m_fBackdropZoomTime = 0;
	private float m_animationTime;
	/// <summary>
	/// Starts opaque and is lowered by the frame delta on every OnGUI pass that draws the fade. The
	/// overlay stops once the value reaches 0.
	/// </summary>
	private float m_fFadeAlpha = 1.0f;

	private AudioSource m_musicAudio = null;
	/// <summary>
	/// Becomes true the first time Update finds no next level requested and starts the music. After
	/// that the one-time block is skipped.
	/// </summary>
	private bool m_soundsPlayedHack = false;

	/// <summary>
	/// Only the initial capacity; Stack&lt;T&gt; grows past eight if more screens are pushed.
	/// </summary>
	private static readonly int k_screenStackSize = 8;
	private Stack<GuiScreen> m_screenStack = new Stack<GuiScreen>(k_screenStackSize);
	
	// Enumerations
	public enum EBackdropState
	{
		k_eNone,
		k_eZoomIn,
		k_eZoomOut,
		k_eSwap
	}

    public enum ELockedReactionPanelType
    {
        k_eLevel,
        k_eProgressiveLevel,
        k_eBonusLevel,
        k_eVehicle,
        k_eDonutVehicle,
        k_eCompleteTutorialLevel
    }

	/// <summary>
	/// Groups an interstitial's elements by role, as images plus heading, body and fine texts.
	/// ComputeRects lays out all four groups against one parent rect.
	/// </summary>
	[System.Serializable]
	public class InterstitialPanel
	{
		public GUIManager.GUIImage[] m_images;
		public GUIManager.GUIText[] m_headingTexts;
		public GUIManager.GUIText[] m_bodyTexts;
		public GUIManager.GUIText[] m_fineTexts;

		public void ComputeRects(GUIManager.GUIImage parent)
		{
			foreach (GUIManager.GUIImage image in m_images)
			{
				image.ComputeRect(parent);
			}
			
			foreach (GUIManager.GUIText text in m_headingTexts)
			{
				text.ComputeRect(parent);
			}

			foreach (GUIManager.GUIText text in m_bodyTexts)
			{
				text.ComputeRect(parent);
			}

			foreach (GUIManager.GUIText text in m_fineTexts)
			{
				text.ComputeRect(parent);
			}
		}
	}

	/// <summary>
	/// The order matters here: localisation happens before data is handed to GameManager, and each
	/// parent rect is computed before the children laid out inside it.
	/// </summary>
	private void Awake()
	{
		// Only the first instance registers as the singleton. A later FrontEnd still runs the
		// whole of Awake, including the GameManager setup calls.
		if (!g_instance)
		{
			g_instance = this;
		}

        // Must come before any GameManager.Get use further down in Awake.
        GameManager.Create();

        // Localise all the text if we have data
        for (int i = 0; i < m_rankList.Length; ++i)
        {
            // Localise replaces each serialized key with its translated text in place. Rank names,
            // panel texts and button labels use the FrontEnd sheet; both hint arrays use the
            // HintsTips sheet.
            m_rankList[i].m_sName = ZalnoviaCore.Localise(m_rankList[i].m_sName, k_sFELanguageSheet);
        }

        for (int i = 0; i < m_sHints.Length; ++i)
        {
            m_sHints[i] = ZalnoviaCore.Localise(m_sHints[i], k_sHintsLanguageSheet);
        }
        for (int i = 0; i < m_sTutorialHints.Length; ++i)
        {
            m_sTutorialHints[i] = ZalnoviaCore.Localise(m_sTutorialHints[i], k_sHintsLanguageSheet);
        }

        for (int i = 0; i < m_lockedPanels.Length; ++i)
        {
            for (int j = 0; j < m_lockedPanels[i].m_texts.Length; ++j)
            {
                m_lockedPanels[i].m_texts[j].m_sText = ZalnoviaCore.Localise(m_lockedPanels[i].m_texts[j].m_sText, k_sFELanguageSheet);
            }
        }

        m_garageScreenButton.m_text = ZalnoviaCore.Localise(m_garageScreenButton.m_text, k_sFELanguageSheet);
        m_missionScreenButton.m_text = ZalnoviaCore.Localise(m_missionScreenButton.m_text, k_sFELanguageSheet);
        m_cartScreenButton.m_text = ZalnoviaCore.Localise(m_cartScreenButton.m_text, k_sFELanguageSheet);

        m_sDonutInterstitialTopText = ZalnoviaCore.Localise(m_sDonutInterstitialTopText, k_sFELanguageSheet);
        m_sDonutInterstitialBottomText = ZalnoviaCore.Localise(m_sDonutInterstitialBottomText, k_sFELanguageSheet);
        m_sDonutInterstitialTopTextReminder = ZalnoviaCore.Localise(m_sDonutInterstitialTopTextReminder, k_sFELanguageSheet);
        m_sDonutInterstitialMiddleTextReminder =ZalnoviaCore.Localise( m_sDonutInterstitialMiddleTextReminder, k_sFELanguageSheet);
        m_sDonutInterstitialBottomTextReminder = ZalnoviaCore.Localise(m_sDonutInterstitialBottomTextReminder, k_sFELanguageSheet);

        m_sSwapText = ZalnoviaCore.Localise(m_sSwapText, k_sFELanguageSheet);
        m_sKeepText = ZalnoviaCore.Localise(m_sKeepText, k_sFELanguageSheet);
        m_sRecommendedCarText = ZalnoviaCore.Localise(m_sRecommendedCarText, k_sFELanguageSheet);
        m_sRecommendedCarSubText = ZalnoviaCore.Localise(m_sRecommendedCarSubText, k_sFELanguageSheet);
        m_sRentalCarText = ZalnoviaCore.Localise(m_sRentalCarText, k_sFELanguageSheet);
        m_sRentalCarSubText = ZalnoviaCore.Localise(m_sRentalCarSubText, k_sFELanguageSheet);
        
        m_sReviewTitle = ZalnoviaCore.Localise(m_sReviewTitle, k_sFELanguageSheet);
        m_sReviewMessage = ZalnoviaCore.Localise(m_sReviewMessage, k_sFELanguageSheet);

        m_sTakeToStoreText = ZalnoviaCore.Localise(m_sTakeToStoreText, k_sFELanguageSheet);

        // Replace optional textures
        m_donutInterstitial.m_texture = ZalnoviaCore.LocaliseAsset(k_sDonutInterstitialTexture) as Texture;
        // Both textures are replaced by whatever LocaliseAsset returns. The "as Texture" cast
        // yields null if that result is not a Texture.
        m_skipToBonusButton.m_background.m_texture = ZalnoviaCore.LocaliseAsset(k_sSkipToBonusTexture) as Texture;

        // Subscribing and then calling once applies any A/B data that is already available, and
        // the subscription picks up later updates. OnDestroy removes the handler.
        ZalnoviaAnalytics.Get.ABTestDataReceived += ApplyLatestABTestData;
        ApplyLatestABTestData();

        // The panel rect is computed before its three texts, because each text is laid out inside
        // it.
        m_rewardInterstitial.ComputeRect();
        m_rewardInterstitialTopText.m_sText = ZalnoviaCore.Localise(m_rewardInterstitialTopText.m_sText, k_sFELanguageSheet);
        m_rewardInterstitialMiddleText.m_sText = ZalnoviaCore.Localise(m_rewardInterstitialMiddleText.m_sText, k_sFELanguageSheet);
        m_rewardInterstitialBottomText.m_sText = ZalnoviaCore.Localise(m_rewardInterstitialBottomText.m_sText, k_sFELanguageSheet);
        m_rewardInterstitialTopText.ComputeRect(m_rewardInterstitial);
        m_rewardInterstitialMiddleText.ComputeRect(m_rewardInterstitial);
        m_rewardInterstitialBottomText.ComputeRect(m_rewardInterstitial);


        // These calls run after localisation, so GameManager receives translated rank names and
        // hints rather than keys.
        GameManager.Get.SetupRankList(m_rankList);
        GameManager.Get.SetupHints(m_sHints, m_sTutorialHints);
        GameManager.Get.SetupNotifications(m_notificationList);
        GameManager.Get.SetupOpenFeintAcheivementIds(m_openFientAcheivementIds);
        GameManager.Get.SetupOpenFeintLeaderboardIds(m_openFientLeaderboardIds);
        GameManager.Get.SetupConsumableList(m_consumableList);
        GameManager.Get.LoadPlatformAdditive();

		// Calculate GUI screen metrics
		m_guiScreen = new GUIManager.GUIImage();
		// The GUI is designed against a 4:3 reference. The width below is that 4:3 box expressed
		// as a fraction of the real screen width.
		m_guiScreen.m_fAspectRatio = 4.0f / 3.0f;
		// Example: on a 1136x640 screen, 640 * 1.333 / 1136 gives a width of about 0.751 of the
		// screen.
		m_guiScreen.m_fWidth = (float)Screen.height * m_guiScreen.m_fAspectRatio / (float)Screen.width;
		// Centres the box. With a width of 0.751, PosX is (1 - 0.751) / 2, which is about 0.124.
		m_guiScreen.m_fPosX = (1.0f - m_guiScreen.m_fWidth) * 0.5f;
		m_guiScreen.m_fPosY = 0.0f;
		m_guiScreen.ComputeRect();
		float realAspectRatio = (float)Screen.width / (float)Screen.height;
		// Scale factor for bar heights, capped at 1. At 1136x640 the real ratio is about 1.775, so
		// the factor is 1.333 / 1.775, about 0.751. On a 4:3 or narrower screen it stays 1.0.
		float fGUISize = Mathf.Min(m_guiScreen.m_fAspectRatio / realAspectRatio, 1.0f);

		// Top bar
		m_topBar.ComputeRect();
		// The height is scaled after ComputeRect but before any child is laid out, so every
		// top-bar child sees the reduced height.
		m_topBar.m_pixelRect.height = m_topBar.m_pixelRect.height * fGUISize;
		m_topBarBackEnd.ComputeRect(m_topBar);
		// Pins the back end to the right screen edge. The back box then spans from x = 0 up to the
		// back end's left edge at the same height.
		m_topBarBackEnd.m_pixelRect.x = Screen.width - m_topBarBackEnd.m_pixelRect.width;
		m_topBarBackBox.m_pixelRect.x = 0.0f;
		m_topBarBackBox.m_pixelRect.y = m_topBarBackEnd.m_pixelRect.y;
		m_topBarBackBox.m_pixelRect.width = m_topBarBackEnd.m_pixelRect.x;
		m_topBarBackBox.m_pixelRect.height = m_topBarBackEnd.m_pixelRect.height;
	
		// Bottom bar
		m_bottomBar.ComputeRect();
		m_bottomBar.m_pixelRect.height = m_bottomBar.m_pixelRect.height * fGUISize;
		// After scaling, the bottom bar is re-anchored so its lower edge stays flush with the
		// bottom of the screen.
		m_bottomBar.m_pixelRect.y = Screen.height - m_bottomBar.m_pixelRect.height;
		m_bottomBarBackEnd.ComputeRect(m_bottomBar);
		// The bottom back box starts at the right edge of the back end and stretches to the right
		// edge of the screen.
		m_bottomBarBackBox.m_pixelRect.x = m_bottomBarBackEnd.m_pixelRect.x + m_bottomBarBackEnd.m_pixelRect.width;
		m_bottomBarBackBox.m_pixelRect.y = m_bottomBarBackEnd.m_pixelRect.y;
		m_bottomBarBackBox.m_pixelRect.width = Screen.width - m_bottomBarBackBox.m_pixelRect.x;
		m_bottomBarBackBox.m_pixelRect.height = m_bottomBarBackEnd.m_pixelRect.height;
	
		// Rating
		m_ratingStar.ComputeRect(m_topBar, m_topBar.m_pixelRect.height * 0.4f);
		m_ratingText.ComputeRect(m_topBar);

		// Rank
		m_rankBadge.ComputeRect(m_topBar, m_topBar.m_pixelRect.height * 0.4f);
		m_rankText.ComputeRect(m_topBar);

		// Supercop
		float fBackGlowHeight = m_topBar.m_pixelRect.height * (1.0f - m_superCopPushButton.m_backGlow.m_fPosY * 2.0f);
		m_superCopPushButton.Create(m_topBar, fBackGlowHeight);
		m_instaRamButton.Create(m_topBar, fBackGlowHeight);

		// Skip to bonus button
		fBackGlowHeight = m_topBar.m_pixelRect.height * (1.0f - m_skipToBonusButton.m_background.m_fPosY * 2.0f);
		// Same margin rule, this time taken from the skip-to-bonus button's own background PosY.
		m_skipToBonusButton.Create(m_topBar, fBackGlowHeight);

        // Horizontal centre correction on bottom bar widgets 
        float fBottomBarCentreCorrectionLeftWardX = (1.0f - fGUISize) * 0.5f;

        // Each bottom widget's X is squeezed by fGUISize and then shifted right, so the layout
        // shrinks about the screen centre. With a factor of 0.751, X 0.5 stays at 0.5, while X 0
        // moves to about 0.124.
        m_homeGlow.m_fPosX *= fGUISize;
        m_homeGlow.m_fPosX += fBottomBarCentreCorrectionLeftWardX;
        m_optionsButton.m_glowImage.m_fPosX *= fGUISize;
        m_optionsButton.m_glowImage.m_fPosX += fBottomBarCentreCorrectionLeftWardX;
        m_garageScreenButton.m_glowImage.m_fPosX *= fGUISize;
        m_garageScreenButton.m_glowImage.m_fPosX += fBottomBarCentreCorrectionLeftWardX;
        m_cartScreenButton.m_glowImage.m_fPosX *= fGUISize;
        m_cartScreenButton.m_glowImage.m_fPosX += fBottomBarCentreCorrectionLeftWardX;
        m_missionScreenButton.m_glowImage.m_fPosX *= fGUISize;
        m_missionScreenButton.m_glowImage.m_fPosX += fBottomBarCentreCorrectionLeftWardX;

        // The home glow must be computed before the home button, which is positioned inside it.
        // The other buttons are computed against the already finished bottom bar.
        m_homeGlow.ComputeRect(m_bottomBar);
        m_homeButton.ComputeRect(m_homeGlow);
        m_optionsButton.ComputeRects(m_bottomBar);
        m_garageScreenButton.ComputeRects(m_bottomBar);
        m_cartScreenButton.ComputeRects(m_bottomBar);
        m_missionScreenButton.ComputeRects(m_bottomBar);

        //interstitial panel stuff       
		m_donutInterstitial.ComputeRect();
		// All five donut texts share the donut interstitial image as parent, so that image is
		// computed first.
		m_donutInterstitialTopText.ComputeRect(m_donutInterstitial);
		m_donutInterstitialBottomText.ComputeRect(m_donutInterstitial);
		m_donutInterstitialTopTextReminder.ComputeRect(m_donutInterstitial);
		m_donutInterstitialMiddleTextReminder.ComputeRect(m_donutInterstitial);
		m_donutInterstitialBottomTextReminder.ComputeRect(m_donutInterstitial);
		m_donutInterstitialBackButton.ComputeRect();

		// Locked reaction panel
		m_lockedReactionPanel.ComputeRect(m_guiScreen);
		m_lockedReactionBackButton.ComputeRect();
		// Each layout is computed against the locked-reaction panel rect, which was computed just
		// above inside the 4:3 GUI box.
		foreach (LockedReactionPanelLayout layout in m_lockedPanels)
		{
			layout.ComputeRects(m_lockedReactionPanel);
		}

        //recommended car layout
        m_recommendedCarLayout.ComputeRect();
        // The bottom strip is given Screen.height as an extra argument, unlike the other children
        // of the recommended-car layout.
        m_recommendedBottomBar.ComputeRect(m_recommendedCarLayout, (float)Screen.height);
        m_recommendedCarText.ComputeRect(m_recommendedCarLayout);
        m_recommendedCarSubText.ComputeRect(m_recommendedCarLayout);
        m_recommendedCarName.ComputeRect(m_recommendedCarLayout);
        // A 1x1 tinted texture that can be stretched over any rect. Apply uploads the pixel change
        // so the texture can be drawn.
        m_recommendedCarOverlayTexture = new Texture2D(1, 1);
        m_recommendedCarOverlayTexture.SetPixel(0, 0, m_recommendedCarOverlayColor);
        m_recommendedCarOverlayTexture.Apply();
        m_recommendedCarSkinLayout.ComputeRect(m_recommendedCarLayout);
        m_rentalCarText.ComputeRect(m_recommendedCarLayout);
        m_rentalCarName.ComputeRect(m_recommendedCarLayout);
        m_rentalCarSubText.ComputeRect(m_recommendedCarLayout);

        // interstitial stuff
        m_interstitialPanelBackground.ComputeRect();
        m_interstitialBackButton.ComputeRect();

        // Same single-pixel technique, using the interstitial overlay colour.
        m_interstitialOverlayTexture = new Texture2D(1, 1);
        m_interstitialOverlayTexture.SetPixel(0, 0, m_interstitialOverlayColor);
        m_interstitialOverlayTexture.Apply();

		// Main area rect
		m_mainAreaRect = new Rect(0.0f, m_topBar.m_pixelRect.height, Screen.width, Screen.height - m_topBar.m_pixelRect.height - m_bottomBar.m_pixelRect.height);
		// Both rects depend on the scaled bar heights, so they are built only after both bars are
		// finished.
		m_mainAreaNoTopBarRect = new Rect(0.0f, 0.0f, Screen.width, Screen.height - m_bottomBar.m_pixelRect.height);

		// Get the first screen up
		m_screenStack.Clear();
		// The initial screen sits at the bottom of the stack. If it is missing, the stack may stay
		// empty, and Update and OnGUI then draw no screen.
		if (m_initialScreen != null)
		{
			PushScreen(m_initialScreen);
		}
		else
		{
			Debug.LogWarning("No initial screen set for FrontEnd.");
		}

		// Get the return screen up if this is not the first time
		if (GameManager.Get.FirstTimeFrontEndMode)
		{
			// On the first visit the flag is cleared, notifications are shown, and the return
			// screen is not pushed. On later visits the return screen is pushed on top of the
			// initial screen.
			GameManager.Get.FirstTimeFrontEndMode = false;
            ZalnoviaAnalytics.DisplayNotifications(ZalnoviaAnalytics.EAnalyticsProvider.k_eAll);
		}
		else if (m_returnScreen != null)
		{
			PushScreen(m_returnScreen);
		}
		else
		{
			Debug.LogWarning("No return screen set for FrontEnd.");
		}

		// Music
		m_musicAudio = gameObject.AddComponent<AudioSource>();
		// The clip is assigned after the component is added, so playback is started explicitly
		// from Update rather than relied on here.
		m_musicAudio.loop = true;
		m_musicAudio.playOnAwake = true;
		m_musicAudio.clip = m_musicAudioClip;
		m_musicAudio.volume = m_fMusicVolume;
        // The listener volume is raised to full only when sound is on. Otherwise the existing
        // listener volume is left unchanged.
        if (GameManager.Get.IsSoundOn)
        {
            AudioListener.volume = 1.0f;
        }

		// Animated backdrop
		m_backdropRect = new Rect(0.0f, 0.0f, Screen.width, Screen.height);
		// The backdrop starts as a full-screen rect, and the zoom-in begins from time 0.
		ChangeBackdropState(EBackdropState.k_eZoomIn);

		// Recommended Car
		m_swapCarButton.ComputeRect();
		m_keepCarButton.ComputeRect();
		m_TakeToStoreButton.ComputeRect();
	}

	private void Start()
	{
        // These requests run in Start, after Awake has created GameManager and handed it its data.
        GameManager.Get.RequestProductList();

		GameManager.Get.RequestSocialData();
		GameManager.Get.SyncSocialData();
	}

	private void OnDestroy()
	{
        // Get is only touched when Exists reports an instance.
        if (ZalnoviaAnalytics.Exists)
        {
            ZalnoviaAnalytics.Get.ABTestDataReceived -= ApplyLatestABTestData;
        }

		// The singleton is cleared unconditionally, even if this instance was not the one
		// registered.
		g_instance = null;
	}

    private void ApplyLatestABTestData()
    {
        // Only SuperCop and InstaRam rewards are affected. Other reward types keep their inspector
        // quantities.
        for (int i = 0; i < m_dailyReward.Length; ++i)
        {
            if (m_dailyReward[i].m_eType == GameManager.EConsumableType.k_eSuperCop)
            {
                m_dailyReward[i].m_nQuantity = ZalnoviaAnalytics.GetABTestAttributeInt("Daily.SuperCopsRewarded", m_dailyReward[i].m_nQuantity);
            }
            else if (m_dailyReward[i].m_eType == GameManager.EConsumableType.k_eInstaRam)
            {
                m_dailyReward[i].m_nQuantity = ZalnoviaAnalytics.GetABTestAttributeInt("Daily.InstaRamsRewarded", m_dailyReward[i].m_nQuantity);
            }
        }

        m_nPlaysBeforeAds = ZalnoviaAnalytics.GetABTestAttributeInt("PlaysBeforeAds", m_nPlaysBeforeAds);
        m_nPlaysBeforeAdsReturn = ZalnoviaAnalytics.GetABTestAttributeInt("PlaysBeforeAdsReturn", m_nPlaysBeforeAdsReturn);
    }

	/// <summary>
	/// Each frame: start the music once, step the backdrop zoom, advance the animation frame, then
	/// update only the top screen.
	/// </summary>
	private void Update()
	{
		// Do one-time initialization stuff
		if (!m_soundsPlayedHack)
		{
            // Music waits while a next level is requested. The flag is set only once playback is
            // started, so the check repeats every frame until then.
            int? nextLevel = GameManager.Get.NextLevelRequested;
            if (!nextLevel.HasValue)
            {
				// Start music
				if (m_musicAudio != null)
				{
					m_musicAudio.Play();
				}

				m_soundsPlayedHack = true;
            }
		}

		UpdateBackdropFSM();
		
		// Calculate animation time
		float fFrameTime = 1.0f / m_animationFPS;
		// Accumulated time is converted into whole frame steps. At 30 FPS, a 0.1 s frame advances
		// three frames and carries over about 0.0001 s.
		m_animationTime += Time.deltaTime;
		while (m_animationTime > fFrameTime)
		{
			if (++m_currentAnimationFrame >= m_animationFrames.Length)
			{
				m_currentAnimationFrame = 0;
			}
			
			m_animationTime -= fFrameTime;
		}
		
		// Update the stack
		if (m_screenStack.Count > 0)
		{
			// Only the top screen is updated; screens beneath it are paused.
			GuiScreen topScreen = m_screenStack.Peek();
			topScreen.GuiUpdate();
		}
	}

	/// <summary>
	/// Only the zoom states change m_fBackdropZoom. In the other states the zoom stays at its last
	/// value, and the rect below is still rebuilt each frame.
	/// </summary>
	private void UpdateBackdropFSM()
	{
		// Update FSM
		switch (m_eBackdropState)
		{
		    case EBackdropState.k_eZoomIn:
			    // SmoothStep clamps its parameter to 0..1, so the zoom reaches exactly the max
			    // once the time passes 1. That makes the equality test reliable. With speed 0.05,
			    // each leg takes about 20 s.
			    m_fBackdropZoom = Mathf.SmoothStep(m_fBackdropZoomMin, m_fBackdropZoomMax, m_fBackdropZoomTime);
			    m_fBackdropZoomTime += m_fBackdropZoomSpeed * Time.deltaTime;
			    if (m_fBackdropZoom == m_fBackdropZoomMax)
			    {
			        ChangeBackdropState(EBackdropState.k_eZoomOut);
			    }
			    break;
		    case EBackdropState.k_eZoomOut:
			    m_fBackdropZoom = Mathf.SmoothStep(m_fBackdropZoomMax, m_fBackdropZoomMin, m_fBackdropZoomTime);
			    m_fBackdropZoomTime += m_fBackdropZoomSpeed * Time.deltaTime;
			    if (m_fBackdropZoom == m_fBackdropZoomMin)
			    {
			        ChangeBackdropState(EBackdropState.k_eZoomIn);
			    }
			    break;
		}
		
		// Calculate zoom
		int iHalfScreenWidth = Screen.width / 2;
		int iHalfScreenHeight = Screen.height / 2;
		// Centred rect scaled by the zoom, using integer halves. On 1024x768 at zoom 1.5: 512 -
		// 768 gives x = -256 with width 1536, and 384 - 576 gives y = -192 with height 1152.
		m_backdropRect.x = iHalfScreenWidth - (int)(iHalfScreenWidth * m_fBackdropZoom);
		m_backdropRect.y = iHalfScreenHeight - (int)(iHalfScreenHeight * m_fBackdropZoom);
		m_backdropRect.width = 2 * (int)(iHalfScreenWidth * m_fBackdropZoom);
		m_backdropRect.height = 2 * (int)(iHalfScreenHeight * m_fBackdropZoom);
	}

	/// <summary>
	/// Resets the zoom time only when entering k_eZoomIn or k_eZoomOut. Any other state is stored
	/// without touching the time.
	/// </summary>
	public void ChangeBackdropState(EBackdropState eNewBackdropState)
	{
		// Cleanup current state
		switch (m_eBackdropState)
		{
		case EBackdropState.k_eNone:
			break;
		case EBackdropState.k_eZoomIn:
			break;
		case EBackdropState.k_eZoomOut:
			break;
		}
		
		// Init new sate
		switch (eNewBackdropState)
		{
		case EBackdropState.k_eNone:
			break;
		case EBackdropState.k_eZoomIn:
			// Restarting at 0 makes each leg run the full SmoothStep curve from its start value.
			m_fBackdropZoomTime = 0;
			break;
		case EBackdropState.k_eZoomOut:
			m_fBackdropZoomTime = 0;
			break;
		}
		
		// Change state
		m_eBackdropState = eNewBackdropState;
	}

	private void OnGUI()
	{
        // Reads the singleton rather than this instance, and draws nothing while it is null.
        FrontEnd fEnd = FrontEnd.Get;
        if (fEnd != null)
        {
		    // When no GUIManager exists, only the first backdrop frame is drawn, tinted black,
		    // with no screens on top.
		    if (GUIManager.Get == null)
		    {
			    // GUIManager may already have been destroyed; draw a plain backdrop instead
			    if (fEnd != null && fEnd.m_animationFrames != null && fEnd.m_animationFrames.Length > 0)
			    {
				    Color oldColor = GUI.color;
				    GUI.color = Color.black;

				    GUI.DrawTexture(fEnd.m_backdropRect, (fEnd.m_animationFrames[0]));
				    GUI.color = oldColor;
			    }

			    return;
		    }

		    // Set the GUI skin
		    GUIManager.SetGUISkin();

		    // Draw the screen
		    if (m_screenStack.Count > 0)
		    {
			    // Drawn before the fade overlay, so the overlay covers the screen until the fade
			    // completes.
			    GuiScreen topScreen = m_screenStack.Peek();
			    topScreen.GuiDraw();
		    }

		    // Buffered backdrop
		    if ((fEnd.m_animationFrames != null && fEnd.m_animationFrames.Length > 0) && m_fFadeAlpha > 0.0f)
		    {
			    // Work out the colour
			    Color oldColor = GUI.color;
			    // Black tint whose alpha is the fade value. The first animation frame is drawn
			    // over the whole zoomed backdrop rect.
			    GUI.color = new Color(0.0f, 0.0f, 0.0f, m_fFadeAlpha);

			    GUI.DrawTexture(fEnd.m_backdropRect, fEnd.m_animationFrames[0]);

			    GUI.color = oldColor;
			    // Reduced on every OnGUI pass that draws the fade, not once per Update.
			    m_fFadeAlpha -= Time.deltaTime;
		    }
        }
	}

    /// <summary>
    /// True whenever any screen is on the stack, including when only the initial screen remains.
    /// </summary>
    public bool CanPopScreen
    {
        get
        {
            return m_screenStack.Count > 0;
        }
    }
	
	/// <summary>
	/// The controller is assigned before OnPushed runs, so the screen can already reach this
	/// FrontEnd inside that callback.
	/// </summary>
	public void PushScreen(GuiScreen screen)
	{
		screen.CurrentController = this;
		m_screenStack.Push(screen);
		screen.OnPushed();
	}

	/// <summary>
	/// Replaces the top screen. The stack must not be empty, because it pops first.
	/// </summary>
	public void ChangeScreen(GuiScreen screen)
	{
		PopScreen();
		PushScreen(screen);
	}

	/// <summary>
	/// The stack must be non-empty, since Stack.Pop throws on an empty stack. OnPopped runs while
	/// the screen still has its controller, and the controller is cleared afterwards.
	/// </summary>
	public void PopScreen()
	{
		GuiScreen poppedScreen = m_screenStack.Pop();
		poppedScreen.OnPopped();
		poppedScreen.CurrentController = null;
	}

	/// <summary>
	/// Does nothing without an initial screen. Screens removed by Clear receive no OnPopped call
	/// and keep their CurrentController.
	/// </summary>
	public void ClearScreens()
	{
		if (m_initialScreen != null)
		{
			m_screenStack.Clear();
			PushScreen(m_initialScreen);
		}
	}

    /// <summary>
    /// Peek throws on an empty stack, so check CanPopScreen first when the stack might be empty.
    /// </summary>
    public GuiScreen CurrentScreen
    {
        get
        {
            return m_screenStack.Peek();
        }
    }
}
