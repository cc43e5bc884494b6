/*
 * Builds and drives the main menu's mission carousel. Awake drops unavailable levels, localises
 * their text, hands the list to the game manager and applies A/B test overrides. Start lays out a
 * shared panel template and picks carousel slots for an optional ad teaser and a bonus-mission
 * header, and Update adds the ad slot later if the ad becomes cached. Each frame DrawMainArea maps
 * carousel slots to level indices and draws them through DrawCarouselItem. Tapping a slot boots
 * the level through the rental and recommended-vehicle checks, or opens a locked-reason panel.
 */
using UnityEngine;


/// <summary>
/// Handle the main menu screen which is mostly about the carousel
/// of mission options
/// </summary>
public class MainMenuScreen : BaseMainMenuScreen
{
    // Constants.
    private const int k_nMaxNameLength = 13;
    /// <summary>
    /// Vertical factors applied to the measured heights of the mission number and mission name
    /// text, so the name lines up with the bottom of the larger number instead of its top.
    /// </summary>
    private const float k_fMissionNumberFontDrop = 0.92f;
    private const float k_fMissionNameFontDrop = 0.98f;
    private const string k_sMenuLanguageSheet = "MenuScreens";
    private const string k_sMissionLanguageSheet = "Missions";
    /// <summary>
    /// This token is appended to truncated player names, and also sits inside the unlock text,
    /// where the star image is drawn in its place.
    /// </summary>
    private const string k_sUnlockImageReplaceWord = "..";
    
    // Exposed.
    public GuiCarousel m_carousel = new GuiCarousel();
    /// <summary>
    /// Fraction of the free carousel height that one panel may use; Start passes it to ComputeRect
    /// as the height limit.
    /// </summary>
    public float m_fCarouselMaxHeight = 0.83f;
    public GUIStyle m_carouselStyle;
    public Texture m_carouselItemBackground;
    public Texture m_teaserItemBackground;
    public Texture m_bonusItemBackground;
    public Color m_colorMissionNumber = new Color(1.0f, 1.0f, 0.0f, 1.0f);
    public Color m_colorMissionNumberLocked = new Color(0.72f, 0.8f, 0.695f, 1.0f);
    public Color m_colorMissionName = new Color(0.72f, 0.8f, 0.695f, 1.0f);
    public Color m_colorMissionDescription = new Color(0.72f, 0.8f, 0.695f, 1.0f);
    public Color m_colorEmptyTimeIcon = new Color(0.72f, 0.8f, 0.695f, 1.0f);
    public Color m_colorFullTimeIcon = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public Color m_colorRecordTimeLose = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public Color m_colorRecordNameLose = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public Color m_colorTargetLabelLose = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public Color m_colorTargetNameLose = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public Color m_colorTargetTimeLose = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public Color m_colorRecordTimeWin = new Color(0.0f, 0.0f, 0.0f, 1.0f);
    public Color m_colorRecordNameWin = new Color(0.0f, 0.0f, 0.0f, 1.0f);
    public Color m_colorTargetLabelWin = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public Color m_colorTargetNameWin = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public Color m_colorTargetTimeWin = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public Color m_colorLockIcon = new Color(0.752f, 0.823f, 0.725f, 1.0f);
    public Color m_colorUnlockText = Color.white;
    public Color m_colorStarOff = Color.white;
    public Color m_colorStarOn = Color.red;
    public Color m_colorBonusStarOn = Color.blue;
    public GUIManager.GUIImage m_missionNumber;
    public GUIManager.GUIImage m_missionName;
    public GUIManager.GUIImage m_missionDescription;
    public GUIManager.GUIImage m_emptyTimeIcon;
    public GUIManager.GUIImage m_fullTimeIcon;
    public GUIManager.GUIImage m_recordTimeFlag;
    public GUIManager.GUIImage m_targetTimeFlag;
    public GUIManager.GUIImage m_recordNameText;
    public GUIManager.GUIImage m_recordTimeText;
    public GUIManager.GUIImage m_targetLabelText;
    public GUIManager.GUIImage m_targetTimeText;
    public GUIManager.GUIImage m_targetNameText;
    public GUIManager.GUIImage m_donut;
    public GUIManager.GUIImage m_ratingStar;
    public Texture m_ratingAllStar;
    public Texture m_bonusAllStar;
    public GUIManager.GUIImage m_lock;
    public GUIManager.GUIImage m_unlockText;
    public GUIManager.GUIImage m_unlockTutorialText;
    public GUIManager.GUIImage m_unlockStar;
    public GUIManager.GUIImage m_unlockStarCount;
    public GUIManager.GUIImage m_tutorialTickboxEmpty;
    public GUIManager.GUIImage m_tutorialTickboxFull;
    public Texture m_carouselItemSelectIcon;
    public Texture m_carouselItemNonSelectIcon;
    /// <summary>
    /// Indexed by the number of donut pieces the player owns on a level; a null or out-of-range
    /// entry falls back to m_donutList.
    /// </summary>
    public Texture[] m_donutPieces;
    /// <summary>
    /// Indexed by level index; used only when no donut-piece texture applies.
    /// </summary>
    public Texture[] m_donutList;
    public string m_sTargetTimeLabel = "TARGET_TIME_LABEL";

