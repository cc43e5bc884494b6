/*
 * Builds and runs the in-game HUD on UIToolkit sprites and text: a fade overlay, pause and play
 * buttons, a six-digit clock, sliding bulletin plates, an intro headline banner, off-screen arrows
 * for targets and the nearest donut, pop-up countdown text, and consumable counters. Awake creates
 * the fonts and most sprites at a scale taken from a 4:3 width at the screen height. Start adds
 * the InstaRam counter and the arrow pools. Update advances the fade, returns early while the play
 * HUD is hidden or paused, and otherwise reads input, swaps clock plates and moves the arrows.
 * Other code drives it through the public clock, bulletin, pulse, transition, fade and SwitchSides
 * calls. Visibility is mostly toggled on objects made once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// MonoBehaviour that must share its GameObject with a PauseMenu component, which
/// OnPauseButtonPressed fetches. m_mainToolKit has to be assigned in the editor before Awake, since
/// every font and most sprites are created from it.
/// </summary>
public class IngameHUD : MonoBehaviour
{
    #region Constants
    /// <summary>
    /// Localised variants of this name come from ZalnoviaCore.LocaliseFontName.
    /// </summary>
    private const string k_sLocalisedAtlas = "LocalisedHUD";      //NOTE: Must be mirrored in "Assets/Scripts/Utils/MegaAtlasBuilder/AtlasBuilder.cs",

    private const int k_nTextDepth = 0;
    /// <summary>
    /// Depth given to the breaking-news and headline plates when Awake creates them.
    /// </summary>
    public const int k_nStaticHUDDepth = 17;
    
    /// <summary>
    /// Seconds for the arrow fade tweens and for the pause button and clock plate alpha fade-in in
    /// ShowPlayHud.
    /// </summary>
    private const float k_fHudFadeTime = 0.5f;

    /// <summary>
    /// Language sheet passed to ZalnoviaCore.Localise for the breaking-news caption.
    /// </summary>
    private const string k_sLanguageSheet = "InGame";

    /// <summary>
    /// Size of the guide arrow pool. Arrow i always follows target i from
    /// LevelManager.GetAllTargets, so any target past the sixteenth gets no arrow.
    /// </summary>
    private const int k_nMaxGuideArrows = 16;
    /// <summary>
    /// Arrow scale runs from 1 at or below m_fArrowMinDistance down to 0.25 at m_fArrowMaxDistance,
    /// linearly in between.
    /// </summary>
    private const float k_fArrowMaxScale = 1f;
    private const float k_fArrowMinScale = 0.25f;

    private const UIxAnchor k_pauseButtonXAnchor = UIxAnchor.kLeft;
    private const UIyAnchor k_pauseButtonYAnchor = UIyAnchor.kTop;
    /// <summary>
    /// Pause button position as screen fractions from the top-left anchor. Awake multiplies the X
    /// fraction by m_fHUDAspectXCorrectionScale, so it is measured across a 4:3 area rather than
    /// the full screen width.
    /// </summary>
    private const float k_fPauseButtonXPos = 0.05f;
    private const float k_fPauseButtonYPos = 0.058f;
    private const float k_fPauseButtonAlpha = 1.0f;
    private const float k_fPauseButtonScale = 1f;
    /// <summary>
    /// This value is negative, so the play button shrinks as it bounces: its scale is 1 + bounce *
    /// -0.1.
    /// </summary>
    private const float k_fPauseBounceScale = -0.1f;
    /// <summary>
    /// Width passed to GUIManager.CreateRectAspect when Awake builds the pause tap rect.
    /// </summary>
    private const float k_fPauseButtonSelectW = 0.12f;

    private const float k_fBulletinXOffset = 0.24f;
    private const float k_fBulletinYOffset = 0.185f;
    private const float k_fBulletinTextXOffset = 0.03f;
    private const float k_fBulletinTextYOffset = -0.01f;
    /// <summary>
    /// Capacity of the bulletin pool. IDs are never released, so once 32 exist CreateBulletinTextID
    /// returns -1.
    /// </summary>
    private const int k_nMaxBulletinTextInstances = 32;
    /// <summary>
    /// A shown bulletin stays for 3 s before Update swipes it out. An unforced new bulletin within
    /// 0.6 s of the last one is ignored, and each slide takes 0.5 s.
    /// </summary>
    private const float k_fBulletinTime = 3.0f;
    private const float k_fBulletinMinInterval = 0.6f;
    private const float k_fBulletinSlideTime = 0.5f;

    private const float k_fHeadlineXPos = 0.1f;
    private const float k_fHeadlineYPos = 0.6f;
    private const float k_fHeadlineSlideTime = 0.5f;

    private const float k_fMissionXOffset = 0f;
    private const float k_fMissionYOffset = 0f;

    private const float k_fBreakingXOffset = 0f;
    private const float k_fBreakingYOffset = 0.125f;
    private const float k_fBreakingTextXOffset = 0.027f;
    private const float k_fBreakingTextYOffset = -0.004f;
    /// <summary>
    /// Multiplier on the global HUD scale, 26/36 ≈ 0.72. The location and countdown text scales
    /// below are ratios of the same kind.
    /// </summary>
    private const float k_fBreakingTextScale = 26f / 36.0f;

    private const float k_fHeadlineBarXOffset = 0.094f;
    private const float k_fHeadlineBarYOffset = 0f;
    private const float k_fHeadlineTextXOffset = 0.027f;
    private const float k_fHeadlineTextYOffset = -0.004f;
    private const float k_fLocationTextXOffset = 0.047f;
    private const float k_fLocationTextYOffset = 0.042f;
    private const float k_fLocationTextScale = 18f / 28f;

    private const float k_fSuperCopCountXOffset = 0.175f;
    private const float k_fSuperCopCountYOffset = 0.09f;
    private const float k_fSuperCopCountIPadYOffset = 0.325f;

    private const float k_fInstaRamCountXOffset = 0.29f;
    private const float k_fInstaRamCountYOffset = 0.855f;
    private const float k_fInstaRamCountIPadYOffset = 0.1f;

    private const float k_fInstaRamCounterBackXPos = 0.34f;
    private const float k_fInstaRamCounterBackLeftXPos = 0.1f;
    private const float k_fInstaRamCounterBackYPos = 0.85f;
    private const float k_fInstaRamCounterBackIPadYPos = 0.095f;

    /// <summary>
    /// Pool sizes for CreateCountdownTextID (7) and CreateCentralTextID (1). Each ID indexes a
    /// pre-made text instance that the Pulse methods reuse for every pulse.
    /// </summary>
    private const int k_nMaxCountdownTextInstances = 7;
    private const int k_nMaxCentralTextInstances = 1;
    private const float k_fCountdownTextScale = 28f / 36.0f;
    
    private const UIxAnchor k_clockBarXAnchor = UIxAnchor.kLeft;
    private const UIyAnchor k_clockBarYAnchor = UIyAnchor.kTop;
    private const float k_fClockBarXPos = 0.1125f;
    private const float k_fClockBarYPos = 0.0625f;
    /// <summary>
    /// Digit row offsets as fractions of the clock plate width and height, used by CreateClock and
    /// PositionClock. The spacing is negative and is negated there to give a positive gap.
    /// </summary>
    private const float k_fClockDigitX = -0.375f;
    private const float k_fClockDigitY = 0.54f;
    private const float k_fClockDigitSpacing = -0.01f;
    /// <summary>
    /// Seconds each clear-to-opaque tween of the urgent clock plate takes in pulseClockTimer.
    /// </summary>
    private const float k_fPulseInterval = 0.8f;

    /// <summary>
    /// Pop-up text animation: over 1 s the text scales from 1 to 3, fades from opaque to clear and
    /// rises by up to 64 pixels.
    /// </summary>
    private const float k_fAnimTime = 1.0f;
    private const float k_fMaxScale = 3.0f;
    private const float k_fYPosOffset = 64.0f;

    private const string k_sPauseImg = "HudPauseSilver.png";
    private const string k_sHealthBackImg = "HudHealthBackground.png";
    private const string k_sPlayImg = "GuiBtnResumePlay.png";

    private const string k_sRamCoolBaseChargeImg = "HudRamChargingPlate.png";
    private const string k_sRamCoolBaseImg = "HudRamChargedPlate.png";
    private const string k_sRamCoolBarImg = "HudRamChargeBar.png";      //May not be necessary

    private const string k_sBulletinBadBaseImg = "HudBulletinPlateBad.png";
    private const string k_sBulletinGoodBaseImg = "HudBulletinPlateGood.png";
    
    private const string k_sHeadlineBaseImg = "HudHeadlinePlate.png";
    private const string k_sBreakingBaseImg = "HudBreakingPlate.png";

    private const string k_sClockBaseImg = "HudClockPlate.png";
    private const string k_sClockPausedBaseImg = "HudClockPlatePaused.png";
    private const string k_sClockUrgentBaseImg = "HudClockPlateUrgent.png";
    private const string k_sClockSlowBaseImg = "HudClockPlateSlow.png";

    private const string k_sClockBaseLeftImg = "HudClockPlateLeft.png";
    private const string k_sClockPausedBaseLeftImg = "HudClockPlatePausedLeft.png";
    private const string k_sClockUrgentBaseLeftImg = "HudClockPlateUrgentLeft.png";
    private const string k_sClockSlowBaseLeftImg = "HudClockPlateSlowLeft.png";

    private const string k_sRadarArrowImg = "HudArrowRadar.png";
    private const string k_sDonutArrowImg = "HudArrowDonut.png";

    private const string k_sLogoImg = "HudZalnoviaLogo.png";

    private const string k_sSuperCopCounterImg = "HudSuperCopCounterPlate.png";
    private const string k_sSuperCopCounterLeftImg = "HudSuperCopCounterPlateLeft.png";
    private const string k_sRamCounterImg = "HudInstaramCounter.png";

    private const UIxAnchor k_healthBarXAnchor = UIxAnchor.kLeft;
    private const UIyAnchor k_healthBarYAnchor = UIyAnchor.kTop;
    private const float k_fHealthBarPositionX = 0.01f;
    private const float k_fHealthBarPositionY = 0.1f;
    private const float k_fHealthBarOffsetX = 0.25f;
    private const float k_fHealthBarOffsetY = 0.75f;

    private const float k_fTargetOffsetY = 0.15f;

    private const float k_fBackAlpha = 0.75f;
    private const float k_fBarAlpha = 1.0f;

    private const UIxAnchor k_superCopButtonXAnchor = UIxAnchor.kRight;
    private const UIyAnchor k_superCopButtonYAnchor = UIyAnchor.kTop;
    private const float k_fSuperCopButtonXPos = 0.15f;
    private const float k_fSuperCopButtonYPos = 0.05f;
    private const float k_fSuperCopButtonIPadYPos = 0.275f;
    private const float k_fSuperCopButtonSelectW = 0.12f;

    private const string k_sSuperCopButtonImg = "HudSuperCopPlate.png";
    private const string k_sSuperCopOnButtonImg = "HudSuperCopPlateOn.png";
    
    /// <summary>
    /// Seconds after a successful super cop during which AttemptSuperCop refuses another use and
    /// ProcessingSuperCop reports true.
    /// </summary>
    private const float k_fCoolDownSuperCopTime = 1f;

    private const float k_fSuperCopCounterBackXPos = 0.075f;
    private const float k_fSuperCopCounterBackLeftXPos = 0.075f;
    private const float k_fSuperCopCounterBackYPos = 0.075f;
    private const float k_fSuperCopCounterBackIPadYPos = 0.3f;

    private const float k_fBounceScale = 1f;
    /// <summary>
    /// Super cop button bounce, scale = 1 + bounce * -0.1, so a bounce of 1 gives 0.9.
    /// </summary>
    private const float k_fMaxBounceScale = -0.1f;
    #endregion

    
    #region Member Variables
    /// <summary>
    /// Pairs a pooled arrow sprite with whether its fade-in has been started. This differs from the
    /// sprite's hidden flag because a fade-out leaves the sprite unhidden until its alpha reaches
    /// zero.
    /// </summary>
    private class HUDGuideArrow
    {
        public UISprite m_uiSpriteArrow;
        public bool m_bIsShowing;
    }

    /// <summary>
    /// One clock position: ten pre-built text instances for 0 to 9, and the index of the one
    /// currently shown. Any value outside 0 to 9 means no instance is shown.
    /// </summary>
    private class HUDClockDigit
    {
        public UITextInstance[] m_textValues;
        public int m_nCurrentValue;
    }

    public UIToolkit m_mainToolKit;      // apply toolkit in editor

    /// <summary>
    /// Inspector distances for arrow scaling. They must differ, because their difference is the
    /// divisor in the scale calculation.
    /// </summary>
    public float m_fArrowMinDistance = 50f;
    public float m_fArrowMaxDistance = 200f;

    /// <summary>
    /// Set in Awake: the 4:3 ratio, the width a 4:3 area has at the screen height, that width over
    /// the real width, and the sprite scale that maps a 960-wide layout onto it.
    /// </summary>
    private float m_fHUDAspectRatio = 1f;
    private float m_fHUDAspectWidth = 1f;
    private float m_fHUDAspectXCorrectionScale = 1f;
    private float m_fGlobalHUDScale = 1f;

    /// <summary>
    /// Static, so the global names below are localised once per process. Later HUD instances reuse
    /// the already localised strings instead of localising them twice.
    /// </summary>
    private static bool g_bLocalisedGlobals = false;                   // Loaded from first instance, where appropriate
    /// <summary>
    /// Toolkit for the head and body fonts and the localised atlas. It falls back to m_mainToolKit
    /// when the scene holds no other toolkit.
    /// </summary>
    private UIToolkit m_localisedToolKit;

    private static string g_sBreakingText = "BREAKING_NEWS";

    // Fonts
    private static string g_sMegaFontName = "HudArialBlackI78";
    private static string g_sCounterFontName = "Hud7HelvBI";
    private static string g_sSuperCopFontName = "Hud6HelvB";
    private static string g_sClockFontName = "Hud8HelvBEx";
    private static string g_sClockMilFontName = "Hud9HelvBEx";
    private static string g_sHeadFontName = "HUDI_36";                       // localised in Awake
    private static string g_sBodyFontName = "HUDR_28";                       // localised in Awake
    /// <summary>
    /// Passed to UIText with the 2x head and body font names when the UI is HD.
    /// </summary>
    private static bool g_bFontNameAlreadyHD = true;
    private static string g_sHeadFontName2x = "HUDI_72";
    private static string g_sBodyFontName2x = "HUDR_56";

    private UIText m_headText;
    private UIText m_bodyText;              //For headline body, location, & countdown text
    private UIText m_megaText;
    private UIText m_counterText;
    private UIText m_superCopText;
    private UIText m_clockText;
    private UIText m_clockMilText;

    /// <summary>
    /// Size of one "9" glyph at the HUD scale. It serves as the per-digit width when counters shift
    /// for extra digits or the countdown is centred.
    /// </summary>
    private Vector2 m_vSuperCopCharSize;
    private Vector2 m_vCounterCharSize;

    /// <summary>
    /// Full-screen overlay whose alpha carries every fade. During a fade its RGB is rebuilt from
    /// m_blackoutColor each frame.
    /// </summary>
    private UISprite m_fullScreenBlackout;
    private Color m_blackoutColor = Color.black;

    /// <summary>
    /// FadeIn and the FadeOut calls each clear the other flag, so at most one of these is true.
    /// </summary>
    private bool m_bDoFadeIn = false;
    private bool m_bDoFadeOut = false;
    /// <summary>
    /// Alpha change per second for the current fade. At 1 a full fade takes one second; Flash uses
    /// 2.
    /// </summary>
    private float m_fFadeOutSpeed = 1f;

    private UIButton m_pauseButton;
    private UIButton m_playButton;
    /// <summary>
    /// Tap area in bottom-left-origin screen coordinates. Update tests it against
    /// Input.mousePosition, and IsOnPauseButton checks positions against it.
    /// </summary>
    private Rect m_pauseSelectRect;

    private UISprite m_bulletinBadBack;
    private UISprite m_bulletinGoodBack;
    private UITextInstance[] m_bulletinTextInstances;
    private int m_nNumBulletinTextInstances = 0;
    /// <summary>
    /// -1 means empty. Current is the bulletin on screen; prev is the one sliding out.
    /// </summary>
    private int m_nCurrentBulletinTextIndex = -1;
    private int m_nPrevBulletinTextIndex = -1;
    private bool m_bIsCurrentBulletinGood;
    /// <summary>
    /// Time.time after which Update swipes out the current bulletin.
    /// </summary>
    private float m_fBulletinTimer;
    /// <summary>
    /// Time.time before which unforced ShowBulletinTextID calls are ignored. Once it has passed,
    /// Update also hides the outgoing bulletin.
    /// </summary>
    private float m_fNextBulletinTimer;

    private UISprite m_bulletinPrevBadBack;
    private UISprite m_bulletinPrevGoodBack;
    /// <summary>
    /// Plate positions on screen and one screen width to the left or right. The y is negated for
    /// sprite space, and the Text variants add the text offset to the same points.
    /// </summary>
    private Vector3 m_vBulletinOffScreenLeftPos;
    private Vector3 m_vBulletinOffScreenRightPos;
    private Vector3 m_vBulletinOnScreenPos;
    private Vector3 m_vBulletinTextOffScreenLeftPos;
    private Vector3 m_vBulletinTextOffScreenRightPos;
    private Vector3 m_vBulletinTextOnScreenPos;

    private HUDGuideArrow[] m_guideArrows;
    private HUDGuideArrow m_donutArrow;

    private UISprite m_breakingBackground;
    private UISprite m_headlineBackground;
    private UITextInstance m_missionText;
    private UITextInstance m_breakingText;
    private UITextInstance m_headlineText;
    private UITextInstance m_locationText;
    /// <summary>
    /// True between HeadlineTransitionIn and HeadlineTransitionOut. While it is false, Update hides
    /// the banner once it has moved off screen.
    /// </summary>
    private bool m_bIsShowHeadline;

    private int m_nNumCountdownTextInstances = 0;
    private UITextInstance[] m_countdownTextInstances;
    private int m_nNumCentralTextInstances = 0;
    private UITextInstance[] m_centralTextInstances;

    private UISprite m_clockBack;
    private UISprite m_clockBackUrgent;
    private UISprite m_clockBackPaused;
    private UISprite m_clockBackSlow;
    private HUDClockDigit[] m_clockDigits;
    private UITextInstance m_clockColon1;
    private UITextInstance m_clockColon2;
    /// <summary>
    /// Set by HideClock and ShowClock. While true, SetClockDigit still records new values but shows
    /// nothing.
    /// </summary>
    private bool m_bIsClockHidden;
    /// <summary>
    /// Seconds value from the last SetClockTime call that played a tick; only its whole-second part
    /// is compared.
    /// </summary>
    private float m_fLastClockTickTime;
    /// <summary>
    /// The Is flag means a pulse is running; the Want flag is the request from
    /// Start/StopClockTimerCritical. Update reconciles the two, so the pulse coroutine is always
    /// started from the frame loop.
    /// </summary>
    private bool m_bIsClockTimerCritical;
    private bool m_bWantClockTimerCritical;

    private Color m_clockColor = new Color(0f, 0f, 0f, 1f);
    /// <summary>
    /// Urgent plate colours: white fully clear and white fully opaque. The pulse tweens from the
    /// first to the second.
    /// </summary>
    private Color m_pulseColourOff = new Color(1f, 1f, 1f, 0f);
    private Color m_pulseColourOn = new Color(1f, 1f, 1f, 1f);

    private bool m_displayStunner = false;
    private UITextInstance m_stunnerTextInstance;
    private UITextInstance m_instaRamTextInstance;
    private UITextInstance m_superCopTextInstance;
    private UITextInstance m_superCopCountDownTextInstance;
    
    private UIButton m_superCopButton;
    private Rect m_superCopSelectRect;

    /// <summary>
    /// Time.time at which the super cop cooldown ends. The initial 0 means no cooldown is running.
    /// </summary>
    private float m_fCoolDownSuperCopTimer = 0;

    /// <summary>
    /// Set from outside. While true and the play HUD is active, Update bounces the super cop button
    /// scale.
    /// </summary>
    public bool m_bSuperCopBounce = false;
    
    /// <summary>
    /// Time.time at which a pending Flash fades back in, or null when none is pending. The fade-in
    /// completing clears it.
    /// </summary>
    private float? m_fFlashTimer = null;

    private UISprite m_superCopCounterBack;
    private UISprite m_superCopCounterLeftBack;

    private UISprite m_instaRamBack;

    /// <summary>
    /// Set on the frame Escape or Menu is released, and consumed by Update on a later frame to open
    /// the pause menu.
    /// </summary>
    private bool m_bPause = false;
    #endregion

    #region Properties
    /// <summary>
    /// Tells us whether or not we are charging a supercop or god
    /// </summary>
    public bool ProcessingSuperCop
    {
        // True for k_fCoolDownSuperCopTime seconds after AttemptSuperCop succeeds.
        get { return Time.time < m_fCoolDownSuperCopTimer; }
    }

    public float GlobalHUDScale
    {
        get { return m_fGlobalHUDScale; }
    }

    public float HUDAspectXCorrectionScale
    {
        get { return m_fHUDAspectXCorrectionScale; }
    }
    public bool DisplayStunner
    {
        get { return m_displayStunner; }
    }
    #endregion


    #region Init
    /// <summary>
    /// Order matters here. Global names are localised before fonts are built from them. The atlas
    /// name is changed before its texture loads. The HUD scale exists before any sprite uses it.
    /// The clock plate exists before CreateClock reads its size, and the mission text exists before
    /// its height places the breaking plate.
    /// </summary>
    void Awake()
    {
        // --- Global Initialization ---
        if (!g_bLocalisedGlobals)
        {
            // Do localisation on global resource names
            g_sBreakingText = ZalnoviaCore.Localise(g_sBreakingText, k_sLanguageSheet);
            g_sHeadFontName = ZalnoviaCore.LocaliseFontName(g_sHeadFontName);
            g_sBodyFontName = ZalnoviaCore.LocaliseFontName(g_sBodyFontName);
            g_sHeadFontName2x = ZalnoviaCore.LocaliseFontName(g_sHeadFontName2x);
            g_sBodyFontName2x = ZalnoviaCore.LocaliseFontName(g_sBodyFontName2x);

            g_bLocalisedGlobals = true;
        }

        // Makes the main toolkit the one UI.firstToolkit returns. Later steps here read texture
        // info and add counter sprites through UI.firstToolkit.
        UI.firstToolkit = m_mainToolKit;

        // Find localised toolkit
        m_localisedToolKit = m_mainToolKit;

        // Any toolkit other than the main one becomes the localised toolkit. If several exist, the
        // last one returned wins.
        foreach (UIToolkit t in Object.FindObjectsOfType(typeof(UIToolkit)))
        {
            if (t != m_mainToolKit)
            {
                m_localisedToolKit = t;
            }
        }

        //Change dynamic atlas name before atlas load
        //NOTE: Do not localise sprites atlas with character art contained (e.g. radial menu gem icons)
        if (m_localisedToolKit != null)
        {
            m_localisedToolKit.texturePackerConfigName = ZalnoviaCore.LocaliseFontName(k_sLocalisedAtlas);
            m_localisedToolKit.loadTextureAndPrepareForUse();
        }

        // Calculate Aspect Ratio
        m_fHUDAspectRatio = 340.0f / 255.0f;
        // Worked example at 1136x640: the 4:3 width is 640 * 1.333 = 853.3, the X correction is
        // 853.3 / 1136 ≈ 0.75, and the global scale is 853.3 / 960 ≈ 0.89, halved to about 0.44 in
        // HD.
        m_fHUDAspectWidth = Screen.height * m_fHUDAspectRatio;
        m_fHUDAspectXCorrectionScale = m_fHUDAspectWidth / Screen.width;
        m_fGlobalHUDScale = (m_fHUDAspectWidth / 960.0f);
        if (UI.instance.isHD)
        {
            m_fGlobalHUDScale *= 0.5f; //Scale down HD textures
        }

        // --- Create Fonts ---
        m_megaText = new UIText(m_mainToolKit, g_sMegaFontName, g_sMegaFontName + ".png");
        m_counterText = new UIText(m_mainToolKit, g_sCounterFontName, g_sCounterFontName + ".png");
        m_superCopText = new UIText(m_mainToolKit, g_sSuperCopFontName, g_sSuperCopFontName + ".png");
        m_clockText = new UIText(m_mainToolKit, g_sClockFontName, g_sClockFontName + ".png");
        m_clockMilText = new UIText(m_mainToolKit, g_sClockMilFontName, g_sClockMilFontName + ".png");

        if (UI.instance.isHD) 
        {
            m_headText = new UIText(m_localisedToolKit, g_sHeadFontName2x, g_sHeadFontName2x + ".png", g_bFontNameAlreadyHD);
            m_bodyText = new UIText(m_localisedToolKit, g_sBodyFontName2x, g_sBodyFontName2x + ".png", g_bFontNameAlreadyHD);
        } 
        else
        {
            m_headText = new UIText(m_localisedToolKit, g_sHeadFontName, g_sHeadFontName + ".png");
            m_bodyText = new UIText(m_localisedToolKit, g_sBodyFontName, g_sBodyFontName + ".png");
        }

        // Measured once here, because PositionSuperCopCounter, PositionInstaRamCounter and
        // PositionSuperCopCountDown use these widths on every reposition.
        m_vSuperCopCharSize = m_superCopText.sizeForText("9", m_fGlobalHUDScale);
        m_vCounterCharSize = m_counterText.sizeForText("9", m_fGlobalHUDScale);

        // --- General Control Initialization ---
        // Fade to black, set the size to make sure we fill the screen
        m_fullScreenBlackout = m_mainToolKit.addSprite(k_sClockBaseImg, Screen.width / 2, Screen.height / 2, m_fGlobalHUDScale, 27, true);
        m_fullScreenBlackout.color = Color.black;
        m_fullScreenBlackout.localScale = new Vector3(20, 20, 20);
        if (GameManager.Get.IsSoundOn)
        {
            AudioListener.volume = 0f;
        }

        // Pause Button
        m_pauseButton = UIButton.create(m_mainToolKit, k_sPauseImg, k_sPauseImg,
                                        (int)(UIRelative.xPercentFrom(k_pauseButtonXAnchor, k_fPauseButtonXPos * m_fHUDAspectXCorrectionScale)),
                                        (int)(UIRelative.yPercentFrom(k_pauseButtonYAnchor, k_fPauseButtonYPos)), m_fGlobalHUDScale, 23);
        m_pauseButton.color = new Color(1f, 1f, 1f, k_fPauseButtonAlpha);
        m_pauseButton.centerize();

        // Play Button
        m_playButton = UIButton.create(m_mainToolKit, k_sPlayImg, k_sPlayImg,
                                       (int)(UIRelative.xPercentFrom(k_pauseButtonXAnchor, k_fPauseButtonXPos * m_fHUDAspectXCorrectionScale)),
                                       (int)(UIRelative.yPercentFrom(k_pauseButtonYAnchor, k_fPauseButtonYPos)), m_fGlobalHUDScale, 23);
        m_playButton.color = new Color(1f, 1f, 1f, k_fPauseButtonAlpha);
        m_playButton.centerize();
        // Shares the pause button's position and starts hidden. Update only bounces and pulses it
        // while it is visible.
        m_playButton.hidden = true;
        // Rect centred on the button. Sprite y is negative below the top edge, so Screen.height +
        // y converts it to the bottom-left origin used by Input.mousePosition and Touch.position.
        m_pauseSelectRect = GUIManager.CreateRectAspect(0f, 0f, k_fPauseButtonSelectW, 1.0f);
        m_pauseSelectRect.x = m_pauseButton.position.x - m_pauseSelectRect.width * 0.5f;
        m_pauseSelectRect.y = Screen.height + m_pauseButton.position.y - m_pauseSelectRect.height * 0.5f;

        // Clock Timer
        int nClockWidgetX = (int)(UIRelative.xPercentFrom(k_clockBarXAnchor, k_fClockBarXPos * m_fHUDAspectXCorrectionScale));
        int nClockWidgetY = (int)(UIRelative.yPercentFrom(k_clockBarYAnchor, k_fClockBarYPos));

        // Four plates stacked at one point with depths 22 down to 19: base; urgent (unhidden but
        // fully clear until pulsed); slow-motion; and paused, the last two hidden.
        m_clockBack = m_mainToolKit.addSprite(k_sClockBaseImg, nClockWidgetX, nClockWidgetY, m_fGlobalHUDScale, 22);
        m_clockBack.centerize();
        m_clockBackUrgent = m_mainToolKit.addSprite(k_sClockUrgentBaseImg, nClockWidgetX, nClockWidgetY, m_fGlobalHUDScale, 21);
        m_clockBackUrgent.centerize();
        m_clockBackUrgent.color = m_pulseColourOff;
        m_clockBackSlow = m_mainToolKit.addSprite(k_sClockSlowBaseImg, nClockWidgetX, nClockWidgetY, m_fGlobalHUDScale, 20);
        m_clockBackSlow.centerize();
        m_clockBackSlow.hidden = true;
        m_clockBackPaused = m_mainToolKit.addSprite(k_sClockPausedBaseImg, nClockWidgetX, nClockWidgetY, m_fGlobalHUDScale, 19);
        m_clockBackPaused.centerize();
        m_clockBackPaused.hidden = true;

        // Needs m_clockBack to exist, because the digit row is laid out from the plate's width and
        // height.
        CreateClock(nClockWidgetX, nClockWidgetY, m_clockBack.width, m_clockBack.height);

        m_bIsClockTimerCritical = false;
        m_bWantClockTimerCritical = false;

        // Bulletin Board
        int nBulletinX = (int)(UIRelative.xPercentFrom(UIxAnchor.kLeft, k_fBulletinXOffset));
        int nBulletinY = (int)(UIRelative.yPercentFrom(UIyAnchor.kTop, k_fBulletinYOffset));
        m_bulletinBadBack = m_mainToolKit.addSprite(k_sBulletinBadBaseImg, nBulletinX, nBulletinY, m_fGlobalHUDScale, (int)StackingOrder.BULLETIN);
        m_bulletinGoodBack = m_mainToolKit.addSprite(k_sBulletinGoodBaseImg, nBulletinX, nBulletinY, m_fGlobalHUDScale, (int)StackingOrder.BULLETIN);
        m_bulletinBadBack.hidden = true;
        m_bulletinGoodBack.hidden = true;

        // A second plate pair for the outgoing bulletin, so the old plate can slide out while the
        // new one slides in.
        m_bulletinPrevBadBack = m_mainToolKit.addSprite(k_sBulletinBadBaseImg, nBulletinX, nBulletinY, m_fGlobalHUDScale, (int)StackingOrder.BULLETIN);
        m_bulletinPrevGoodBack = m_mainToolKit.addSprite(k_sBulletinGoodBaseImg, nBulletinX, nBulletinY, m_fGlobalHUDScale, (int)StackingOrder.BULLETIN);
        m_bulletinPrevBadBack.hidden = true;
        m_bulletinPrevGoodBack.hidden = true;

        // Sprite positions here use negated y, the same convention the headline code follows when
        // it reads -position.y. The off-screen points are exactly one screen width left or right
        // of the on-screen point.
        m_vBulletinOffScreenLeftPos = new Vector3(nBulletinX - Screen.width, -nBulletinY, (int)(StackingOrder.BULLETIN));
        m_vBulletinOffScreenRightPos = new Vector3(nBulletinX + Screen.width, -nBulletinY, (int)(StackingOrder.BULLETIN));
        m_vBulletinOnScreenPos = new Vector3(nBulletinX, -nBulletinY, (int)(StackingOrder.BULLETIN));

        // Each text position is its plate position plus this offset, so plate and text travel the
        // same distance in every slide.
        Vector3 vBulletinTextOffset = new Vector3(UIRelative.xPercentFrom(UIxAnchor.kLeft, k_fBulletinTextXOffset),
                                                  UIRelative.yPercentFrom(UIyAnchor.kTop, k_fBulletinTextYOffset),
                                                  -(int)(StackingOrder.HEADLINE));
        m_vBulletinTextOffScreenLeftPos = m_vBulletinOffScreenLeftPos + vBulletinTextOffset;
        m_vBulletinTextOffScreenRightPos = m_vBulletinOffScreenRightPos + vBulletinTextOffset;
        m_vBulletinTextOnScreenPos = m_vBulletinOnScreenPos + vBulletinTextOffset;

        // Headlines & Missions
        // Start off-screen
        int nHeadlineBarSX = (int)(UIRelative.xPercentFrom(UIxAnchor.kLeft, k_fHeadlineXPos)) + Screen.width;
        int nHeadlineBarSY = (int)(UIRelative.yPercentFrom(UIyAnchor.kTop, k_fHeadlineYPos));

        // Mission Text
        {
            int nMissionSX = nHeadlineBarSX + (int)(k_fMissionXOffset * Screen.width);
            int nMissionSY = nHeadlineBarSY + (int)(k_fMissionYOffset * Screen.height);

            // Bonus levels are numbered from 1 starting at FirstBonusLevelIndex. For example,
            // index 12 with the first bonus at 10 shows "3"; a normal index 4 shows "5".
            int nLevelIndex = GameManager.Get.IsBonusLevel(GameManager.Get.CurrentLevelIndex) ? 
                GameManager.Get.CurrentLevelIndex - GameManager.Get.FirstBonusLevelIndex + 1 : GameManager.Get.CurrentLevelIndex + 1;
            string sMissionTxt = nLevelIndex.ToString();
        
            m_missionText = m_megaText.addTextInstance(sMissionTxt, nMissionSX, nMissionSY, m_fGlobalHUDScale);
            m_missionText.hideText();
        }

        // Breaking News Text
        UITextureInfo breakingNewsInfo = UI.firstToolkit.textureInfoForFilename(k_sBreakingBaseImg);
        int nBreakingSX = nHeadlineBarSX + (int)(k_fBreakingXOffset * Screen.width);
        // Places the breaking plate below the mission number. Its y adds the mission text height
        // and the breaking plate's own frame height at the HUD scale.
        int nBreakingSY = nHeadlineBarSY + (int)(k_fMissionYOffset * Screen.height) + (int)m_missionText.getSize().y + (int)(breakingNewsInfo.frame.height * m_fGlobalHUDScale);
        m_breakingBackground = m_mainToolKit.addSprite(k_sBreakingBaseImg, nBreakingSX, nBreakingSY, m_fGlobalHUDScale, k_nStaticHUDDepth);
        int nBreakingTextX = nBreakingSX + (int)(k_fBreakingTextXOffset * Screen.width);
        int nBreakingTextY = nBreakingSY + (int)(k_fBreakingTextYOffset * Screen.height);
        m_breakingText = m_headText.addTextInstance(g_sBreakingText, nBreakingTextX, nBreakingTextY, (m_fGlobalHUDScale * k_fBreakingTextScale));
        m_breakingText.hideText();

        // Headline Text
        int nHeadlineBarX = nHeadlineBarSX + (int)(k_fHeadlineBarXOffset * Screen.width);
        // The headline plate sits directly under the breaking plate, using the breaking plate's
        // created height.
        int nHeadlineBarY = nBreakingSY + (int)(m_breakingBackground.height) + (int)(k_fHeadlineBarYOffset * Screen.height);
        m_headlineBackground = m_mainToolKit.addSprite(k_sHeadlineBaseImg, nHeadlineBarX, nHeadlineBarY, m_fGlobalHUDScale, k_nStaticHUDDepth);
        int nHeadlineTextX = nHeadlineBarX + (int)(k_fHeadlineTextXOffset * Screen.width);
        int nHeadlineTextY = nHeadlineBarY + (int)(k_fHeadlineTextYOffset * Screen.height);
        var sCurrentHeadline = GameManager.Get.GetLevelHeadline(GameManager.Get.CurrentLevelIndex);
        // A null headline from GameManager becomes an empty string; the location text below gets
        // the same treatment.
        m_headlineText = m_bodyText.addTextInstance(sCurrentHeadline ?? string.Empty, nHeadlineTextX, nHeadlineTextY, m_fGlobalHUDScale, 0, Color.black);
        m_headlineText.hideText();

        // Location text in headline bar
        {
            int nLocationTextX = nHeadlineBarX + (int)(k_fLocationTextXOffset * Screen.width);
            int nLocationTextY = nHeadlineBarY + (int)(k_fLocationTextYOffset * Screen.height);
            var sLocationText = GameManager.Get.GetLevelLocation(GameManager.Get.CurrentLevelIndex);
            m_locationText = m_bodyText.addTextInstance(sLocationText ?? string.Empty,
                                                        nLocationTextX, nLocationTextY, m_fGlobalHUDScale * k_fLocationTextScale, 0, Color.black);
            m_locationText.hideText();
        }

        // Countdown and Central text
        m_bulletinTextInstances = new UITextInstance[k_nMaxBulletinTextInstances];
        m_countdownTextInstances = new UITextInstance[k_nMaxCountdownTextInstances];
        m_centralTextInstances = new UITextInstance[k_nMaxCentralTextInstances];

        // Super Cops
        {
            UITextureInfo scCounterInfo = UI.firstToolkit.textureInfoForFilename(k_sSuperCopCounterImg);
            // The plate x is an aspect-corrected fraction from the right edge, also given the
            // frame width at the HUD scale. The left-handed plate's x uses the uncorrected
            // fraction.
            int nSuperCopBackX = (int)(UIRelative.xPercentFrom(UIxAnchor.kRight, k_fSuperCopCounterBackXPos * m_fHUDAspectXCorrectionScale,
                                                               scCounterInfo.frame.width * m_fGlobalHUDScale));
            int nSuperCopBackLeftX = (int)(UIRelative.xPercentFrom(UIxAnchor.kRight, k_fSuperCopCounterBackLeftXPos,
                                                                   scCounterInfo.frame.width * m_fGlobalHUDScale));
            int nSuperCopBackY = (int)(UIRelative.yPercentFrom(UIyAnchor.kTop, k_fSuperCopCounterBackYPos));
            m_superCopCounterBack = UI.firstToolkit.addSprite(k_sSuperCopCounterImg, nSuperCopBackX, nSuperCopBackY, m_fGlobalHUDScale, 24);
            m_superCopCounterBack.centerize();
            m_superCopCounterLeftBack = UI.firstToolkit.addSprite(k_sSuperCopCounterLeftImg, nSuperCopBackLeftX, nSuperCopBackY, m_fGlobalHUDScale, 24);
            m_superCopCounterLeftBack.centerize();

            m_superCopCounterBack.hidden = true;
            m_superCopCounterLeftBack.hidden = true;

            int nSuperCopButtonX = (int)(UIRelative.xPercentFrom(k_superCopButtonXAnchor, k_fSuperCopButtonXPos * m_fHUDAspectXCorrectionScale));
            int nSuperCopButtonY = (int)(UIRelative.yPercentFrom(k_superCopButtonYAnchor, k_fSuperCopButtonYPos));

            m_superCopButton = UIButton.create(m_mainToolKit, k_sSuperCopButtonImg, k_sSuperCopOnButtonImg,
                                               nSuperCopButtonX, nSuperCopButtonY, m_fGlobalHUDScale,
                                               23, true);
            m_superCopButton.centerize();

            m_superCopSelectRect = GUIManager.CreateRectAspect(0f, 0f, k_fSuperCopButtonSelectW, 1.0f);
            m_superCopSelectRect.x = m_superCopButton.position.x - m_superCopSelectRect.width * 0.5f;
            m_superCopSelectRect.y = Screen.height + m_superCopButton.position.y - m_superCopSelectRect.height * 0.5f;

            int nSuperCopCount = GameManager.Get.GetConsumableQuantity(GameManager.EConsumableType.k_eSuperCop);
            int nSuperCopCountX = Screen.width - (int)(k_fSuperCopCountXOffset * Screen.width * m_fHUDAspectXCorrectionScale);
            int nSuperCopCountY = (int)(k_fSuperCopCountYOffset * Screen.height);
            // Created at a rough x. PositionSuperCopCounter then recomputes x from the current
            // count and the handedness setting.
            m_superCopTextInstance = m_counterText.addTextInstance(nSuperCopCount.ToString(), nSuperCopCountX, nSuperCopCountY, m_fGlobalHUDScale, (int)StackingOrder.CONSUMABLE);
            PositionSuperCopCounter();
            UpdateSuperCopCount(nSuperCopCount);
            m_superCopTextInstance.hideText();

            int nSuperCopCDownX = (int)m_superCopButton.position.x;
            // The countdown sits a quarter of the button height below the button centre. Button y
            // is negated back to the positive y that text instances take.
            int nSuperCopCDownY = (int)-(m_superCopButton.position.y + m_superCopButton.height * 0.25f);
            m_superCopCountDownTextInstance = m_superCopText.addTextInstance("00", nSuperCopCDownX, nSuperCopCDownY, m_fGlobalHUDScale, (int)StackingOrder.CONSUMABLE);
            PositionSuperCopCountDown();
            m_superCopCountDownTextInstance.hideText();
        }

        // InstaRams
        {
            UITextureInfo ramCounterInfo = UI.firstToolkit.textureInfoForFilename(k_sRamCounterImg);
            int nInstaRamBackX = (int)(UIRelative.xPercentFrom(UIxAnchor.kRight, k_fInstaRamCounterBackXPos * m_fHUDAspectXCorrectionScale,
                                                               ramCounterInfo.frame.width * m_fGlobalHUDScale));
            int nInstaRamBackY = (int)(UIRelative.yPercentFrom(UIyAnchor.kTop, k_fInstaRamCounterBackYPos));
            m_instaRamBack = UI.firstToolkit.addSprite(k_sRamCounterImg, nInstaRamBackX, nInstaRamBackY, m_fGlobalHUDScale, 24);
            m_instaRamBack.hidden = true;
        }
    }

    /// <summary>
    /// Runs after every Awake. Update, HidePlayHud, ShowPlayHud and SwitchSides all read the
    /// counter and arrows made here, so they rely on Start having run first.
    /// </summary>
    void Start()
    {
        // InstaRam Counter
        int nInstaRamCount = GameManager.Get.GetConsumableQuantity(GameManager.EConsumableType.k_eInstaRam);
        int nInstaRamCountX = (int)(k_fInstaRamCountXOffset * Screen.width);
        int nInstaRamCountY = (int)(k_fInstaRamCountYOffset * Screen.height);
        m_instaRamTextInstance = m_counterText.addTextInstance(nInstaRamCount.ToString(), nInstaRamCountX, nInstaRamCountY, m_fGlobalHUDScale, (int)StackingOrder.CONSUMABLE);
        PositionInstaRamCounter();
        m_instaRamTextInstance.hideText();
        // The text was just set to the count, so it is not empty and UpdateInstaRamCount
        // repositions it for the digit count and handedness.
        UpdateInstaRamCount(nInstaRamCount);

        // Guide Arrows, and Donut Arrows
        m_guideArrows = new HUDGuideArrow[k_nMaxGuideArrows];
        for (int i = 0; i < m_guideArrows.Length; i++)
        {
            m_guideArrows[i] = new HUDGuideArrow();
            m_guideArrows[i].m_uiSpriteArrow = m_mainToolKit.addSprite(k_sRadarArrowImg, Screen.width, 0,
                                                                       m_fGlobalHUDScale, k_nMaxGuideArrows - i - 8);
            m_guideArrows[i].m_uiSpriteArrow.centerize();
            m_guideArrows[i].m_uiSpriteArrow.color = new Color(1f, 1f, 1f, 0f);
            m_guideArrows[i].m_bIsShowing = false;
        }

        m_donutArrow = new HUDGuideArrow();
        m_donutArrow.m_uiSpriteArrow = m_mainToolKit.addSprite(k_sDonutArrowImg, Screen.width, 0,
                                                               m_fGlobalHUDScale, 0);
        m_donutArrow.m_uiSpriteArrow.centerize();
        // Starts blue with zero alpha. UpdateDonutArrows replaces the colour with white scaled by
        // its faintness factor.
        m_donutArrow.m_uiSpriteArrow.color = new Color(0f, 0f, 1f, 0f);
        m_donutArrow.m_bIsShowing = false;
    }
    #endregion

    #region Update
    /// <summary>
    /// The fade is stepped before the early return, so fades keep progressing while paused or while
    /// the play HUD is hidden. Everything after that return is skipped in those states.
    /// </summary>
    void Update()
    {
        UpdateFadeToBlack();

        // While hidden or paused, the super cop button, its plates, its count and its countdown
        // are forced hidden every frame. The InstaRam counter is left as it is.
        if (!m_bIsShowPlayHUD || LevelManager.IsPaused)
        {
            m_superCopButton.hidden = true;
            m_superCopCounterBack.hidden = true;
            m_superCopCounterLeftBack.hidden = true;
            HideCounts(true, false, false);
            return;
        }

        // The Flash return is checked after the early return, so it waits while paused or while
        // the play HUD is hidden.
        if (m_fFlashTimer.HasValue && Time.time > m_fFlashTimer.Value)
        {
            FadeIn();
        }


        // Bounce the supercop when it has enough charge for the human player
        if (m_bSuperCopBounce)
        {
            // For example, a GUIManager bounce of 0.5 gives a scale of 1 + 0.5 * -0.1 = 0.95.
            float fGUIBounce = k_fBounceScale + (GUIManager.GetBounce() * k_fMaxBounceScale);
            Vector3 vBounceScale = new Vector3(fGUIBounce, fGUIBounce, fGUIBounce);

            m_superCopButton.localScale = vBounceScale;
        }

        // Show/Hide Supercoper button
        if (!LevelManager.Get.m_bCanSuperCop)
        {
            m_superCopButton.hidden = true;
            m_superCopCounterBack.hidden = true;
            m_superCopCounterLeftBack.hidden = true;
            HideCounts(true, false, false);
        }
        else
        {
            m_superCopButton.hidden = false;
            // Only the plate that matches the handedness setting is shown.
            m_superCopCounterBack.hidden = GameManager.Get.IsControlLeftHanded;
            m_superCopCounterLeftBack.hidden = !GameManager.Get.IsControlLeftHanded;
            ShowCounts(true, false, false);
        }

        if (LevelManager.Get.IsSuperCopOn)
        {
            // The "00" format pads to two digits, so for example 7 becomes "07". The text is
            // re-centred each frame because its content can change.
            m_superCopCountDownTextInstance.text = string.Format("{0:00}", LevelManager.Get.SuperCopTime);
            PositionSuperCopCountDown();
        }

        // Pause Button
        if (Input.GetMouseButtonDown(0) && m_pauseSelectRect.Contains(Input.mousePosition))
        {
            OnPauseButtonPressed();
        }

        // Super Cop Button
        if (Input.touchCount > 0)
        {
            Touch[] touches = Input.touches;
            int touchCount = Input.touchCount;
            for (int i = 0; i < touchCount; i++)
            {
                Touch touch = touches[i];
                if (touch.phase == TouchPhase.Ended)
                {
                    if (LevelManager.Get.m_bCanSuperCop && m_superCopSelectRect.Contains(touch.position))
                    {
                        AttemptSuperCop();
                    }
                }
            }
        }
        else if (LevelManager.Get.m_bCanSuperCop)       //Keyboard controls
        {
            if (Input.GetKeyDown("u") || Input.GetKeyDown("c"))
            {
                AttemptSuperCop();
            }
        }

        // Check Keyboard for Pause
        if (m_bPause)
        {
            if (!Input.GetKeyUp(KeyCode.Escape) && !Input.GetKeyUp(KeyCode.Menu))   // Menu button on android
            {
                m_bPause = false;
                OnPauseButtonPressed();
            }
        }
        if (Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.Menu))   // Menu button on android
        {
            m_bPause = true;
        }

        // GUI Manager Play Button Animation
        if ((bool)GUIManager.Get)
        {
            if (!m_playButton.hidden)
            {
                float fBounce = 1f + (GUIManager.GetBounce() * k_fPauseBounceScale);
                Vector3 vBounceScale = new Vector3(fBounce, fBounce, fBounce);

                m_playButton.localScale = vBounceScale;

                Color buttonColor = m_playButton.color;
                // Alpha is 0.5 + 0.5 * bounce times the button alpha. A bounce of 0 gives 0.5, and
                // a bounce of 1 gives 1.
                buttonColor.a = k_fPauseButtonAlpha * 0.5f + GUIManager.GetBounce() * k_fPauseButtonAlpha * 0.5f;
                m_playButton.color = buttonColor;
            }
        }

        // Starts the pulse only on the transition to critical, so only one coroutine runs at a
        // time. When leaving critical, the plate is cleared at once and the coroutine exits on its
        // next check.
        if (m_bWantClockTimerCritical && !m_bIsClockTimerCritical)
        {
            m_bIsClockTimerCritical = true;
            StartCoroutine(pulseClockTimer(m_clockBackUrgent));
        }
        else if (!m_bWantClockTimerCritical && m_bIsClockTimerCritical)
        {
            m_bIsClockTimerCritical = false;
            m_clockBackUrgent.color = m_pulseColourOff;
        }

        // The slow plate shows only for a time scale strictly between 0 and 1. A full stop (0) or
        // normal speed hides it.
        if (Time.timeScale > 0 && Time.timeScale < 1)
        {
            m_clockBackSlow.hidden = false;
        }
        else
        {
            m_clockBackSlow.hidden = true;
        }

        // Once the minimum interval has passed, the outgoing bulletin's plates and text are hidden
        // and the prev slot is freed.
        if (m_nPrevBulletinTextIndex != -1 && Time.time > m_fNextBulletinTimer)
        {
            m_bulletinPrevBadBack.hidden = true;
            m_bulletinPrevGoodBack.hidden = true;
            m_bulletinTextInstances[m_nPrevBulletinTextIndex].hideText();
            m_nPrevBulletinTextIndex = -1;
        }

        // When the display time is up, -1 swipes the current bulletin out without showing another.
        // With nothing showing, the same call only pushes the timer forward by 3 s.
        if (Time.time > m_fBulletinTimer)
        {
            ShowBulletinTextID(-1);
        }

        // After HeadlineTransitionOut, the banner is hidden once its plate has passed the right
        // screen edge, which is where that slide ends.
        if (!m_bIsShowHeadline)
        {
            if (m_breakingBackground.position.x > Screen.width)
            {
                // Hide headline and missions
                m_breakingBackground.hidden = true;
                m_headlineBackground.hidden = true;
                m_missionText.hideText();
                m_breakingText.hideText();
                m_headlineText.hideText();
                m_locationText.hideText();
            }
        }

        // Guide arrows update every active frame; the donut arrow updates only when the
        // DonutFinder setting is on.
        UpdateGuideArrows();
        if (GameManager.Get.DonutFinder)
        {
            UpdateDonutArrows();
        }
    }

    /// <summary>
    /// Steps the overlay alpha by LevelManager.DeltaRealTime times m_fFadeOutSpeed. For example,
    /// speed 2 over 0.25 s changes it by 0.5. With sound on, the listener volume is set to 1 minus
    /// the alpha, so the audio fades with the picture.
    /// </summary>
    private void UpdateFadeToBlack()
    {
        // Check for fade to black
        if (m_bDoFadeIn)
        {
            float fCurrentAlpha = m_fullScreenBlackout.color.a;
            fCurrentAlpha -= LevelManager.DeltaRealTime * m_fFadeOutSpeed;

            if (fCurrentAlpha > 0f)
            {
                // Continue to fade out
                m_fullScreenBlackout.color = new Color(m_blackoutColor.r,
                                                       m_blackoutColor.g,
                                                       m_blackoutColor.b,
                                                       fCurrentAlpha);
            }
            else
            {
                // Stop fade out
                // Hide full screen as sprites will be render (some times)
                // in front of the sprite even if the alpha is set to 0.
                m_fullScreenBlackout.hidden = true;
                // Finishing the fade-in also clears a pending Flash, so IsFlashing returns false
                // from then on.
                m_bDoFadeIn = false;
                m_fFlashTimer = null;

                fCurrentAlpha = 0;
            }

            if (GameManager.Get.IsSoundOn)
            {
                AudioListener.volume = 1f - fCurrentAlpha;
            }
        }
        else if (m_bDoFadeOut)
        {
            // Show in case it's hidden
            m_fullScreenBlackout.hidden = false;

            float fCurrentAlpha = m_fullScreenBlackout.color.a;
            fCurrentAlpha += LevelManager.DeltaRealTime * m_fFadeOutSpeed;
            if (fCurrentAlpha < 1.0f)
            {
                // Continue to fade out
                m_fullScreenBlackout.color = new Color(m_blackoutColor.r,
                                                       m_blackoutColor.g,
                                                       m_blackoutColor.b,
                                                       fCurrentAlpha);
            }
            else
            {
                // Stop fade out
                m_fullScreenBlackout.color = new Color(m_blackoutColor.r, m_blackoutColor.g, m_blackoutColor.b, 1f);
                m_bDoFadeOut = false;

                fCurrentAlpha = 1f;
            }

            if (GameManager.Get.IsSoundOn)
            {
                AudioListener.volume = 1f - fCurrentAlpha;
            }
        }
    }

    /// <summary>
    /// Picks the nearest uncollected, active donut by horizontal distance from player 1. It then
    /// places one arrow on an ellipse around the screen centre, pointing toward that donut. The
    /// arrow's size shrinks with distance from the camera. Its brightness is scaled by how large a
    /// distance gap separated the nearest-donut updates during the search.
    /// </summary>
    private void UpdateDonutArrows()
    {
        DonutController[] aDonuts = LevelManager.GetAllDonuts();
        Camera camera = LevelManager.GetCamera();

        Vector3? nearestDonutPosition = null;
        float fNearest = float.MaxValue;
        float fSecond = float.MaxValue;
        foreach (var donutController in aDonuts)
        {
            // Collected or inactive donuts are skipped, so with none left nearestDonutPosition
            // stays null and the arrow is hidden.
            if (!donutController.HasBeenCollected && donutController.gameObject.active)
            {
                Vector3 donutPos = donutController.gameObject.transform.position;

                Vector3 vDirVec = donutPos - LevelManager.GetPlayer1().transform.position;
                vDirVec.y = 0f; // ignore height
                // fSecond records the smallest distance drop seen when a closer donut replaced the
                // previous nearest. For the first candidate, float.MaxValue minus its distance
                // stays float.MaxValue, so that case never lowers fSecond.
                if (vDirVec.magnitude < fNearest)
                {
                    if ((fNearest - vDirVec.magnitude) < fSecond)
                    {
                        fSecond = (fNearest - vDirVec.magnitude);
                    }
                    fNearest = vDirVec.magnitude;
                    nearestDonutPosition = donutPos;
                }
            }
        }

        // For example, a drop of 10 units gives 10 * 0.05 = 0.5. A drop of 20 or more, or no
        // replacement at all, clamps to 1.
        fSecond *= 0.05f;
        fSecond = Mathf.Clamp01(fSecond);

        if (nearestDonutPosition.HasValue)
        {
            // Viewport coordinates are 0 to 1 across the visible screen. Values outside that range
            // mean the donut is off screen.
            Vector3 vEdgeDir = camera.WorldToViewportPoint(nearestDonutPosition.Value);
            // A point behind the camera projects mirrored. Negating x and y makes the arrow point
            // to the side where the object actually lies.
            if (vEdgeDir.z < 0f) // reverse vector if flipped to back
            {
                vEdgeDir.x = -vEdgeDir.x;
                vEdgeDir.y = -vEdgeDir.y;
            }

            // check if item is off screen.  If it is, we want an arrow showing us where to go
            bool bIsItAMarker = false;

            if (vEdgeDir.x < 0f || vEdgeDir.x > 1f ||
                vEdgeDir.y < 0f || vEdgeDir.y > 1f)
            {
                bIsItAMarker = true;
            }

            // ok; now we need to calculate position on screen
            Vector3 screenPos = vEdgeDir;

            screenPos.x -= 0.5f; // center on screen
            screenPos.y -= 0.5f;
            screenPos.z = 0f;
            // After centring and normalising, only the direction from the screen centre remains.
            // Its angle places the arrow on the ellipse and sets its rotation.
            screenPos.Normalize();

            float angle = Mathf.Atan2(screenPos.y, screenPos.x);
            float fCosX = Mathf.Cos(angle);
            // The sine is negated because y in this sprite space grows downward, which is why the
            // position below is written as -(…).
            float fSinY = -Mathf.Sin(angle);

            // Continue calculating where it should be drawn
            float fWorkingPercent = 0.6f; // keep marker drawn safely on screen
            float fWorkingRadX = Screen.width * 0.5f;
            float fWorkingRadY = Screen.height * 0.6f; // this should be proportional to the size of the icon so it doesn't clip the edges of the screen.  we could make this horizontal and verticle dimensions per icon or whatever

            float fMidPointX = Screen.width * 0.5f;
            float fMidPointY = Screen.height * fWorkingPercent;

            // For a target below the centre (fSinY positive), the ellipse centre moves up to 40%
            // of the screen height instead of 60%.
            if (fSinY > 0f)
            {
                fMidPointY = Screen.height * (1.0f - fWorkingPercent);
            }

            // Half the sprite size is taken off the radii so the arrow sits inside the ellipse
            // edge. For example, at 1136 wide, an angle of 0 and a 64-pixel sprite give x = 568 +
            // (568 - 32) = 1104.
            float fPointOffsetX = m_donutArrow.m_uiSpriteArrow.width * 0.5f;
            float fPointOffsetY = m_donutArrow.m_uiSpriteArrow.height * 0.5f;
            m_donutArrow.m_uiSpriteArrow.position = new Vector3(fMidPointX + fCosX * (fWorkingRadX - fPointOffsetX),
                                                                      -(fMidPointY + fSinY * (fWorkingRadY - fPointOffsetY)),
                                                                      m_donutArrow.m_uiSpriteArrow.position.z);


            // Rotation is the direction angle minus 90 degrees. A donut straight to the right
            // (angle 0) gives -90.
            m_donutArrow.m_uiSpriteArrow.eulerAngles = new Vector3(0.0f, 0.0f, -90f + (angle * Mathf.Rad2Deg));

            // Calculate scale
            Vector3 v = nearestDonutPosition.Value - camera.transform.position;
            v.y = 0f; // ignore height
            float fDistance = v.magnitude;

            // For example, with the default 50 and 200, a distance of 125 gives 0.5 and a scale of
            // 1 - 0.5 * 0.75 = 0.625. A distance of 40 clamps to 0 and gives full size.
            float fPercOfMaxDist = (fDistance - m_fArrowMinDistance) / (m_fArrowMaxDistance - m_fArrowMinDistance);
            float fUseDist = Mathf.Clamp01(fPercOfMaxDist);
            if (fUseDist == 1f)
            {
                // Beyond the maximum distance the arrow pulses, with the pulse rate growing with
                // overshoot and capped at double. At 300 units the ratio is 1.67, so the rate is
                // 16.7. The subtraction ranges from 0 to 0.2, so the scale moves between 0.25 and
                // 0.4.
                float fPulseSpeed = 10f * Mathf.Clamp(fPercOfMaxDist, 1f, 2f);
                fUseDist -= (Mathf.Sin(Time.time * fPulseSpeed) + 1f) * 0.1f; // add pulsing effect when trying to show nothing's there
            }

            float fArrowScale = k_fArrowMaxScale - fUseDist * (k_fArrowMaxScale - k_fArrowMinScale);
            Vector3 vScale = new Vector3(fArrowScale, fArrowScale, fArrowScale);
            m_donutArrow.m_uiSpriteArrow.localScale = vScale;

            if (bIsItAMarker)
            {
                if (!m_donutArrow.m_bIsShowing)
                {
                    m_donutArrow.m_uiSpriteArrow.hidden = false;
                    // Color.white times fSecond scales the RGB and the alpha alike, so a factor of
                    // 0.5 fades the arrow toward a half-transparent grey.
                    m_donutArrow.m_uiSpriteArrow.colorTo(k_fHudFadeTime, Color.white * fSecond, Easing.Linear.easeInOut);
                    m_donutArrow.m_bIsShowing = true;
                }
                else
                {
                    m_donutArrow.m_uiSpriteArrow.color = Color.white * fSecond;
                }
            }
            else
            {
                if (m_donutArrow.m_bIsShowing)
                {
                    m_donutArrow.m_uiSpriteArrow.colorTo(k_fHudFadeTime, new Color(1f, 1f, 1f, 0f), Easing.Linear.easeInOut);
                    m_donutArrow.m_bIsShowing = false;
                }
                else if (m_donutArrow.m_uiSpriteArrow.color.a == 0.0f)
                {
                    m_donutArrow.m_uiSpriteArrow.hidden = true;
                }
                m_donutArrow.m_uiSpriteArrow.color *= fSecond;
            }
        }
        else
        {
            // With no donut left to find, the arrow is hidden directly, without a fade.
            m_donutArrow.m_uiSpriteArrow.hidden = true;
        }
    }

    /// <summary>
    /// Each target i from LevelManager.GetAllTargets gets arrow i. The arrow is placed on an
    /// ellipse at the screen edge when its target is off screen, and faded out once the target
    /// comes into view. Arrows with no target, or whose target is not alive, are hidden at once.
    /// </summary>
    private void UpdateGuideArrows()
    {
        GameObject[] aTargets = LevelManager.GetAllTargets();
        Camera camera = LevelManager.GetCamera();

        // Show/hide arrows
        for (int i = 0; i < m_guideArrows.Length; i++)
        {
            // A null target array, an index past its length, or a target LevelManager reports as
            // not alive all send the arrow to the hide branch below.
            if (aTargets != null && i < aTargets.Length && LevelManager.Get.IsAlive(aTargets[i]))
            {
                // Check if can show arrow
                bool bIsItAMarker = false;

                GameObject go = aTargets[i];

                // finally; we want our vector to go from the item; to the center of the screen
                Vector3 vEdgeDir = camera.WorldToViewportPoint(go.transform.position);
                if (vEdgeDir.z < 0f) // reverse vector if flipped to back
                {
                    vEdgeDir.x = -vEdgeDir.x;
                    vEdgeDir.y = -vEdgeDir.y;
                }

                // check if item is off screen.  If it is, we want an arrow showing us where to go
                if (vEdgeDir.x < 0f || vEdgeDir.x > 1f ||
                    vEdgeDir.y < 0f || vEdgeDir.y > 1f)
                {
                    bIsItAMarker = true;
                }

                // Calculate where it should be drawn.  Either at the indicator, or around the edge of the screen
                if (bIsItAMarker || !m_guideArrows[i].m_uiSpriteArrow.hidden)
                {
                    // First pass to new screen position, angle and distance
                    // ok; now we need to calculate position on screen, with various margins
                    // use the vector calculated above and apply the screen transform
                    Vector3 screenPos = vEdgeDir;

                    screenPos.x -= 0.5f; // center on screen
                    screenPos.y -= 0.5f;
                    screenPos.z = 0f;
                    screenPos.Normalize();

                    float angle = Mathf.Atan2(screenPos.y, screenPos.x);
                    float fCosX = Mathf.Cos(angle);
                    float fSinY = -Mathf.Sin(angle);

                    // Continue calculating where it should be drawn
                    float fWorkingPercent = 0.6f; // keep marker drawn safely on screen
                    float fWorkingRadX = Screen.width * 0.5f;
                    float fWorkingRadY = Screen.height * 0.6f; // this should be proportional to the size of the icon so it doesn't clip the edges of the screen.  we could make this horizontal and verticle dimensions per icon or whatever

                    float fMidPointX = Screen.width * 0.5f;
                    float fMidPointY = Screen.height * fWorkingPercent;

                    if (fSinY > 0)
                    {
                        fMidPointY = Screen.height * (1.0f - fWorkingPercent);
                    }

                    float fPointOffsetX = m_guideArrows[i].m_uiSpriteArrow.width * 0.5f;
                    float fPointOffsetY = m_guideArrows[i].m_uiSpriteArrow.height * 0.5f;
                    m_guideArrows[i].m_uiSpriteArrow.position = new Vector3(fWorkingRadX + fCosX * (fMidPointX - fPointOffsetX),
                                                                                  -(fWorkingRadY + fSinY * (fMidPointY - fPointOffsetY)),
                                                                                  m_guideArrows[i].m_uiSpriteArrow.position.z);


                    float wRotAngle = (-90 + angle * Mathf.Rad2Deg);
                    m_guideArrows[i].m_uiSpriteArrow.eulerAngles = new Vector3(0.0f, 0.0f, wRotAngle);

                    // Calculate scale
                    Vector3 v = go.transform.position - camera.transform.position;
                    v.y = 0f; // ignore height
                    float fDistance = v.magnitude;

                    float fPercOfMaxDist = (fDistance - m_fArrowMinDistance) / (m_fArrowMaxDistance - m_fArrowMinDistance);
                    float fUseDist = Mathf.Clamp01(fPercOfMaxDist);
                    if (fUseDist == 1.0f)
                    {
                        // Same pulse as the donut arrow, at half the rate. At 300 units the rate
                        // is 5 * 1.67 ≈ 8.3.
                        float fPulseSpeed = 5f * Mathf.Clamp(fPercOfMaxDist, 1.0f, 2.0f);
                        fUseDist -= (Mathf.Sin(Time.time * fPulseSpeed) + 1.0f) * 0.1f; // add pulsing effect when trying to show nothing's there
                    }

                    float fArrowScale = k_fArrowMaxScale - fUseDist * (k_fArrowMaxScale - k_fArrowMinScale);
                    var wArrowScale = new Vector3(fArrowScale, fArrowScale, fArrowScale);
                    m_guideArrows[i].m_uiSpriteArrow.localScale = wArrowScale;
                }

                // Show or hide arrow
                if (bIsItAMarker)
                {
                    // Activate showing arrow, in case it's hidden
                    if (!m_guideArrows[i].m_bIsShowing)
                    {
                        m_guideArrows[i].m_uiSpriteArrow.hidden = false;
                        // The fade-in starts only once per appearance. m_bIsShowing blocks
                        // restarting the tween on every frame the target stays off screen.
                        m_guideArrows[i].m_uiSpriteArrow.colorTo(k_fHudFadeTime, Color.white, Easing.Linear.easeInOut);
                        m_guideArrows[i].m_bIsShowing = true;
                    }
                }
                else
                {
                    // Fade out arrow if it is showing
                    if (m_guideArrows[i].m_bIsShowing)
                    {
                        m_guideArrows[i].m_uiSpriteArrow.colorTo(k_fHudFadeTime, new Color(1f, 1f, 1f, 0f), Easing.Linear.easeInOut);
                        m_guideArrows[i].m_bIsShowing = false;
                    }
                    else if (m_guideArrows[i].m_uiSpriteArrow.color.a == 0.0f)  // Second pass to hide the sprite if alpha is at zero
                    {
                        m_guideArrows[i].m_uiSpriteArrow.hidden = true;
                    }
                }
            }
            else
            {
                // Hide arrow
                m_guideArrows[i].m_uiSpriteArrow.hidden = true;
            }
        }
    }
    #endregion

    
    #region Clock Functions
    /// <summary>
    /// Lays out six digit positions, MM:SS:hh, with a colon before digits 2 and 4. Each position
    /// gets ten hidden text instances for 0 to 9. Changing a digit then only hides one instance and
    /// shows another, with no text rebuilt.
    /// </summary>
    void CreateClock(float fClockX, float fClockY, float fClockWidth, float fClockHeight)
    {
        int nTimerX = (int)(fClockX + k_fClockDigitX * fClockWidth);
        int nTimerY = (int)(fClockY + k_fClockDigitY * fClockHeight);

        // The negative spacing is negated into a pixel gap. A 200-wide plate gives 2 pixels, and
        // any plate narrower than 100 gives 0, which is raised to 1.
        int nTimerWidgetPos = (int)(-k_fClockDigitSpacing * fClockWidth);
        if (nTimerWidgetPos == 0) nTimerWidgetPos = 1;

        // Start at left of widget + padding
        int nTimerCurrentX = nTimerX;

        m_clockDigits = new HUDClockDigit[6];
        // Height of a "0" in the main clock font, which the smaller hundredths font is aligned
        // against.
        float temp = m_clockText.sizeForText("0", m_fGlobalHUDScale).y; //Doesn't matter which font
        for (int a = 0; a < 6; ++a)
        {
            m_clockDigits[a] = new HUDClockDigit();
            // Minutes and seconds use the clock font; the hundredths digits 4 and 5 use the second
            // clock font.
            UIText font = (a < 4) ? m_clockText : m_clockMilText;
            Vector2 vCharSize = font.sizeForText("0", m_fGlobalHUDScale);
            Vector2 vColonSize = m_clockText.sizeForText(":", m_fGlobalHUDScale);
            // Zero for the main-font digits. For the hundredths digits it moves them down by the
            // height difference so their baselines line up.
            float fDeltaVert = temp - vCharSize.y;

            if (a == 2)
            {
                m_clockColon1 = font.addTextInstance(":", nTimerCurrentX, nTimerY + fDeltaVert, m_fGlobalHUDScale, (int)StackingOrder.CONSUMABLE, m_clockColor);
                nTimerCurrentX += (int)vColonSize.x + nTimerWidgetPos;
            }
            else if (a == 4)
            {
                m_clockColon2 = font.addTextInstance(":", nTimerCurrentX, nTimerY + fDeltaVert, m_fGlobalHUDScale, (int)StackingOrder.CONSUMABLE, m_clockColor);
                nTimerCurrentX += (int)vColonSize.x + nTimerWidgetPos;
            }

            // We need to create a UITextInstance for each numerical character
            m_clockDigits[a].m_textValues = new UITextInstance[10];
            for (int numbers = 0; numbers < 10; ++numbers)
            {
                m_clockDigits[a].m_textValues[numbers] = font.addTextInstance(numbers.ToString(), nTimerCurrentX, nTimerY + fDeltaVert, m_fGlobalHUDScale, (int)StackingOrder.CONSUMABLE, m_clockColor);
                m_clockDigits[a].m_textValues[numbers].hideText();
            }

            nTimerCurrentX += (int)vCharSize.x + nTimerWidgetPos;

            // Each digit starts showing 0, so the clock reads 00:00:00 until SetClockTime changes
            // it.
            m_clockDigits[a].m_textValues[0].showText();
            m_clockDigits[a].m_nCurrentValue = 0;
        }
    }

    /// <summary>
    /// Recomputes only the x of the colons and digit instances from a new plate position, keeping
    /// each instance's y. It also resets every digit to a visible 0, so the time reads zero until
    /// the next SetClockTime call.
    /// </summary>
    private void PositionClock(float fClockX, float fClockY, float fClockWidth, float fClockHeight)
    {
        int nTimerX = (int)(fClockX + k_fClockDigitX * fClockWidth);

        int nTimerWidgetPos = (int)(-k_fClockDigitSpacing * fClockWidth);
        if (nTimerWidgetPos == 0) nTimerWidgetPos = 1;

        // Start at left of widget + padding
        int nTimerCurrentX = nTimerX;
        for (int a = 0; a < 6; ++a)
        {
            UIText font = (a < 4) ? m_clockText : m_clockMilText;
            Vector2 vCharSize = font.sizeForText("0", m_fGlobalHUDScale);
            if (a == 2)
            {
                Vector2 vColonSize = font.sizeForText(":", m_fGlobalHUDScale);
                m_clockColon1.resetPositionBy(new Vector3(nTimerCurrentX, m_clockColon1.getPosition().y, (int)StackingOrder.CONSUMABLE));
                nTimerCurrentX += (int)vColonSize.x + nTimerWidgetPos;
            }
            else if (a == 4)
            {
                Vector2 vColonSize = font.sizeForText(":", m_fGlobalHUDScale);
                m_clockColon2.resetPositionBy(new Vector3(nTimerCurrentX, m_clockColon2.getPosition().y, (int)StackingOrder.CONSUMABLE));
                nTimerCurrentX += (int)vColonSize.x + nTimerWidgetPos;
            }

            // Reposition the UITextInstance for each numerical character
            for (int numbers = 0; numbers < 10; ++numbers)
            {
                m_clockDigits[a].m_textValues[numbers].resetPositionBy(new Vector3(nTimerCurrentX, m_clockDigits[a].m_textValues[numbers].getPosition().y, (int)StackingOrder.CONSUMABLE));
                m_clockDigits[a].m_textValues[numbers].hideText();
            }

            nTimerCurrentX += (int)vCharSize.x + nTimerWidgetPos;

            m_clockDigits[a].m_textValues[0].showText();
            m_clockDigits[a].m_nCurrentValue = 0;
        }
    }

    /// <summary>
    /// Hides only the instance currently shown for each digit, plus the colons. The flag stops
    /// SetClockDigit from re-showing digits while the clock is hidden.
    /// </summary>
    private void HideClock()
    {
        for (int a = 0; a < 6; ++a)
        {
            if (m_clockDigits[a].m_nCurrentValue >= 0 && m_clockDigits[a].m_nCurrentValue <= 9)
            {
                m_clockDigits[a].m_textValues[m_clockDigits[a].m_nCurrentValue].hideText();
            }
        }
        m_clockColon1.hideText();
        m_clockColon2.hideText();

        m_bIsClockHidden = true;
    }

    /// <summary>
    /// Shows the recorded value of each digit, so any time set while hidden appears now.
    /// </summary>
    private void ShowClock()
    {
        for (int a = 0; a < 6; ++a)
        {
            if (m_clockDigits[a].m_nCurrentValue >= 0 && m_clockDigits[a].m_nCurrentValue <= 9)
            {
                m_clockDigits[a].m_textValues[m_clockDigits[a].m_nCurrentValue].showText();
            }
        }
        m_clockColon1.showText();
        m_clockColon2.showText();

        m_bIsClockHidden = false;
    }

    // Sets digit to certain value (used for hiding unwanted digits)
    private void SetClockDigit(int nDigit, int nValue)
    {
        // Out-of-range digit indexes are ignored, and setting the value a digit already has does
        // nothing.
        if (nDigit < 0 || nDigit > 5) return;
        if (m_clockDigits[nDigit].m_nCurrentValue == nValue) return;
        if (m_clockDigits[nDigit].m_nCurrentValue >= 0 && m_clockDigits[nDigit].m_nCurrentValue <= 9)
        {
            m_clockDigits[nDigit].m_textValues[m_clockDigits[nDigit].m_nCurrentValue].hideText();
        }
        m_clockDigits[nDigit].m_nCurrentValue = nValue;

        // Don't continue if time hidden
        if (m_bIsClockHidden) return;

        if (m_clockDigits[nDigit].m_nCurrentValue >= 0 && m_clockDigits[nDigit].m_nCurrentValue <= 9)
        {
            m_clockDigits[nDigit].m_textValues[m_clockDigits[nDigit].m_nCurrentValue].showText();
        }
    }

    // Sets digits to certain time in seconds
    public void SetClockTime(float fTimeSeconds)
    {
        // Works in hundredths of a second. For example, 90.5 s gives 9050: 1 minute, (9050 - 6000)
        // / 100 = 30 seconds, and 9050 - 6000 - 3000 = 50 hundredths, so the clock reads 01:30:50.
        int nTime = (int)(fTimeSeconds * 100);
        int nMinutes = nTime / 6000;
        int nSeconds = (nTime - (nMinutes * 6000)) / 100;
        int nMillaseconds = nTime - (nMinutes * 6000) - (nSeconds * 100);

        // Above 99 minutes the first digit becomes 10 or more, and SetClockDigit then shows
        // nothing for it.
        SetClockDigit(0, nMinutes / 10);
        SetClockDigit(1, nMinutes % 10);
        SetClockDigit(2, nSeconds / 10);
        SetClockDigit(3, nSeconds % 10);
        SetClockDigit(4, nMillaseconds / 10);
        SetClockDigit(5, nMillaseconds % 10);

        // While critical, a tick sounds each time the whole-second part changes. Counting down
        // from 10.99 to 9.98, for example, ticks once as it passes 10 to 9.
        if (m_bIsClockTimerCritical && (int)fTimeSeconds != (int)m_fLastClockTickTime)
        {
            GUIManager.Get.PlaySound(GUIManager.EGUISound.k_eTick);
            m_fLastClockTickTime = fTimeSeconds;
        }
    }

    /// <summary>
    /// Only records the request; Update starts the pulse on its next active frame.
    /// </summary>
    public void StartClockTimerCritical()
    {
        m_bWantClockTimerCritical = true;
    }

    public void StopClockTimerCritical()
    {
        m_bWantClockTimerCritical = false;
    }

    /// <summary>
    /// The loop re-checks m_bIsClockTimerCritical each time it resumes after yielding ani.chain().
    /// Once the flag is false, it exits and leaves the plate clear.
    /// </summary>
    IEnumerator pulseClockTimer(UISprite clockSprite)
    {
        while (m_bIsClockTimerCritical)
        {
            UIAnimation ani = clockSprite.colorFromTo(k_fPulseInterval, m_pulseColourOff, m_pulseColourOn, Easing.Sinusoidal.easeInOut);
            yield return ani.chain();
        }

        clockSprite.color = m_pulseColourOff;
    }
    #endregion

    
    #region CreateText Functions
    /// <summary>
    /// Creates a hidden pop-up text for PulseCountdownMessage and returns its index. Past seven IDs
    /// it logs a warning and returns -1, which PulseCountdownMessage ignores.
    /// </summary>
    public int CreateCountdownTextID(string sCountdownTxt)
    {
        if (m_nNumCountdownTextInstances >= k_nMaxCountdownTextInstances)
        {
            Debug.LogWarning("IngameHUD.cs:CreateCountdownTextID has run out of UITextInstances; make array bigger to fix this.");
            return -1;
        }

        m_countdownTextInstances[m_nNumCountdownTextInstances] =
            m_headText.addTextInstance(sCountdownTxt, 0f, 0f, m_fGlobalHUDScale * k_fCountdownTextScale);
        m_countdownTextInstances[m_nNumCountdownTextInstances].hideText();

        // Returns the slot just filled, then advances the count. The first call returns 0.
        return m_nNumCountdownTextInstances++;
    }

    /// <summary>
    /// Same as CreateCountdownTextID, but the pool holds one ID; a second call returns -1.
    /// </summary>
    public int CreateCentralTextID(string sCentralTxt)
    {
        if (m_nNumCentralTextInstances >= k_nMaxCentralTextInstances)
        {
            Debug.LogWarning("IngameHUD.cs:CreateCentralTextID has run out of UITextInstances; make array bigger to fix this.");
            return -1;
        }

        m_centralTextInstances[m_nNumCentralTextInstances] =
            m_headText.addTextInstance(sCentralTxt, 0f, 0f, m_fGlobalHUDScale * k_fCountdownTextScale);
        m_centralTextInstances[m_nNumCentralTextInstances].hideText();

        return m_nNumCentralTextInstances++;
    }

    /// <summary>
    /// Creates a hidden, upper-cased bulletin text and returns its ID for ShowBulletinTextID. A
    /// null or empty string returns -1 without using a slot, as does a full pool.
    /// </summary>
    public int CreateBulletinTextID(string sNewHeadline)
    {
        if (m_nNumBulletinTextInstances >= k_nMaxBulletinTextInstances)
        {
            Debug.LogWarning("IngameHUD.cs:CreateBulletinTextID has run out of UITextInstances; make array bigger to fix this.");
            return -1;
        }

        if (sNewHeadline == null || sNewHeadline.Length == 0)
        {
            return -1;
        }

        int nBulletinX = (int)(UIRelative.xPercentFrom(UIxAnchor.kLeft, k_fBulletinXOffset));
        int nBulletinY = (int)(UIRelative.yPercentFrom(UIyAnchor.kTop, k_fBulletinYOffset));

        int nBulletinTextX = (int)(UIRelative.xPercentFrom(UIxAnchor.kLeft, k_fBulletinTextXOffset));
        int nBulletinTextY = (int)(UIRelative.yPercentFrom(UIyAnchor.kTop, k_fBulletinTextYOffset));

        // This start position is only provisional: ShowBulletinTextID resets it to the right
        // off-screen point before each slide in.
        m_bulletinTextInstances[m_nNumBulletinTextInstances] = m_headText.addTextInstance(sNewHeadline.ToUpper(), nBulletinX + nBulletinTextX, nBulletinY + nBulletinTextY, m_fGlobalHUDScale);
        m_bulletinTextInstances[m_nNumBulletinTextInstances].hideText();

        return m_nNumBulletinTextInstances++;
    }

    /// <summary>
    /// Shows bulletin nTextInstanceIndex on a good or bad plate, sliding it in from the right while
    /// any current bulletin slides out to the left. -1 only removes the current one. Calls are
    /// ignored while the play HUD is hidden, on tutorial levels, and within 0.6 s of the last new
    /// bulletin unless bForce is true.
    /// </summary>
    public void ShowBulletinTextID(int nTextInstanceIndex, bool bIsBulletinGood = false, bool bForce = false)
    {
        if (!m_bIsShowPlayHUD)
        {
            return;
        }
        if (GameManager.Get.CurrentLevelType == GameManager.ELevelType.k_eTutorial)
        {
            return;
        }

        if (!bForce && Time.time < m_fNextBulletinTimer)
        {
            return;
        }

        // Asking for the bulletin already shown, including -1 when nothing is shown, only extends
        // its display time.
        if (m_nCurrentBulletinTextIndex == nTextInstanceIndex)
        {
            // Reset the timer so the current message stays
            m_fBulletinTimer = Time.time + k_fBulletinTime;
            return;
        }

        // Swipe out old message ("prev")
        if (m_nCurrentBulletinTextIndex != -1)
        {
            // Display at the same place as the old one
            m_bulletinPrevBadBack.hidden = m_bIsCurrentBulletinGood;
            m_bulletinPrevGoodBack.hidden = !m_bIsCurrentBulletinGood;

            if (m_bIsCurrentBulletinGood)
            {
                m_bulletinPrevGoodBack.position = m_vBulletinOnScreenPos;
                m_bulletinPrevGoodBack.positionTo(k_fBulletinSlideTime, m_vBulletinOffScreenLeftPos, Easing.Circular.easeOut);
            }
            else
            {
                m_bulletinPrevBadBack.position = m_bulletinBadBack.position;
                m_bulletinPrevBadBack.positionTo(k_fBulletinSlideTime, m_vBulletinOffScreenLeftPos, Easing.Circular.easeOut);
            }

            // Text is snapped to the on-screen point and then moved by a relative delta, because
            // positionBy animates by an offset rather than to a target.
            m_bulletinTextInstances[m_nCurrentBulletinTextIndex].resetPositionBy(m_vBulletinTextOnScreenPos);
            Vector3 vRelMove = m_vBulletinTextOffScreenLeftPos - m_vBulletinTextOnScreenPos;
            StartCoroutine(m_bulletinTextInstances[m_nCurrentBulletinTextIndex].positionBy(k_fBulletinSlideTime, vRelMove, Easing.Circular.easeOut));

            // The outgoing bulletin stays in the prev slot until Update hides it after
            // m_fNextBulletinTimer.
            m_nPrevBulletinTextIndex = m_nCurrentBulletinTextIndex;

            if ((bool)GUIManager.Get)
            {
                GUIManager.Get.PlaySound(GUIManager.EGUISound.k_eSwipe);
            }
        }

        if (nTextInstanceIndex < 0)
        {
            m_bulletinBadBack.hidden = true;
            m_bulletinGoodBack.hidden = true;
        }
        else
        {
            // Showing the bulletin that is currently sliding out cancels that swipe, so one text
            // instance is never both leaving and arriving.
            if (nTextInstanceIndex == m_nPrevBulletinTextIndex)
            {
                m_bulletinPrevBadBack.hidden = true;
                m_bulletinPrevGoodBack.hidden = true;
                m_nPrevBulletinTextIndex = -1;
            }

            m_bulletinTextInstances[nTextInstanceIndex].showText();
            m_bulletinBadBack.hidden = bIsBulletinGood;
            m_bulletinGoodBack.hidden = !bIsBulletinGood;

            // Restarts both the 3 s display time and the 0.6 s gap before another unforced
            // bulletin is accepted.
            m_fBulletinTimer = Time.time + k_fBulletinTime;
            m_fNextBulletinTimer = Time.time + k_fBulletinMinInterval;

            if (bIsBulletinGood)
            {
                m_bulletinGoodBack.position = m_vBulletinOffScreenRightPos;
                m_bulletinGoodBack.positionTo(k_fBulletinSlideTime, m_vBulletinOnScreenPos, Easing.Circular.easeOut);
            }
            else
            {
                m_bulletinBadBack.position = m_vBulletinOffScreenRightPos;
                m_bulletinBadBack.positionTo(k_fBulletinSlideTime, m_vBulletinOnScreenPos, Easing.Circular.easeOut);
            }

            m_bulletinTextInstances[nTextInstanceIndex].resetPositionBy(m_vBulletinTextOffScreenRightPos);
            Vector3 vRelMove = m_vBulletinTextOnScreenPos - m_vBulletinTextOffScreenRightPos;
            StartCoroutine(m_bulletinTextInstances[nTextInstanceIndex].positionBy(k_fBulletinSlideTime, vRelMove, Easing.Circular.easeOut));

            if ((bool)GUIManager.Get)
            {
                GUIManager.Get.PlaySound(GUIManager.EGUISound.k_eSwipe);
            }
        }

        // Recorded even for -1, so a later -1 request only refreshes the timer.
        m_nCurrentBulletinTextIndex = nTextInstanceIndex;
        m_bIsCurrentBulletinGood = bIsBulletinGood;
    }
    #endregion
    
    
    #region Pause & State Functions
    /// <summary>
    /// Throws if no PauseMenu sits on this GameObject. The menu is opened before the HUD hides its
    /// clock and buttons.
    /// </summary>
    void OnPauseButtonPressed()
    {
        PauseMenu pauseMenu = this.gameObject.GetComponent<PauseMenu>();
        pauseMenu.PauseInMenu();
        Pause();
    }

    /// <summary>
    /// Restores the pause button, the base clock plate and the digits. The urgent and slow plates
    /// stay as Pause left them until Update or ShowPlayHud changes them.
    /// </summary>
    public void UnPause()
    {
        m_pauseButton.hidden = false;
        m_playButton.hidden = true;
        m_clockBackPaused.hidden = true;
        m_clockBack.hidden = false;
        
        ShowClock();
    }

    /// <summary>
    /// Hides every clock plate, both buttons and the digits, so the pause menu has the screen to
    /// itself, and plays the pause sound.
    /// </summary>
    public void Pause()
    {
        m_clockBack.hidden = true;
        m_clockBackUrgent.hidden = true;
        m_clockBackSlow.hidden = true;
        m_clockBackPaused.hidden = true;
    
        m_pauseButton.hidden = true;
        m_playButton.hidden = true;
    
        HideClock();
    
        GUIManager.Get.PlaySound(GUIManager.EGUISound.k_ePause);
    }

    /// <summary>
    /// Checking if we are touching the viewport pause button
    /// </summary>
    /// <param name="vScreenPos">v screen position.</param>
    public bool IsOnPauseButton(Vector2 vScreenPos)
    {
        // vScreenPos must use a bottom-left origin, like Input.mousePosition, to match the rect.
        if (m_pauseSelectRect.Contains(vScreenPos))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same test against the super cop tap rect, which SwitchSides moves when the button is
    /// mirrored.
    /// </summary>
    public bool IsOnSuperCopButton(Vector2 vScreenPos)
    {
        if (m_superCopSelectRect.Contains(vScreenPos))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Hides the play HUD and slides the headline banner in from the right.
    /// </summary>
    public void TransitionToIntroState()
    {
        // Hide
        HidePlayHud();

        HeadlineTransitionIn();

    }
    /// <summary>
    /// Slides the banner back out to the right and restores the play HUD. Update hides the banner
    /// once it is off screen.
    /// </summary>
    public void TransitionToPlayingState()
    {
        // Headlines
        HeadlineTransitionOut();

        // Show
        ShowPlayHud();
    }

    public void TransitionToOutroState()
    {
        // Hide
        HidePlayHud();
    }

    /// <summary>
    /// The fade speed is left at its last value, so after Flash the fade back in also runs at speed
    /// 2.
    /// </summary>
    public void FadeIn()
    {
        m_bDoFadeIn = true;
        m_bDoFadeOut = false;
    }

    /// <summary>
    /// Resets the overlay colour to black and the rate to fSpeed. The default of 1 takes one second
    /// from clear to opaque.
    /// </summary>
    public void FadeOutToBlack(float fSpeed = 1f)
    {
        m_bDoFadeIn = false;
        m_bDoFadeOut = true;
        m_blackoutColor = Color.black;
        m_fFadeOutSpeed = fSpeed;
    }

    public void FadeOutToWhite(float fSpeed = 1f)
    {
        m_bDoFadeIn = false;
        m_bDoFadeOut = true;
        m_blackoutColor = Color.white;
        m_fFadeOutSpeed = fSpeed;
    }

    public bool IsFading()
    {
        return m_bDoFadeIn || m_bDoFadeOut;
    }

    public bool IsFlashing()
    {
        return m_fFlashTimer.HasValue;
    }

    /// <summary>
    /// True once the overlay is effectively opaque; the fade-out sets it to exactly 1 when it
    /// finishes.
    /// </summary>
    public bool HasFaded()
    {
        return m_fullScreenBlackout.color.a > 0.99f;
    }

    /// <summary>
    /// Example, Flash(1): the screen fades to black in 0.5 s at speed 2. One second after the call,
    /// Update calls FadeIn, which clears the screen in another 0.5 s and then clears the timer.
    /// </summary>
    public void Flash(float fTime)
    {
        // Fade out quickly
        FadeOutToBlack(2.0f);

        // Store time to flash
        m_fFlashTimer = Time.time + fTime;
    }

    /// <summary>
    /// Starts true so the HUD is live before any transition call. Update and ShowBulletinTextID
    /// both check it.
    /// </summary>
    private bool m_bIsShowPlayHUD = true;
    /// <summary>
    /// Hides everything shown during play and clears the flag, which makes Update hide the super
    /// cop controls and skip input and arrows. It needs the arrow pool from Start.
    /// </summary>
    private void HidePlayHud()
    {
        m_pauseButton.hidden = true;
        m_playButton.hidden = true;

        m_clockBack.hidden = true;
        m_clockBackUrgent.hidden = true;
        m_clockBackPaused.hidden = true;
        m_clockBackSlow.hidden = true;

        // Guide Arrows
        for (int i = 0; i < m_guideArrows.Length; i++)
        {
            m_guideArrows[i].m_uiSpriteArrow.hidden = true;
        }
        m_donutArrow.m_uiSpriteArrow.hidden = true;

        // Bulletin board
        if (m_nCurrentBulletinTextIndex != -1)
        {
            m_bulletinTextInstances[m_nCurrentBulletinTextIndex].hideText();
        }
        if (m_nPrevBulletinTextIndex != -1)
        {
            m_bulletinTextInstances[m_nPrevBulletinTextIndex].hideText();
        }
        m_bulletinBadBack.hidden = true;
        m_bulletinGoodBack.hidden = true;
        m_bulletinPrevBadBack.hidden = true;
        m_bulletinPrevGoodBack.hidden = true;

        HideClock();

        m_superCopButton.hidden = true;

        m_superCopCounterBack.hidden = true;
        m_superCopCounterLeftBack.hidden = true;

        m_instaRamBack.hidden = true;
        // Hides the super cop count and countdown and the InstaRam count and plate; the last flag
        // is not read.
        HideCounts(true, true, true);

        m_bIsShowPlayHUD = false;
    }

    /// <summary>
    /// Shows the play controls and clock and re-enables Update's play logic. The super cop controls
    /// and counts are left for Update to show when LevelManager allows them.
    /// </summary>
    private void ShowPlayHud()
    {
        m_pauseButton.hidden = false;
        m_playButton.hidden = true;

        m_clockBack.hidden = false;
        // The urgent plate is unhidden, but its alpha stays wherever the pulse last left it,
        // usually clear.
        m_clockBackUrgent.hidden = false;
        m_clockBackPaused.hidden = true;
        m_clockBackSlow.hidden = true;

        // Guide Arrows
        for (int i = 0; i < m_guideArrows.Length; i++)
        {
            // All arrows are unhidden; UpdateGuideArrows then hides again any arrow that has no
            // living target.
            m_guideArrows[i].m_uiSpriteArrow.hidden = false;
        }
        m_donutArrow.m_uiSpriteArrow.hidden = false;

        // The pause button and clock plate fade in from alpha 0 over k_fHudFadeTime.
        m_pauseButton.alphaFromTo(k_fHudFadeTime, 0f, 1.0f, Easing.Linear.easeInOut);
        m_clockBack.alphaFromTo(k_fHudFadeTime, 0f, 1.0f, Easing.Linear.easeInOut);

        ShowClock();

        m_bIsShowPlayHUD = true;
    }

    /// <summary>
    /// Slides the breaking, mission, headline and location elements to their on-screen x and plays
    /// a swipe sound. The plates tween to absolute targets, while the texts move by -Screen.width
    /// from their off-screen start.
    /// </summary>
    private void HeadlineTransitionIn()
    {
        int nHeadlineBarX = (int)(UIRelative.xPercentFrom(UIxAnchor.kLeft, k_fHeadlineXPos));
        int nHeadlineBarSX = nHeadlineBarX + (int)(k_fMissionXOffset * Screen.width);
        // Reads y back from the plate's current position, so the slide is purely horizontal.
        int nHeadlineBarY = (int)(-m_breakingBackground.position.y);

        m_breakingBackground.positionTo(k_fHeadlineSlideTime, new Vector3(nHeadlineBarSX, -nHeadlineBarY, (int)(StackingOrder.HEADLINE)), Easing.Circular.easeOut);
        m_breakingBackground.hidden = false;
        m_breakingText.showText();
        m_missionText.showText();
        StartCoroutine(m_breakingText.positionBy(k_fHeadlineSlideTime, new Vector3(-Screen.width, 0f, 0f), Easing.Circular.easeOut));
        StartCoroutine(m_missionText.positionBy(k_fHeadlineSlideTime, new Vector3(-Screen.width, 0f, 0f), Easing.Circular.easeOut));

        int nHeadlineSX = nHeadlineBarX + (int)(k_fHeadlineBarXOffset * Screen.width);
        int nHeadlineSY = nHeadlineBarY + (int)(m_breakingBackground.height) + (int)(k_fHeadlineBarYOffset * Screen.height);

        m_headlineBackground.positionTo(k_fHeadlineSlideTime, new Vector3(nHeadlineSX, -nHeadlineSY, (int)(StackingOrder.HEADLINE)), Easing.Circular.easeOut);
        m_headlineBackground.hidden = false;
        m_headlineText.showText();
        m_locationText.showText();
        StartCoroutine(m_headlineText.positionBy(k_fHeadlineSlideTime, new Vector3(-Screen.width, 0f, 0f), Easing.Circular.easeOut));
        StartCoroutine(m_locationText.positionBy(k_fHeadlineSlideTime, new Vector3(-Screen.width, 0f, 0f), Easing.Circular.easeOut));

        if ((bool)GUIManager.Get)
        {
            GUIManager.Get.PlaySound(GUIManager.EGUISound.k_eSwipe);
        }
        m_bIsShowHeadline = true;
    }

    /// <summary>
    /// Mirror of HeadlineTransitionIn: the plates tween to one screen width right of their
    /// on-screen x and the texts move by +Screen.width. It assumes the banner is currently on
    /// screen.
    /// </summary>
    private void HeadlineTransitionOut()
    {
        int nHeadlineBarX = (int)(UIRelative.xPercentFrom(UIxAnchor.kLeft, k_fHeadlineXPos)) + Screen.width;
        int nHeadlineBarSX = nHeadlineBarX + (int)(k_fMissionXOffset * Screen.width);
        int nHeadlineBarY = (int)(-m_breakingBackground.position.y);

        m_breakingBackground.positionTo(k_fHeadlineSlideTime, new Vector3(nHeadlineBarSX, -nHeadlineBarY, (int)(StackingOrder.HEADLINE)), Easing.Circular.easeOut);
        StartCoroutine(m_breakingText.positionBy(k_fHeadlineSlideTime, new Vector3(Screen.width, 0f, 0f), Easing.Circular.easeOut));
        StartCoroutine(m_missionText.positionBy(k_fHeadlineSlideTime, new Vector3(Screen.width, 0f, 0f), Easing.Circular.easeOut));

        int nHeadlineSX = nHeadlineBarX + (int)(k_fHeadlineBarXOffset * Screen.width);
        int nHeadlineSY = nHeadlineBarY + (int)(m_breakingBackground.height) + (int)(k_fHeadlineBarYOffset * Screen.height);

        m_headlineBackground.positionTo(k_fHeadlineSlideTime, new Vector3(nHeadlineSX, -nHeadlineSY, (int)(StackingOrder.HEADLINE)), Easing.Circular.easeOut);
        StartCoroutine(m_headlineText.positionBy(k_fHeadlineSlideTime, new Vector3(Screen.width, 0f, 0f), Easing.Circular.easeOut));
        StartCoroutine(m_locationText.positionBy(k_fHeadlineSlideTime, new Vector3(Screen.width, 0f, 0f), Easing.Circular.easeOut));

        if ((bool)GUIManager.Get)
        {
            GUIManager.Get.PlaySound(GUIManager.EGUISound.k_eSwipe);
        }

        m_bIsShowHeadline = false;
    }
    #endregion

    
    #region Misc Functions
    /// <summary>
    /// Projects a world point into the viewport and starts a one-second pop-up of countdown text
    /// msgID there. An ID outside the created range is ignored. Pulsing the same ID again before it
    /// ends runs two animations on one instance.
    /// </summary>
    public void PulseCountdownMessage(int msgID, Vector3 worldPos)
    {
        if (msgID < 0 || msgID >= m_nNumCountdownTextInstances)
        {
            return;
        }

        UITextInstance instance = m_countdownTextInstances[msgID];
        Camera cam = LevelManager.GetCamera();
        Vector3 screenPos = cam.WorldToViewportPoint(worldPos);

        if (screenPos.z < 0f) // reverse vector if flipped to back
        {
            screenPos.x = -screenPos.x;
            screenPos.y = -screenPos.y;
        }

        // Passes viewport coordinates (0 to 1 on screen). spawnCountdownInstance converts them to
        // pixels on each frame it runs.
        StartCoroutine(spawnCountdownInstance(instance, screenPos));
    }

    /// <summary>
    /// Same as PulseCountdownMessage, for the central text pool.
    /// </summary>
    public void PulseCentralMessage(int msgID, Vector3 worldPos)
    {
        if (msgID < 0 || msgID >= m_nNumCentralTextInstances)
        {
            return;
        }

        UITextInstance instance = m_centralTextInstances[msgID];
        Camera cam = LevelManager.GetCamera();
        Vector3 screenPos = cam.WorldToViewportPoint(worldPos);

        if (screenPos.z < 0f) // reverse vector if flipped to back
        {
            screenPos.x = -screenPos.x;
            screenPos.y = -screenPos.y;
        }

        StartCoroutine(spawnCountdownInstance(instance, screenPos));
    }

    /// <summary>
    /// Advances once per frame by LevelManager.DeltaRealTime until k_fAnimTime is reached,
    /// recomputing alpha, scale and a centred position each step, then hides the text.
    /// </summary>
    IEnumerator spawnCountdownInstance(UITextInstance instance, Vector3 screenPos)
    {
        float fSpawnedTime = 0f;
        float fTimeDir = 1f;

        bool bIsUp = true;
        instance.showText();
        while (bIsUp)
        {
            float tDelta = LevelManager.DeltaRealTime;
            fSpawnedTime += tDelta * fTimeDir;

            if (fSpawnedTime >= k_fAnimTime)
            {
                fSpawnedTime = k_fAnimTime;
                bIsUp = false;
            }

            // Need to fade out each individual letter instead of the whole instance
            float fAlpha = 1.0f - fSpawnedTime;
            // At 0.5 s into the animation the alpha is 0.5, the scale is 2, and the text has risen
            // 32 pixels above the centred point.
            float fScale = Mathf.Lerp(1f, k_fMaxScale, fSpawnedTime);

            Color alphaColor = new Color(1f, 1f, 1f, fAlpha);

            instance.setColorForAllLetters(alphaColor);
            instance.scale = fScale;

            // Set position
            instance.xPos = (screenPos.x) * Screen.width;
            // Viewport y grows upward while text y grows downward, hence the 1 - y flip.
            instance.yPos = (1f - screenPos.y) * Screen.height;

            // Adjust spawn here
            // calculate text size;
            Vector2 textSize = m_headText.sizeForText(instance.text, fScale);

            // The text is re-centred using its size at the current scale, so it grows about its
            // centre rather than from a corner.
            instance.xPos -= textSize.x * 0.5f; // offset by half width
            instance.yPos -= textSize.y * 0.5f; // offset by half height
            instance.yPos -= k_fYPosOffset * fSpawnedTime;

            // Update text
            m_headText.updateColorForTextInstance(ref instance);
            m_headText.updateText(ref instance);

            yield return null;
        }

        // Disable
        instance.hideText();
    }
    #endregion
    

    #region Supercopper Functions
    public void UpdateStunnerCount(int nStunnersAvailable)
    {
        if (nStunnersAvailable < 0 || !m_displayStunner) { return; }

        m_stunnerTextInstance.text = nStunnersAvailable.ToString();
    }

    /// <summary>
    /// The text is changed only when it already holds something. The repositioning reads the count
    /// from GameManager rather than from the argument.
    /// </summary>
    public void UpdateInstaRamCount(int nInstaRamsAvailable)
    {
        if (!string.IsNullOrEmpty(m_instaRamTextInstance.text))
        {
            m_instaRamTextInstance.text = nInstaRamsAvailable.ToString();
            PositionInstaRamCounter();
        }
    }

    /// <summary>
    /// Call this after the GameManager quantity has changed. PositionSuperCopCounter reads that
    /// quantity, not the argument, to choose the digit padding.
    /// </summary>
    public void UpdateSuperCopCount(int nSuperCopsAvailable)
    {
        m_superCopTextInstance.text = nSuperCopsAvailable.ToString();
        PositionSuperCopCounter();
    }

    /// <summary>
    /// Super cop hides both the count and the countdown; InstaRam hides its text, when it has any,
    /// and its plate.
    /// </summary>
    public void HideCounts(bool bSuperCop = true, bool bInstaRam = true, bool bStunner = true)
    {
        if (bSuperCop)
        {
            m_superCopTextInstance.hideText();
            m_superCopCountDownTextInstance.hideText();
        }

        if (bInstaRam)
        {
            if (!string.IsNullOrEmpty(m_instaRamTextInstance.text))
            {
                m_instaRamTextInstance.hideText();
            }
            m_instaRamBack.hidden = true;
        }
    }

    /// <summary>
    /// The countdown text is shown only while a super cop is running. Only the counter plate that
    /// matches the handedness setting is shown.
    /// </summary>
    public void ShowCounts(bool bSuperCop = true, bool bInstaRam = true, bool bStunner = true)
    {
        if (bSuperCop)
        {
            m_superCopTextInstance.showText();
            if (LevelManager.Get.IsSuperCopOn)
            {
                m_superCopCountDownTextInstance.showText();
            }
            m_superCopCounterBack.hidden = GameManager.Get.IsControlLeftHanded;
            m_superCopCounterLeftBack.hidden = !GameManager.Get.IsControlLeftHanded;
        }

        if (bInstaRam)
        {
            if (!string.IsNullOrEmpty(m_instaRamTextInstance.text))
            {
                m_instaRamTextInstance.showText();
            }
            m_instaRamBack.hidden = false;
        }
    }

    /// <summary>
    /// Function to attempt to SuperCop a car,
    /// </summary>
    private void AttemptSuperCop()
    {
        // Check if we are in cooldown for super cop
        if (Time.time > m_fCoolDownSuperCopTimer)
        {
            //Only use superCop if we can
            if (LevelManager.Get.UseSuperCop())
            {
                // Reached only after the 1 s cooldown has passed and LevelManager has accepted the
                // use. The button stays highlighted until TurnOffSuperCop, and the cooldown blocks
                // repeated taps or key presses for the next second.
                m_superCopButton.highlighted = true;
                m_fCoolDownSuperCopTimer = Time.time + k_fCoolDownSuperCopTime;

                // Show supercop time
                m_superCopCountDownTextInstance.showText();
            }
        }
    }

    // This is called outside when the superCopTimer has finished
    public void TurnOffSuperCop()
    {
        // Clears the highlight and countdown set by AttemptSuperCop.
        m_superCopButton.highlighted = false;
        m_superCopCountDownTextInstance.hideText();
    }


    /// <summary>
    /// Mirrors controls across the screen centre. The super cop group and the clock mirror when
    /// their current side matches IsControlLeftHanded; the pause and play buttons mirror when the
    /// sides differ. The InstaRam plate gets an absolute x, and the clock plates swap to the image
    /// set for the chosen hand.
    /// </summary>
    public void SwitchSides()
    {
        Vector3 pos;
        // Left side means the button centre is left of the screen middle, which decides whether a
        // mirror is needed.
        bool leftSide = m_superCopButton.position.x < (Screen.width * 0.5f);
        if (GameManager.Get.IsControlLeftHanded == leftSide)
        {
            // Update button positions
            pos = m_superCopButton.position;
            // Mirroring uses Screen.width - x. On a 1136-wide screen, x = 900 becomes 236.
            pos.x = Screen.width - m_superCopButton.position.x;
            m_superCopButton.position = pos;
            m_superCopSelectRect.x = m_superCopButton.position.x - m_superCopSelectRect.width * 0.5f;

            PositionSuperCopCounter();
            PositionSuperCopCountDown();

            // Swap BG images
            pos = m_superCopCounterBack.position;
            pos.x = Screen.width - m_superCopCounterBack.position.x;
            m_superCopCounterBack.position = pos;
            pos = m_superCopCounterLeftBack.position;
            pos.x = Screen.width - m_superCopCounterLeftBack.position.x;
            m_superCopCounterLeftBack.position = pos;
        }

        // The InstaRam plate is set to an absolute x for each hand rather than mirrored, so
        // calling this twice leaves it in the same place.
        pos = m_instaRamBack.position;
        if (GameManager.Get.IsControlLeftHanded)
        {
            pos.x = Screen.width - (int)(k_fInstaRamCounterBackXPos * Screen.width * m_fHUDAspectXCorrectionScale);
        }
        else
        {
            pos.x = (int)(0.1f * Screen.width * m_fHUDAspectXCorrectionScale);
        }
        m_instaRamBack.position = pos;
        if (GameManager.Get.IsControlLeftHanded == leftSide)
        {
            PositionInstaRamCounter();
        }

        // The clock plates all share one position, so one mirrored point is assigned to all four.
        if (GameManager.Get.IsControlLeftHanded == leftSide)
        {
            // Update clock positions
            pos = m_clockBack.position;
            pos.x = Screen.width - m_clockBack.position.x;
            m_clockBack.position =
            m_clockBackUrgent.position =
            m_clockBackSlow.position =
            m_clockBackPaused.position = pos;
        }
        // The image swap runs on every call. PositionClock then rebuilds the digit x from the
        // plate's new position and width, and all digits read 0 until the next SetClockTime call.
        m_clockBack.setSpriteImage(GameManager.Get.IsControlLeftHanded ? k_sClockBaseLeftImg : k_sClockBaseImg);
        m_clockBackUrgent.setSpriteImage(GameManager.Get.IsControlLeftHanded ? k_sClockUrgentBaseLeftImg : k_sClockUrgentBaseImg);
        m_clockBackSlow.setSpriteImage(GameManager.Get.IsControlLeftHanded ? k_sClockSlowBaseLeftImg : k_sClockSlowBaseImg);
        m_clockBackPaused.setSpriteImage(GameManager.Get.IsControlLeftHanded ? k_sClockPausedBaseLeftImg : k_sClockPausedBaseImg);
        // Update clock text positions
        PositionClock(m_clockBack.position.x, m_clockBack.position.y, m_clockBack.width, m_clockBack.height);

        // Update pause button positions
        leftSide = m_pauseButton.position.x < (Screen.width * 0.5f);
        // The opposite test to the super cop button. The pause and play buttons and their tap rect
        // move together.
        if (GameManager.Get.IsControlLeftHanded != leftSide)
        {
            // Update button positions
            pos = m_pauseButton.position;
            pos.x = Screen.width - m_pauseButton.position.x;
            m_pauseButton.position = pos;
            pos = m_playButton.position;
            pos.x = Screen.width - m_playButton.position.x;
            m_playButton.position = pos;
            m_pauseSelectRect.x = m_pauseButton.position.x - m_pauseSelectRect.width * 0.5f;
        }
    }

    /// <summary>
    /// Keeps the counter's right edge fixed as digits are added by shifting it one "9" width per
    /// extra digit. The digit count comes from GameManager's quantity; left-handed places it
    /// measured from the right edge.
    /// </summary>
    private void PositionInstaRamCounter()
    {
        if (string.IsNullOrEmpty(m_instaRamTextInstance.text)) { return; }

        int nInstaRamCount = GameManager.Get.GetConsumableQuantity(GameManager.EConsumableType.k_eInstaRam);
        // Padding is the number of extra digits: 0 below 10, 1 below 100, else 2. A count of 25
        // shifts the text one digit width left.
        int padding = (nInstaRamCount < 10 ? 0 : (nInstaRamCount < 100 ? 1 : 2));

        var pos = m_instaRamTextInstance.getPosition();
        if (GameManager.Get.IsControlLeftHanded)
        {
            pos.x = Screen.width - ((int)(k_fInstaRamCountXOffset * Screen.width * m_fHUDAspectXCorrectionScale) + m_vCounterCharSize.x * padding);
        }
        else
        {
            pos.x = (int)(k_fInstaRamCountXOffset * Screen.width * m_fHUDAspectXCorrectionScale) - (m_vCounterCharSize.x * padding);
        }
        m_instaRamTextInstance.resetPositionBy(pos);
    }

    /// <summary>
    /// Same padding rule as the InstaRam counter, applied to the super cop count, with the same
    /// mirror for left-handed play.
    /// </summary>
    private void PositionSuperCopCounter()
    {
        int nSuperCopCount = GameManager.Get.GetConsumableQuantity(GameManager.EConsumableType.k_eSuperCop);
        int padding = (nSuperCopCount < 10 ? 0 : (nSuperCopCount < 100 ? 1 : 2));

        var pos = m_superCopTextInstance.getPosition();
        if (GameManager.Get.IsControlLeftHanded)
        {
            pos.x = Screen.width - ((int)(k_fSuperCopCountXOffset * Screen.width * m_fHUDAspectXCorrectionScale) + m_vCounterCharSize.x * padding);
        }
        else
        {
            pos.x = (int)(k_fSuperCopCountXOffset * Screen.width * m_fHUDAspectXCorrectionScale) - (m_vCounterCharSize.x * padding);
        }
        m_superCopTextInstance.resetPositionBy(pos);
    }

    private void PositionSuperCopCountDown()
    {
        var pos = m_superCopCountDownTextInstance.getPosition();
        // Centres the two-digit countdown on the button: x is the button centre minus half of two
        // "9" widths.
        pos.x = m_superCopButton.position.x - m_vSuperCopCharSize.x * 2f * 0.5f;
        m_superCopCountDownTextInstance.resetPositionBy(pos);
    }
    #endregion
}
