/*
 * Draws the in-level overlay pages with Unity's immediate-mode GUI: a pause page, an animated
 * score and reward sequence after a level succeeds, a failure page with a tip, video offer or
 * upsell buttons, a loading banner and a consumable sales page. Entry methods pause the level
 * through LevelManager, set m_eCurrentPage and enable the component. OnGUI then routes each frame
 * to one page method, and the nav buttons or UnPause set the page back to kNone and disable the
 * component. The success page is driven by m_eScoreScreenState, which SuccessPage,
 * DisplayScoreLine and DrawScoreStarsBar each advance on timers or Continue presses. A frustration
 * panel can replace the pause or failure page with a store offer picked by weighted random choice,
 * and store callbacks hooked in Awake clear the pending-purchase flag.
 */
using UnityEngine;
using System;

/// <summary>
/// Unity adds a CameraScript to the same GameObject whenever this component is added, and will not
/// let that CameraScript be removed while PauseMenu is attached.
/// </summary>
[RequireComponent(typeof(CameraScript))]
public class PauseMenu : MonoBehaviour
{
	/// <summary>
	/// Nine-slice page textures used by BeginPage. BeginPage draws no frame when the solid texture
	/// or any of the four outer corners is null. The top-centre and bottom-centre pieces are not
	/// checked.
	/// </summary>
	public Texture m_textureSolid;
	public Texture m_textureCornerTL;
	public Texture m_textureCornerTC;
	public Texture m_textureCornerTR;
	public Texture m_textureCornerBL;
	public Texture m_textureCornerBC;
	public Texture m_textureCornerBR;
	public Color m_colorBackPanel;
	public Color m_colorPausePanel;
	public Color m_colorSuccessPanel;
	public Color m_colorFailPanel;
	public Color m_colorRewardPanel;
	public Color m_colorPauseTitle;
	public Color m_colorSuccessTitle;
	public Color m_colorFailTitle;
	public Color m_colorRewardTitle;
	public Color m_colorScoreStatName;
	public Color m_colorScoreStatNumber;
	public Color m_colorScoreStatScore;
	public Color m_colorRewardName;
	public Color m_colorFailText;
	/// <summary>
	/// Default tint for the second line of text on the game-complete special panel in
	/// DrawSpecialRewardPanel.
	/// </summary>
	public Color m_colorSubText = new Color(0.52f, 0.62f, 0.655f);
	public Texture m_textureStar;
	public Texture m_textureCup;
	public Texture m_textureThumbsUp;
	public Texture m_textureThumbsDown;
	public Color m_colorGoldCup;
	public Color m_colorSilverCup;
	public Color m_colorBronzeCup;
	public Texture m_textureLevelRewardIcon;
	/// <summary>
	/// Indexed by donut piece count minus one, so entry 0 is the icon for one piece. The array
	/// length is also the total shown in the donut reward label.
	/// </summary>
	public Texture[] m_textureDonutPiecesRewardIcons;
	/// <summary>
	/// Drawn next to the time line when the level time beats the friend record time. Its pixel rect
	/// is computed lazily on the first SuccessPage frame, relative to m_scorePanel.
	/// </summary>
	public GUIManager.GUIImage m_scoreTimeRecordAchievedIcon;
	public GUIManager.GUIImage m_scoreTimeRecordAchievedRaceIcon;
	public Texture m_textureLeftNavButton;
	public Texture m_textureCentreNavButton;
	public Texture m_textureRightNavButton;
	public Texture m_textureRightLockedNavButton;
	public Texture m_textureRestartIcon;
	public Texture m_textureQuitIcon;
	public Texture m_textureStoreIcon;
	public Texture m_textureContinueIcon;
	public Texture m_textureResumeIcon;
	public GUIManager.GUIImage m_facebookButton;
	public GUIManager.GUIImage m_twitterButton;
	public Texture m_specialAllStarsImage;
	public Texture m_specialGameCompleteHeatImage;
	public GUIManager.GUIImage m_superCopConsumable;
	public GUIManager.GUIImage m_instaRamConsumable;
	public GUIManager.GUIImage m_buyConsumableButton;
	public GUIManager.GUIText m_buyConsumableText;
	public GUIManager.GUIText m_packConsumableText;
	public GUIManager.GUIText m_costConsumableText;
	public GUIManager.GUIImage m_cancelConsumableButton;
	public GUIManager.GUIText m_cancelConsumableText;
	public GUIManager.GUIPushButton m_superCopPushButton;
	public GUIManager.GUIPushButton m_instaRamPushButton;
	public GUIManager.GUIImage m_frustrationPanelBackground;
	public GUIManager.GUIText m_frustrationPanelTitle;
	public GUIManager.GUIImage m_frustrationPanelButton;
	public GUIManager.GUIText m_frustrationPanelBuy;
	public GUIManager.GUIText m_frustrationPanelPack;
	public GUIManager.GUIText m_frustrationPanelCost;
	public GUIManager.GUIImage m_WatchVideoButton;
	/// <summary>
	/// Offsets are fractions of the button rect returned by GUIHoldableButton. They move the
	/// watch-video caption and the "OK" caption inside that rect. For example, a Y offset of 0.01
	/// on a 200 px tall rect shifts the text down 2 px.
	/// </summary>
	public float m_fWatchVideoButtonTextXOffset = 0.0f; public float m_fWatchVideoButtonTextYOffset = 0.01f;
	public float m_fWatchVideoButtonOKTextXOffset = 0.0f; public float m_fWatchVideoButtonOKTextYOffset = 0.01f;
	/// <summary>
	/// Style names looked up in the GUIManager skin on the first OnGUI frame. The long style is
	/// used for button text longer than five characters.
	/// </summary>
	public string m_WatchVideoButtonTextStyle = "Heading";
	public string m_WatchVideoLongButtonTextStyle = "Body";
	/// <summary>
	/// One store offer that the frustration panel can show. m_fFrustrationInfluence is its weight
	/// in the random pick. Cost and pack size are not serialized; Awake fills them from GameManager
	/// on every load.
	/// </summary>
	[Serializable]
	public class FrustrationPanel
	{
		public GUIManager.GUIImage m_frustrationPanelIcon;
		public GUIManager.GUIText m_frustrationPanelText;
		/// <summary>
		/// Weights are summed in array order and compared with a uniform roll in [0, 1). A roll at
		/// or above the total leaves the pick at index 0, so the weights only behave as
		/// probabilities when they add up to 1.
		/// </summary>
		public float m_fFrustrationInfluence;
		/// <summary>
		/// Awake uses this id to look up cost and quantity, then lowercases it. Later purchase
		/// calls therefore get the lowercase form.
		/// </summary>
		public string m_sStoreItem;
		[NonSerialized]
		public string m_sCost;
		[NonSerialized]
		public string m_sPack;
	}
	public FrustrationPanel[] m_frustrationPanels;
	
	/// <summary>
	/// kNone means nothing is drawn. Every path that sets it also disables the component.
	/// </summary>
	public enum EMenuPage
	{
		kNone = 0,
		kMain,
		kSuccess,
		kFailure,
		kLoading,
		kSales,
	}

	/// <summary>
	/// The order of these values matters. SuccessPage compares states with &lt; and &lt;= to pick
	/// the title and panel, and every step advances with ++. The score lines run kTime to kFinal,
	/// then the kStars reveal. Reward rows run kRewardRank to kRewardDonut, followed by the done
	/// and wait states.
	/// </summary>
	public enum EScoreState
	{
		kTime = 0,
		kHealth,
		kFelonKills,
		kCopKills,
		kFinal,
		kStars,
		kScoreDone,
		kScoreWaitForUser,
		kRewardRank,
		kRewardLevel,
		kRewardVehicle,
		kRewardConsumable,
		kRewardDonut,
		kRewardDone,
		kRewardWaitForUser,
		kSpecialDone,
	}

	/// <summary>
	/// Selects how DisplayScoreLine formats the count column. kNone blanks the column.
	/// </summary>
	public enum EScoreFormat
	{
		kNone = 0,
		kNumber,
		kTime,
		kRacePosition,
		kPercentage,
	}

	/// <summary>
	/// Page sizes are fractions of the screen. On a 1920x1080 screen the pause and failure pages
	/// are 1440x702 px, and BeginPage raises them by 54 px.
	/// </summary>
	const float k_fPageWidth = 0.75f;
	const float k_fPageHeight = 0.65f;
	const float k_fPageOffsetY = -0.05f;
	/// <summary>
	/// Aspect ratio given to m_scorePanel in Awake. The success page takes its pixel size from that
	/// panel rather than from k_fPageWidth and k_fPageHeight.
	/// </summary>
	const float k_fScorePageAspectRatio = 1.54f;
	const float k_fPageCornerWidth = 0.05f;
	const float k_fPageCornerTopHeight = 0.15f;
	const float k_fPageCornerBotHeight = 0.2f;
	const float k_fTitleOffset = 0.005f;

	const float k_fPauseButtonWidth = 0.07f;
	const float k_fPauseButtonHeight = 0.07f;

	/// <summary>
	/// Nav band constants are fractions of the screen. Buttons are 0.2 wide at Y 0.85.
	/// DisplayNavPanel places them at X 0, 0.28 and 0.52, and puts the right-hand button at
	/// k_fNavTextW (0.8).
	/// </summary>
	const float k_fNavPanelX = 0.0f;
	const float k_fNavPanelY = 0.85f;
	const float k_fNavPanelWidth = 1.0f;
	const float k_fNavPanelHeight = 0.1f;
	const float k_fNavButtonWidth = 0.2f;
	const float k_fNavIconX = 0.1f;
	const float k_fNavIconLeftX = 0.06f;
	const float k_fNavIconRightX = 0.06f;
	/// <summary>
	/// Icon and text placement inside a nav button, as fractions of the button rect passed to
	/// CreateRectWithin.
	/// </summary>
	const float k_fNavIconY = 0.13f;
	const float k_fNavIconW = 0.2f;
	const float k_fNavIconH = 0.7f;
	const float k_fNavTextX = 0.21f;
	const float k_fNavTextW = 0.8f;

	const float k_fBackButtonWidth = 0.25f;
	const float k_fBackButtonHeight = 0.1f;

	const float k_fOptionTitleHeight = 0.1f;
	const float k_fOptionButtonsLeft = 0.15f;
	const float k_fOptionButtonsTop = 0.05f;
	const float k_fOptionButtonSpacingX = 0.2f;
	const float k_fOptionButtonSpacingY = 0.18f;

	/// <summary>
	/// Start point and cell spacing of the debug toggle grid, as screen fractions. Each row
	/// advances Y by 0.13, and each cell in a row advances X by 0.15.
	/// </summary>
	const float k_fDebugButtonsLeft = 0.15f;
	const float k_fDebugButtonsTop = 0.25f;
	const float k_fDebugButtonSpacingX = 0.15f;
	const float k_fDebugButtonSpacingY = 0.13f;
	
	/// <summary>
	/// Header and footer heights as fractions of page height. The success page gives the centre
	/// panel the remaining 65%, for example 0.65 × 600 = 390 px.
	/// </summary>
	const float k_fTopBarHeight = 0.15f;
	const float k_fBottomBarHeight = 0.2f;
	
	const float k_fTransitionSpeed = 4.0f;

	/// <summary>
	/// Start point and spacing of the failure-page text, as screen fractions. The padding is a
	/// fraction of page width applied to both sides of the shared heading and body styles.
	/// </summary>
	const float k_fFailureLeft = 0.1f;
	const float k_fFailureTop = 0.25f;
	const float k_fFailSpacerY = 0.02f;
	const float k_fFailBigSpacerY = 0.06f;
	const float k_fFailTextPadding = 0.05f;

	/// <summary>
	/// Seconds each score line takes to count up before the state advances.
	/// </summary>
	const float k_fScoreLineTime = 1.0f;

	/// <summary>
	/// Total seconds for the five-star reveal, so each star takes 0.2 s. Star size is 90% of the
	/// footer height.
	/// </summary>
	const float k_fStarsTime = 1.0f;
	const float k_fStarsHeight = 0.9f;
	
	/// <summary>
	/// Seconds each reward row stays on its own before the next row is revealed.
	/// </summary>
	const float k_fRewardLineTime = 2.0f;
	
	const string k_sDefaultCost = "-.--";
	/// <summary>
	/// Fallback pack size passed to GetProductQuantity for frustration offers, and the starting
	/// value of both cached sales pack counts.
	/// </summary>
	const int k_nDefaultAmount = 3;
	/// <summary>
	/// Besides naming the quit button, k_fQuitButtonOffset is the label column width fraction in
	/// DisplayScoreLine.
	/// </summary>
	const float k_fQuitButtonOffset = 0.35f;
	const float k_fStoreButtonOffset = 0.65f;
	/// <summary>
	/// Consumable reward text: quantity then name, for example "3x " followed by the consumable
	/// name.
	/// </summary>
	const string k_sRewardConsumableLabel = "{0}x {1}";
	const string k_sLanguageSheet = "PauseMenu";

	/// <summary>
	/// EncryptedPlayerPrefs key. Set to 1 just before the review prompt is requested, so the prompt
	/// is asked for only while it reads 0.
	/// </summary>
	const string k_sReviewKey = "UserReviewedApp";

	/// <summary>
	/// Instance field rather than static, so every instance's Awake localises its own serialized
	/// copy.
	/// </summary>
	public string m_sScoreFelonKillsLabel = "SCORE_ARRESTS";

	/// <summary>
	/// Store product ids for the failure-page and sales-page purchases. Awake lowercases them
	/// before first use.
	/// </summary>
	public string m_sInGameSuperCopPackId = "HeatSuperCop_Pack4";
	public string m_sInGameInstaRamPackId = "HeatInstaRam_Pack4";
	
	/// <summary>
	/// Static keys overwritten in place with localised text by the first Awake, then shared by
	/// every instance.
	/// </summary>
	static string g_sMainMenuTitle = "PAUSEMENU_TITLE";
	static string g_sTip = "TIP_TITLE";
	static string g_sSuperCopC = "FAIL_SUPERCOP_C";
	static string g_sSuperCopD = "FAIL_SUPERCOP_D";
	static string g_sWatchVideoA = "FAIL_WATCH_VIDEO_A";
	static string g_sWatchVideoB = "FAIL_WATCH_VIDEO_B";
	
	static string g_sScoreTimeLabel = "SCORE_TIME";
	static string g_sScoreRacePosLabel = "SCORE_POSITION";
	static string g_sScoreHealthLabel = "SCORE_HEALTH";
	static string g_sScoreCopKillsLabel = "SCORE_WRECKS";
	static string g_sScoreFinalLabel = "SCORE_FINAL";

	static string g_sRewardsHeader = "REWARDS_TITLE";
	static string g_sRewardRankLabel = "REWARDS_RANK";
	static string g_sRewardLevelLabel = "REWARDS_LEVEL";
	static string g_sRewardBonusLevelLabel = "REWARDS_BONUSLEVEL";
	static string g_sRewardVehicleLabel = "REWARDS_VEHICLE";
	static string g_sRewardDonutLabel = "REWARDS_DONUT";

	static string g_sSpecialHeader = "SPECIAL_TITLE";
	static string g_sSpecialGameCompleteMsg = "SPECIAL_GAMECOMPLETE_1";
	static string g_sSpecialGameCompleteMsg2 = "SPECIAL_GAMECOMPLETE_2";

	static string g_sSpecialAllStarsMsg = "SPECIAL_ALLSTARS";
	
	static string g_sLoadingMsg = "LOADING_MESSAGE";
	static string g_sBuyMoreMsg = "BUYMORE_MESSAGE";