    /// <summary>
    /// These hold localisation keys until the first Awake, which overwrites them with localised
    /// text, so they hold display text for all later instances.
    /// </summary>
    private static string g_sUnlock = "UNLOCK_TEXT";
    private static string g_sDefaultPlayerTitle = "DEFAULT_PLAYER_TITLE";
    private static string g_sTutorialLock = "TUTORIAL_LOCK";
    private static string g_sPreviousLock = "PREVIOUS_LOCK";
    private static string g_sTeaserPanelTexture= "GuiPanelAd";
    private static string g_sBonusPanelTexture = "GuiPanelBonusMission";
    public GameManager.LevelDef[] m_levelList;
    /// <summary>
    /// Static, so the globals above are localised once per run rather than on each Awake, which
    /// would pass already-localised text back in as a key.
    /// </summary>
    private static bool g_bLocalisedGlobals = false;

    // Private.
    private float m_fCarouselYPixels;
    /// <summary>
    /// Both flags are filled by the carousel's input pass. A drag suppresses taps in DrawMainArea,
    /// and OnPushed clears both so input from an earlier visit has no effect.
    /// </summary>
    private bool m_carouselDragged;
    private bool m_carouselReleased;
    private GUIStyle m_missionTitleStyle;
    private GUIStyle m_missionSubTitleStyle;
    private GUIStyle m_missionNumberStyle;
    private GUIStyle m_unlockButtonStyle;
    private GUIManager.GUIText m_unlockTextFull = new GUIManager.GUIText();
    /// <summary>
    /// Parallel to m_unlockReplaceStar: each search word found in the unlock text is drawn as the
    /// image at the same position in that array.
    /// </summary>
    private string[] m_unlockSearchWords = new string[] { k_sUnlockImageReplaceWord };
    private GUIManager.GUIImage[] m_unlockReplaceStar = new GUIManager.GUIImage[1];
    /// <summary>
    /// Template rectangle that every child image computes its rect against; it is built once in
    /// Start and its pixel size is used for every item.
    /// </summary>
    private GUIManager.GUIImage m_carouselPanel = null;
    /// <summary>
    /// The ad and bonus slot indices use -1 for no slot. When a slot is inserted, the level slots
    /// after it shift along by one.
    /// </summary>
    private bool m_bInsertAd = false;
    private int m_nAdIndex = -1; 
    private int m_nBonusIndex = -1;

    // Overrides.
    
    void Awake()
    {
        // The static flag applies to all instances, so the menu key strings are localised only the
        // first time any instance wakes.
        if( !g_bLocalisedGlobals )
        {
            g_sUnlock = ZalnoviaCore.Localise( g_sUnlock, k_sMenuLanguageSheet );
            g_sDefaultPlayerTitle = ZalnoviaCore.Localise( g_sDefaultPlayerTitle, k_sMenuLanguageSheet );
            g_sTutorialLock = ZalnoviaCore.Localise( g_sTutorialLock, k_sMenuLanguageSheet );
            g_sPreviousLock = ZalnoviaCore.Localise( g_sPreviousLock, k_sMenuLanguageSheet );
            
            g_bLocalisedGlobals = true;
        }

        m_teaserItemBackground = ZalnoviaCore.LocaliseAsset( g_sTeaserPanelTexture ) as Texture;
        m_bonusItemBackground = ZalnoviaCore.LocaliseAsset (g_sBonusPanelTexture) as Texture;

        //remove any levels marked unavailable
        System.Collections.Generic.List<GameManager.LevelDef> levelListTemp = new System.Collections.Generic.List<GameManager.LevelDef>(m_levelList);
        // The loop runs backwards so RemoveAt does not shift items that are still to be checked.
        for (int i = levelListTemp.Count - 1; i >= 0; --i)
        {
            if (!levelListTemp[i].m_bAvailable)
                levelListTemp.RemoveAt(i);
        }
        // From here on, level indices refer to this filtered array. The game manager, the carousel
        // and the A/B keys all see only available levels.
        m_levelList = levelListTemp.ToArray();

        m_sTargetTimeLabel = ZalnoviaCore.Localise(m_sTargetTimeLabel, k_sMenuLanguageSheet);
        
        for( int i = 0; i < m_levelList.Length; i++ )
        {
            m_levelList[ i ].m_sName = ZalnoviaCore.Localise( m_levelList[ i ].m_sName, k_sMissionLanguageSheet );
            m_levelList[ i ].m_sDescription = ZalnoviaCore.Localise( m_levelList[ i ].m_sDescription, k_sMissionLanguageSheet );
            m_levelList[ i ].m_sHeadline = ZalnoviaCore.Localise( m_levelList[ i ].m_sHeadline, k_sMissionLanguageSheet );
            m_levelList[ i ].m_sLocation = ZalnoviaCore.Localise( m_levelList[ i ].m_sLocation, k_sMissionLanguageSheet );
            m_levelList[ i ].m_sNotificationMessage = ZalnoviaCore.Localise( m_levelList[ i ].m_sNotificationMessage, k_sMissionLanguageSheet );
        }
        
        // Level text is localised first, so the game manager gets localised names and
        // descriptions.
        GameManager.Get.SetupLevelList( m_levelList );

        // Subscribes first so that later A/B updates re-apply, then applies right away because
        // data may already be present. OnDestroy removes the handler.
        ZalnoviaAnalytics.Get.ABTestDataReceived += ApplyLatestABTestData;
        ApplyLatestABTestData();

        // Inherited flag; with it set, the base screen shows a skip button that reaches Skip
        // below.
        m_bShowSkipButton = true;
    }
    
    void Start()
    {
        // The height left for the carousel is the main area less the dots' distance from the
        // bottom bar and one dot width. The first is a fraction of screen height and the second a
        // fraction of screen width.
        float fCarouselHeight = FrontEnd.Get.m_mainAreaRect.height 
            - FrontEnd.Get.m_fDotsHeightFromBottomBar * Screen.height 
            - FrontEnd.Get.m_fCarouselDotWidth * Screen.width;
            
        m_carouselPanel = new GUIManager.GUIImage();
        m_carouselPanel.m_fPosX = 0;
        m_carouselPanel.m_fPosY = 0;
        m_carouselPanel.m_fWidth = m_carousel.m_itemWidth;
        m_carouselPanel.m_fAspectRatio = m_carousel.m_itemAspect;
        m_carouselPanel.ComputeRect( null, fCarouselHeight * m_fCarouselMaxHeight );
        // Each child image is sized and placed relative to the panel template, so one set of rects
        // serves every carousel item. DrawCarouselItem draws them inside a GUI group at the item's
        // position.
        m_missionNumber.ComputeRect( m_carouselPanel );
        m_missionName.ComputeRect( m_carouselPanel );
        m_missionDescription.ComputeRect( m_carouselPanel );
        m_emptyTimeIcon.ComputeRect( m_carouselPanel );
        m_fullTimeIcon.ComputeRect( m_carouselPanel );
        m_recordTimeFlag.ComputeRect( m_carouselPanel );
        m_targetTimeFlag.ComputeRect( m_carouselPanel );
        m_recordNameText.ComputeRect( m_carouselPanel );
        m_recordTimeText.ComputeRect( m_carouselPanel );
        m_targetLabelText.ComputeRect( m_carouselPanel );
        m_targetTimeText.ComputeRect( m_carouselPanel );
        m_targetNameText.ComputeRect( m_carouselPanel );
        m_donut.ComputeRect( m_carouselPanel );
        m_ratingStar.ComputeRect( m_carouselPanel );
        m_lock.ComputeRect( m_carouselPanel );
        m_unlockText.ComputeRect( m_carouselPanel );
        m_unlockTutorialText.ComputeRect( m_carouselPanel );
        m_unlockStar.ComputeRect( m_carouselPanel );
        m_unlockStarCount.ComputeRect( m_carouselPanel );
        // The full unlock line spans the whole panel width but keeps the row and height of
        // m_unlockText, so the centred text and star image can use the full width.
        m_unlockTextFull.m_pixelRect.x = m_carouselPanel.m_pixelRect.x;
        m_unlockTextFull.m_pixelRect.y = m_unlockText.m_pixelRect.y; 
        m_unlockTextFull.m_pixelRect.width = m_carouselPanel.m_pixelRect.width;
        m_unlockTextFull.m_pixelRect.height = m_unlockText.m_pixelRect.height;
        // Links the ".." search word to the star image for m_unlockTextFull.Draw.
        m_unlockReplaceStar[ 0 ] = m_unlockStar;
        m_unlockTutorialText.m_pixelRect.x = m_carouselPanel.m_pixelRect.x;
        m_unlockTutorialText.m_pixelRect.width = m_carouselPanel.m_pixelRect.width;
        m_tutorialTickboxEmpty.ComputeRect( m_carouselPanel );
        m_tutorialTickboxFull.ComputeRect( m_carouselPanel );
        // Converts item width to a fraction of screen width taken from the final panel pixels.
        // Spacing is scaled by the same ratio: if the requested width was 0.8 and the panel came
        // out at 0.6 of the screen, the spacing is multiplied by 0.75.
        m_carousel.m_itemWidth = m_carouselPanel.m_pixelRect.width / Screen.width;
        m_carousel.m_itemSpacing *= m_carousel.m_itemWidth / m_carouselPanel.m_fWidth;
        // Splits the leftover height evenly above and below the panel.
        m_fCarouselYPixels = (fCarouselHeight - m_carouselPanel.m_pixelRect.height) * 0.5f;
        
        // Slot count is the number of levels, plus one for a cached ad, plus one for the bonus
        // header when a first bonus level exists.
        if( GameManager.Get.GetLevelList() != null )
        {
            m_carousel.m_numItems = GameManager.Get.GetLevelList().Length;
            m_bInsertAd = ZalnoviaAds.Get.IsAdCached();
            if( m_bInsertAd )
            {
                m_carousel.m_numItems++;
            }

            if (GameManager.Get.NextLevelIndex >= 0)
            {
                // Centres the carousel on the next level to play, using its level index as the
                // slot position.
                m_carousel.SetItem(GameManager.Get.NextLevelIndex);
            }

            if(GameManager.Get.FirstBonusLevelIndex != -1)
            {
                m_carousel.m_numItems++;
            }
        }
        m_nAdIndex = -1;
        m_nBonusIndex = -1;
        // Scans level boundaries from index 1, comparing each level with the one before it. The ad
        // goes where a non-bonus locked level follows an unlocked one, and the bonus header where
        // bonus levels begin. A later match overwrites an earlier one.
        for(int i = 1; i < m_carousel.m_numItems; i++)
        {
            if(i < m_levelList.Length)
            {
                // No longer put the ad panel in front of a specific set of missions level since there's now potentially
                // multiple mission sets
                if(m_bInsertAd && !GameManager.Get.IsBonusLevel(i) && GameManager.Get.IsLevelLocked(i) && !GameManager.Get.IsLevelLocked(i-1) )
                {
                    // Example: levels 0-2 unlocked and 3 locked with no bonus header yet gives an
                    // ad slot of 3, so slot 3 shows the teaser and level 3 moves to slot 4. A
                    // bonus header already placed before it pushes the ad one slot further.
                    m_nAdIndex = m_nBonusIndex == -1 ? i : i + 1; // if bonus index is being inserted we need a+1
                }
                if(GameManager.Get.IsBonusLevel(i) && !GameManager.Get.IsBonusLevel(i-1))
                {
                    // Same shift in the other direction: if the ad slot is already placed, the
                    // bonus header lands one slot later.
                    m_nBonusIndex = m_nAdIndex == -1 ? i : i + 1; // if ad index is being inserted we need a+1
                }
            }
        }

        // Fallback in case we have not been able to identify the place to put it in
        if (m_bInsertAd && m_nAdIndex == -1)
        {
            // With no locked boundary found, the teaser goes in the last slot.
            m_nAdIndex = m_carousel.m_numItems - 1;
        }
    }