	static string g_sNavRestartLabel = "RESTART_BUTTON";
	static string g_sNavContinueLabel = "CONTINUE_BUTTON";
	static string g_sNavResumeLabel = "RESUME_BUTTON";
	static string g_sNavQuitLabel = "MENU_BUTTON";
	static string g_sNavBackLabel = "BACK_BUTTON";
	static string g_sNavStoreLabel = "STORE_BUTTON";

	static string g_sSuperCopSalesTexture = "GuiPanelEmptyUpsellSuperCop";
	static string g_sInstaRamSalesTexture = "GuiPanelEmptyUpsellInstaram";
	
	static string g_sScoreTimeRecordTexture = "HudIconRecord";
	
	/// <summary>
	/// Guards the static localisation. Because each key is replaced by its translation, a second
	/// pass would feed translated text back in as keys.
	/// </summary>
	static bool g_bLocalisedGlobals = false;
	
	/// <summary>
	/// Awake prepares all text and fixed layout before any page can be shown. It localises labels,
	/// picks textures for the platform, computes pixel rects, fetches frustration-offer prices and
	/// hooks the store purchase events. It leaves the component disabled.
	/// </summary>
	void Awake()
	{
		if (!g_bLocalisedGlobals)
		{
			g_sMainMenuTitle = ZalnoviaCore.Localise( g_sMainMenuTitle, k_sLanguageSheet );
			g_sTip = ZalnoviaCore.Localise( g_sTip, k_sLanguageSheet );
			g_sSuperCopC = ZalnoviaCore.Localise( g_sSuperCopC, k_sLanguageSheet );
			g_sSuperCopD = ZalnoviaCore.Localise( g_sSuperCopD, k_sLanguageSheet );
			g_sWatchVideoA = ZalnoviaCore.Localise( g_sWatchVideoA, k_sLanguageSheet );
			g_sWatchVideoB = ZalnoviaCore.Localise( g_sWatchVideoB, k_sLanguageSheet );
			g_sScoreTimeLabel = ZalnoviaCore.Localise( g_sScoreTimeLabel, k_sLanguageSheet );
			g_sScoreRacePosLabel = ZalnoviaCore.Localise( g_sScoreRacePosLabel, k_sLanguageSheet );
			g_sScoreHealthLabel = ZalnoviaCore.Localise( g_sScoreHealthLabel, k_sLanguageSheet );
			g_sScoreCopKillsLabel = ZalnoviaCore.Localise( g_sScoreCopKillsLabel, k_sLanguageSheet );
			g_sScoreFinalLabel = ZalnoviaCore.Localise( g_sScoreFinalLabel, k_sLanguageSheet );
			g_sRewardsHeader = ZalnoviaCore.Localise( g_sRewardsHeader, k_sLanguageSheet );
			g_sRewardRankLabel = ZalnoviaCore.Localise( g_sRewardRankLabel, k_sLanguageSheet );
			g_sRewardLevelLabel = ZalnoviaCore.Localise( g_sRewardLevelLabel, k_sLanguageSheet );
			g_sRewardBonusLevelLabel = ZalnoviaCore.Localise( g_sRewardBonusLevelLabel, k_sLanguageSheet );
			g_sRewardVehicleLabel = ZalnoviaCore.Localise( g_sRewardVehicleLabel, k_sLanguageSheet );
			g_sRewardDonutLabel = ZalnoviaCore.Localise( g_sRewardDonutLabel, k_sLanguageSheet );
			g_sSpecialHeader = ZalnoviaCore.Localise( g_sSpecialHeader, k_sLanguageSheet );
			g_sSpecialGameCompleteMsg = ZalnoviaCore.Localise( g_sSpecialGameCompleteMsg, k_sLanguageSheet );
			g_sSpecialGameCompleteMsg2 = ZalnoviaCore.Localise( g_sSpecialGameCompleteMsg2, k_sLanguageSheet );
			g_sSpecialAllStarsMsg = ZalnoviaCore.Localise( g_sSpecialAllStarsMsg, k_sLanguageSheet );
			g_sLoadingMsg = ZalnoviaCore.Localise( g_sLoadingMsg, k_sLanguageSheet );
			g_sBuyMoreMsg = ZalnoviaCore.Localise( g_sBuyMoreMsg, k_sLanguageSheet );
			g_sNavRestartLabel = ZalnoviaCore.Localise( g_sNavRestartLabel, k_sLanguageSheet );
			g_sNavContinueLabel = ZalnoviaCore.Localise( g_sNavContinueLabel, k_sLanguageSheet );
			g_sNavResumeLabel = ZalnoviaCore.Localise( g_sNavResumeLabel, k_sLanguageSheet );
			g_sNavQuitLabel = ZalnoviaCore.Localise( g_sNavQuitLabel, k_sLanguageSheet );
			g_sNavBackLabel = ZalnoviaCore.Localise( g_sNavBackLabel, k_sLanguageSheet );
			g_sNavStoreLabel = ZalnoviaCore.Localise( g_sNavStoreLabel, k_sLanguageSheet );

			g_bLocalisedGlobals = true;
		}

		// These serialized values are localised on every Awake, unlike the shared statics above.
		m_sScoreFelonKillsLabel = ZalnoviaCore.Localise( m_sScoreFelonKillsLabel, k_sLanguageSheet );
		
		m_buyConsumableText.m_sText = ZalnoviaCore.Localise( m_buyConsumableText.m_sText, k_sLanguageSheet );
		m_packConsumableText.m_sText = ZalnoviaCore.Localise( m_packConsumableText.m_sText, k_sLanguageSheet );
		m_cancelConsumableText.m_sText = ZalnoviaCore.Localise( m_cancelConsumableText.m_sText, k_sLanguageSheet );
		
		// Index 0 loads the base sales textures. Any other index loads the asset whose name ends
		// in "2x".
		if( GameManager.Get.PlatformPowerIndex == 0 )
		{
			m_superCopConsumable.m_texture = ZalnoviaCore.LocaliseAsset (g_sSuperCopSalesTexture) as Texture;
			m_instaRamConsumable.m_texture = ZalnoviaCore.LocaliseAsset (g_sInstaRamSalesTexture) as Texture;
		}
		else
		{
			m_superCopConsumable.m_texture = ZalnoviaCore.LocaliseAsset (g_sSuperCopSalesTexture + "2x") as Texture;
			m_instaRamConsumable.m_texture = ZalnoviaCore.LocaliseAsset (g_sInstaRamSalesTexture + "2x") as Texture;
		}

		m_scoreTimeRecordAchievedIcon.m_texture = ZalnoviaCore.LocaliseAsset (g_sScoreTimeRecordTexture) as Texture;
		m_scoreTimeRecordAchievedRaceIcon.m_texture = ZalnoviaCore.LocaliseAsset (g_sScoreTimeRecordTexture) as Texture;
		
		// OnGUI does not run on a disabled component, so nothing draws until an entry method sets
		// enabled.
		enabled = false;

		// m_scorePanel is built in code. Its computed pixel rect gives the success page its width
		// and height, the column widths in DisplayScoreLine, and the anchor for the record icons.
		m_scorePanel = new GUIManager.GUIImage();
		m_scorePanel.m_fPosX = 0.0f;
		m_scorePanel.m_fPosY = 0.0f;
		m_scorePanel.m_fWidth = k_fPageWidth;
		m_scorePanel.m_fAspectRatio = k_fScorePageAspectRatio;

		float puposef = k_fPageWidth;
		m_scorePanel.ComputeRect(null, puposef * Screen.height);

		// Lowercased once here, so every StartPurchaseStoreProduct call from this class gets the
		// lowercase id.
		m_sInGameSuperCopPackId = m_sInGameSuperCopPackId.ToLower();
		m_sInGameInstaRamPackId = m_sInGameInstaRamPackId.ToLower();

		m_facebookButton.ComputeRect(null, -1.0f);
		m_twitterButton.ComputeRect(null, -1.0f);
		if( m_WatchVideoButton != null ) m_WatchVideoButton.ComputeRect(null, -1.0f);
	
		// This value is derived from the super cop image's configured Y and is reused for both
		// sales images. Each image is then centred horizontally. For example, on a 1920 px screen
		// an 800 px wide image gets x = (1920 − 800) × 0.5 = 560.
		float nuposy = 1.0f - m_superCopConsumable.m_fPosY - 0.14999998f;
		m_superCopConsumable.ComputeRect(null, nuposy * Screen.height);
		m_superCopConsumable.m_pixelRect.x = (Screen.width - m_superCopConsumable.m_pixelRect.width) * 0.5f;
		m_instaRamConsumable.ComputeRect(null, nuposy * Screen.height);
		m_instaRamConsumable.m_pixelRect.x = (Screen.width - m_instaRamConsumable.m_pixelRect.width) * 0.5f;

		// The buy and cancel buttons are laid out relative to the super cop image, and their texts
		// relative to the buttons. SalesPage uses these same positions for the insta-ram page, so
		// both sales images must share a size.
		m_buyConsumableButton.ComputeRect(m_superCopConsumable.m_pixelRect);
		m_buyConsumableText.ComputeRect(m_buyConsumableButton.m_pixelRect);
		m_packConsumableText.ComputeRect(m_buyConsumableButton.m_pixelRect);
		m_costConsumableText.ComputeRect(m_buyConsumableButton.m_pixelRect);

		m_cancelConsumableButton.ComputeRect(m_superCopConsumable.m_pixelRect);
		m_cancelConsumableText.ComputeRect(m_cancelConsumableButton.m_pixelRect);
		
		// Push buttons are created once here and drawn on the failure page each frame.
		m_superCopPushButton.Create();
		m_instaRamPushButton.Create();

		// The frustration background is sized from 65% of screen height and centred horizontally.
		// Its rect is the parent for the title, button and every offer's icon and text.
		m_frustrationPanelBackground.ComputeRect( null, Screen.height * k_fPageHeight );
		m_frustrationPanelBackground.m_pixelRect.x = (Screen.width - m_frustrationPanelBackground.m_pixelRect.width) * 0.5f;

		m_frustrationPanelTitle.m_sText = ZalnoviaCore.Localise(m_frustrationPanelTitle.m_sText, k_sLanguageSheet);
		m_frustrationPanelTitle.ComputeRect( m_frustrationPanelBackground.m_pixelRect );
		m_frustrationPanelButton.ComputeRect( m_frustrationPanelBackground.m_pixelRect );
		m_frustrationPanelPack.m_sText = ZalnoviaCore.Localise(m_frustrationPanelPack.m_sText, k_sLanguageSheet);
		// Keeps the localised pack format string. DrawFrustrationPanel overwrites
		// m_frustrationPanelPack.m_sText with the formatted result and needs the original to
		// format again for a new pick.
		m_sPackText = m_frustrationPanelPack.m_sText;
		m_frustrationPanelPack.ComputeRect( m_frustrationPanelButton.m_pixelRect );
		m_frustrationPanelBuy.m_sText = ZalnoviaCore.Localise(m_frustrationPanelBuy.m_sText, k_sLanguageSheet);
		m_frustrationPanelBuy.ComputeRect( m_frustrationPanelButton.m_pixelRect );
		m_frustrationPanelCost.ComputeRect( m_frustrationPanelButton.m_pixelRect );
		if( m_frustrationPanels != null )
		{
			foreach( FrustrationPanel panel in m_frustrationPanels )
			{
				panel.m_frustrationPanelIcon.ComputeRect( m_frustrationPanelBackground.m_pixelRect );
				panel.m_frustrationPanelText.m_sText = ZalnoviaCore.Localise(panel.m_frustrationPanelText.m_sText, k_sLanguageSheet);
				panel.m_frustrationPanelText.ComputeRect( m_frustrationPanelBackground.m_pixelRect );
				// Price and quantity are looked up with the id as configured, before it is
				// lowercased below. The quantity falls back to k_nDefaultAmount.
				panel.m_sCost = GameManager.Get.GetStoreProductPriceFull( panel.m_sStoreItem );
				panel.m_sPack = GameManager.Get.GetProductQuantity( panel.m_sStoreItem, k_nDefaultAmount ).ToString();
				panel.m_sStoreItem = panel.m_sStoreItem.ToLower();
			}
		}
		// Seeded from the clock's tick count cast to int. Used only for the frustration-offer
		// pick.
		m_random = new System.Random( (int)System.DateTime.Now.Ticks );

		// Handle purchases that might complete after this closes
		ZalnoviaSingleton<ZalnoviaStore>.Get.PurchaseComplete += PurchaseComplete;
		// Failure and cancellation both go to the same handler, which re-enables the frustration
		// buy button.
		ZalnoviaSingleton<ZalnoviaStore>.Get.PurchaseHasFailed += PurchaseFailedCancelled;
		ZalnoviaSingleton<ZalnoviaStore>.Get.PurchaseIsCancelled += PurchaseFailedCancelled;
	}
	
	/// <summary>
	/// Runs only while the component is enabled. It dispatches on m_eCurrentPage each GUI event, so
	/// a page method may run several times per frame (layout and repaint).
	/// </summary>
	void OnGUI()
	{
		if (m_eCurrentPage == EMenuPage.kNone)
			return;
		
		if( GUIManager.Get )
		{
			// Styles are fetched lazily once GUIManager exists and cached, so FindStyle runs only
			// until the first success.
			if( m_WatchButtonTextStyle == null ) m_WatchButtonTextStyle = GUIManager.Skin.FindStyle(m_WatchVideoButtonTextStyle);
			if( m_WatchButtonLongTextStyle == null ) m_WatchButtonLongTextStyle = GUIManager.Skin.FindStyle(m_WatchVideoLongButtonTextStyle);
		}
	
		GUIManager.SetGUISkin();
		switch (m_eCurrentPage)
		{
		case EMenuPage.kNone:
			break;
		case EMenuPage.kMain:
			// On the pause page the frustration panel appears only after m_bPauseMenuShown has
			// been set by the restart button logic. m_bMakingPurchase keeps the panel up while a
			// purchase is pending, even once GameManager stops asking for it.
			if(m_bMakingPurchase || (m_bPauseMenuShown && GameManager.Get.ShowFrustrationPanel && m_frustrationPanels != null && m_frustrationPanels.Length > 0))
			{
				DrawFrustrationPanel();
			}
			else
			{
				MainPage();
			}
			break;
		case EMenuPage.kSuccess:
			SuccessPage();
			break;
		case EMenuPage.kFailure:
			// On the failure page the panel replaces the page whenever GameManager asks for it and
			// offers exist, without the m_bPauseMenuShown step.
			if( m_bMakingPurchase || (GameManager.Get.ShowFrustrationPanel && m_frustrationPanels != null && m_frustrationPanels.Length > 0))
			{
				DrawFrustrationPanel();
			}
			else
			{
				FailurePage();
			}
			break;
		case EMenuPage.kLoading:
			LoadingPage();
			break;
		case EMenuPage.kSales:
			SalesPage();
			break;
		}
	}
	