    private void OnDestroy()
    {
        // Skips removing the handler when the analytics singleton no longer exists, so destroying
        // this screen does not go through its accessor.
        if(ZalnoviaAnalytics.Exists)
        {
            ZalnoviaAnalytics.Get.ABTestDataReceived -= ApplyLatestABTestData;
        }
    }

    /// <summary>
    /// Each level's points-to-unlock and its SuperCop and InstaRam reward quantities are read from
    /// A/B attributes named "Mission" plus the level's static name plus a suffix, for example
    /// ".PointsToUnlock". The current value is passed as the default, so a missing attribute leaves
    /// it unchanged.
    /// </summary>
    private void ApplyLatestABTestData()
    {
        for(int i = 0; i < m_levelList.Length; ++i)
        {
            string levelABName = "Mission" + GameManager.Get.GetLevelStaticName(i);
            m_levelList[i].m_nPointsToUnlock = ZalnoviaAnalytics.GetABTestAttributeInt(levelABName + ".PointsToUnlock", m_levelList[i].m_nPointsToUnlock);

            // Only rewards of these two consumable types are overridden; other reward types keep
            // their authored quantities.
            for(int j = 0; j < m_levelList[i].m_completionRewards.Length; ++j)
            {
                if(m_levelList[i].m_completionRewards[j].m_eType == GameManager.EConsumableType.k_eSuperCop)
                {
                    m_levelList[i].m_completionRewards[j].m_nQuantity = ZalnoviaAnalytics.GetABTestAttributeInt(levelABName + ".SuperCopsRewarded", m_levelList[i].m_completionRewards[j].m_nQuantity);
                }
                else if(m_levelList[i].m_completionRewards[j].m_eType == GameManager.EConsumableType.k_eInstaRam)
                {
                    m_levelList[i].m_completionRewards[j].m_nQuantity = ZalnoviaAnalytics.GetABTestAttributeInt(levelABName + ".InstaRamsRewarded", m_levelList[i].m_completionRewards[j].m_nQuantity);
                }
            }
        }
    }
    
    /// <summary>
    /// Polls every frame until an ad slot exists. Once the ad becomes cached, the slot search from
    /// Start runs again and the carousel gains one item, so the teaser can appear without reopening
    /// the menu.
    /// </summary>
    void Update ()
    {
        if( !m_bInsertAd && m_nAdIndex == -1 )
        {
            // The ad wasnt cached last time we suped, lets see if its cached this time
            if( ZalnoviaAds.Get.IsAdCached() )
            {
                m_bInsertAd = true;
                // No longer put the ad panel in front of a specific set of missions level since there's now potentially
                // multiple mission sets
                for(int i = 1; i < m_carousel.m_numItems; i++)
                {
                    if(i < m_levelList.Length)
                    {
                        if(m_bInsertAd && !GameManager.Get.IsBonusLevel(i) && GameManager.Get.IsLevelLocked(i) && !GameManager.Get.IsLevelLocked(i - 1) )
                        {
                            m_nAdIndex = m_nBonusIndex == -1 ? i : i + 1; // if bonus index is being inserted we need a+1
                            m_nAdIndex--;
                        }
                        if(GameManager.Get.IsBonusLevel(i) && !GameManager.Get.IsBonusLevel(i-1))
                        {
                            m_nBonusIndex = m_nAdIndex == -1 ? i : i + 1; // if ad index is being inserted we need a+1
                        }
                    }
                }
                // Incremented after the search, so the loop bounds match the item count from
                // before the ad slot existed.
                m_carousel.m_numItems++;

                // Fallback in case we have not been able to identify the place to put it in
                if (m_nAdIndex == -1)
                {
                    m_nAdIndex = m_carousel.m_numItems - 1;
                }
            }
        }
    }

    public override void GuiUpdate()
    {
        // Styles are looked up lazily because the GUI manager and its skin may not be ready when
        // this screen wakes. Each lookup happens at most once unless it returns null.
        if( GUIManager.Get )
        {
            if( m_missionTitleStyle == null )
            {
                m_missionTitleStyle = GUIManager.Skin.FindStyle( "MissionTitle" );
            }
            if( m_missionSubTitleStyle == null )
            {
                m_missionSubTitleStyle = GUIManager.Skin.FindStyle( "MissionSubTitle" );
            }
            if( m_missionNumberStyle == null )
            {
                m_missionNumberStyle = GUIManager.Skin.FindStyle( "MissionNumber" );
            }
            if( m_unlockButtonStyle == null )
            {
                // The unlock text reuses the mission title style. DrawCarouselItem changes its
                // alignment only temporarily and restores it.
                m_unlockButtonStyle = GUIManager.Skin.FindStyle( "MissionTitle" ); 
            }
        }

        // While the recommended-vehicle panel is open, the carousel takes no input and does not
        // move.
        if (!IsRecommendedVehiclePanelActive)
        {
            m_carousel.UpdateInput(ref m_carouselDragged, ref m_carouselReleased);
            m_carousel.Update();
        }
    }
        
    public override void OnPushed()
    {
        base.OnPushed();
        // Pending daily rewards are processed each time this screen is pushed.
        GameManager.Get.ProcessDailyReward();
        m_carouselDragged = false;
        m_carouselReleased = false;
        // A requested level is booted straight away, through the same rental and recommended-car
        // checks as a tap.
        if (GameManager.Get.NextLevelRequested != null)
        {
            BootLevel( (int)GameManager.Get.NextLevelRequested );
        }

        if (!string.IsNullOrEmpty(GameManager.Get.StartingItem))
        {
            int item = 0;
            // StartingItem is a one-shot carousel position held as a string. It is used only if it
            // parses as an integer, and it is cleared either way so the jump does not repeat on
            // the next push.
            if (System.Int32.TryParse(GameManager.Get.StartingItem, out item))
            {
                m_carousel.SetItem(item);
            }
            GameManager.Get.StartingItem = string.Empty;
        }
    }
    
    public override void OnPopped()
    {
        base.OnPopped();
        // Stops carousel motion so it does not keep scrolling while the screen is off the stack.
        m_carousel.Stop();
    }
    
    // Events.
    protected override void DrawBackground()
    {
        base.DrawBackground();
    }
    
    protected override void Skip()
    {
        // The skip button jumps the carousel to the first bonus level index.
        m_carousel.SetItem(GameManager.Get.FirstBonusLevelIndex);
    }
    
    protected override bool DrawMainArea( Vector2 areaScreenOffset )
    {
        if( !base.DrawMainArea( areaScreenOffset ) )
        {
            return false;
        }

        float[] fScreenItemPositions;
        // Gives each slot's centre as a fraction of screen width, one entry per carousel item.
        m_carousel.CalculatePoints( 0.5f, out fScreenItemPositions );
        float fItemOffset = m_carousel.m_itemWidth * 0.5f;
        // nSlot counts carousel positions. nLevelIdx counts only real level slots, so an inserted
        // ad or bonus slot maps to level -1 and later slots show one level lower. Example: with
        // the ad at slot 3, slot 3 draws the teaser and slot 4 draws level 3.
        int nSlot = 0;
        int nLevelIdx = 0; 
        foreach( float fPosX in fScreenItemPositions )
        {
            // Skips drawing slots whose centre is more than half an item off either screen edge.
            // The counters below still advance for them, so later slots map to the right level.
            if( fPosX > -fItemOffset && fPosX < 1.0f + fItemOffset )
            {
                int nCorrectedLevelIdx = (nSlot == m_nAdIndex || nSlot == m_nBonusIndex) ? -1 : nLevelIdx;
                bool bIsLocked = GameManager.Get.IsLevelLocked(nCorrectedLevelIdx);
                int nStoreIndex = GameManager.Get.GetLevelStoreProductIndex(nCorrectedLevelIdx);
                // A slot can be selected if its level is unlocked, if it has a store product, or
                // if it is the ad teaser. The bonus header is never selectable.
                bool bCanSelect = (!bIsLocked || nStoreIndex != -1 || nSlot == m_nAdIndex);
                bCanSelect = (nSlot == m_nBonusIndex) ? false : bCanSelect;
                // Draw slot.
                bool bChosen = DrawCarouselItem( nSlot, nCorrectedLevelIdx, ( fPosX - fItemOffset ) * Screen.width,
                    m_fCarouselYPixels, m_carouselPanel.m_pixelRect.width, m_carouselPanel.m_pixelRect.height, bCanSelect );

                // A tap that was part of a drag is ignored. Only a clean press on the item counts.
                if( bChosen && !m_carouselDragged )
                {
                    if( bCanSelect )
                    {
                        // A selectable but still-locked level, such as one with a store product,
                        // does nothing in this branch.
                        if(!bIsLocked)
                        {
                            if(nSlot == m_nAdIndex)
                            {
                                if( m_bInsertAd )
                                {
                                    ZalnoviaAds.Get.ShowAd();
                                }
                            }
                            else
                            {
                                // For now tutorial levels are non-selectable
                                if(GameManager.Get.GetLevelType(nCorrectedLevelIdx) != GameManager.ELevelType.k_eTutorial)
                                {
                                    BootLevel(nCorrectedLevelIdx);
                                }
                            }
                        }
                    }
                    else if(nSlot != m_nBonusIndex)
                    {
                        if(GameManager.Get.LevelUnlockType(nCorrectedLevelIdx) == GameManager.EUnlockType.k_ePreviousLevel)
                        {
                            LaunchLockedReactionPanel( FrontEnd.ELockedReactionPanelType.k_eProgressiveLevel, 0 );
                        }
                        else if(GameManager.Get.LevelUnlockType(nCorrectedLevelIdx) == GameManager.EUnlockType.k_eBonusPoints)
                        {
                            LaunchLockedReactionPanel( FrontEnd.ELockedReactionPanelType.k_eBonusLevel, GameManager.Get.GetLevelPointsToUnlock(nCorrectedLevelIdx) - GameManager.Get.CurrentBonusPoints / 2 );
                        }
                        else if(GameManager.Get.GetLevelPointsToUnlock(nCorrectedLevelIdx) != 0 || GameManager.Get.IsBonusLevel(nCorrectedLevelIdx))
                        {
                            LaunchLockedReactionPanel( FrontEnd.ELockedReactionPanelType.k_eLevel, GameManager.Get.GetLevelPointsToUnlock(nCorrectedLevelIdx) - GameManager.Get.CurrentPoints / 2 );
                        }
                        else
                        {
                            LaunchLockedReactionPanel( FrontEnd.ELockedReactionPanelType.k_eCompleteTutorialLevel, 0 );
                        }
                    }
                }
            }

            // Only real level slots advance the level counter.
            if(nSlot != m_nAdIndex && nSlot != m_nBonusIndex)
            {
                nLevelIdx++;
            }

            nSlot++;
        }
        
        // Draw dots.
        m_carousel.DrawDots( m_carouselItemNonSelectIcon, m_carouselItemSelectIcon, FrontEnd.Get.m_mainAreaRect.height / Screen.height - FrontEnd.Get.m_fDotsHeightFromBottomBar, FrontEnd.Get.m_fCarouselDotWidth, FrontEnd.Get.m_fCarouselDotSpace );
        
        return true;
    }


    