	/// <summary>
	/// Draws the pause page frame and title, then fills the centre with GUIManager's options
	/// layout, or with the debug toggles when m_bDebugMenu is set. The nav band offers restart,
	/// quit, store and resume.
	/// </summary>
	void MainPage()
	{
		int nWidth = (int)(Screen.width * k_fPageWidth);
		int nHeight = (int)(Screen.height * k_fPageHeight);
		Color oldColor = GUI.color;

		BeginPage(nWidth, nHeight, m_colorBackPanel, m_colorPausePanel, m_colorBackPanel);
		
		GUILayout.BeginVertical(GUILayout.Height(k_fTopBarHeight * nHeight));
		GUILayout.FlexibleSpace();
		GUILayout.Space((k_fTitleOffset) * Screen.height);
		GUI.color = m_colorPauseTitle;
		GUILayout.Label(g_sMainMenuTitle, GUIManager.Get.m_headingGUIStyle, GUILayout.Width(nWidth));
		GUI.color = oldColor;
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		EndPage(false);
		
		if( m_bDebugMenu )
		{
			DrawDebugOptions(k_fDebugButtonsLeft, k_fDebugButtonsTop);
		}
		else
		{
			// On a 1920x1080 screen the options area works out as follows. optionX is 0.125 and
			// optionY is 0.125. The inset is 0.15 × 0.75 = 0.1125 across; the margins are 0.05 ×
			// 0.65 = 0.0325 and 0.2 × 0.65 = 0.13 down. This gives x 0.2375, y 0.2875, width 0.525
			// and height 0.325 as screen fractions.
			float optionX = (1.0f - k_fPageWidth) * 0.5f;
			float optionY = (1.0f - k_fPageHeight) * 0.5f + k_fPageOffsetY;
			float nWidthf = k_fDebugButtonsLeft * nWidth / Screen.width;
			float nHeightf = 0.05f * nHeight / Screen.height;
			float nRestrictY = k_fNavButtonWidth * nHeight / Screen.height;

			GUIManager.Get.DrawOptionsLayout( optionX + nWidthf, optionY + nRestrictY + nHeightf, k_fPageWidth - nWidthf * 2.0f, k_fPageHeight - ((nRestrictY + nHeightf) * 2.0f));
		}
			
		// Arguments in order: restart, quit, store, no continue, no bounce, and resume in the
		// right-hand slot.
		DisplayNavPanel(true, true, true, false, false, true);
	}
	
	/// <summary>
	/// Grid of debug toggles, four per row. Each toggle compares GUIOptionToggle's result with its
	/// stored flag. On a change it applies the new state to every object found and stores the flag.
	/// Lookups run on every GUI call, so this page is costly.
	/// </summary>
	void DrawDebugOptions(float x, float y)
	{
		float startX = x;
		float startY = y;
		
		DebugGUI db = GetComponent<DebugGUI>();
		if(db) 
		{
			// The FPS toggle appears only when a DebugGUI component sits on this GameObject. Its
			// change is mirrored into GameManager.IsDebugGUIOn.
			bool value = GUIManager.Get.GUIOptionToggle( db.enabled, false, startX, startY, null, "FPS CLOCK", string.Empty );
			if (value != db.enabled)
			{
				db.enabled = value;
				GameManager.Get.IsDebugGUIOn = value;
			}
			
			startX += k_fDebugButtonSpacingX;
		}

		// Only non-kinematic bodies are counted. Turning the toggle off makes every body
		// kinematic; turning it on makes every body non-kinematic, including bodies that started
		// kinematic.
		Rigidbody[] rigidbodies = FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[];
		int rigidbodyCount = 0;
		int i = 0;
		for( i = 0; i < rigidbodies.Length; ++i )
			if( !rigidbodies[i].isKinematic ) ++rigidbodyCount;
		
		bool rigidbodiesactive = GUIManager.Get.GUIOptionToggle( m_bDebugRBs, false, startX, startY, null, "RIGIDBODIES", rigidbodyCount.ToString() );
		if( rigidbodiesactive != m_bDebugRBs )
		{
			foreach( Rigidbody rb in rigidbodies )
				rb.isKinematic = !rigidbodiesactive;
			
			m_bDebugRBs = rigidbodiesactive;
		}
		
		startX += k_fDebugButtonSpacingX;
		
		// FindObjectsOfType returns only active objects, so joints deactivated by this toggle are
		// not found again on a later pass.
		Joint[] joints = FindObjectsOfType(typeof(Joint)) as Joint[];
		
		bool jointsactive = GUIManager.Get.GUIOptionToggle( m_bDebugJoints, false, startX, startY, null, "JOINTS", joints.Length.ToString());
		if( jointsactive != m_bDebugJoints )
		{
			foreach( Joint j in joints )
				j.gameObject.active = jointsactive;
			
			m_bDebugJoints = jointsactive;
		}
		
		startX += k_fDebugButtonSpacingX;
		
		// Resources.FindObjectsOfTypeAll also returns inactive objects, which lets props
		// deactivated here be found and reactivated later. The count shows props whose collider is
		// enabled.
		PropController[] props = Resources.FindObjectsOfTypeAll( typeof(PropController) ) as PropController[];
		int propCount = 0;
		for( i = 0; i < props.Length; ++i )
			if( props[i].collider.enabled ) ++propCount;
		
		bool propsactive = GUIManager.Get.GUIOptionToggle( m_bDebugProps, false, startX, startY, null, "PROPS", propCount.ToString());
		if( propsactive != m_bDebugProps )
		{
			foreach( PropController p in props )
				p.gameObject.active = propsactive;
			
			m_bDebugProps = propsactive;
		}
		
		startX += k_fDebugButtonSpacingX;

		// Passed false as the current state, so the toggle acts as a one-shot button. When it
		// returns true, each non-kinematic body is logged with its GameObject as the log context.
		if( GUIManager.Get.GUIOptionToggle( false, false, startX, startY, null, "DUMP RIGIDBODIES", rigidbodyCount.ToString(), true ) )
		{
			Debug.Log( rigidbodyCount.ToString() + " Active Rigidbodies:" );
			foreach( Rigidbody rb in rigidbodies )
				if( !rb.isKinematic ) Debug.Log(rb.name, rb.gameObject);
		}
		
		startX = x;
		startY += k_fDebugButtonSpacingY;
		
		Collider[] colliders = FindObjectsOfType(typeof(Collider)) as Collider[];
		int colliderCount = 0;
		for( i = 0; i < colliders.Length; ++i )
			if( colliders[i].enabled ) ++colliderCount;
		
		bool collidersactive = GUIManager.Get.GUIOptionToggle( m_bDebugColliders, false, startX, startY, null, "COLLIDERS", colliderCount.ToString());
		if( collidersactive != m_bDebugColliders )
		{
			// Colliders on GameObjects carrying a RoadAIJunction are left untouched by this toggle
			// and by the box collider toggle.
			foreach( Collider c in colliders )
				if( c.gameObject.GetComponent( typeof(RoadAIJunction) ) == null )
					c.enabled = collidersactive;
			
			m_bDebugColliders = collidersactive;
		}
		
		startX += k_fDebugButtonSpacingX;
		
		MeshCollider[] meshcolliders = FindObjectsOfType(typeof(MeshCollider)) as MeshCollider[];
		int meshcolliderCount = 0;
		for( i = 0; i < meshcolliders.Length; ++i )
			if( meshcolliders[i].enabled ) ++meshcolliderCount;
		
		bool meshcollidersactive = GUIManager.Get.GUIOptionToggle( m_bDebugMeshColliders, false, startX, startY, null, "MESH COLLIDERS", meshcolliderCount.ToString());
		if( meshcollidersactive != m_bDebugMeshColliders )
		{
			foreach( MeshCollider c in meshcolliders )
				c.enabled = meshcollidersactive;
			
			m_bDebugMeshColliders = meshcollidersactive;
		}
		
		startX += k_fDebugButtonSpacingX;
		
		CapsuleCollider[] capsulecolliders = FindObjectsOfType(typeof(CapsuleCollider)) as CapsuleCollider[];
		int capsulecolliderCount = 0;
		for( i = 0; i < capsulecolliders.Length; ++i )
			if( capsulecolliders[i].enabled ) ++capsulecolliderCount;
		
		bool capsulecollidersactive = GUIManager.Get.GUIOptionToggle( m_bDebugCapColliders, false, startX, startY, null, "CAPSULE COLLIDERS", capsulecolliderCount.ToString());
		if( capsulecollidersactive != m_bDebugCapColliders )
		{
			foreach( CapsuleCollider c in capsulecolliders )
				c.enabled = capsulecollidersactive;
			
			m_bDebugCapColliders = capsulecollidersactive;
		}
		
		startX += k_fDebugButtonSpacingX;
		
		BoxCollider[] boxcolliders = FindObjectsOfType( typeof(BoxCollider) ) as BoxCollider[];
		int boxcollidersCount = 0;
		for( i = 0; i < boxcolliders.Length; ++i )
			if( boxcolliders[i].enabled ) ++boxcollidersCount;
		
		bool boxcollidersactive = GUIManager.Get.GUIOptionToggle( m_bDebugBoxColliders, false, startX, startY, null, "BOX COLLIDERS", boxcollidersCount.ToString());
		if( boxcollidersactive != m_bDebugBoxColliders )
		{
			foreach( BoxCollider c in boxcolliders )
				if( c.gameObject.GetComponent( typeof(RoadAIJunction) ) == null )
					c.enabled = boxcollidersactive;
			
			m_bDebugBoxColliders = boxcollidersactive;
		}
		
		startX += k_fDebugButtonSpacingX;
		
		// A collider counts as static when its GameObject has no Rigidbody and it is not a
		// trigger. Inactive objects are included because this uses FindObjectsOfTypeAll.
		Collider[] allcolliders = Resources.FindObjectsOfTypeAll( typeof(Collider) ) as Collider[];
		int staticCount = 0;
		for( i = 0; i < allcolliders.Length; ++i )
			if( allcolliders[i].gameObject.rigidbody == null && !allcolliders[i].isTrigger ) ++staticCount;

		if( GUIManager.Get.GUIOptionToggle( false, false, startX, startY, null, "DUMP STATIC COLLIDERS", staticCount.ToString(), true ) )
		{
			Debug.Log( staticCount.ToString() + " Static Colliders:" );
			for( i = 0; i < allcolliders.Length; ++i )
				if( allcolliders[i].gameObject.rigidbody == null && !allcolliders[i].isTrigger ) Debug.Log(allcolliders[i].name, allcolliders[i].gameObject);
		}

		startX = x;
		startY += k_fDebugButtonSpacingY;

		TrafficAI[] traffic = FindObjectsOfType( typeof(TrafficAI) ) as TrafficAI[];
		bool trafficactive = GUIManager.Get.GUIOptionToggle( m_bDebugTraffic, false, startX, startY, null, "TRAFFIC", traffic.Length.ToString());
		if( trafficactive != m_bDebugTraffic )
		{
			foreach( TrafficAI t in traffic )
				t.gameObject.active = trafficactive;
			
			// The traffic manager is toggled along with the traffic cars, so hidden traffic stays
			// hidden.
			TrafficManager.Get.enabled = trafficactive;
			m_bDebugTraffic = trafficactive;
		}
		
		startX += k_fDebugButtonSpacingX;
		
		RoadAISection[] roads = Resources.FindObjectsOfTypeAll( typeof(RoadAISection) ) as RoadAISection[];
		bool roadsactive = GUIManager.Get.GUIOptionToggle( m_bDebugRoads, false, startX, startY, null, "ROADS", roads.Length.ToString());
		if( roadsactive != m_bDebugRoads )
		{
			foreach( RoadAISection r in roads )
				r.gameObject.active = roadsactive;
			
			m_bDebugRoads = roadsactive;
		}

		startX += k_fDebugButtonSpacingX;

		NavigateAI[] navigateAIs = FindObjectsOfType( typeof(NavigateAI) ) as NavigateAI[];
		bool navigateAIactive = GUIManager.Get.GUIOptionToggle( m_bDebugDriveAI, false, startX, startY, null, "NAVIGATE AI", navigateAIs.Length.ToString());
		if( navigateAIactive != m_bDebugDriveAI )
		{
			foreach( NavigateAI d in navigateAIs )
				d.enabled = navigateAIactive;
			
			m_bDebugDriveAI = navigateAIactive;
		}
		
		startX += k_fDebugButtonSpacingX;

		CarPhysics[] carPhysics = FindObjectsOfType( typeof(CarPhysics) ) as CarPhysics[];
		bool carPhysicsactive = GUIManager.Get.GUIOptionToggle( m_bDebugCarPhysics, false, startX, startY, null, "CAR PHYSICS", carPhysics.Length.ToString());
		if( carPhysicsactive != m_bDebugCarPhysics )
		{
			foreach( CarPhysics d in carPhysics )
				d.enabled = carPhysicsactive;
			
			m_bDebugCarPhysics = carPhysicsactive;
		}

		startX += k_fDebugButtonSpacingX;

		startX = x;
		startY += k_fDebugButtonSpacingY;
		
		// The VFX toggle uses the CarPhysics list fetched just above. It sets m_bUpdateVFX on each
		// car rather than enabling or disabling components.
		bool updateVFXactive = GUIManager.Get.GUIOptionToggle( m_bDebugUpdateVFX, false, startX, startY, null, "UPDATE VFX", carPhysics.Length.ToString());
		if( updateVFXactive != m_bDebugUpdateVFX )
		{
			foreach( CarPhysics d in carPhysics )
				d.m_bUpdateVFX = updateVFXactive;
			
			m_bDebugUpdateVFX = updateVFXactive;
		}

		startX += k_fDebugButtonSpacingX;

		Renderer[] renderers = FindObjectsOfType(typeof(Renderer)) as Renderer[];
		bool renderersAreactive = GUIManager.Get.GUIOptionToggle( m_bDebugRenderers, false, startX, startY, null, "RENDERERS", renderers.Length.ToString());
		if( renderersAreactive != m_bDebugRenderers )
		{
			// Renderers are skipped if their GameObject carries a UIToolkit, RoadAISection or
			// RoadAIJunction. The HUD and road toggles handle those objects separately.
			foreach( Renderer r in renderers )
				if( r.gameObject.GetComponent( typeof( UIToolkit ) ) == null
					&& r.gameObject.GetComponent( typeof( RoadAISection ) ) == null
					&& r.gameObject.GetComponent( typeof( RoadAIJunction ) ) == null)
					r.enabled = renderersAreactive;
			
			m_bDebugRenderers = renderersAreactive;
		}
		
		startX += k_fDebugButtonSpacingX;
		
		UIToolkit[] hudtoolkits = Resources.FindObjectsOfTypeAll( typeof(UIToolkit) ) as UIToolkit[];
		bool hudActive = GUIManager.Get.GUIOptionToggle( m_bDebugHUD, false, startX, startY, null, "HUD", hudtoolkits.Length.ToString());
		if( hudActive != m_bDebugHUD )
		{
			foreach( UIToolkit ht in hudtoolkits )
				ht.gameObject.active = hudActive;
			
			m_bDebugHUD = hudActive;
		}
		
		startX += k_fDebugButtonSpacingX;
		
		Skidmarks[] skidmarks = Resources.FindObjectsOfTypeAll( typeof(Skidmarks) ) as Skidmarks[];
		bool skidmarksactive = GUIManager.Get.GUIOptionToggle( m_bDebugSkidmarks, false, startX, startY, null, "SKIDMARKS", skidmarks.Length.ToString());
		if( skidmarksactive != m_bDebugSkidmarks )
		{
			foreach( Skidmarks s in skidmarks )
				s.gameObject.active = skidmarksactive;
			
			m_bDebugSkidmarks = skidmarksactive;
		}
		
		startX += k_fDebugButtonSpacingX;

		startX = x;
		startY += k_fDebugButtonSpacingY;
	}
	