    protected override bool DrawForeground()
    {
        if( !base.DrawForeground() )
        {
            return false;
        }

        return true;
    }

    // Helper.
    private string FormatName( string sName )
    {
        // Names longer than 13 characters are cut to 13 and get ".." added, so a 15-character name
        // becomes 15 characters again (13 plus two dots). Null and short names pass through
        // unchanged.
        if( sName != null && sName.Length > k_nMaxNameLength )
        {
            string sNameTweaked = sName.Substring( 0, k_nMaxNameLength ) + k_sUnlockImageReplaceWord;
            return sNameTweaked;
        }

        return sName;
    }
    
    private string LevelTimeToString( int nTimeHundreths )
    {
        // Exactly 360000 hundredths (60 minutes) prints as a dashed placeholder instead of digits.
        if( nTimeHundreths == 360000 )
        {
            return "-:--.--";
        }
        // Splits hundredths into minutes, seconds and hundredths. Example: 7543 gives 1 minute,
        // (7543 - 6000) / 100 = 15 seconds and 43 hundredths, printed "1:15.43".
        int nMins = nTimeHundreths / 6000;
        int nSecs = ( nTimeHundreths - nMins * 6000 ) / 100;
        int nHundreths = nTimeHundreths - nMins * 6000 - nSecs * 100;
        string sTime = string.Format( "{0:0}:{1:00}.{2:00}", nMins, nSecs, nHundreths );
        return sTime;
    }