	/// <summary>
	/// Drives the success sequence. Each frame it draws the title, a centre panel chosen by
	/// m_eScoreScreenState (score lines, reward rows or the special image) and the star bar. It
	/// then moves the state forward, skipping reward steps with nothing to show and waiting for
	/// Continue where needed. Tutorial levels jump straight to the rewards.
	/// </summary>
	void SuccessPage()
	{
		// An x of 0 means the record icon rects have not been computed yet. Each icon is moved
		// left by the width difference between the localised time label and "TIME :". For example,
		// a 150 px label against 100 px moves the icons 50 px left.
		if( m_scoreTimeRecordAchievedIcon.m_pixelRect.x == 0.0f )
		{
			Vector2 bearSize = GUIManager.Get.m_bodyGUIStyle.CalcSize(new GUIContent("TIME :"));
			Vector2 bearSize2 = GUIManager.Get.m_bodyGUIStyle.CalcSize(new GUIContent(g_sScoreTimeLabel));
			float bearDelta = bearSize2.x - bearSize.x;

			m_scoreTimeRecordAchievedIcon.ComputeRect(m_scorePanel);
			m_scoreTimeRecordAchievedRaceIcon.ComputeRect(m_scorePanel);
			m_scoreTimeRecordAchievedIcon.m_pixelRect.x -= bearDelta;
			m_scoreTimeRecordAchievedRaceIcon.m_pixelRect.x -= bearDelta;
		}

		int nWidth = (int)m_scorePanel.m_pixelRect.width;
		int nHeight = (int)m_scorePanel.m_pixelRect.height;
		Color oldColor = GUI.color;

		// Captured before this frame's state changes. The review check below then fires only on
		// the frame the state first becomes a done state, and the nav panel appears from the next
		// frame on.
		bool bWasOnFinalPage = (m_eScoreScreenState == EScoreState.kScoreDone || m_eScoreScreenState == EScoreState.kRewardDone || m_eScoreScreenState == EScoreState.kSpecialDone);

		// Tutorials force kRewardDone, so every reward row is revealed at once. There are no score
		// lines, stars or Continue step, and the nav panel appears from the second frame.
		if (GameManager.Get.CurrentLevelType == GameManager.ELevelType.k_eTutorial)
		{
			m_eScoreScreenState = EScoreState.kRewardDone;

			BeginPage(nWidth, nHeight, m_colorBackPanel, m_colorSuccessPanel, m_colorSuccessPanel);
			
			GUILayout.BeginVertical(GUILayout.Width(nWidth), GUILayout.Height(nHeight));
			
			float fHeaderHeight = k_fTopBarHeight * nHeight;
			float fFooterHeight = k_fBottomBarHeight * nHeight;
			float fCentreHeight = nHeight - fHeaderHeight - fFooterHeight;
			
			GUILayout.BeginHorizontal(GUILayout.Height(fHeaderHeight));
			GUILayout.BeginVertical(GUILayout.Height(fHeaderHeight));
			GUILayout.FlexibleSpace();
			GUILayout.Space((k_fTitleOffset) * Screen.height);
			GUI.color = m_colorSuccessTitle;
			GUILayout.Label(m_sMessage, GUIManager.Get.m_headingGUIStyle, GUILayout.Width(nWidth));
			GUI.color = oldColor;
			GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal(GUILayout.Height(fCentreHeight));
			
			GameManager.RewardRecord rewards = GameManager.Get.LastLevelCompleteRewards;
			DrawRewardPanel( ref rewards, nWidth, (int)fCentreHeight );
			
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal(GUILayout.Height(fFooterHeight));
			GUILayout.EndHorizontal();
			
			GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
			
			EndPage(false);

		}
		else
		{
			// Recalculated every frame, because the score lines and stars read it while they
			// animate.
			LevelManager.ScoreRecord scoreRecord = LevelManager.Get.CalcLevelScore();
			GameManager.RewardRecord rewards = GameManager.Get.LastLevelCompleteRewards;
		
			BeginPage(nWidth, nHeight, m_colorBackPanel, m_colorSuccessPanel, m_colorSuccessPanel);
			
			GUILayout.BeginVertical(GUILayout.Width(nWidth), GUILayout.Height(nHeight));
			
			float fHeaderHeight = k_fTopBarHeight * nHeight;
			float fFooterHeight = k_fBottomBarHeight * nHeight;
			float fCentreHeight = nHeight - fHeaderHeight - fFooterHeight;
			
			GUILayout.BeginHorizontal(GUILayout.Height(fHeaderHeight));
			GUILayout.BeginVertical(GUILayout.Height(fHeaderHeight));
			GUILayout.FlexibleSpace();
			GUILayout.Space((k_fTitleOffset) * Screen.height);
			// The title follows the state range: the level message through kScoreWaitForUser, the
			// rewards header through kRewardWaitForUser, and the special header in black after
			// that.
			if (m_eScoreScreenState <= EScoreState.kScoreWaitForUser)
			{
				GUI.color = m_colorSuccessTitle;
				GUILayout.Label(m_sMessage, GUIManager.Get.m_headingGUIStyle, GUILayout.Width(nWidth));
				GUI.color = oldColor;
			}
			else if (m_eScoreScreenState <= EScoreState.kRewardWaitForUser)
			{
				GUI.color = m_colorRewardTitle;
				GUILayout.Label(g_sRewardsHeader, GUIManager.Get.m_headingGUIStyle, GUILayout.Width(nWidth));
				GUI.color = oldColor;
			}
			else
			{
				GUI.color = Color.black;
				GUILayout.Label(g_sSpecialHeader, GUIManager.Get.m_headingGUIStyle, GUILayout.Width(nWidth));
				GUI.color = oldColor;
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal(GUILayout.Height(fCentreHeight));
			
			if (m_eScoreScreenState <= EScoreState.kScoreWaitForUser)
				DrawScorePanel(ref scoreRecord, nWidth, (int)fCentreHeight);
			else if (m_eScoreScreenState <= EScoreState.kRewardWaitForUser)
				DrawRewardPanel(ref rewards, nWidth, (int)fCentreHeight);
			else
				DrawSpecialRewardPanel(ref rewards, nWidth, (int)fCentreHeight);
			
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal(GUILayout.Height(fFooterHeight));
			DrawScoreStarsBar(ref scoreRecord, nWidth, (int)fFooterHeight);
			GUILayout.EndHorizontal();
			
			GUILayout.FlexibleSpace();
			GUILayout.EndVertical();

			// The record icon is shown while the score lines are visible, if the level time is at
			// or under the friend record time. Race levels use their own icon.
			if( m_eScoreScreenState <= EScoreState.kScoreWaitForUser && scoreRecord.m_nTime <= GameManager.Get.GetLevelFriendRecordTime( GameManager.Get.CurrentLevelIndex ) )
			{		
				if(LevelManager.Get.IsARace())
					m_scoreTimeRecordAchievedRaceIcon.Draw();
				else
					m_scoreTimeRecordAchievedIcon.Draw();
			}
			
			EndPage(false);

			// A reward step is needed if any reward field is set. The special step is needed when
			// m_nSpecial is not −1.
			bool bRewardRequiresUser = rewards.m_nRankIndex != -1 || rewards.m_nLevelIndex != -1 || rewards.m_nVehicleIndex != -1 || rewards.m_consumables.Count > 0 || rewards.m_nDonutPieces != -1;
			bool bSpecialRequiresUser = rewards.m_nSpecial != -1;

			// These checks run in sequence, so one frame can pass several states. For example,
			// with only a vehicle reward, kRewardRank skips to kRewardLevel and then to
			// kRewardVehicle within one frame. Each skip resets the row timer. With no rewards and
			// no special, the state stays at kScoreDone.
			if (m_eScoreScreenState == EScoreState.kScoreDone)
			{
				if (bRewardRequiresUser || bSpecialRequiresUser)
					m_eScoreScreenState++;
			}

			if (m_eScoreScreenState == EScoreState.kRewardRank && rewards.m_nRankIndex == -1)
			{
				m_eScoreScreenState++;
				m_fScoreTimer = 0.0f;
			}
			if (m_eScoreScreenState == EScoreState.kRewardLevel && rewards.m_nLevelIndex == -1)
			{
				m_eScoreScreenState++;
				m_fScoreTimer = 0.0f;
			}
			if (m_eScoreScreenState == EScoreState.kRewardVehicle && rewards.m_nVehicleIndex == -1)
			{
				m_eScoreScreenState++;
				m_fScoreTimer = 0.0f;
			}
			if (m_eScoreScreenState == EScoreState.kRewardConsumable && rewards.m_consumables.Count <= 0)
			{
				m_eScoreScreenState++;
				m_fScoreTimer = 0.0f;
			}
			if (m_eScoreScreenState == EScoreState.kRewardDonut && rewards.m_nDonutPieces == -1)
			{
				m_eScoreScreenState++;
				m_fScoreTimer = 0.0f;
			}
			// If there is only a special and no rewards, the state runs from kRewardRank through
			// every skip to kRewardDone. It then moves on to kRewardWaitForUser and, with no
			// rewards, to kSpecialDone in the same frame. With both, the state stops at
			// kRewardWaitForUser until Continue is pressed.
			if( m_eScoreScreenState == EScoreState.kRewardDone && bSpecialRequiresUser)
			{
				m_eScoreScreenState++;
			}
			if( m_eScoreScreenState == EScoreState.kRewardWaitForUser && !bRewardRequiresUser)
			{
				m_eScoreScreenState++;
			}
			
			if (bRewardRequiresUser || bSpecialRequiresUser)
			{
				// kScoreWaitForUser is reached only when a reward or special follows. Continue
				// moves on to kRewardRank, and the skip chain runs on the next frame.
				if (m_eScoreScreenState == EScoreState.kScoreWaitForUser)
				{
					if (ContinueButton())
					{
						m_eScoreScreenState++;
						GUIManager.Get.PlaySound(GUIManager.EGUISound.k_ePause);
					}
				}
				else if (bRewardRequiresUser && m_eScoreScreenState >= EScoreState.kRewardRank && m_eScoreScreenState <= EScoreState.kRewardDonut)
				{
					// Each reward row is timed with LevelManager.DeltaRealTime and advances after
					// k_fRewardLineTime seconds.
					m_fScoreTimer += LevelManager.DeltaRealTime;
					
					if (m_fScoreTimer >= k_fRewardLineTime)
					{
						m_eScoreScreenState++;
						m_fScoreTimer = 0.0f;
					
						// The sound plays only when another reward row is revealed, not on the
						// step into kRewardDone.
						if (m_eScoreScreenState <= EScoreState.kRewardDonut)
						{
							GUIManager.Get.PlaySound(GUIManager.EGUISound.k_ePause);
						}
					}
				}
				else if (bSpecialRequiresUser && m_eScoreScreenState == EScoreState.kRewardWaitForUser)
				{
					if (ContinueButton())
					{
						m_eScoreScreenState++;
						GUIManager.Get.PlaySound(GUIManager.EGUISound.k_ePause);
					}
				}
			}
		}

		if (m_eScoreScreenState == EScoreState.kScoreDone || m_eScoreScreenState == EScoreState.kRewardDone || m_eScoreScreenState == EScoreState.kSpecialDone)
		{
			// Requires the stored key to be 0, a level that is not a tutorial and a stored high
			// score of exactly 10 for this level.
			if (!bWasOnFinalPage)
			{
				// just finished
				if (EncryptedPlayerPrefs.GetInt(k_sReviewKey, 0) == 0 && GameManager.Get.GetLevelType(GameManager.Get.CurrentLevelIndex) != GameManager.ELevelType.k_eTutorial && GameManager.Get.GetLevelHighScore(GameManager.Get.CurrentLevelIndex) == 10)
				{
					// first time success & high score 10 - possibly time for an app review

					EncryptedPlayerPrefs.SetInt(k_sReviewKey, 1);
					GameManager.Get.AskForReview();
				}
			}
			else
			{
				// From the frame after the sequence ends: restart, quit, store and continue, with
				// no resume.
				DisplayNavPanel(true, true, true, true, false, false);
			}
		}
		
		GUI.color = oldColor;
	}
	
	/// <summary>
	/// Draws a heading-style message centred vertically in a column the width of the page.
	/// </summary>
	void DrawSuccessMessagePanel(string sMessage, int nPageWidth, int nPanelHeight)
	{
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		GUILayout.Label(sMessage, GUIManager.Get.m_headingGUIStyle, GUILayout.Width(nPageWidth));
		GUILayout.FlexibleSpace();

		GUILayout.EndVertical();
	}
	
	/// <summary>
	/// Draws the four stat lines and a final line. Each stat line returns the points it shows this
	/// frame (0 before it is reached, the running count while it animates, the full value after).
	/// Their sum goes to the final line with grade 6 so no cup is drawn. Race levels show position
	/// instead of time.
	/// </summary>
	void DrawScorePanel(ref LevelManager.ScoreRecord scoreRecord, int nPanelWidth, int nPanelHeight)
	{
		GUILayout.BeginVertical( GUILayout.Width(nPanelWidth), GUILayout.Height(nPanelHeight) );
		
		int nPoints = 0;
		
		GUILayout.FlexibleSpace();
		if( LevelManager.Get.IsARace() )
		{
			nPoints += DisplayScoreLine(EScoreState.kTime, g_sScoreRacePosLabel, scoreRecord.m_nTime, scoreRecord.m_nTimePoints, scoreRecord.m_nTimeGrade, EScoreFormat.kRacePosition);
		}
		else
		{
			nPoints += DisplayScoreLine(EScoreState.kTime, g_sScoreTimeLabel, scoreRecord.m_nTime, scoreRecord.m_nTimePoints, scoreRecord.m_nTimeGrade, EScoreFormat.kTime);
		}
		GUILayout.FlexibleSpace();
		nPoints += DisplayScoreLine(EScoreState.kHealth, g_sScoreHealthLabel, scoreRecord.m_nHealth, scoreRecord.m_nHealthPoints, scoreRecord.m_nHealthGrade, EScoreFormat.kPercentage);
		GUILayout.FlexibleSpace();
		nPoints += DisplayScoreLine(EScoreState.kFelonKills, m_sScoreFelonKillsLabel, scoreRecord.m_nFelonKills, scoreRecord.m_nFelonKillPoints, scoreRecord.m_nFelonKillGrade);
		GUILayout.FlexibleSpace();
		nPoints += DisplayScoreLine(EScoreState.kCopKills, g_sScoreCopKillsLabel, scoreRecord.m_nCopKills, scoreRecord.m_nCopKillPoints, scoreRecord.m_nCopKillGrade);
		GUILayout.FlexibleSpace();
		DisplayScoreLine(EScoreState.kFinal, g_sScoreFinalLabel, -1, nPoints, 6, EScoreFormat.kNone);
		GUILayout.FlexibleSpace();

		GUILayout.EndVertical();
	}
	
	/// <summary>
	/// Draws one score row: label, count, points and a grade icon. If this row's state is current,
	/// it counts up the shared counters and advances m_eScoreScreenState when its time is up. Rows
	/// not yet reached are drawn blank so the layout does not shift. Returns the points actually
	/// displayed.
	/// </summary>
	int DisplayScoreLine(EScoreState eScoreLine, string sLabel, int nStatCount, int nStatPoints, int nStatGrade, EScoreFormat eScoreFormat = EScoreFormat.kNumber)
	{
		GUILayout.BeginHorizontal();
		
		GUIStyle labelStyle = GUIManager.Get.m_bodyGUIStyle;
		bool bDisplay = true;

		// use the actual width - dont rely on this being the apply width
		int nWidth = (int)m_scorePanel.m_pixelRect.width;
		// Column widths add up to the full panel width: 0.35 + 0.05 + 0.2 × 3 = 1.0. For a 1000 px
		// panel they are 350, 50, 200, 200 and 200 px.
		int nLabelWidth = (int)(nWidth * k_fQuitButtonOffset);
		int nSpacerWidth = (int)(nWidth * 0.05f);
		int nStatCountWidth = (int)(nWidth * 0.2f);
		int nStatPointsWidth = (int)(nWidth * 0.2f);
		int nStatGradeWidth = (int)(nWidth * 0.2f);
		
		if( eScoreLine == EScoreState.kFinal)
		{
			labelStyle = GUIManager.Get.m_headingGUIStyle;
			// The final line is not counted up. It only holds the kFinal state for
			// k_fScoreLineTime, then advances to kStars and clears the counters.
			if ((int)m_eScoreScreenState >= (int)eScoreLine && m_eScoreScreenState == eScoreLine)
			{
				// show the final score (cumulative)

				m_fScoreTimer += LevelManager.DeltaRealTime;
				if (m_fScoreTimer >= k_fScoreLineTime)
				{
					m_eScoreScreenState++;
					m_fScoreTimer = 0.0f;
					m_nScoreStatCounter = m_nScorePointsCounter = 0;
				}
			}
		}
		else
		{
			// On the frame where the timer is about to reach the line time, grade 1 plays the
			// pause sound and grades 2 to 4 play the negative click. The grade is then forced to 6
			// so no cup shows while counting.
			if (m_eScoreScreenState == eScoreLine)
			{
				// animate this score line

				if (m_fScoreTimer >= k_fScoreLineTime - LevelManager.DeltaRealTime)
				{
					if (nStatGrade == 1)
						GUIManager.Get.PlaySound(GUIManager.EGUISound.k_ePause);
					else if (nStatGrade <= 4)
						GUIManager.Get.PlaySound(GUIManager.EGUISound.k_eClickNeg);
				}
				nStatGrade = 6;
				
				m_fScoreTimer += LevelManager.DeltaRealTime;
				
				// the more points you receive - the faster the stats bip upwards

				m_nScoreStatCounter += (int)Mathf.Max(nStatCount * (LevelManager.DeltaRealTime / k_fScoreLineTime), 1.0f);
				m_nScoreStatCounter = (m_nScoreStatCounter < nStatCount) ? m_nScoreStatCounter : nStatCount;
				m_nScorePointsCounter += (int)Mathf.Max(nStatPoints * (LevelManager.DeltaRealTime / k_fScoreLineTime), 1.0f);
				m_nScorePointsCounter = (m_nScorePointsCounter < nStatPoints) ? m_nScorePointsCounter : nStatPoints;

				nStatCount = m_nScoreStatCounter;
				nStatPoints = m_nScorePointsCounter;

				if( m_nScorePointsCounter < nStatPoints && m_nScorePointsCounter % 10 == 0)
				{
					// lets be above 10 to stop hundreds of sounds in one go
					GUIManager.Get.PlaySound(GUIManager.EGUISound.k_eTick);
				}
				
				if (m_fScoreTimer >= k_fScoreLineTime)
				{
					m_eScoreScreenState++;
					m_fScoreTimer = 0.0f;
					m_nScoreStatCounter = m_nScorePointsCounter = 0;
				}
			}
			else if ((int)m_eScoreScreenState < (int)eScoreLine)
			{
				sLabel = string.Empty;
				nStatCount = 0;
				nStatPoints = 0;
				eScoreFormat = EScoreFormat.kNone;
				bDisplay = false;
				nStatGrade = 6;
			}
		}
		
		// work out the display text
		
		string displayStatCountLabel = nStatCount.ToString();
		string displayStatPointsLabel = bDisplay ? nStatPoints.ToString() : string.Empty;
		
		switch( eScoreFormat )
		{
			case EScoreFormat.kNone:
				displayStatCountLabel = string.Empty;
				break;
			
			case EScoreFormat.kNumber:
				displayStatCountLabel = nStatCount.ToString();
				break;
			
			// Time is in hundredths of a second. For example, 12345 gives 2 minutes (12345 /
			// 6000), 3 seconds ((12345 − 12000) / 100) and 45 hundredths, shown as "2 : 03 . 45".
			case EScoreFormat.kTime:
				int nTime = nStatCount;
				int mins = nTime / (100 * 60);
				int secs = (nTime - (mins * (100 * 60))) / 100;
				int frac = nTime - (mins * (100 * 60)) - (secs * 100);
				displayStatCountLabel = string.Format("{0:0} : {1:00} . {2:00}", mins, secs, frac);
				break;
						
			// Race position is taken from the grade argument, not from the count.
			case EScoreFormat.kRacePosition:
				displayStatCountLabel = nStatGrade.ToString();
				break;
			
			case EScoreFormat.kPercentage:
				displayStatCountLabel = nStatCount.ToString() + "%";
				break;
		}
		
		// print out the text
		TextAnchor oldAlign = labelStyle.alignment;
		Color oldColor = GUI.color;

		GUILayout.FlexibleSpace();
		GUI.color = m_colorScoreStatName;
		labelStyle.alignment = TextAnchor.MiddleRight;
		GUILayout.Label( sLabel, labelStyle, GUILayout.Width(nLabelWidth));
		GUILayout.Space( nSpacerWidth );
		GUI.color = m_colorScoreStatNumber;
		labelStyle.alignment = TextAnchor.MiddleLeft;
		GUILayout.Label( displayStatCountLabel, labelStyle, GUILayout.Width(nStatCountWidth));
		GUI.color = m_colorScoreStatScore;
		labelStyle.alignment = TextAnchor.MiddleLeft;
		GUILayout.Label( displayStatPointsLabel, labelStyle, GUILayout.Width(nStatPointsWidth));
		
		// hijack!!!! display the stars for each section
		if( eScoreLine == EScoreState.kCopKills )
		{
			// The cop wrecks row shows a thumb instead of a cup. Grade 1 shows thumbs up and
			// grades 2 to 4 show thumbs down. A grade above 4, or a missing texture, leaves an
			// empty cell of the same width.
			if( nStatGrade <= 4 && m_textureThumbsDown != null && m_textureThumbsUp !=null )
			{
				Vector2 calcSize = labelStyle.CalcSize( new GUIContent( sLabel ) );
				
				if( nStatGrade > 1 && m_textureThumbsUp != null )
					GUILayout.Label( m_textureThumbsDown, labelStyle, GUILayout.Height(calcSize.y), GUILayout.Width(nStatGradeWidth));
				else
					GUILayout.Label( m_textureThumbsUp, labelStyle, GUILayout.Height(calcSize.y), GUILayout.Width(nStatGradeWidth));
			}
			else
			{
				GUILayout.Label( string.Empty, labelStyle, GUILayout.Width(nStatGradeWidth));
			}
		}
		else if( nStatGrade <= 4 && m_textureCup != null )
		{
			// Cup tint by grade: 1 gold, 2 silver, 3 and 4 bronze. Its height matches the label
			// text height.
			if( nStatGrade == 1 )
				GUI.color = m_colorGoldCup;
			else if( nStatGrade == 2 )
				GUI.color = m_colorSilverCup;
			else if( nStatGrade >= 3 )
				GUI.color = m_colorBronzeCup;
				
			labelStyle.alignment = TextAnchor.MiddleLeft;
			Vector2 calcSize = labelStyle.CalcSize( new GUIContent( sLabel ) );
			GUILayout.Label( m_textureCup, labelStyle, GUILayout.Height(calcSize.y), GUILayout.Width(nStatGradeWidth));
			GUI.color = oldColor;
		}
		else
		{
			GUILayout.Label( string.Empty, labelStyle, GUILayout.Width(nStatGradeWidth));
		}
		
		GUILayout.FlexibleSpace();
		
		labelStyle.alignment = oldAlign;
		GUI.color = oldColor;

		GUILayout.EndHorizontal();
		
		// The value is whatever was displayed: 0 for rows not reached, the running counter while
		// animating, and the full points afterwards.
		return nStatPoints;
	}
	
	/// <summary>
	/// Draws one row per reward present, in the same order as the reward states. A row's icon and
	/// text appear once m_eScoreScreenState reaches that row's step; earlier rows hold blank space
	/// of the same size.
	/// </summary>
	void DrawRewardPanel(ref GameManager.RewardRecord rewards, int nPanelWidth, int nPanelHeight)
	{
		int nIconWidth = (int)(nPanelWidth * 0.25f);
		int nNameWidth = (int)(nPanelWidth * 0.20f);
		int nSpacerWidth = (int)(nPanelWidth * 0.02f);
		int nStatPointsWidth = (int)(nPanelWidth * 0.5f);

		int nIconHeight = (int)(nPanelHeight * 0.25f);
		int nSpacerHeight = (int)(nPanelHeight * 0.0f);

		if (m_textureLevelRewardIcon)
		{
			// The name column is sized to fit the level icon at a quarter of panel height. For
			// example, a 400 px panel gives 100 px height, and a 128 wide by 64 tall icon (ratio
			// 0.5) gives a width of 200 px.
			float fLevelAspectRatio = (float)m_textureLevelRewardIcon.height / (float)m_textureLevelRewardIcon.width;
			nNameWidth = (int)(nIconHeight / fLevelAspectRatio);
		}

		// Row height splits the panel evenly among present rows. For example, three rows in 400 px
		// give 133 px each. The name column keeps the width computed above.
		int nRows = 0;
		nRows += rewards.m_nRankIndex != -1 ? 1 : 0;
		nRows += rewards.m_nNumLevels > 0 ? 1 : 0;
		nRows += rewards.m_nNumBonusLevels > 0 ? 1 : 0;
		nRows += rewards.m_nVehicleIndex != -1 ? 1 : 0;
		nRows += rewards.m_consumables.Count;
		nRows += rewards.m_nDonutPieces != -1 ? 1 : 0;
		
		nIconHeight = (int)(nPanelHeight * (1.0f / nRows));

		GUILayout.BeginVertical(GUILayout.Width(nPanelWidth), GUILayout.Height(nPanelHeight));
		GUILayout.Space( nSpacerHeight );

		TextAnchor oldAlign = GUIManager.Get.m_bodyGUIStyle.alignment;
		GUIManager.Get.m_bodyGUIStyle.alignment = TextAnchor.MiddleLeft;
		Color oldColor = GUI.color;

		if (rewards.m_nRankIndex != -1)
		{
			GUILayout.BeginHorizontal(GUILayout.Height(nIconHeight));
			bool bAllow = (int)m_eScoreScreenState >= (int)EScoreState.kRewardRank && rewards.m_nRankIndex != -1 && GameManager.Get.GetRankList() != null;
			GUILayout.Space(nIconWidth);
			if(bAllow && GameManager.Get.GetRankList()[rewards.m_nRankIndex].m_rewardIcon)
			{
				GUILayout.Label(GameManager.Get.GetRankList()[rewards.m_nRankIndex].m_rewardIcon, GUILayout.Width(nNameWidth), GUILayout.Height(nIconHeight));
			}
			else
			{
				GUILayout.Label(GUIContent.none, GUILayout.Width(nNameWidth), GUILayout.Height(nIconHeight));
			}
			GUILayout.Space( nSpacerWidth );
			if (bAllow)
			{
				string temp = string.Format(g_sRewardRankLabel, GameManager.Get.GetRankList()[rewards.m_nRankIndex].m_sName);
				GUILayout.Label(temp, GUIManager.Get.m_bodyGUIStyle, GUILayout.Width(nStatPointsWidth), GUILayout.Height(nIconHeight));
			}
			else
				GUILayout.Label(string.Empty, GUIManager.Get.m_bodyGUIStyle, GUILayout.Width(nStatPointsWidth), GUILayout.Height(nIconHeight));

			GUILayout.EndHorizontal();
			GUILayout.Space( nSpacerHeight );
		}

		if (rewards.m_nNumLevels > 0)
		{
			GUILayout.BeginHorizontal(GUILayout.Height(nIconHeight));
			bool bAllow = (int)m_eScoreScreenState >= (int)EScoreState.kRewardLevel && rewards.m_nLevelIndex != -1 && GameManager.Get.GetLevelList() != null;
			GUILayout.Space(nIconWidth);
			if(bAllow && m_textureLevelRewardIcon)
			{
				GUILayout.Label(m_textureLevelRewardIcon, GUILayout.Width(nNameWidth), GUILayout.Height(nIconHeight));
			}
			else
			{
				GUILayout.Label(GUIContent.none, GUILayout.Width(nNameWidth), GUILayout.Height(nIconHeight));
			}
			GUILayout.Space( nSpacerWidth );
			if (bAllow)
			{
				// When more than one level is unlocked, "s" is appended to the localised format
				// string before formatting with the count.
				string temp = string.Format(g_sRewardLevelLabel + (rewards.m_nNumLevels > 1 ? "s" : string.Empty), rewards.m_nNumLevels);
				GUILayout.Label(temp, GUIManager.Get.m_bodyGUIStyle, GUILayout.Width(nStatPointsWidth), GUILayout.Height(nIconHeight));
			}
			else
				GUILayout.Label(string.Empty, GUIManager.Get.m_bodyGUIStyle, GUILayout.Width(nStatPointsWidth), GUILayout.Height(nIconHeight));
			
			GUILayout.EndHorizontal();
			GUILayout.Space( nSpacerHeight );
		}

		// The bonus level row is not gated by any state, so it shows in full as soon as the reward
		// panel is drawn.
		if (rewards.m_nNumBonusLevels > 0)
		{
			GUILayout.BeginHorizontal(GUILayout.Height(nIconHeight));
			GUILayout.Space(nIconWidth);
			if (m_textureLevelRewardIcon)
			{
				GUILayout.Label(m_textureLevelRewardIcon, GUILayout.Width(nNameWidth), GUILayout.Height(nIconHeight));
			}
			GUILayout.Space( nSpacerWidth );
			{
				string temp = string.Format(g_sRewardBonusLevelLabel + (rewards.m_nNumBonusLevels > 1 ? "s" : string.Empty), rewards.m_nNumBonusLevels);
				GUILayout.Label(temp, GUIManager.Get.m_bodyGUIStyle, GUILayout.Width(nStatPointsWidth), GUILayout.Height(nIconHeight));
			}

			GUILayout.EndHorizontal();
			GUILayout.Space( nSpacerHeight );
		}

		if (rewards.m_nVehicleIndex != -1)
		{
			GUILayout.BeginHorizontal(GUILayout.Height(nIconHeight));
			bool bAllow = (int)m_eScoreScreenState >= (int)EScoreState.kRewardVehicle && rewards.m_nVehicleIndex != -1 && GameManager.Get.GetVehicleList() != null;
			GUILayout.Space(nIconWidth);
			if(bAllow && GameManager.Get.GetVehicleList()[rewards.m_nVehicleIndex].m_rewardIcon)
			{
				GUILayout.Label(GameManager.Get.GetVehicleList()[rewards.m_nVehicleIndex].m_rewardIcon, GUILayout.Width(nNameWidth), GUILayout.Height(nIconHeight));
			}
			else
			{
				GUILayout.Label(GUIContent.none, GUILayout.Width(nNameWidth), GUILayout.Height(nIconHeight));
			}
			GUILayout.Space( nSpacerWidth );
			if (bAllow)
			{
				string temp = string.Format(g_sRewardVehicleLabel, GameManager.Get.GetVehicleList()[rewards.m_nVehicleIndex].m_sName);
				GUILayout.Label(temp, GUIManager.Get.m_bodyGUIStyle, GUILayout.Width(nStatPointsWidth), GUILayout.Height(nIconHeight));
			}
			else
				GUILayout.Label(string.Empty, GUIManager.Get.m_bodyGUIStyle, GUILayout.Width(nStatPointsWidth), GUILayout.Height(nIconHeight));
			
			GUILayout.EndHorizontal();
			GUILayout.Space( nSpacerHeight );
		}

		foreach (GameManager.ConsumableReward reward in rewards.m_consumables)
		{
			GUILayout.BeginHorizontal(GUILayout.Height(nIconHeight));
			bool bAllow = (int)m_eScoreScreenState >= (int)EScoreState.kRewardConsumable && rewards.m_consumables.Count > 0 && GameManager.Get.GetConsumableList() != null;
			GUILayout.Space(nIconWidth);
			// Maps the reward's consumable type to its index in GameManager's consumable list for
			// the icon and name.
			int nLocalIndex = GameManager.Get.GetConsumableTypeIndex(reward.m_eType);
			if(bAllow && GameManager.Get.GetConsumableList()[nLocalIndex].m_rewardIcon)
			{
				GUILayout.Label(GameManager.Get.GetConsumableList()[nLocalIndex].m_rewardIcon, GUILayout.Width(nNameWidth), GUILayout.Height(nIconHeight));
			}
			else
			{
				GUILayout.Label(GUIContent.none, GUILayout.Width(nNameWidth), GUILayout.Height(nIconHeight));
			}
			GUILayout.Space( nSpacerWidth );
			if (bAllow)
			{
				string temp = string.Format(k_sRewardConsumableLabel, reward.m_nQuantity, GameManager.Get.GetConsumableList()[nLocalIndex].m_sName);
				GUILayout.Label(temp, GUIManager.Get.m_bodyGUIStyle, GUILayout.Width(nStatPointsWidth), GUILayout.Height(nIconHeight));
			}
			else
				GUILayout.Label(string.Empty, GUIManager.Get.m_bodyGUIStyle, GUILayout.Width(nStatPointsWidth), GUILayout.Height(nIconHeight));
			
			GUILayout.EndHorizontal();
			GUILayout.Space( nSpacerHeight );
		}
		
		if (rewards.m_nDonutPieces != -1)
		{
			GUILayout.BeginHorizontal(GUILayout.Height(nIconHeight));
			bool bAllow = (int)m_eScoreScreenState >= (int)EScoreState.kRewardDonut && rewards.m_nDonutPieces != -1;
			GUILayout.Space(nIconWidth);
			// Icon index is pieces minus one and is bounds-checked against the array, so 0 pieces
			// or more than the array holds shows no icon.
			if(bAllow && rewards.m_nDonutPieces > 0 && rewards.m_nDonutPieces <= m_textureDonutPiecesRewardIcons.Length && m_textureDonutPiecesRewardIcons[rewards.m_nDonutPieces - 1] != null)
			{
				GUILayout.Label(m_textureDonutPiecesRewardIcons[rewards.m_nDonutPieces - 1], GUILayout.Width(nNameWidth), GUILayout.Height(nIconHeight));
			}
			else
			{
				GUILayout.Label(GUIContent.none, GUILayout.Width(nNameWidth), GUILayout.Height(nIconHeight));
			}
			GUILayout.Space( nSpacerWidth );
			if (bAllow)
			{
				// Formats the localised donut text with pieces earned and the icon count, for
				// example 3 and 5.
				string temp = string.Format(g_sRewardDonutLabel, rewards.m_nDonutPieces, m_textureDonutPiecesRewardIcons.Length);
				GUILayout.Label(temp, GUIManager.Get.m_bodyGUIStyle, GUILayout.Width(nStatPointsWidth), GUILayout.Height(nIconHeight));
			}
			else
				GUILayout.Label(string.Empty, GUIManager.Get.m_bodyGUIStyle, GUILayout.Width(nStatPointsWidth), GUILayout.Height(nIconHeight));
			
			GUILayout.EndHorizontal();
			GUILayout.Space( nSpacerHeight );
		}

		GUILayout.FlexibleSpace();

		GUIManager.Get.m_bodyGUIStyle.alignment = oldAlign;
		GUI.color = oldColor;

		GUILayout.EndVertical();
	}
	
	/// <summary>
	/// Draws the special reward: m_nSpecial 0 is the game-complete image and messages, and 1 is the
	/// all-stars image and message. The image is drawn with absolute GUI inside the page area,
	/// starting below the header bar.
	/// </summary>
	void DrawSpecialRewardPanel(ref GameManager.RewardRecord rewards, int nPanelWidth, int nPanelHeight)
	{
		if( rewards.m_nSpecial == 0 )
		{
			if(m_specialGameCompleteHeatImage != null)
			{
				Rect specialRect = new Rect(0, k_fTopBarHeight * m_scorePanel.m_pixelRect.height, nPanelWidth, nPanelHeight);
				GUI.DrawTexture(specialRect, m_specialGameCompleteHeatImage, ScaleMode.StretchToFill);
			}
		}
		else if( rewards.m_nSpecial == 1 && m_specialAllStarsImage != null )
		{
			Rect specialRect = new Rect(0, k_fTopBarHeight * m_scorePanel.m_pixelRect.height, nPanelWidth, nPanelHeight);
			GUI.DrawTexture(specialRect, m_specialAllStarsImage, ScaleMode.StretchToFill);
		}
		
		GUILayout.BeginHorizontal(GUILayout.Width(nPanelWidth),GUILayout.Height(nPanelHeight));
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical(GUILayout.Width(nPanelWidth/2), GUILayout.Height(nPanelHeight));
		GUILayout.FlexibleSpace();
		// Game-complete stacks a 15% label, a 70% gap and a 15% label, filling the whole panel
		// height. All-stars uses an 80% gap and a 20% label.
		if( rewards.m_nSpecial == 0 )
		{
			GUILayout.Label(g_sSpecialGameCompleteMsg, GUIManager.Get.m_bodyGUIStyle, GUILayout.Width(nPanelWidth), GUILayout.Height(0.15f * nPanelHeight));
			GUILayout.Space(nPanelHeight - (0.30f * nPanelHeight));

			Color oldColor = GUI.color;
			GUI.color = m_colorSubText;
			GUILayout.Label(g_sSpecialGameCompleteMsg2, GUIManager.Get.m_bodyGUIStyle, GUILayout.Width(nPanelWidth), GUILayout.Height(0.15f * nPanelHeight));
			GUI.color = oldColor;
		}
		else if( rewards.m_nSpecial == 1 )
		{
			GUILayout.Space(nPanelHeight - (0.20f * nPanelHeight));
			GUILayout.Label(g_sSpecialAllStarsMsg, GUIManager.Get.m_bodyGUIStyle, GUILayout.Width(nPanelWidth * 0.55f), GUILayout.Height(0.20f * nPanelHeight));
		}
		
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}
	
	/// <summary>
	/// Draws five stars; star i lights red when the rating is at least 2 × (i + 1). For example, a
	/// rating of 7 lights the first three. Stars stay invisible until kStars, fade in one after
	/// another during it, and then stay fully visible. This method also advances the state out of
	/// kStars.
	/// </summary>
	void DrawScoreStarsBar(ref LevelManager.ScoreRecord scoreRecord, int nBarWidth, int nBarHeight)
	{
		GUILayout.FlexibleSpace();
		Color oldColor = GUI.color;

		int nMaxStars = 5;
		int fStarValue = 2;
		for (int i = 0; i < nMaxStars; ++i)
		{
			if (fStarValue <= scoreRecord.m_nRating)
				GUI.color = Color.red;
			else
				GUI.color = Color.white;

			if (m_eScoreScreenState < EScoreState.kStars)
			{
				// dont display at full opacity until we are in the stars reveal screenstate

				Color cClear = GUI.color;
				cClear.a = 0.0f;

				GUI.color = cClear;
			}
			else if (m_eScoreScreenState == EScoreState.kStars)
			{
				// reveal the stars

				float fStarTime = k_fStarsTime / nMaxStars;
				// Each star takes 0.2 s. For example, at 0.5 s nStarsRevealed is 2: stars 0 and 1
				// are opaque, star 2 is at (0.5 mod 0.2) / 0.2 = 0.5 alpha, and stars 3 and 4 are
				// hidden.
				float fStarTimeMod = m_fScoreTimer % fStarTime;
				int nStarsRevealed = (int)(nMaxStars * (m_fScoreTimer / k_fStarsTime));
							
				float fStarOpacity = 1.0f;
				if (i == nStarsRevealed)
				{
					fStarOpacity = fStarTimeMod / fStarTime;
					// The swipe sound plays on the first frame of each star's fade, when its alpha
					// is still below one frame's worth.
					if (fStarOpacity < LevelManager.DeltaRealTime / fStarTime)
						GUIManager.Get.PlaySound( GUIManager.EGUISound.k_eSwipe );
				}
				else if (i > nStarsRevealed)
				{
					fStarOpacity = 0.0f;
				}
							
				Color cStar = GUI.color;
				cStar.a = fStarOpacity;
				GUI.color = cStar;
			}

			float fStarHeight = k_fStarsHeight * nBarHeight;
			GUILayout.Label(m_textureStar, GUIManager.Get.m_headingGUIStyle, GUILayout.Width(fStarHeight), GUILayout.Height(fStarHeight));
			fStarValue += 2;
		}
		GUI.color = oldColor;
		GUILayout.FlexibleSpace();

		if (m_eScoreScreenState == EScoreState.kStars)
		{
			m_fScoreTimer += LevelManager.DeltaRealTime;
			if (m_fScoreTimer >= k_fStarsTime)
			{
				m_eScoreScreenState++;
				m_fScoreTimer = 0.0f;
			}
		}
	}
	
	/// <summary>
	/// Draws the failure page. It shows a waiting dialog while a purchase is pending. Otherwise it
	/// offers either a watch-video button or a tip with super cop and insta-ram purchase buttons.
	/// It widens the shared heading and body padding for its text and puts it back before the nav
	/// band.
	/// </summary>
	void FailurePage()
	{
		int nWidth = (int)(Screen.width * k_fPageWidth);
		int nHeight = (int)(Screen.height * k_fPageHeight);
		Color oldColor = GUI.color;
		
		BeginPage(nWidth, nHeight, m_colorBackPanel, m_colorFailPanel, m_colorBackPanel);
		
		GUILayout.BeginVertical(GUILayout.Height(k_fTopBarHeight * nHeight));
		GUILayout.FlexibleSpace();
		GUILayout.Space((k_fTitleOffset) * Screen.height);
		GUI.color = m_colorFailTitle;
		GUILayout.Label(m_sMessage, GUIManager.Get.m_headingGUIStyle, GUILayout.Width(nWidth));
		GUI.color = oldColor;
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		EndPage(false);

		if (GameManager.Get.IsWaitingForPurchase == true)
		{
			// The dots cycle three times a second. For example, at 10.5 s, (int)31.5 = 31 and 31 %
			// 3 = 1, which gives "..".
			int nRotation = (int)(Time.realtimeSinceStartup * 3.0f) % 3;
			// Returning here also skips the nav band, so the player cannot leave while a purchase
			// is pending.
			GUIManager.Get.GUIMessageDialog( GUIManager.g_sWaitingForPurchaseMsg, nRotation == 0 ? "." : nRotation == 1 ? ".." : "..." );
			return;
		}
		else
		{
			int nOldPaddingHeadingLeft = GUIManager.Get.m_headingGUIStyle.padding.left;
			int nOldPaddingHeadingRight = GUIManager.Get.m_headingGUIStyle.padding.right;
			int nOldPaddingBodyLeft = GUIManager.Get.m_bodyGUIStyle.padding.left;
			int nOldPaddingBodyRight = GUIManager.Get.m_bodyGUIStyle.padding.right;

			GUIManager.Get.m_headingGUIStyle.padding.left = (int)(k_fFailTextPadding * nWidth);
			GUIManager.Get.m_headingGUIStyle.padding.right = (int)(k_fFailTextPadding * nWidth);
			GUIManager.Get.m_bodyGUIStyle.padding.left = (int)(k_fFailTextPadding * nWidth);
			GUIManager.Get.m_bodyGUIStyle.padding.right = (int)(k_fFailTextPadding * nWidth);
			
			float left = k_fFailureLeft;
			float top = k_fFailureTop;
			
			top += k_fFailSpacerY;

			ZalnoviaAds hutchads = ZalnoviaSingleton<ZalnoviaAds>.Get;
			// The video offer replaces the tip only when a button is configured, the ads singleton
			// exists and a video incentive is available.
			if( m_WatchVideoButton != null && hutchads && hutchads.IsVideoIncentiveAvailable() )
			{
				GUI.color = m_colorFailText;
				Rect textRect = GUIManager.CreateRect( left, top, 1.0f - left * 2.0f, GUIManager.Get.m_headingGUIStyle );
				GUI.Label( textRect, g_sWatchVideoA, GUIManager.Get.m_headingGUIStyle );
				// Text rects are in pixels while top is a screen fraction, so heights are divided
				// by Screen.height. The heading advances twice its height here.
				top += (textRect.height * 2.0f) / Screen.height;
				
				GUI.color = oldColor;
				
				Rect resultRect;
				bool bResult = GUIManager.Get.GUIHoldableButton( m_WatchVideoButton.m_pixelRect, Vector2.zero, m_WatchVideoButton.m_pixelRect, m_WatchVideoButton.m_texture, true, out resultRect, false, 1024.0f );
					
				Rect textRectA = resultRect;
				GUI.color = Color.white;
				string sText = g_sWatchVideoB;
				textRectA.x += m_fWatchVideoButtonTextXOffset * textRectA.width;
				textRectA.y += m_fWatchVideoButtonTextYOffset * textRectA.height;
				if( sText.Length > 5 ) GUI.Label(textRectA, sText, m_WatchButtonLongTextStyle);
				else GUI.Label(textRectA, sText, m_WatchButtonTextStyle);
					
				Rect textRectB = resultRect;
				GUI.color = Color.black;
				string okText = "OK";
				textRectB.x += m_fWatchVideoButtonOKTextXOffset * textRectB.width;
				textRectB.y += m_fWatchVideoButtonOKTextYOffset * textRectB.height;
				if( okText.Length > 5 ) GUI.Label(textRectB, okText, m_WatchButtonLongTextStyle);
				else GUI.Label(textRectB, okText, m_WatchButtonTextStyle);
				
				GUI.color = oldColor;
				
				if( bResult )
				{
					hutchads.ShowVideoIncentive();
				}
			}
			else
			{
				GUI.color = m_colorFailText;
				Rect textRect = GUIManager.CreateRect( left, top, 1.0f - left * 2.0f, GUIManager.Get.m_headingGUIStyle );
				GUI.Label( textRect, g_sTip, GUIManager.Get.m_headingGUIStyle );
				top += textRect.height / Screen.height;
			
				Rect textRect2 = GUIManager.CreateRect( left, top, 1.0f - left * 2.0f, GUIManager.Get.m_bodyGUIStyle );
				// Tutorial and challenge levels always show a hint. Other levels show the tip
				// chosen by PauseFailure, and fall back to a hint if there is none.
				if( GameManager.Get.CurrentLevelType == GameManager.ELevelType.k_eTutorial
					|| GameManager.Get.CurrentLevelType == GameManager.ELevelType.k_eChallenge )
				{
					GUI.Label( textRect2, GameManager.Get.GetHint(), GUIManager.Get.m_bodyGUIStyle );
				}
				else
				{
					string sTipOrHint = GameManager.Get.GetTip(true);
					if (sTipOrHint == null)
						sTipOrHint = GameManager.Get.GetHint();

					GUI.Label( textRect2, sTipOrHint, GUIManager.Get.m_bodyGUIStyle );
				}
				top += textRect2.height / Screen.height;
				
				top += k_fFailBigSpacerY;
				
				textRect2 = GUIManager.CreateRect( left, top, 1.0f - left * 2.0f, GUIManager.Get.m_bodyGUIStyle );
				GUI.Label( textRect2, g_sBuyMoreMsg, GUIManager.Get.m_bodyGUIStyle );
				
				GUIManager.Get.m_headingGUIStyle.padding.left = nOldPaddingHeadingLeft;
				GUIManager.Get.m_headingGUIStyle.padding.right = nOldPaddingHeadingRight;
				GUIManager.Get.m_bodyGUIStyle.padding.left = nOldPaddingBodyLeft;
				GUIManager.Get.m_bodyGUIStyle.padding.right = nOldPaddingBodyRight;

				GUI.color = oldColor;

				// Each button starts a purchase of its pack using the lowercase id from Awake.
				if (m_superCopPushButton.Draw(false, true, LevelManager.Get.SuperCopsAvailable))
				{
					GameManager.Get.StartPurchaseStoreProduct( m_sInGameSuperCopPackId );
				}

				if (m_instaRamPushButton.Draw(false, true, LevelManager.Get.InstaRamsAvailable))
				{
					GameManager.Get.StartPurchaseStoreProduct( m_sInGameInstaRamPackId );
				}
			}
			
			GUIManager.Get.m_headingGUIStyle.padding.left = nOldPaddingHeadingLeft;
			GUIManager.Get.m_headingGUIStyle.padding.right = nOldPaddingHeadingRight;
			GUIManager.Get.m_bodyGUIStyle.padding.left = nOldPaddingBodyLeft;
			GUIManager.Get.m_bodyGUIStyle.padding.right = nOldPaddingBodyRight;
		}
			
		// Restart, quit and store, with all buttons bouncing. The right-hand slot is Continue,
		// greyed when there is no next level.
		DisplayNavPanel(true, true, true, false, true, false);

		GUI.color = oldColor;
	}

	/// <summary>
	/// Draws the store offer that replaces the pause or failure page. On first draw it picks an
	/// offer by weight and fills in its cost and pack text. It keeps that pick until a nav action
	/// resets the index, and disables the buy button after a press until a store callback clears
	/// m_bMakingPurchase.
	/// </summary>
	void DrawFrustrationPanel()
	{
		// Logged once per component instance, on the first frame the panel is drawn.
		if(!m_bFrustrationAnalyticsLogged)
		{
			m_bFrustrationAnalyticsLogged = true;
			ZalnoviaAnalytics.Log( "AttributeProductShown", ZalnoviaAnalytics.EAnalyticsProvider.k_eAll );
		}
	
		if( m_nFrustrationPanelIndex == -1 )
		{
			m_nFrustrationPanelIndex = 0;
			// Example with weights 0.5, 0.3 and 0.2: a roll of 0.65 fails at 0.5 and succeeds at
			// 0.8, picking index 1.
			float frustration = (float) m_random.NextDouble();
			float influence = 0.0f;
			for( int i = 0; i < m_frustrationPanels.Length; ++i )
			{
				influence += m_frustrationPanels[i].m_fFrustrationInfluence;
				if( frustration < influence )
				{
					m_nFrustrationPanelIndex = i;
					break;
				}
			}
			
			m_frustrationPanelCost.m_sText = m_frustrationPanels[m_nFrustrationPanelIndex].m_sCost;
			// The offer's pack quantity is formatted into the localised pack string kept by Awake.
			m_frustrationPanelPack.m_sText = string.Format(m_sPackText,m_frustrationPanels[m_nFrustrationPanelIndex].m_sPack);
		}

		m_frustrationPanelBackground.Draw();
		m_frustrationPanelTitle.Draw( GUIManager.Get.m_headingGUIStyle, Color.white );
		
		// disable the button after pressed so we don't double up on IAP requests!
		if(m_bMakingPurchase)
		{
			m_frustrationPanelButton.Draw();
		}
		else
		{
			Rect resultRect;
			if( GUIManager.Get.GUIHoldableButton( m_frustrationPanelButton.m_pixelRect, Vector2.zero, m_frustrationPanelButton.m_pixelRect, m_frustrationPanelButton.m_texture, true, out resultRect  ) )
			{
				GameManager.Get.StartPurchaseStoreProduct(m_frustrationPanels[m_nFrustrationPanelIndex].m_sStoreItem);
				// m_bMakingPurchase is set after the purchase starts, so the button is drawn inert
				// from the next GUI call on.
				GameManager.Get.FrustrationPanelAccepted();
				ZalnoviaAnalytics.Log( "AttributeProductPressed", ZalnoviaAnalytics.EAnalyticsProvider.k_eAll );
				m_bMakingPurchase = true;
			}
		}
		m_frustrationPanelPack.Draw( GUIManager.Get.m_bodyGUIStyle, Color.white );
		m_frustrationPanelBuy.Draw( GUIManager.Get.m_headingGUIStyle, Color.white );
		m_frustrationPanelCost.Draw( GUIManager.Get.m_bodyGUIStyle, Color.white );
		m_frustrationPanels[m_nFrustrationPanelIndex].m_frustrationPanelIcon.Draw();
		m_frustrationPanels[m_nFrustrationPanelIndex].m_frustrationPanelText.Draw( GUIManager.Get.m_bodyGUIStyle, Color.white );

		// The same nav band as the failure page, so the player can still restart, quit or go to
		// the store.
		DisplayNavPanel(true, true, true, false, true, false);
	}

	/// <summary>
	/// A banner half the screen wide and a tenth as tall, drawn with the back colour throughout.
	/// </summary>
	void LoadingPage()
	{
		int nWidth = (int)(Screen.width * 0.5f);
		int nHeight = (int)(Screen.height * 0.1f);
		
		BeginPage(nWidth, nHeight, m_colorBackPanel, m_colorBackPanel, m_colorBackPanel);
		
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		GUILayout.Label(g_sLoadingMsg, GUIManager.Get.m_headingGUIStyle, GUILayout.Width(nWidth));
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		
		EndPage(false);
	}
	
	/// <summary>
	/// Sales page for one consumable type. It shows its image, a buy button that is inert while a
	/// purchase is pending, and a cancel button that turns off that type's sales banners and
	/// unpauses. Pack size and price are fetched lazily, and a waiting dialog covers the page while
	/// buying.
	/// </summary>
	void SalesPage()
	{
		Color oldColor = GUI.color;

		// Stunner has no sales image here.
		switch( m_eConsumableType )
		{
		case GameManager.EConsumableType.k_eSuperCop:
			m_superCopConsumable.Draw();
			break;

		case GameManager.EConsumableType.k_eStunner:
			break;

		case GameManager.EConsumableType.k_eInstaRam:
			m_instaRamConsumable.Draw();
			break;
		}
		
		Rect pushedrect;
		if( GameManager.Get.IsWaitingForPurchase == true )
		{
			m_buyConsumableButton.Draw();
		}
		else if( GameManager.Get.IsWaitingForPurchase == false && GUIManager.Get.GUIHoldableButton( m_buyConsumableButton.m_pixelRect, Vector2.zero, m_buyConsumableButton.m_pixelRect, m_buyConsumableButton.m_texture, true, out pushedrect  ) )
		{
			// Stunner has no pack id here, so itemtopurchase keeps its empty starting value for
			// that type.
			string itemtopurchase = string.Empty;
			switch( m_eConsumableType )
			{
			case GameManager.EConsumableType.k_eSuperCop:
				itemtopurchase = m_sInGameSuperCopPackId;
				break;

			case GameManager.EConsumableType.k_eInstaRam:
				itemtopurchase = m_sInGameInstaRamPackId;
				break;
			}

			GameManager.Get.StartPurchaseStoreProduct(itemtopurchase);
		}

		if( GUIManager.Get.GUIHoldableButton( m_cancelConsumableButton.m_pixelRect, Vector2.zero, m_cancelConsumableButton.m_pixelRect, m_cancelConsumableButton.m_texture, true, out pushedrect, false, 1024.0f  ) )
		{
			switch( m_eConsumableType )
			{
			case GameManager.EConsumableType.k_eSuperCop:
				GameManager.Get.SuperCopSalesBannersActive = false;
				break;

			case GameManager.EConsumableType.k_eStunner:
				GameManager.Get.StunnerSalesBannersActive = false;
				break;

			case GameManager.EConsumableType.k_eInstaRam:
				GameManager.Get.InstaRamSalesBannersActive = false;
				break;
			}
			
			UnPause();
		}

		m_buyConsumableText.Draw( GUIManager.Get.m_headingGUIStyle, Color.black );

		switch( m_eConsumableType )
		{
		case GameManager.EConsumableType.k_eSuperCop:
			// Price and quantity are fetched only while the cached cost is empty; the quantity
			// falls back to −1 if unknown.
			if( string.IsNullOrEmpty(m_sSuperCopCost) )
			{
				m_nSuperCopPack = GameManager.Get.GetProductQuantity( m_sInGameSuperCopPackId, -1 );
				m_sSuperCopCost = GameManager.Get.GetStoreProductPriceFull( m_sInGameSuperCopPackId );
			}

			m_packConsumableText.Draw( GUIManager.Get.m_bodyGUIStyle, Color.black, m_nSuperCopPack.ToString() );
			m_costConsumableText.Draw( GUIManager.Get.m_bodyGUIStyle, Color.black, m_sSuperCopCost );
			break;

		case GameManager.EConsumableType.k_eInstaRam:
			if( string.IsNullOrEmpty(m_sInstaRamCost) )
			{
				m_nInstaRamPack = GameManager.Get.GetProductQuantity( m_sInGameInstaRamPackId, -1 );
				m_sInstaRamCost = GameManager.Get.GetStoreProductPriceFull( m_sInGameInstaRamPackId );
			}

			m_packConsumableText.Draw( GUIManager.Get.m_bodyGUIStyle, Color.black, m_nInstaRamPack.ToString() );
			m_costConsumableText.Draw( GUIManager.Get.m_bodyGUIStyle, Color.black, m_sInstaRamCost );
			break;
		}
		m_cancelConsumableText.Draw( GUIManager.Get.m_bodyGUIStyle, Color.white );

		if( GameManager.Get.IsWaitingForPurchase == true )
		{
			int nRotation = (int)(Time.realtimeSinceStartup * 3.0f) % 3;
			GUIManager.Get.GUIMessageDialog( GUIManager.g_sWaitingForPurchaseMsg, nRotation == 0 ? "." : nRotation == 1  ? ".." : "..." );
			// This early return skips the nav band and the colour restore below.
			return;
		}

		// No restart, quit or store. With resume true, the right-hand slot is Resume, and buttons
		// bounce.
		DisplayNavPanel(false, false, false, true, true, true);

		GUI.color = oldColor;
	}
	
	/// <summary>
	/// Draws the bottom nav band and runs the action of whichever button is pressed. Restart, quit,
	/// store and continue end the page and disable the component; resume unpauses. Each action
	/// clears the frustration pick so a later panel picks again. Returns true when an action ran
	/// this call.
	/// </summary>
	bool DisplayNavPanel(bool bRestart = true, bool bQuit = true, bool bStore = false, bool bContinue = false, bool bBounceAllButtons = false, bool bResume = false)
	{
		bool bResult = false;

		// Continue is forced off when GameManager reports no next level (−1).
		if (GameManager.Get.GetNextLevel(false) == -1)
			bContinue = false;

		Color oldColor = GUI.color;
		
		if (bRestart)
		{
			Rect resultRect = GUIManager.CreateRect(k_fNavPanelX, k_fNavPanelY, k_fNavButtonWidth, m_textureLeftNavButton);
			GUI.color = Color.white;
			if (GUIManager.Get.GUIHoldableButton( resultRect, Vector2.zero, resultRect, m_textureLeftNavButton, true, out resultRect, bBounceAllButtons, 1024.0f ) && bRestart)
			{
				// If the panel is not showing yet, the restart counts as a failure. If that makes
				// GameManager show the panel, the restart is dropped and the pause page switches
				// to the panel.
				if( !GameManager.Get.ShowFrustrationPanel )
				{
					GameManager.Get.AddFrustrationFailure();

					if( GameManager.Get.ShowFrustrationPanel )
					{
						bRestart = false;
						m_bPauseMenuShown = true;
					}
				}
				else if( !m_bPauseMenuShown )
				{
					// do not allow restart/quit button to be pressed when the frustration panel is shown for the first time
					// as we need to count that on the main pause show event
					m_bPauseMenuShown = true;
					bRestart = false;
				}

				// drawing this button consumes a frame.. prevent fall through for panel to be displayed this frame
				if( bRestart )
				{
					m_eCurrentPage = EMenuPage.kNone;
					enabled = false;
					LevelManager.Get.Restart();
					bResult = true;
					m_nFrustrationPanelIndex = -1;
				}
			}

			// Icon and label are placed inside the button rect returned by the button call. The
			// text margin centres it vertically: a 100 px button with 40 px text gives (100 − 40)
			// × 0.5 / 100 = 0.3.
			Rect resultRect2 = GUIManager.CreateRectWithin(resultRect, k_fNavIconLeftX, k_fNavIconY, k_fNavIconW, m_textureRestartIcon, k_fNavIconH);
			GUI.color = Color.black;
			GUI.DrawTexture(resultRect2, m_textureRestartIcon);
			Vector2 bearSize = GUIManager.Get.m_headingGUIStyle.CalcSize(new GUIContent(g_sNavRestartLabel));
			float bearMargin = (resultRect.height - bearSize.y) * 0.5f / resultRect.height;
			Rect resultRect3 = GUIManager.CreateRectWithin(resultRect, k_fNavTextX, bearMargin, k_fNavTextW, GUIManager.Get.m_headingGUIStyle);
			GUI.color = Color.black;
			GUI.Label(resultRect3, g_sNavRestartLabel, GUIManager.Get.m_headingGUIStyle);
		}
		if(bQuit)
		{
			Rect resultRect = GUIManager.CreateRect(k_fNavPanelX+k_fNavButtonWidth + 0.08f, k_fNavPanelY, k_fNavButtonWidth, m_textureCentreNavButton);
			GUI.color = Color.white;
			if (GUIManager.Get.GUIHoldableButton( resultRect, Vector2.zero, resultRect, m_textureCentreNavButton, true, out resultRect, bBounceAllButtons, 1024.0f  ) && bQuit)
			{
				m_eCurrentPage = EMenuPage.kNone;
				enabled = false;
				LevelManager.Get.Exit(false);
				bResult = true;
				m_nFrustrationPanelIndex = -1;
			}

			Rect resultRect2 = GUIManager.CreateRectWithin(resultRect, k_fNavIconX, k_fNavIconY, k_fNavIconW, m_textureQuitIcon, k_fNavIconH);
			GUI.color = Color.black;
			GUI.DrawTexture(resultRect2, m_textureQuitIcon);
			Vector2 bearSize = GUIManager.Get.m_headingGUIStyle.CalcSize(new GUIContent(g_sNavQuitLabel));
			float bearMargin = (resultRect.height - bearSize.y) * 0.5f / resultRect.height;
			Rect resultRect3 = GUIManager.CreateRectWithin(resultRect, k_fNavTextX, bearMargin, k_fNavTextW, GUIManager.Get.m_headingGUIStyle);
			GUI.color = Color.black;
			GUI.Label(resultRect3, g_sNavQuitLabel, GUIManager.Get.m_headingGUIStyle);

		}
		if( bStore )
		{
			// The store button exits the level like quit, and also sets JumpToStore.
			Rect resultRect = GUIManager.CreateRect(k_fNavPanelX+k_fNavButtonWidth*2 + 0.12f, k_fNavPanelY, k_fNavButtonWidth, m_textureCentreNavButton);
			GUI.color = Color.white;
			if (GUIManager.Get.GUIHoldableButton( resultRect, Vector2.zero, resultRect, m_textureCentreNavButton, true, out resultRect, bBounceAllButtons, 1024.0f  ) && bQuit)
			{
				m_eCurrentPage = EMenuPage.kNone;
				enabled = false;
				LevelManager.Get.Exit(false);
				bResult = true;
				GameManager.Get.JumpToStore = true;
				m_nFrustrationPanelIndex = -1;
			}

			Rect resultRect2 = GUIManager.CreateRectWithin(resultRect, k_fNavIconX, k_fNavIconY, k_fNavIconW, m_textureStoreIcon, k_fNavIconH);
			GUI.color = Color.black;
			GUI.DrawTexture(resultRect2, m_textureStoreIcon);
			Vector2 bearSize = GUIManager.Get.m_headingGUIStyle.CalcSize(new GUIContent(g_sNavStoreLabel));
			float bearMargin = (resultRect.height - bearSize.y) * 0.5f / resultRect.height;
			Rect resultRect3 = GUIManager.CreateRectWithin(resultRect, k_fNavTextX, bearMargin, k_fNavTextW, GUIManager.Get.m_headingGUIStyle);
			GUI.color = Color.black;
			GUI.Label(resultRect3, g_sNavStoreLabel, GUIManager.Get.m_headingGUIStyle);
		}
		
		GUI.color = oldColor;
		
		if (bResume)
		{
			Rect resultRect = GUIManager.CreateRect(k_fNavTextW, k_fNavPanelY, k_fNavButtonWidth, m_textureRightNavButton);
			GUI.color = Color.white;
			// A release of the Escape key also triggers resume, whether or not the button is
			// pressed.
			if (Input.GetKeyUp(KeyCode.Escape) || GUIManager.Get.GUIHoldableButton( resultRect, Vector2.zero, resultRect, m_textureRightNavButton, bResume, out resultRect, bResume, 1024.0f ) && bResume)
			{
				UnPause();
				bResult = true;
				m_nFrustrationPanelIndex = -1;
			}
			
			Rect resultRect2 = GUIManager.CreateRectWithin(resultRect, k_fNavIconLeftX, k_fNavIconY, k_fNavIconW, m_textureResumeIcon, k_fNavIconH);
			GUI.color = Color.black;
			GUI.DrawTexture(resultRect2, m_textureResumeIcon);
			Vector2 bearSize = GUIManager.Get.m_headingGUIStyle.CalcSize(new GUIContent(g_sNavResumeLabel));
			float bearMargin = (resultRect.height - bearSize.y) * 0.5f / resultRect.height;
			Rect resultRect3 = GUIManager.CreateRectWithin(resultRect, k_fNavTextX, bearMargin, k_fNavTextW, GUIManager.Get.m_headingGUIStyle);
			GUI.color = Color.black;
			GUI.Label(resultRect3, g_sNavResumeLabel, GUIManager.Get.m_headingGUIStyle);
		}
		else
		{
			Rect resultRect = GUIManager.CreateRect(k_fNavTextW, k_fNavPanelY, k_fNavButtonWidth, m_textureRightNavButton);
			GUI.color = bContinue ? Color.white : Color.gray;
			// Here too an Escape key release exits towards the next level. The bContinue check
			// applies only to the button press, and the locked texture and grey tint mark it as
			// disabled.
			if (Input.GetKeyUp(KeyCode.Escape) || GUIManager.Get.GUIHoldableButton( resultRect, Vector2.zero, resultRect, bContinue? m_textureRightNavButton:m_textureRightLockedNavButton, bContinue, out resultRect, bContinue, 1024.0f ) && bContinue)
			{
				m_eCurrentPage = EMenuPage.kNone;
				enabled = false;
				LevelManager.Get.Exit(true);
				bResult = true;
				m_nFrustrationPanelIndex = -1;
			}
			
			Rect resultRect2 = GUIManager.CreateRectWithin(resultRect, k_fNavIconLeftX, k_fNavIconY, k_fNavIconW, m_textureContinueIcon, k_fNavIconH);
			GUI.color = bContinue ? Color.black : Color.gray;
			GUI.DrawTexture(resultRect2, m_textureContinueIcon);
			Vector2 bearSize = GUIManager.Get.m_headingGUIStyle.CalcSize(new GUIContent(g_sNavContinueLabel));
			float bearMargin = (resultRect.height - bearSize.y) * 0.5f / resultRect.height;
			Rect resultRect3 = GUIManager.CreateRectWithin(resultRect, k_fNavTextX, bearMargin, k_fNavTextW, GUIManager.Get.m_headingGUIStyle);
			GUI.color = bContinue ? Color.black : Color.gray;
			GUI.Label(resultRect3, g_sNavContinueLabel, GUIManager.Get.m_headingGUIStyle);
		}
		
		GUI.color = oldColor;
		
		return bResult;
	}
	
	/// <summary>
	/// The right-hand continue button used by SuccessPage's wait states. It is always enabled and
	/// bouncing, and returns whether it was pressed.
	/// </summary>
	bool ContinueButton()
	{
		bool bResult = false;
		
		Color oldColor = GUI.color;
		
		Rect resultRect = GUIManager.CreateRect(k_fNavTextW, k_fNavPanelY, k_fNavButtonWidth, m_textureRightNavButton);
		GUI.color = Color.white;
		bResult = GUIManager.Get.GUIHoldableButton( resultRect, Vector2.zero, resultRect, m_textureRightNavButton, true, out resultRect, true, 1024.0f );
		Rect resultRect2 = GUIManager.CreateRectWithin(resultRect, k_fNavIconLeftX, k_fNavIconY, k_fNavIconW, m_textureContinueIcon, k_fNavIconH);
		GUI.color = Color.black;
		GUI.DrawTexture(resultRect2, m_textureContinueIcon);
		Vector2 bearSize = GUIManager.Get.m_headingGUIStyle.CalcSize(new GUIContent(g_sNavContinueLabel));
		float bearMargin = (resultRect.height - bearSize.y) * 0.5f / resultRect.height;
		Rect resultRect3 = GUIManager.CreateRectWithin(resultRect, k_fNavTextX, bearMargin, k_fNavTextW, GUIManager.Get.m_headingGUIStyle);
		GUI.color = Color.black;
		GUI.Label(resultRect3, g_sNavContinueLabel, GUIManager.Get.m_headingGUIStyle);
		
		GUI.color = oldColor;
		
		return bResult;
	}

	/// <summary>
	/// Opens a GUILayout area centred on screen and raised by 5% of screen height. It then draws a
	/// 3x3 frame: header row in headerColor, middle in backColor, footer row in footerColor. The
	/// area is opened even when textures are missing, so every call must be matched by EndPage.
	/// </summary>
	void BeginPage(int width, int height, Color backColor, Color headerColor, Color footerColor)
	{
		int yOffset = (int)(k_fPageOffsetY * Screen.height);
		
		GUILayout.BeginArea(new Rect((Screen.width - width)/2, yOffset + (Screen.height - height)/2, width, height));

		if (m_textureSolid == null || m_textureCornerTL == null || m_textureCornerTR == null || m_textureCornerBL == null || m_textureCornerBR == null)
			return;

		Color oldColor = GUI.color;
		
		// left and top are multiplied by 0, so the frame starts at the area's corner. For a
		// 1440x702 page, the side pieces are 72 px wide and the centre 1296 px. The header is
		// 105.3 px, the footer 140.4 px and the middle 456.3 px.
		float left = k_fPageCornerWidth * 0.0f * width;
		float top = k_fPageCornerTopHeight * 0.0f * height;
		float right = k_fPageCornerWidth * width;
		float header = k_fPageCornerTopHeight * height;
		float bottom = k_fPageCornerBotHeight * height;
		float cornerWidth = width - left * 2.0f - right * 2.0f;
		float cornerHeight = height - top * 2.0f - header - bottom;
		
		GUI.color = headerColor;
        GUI.DrawTexture(new Rect(left, top, right, header), m_textureCornerTL, ScaleMode.StretchToFill, true);
		GUI.DrawTexture(new Rect(left + right, top, cornerWidth, header), m_textureCornerTC, ScaleMode.StretchToFill, true);
        GUI.DrawTexture(new Rect(left + right + cornerWidth, top, right, header), m_textureCornerTR, ScaleMode.StretchToFill, true);
	
		GUI.color = backColor;
        GUI.DrawTexture(new Rect(left, top + header, right, cornerHeight), m_textureSolid, ScaleMode.StretchToFill, true);
        GUI.DrawTexture(new Rect(left + right, top + header, cornerWidth, cornerHeight), m_textureSolid, ScaleMode.StretchToFill, true);
        GUI.DrawTexture(new Rect(left + right + cornerWidth, top + header, right, cornerHeight), m_textureSolid, ScaleMode.StretchToFill, true);

        GUI.color = footerColor;
        GUI.DrawTexture(new Rect(left, top + header + cornerHeight, right, bottom), m_textureCornerBL, ScaleMode.StretchToFill, true);
        GUI.DrawTexture(new Rect(left + right, top + header + cornerHeight, cornerWidth, bottom), m_textureCornerBC, ScaleMode.StretchToFill, true);
        GUI.DrawTexture(new Rect(left + right + cornerWidth, top + header + cornerHeight, right, bottom), m_textureCornerBR, ScaleMode.StretchToFill, true);

		GUI.color = oldColor;
	}
	
	/// <summary>
	/// Closes the area opened by BeginPage. With bAddBackButton it adds a bottom-right button that
	/// returns to the pause page.
	/// </summary>
	void EndPage(bool bAddBackButton = false)
	{
		GUILayout.EndArea();
		
		if (bAddBackButton)
		{
			int nWidth = (int)(Screen.width * k_fBackButtonWidth);
			int nHeight = (int)(Screen.height * k_fBackButtonHeight);
			
			if (GUI.Button(new Rect(Screen.width - nWidth, Screen.height - nHeight, nWidth, nHeight), g_sNavBackLabel))
			{
				m_eCurrentPage = EMenuPage.kMain;
			}
		}
	}

	/// <summary>
	/// If the success page is already up but the game has been unpaused, this only pauses again and
	/// keeps the sequence where it is. Otherwise it resets the score animation and opens the
	/// success page, unless a page is already up or the game is paused.
	/// </summary>
	private void PauseSuccess(string sMessage)
	{
		if (m_eCurrentPage == EMenuPage.kSuccess && !LevelManager.IsPaused)
		{
			LevelManager.Get.PauseGame();
		}
		else
		{
			if (LevelManager.IsPaused || m_eCurrentPage != EMenuPage.kNone)
				return;
			
			LevelManager.Get.PauseGame();
			m_sMessage = sMessage;
			m_eScoreScreenState = EScoreState.kTime;
			m_fScoreTimer = 0.0f;
			m_nScoreStatCounter = 0;
			m_nScorePointsCounter = 0;
			m_eCurrentPage = EMenuPage.kSuccess;
			enabled = true;
		}
	}

	/// <summary>
	/// Same reset as PauseSuccess, but the level is not paused.
	/// </summary>
	private void ShowSuccess(string sMessage)
	{
		if (LevelManager.IsPaused || m_eCurrentPage != EMenuPage.kNone)
			return;
		
		m_sMessage = sMessage;
		m_eScoreScreenState = EScoreState.kTime;
		m_fScoreTimer = 0.0f;
		m_nScoreStatCounter = 0;
		m_nScorePointsCounter = 0;
		m_eCurrentPage = EMenuPage.kSuccess;
		enabled = true;
	}
	
	/// <summary>
	/// The tip is randomised before the page opens, so the failure page reads the new tip from its
	/// first frame.
	/// </summary>
	private void PauseFailure(string sMessage)
	{
		if (LevelManager.IsPaused || m_eCurrentPage != EMenuPage.kNone)
			return;

		GameManager.Get.RandomiseTip();
		
		LevelManager.Get.PauseGame();
		
		m_sMessage = sMessage;
		m_eCurrentPage = EMenuPage.kFailure;
		enabled = true;
	}

	/// <summary>
	/// Ignored while paused or while any page is up, so pause requests cannot stack.
	/// </summary>
	public void PauseInMenu()
	{
		if (LevelManager.IsPaused || m_eCurrentPage != EMenuPage.kNone)
			return;
		
		LevelManager.Get.PauseGame();
		m_eCurrentPage = EMenuPage.kMain;
		enabled = true;
	}

	/// <summary>
	/// Ignored unless the game is paused and a page is showing.
	/// </summary>
	public void UnPause()
	{
		if (!LevelManager.IsPaused || m_eCurrentPage == EMenuPage.kNone)
			return;
		
		LevelManager.Get.UnPauseGame();
		m_eCurrentPage = EMenuPage.kNone;
		enabled = false;
	}

	/// <summary>
	/// True only for the pause and sales pages. Success, failure and loading pages do not count.
	/// </summary>
	public bool IsPausedInMenu()
	{
		return LevelManager.IsPaused && (m_eCurrentPage == EMenuPage.kMain || m_eCurrentPage == EMenuPage.kSales);
	}

	/// <summary>
	/// The type is stored before the page opens because SalesPage reads it from the first frame.
	/// </summary>
	public void PauseInMenuForSales( GameManager.EConsumableType eConsumableType )
	{
		if (LevelManager.IsPaused || m_eCurrentPage != EMenuPage.kNone)
			return;
		
		m_eConsumableType = eConsumableType;
		LevelManager.Get.PauseGame();
		m_eCurrentPage = EMenuPage.kSales;
		enabled = true;
	}

	/// <summary>
	/// A callback with bActualSale false leaves m_bMakingPurchase set, so the frustration buy
	/// button stays inert.
	/// </summary>
	void PurchaseComplete(string sProductId, bool bActualSale)
	{
		// this may have happened after the purchase panel is dismissed so need to check this here
		if(bActualSale)
		{
			m_bMakingPurchase = false;
		}
	}

	void PurchaseFailedCancelled()
	{
		m_bMakingPurchase = false;
	}
	
	/// <summary>
	/// Defaults to kNone, which OnGUI treats as nothing to draw.
	/// </summary>
	EMenuPage m_eCurrentPage;
	string m_sMessage;
	GUIManager.GUIImage m_scorePanel;
	
	/// <summary>
	/// Shared by SuccessPage, DisplayScoreLine, DrawScoreStarsBar and DrawRewardPanel. Each
	/// advances it by one and resets m_fScoreTimer.
	/// </summary>
	EScoreState m_eScoreScreenState;
	float m_fScoreTimer = 0.0f;
	/// <summary>
	/// Running values of the score line being counted up. They are cleared whenever a line finishes
	/// and when a success page opens.
	/// </summary>
	int m_nScoreStatCounter;
	int m_nScorePointsCounter;
	
	GameManager.EConsumableType m_eConsumableType;

	/// <summary>
	/// Makes MainPage show the debug toggle grid instead of the options layout.
	/// </summary>
	bool m_bDebugMenu = false;

	// debug menu bools
	bool m_bDebugColliders = true;
	bool m_bDebugRBs = true;
	bool m_bDebugMeshColliders = true;
	bool m_bDebugCapColliders = true;
	bool m_bDebugBoxColliders = true;
	bool m_bDebugProps = true;
	bool m_bDebugTraffic = true;
	bool m_bDebugRoads = true;
	bool m_bDebugJoints = true;
	bool m_bDebugDriveAI = true;
	bool m_bDebugCarPhysics = true;
	bool m_bDebugUpdateVFX = true;
	bool m_bDebugRenderers = true;
	bool m_bDebugHUD = true;
	bool m_bDebugSkidmarks = true;

	/// <summary>
	/// Pack sizes and prices for the sales page, filled on first draw. An empty cost means they
	/// have not been fetched yet.
	/// </summary>
	int m_nSuperCopPack = k_nDefaultAmount;
	string m_sSuperCopCost = string.Empty;

	int m_nInstaRamPack = k_nDefaultAmount;
	string m_sInstaRamCost = string.Empty;

	System.Random m_random = null;

	/// <summary>
	/// Set by the restart logic once the frustration panel is to replace the pause page. OnGUI
	/// needs it before showing the panel on kMain.
	/// </summary>
	bool m_bPauseMenuShown = false;
	bool m_bFrustrationAnalyticsLogged = false;

	/// <summary>
	/// −1 means no offer is picked; the next DrawFrustrationPanel call rolls a new one. Nav actions
	/// set it back to −1.
	/// </summary>
	int m_nFrustrationPanelIndex = -1;
	/// <summary>
	/// True from the frustration buy press until a store callback clears it. It keeps the panel up
	/// with its button inert.
	/// </summary>
	bool m_bMakingPurchase = false;
	/// <summary>
	/// Localised pack format from Awake, reused for each new pick.
	/// </summary>
	string m_sPackText = "{0}";

	/// <summary>
	/// Cached on the first OnGUI calls from the style names above. Used for the watch-video button
	/// captions.
	/// </summary>
	GUIStyle m_WatchButtonTextStyle;
	GUIStyle m_WatchButtonLongTextStyle;
}