    /// <summary>
    /// Draws one carousel panel at pixel position (x, y) and returns true when the panel button was
    /// chosen this frame. nLevelIndex is -1 for the ad and bonus slots, which are then told apart
    /// by optionIdx. Child images are drawn inside a GUI group, so their panel-relative rects land
    /// on this item.
    /// </summary>
    private bool DrawCarouselItem( int optionIdx, int nLevelIndex, float x, float y, float width, float height, 
        bool bCanSelect = false )
    {
        bool bChosen = false;
        GameManager gameManager = GameManager.Get;
        GUIManager guiManager = GUIManager.Get;
        if( gameManager && guiManager )
        {
            // Get info from the level def.
            bool bLocked = gameManager.IsLevelLocked( nLevelIndex );
            bool bBonus = gameManager.IsBonusLevel( nLevelIndex );
            bool bTutorial = ( gameManager.GetLevelType( nLevelIndex ) == GameManager.ELevelType.k_eTutorial );
            bool bInvalid = ( gameManager.GetLevelType( nLevelIndex ) == GameManager.ELevelType.k_eNone );
            bool bCompleted = gameManager.IsLevelCompleted( nLevelIndex );
            // True for levels that are neither tutorial nor invalid; these show record times,
            // donut and stars.
            bool bLevelComplete = ( !bTutorial && !bInvalid );

            Rect optionRect = new Rect( x, y, width, height );

            Texture texture = null;
            // The extra empty slots either side of the carousel
            if (nLevelIndex == -1)
            {
                // Special insert for ad slot
                if (optionIdx == m_nAdIndex)
                {
                    texture = m_teaserItemBackground; 
                }
                else if (optionIdx == m_nBonusIndex)
                {
                    texture = m_bonusItemBackground;
                }
            }
            else
            {
                texture = m_carouselItemBackground; 
            }

            // Draw item background.
            bChosen = guiManager.GUIHoldableButton( optionRect, Vector2.zero, optionRect, texture, bCanSelect, false,
                false, null, Color.black, 0.0f, out optionRect );
            
            // Paired with EndGroup at the end of this block. The group makes every child rect
            // relative to this item.
            GUI.BeginGroup( optionRect );

            if( !bInvalid )
            {
                // Draw mission number and name
                string sLevelIndex = bBonus ? "B" + ( nLevelIndex - gameManager.FirstBonusLevelIndex + 1 ).ToString() : ( nLevelIndex + 1 ).ToString();
                GUIContent levelNum = new GUIContent( sLevelIndex );
                Vector2 missionNumberSize = new Vector2();
                if( m_missionNumberStyle != null )
                {
                    missionNumberSize = m_missionNumberStyle.CalcSize( levelNum );
                    if( m_missionNumber != null )
                    {
                        m_missionNumber.DrawText( sLevelIndex, m_missionNumberStyle, bLocked ? m_colorMissionNumberLocked : m_colorMissionNumber );
                    }
                }

                if( m_missionName != null )
                {
                    float fMissionNameX = m_missionName.m_pixelRect.x;
                    float fMissionNameY = m_missionName.m_pixelRect.y;
                    string sLevelName = gameManager.GetLevelName( nLevelIndex ).ToUpper();
                    GUIContent missionTitle = new GUIContent( sLevelName );
                    Vector2 missionNameSize = new Vector2();
                    if( m_missionTitleStyle != null )
                    {
                        missionNameSize = m_missionTitleStyle.CalcSize( missionTitle );
                        if( m_missionNumber != null )
                        {
                            // Move across to the right and drop down depending on the size of the mission number font.
                            m_missionName.m_pixelRect.x += m_missionNumber.m_pixelRect.x + missionNumberSize.x;
                            m_missionName.m_pixelRect.y = m_missionNumber.m_pixelRect.y + missionNumberSize.y *
                                k_fMissionNumberFontDrop - missionNameSize.y * k_fMissionNameFontDrop;
                            m_missionName.DrawText( sLevelName, m_missionTitleStyle, bLocked ? m_colorMissionNumberLocked : new Color( 1.0f, 1.0f, 1.0f, 1.0f ) );
                            m_missionName.m_pixelRect.x = fMissionNameX;
                            m_missionName.m_pixelRect.y = fMissionNameY;
                        }
                    }
                }
            }

            // Draw status if not locked.
            if( !bLocked )
            {
                // Draw mission description.
                if( ( m_missionDescription != null ) && ( m_missionSubTitleStyle != null ) )
                {
                    m_missionDescription.DrawText( gameManager.GetLevelDescription( nLevelIndex ), 
                        m_missionSubTitleStyle, m_colorMissionDescription );
                }

                if( bLevelComplete )
                {
                    // Draw player time and rating.
                    int nPlayerTimethHundredths = gameManager.GetLevelRecordTime(nLevelIndex);
                    int nFriendTimethHundredths = gameManager.GetLevelFriendRecordTime(nLevelIndex);
                    
                    TextAnchor alignment = guiManager.m_fineGUIStyle.alignment;
                    guiManager.m_fineGUIStyle.alignment = TextAnchor.MiddleLeft;
                    string sPlayerName = gameManager.PlayerAlias;
                    // The literal alias "Player" is shown as the localised default title; other
                    // aliases go through FormatName truncation.
                    string sPlayerNameToDraw = ( sPlayerName == "Player" ) ? g_sDefaultPlayerTitle : FormatName( sPlayerName );
                    // Equal times count as the player winning. A winning player gets the full icon
                    // and record flag, and a losing one the empty icon and target flag, each with
                    // its own colour set.
                    if( nPlayerTimethHundredths <= nFriendTimethHundredths )
                    {
                        // The player is winning
                        m_fullTimeIcon.Draw( m_colorFullTimeIcon );
                        m_recordTimeFlag.Draw( m_colorFullTimeIcon );
                        m_recordNameText.DrawText( sPlayerNameToDraw, guiManager.m_fineGUIStyle, m_colorRecordNameWin );
                        m_recordTimeText.DrawText( LevelTimeToString( nPlayerTimethHundredths ), 
                            m_missionSubTitleStyle, m_colorRecordTimeWin );
                        
                        string sFriendProgressNameToDraw = FormatName( gameManager.GetLevelFriendRecordName( nLevelIndex ) );
                        m_targetLabelText.DrawText( m_sTargetTimeLabel, guiManager.m_fineGUIStyle, m_colorTargetLabelWin );
                        m_targetTimeText.DrawText( LevelTimeToString( nFriendTimethHundredths ), m_missionSubTitleStyle, m_colorTargetTimeWin );
                        m_targetNameText.DrawText( sFriendProgressNameToDraw, guiManager.m_fineGUIStyle, m_colorTargetNameWin );
                    }
                    else
                    {
                        // The friend is winning
                        m_emptyTimeIcon.Draw( m_colorEmptyTimeIcon );
                        m_recordNameText.DrawText( sPlayerNameToDraw, GUIManager.Get.m_fineGUIStyle, m_colorRecordNameLose );
                        m_recordTimeText.DrawText( LevelTimeToString( nPlayerTimethHundredths ), m_missionSubTitleStyle, m_colorRecordTimeLose );
                        
                        m_targetTimeFlag.Draw( m_colorEmptyTimeIcon );
                        string sFriendProgressNameToDraw = FormatName( gameManager.GetLevelFriendRecordName( nLevelIndex ) );
                        m_targetLabelText.DrawText( m_sTargetTimeLabel, guiManager.m_fineGUIStyle, m_colorTargetLabelLose );
                        m_targetTimeText.DrawText( LevelTimeToString( nFriendTimethHundredths ), m_missionSubTitleStyle, m_colorTargetTimeLose );
                        m_targetNameText.DrawText( sFriendProgressNameToDraw, guiManager.m_fineGUIStyle, m_colorTargetNameLose );
                    }
                    guiManager.m_fineGUIStyle.alignment = alignment;
                    if( !bBonus )
                    {
                        // Draw donut texture in a smaller rect.
                        int nNumPieces = GameManager.Get.GetLevelNumOwnedDonutPieces( nLevelIndex );
                        // Uses the piece texture for the number of pieces owned when one exists,
                        // otherwise this level's donut texture. If neither applies, the donut
                        // keeps whatever texture it last had.
                        if( nNumPieces < m_donutPieces.Length && m_donutPieces[ nNumPieces ] != null )
                        {
                            m_donut.m_texture = m_donutPieces[ nNumPieces ];
                        }
                        else if( nLevelIndex < m_donutList.Length && m_donutList[ nLevelIndex ] != null )
                        {
                            m_donut.m_texture = m_donutList[ nLevelIndex ];
                        }
                        m_donut.Draw();
                    }

                    // Draw rating in sub-rects.
                    int numStars = 5;
                    int notches = 2;
                    float fXOrigin = m_ratingStar.m_pixelRect.x;
                    Color cOriginalColour = GUI.color;
                    // The stars spread across the panel width minus the star's left margin on both
                    // sides. Example: m_fPosX 0.1 and star width 0.1 give 0.8 total and 0.5 of
                    // stars, so each of the 4 gaps is 0.075 of the panel's pixel width.
                    float fTotalWidth = 1.0f - m_ratingStar.m_fPosX * 2.0f;
                    float fWidthOfStars = fTotalWidth - m_ratingStar.m_fWidth * numStars;
                    float fStarGap = fWidthOfStars / (( numStars - 1 ) );
                    float fStarPixelGap = fStarGap * m_carouselPanel.m_pixelRect.width;
                    Texture originalStarTexture = m_ratingStar.m_texture;
                    // A high score of 10 draws all five stars with the all-star texture, using the
                    // bonus version on bonus levels, and restores the texture afterwards.
                    if( gameManager.GetLevelHighScore( nLevelIndex ) == 10 )
                    {
                        m_ratingStar.m_texture = bBonus ? m_bonusAllStar : m_ratingAllStar;
                        for( int i = 0; i < numStars; i++ )
                        {
                            m_ratingStar.Draw();
                            m_ratingStar.m_pixelRect.x += m_ratingStar.m_pixelRect.width + fStarPixelGap;
                            notches+=2;
                        }
                        m_ratingStar.m_texture = originalStarTexture;
                    }
                    else
                    {
                        for( int i = 0; i < numStars; i++ )
                        {
                            // Star k (counting from 0) lights when the high score reaches 2k + 2,
                            // so each star stands for two points. Example: a score of 5 passes the
                            // thresholds 2 and 4 and lights two stars.
                            if( notches <= gameManager.GetLevelHighScore(nLevelIndex) )
                            {
                                GUI.color = bBonus ? m_colorBonusStarOn : m_colorStarOn;
                            }
                            else
                            {
                                GUI.color = m_colorStarOff;
                            }
                            m_ratingStar.Draw();
                            m_ratingStar.m_pixelRect.x += m_ratingStar.m_pixelRect.width + fStarPixelGap;
                            notches+=2;
                        }
                    }
                    // The star x and GUI colour are restored because the same star image and
                    // global colour are used by every item.
                    m_ratingStar.m_pixelRect.x = fXOrigin;
                    GUI.color = cOriginalColour;
                }
                else if( bTutorial )
                {
                    // Draw tutorial tickbox.
                    if( bCompleted )
                    {
                        m_tutorialTickboxFull.Draw();
                    }
                    else
                    {
                        m_tutorialTickboxEmpty.Draw();
                    }
                }
            }
            else
            {
                // Level is locked. Draw the lock here.
                m_lock.Draw( m_colorLockIcon );
                if( m_unlockButtonStyle != null )
                {
                    TextAnchor alignment = m_unlockButtonStyle.alignment;
                    m_unlockButtonStyle.alignment = TextAnchor.UpperCenter;
                    
                    if( gameManager.LevelUnlockType(nLevelIndex) == GameManager.EUnlockType.k_ePreviousLevel)
                    {
                        m_unlockTutorialText.DrawText( g_sPreviousLock, m_unlockButtonStyle, m_colorUnlockText );
                    }
                    else
                    {
                        int nPointsToUnlock = gameManager.GetLevelPointsToUnlock( nLevelIndex );
                        // A locked level that needs no points shows the tutorial-lock message
                        // instead of a points count.
                        if( nPointsToUnlock == 0 )
                        {
                            m_unlockTutorialText.DrawText( g_sTutorialLock, m_unlockButtonStyle, m_colorUnlockText );
                        }
                        else
                        {
                            // The text is built as unlock text, the ".." token, then the points
                            // needed. Draw puts the star image in place of the token, so it reads
                            // as the unlock text, a star and a number.
                            m_unlockTextFull.m_sText = g_sUnlock + "  " + k_sUnlockImageReplaceWord + "  " + nPointsToUnlock;
                            m_unlockTextFull.Draw( m_unlockButtonStyle, m_colorUnlockText, m_unlockSearchWords, m_unlockReplaceStar );
                        }
                    }
                    
                    m_unlockButtonStyle.alignment = alignment;
                }
            }

            GUI.EndGroup();
        }

        return bChosen;
    }

    /// <summary>
    /// Loads a level after the vehicle checks. A rental with zero length on a locked vehicle first
    /// goes through CheckOnRentalCar; any other rental is used and loaded at once. A non-rental
    /// goes through CheckForRecommendedCar. When either check returns true, nothing is loaded here.
    /// </summary>
    private void BootLevel(int nLevelIndex)
    {
        GameManager gameManager = GameManager.Get;
        if (gameManager)
        {
            bool bWasRental = gameManager.IsCurrentVehicleARental();
            if (bWasRental)
            {
                int vehicleIndex = gameManager.CurrentVehicle;
                bool bLocked = gameManager.IsVehicleLocked(vehicleIndex);
                int nLength = gameManager.GetRentalLength();
                if ((nLength == 0) && bLocked)
                {
                    //they own this rental
                    if (!CheckOnRentalCar(nLevelIndex))
                    {
                        // The rental is used before loading.
                        gameManager.UseRentalVehicle();
                        gameManager.LoadLevel(nLevelIndex);
                    }
                }
                else
                {
                    gameManager.UseRentalVehicle();
                    gameManager.LoadLevel(nLevelIndex);
                }
            }
            else
            {
                if (!CheckForRecommendedCar(nLevelIndex))
                {
                    gameManager.LoadLevel(nLevelIndex);
                }
            }
        }
    }
}
