/*
 * Holds and drives the game's persistent state. It is a MonoBehaviour singleton, created on first
 * use and kept across scene loads, that holds the rank, level, vehicle, consumable and skin tables
 * handed in through the Setup methods. It saves progress through EncryptedPlayerPrefs and turns
 * level results into unlocks, rewards, achievements and analytics events. Awake installs the
 * encryption keys, migrates old plain PlayerPrefs values, reads settings and counters, and hooks
 * up the analytics, ads, store and social singletons; Start then reapplies permanent purchases,
 * registers store products and processes daily rewards. Points pass through the CurrentPoints and
 * CurrentBonusPoints setters, which rerun the rank, level and vehicle unlock checks. Level, rank
 * and vehicle unlocks and consumable grants are written into m_lastLevelCompleteRewards, which
 * LevelComplete empties at its start.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Text;
using System;
using DateTime = System.DateTime;

public class GameManager : MonoBehaviour
{
	#region Constants
	public const int k_nIPad3ScreenWidth = 2048;
	public const int k_nIPad3ScreenHeight = 1536;

	public const int k_nIPadScreenWidth = 1024;
	public const int k_nIPadScreenHeight = 768;

	public const int k_nIPhone5ScreenWidth = 1136;

	public const int k_nIPhoneScreenWidth = 960;
	public const int k_nIPhoneScreenHeight = 640;

	public const int k_n3GSScreenWidth = 480;
	public const int k_n3GSScreenHeight = 320;

	public const int k_nXLargeScreenWidth = 1441;
	public const int k_nXLargeScreenHeight = 901;

	public const int k_nLargeScreenWidth = 960;
	public const int k_nLargeScreenHeight = 720;

	public const int k_nMediumScreenWidth = 640;
	public const int k_nMediumScreenHeight = 480;

	public const int k_nSmallScreenWidth = 426;
	public const int k_nSmallScreenHeight = 320;

	/// <summary>
	/// Matched as a substring of SystemInfo.deviceName by IsSimulator.
	/// </summary>
	private const string k_sSimulator = "Simulator";
	
	// Shadder LOD values
	private const int k_nLoPowerShaderMaxLOD = 200;
	/// <summary>
	/// Chosen in Awake by device power index: index 0 caps Shader.globalMaximumLOD at 200, so
	/// shaders with a higher LOD are not used; any other index allows up to 100000.
	/// </summary>
	private const int k_nHiPowerShaderMaxLOD = 100000;
	// Frame Update values
	private const float k_fLoPowerFixedUpdate = 1.0f/30.0f;
	/// <summary>
	/// Physics step lengths picked alongside the shader cap: power index 0 steps physics 30 times a
	/// second, every other index 60 times.
	/// </summary>
	private const float k_fHiPowerFixedUpdate = 1.0f/60.0f;
	
	// Iddiction values
	private const string k_sIddictionID = "IDDICTION_APP_ID";
	private const string k_sIddictionSecret = "IDDICTION_SECRET";
	private const string k_sIddictionURL = "http://www.appoday.com/";
	// Flurryy values/keys
	private const string k_sFlurryEventNotGenuine = "NotGenuine";
	/// <summary>
	/// Analytics event names. The level start, complete and failed names are also sent with the
	/// level's static name appended, for example LevelBegin05PURSUIT, so each level gets its own
	/// event as well as the shared one.
	/// </summary>
	private const string k_sFlurryEventIsJailbroken = "IsJailbroken";
	private const string k_sFlurryEventIsCracked = "IsCracked";
	private const string k_sFlurryEventOsVersion = "OsVersion";
	private const string k_sFlurryEventPurchase = "PurchaseStart";
	private const string k_sFlurryEventPurchaseComplete = "PurchaseComplete";
	private const string k_sFlurryEventFirstPurchase = "FirstPurchase";
	private const string k_sFlurryEventFirstPurchaseComplete = "FirstPurchaseComplete";
	private const string k_sFlurryEventLevelStart = "LevelBegin";
	private const string k_sFlurryEventLevelComplete = "LevelComplete";
	private const string k_sFlurryEventLevelRestart = "LevelRestart";
	private const string k_sFlurryEventLevelFailed = "LevelFailed";
	private const string k_sFlurryEventStoreVisit = "StoreVisit";
	/// <summary>
	/// Prefix for consumable-use events; the enum name without its k_e part is appended, giving for
	/// example Consumable_SuperCop.
	/// </summary>
	private const string k_sFlurryEventConsumableUsed = "Consumable_";

	/// <summary>
	/// Logged only on the first launch that finds notifications switched off;
	/// k_sStoredNotificationsOffKey records that it has been sent.
	/// </summary>
	private const string k_sFlurryNotificationsOff = "NotificationsTurnedOff";
	
	// Custom URL keys
	private const string k_sCustomUrlKey = "url";
	/// <summary>
	/// A custom URL must start with this scheme name. After splitting on slashes, element 1 selects
	/// one of the commands below and element 2 is its argument.
	/// </summary>
	private const string k_sCustomUrlAppKey = "smashcopsheat";
	private const string k_sCustomUrlPurchaseKey = "purchase";
	private const string k_sCustomUrlBootKey = "boot";
	private const string k_sCustomUrlStoreMenuKey = "store";
	private const string k_sCustomUrlMainMenuKey = "mainmenu";
	private const string k_sCustomUrlGarageMenuKey = "garage";
	private const string k_sCustomUrlOriginalSmashCopsKey = "smashcops://";
	
	// Used for loading screens
	private const string k_sFrontEndSceneName = "FrontEnd";
	private const string k_sFrontEndIPadSceneName = "FrontEnd_iPad";
	private const string k_sFrontEndIPad3SceneName = "FrontEnd_iPad3";
	private const string k_sFrontEndIPhoneSceneName = "FrontEnd_iPhone";
	private const string k_sFrontEnd3GSSceneName = "FrontEnd_3GS";
	private const string k_sLevelIPadSceneName = "Level_iPad";
	private const string k_sLevelIPad3SceneName = "Level_iPad3";
	private const string k_sLevelIPhoneSceneName = "Level_iPhone";
	private const string k_sLevel3GSSceneName = "Level_3GS";
	/// <summary>
	/// LoadLevel and UnloadLevel load one of these loading-screen scenes, chosen by platform
	/// resolution; LoadPlatformAdditive then adds the matching front-end or level scene.
	/// </summary>
	private const string k_sLoadingScreenIPadSceneName = "LoadingScreen_iPad";
	private const string k_sLoadingScreenIPad3SceneName = "LoadingScreen_iPad3";
	private const string k_sLoadingScreenIPhoneSceneName = "LoadingScreen_iPhone";
	private const string k_sLoadingScreen3GSSceneName = "LoadingScreen_3GS";

	private const string k_sFrontEndXLargeSceneName = "FrontEnd_XLarge";
	private const string k_sFrontEndLargeSceneName = "FrontEnd_Large";
	private const string k_sFrontEndMediumSceneName = "FrontEnd_Medium";
	private const string k_sFrontEndSmallSceneName = "FrontEnd_Small";
	private const string k_sLevelXLargeSceneName = "Level_XLarge";
	private const string k_sLevelLargeSceneName = "Level_Large";
	private const string k_sLevelMediumSceneName = "Level_Medium";
	private const string k_sLevelSmallSceneName = "Level_Small";
	private const string k_sLoadingScreenXLargeSceneName = "LoadingScreen_XLarge";
	private const string k_sLoadingScreenLargeSceneName = "LoadingScreen_Large";
	private const string k_sLoadingScreenMediumSceneName = "LoadingScreen_Medium";
	private const string k_sLoadingScreenSmallSceneName = "LoadingScreen_Small";

	// Social Integration
	private const string k_sGameGameCenterId = "Heat";
	/// <summary>
	/// Combined with a two-digit, one-based level number to build each level's ids and stored keys,
	/// for example Mission03 for the level at index 2.
	/// </summary>
	private const string k_sLevelBaseName = "Mission";
	private const string k_sLevelBaseLeaderboardId = "Mission";
	
	// Achievement Names
	private const string k_sCompleteAchieve = "Complete";
	/// <summary>
	/// Achievement ids are built from these bases plus a level id, store id or threshold, for
	/// example CompleteMission03, UnlockSomeStoreId or TeamTime5.
	/// </summary>
	private const string k_sAllStarAchieve = "AllStar";
	private const string k_sUnlockAchieve = "Unlock";

	private const string k_sEarnRankAchieve = "EarnRank";
	
	private const string k_sUsedToCompleteAchieve = "UsedToComplete";
	
	private const string k_sHealthAchieve = "Health";
	private const string k_sFelonTDsAchieve = "FelonTDs";
	private const string k_sFelonKillsAchieve = "FelonKills";
	private const string k_sCopTDsAchieve = "CopTDs";
	private const string k_sCopKillsAchieve = "CopKills";
	private const string k_sTotalFelonTDsAchieve = "TotalFelonTDs";
	private const string k_sTotalFelonKillsAchieve = "TotalFelonKills";
	private const string k_sTotalCopTDsAchieve = "TotalCopTDs";
	private const string k_sTotalCopKillsAchieve = "TotalCopKills";
	private const string k_sTotalSuperCopsUsedAchieve = "TotalSuperCopsUsed";
	private const string k_sDonutCollectAchieve = "DonutCollect";
	private const string k_sTeamTimeAchieve = "TeamTime";
	
	// Player Prefs playerPR Keys
	private const string k_sNumAppStartsKey = "NumAppStarts";
	private const string k_sNumAppPlaysKey = "NumAppPlays";
	private const string k_sNumPurchasesKey = "NumPurchases";
	private const string k_sLastPurchaseSessionKey = "LastSessionPurchase";
	private const string k_sLastPurchasePlayKey = "LastPlayPurchase";
	private const string k_sShownSupercopPanelKey = "ShownSupercopPanel";	// Legacy
	private const string k_sShownStunnerPanelKey = "ShownStunnerPanel";	// Legacy
	private const string k_sShownDonutInterstitialKey = "ShownDonutInterstitial";
	private const string k_sShownDonutInterstitialReminderKey = "ShownDonutInterstitialReminder";
	/// <summary>
	/// Stores m_nNextLevelToPlay, the level offered next, not m_nCurrentLevel.
	/// </summary>
	private const string k_sCurrentLevelKey = "CurrentLevel";
	private const string k_sCurrentVehicleKey = "CurrentVehicle";
	private const string k_sCurrentSkinKey = "CurrentSkin";
	private const string k_sCurrentControlTypeKey = "ControlType";
	private const string k_sCurrentControlsLeftHandedKey = "ControlsLeftHanded";
	private const string k_sCurrentDrawArrowKey = "DrawRibbon";
	private const string k_sCurrentSoundOnKey = "SoundOn";
	private const string k_sCurrentNotificationsOnKey = "NotificationsOn";
	private const string k_sStoredNotificationsOffKey = "NotificationsOffStored";
	private const string k_sCurrentDebugGUIOnKey = "DebugGUIOn";
	/// <summary>
	/// Only deleted in Awake; current points are rebuilt from the stored level high scores instead
	/// of being read from a key.
	/// </summary>
	private const string k_sCurrentPointsOldKey = "CurrentPoints";
	private const string k_sHasNotificationsDialogBeenShownKey = "HasNotificationsDialogBeenShown";
	private const string k_sFirstPurchaseMadeKey = "FirstPurchaseMade";
	private const string k_sFirstPurchaseCompleteMadeKey = "FirstPurchaseCompleteMade";

	/// <summary>
	/// Old suffixes read once by MigrateToEncryptedPlayerPref and copied to the underscore-prefixed
	/// keys below.
	/// </summary>
	private const string k_sHighScoreOldKey = "HighScore";
	private const string k_sRecordTimeOldKey = "RecordTime";
	private const string k_sUnlockedOldKey = "Unlocked";
	private const string k_sQuantityOldKey = "Quantity";

	/// <summary>
	/// Appended to a level prefix such as Mission03, or to a vehicle, skin or consumable name, to
	/// form a stored key, for example Mission03_HighScore.
	/// </summary>
	private const string k_sHighScoreKey = "_HighScore";
	private const string k_sRecordTimeKey = "_RecordTime";
	private const string k_sFriendRecordTimeKey = "_FriendRecordTime";
	private const string k_sFriendRecordNameKey = "_FriendRecordName";
	private const string k_sFriendRecordUserIDKey = "_FriendRecordUserID";
	private const string k_sOwnedDonutPiecesKey = "_OwnedDonutPieces";
	private const string k_sUnlockedKey = "_Unlocked";
	/// <summary>
	/// Rental count per vehicle, keyed by vehicle name; a positive value keeps the vehicle unlocked
	/// when the vehicle list is set up.
	/// </summary>
	private const string k_sRentalKey = "_RentalsLeft";
	/// <summary>
	/// Vehicle index that UseRentalVehicle switches back to once a rental has run out.
	/// </summary>
	private const string k_sPreviousToRentalKey = "PreviousCarToRental";
	private const string k_sQuantityKey = "_Quantity";
	private const string k_sNumAttemptsKey = "_Attempts";
	private const string k_sPurchasesRestoredKey = "PurchasesRestored";
	private const string k_sUnlockAllKey = "UnlockAll";
	private const string k_sUnlockVehiclesKey = "UnlockVehicles";
	private const string k_sDonutFinderKey = "UnlockDonutFinder";
	private const string k_sSkinKey = "Skin";
	private const string k_sFacebookLikeKey = "FacebookLiked";
	private const string k_sTwitterFollowKey = "TwitterFollowed";
	/// <summary>
	/// Old total-counter keys, migrated in Awake to the Game-prefixed keys below, which are the
	/// only ones read afterwards.
	/// </summary>
	private const string k_sTotalFelonTDsOldKey = "TotalFelonTDs";
	private const string k_sTotalFelonKillsOldKey = "TotalFelonKills";
	private const string k_sTotalCopTDsOldKey = "TotalCopTDs";
	private const string k_sTotalCopKillsOldKey = "TotalCopKills";
	private const string k_sTotalSuperCopsUsedOldKey = "TotalSuperCopsUsed";
	private const string k_sTotalFelonTDsKey = "GameTotalFelonTDs";
	private const string k_sTotalFelonKillsKey = "GameTotalFelonKills";
	private const string k_sTotalCopTDsKey = "GameTotalCopTDs";
	private const string k_sTotalCopKillsKey = "GameTotalCopKills";
	private const string k_sTotalSuperCopsUsedKey = "GameTotalSuperCopsUsed";
	private const string k_sVehicleUsedKey = "UsedAmount";
	private const string k_sLastLevelKey = "LastLevel";
	private const string k_sSessionsPlayedKey = "SessionsPlayed";

	/// <summary>
	/// Highest percent reported for an achievement, stored under this prefix plus the Heat-prefixed
	/// name; ReportAchievement reports only when a higher percent arrives.
	/// </summary>
	private const string k_sAchievementKey = "Achievement_";
	/// <summary>
	/// Last score reported per leaderboard; SyncScore resends it unless it still equals the
	/// never-completed sentinel.
	/// </summary>
	private const string k_sLeaderboardKey = "Leaderboard_";
	private const string k_sIdCardNameKey = "IdCardName";
	private const string k_sFacebookIdKey = "FacebookId";
	private const string k_sEmailAddressKey = "EmailAddress";

	public const string k_sAppODayInterstitalShownKey = "AppODayInterstitalShown";

	/// <summary>
	/// One hour in hundredths of a second. It doubles as the sentinel record time of a level that
	/// has never been completed, which GetNextLevel, IsLevelCompleted, SyncScore and the pause
	/// handler test against.
	/// </summary>
	public const int k_nMaxLevelTimeHundreths = 3600 * 100;
	
	/// <summary>
	/// Friend record user id used until a real one is stored.
	/// </summary>
	public const string k_sDefaultUserID = "invalid";
	/// <summary>
	/// Values for RewardRecord.m_nSpecial: 0 when every non-bonus level became complete on this
	/// run, 1 when main points reached MaxPoints on this run.
	/// </summary>
	public const int k_nSpecialRewardCompletion = 0;
	public const int k_nSpecialRewardAllStars = 1;

	/// <summary>
	/// Each level has three donut pieces held as bits 0 to 2 of m_nOwnedDonutPieces, so the full
	/// mask is 7, binary 111.
	/// </summary>
	private const int k_nMaxDonutPieces = 3;
	private const int k_nMaxDonutPiecesBitmask = (1 << k_nMaxDonutPieces) - 1;
	
	// Facebook Values
	private const string k_sFacebookAppId = "FACEBOOK_APP_ID";
	
	// Localisation Values
	private const string k_sGeneralLanguageSheet = "FrontEnd";
	private const string k_sHintsLanguageSheet = "HintsTips";
	
	/// <summary>
	/// Date string of the last daily reward check; ProcessDailyReward compares its day number with
	/// the current one.
	/// </summary>
	private const string k_sLastRewardedDateTimeKey = "RewardDateTime";
	/// <summary>
	/// Pending reward counts are stored per consumable type as this prefix plus the full enum name,
	/// for example Reward_k_eSuperCop.
	/// </summary>
	private const string k_sRewardConsumablePreKey = "Reward_";
	public const string k_sRewardKey = "Reward";
	private const string k_sRewardConsumableRewarded = "RewardedDailyConsumable";
	public const string k_sOfferWallKey = "OfferWall";

	public const string k_sDefaultPlayerAlias = "Player";
	public const string k_sDefaultAnonymousAlias = "anonymous";
	
	// Level Ids embedded in this value
	private const int k_nMissionLeaderboardStartIndex = 3;
	private const int k_nMissionLeaderboardCount = 32;
	
	// Store Values
	private const string k_sAllProductId = "heatunlockall";
	private const string k_sAllVehiclesProductId = "heatunlockallvehicles";
	private const string k_sDonutFinderId = "heatdonutfinder";
	private const string k_sSkinId = "heatskin";
	
	/// <summary>
	/// Product ids of consumable packs start with these. RequestProductList registers the pack with
	/// suffix 4, for example heatinstaram_pack4, and CompletePurchaseStoreProduct matches purchases
	/// by prefix only.
	/// </summary>
	private const string k_sInstaRamConsumablePackPrefix = "heatinstaram_pack";
	private const string k_sSuperCopConsumablePackPrefix = "heatsupercop_pack";
	
	/// <summary>
	/// A product description whose first word equals this, ignoring case, makes ProductSetup mark
	/// the product as consumable.
	/// </summary>
	private const string k_sGameItemTypeConsumableId = "consumable";
	
	private const char k_cPoundSign = '£';
	
	// Google Play Publicity Key
	private const string k_sAndroidAppPublicKey = "ANDROID_APP_PUBLIC_KEY";

	/// <summary>
	/// Thresholds used by the availability properties; at zero the app-start test passes for any
	/// start count that isn't negative.
	/// </summary>
	private const int k_nUnlockAllNumAppStarts = 0;
	private const int k_nUnlockAllNumLevelsComplete = 0;
	private const int k_nDefaultRentalPeriod = 3;
	private const string k_sFacebookLikeReward = "FacebookLike";
	private const string k_sTwitterFollowReward = "TwitterFollow";
	private const string k_sSuperCopReward = "SuperCop";
	private const string k_sInstaRamReward = "InstaRam";
	
	/// <summary>
	/// Default quantities registered for the pack-4 products; ProductSetup may replace them from
	/// the product description or from A/B test data.
	/// </summary>
	private const int k_nInstaramPack4NumInstarams = 8;
	private const int k_nSupercopPack4NumInstarams = 10;

	private const int k_nInstaramPackFNumInstarams = 8;
	private const int k_nSupercopPackFNumInstarams = 10;
	
	public const string k_sSupercopSkinResourceName = "Supercop";
	#endregion
	#region Enums
	/// <summary>
	/// Kind of item a GameItemDef refers to.
	/// </summary>
	public enum EGameItemType
	{
		k_eNone = 0,
		
		k_eLevel,
		k_eVehicle,
		k_eConsumable,
		k_eVehicleSkin
	};
	
	/// <summary>
	/// Awake only assigns Small, Medium, Large or XLarge from the Android screen size; the scene
	/// switches have a case for every other value except k_eIPad3, which falls to their default
	/// branch.
	/// </summary>
	public enum EPlatformResolution
	{
		k_eIPad,
		k_eIPhone,
		k_e3GS,
		k_eSmall,
		k_eMedium,
		k_eLarge,
		k_eIPad3,
		k_eXLarge
	};
	
	/// <summary>
	/// k_eNone levels count as completed and are never returned by the next-level search;
	/// unfinished tutorials hold back the point-based unlocks of other levels.
	/// </summary>
	public enum ELevelType
	{
		k_eNone = 0,
		
		k_eTutorial,
		k_ePursuit,
		k_eEscape,
		k_eChallenge,
		k_eEscort
	};

	/// <summary>
	/// How CheckUnlockLevel decides: k_ePoints compares stars from main points, k_eBonusPoints
	/// stars from bonus points, and k_ePreviousLevel needs the previous level to have a record
	/// time.
	/// </summary>
	public enum EUnlockType
	{
		k_ePoints,
		k_eBonusPoints,
		k_ePreviousLevel
	};
	
	/// <summary>
	/// Values 0 to 2 index m_nConsumableTypeIndices; k_eNone is -1 so the lookup can reject it, and
	/// k_eLast lies one past the real types.
	/// </summary>
	public enum EConsumableType
	{
		k_eNone = -1,
		
		k_eSuperCop = 0,
		k_eStunner = 1,
		k_eInstaRam = 2,
		
		k_eLast
	};

	/// <summary>
	/// Stored as an int under ControlType; LevelStart logs the name without its leading k.
	/// </summary>
	public enum EControlType
	{
		kDPad = 0,
		kJoyPad,
		kSliderBar,
		kFollow,
		kPush,
		kDraw,
		kGesture,

		kLast,
	};
	#endregion Enums
	#region Structs
	/// <summary>
	/// Serialized rank entry; m_nPointsToUnlock is compared with stars, that is CurrentPoints
	/// halved.
	/// </summary>
	[System.Serializable]
	public class RankDef
	{
		public string   m_sName;
		public Texture  m_icon;
		public int      m_nPointsToUnlock;
		
		public string 	m_sEarnRankAchieveId;
		public Texture 	m_rewardIcon;
	}	
     
	/// <summary>
	/// Per-level definition. The serialized part is edited data; the NonSerialized part is filled
	/// by SetupLevelList with derived ids and stored progress.
	/// </summary>
	[System.Serializable]
	public class LevelDef
	{
		public string       m_sName;
		public ELevelType   m_eType;        
		public string       m_sDescription;
		public string       m_sHeadline;
		public string       m_sLocation;
		public string       m_sSceneName;
		public bool         m_bIsLocked;
		public bool         m_bBonus;
		public int          m_nPointsToUnlock;
		public EUnlockType  m_eUnlockType;
		public float        m_fTeamTargetTime;
		public string       m_sTeamTargetName = "Zalnovia";
		public string       m_sNotificationMessage;
		public bool         m_bAvailable = true;
		public string[]     m_sRecommendedVehicles;
		public ConsumableReward[] m_levelConsumables;
		public ConsumableReward[] m_premiumConsumables;
		/// <summary>
		/// Granted on the first completion only, when the previous record time was still the
		/// sentinel.
		/// </summary>
		public ConsumableReward[] m_completionRewards;
		/// <summary>
		/// Granted once for every two rating points gained over the previous high score.
		/// </summary>
		public ConsumableReward   m_completionRewardPerStar;
		
		[System.NonSerialized] public string    m_sGameItemId;
		[System.NonSerialized] public string    m_sCompleteAchieveId;
		[System.NonSerialized] public string    m_sAllStarAchieveId;
		[System.NonSerialized] public string    m_sUnlockedKey;
		[System.NonSerialized] public string    m_sRecordTimeKey;
		[System.NonSerialized] public string    m_sFriendRecordTimeKey;
		[System.NonSerialized] public string    m_sFriendRecordNameKey;
		[System.NonSerialized] public string    m_sFriendRecordUserIDKey;
		[System.NonSerialized] public string    m_sOwnedDonutPiecesKey;
		[System.NonSerialized] public string    m_sHighScoreKey;
		[System.NonSerialized] public string    m_sAttemptsKey;
		[System.NonSerialized] public string    m_sLeaderboardId;
		[System.NonSerialized] public int       m_nStoreProductIndex;
		/// <summary>
		/// Best rating. LevelComplete treats 10 as all stars and logs the rating halved as a star
		/// count.
		/// </summary>
		[System.NonSerialized] public int       m_nHighScore;
		/// <summary>
		/// Best time in hundredths of a second, or k_nMaxLevelTimeHundreths while the level has
		/// never been completed.
		/// </summary>
		[System.NonSerialized] public int       m_nRecordTime;
		[System.NonSerialized] public int       m_nFriendRecordTime;
		[System.NonSerialized] public string    m_sFriendRecordName;
		[System.NonSerialized] public string    m_sFriendRecordUserID;
		/// <summary>
		/// Bitmask of collected donut pieces, bits 0 to 2.
		/// </summary>
		[System.NonSerialized] public int       m_nOwnedDonutPieces = 0;
		[System.NonSerialized] public int       m_nAttempts = 0;
	}
     
	/// <summary>
	/// Runtime vehicle entry built by SetupVehicleList from a GarageScreen.CarDescript.
	/// </summary>
	[System.Serializable]
	public class VehicleDef
	{
		public string           m_sName;
		public string           m_sModelResourceName;
		public string           m_sPrefabResourceName;
		public string           m_sGameItemId;
		public string           m_sAchievementId;
		public bool             m_bIsLocked;
		public int              m_nPointsToUnlock;
		public GarageScreen.EUnlockType     m_eUnlockType;
		public int              m_nStoreProductIndex;
		public Texture          m_rewardIcon;

		[System.NonSerialized] public int       m_nNumberOfTimesUsed;
		/// <summary>
		/// Remaining uses of a rented vehicle; UseRentalVehicle spends one per use and locks the
		/// vehicle at zero.
		/// </summary>
		[System.NonSerialized] public int       m_nRentalsLeft;
	}

	[System.Serializable]
	public class GameItemDef
	{
		public EGameItemType m_eType;
		public int m_nIndex;
		public int m_nQuantity;
	}
	
	[System.Serializable]
	public class ConsumableReward
	{
		public EConsumableType m_eType;
		public int m_nQuantity;
		
		public ConsumableReward(EConsumableType eType, int nQuantity)
		{
			m_eType = eType;
			m_nQuantity = nQuantity;
		}
	}
	
	/// <summary>
	/// Collects what one level completion granted; every field stays -1, and the list empty, when
	/// nothing of that kind happened on the run.
	/// </summary>
	[System.Serializable]
	public class RewardRecord
	{
		public int m_nRankIndex = -1;
		public int m_nLevelIndex = -1;
		/// <summary>
		/// Counts of newly unlocked main and bonus levels, set at the end of LevelComplete from
		/// before-and-after differences.
		/// </summary>
		public int m_nNumLevels = -1;
		public int m_nNumBonusLevels = -1;
		public int m_nVehicleIndex = -1;
		public int m_nDonutPieces = -1;
	    public int m_nSpecial = -1;
		public List<ConsumableReward> m_consumables = new List<ConsumableReward>();
		
		public void Reset()
		{
			m_nRankIndex = -1;
			m_nLevelIndex = -1;
			m_nNumLevels = -1;
			m_nNumBonusLevels = -1;
			m_nVehicleIndex = -1;
			m_nDonutPieces = -1;
			m_nSpecial = -1;
			m_consumables.Clear();
		}
	}
	
	[System.Serializable]
	public class OpenFeintItem
	{
		public string m_sTitle;
		public int m_nUniqueId;
	}
	
	[System.Serializable]
	public class Notification
	{
		public string m_sMessage;
		public int m_nTimeInSeconds;
		public ConsumableReward[] m_eRewards;
		public bool m_bOneTime;
		public bool m_bActive = true;
		public int m_nLevelCleared = 1;
	}
	
	[System.Serializable]
	public class ConsumableDef
	{
		public string           m_sName;
		public EConsumableType  m_eType;
		public string           m_sGameItemId;
		public int              m_nQuantity;
		public Texture          m_icon;
		public Texture          m_rewardIcon;
		/// <summary>
		/// Set when the consumable is armed; ConsumeConsumables by default spends only armed
		/// entries and clears every flag afterwards.
		/// </summary>
		[System.NonSerialized]
		public bool             m_bActive;
		[System.NonSerialized]
		public bool             m_bUsedLastLevel;
		[System.NonSerialized]
		public string           m_sUsedToCompleteAchieveId;
	}
	
	[System.Serializable]
	public class VehicleSkinDef
	{
		public string m_sName;
		public string m_sResourceName;
		public string m_sRefName;
		public bool m_bIsLocked;
	}
	#endregion Structs
	#region Member_Variables
	/// <summary>
	/// Guards the one-time localisation of the static tip and default strings, so a later instance
	/// doesn't pass already localised text through Localise again.
	/// </summary>
	private static bool g_bLocalisedGlobals;
	
	/// <summary>
	/// Picks the resolution-specific scene names; assigned once in Awake.
	/// </summary>
	private EPlatformResolution m_ePlatformResolution;
	/// <summary>
	/// Device power index from ZalnoviaCore; 0 selects the low-power shader cap and physics rate.
	/// </summary>
	private int m_nPlatformPower;
	private bool m_bJumpToStore;
	private RankDef[] m_ranks;
	private LevelDef[] m_levels;
	protected VehicleDef[] m_vehicles;
	private Dictionary<string, int> m_vehicleIndexDictionary;
	private Notification[] m_notifications;
	/// <summary>
	/// Index of the level being played, or -1 in the front end; LoadPlatformAdditive and the
	/// CurrentLevel properties depend on it.
	/// </summary>
	private int m_nCurrentLevel = -1;
	/// <summary>
	/// Persisted under the CurrentLevel key; the level the front end offers next.
	/// </summary>
	private int m_nNextLevelToPlay = -1;
	private int m_nCurrentVehicle;
	/// <summary>
	/// -1 means no skin selected.
	/// </summary>
	private int m_nCurrentSkin = -1;
	/// <summary>
	/// Sum of the high-score ratings of non-bonus levels; halved wherever it is compared with a
	/// star threshold.
	/// </summary>
	private int m_nCurrentPoints;
	private int m_nCurrentBonusPoints;
	private EControlType m_eCurrentControlType = EControlType.kPush;
	private bool m_bOptionControlsLeftHanded;
	private bool m_bOptionDrawArrow = true;
	private bool m_bIsSoundOn = true;
	private bool m_bIsNotificationsOn = true;
	private bool m_bIsDebugGUIOn;
	private bool m_bHasNotificationsDialogBeenShown;
	private bool m_bFirstTimeFrontEnd = true;
	private bool m_bIn2PlayerMode;
	private bool m_bIsLoadingRestart;
	private int m_nNumAppStarts;
	/// <summary>
	/// The initial 1 is replaced in Awake by the stored value, which defaults to 0.
	/// </summary>
	private int m_nNumAppPlays = 1;
	private int m_nNumPurchases;
	private int m_nLastSessionAPurchaseWasMade;
	private int m_nLastPlayAPurchaseWasMade;
	private bool m_bShownDonutInterstitialPanel;
	private bool m_bUseInternetTimeDate = true;
	private bool m_bShownDonutInterstitialPanelReminder = true;
	/// <summary>
	/// 10 for each non-bonus level that is neither k_eNone nor a tutorial, summed in
	/// SetupLevelList; reaching it on a run sets the all-stars special reward.
	/// </summary>
	private int m_nMaxPoints;
	/// <summary>
	/// Vehicle index to announce after a level, or -1 for none.
	/// </summary>
	private int m_nNewVehiclePrompt = -1;
	private int m_nTotalFelonTDs;
	private int m_nTotalFelonKills;
	private int m_nTotalCopTDs;
	private int m_nTotalCopKills;
	private int m_nTotalSuperCopsUsed;
	/// <summary>
	/// Written by UnlockRank, UnlockLevel, UnlockVehicle and AddConsumables without a null check,
	/// so it must exist before any of them runs.
	/// </summary>
	private RewardRecord m_lastLevelCompleteRewards;
	/// <summary>
	/// Random value in [0,1] shared by GetHint and GetTip, so both keep picking from the same roll
	/// until RandomiseTip is called again.
	/// </summary>
	private float m_fTipRandom;
	private string[] m_sHints;
	private string[] m_sTutorialHints;
	private bool m_bDonutFinderUnlocked;
	private bool m_bHasFacebookLiked;
	private bool m_bHasTwitterFollowed;
	private string m_sFaceBookUrl;
	private string m_sTwitterUrl;
	private string m_sReviewTitle;
	private string m_sReviewMessage;
	private string m_sReviewITunesURL;
	/// <summary>
	/// Number of levels whose own record time is at or under the stored friend record time.
	/// </summary>
	private int m_nPrecinctRecordsHeld;
	private string m_sPreferredVehicle;
	private bool m_bInstraRamSalesBannersActive = true;
	private bool m_bSuperCopSalesBannersActive = true;
	private bool m_bStunnerSalesBannersActive = true;
	private int? m_nNextLevelRequested;
	/// <summary>
	/// Count of ConsumeConsumables calls per type during the current attempt; cleared by LoadLevel
	/// and reported by the level-end and restart logging.
	/// </summary>
	private Dictionary<EConsumableType, int> m_usedConsumables = new Dictionary<EConsumableType, int>();
	private int m_nSessionsPlayed;
	private int m_nLastLevelPlayed = -1;
	/// <summary>
	/// Index of the first level flagged m_bBonus, or -1 when there is none.
	/// </summary>
	private int m_nFirstBonusLevelIndex = -1;
	private bool m_bReverseOrientation;
	private bool m_bLevelPlayed;
	private bool m_appODayInterstitalShown;
	private bool m_bAdInterstitialShown;
	private bool m_bAdPostLevelShown;
	private bool m_bDrawRewardPanel = true;
	private bool m_bOriginalSmashCopsInstalled;
	/// <summary>
	/// Consecutive failures counted through AddFrustrationFailure; ShowFrustrationPanel compares it
	/// with the limit, which Start may replace with the FrontEnd value.
	/// </summary>
	private int m_nFrustrationFailures;
	private int m_nFrustrationFailureLimit = 3;
	private Dictionary<string, int> m_openFeintAchievementIds;
	private Dictionary<string, int> m_openFeintLeaderboardIds;
	
	/// <summary>
	/// Raised by StoreSetup after products have been configured.
	/// </summary>
	public System.Action StoreHasBeenSetup;
	/// <summary>
	/// Raised by AddConsumables with the type just added.
	/// </summary>
	public System.Action<EConsumableType> ConsumerableAdded;
	
	/// <summary>
	/// Maps (int)EConsumableType to an index in m_consumables, or -1 for a type that isn't
	/// configured.
	/// </summary>
	private int[] m_nConsumableTypeIndices;
	private ConsumableDef[] m_consumables;
	/// <summary>
	/// Set by CheckForCustomUrl to the product id or level number the next screen should start on;
	/// read back through StartingItem.
	/// </summary>
	private string m_sStartingProductInStore = string.Empty;
	/// <summary>
	/// Currency symbol of the last product ProductSetup handled.
	/// </summary>
	private string m_currencySymbol;
	private VehicleSkinDef[] m_vehicleSkins;
	#endregion Member_Variables
	#region Singleton_Instance
	private static GameManager g_instance;
	
	/// <summary>
	/// Same as Get; creates the instance on first use.
	/// </summary>
	public static GameManager Create()
	{
		return Get;
	}

	public static bool Exists()
	{
		return g_instance == null ? false : true;
	}
	
	/// <summary>
	/// On first access, creates a GameObject named GameManager carrying this component and marks it
	/// to survive scene loads; OnApplicationQuit clears the reference again.
	/// </summary>
	public static GameManager Get
	{
		get
		{
			if(g_instance == null)
			{
				GameObject GameManager = new GameObject("GameManager");
				g_instance = GameManager.AddComponent<GameManager>();
				DontDestroyOnLoad(g_instance);
			}
			return g_instance;
		}
	}
	#endregion Singleton_Instance
	#region Utility_Functions
	public static bool IsSimulator
	{
		get
		{
			return SystemInfo.deviceName.Contains(k_sSimulator);
		}
	}
	
	public static void ConsoleLog(string sOutput)
	{
		// Writes to standard output through System.Console, not to the Unity log.
		System.Console.WriteLine(sOutput);
	}
	
	
	/// <summary>
	/// Dumps every loaded texture as a comma-separated line: name, width, height, then Y when
	/// either side isn't one of the powers of two from 1 to 1024, and Y when width and height
	/// differ.
	/// </summary>
	public static void PrintWhatsLoaded(string sTitle = null)
	{
		ConsoleLog("========================");
		ConsoleLog("" + sTitle);
		ConsoleLog("========================");
		ConsoleLog("TEXTURES:");
		
		string kStat = "Name,Width,Height,Non-Powers Of 2?,Non-Square?";
		ConsoleLog(kStat);
		
		foreach (Texture pkTexture in Resources.FindObjectsOfTypeAll(typeof(Texture)))
		{
			bool bPowersOf2 = 	pkTexture.width == 1 || pkTexture.width == 2 ||
								pkTexture.width == 4 || pkTexture.width == 8 ||
								pkTexture.width == 16 || pkTexture.width == 32 ||
								pkTexture.width == 64 || pkTexture.width == 128 ||
								pkTexture.width == 256 || pkTexture.width == 512 || pkTexture.width == 1024;
			bool bHeightPowerOf2 = 	pkTexture.height == 1 || pkTexture.height == 2 ||
									pkTexture.height == 4 || pkTexture.height == 8 ||
									pkTexture.height == 16 || pkTexture.height == 32 ||
									pkTexture.height == 64 || pkTexture.height == 128 ||
									pkTexture.height == 256 || pkTexture.height == 512 || pkTexture.height == 1024;
			bool bBothPowersOf2 = (bPowersOf2 && bHeightPowerOf2);
			
			bool bSquare = (pkTexture.width == pkTexture.height);
			
			kStat = pkTexture.name + ","+ pkTexture.width + ","
				+ pkTexture.height + "," + (bBothPowersOf2 ? "" : "Y") + ","
				+ (bSquare ? "" : "Y");
			
			ConsoleLog(kStat);
		}
	}
	#endregion Utility_Functions
	#region Properties
	public bool DrawRewardPanel
	{
		get
		{
			return m_bDrawRewardPanel;
		}
	
		set
		{
			m_bDrawRewardPanel = value;
		}
	}
	
	public int FirstBonusLevelIndex
	{
		get
		{
			return m_nFirstBonusLevelIndex;
		}
	}
	
	public bool IsABonusMissionUnlocked
	{
		get
		{
			// False when there are no bonus levels; otherwise true if the first bonus level is
			// unlocked.
			return m_nFirstBonusLevelIndex == -1 ? false : !m_levels[m_nFirstBonusLevelIndex].m_bIsLocked;
		}
	}
	
	public bool JumpToStore
	{
		get
		{
			return m_bJumpToStore;
		}
		
		set
		{
			m_bJumpToStore = value;
		}
	}
	
	public bool OriginalSmashCopsInstalled
	{
		get
		{
			return m_bOriginalSmashCopsInstalled;
		}
		
		set
		{
			m_bOriginalSmashCopsInstalled = value;
		}
	}

	/// <summary>
	/// Localisation keys until Awake replaces them, once per process, with localised text. The
	/// rank, level and vehicle tips are format strings taking a count, a plural suffix and, for
	/// rank and vehicle, a name.
	/// </summary>
	private static string g_sDefaultRecordName = "DEFAULT_USER_NAME";
	private static string g_sDefaultNotification = "DEFAULT_NOTIFICATION";
	private static string g_sUnlockRankTip = "UNLOCK_RANK_TIP";
	private static string g_sUnlockLevelTip = "UNLOCK_LEVEL_TIP";
	private static string g_sUseVehicleTip = "USE_VEHICLE_TIP";
	private static string g_sUnlockVehicleTip = "UNLOCK_VEHICLE_TIP";
	private static string g_sConsumableTip = "USE_SUPERCOP_TIP";
	public bool ShowFrustrationPanel
	{
		get
		{
			// With the default limit of 3, the panel is due after the third counted failure in a
			// row.
			return m_nFrustrationFailures >= m_nFrustrationFailureLimit;
		}
	}
	
	public void FrustrationPanelAccepted()
	{
		// Sets the count to -1 rather than 0, so after acceptance one failure more than the limit
		// is needed before the panel shows again: with limit 3 it takes four.
		m_nFrustrationFailures = -1;
	}
	
	public bool AdInterstitialShown
	{
		get
		{
			return m_bAdInterstitialShown;
		}
		
		set
		{
			m_bAdInterstitialShown = value;
		}
	}
	
	public bool AdPostLevelShown
	{
		get
		{
			return m_bAdPostLevelShown;
		}
		
		set
		{
			m_bAdPostLevelShown = value;
		}
	}
	
	public bool LevelPlayed
	{
		get
		{
			return m_bLevelPlayed;
		}
	}
	
	public bool ReverseOrientation
	{
		get
		{
			return m_bReverseOrientation;
		}
	}
	
	/// <summary>
	/// Nullable so that no request is distinct from a request for level 0.
	/// </summary>
	public int? NextLevelRequested
	{
		get
		{
			return m_nNextLevelRequested;
		}
		set
		{
			m_nNextLevelRequested = value;
		}
	}
	
	public bool InstaRamSalesBannersActive
	{
		get
		{
			return m_bInstraRamSalesBannersActive;
		}
		set
		{
			m_bInstraRamSalesBannersActive = value;
		}
	}
	
	public bool SuperCopSalesBannersActive
	{
		get
		{
			return m_bSuperCopSalesBannersActive;
		}
		set
		{
			m_bSuperCopSalesBannersActive = value;
		}
	}
	
	public bool StunnerSalesBannersActive
	{
		get
		{
			return m_bStunnerSalesBannersActive;
		}
		set
		{
			m_bStunnerSalesBannersActive = value;
		}
	}
	
	public bool DonutFinder
	{
		get
		{
			return m_bDonutFinderUnlocked;
		}
	}
	
	public int PlatformPowerIndex
	{
		get
		{
			return m_nPlatformPower;
		}
	}
	
	public int CurrentPoints
	{
		get
		{
			return m_nCurrentPoints;
		}

		set
		{
			// The rank is read before and after the change so UnlockRank runs only when the rank
			// index rises; lowering points locks nothing again.
			int nOldRankIndex = GetCurrentRankIndex();
			m_nCurrentPoints = value;
			int nNewRankIndex = GetCurrentRankIndex();
			
			if(nNewRankIndex > nOldRankIndex)
			{
				UnlockRank(nNewRankIndex);
			}
			
			if(m_levels != null)
			{
				// Every level is checked, last to first, because one change in points can cross
				// several thresholds at once.
				for(int i = m_levels.Length - 1; i >= 0; --i)
				{
					CheckUnlockLevel(i);
				}
			}
			
			if(m_vehicles != null)
			{
				// Star-unlocked vehicles depend on the same main points, so they are rechecked
				// too.
				for(int i = 0; i < m_vehicles.Length; ++i)
				{
					CheckUnlockVehicle(i);
				}
			}
		}
	}
	
	public int CurrentBonusPoints
	{
		get
		{
			return m_nCurrentBonusPoints;
		}

		set
		{
			// Only levels are rechecked here; ranks and vehicles depend on main points and donuts,
			// not bonus points.
			m_nCurrentBonusPoints = value;
			
			if(m_levels != null)
			{
				for(int i = m_levels.Length - 1; i >= 0; --i)
				{
					CheckUnlockLevel(i);
				}
			}
		}
	}
	
	public int PrecinctRecordsHeld
	{
		get
		{
			return m_nPrecinctRecordsHeld;
		}
	}
	
	public string PreferredVehicle
	{
		get
		{
			return m_sPreferredVehicle;
		}
	}

	public bool IsUnlockAllAvailable
	{
		get
		{
			// Not offered once every level, bonus ones included, and every vehicle is already
			// unlocked.
			if(m_levels != null && GetNumLevelsUnlocked() + GetNumBonusLevelsUnlocked() == m_levels.Length && m_vehicles != null && GetNumVehiclesUnlocked() == m_vehicles.Length)
			{
				return false;
			}
		
			// With both thresholds at zero this passes for any start count that isn't negative.
			if(m_nNumAppStarts >= k_nUnlockAllNumAppStarts || GetNextLevel() >= k_nUnlockAllNumLevelsComplete)
			{
				return true;
			}
			
			return false;
		}
	}

	public bool IsUnlockAllVehiclesAvailable
	{
		get
		{
			if(m_vehicles != null && GetNumVehiclesUnlocked() == m_vehicles.Length)
			{
				return false;
			}
		
			if(m_nNumAppStarts >= k_nUnlockAllNumAppStarts || GetNextLevel() >= k_nUnlockAllNumLevelsComplete)
			{
				return true;
			}
			
			return false;
		}
	}

	public bool IsSupercopAvailable
	{
		get
		{
			// False when consumables aren't set up or have no SuperCop entry.
			if(m_consumables == null || GetConsumableTypeIndex(EConsumableType.k_eSuperCop) == -1)
			{
				return false;
			}
		
			if (m_levels != null)
			{
				// Completing any challenge level is enough on its own.
				for(int i = 0; i < m_levels.Length; ++i)
				{
					if(m_levels[i].m_eType == ELevelType.k_eChallenge && IsLevelCompleted(i))
					{
						return true;
					}
				}
			}
			
			if(m_nNumAppStarts >= k_nUnlockAllNumAppStarts || GetNextLevel() >= k_nUnlockAllNumLevelsComplete
				|| m_consumables[GetConsumableTypeIndex(EConsumableType.k_eSuperCop)].m_nQuantity > 0)
			{
				return true;
			}
			
			return false;
		}
	}

	public bool IsInstaRamAvailable
	{
		get
		{
			if(m_consumables == null || GetConsumableTypeIndex(EConsumableType.k_eInstaRam) == -1)
			{
				return false;
			}
			
			if(m_nNumAppStarts >= k_nUnlockAllNumAppStarts || GetNextLevel() >= k_nUnlockAllNumLevelsComplete
				|| m_consumables[GetConsumableTypeIndex(EConsumableType.k_eInstaRam)].m_nQuantity > 0)
			{
				return true;
			}
			
			return false;
		}
	}

	public bool IsUnlockDonutFinderAvailable
	{
		get
		{
			return !m_bDonutFinderUnlocked;
		}
	}

	public bool IsFacebookLikeRewardAvailable
	{
		get
		{
			return !m_bHasFacebookLiked;
		}
	}
	
	public bool IsTwitterFollowRewardAvailable
	{
		get
		{
			return !m_bHasTwitterFollowed;
		}
	}

	public int NumAppStarts
	{
		get
		{
			return m_nNumAppStarts;
		}
		set
		{
			m_nNumAppStarts = value;
			// Each of these counters is written to storage as soon as it changes.
			EncryptedPlayerPrefs.SetInt(k_sNumAppStartsKey, m_nNumAppStarts);
		}
	}

	public int NumAppPlays
	{
		get
		{
			return m_nNumAppPlays;
		}
		set
		{
			m_nNumAppPlays = value;
			EncryptedPlayerPrefs.SetInt(k_sNumAppPlaysKey, m_nNumAppPlays);
		}
	}

	public int NumPurchases
	{
		get
		{
			return m_nNumPurchases;
		}
		set
		{
			m_nNumPurchases = value;
			EncryptedPlayerPrefs.SetInt(k_sNumPurchasesKey, m_nNumPurchases);
			// Every change also records the current start and play counts as the moment of the
			// last purchase, both in memory and in storage.
			m_nLastSessionAPurchaseWasMade = NumAppStarts;
			m_nLastPlayAPurchaseWasMade = NumAppPlays;
			EncryptedPlayerPrefs.SetInt(k_sLastPurchaseSessionKey, NumAppStarts);
			EncryptedPlayerPrefs.SetInt(k_sLastPurchasePlayKey, NumAppPlays);
		}
	}
	
	public int LastSessionAPurchaseWasMade
	{
		get
		{
			return m_nLastSessionAPurchaseWasMade;
		}
	}
	
	public int LastPlayAPurchaseWasMade
	{
		get
		{
			return m_nLastPlayAPurchaseWasMade;
		}
	}
	
	public int MaxPoints
	{
		get
		{
			return m_nMaxPoints;
		}
	}

	public bool ShownDonutInterstitial
	{
		get
		{
			return m_bShownDonutInterstitialPanel;
		}
		set
		{
			m_bShownDonutInterstitialPanel = value;
			EncryptedPlayerPrefs.SetInt(k_sShownDonutInterstitialKey, m_bShownDonutInterstitialPanel ? 1 : 0);
		}
	}
	
	public bool ShownDonutInterstitialReminder
	{
		get
		{
			return m_bShownDonutInterstitialPanelReminder;
		}
		set
		{
			m_bShownDonutInterstitialPanelReminder = value;
			EncryptedPlayerPrefs.SetInt(k_sShownDonutInterstitialReminderKey, m_bShownDonutInterstitialPanelReminder ? 1 : 0);
		}
	}
	
	public bool FirstTimeFrontEndMode
	{
		get
		{
			return m_bFirstTimeFrontEnd;
		}
		set
		{
			m_bFirstTimeFrontEnd = value;
		}
	}
	
	public int NewVehiclePrompt
	{
		get
		{
			return m_nNewVehiclePrompt;
		}
		
		set
		{
			m_nNewVehiclePrompt = value;
		}
	}
	
	public bool In2PlayerMode
	{
		get
		{
			return m_bIn2PlayerMode;
		}
		
		set
		{
			m_bIn2PlayerMode = value;
		}
	}
	
	public bool IsLoadingRestart
	{
		get
		{
			return m_bIsLoadingRestart;
		}
	}
	
	public RewardRecord LastLevelCompleteRewards
	{
		get
		{
			return m_lastLevelCompleteRewards;
		}
	}

	public EControlType ControlType
	{
		get
		{
			return m_eCurrentControlType;
		}
		set
		{
			m_eCurrentControlType = value;
			EncryptedPlayerPrefs.SetInt(k_sCurrentControlTypeKey, (int)m_eCurrentControlType);
		}
	}

	public bool IsControlLeftHanded
	{
		get
		{
			return m_bOptionControlsLeftHanded;
		}
		set
		{
			m_bOptionControlsLeftHanded = value;
			EncryptedPlayerPrefs.SetInt(k_sCurrentControlsLeftHandedKey, m_bOptionControlsLeftHanded ? 1 : 0);
		}
	}

	public bool IsDrawArrowOn
	{
		get
		{
			return m_bOptionDrawArrow;
		}
		set
		{
			m_bOptionDrawArrow = value;
			EncryptedPlayerPrefs.SetInt(k_sCurrentDrawArrowKey, m_bOptionDrawArrow ? 1 : 0);
		}
	}

	public bool IsSoundOn
	{
		get
		{
			return m_bIsSoundOn;
		}
		set
		{
			m_bIsSoundOn = value;
			EncryptedPlayerPrefs.SetInt(k_sCurrentSoundOnKey, m_bIsSoundOn ? 1 : 0);
			// Muting goes through the global listener volume, set to 0 or 1.
			AudioListener.volume = m_bIsSoundOn ? 1.0f : 0.0f;
		}
	}
	
	public bool NotificationsDialogShown
	{
		get
		{
			return m_bHasNotificationsDialogBeenShown;
		}
		set
		{
			m_bHasNotificationsDialogBeenShown = value;
			EncryptedPlayerPrefs.SetInt(k_sHasNotificationsDialogBeenShownKey, m_bHasNotificationsDialogBeenShown ? 1 : 0);
		}
	}

	public bool IsNotificationsOn
	{
		get
		{
			return m_bIsNotificationsOn;
		}
		set
		{
			m_bIsNotificationsOn = value;
			EncryptedPlayerPrefs.SetInt(k_sCurrentNotificationsOnKey, m_bIsNotificationsOn ? 1 : 0);
		}
	}

	public bool IsDebugGUIOn
	{
		get
		{
			return m_bIsDebugGUIOn;
		}
		set
		{
			m_bIsDebugGUIOn = value;
		}
	}

	public int TotalFelonTDs
	{
		get
		{
			return m_nTotalFelonTDs;
		}
		set
		{
			m_nTotalFelonTDs = value;
			EncryptedPlayerPrefs.SetInt(k_sTotalFelonTDsKey, m_nTotalFelonTDs);
		}
	}

	public int TotalFelonKills
	{
		get
		{
			return m_nTotalFelonKills;
		}
		set
		{
			m_nTotalFelonKills = value;
			EncryptedPlayerPrefs.SetInt(k_sTotalFelonKillsKey, m_nTotalFelonKills);
		}
	}

	public int TotalCopTDs
	{
		get
		{
			return m_nTotalCopTDs;
		}
		set
		{
			m_nTotalCopTDs = value;
			EncryptedPlayerPrefs.SetInt(k_sTotalCopTDsKey, m_nTotalCopTDs);
		}
	}

	public int TotalCopKills
	{
		get
		{
			return m_nTotalCopKills;
		}
		set
		{
			m_nTotalCopKills = value;
			EncryptedPlayerPrefs.SetInt(k_sTotalCopKillsKey, m_nTotalCopKills);
		}
	}

	public int TotalSuperCopsUsed
	{
		get
		{
			return m_nTotalSuperCopsUsed;
		}
		set
		{
			m_nTotalSuperCopsUsed = value;
			EncryptedPlayerPrefs.SetInt(k_sTotalSuperCopsUsedKey, m_nTotalSuperCopsUsed);
		}
	}
	#endregion Properties
	#region MonoBehaviour_Callbacks
	//###########################################################################
	//	[MonoBehaviour] Awake
	//###########################################################################
	private void Awake()
	{
		// Localisation happens once per process; the static flag keeps a later instance from
		// localising the already translated strings again.
		if(!g_bLocalisedGlobals)
		{
			g_sDefaultRecordName = ZalnoviaCore.Localise(g_sDefaultRecordName, k_sGeneralLanguageSheet);
			g_sDefaultNotification = ZalnoviaCore.Localise(g_sDefaultNotification, k_sGeneralLanguageSheet);
			
			g_sUnlockRankTip = ZalnoviaCore.Localise(g_sUnlockRankTip, k_sHintsLanguageSheet);
			g_sUnlockLevelTip = ZalnoviaCore.Localise(g_sUnlockLevelTip, k_sHintsLanguageSheet);
			g_sUseVehicleTip = ZalnoviaCore.Localise(g_sUseVehicleTip, k_sHintsLanguageSheet);
			g_sUnlockVehicleTip = ZalnoviaCore.Localise(g_sUnlockVehicleTip, k_sHintsLanguageSheet);
			g_sConsumableTip = ZalnoviaCore.Localise(g_sConsumableTip, k_sHintsLanguageSheet);
			
			g_bLocalisedGlobals = true;
		}

		// The key strings must be in place before the first EncryptedPlayerPrefs call below, which
		// is why this comes before the migrations and reads.
		EncryptedPlayerPrefs.keys = new string[5];
		EncryptedPlayerPrefs.keys[0] = "KEY_PLACEHOLDER_1";
		EncryptedPlayerPrefs.keys[1] = "KEY_PLACEHOLDER_2";
		EncryptedPlayerPrefs.keys[2] = "KEY_PLACEHOLDER_3";
		EncryptedPlayerPrefs.keys[3] = "KEY_PLACEHOLDER_4";
		EncryptedPlayerPrefs.keys[4] = "KEY_PLACEHOLDER_5";
		
		// The analytics session starts before anything logs, since the notifications-off check
		// below may log.
		ZalnoviaSingleton<ZalnoviaAnalytics>.Create();
		ZalnoviaAnalytics.StartSession();
		
		ZalnoviaSingleton<ZalnoviaAds>.Create();
		// When an interstitial closes, any pending custom URL is handled; incentive callbacks
		// grant consumables by name.
		ZalnoviaAds.InterstitialClosed += CheckForCustomUrl;
		ZalnoviaAds.IncentivePerformed += IncentivePerformed;
		ZalnoviaSingleton<ZalnoviaAds>.Get.CurrentAdZone = ZalnoviaAds.AdZones.ForGeneralPlay;

		m_nPlatformPower = ZalnoviaCore.GetDevicePowerIndex();
		// Android screen size classes map onto the resolution enum; every class without its own
		// case becomes Medium.
		switch(DisplayMetricsAndroid.Get.ScreenSize)
		{
			case AndroidScreenSize.k_eSmall:
				m_ePlatformResolution = EPlatformResolution.k_eSmall;
				break;
				
			case AndroidScreenSize.k_eLarge:
				m_ePlatformResolution = EPlatformResolution.k_eLarge;
				break;

			case AndroidScreenSize.k_eXLarge:
				m_ePlatformResolution = EPlatformResolution.k_eXLarge;
				break;
				
			default:
				m_ePlatformResolution = EPlatformResolution.k_eMedium;
				break;
		}
		Debug.Log("Platform: " + m_ePlatformResolution.ToString() + " [Power index: " + m_nPlatformPower + "]");
		
		// Index 0 is treated as low power: a lower shader LOD cap and a 30 Hz physics step.
		if(m_nPlatformPower == 0)
		{
			Shader.globalMaximumLOD = k_nLoPowerShaderMaxLOD;
			Time.fixedDeltaTime = k_fLoPowerFixedUpdate;
		}
		else
		{
			Shader.globalMaximumLOD = k_nHiPowerShaderMaxLOD;
			Time.fixedDeltaTime = k_fHiPowerFixedUpdate;
		}
		
		// Auto-rotation between the two landscape orientations only.
		Screen.orientation = ScreenOrientation.AutoRotation;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		
		// Created here because the unlock methods and AddConsumables write into it without
		// checking for null.
		m_lastLevelCompleteRewards = new RewardRecord();
		
		// Settings keep their names and their old plain copies are left in place (false); the
		// total counters move to Game-prefixed keys and the old keys are deleted.
		MigrateToEncryptedPlayerPref(k_sCurrentLevelKey, k_sCurrentLevelKey, false);
		MigrateToEncryptedPlayerPref(k_sCurrentVehicleKey, k_sCurrentVehicleKey, false);
		MigrateToEncryptedPlayerPref(k_sNumAppStartsKey, k_sNumAppStartsKey, false);
		MigrateToEncryptedPlayerPref(k_sNumAppPlaysKey, k_sNumAppPlaysKey, false);
		MigrateToEncryptedPlayerPref(k_sShownSupercopPanelKey, k_sShownSupercopPanelKey, false);
		MigrateToEncryptedPlayerPref(k_sShownStunnerPanelKey, k_sShownStunnerPanelKey, false);
		MigrateToEncryptedPlayerPref(k_sShownDonutInterstitialKey, k_sShownDonutInterstitialKey, false);
		MigrateToEncryptedPlayerPref(k_sCurrentControlTypeKey, k_sCurrentControlTypeKey, false);
		MigrateToEncryptedPlayerPref(k_sCurrentControlsLeftHandedKey,k_sCurrentControlsLeftHandedKey, false);
		MigrateToEncryptedPlayerPref(k_sCurrentDrawArrowKey, k_sCurrentDrawArrowKey, false);
		MigrateToEncryptedPlayerPref(k_sCurrentSoundOnKey, k_sCurrentSoundOnKey, false);
		MigrateToEncryptedPlayerPref(k_sCurrentNotificationsOnKey, k_sCurrentNotificationsOnKey, false);
		MigrateToEncryptedPlayerPref(k_sHasNotificationsDialogBeenShownKey, k_sHasNotificationsDialogBeenShownKey, false);
		MigrateToEncryptedPlayerPref(k_sCurrentDebugGUIOnKey, k_sCurrentDebugGUIOnKey, false);
		MigrateToEncryptedPlayerPref(k_sTotalFelonTDsOldKey, k_sTotalFelonTDsKey, true);
		MigrateToEncryptedPlayerPref(k_sTotalFelonKillsOldKey, k_sTotalFelonKillsKey, true);
		MigrateToEncryptedPlayerPref(k_sTotalCopTDsOldKey, k_sTotalCopTDsKey, true);
		MigrateToEncryptedPlayerPref(k_sTotalCopKillsOldKey, k_sTotalCopKillsKey, true);
		MigrateToEncryptedPlayerPref(k_sTotalSuperCopsUsedOldKey, k_sTotalSuperCopsUsedKey, true);
		PlayerPrefs.DeleteKey(k_sCurrentPointsOldKey);

		// Each read uses the field's initial value as its default, so a fresh install keeps the
		// initialisers: no next level (-1), vehicle 0, no skin (-1).
		m_nNextLevelToPlay = EncryptedPlayerPrefs.GetInt(k_sCurrentLevelKey, m_nNextLevelToPlay);
		m_nCurrentVehicle = EncryptedPlayerPrefs.GetInt(k_sCurrentVehicleKey, m_nCurrentVehicle);
		m_nCurrentSkin = EncryptedPlayerPrefs.GetInt(k_sCurrentSkinKey, m_nCurrentSkin);
		m_nLastLevelPlayed = EncryptedPlayerPrefs.GetInt(k_sLastLevelKey, m_nLastLevelPlayed);
		m_nSessionsPlayed = EncryptedPlayerPrefs.GetInt(k_sSessionsPlayedKey, m_nSessionsPlayed);
		
		// Incremented and written back at once, so this launch counts as a session.
		EncryptedPlayerPrefs.SetInt(k_sSessionsPlayedKey, ++m_nSessionsPlayed);

		// Read with default 0 and incremented further down, so the very first launch ends with 1.
		m_nNumAppStarts = EncryptedPlayerPrefs.GetInt(k_sNumAppStartsKey, 0);
		m_nNumAppPlays = EncryptedPlayerPrefs.GetInt(k_sNumAppPlaysKey, 0);
		m_nNumPurchases = EncryptedPlayerPrefs.GetInt(k_sNumPurchasesKey, 0);
		m_nLastSessionAPurchaseWasMade = EncryptedPlayerPrefs.GetInt(k_sLastPurchaseSessionKey, 0);
		m_nLastPlayAPurchaseWasMade = EncryptedPlayerPrefs.GetInt(k_sLastPurchasePlayKey, 0);
		m_bShownDonutInterstitialPanel = EncryptedPlayerPrefs.GetInt(k_sShownDonutInterstitialKey, m_bShownDonutInterstitialPanel ? 1 : 0) == 1;
		m_bShownDonutInterstitialPanelReminder = EncryptedPlayerPrefs.GetInt(k_sShownDonutInterstitialReminderKey, m_bShownDonutInterstitialPanelReminder ? 1 : 0) == 1;

		m_eCurrentControlType = (EControlType)EncryptedPlayerPrefs.GetInt(k_sCurrentControlTypeKey, (int)m_eCurrentControlType);
		m_bOptionControlsLeftHanded = EncryptedPlayerPrefs.GetInt(k_sCurrentControlsLeftHandedKey, m_bOptionControlsLeftHanded ? 1 : 0) == 1;
		m_bOptionDrawArrow = EncryptedPlayerPrefs.GetInt(k_sCurrentDrawArrowKey, m_bOptionDrawArrow ? 1 : 0) == 1;
		m_bIsSoundOn = EncryptedPlayerPrefs.GetInt(k_sCurrentSoundOnKey, m_bIsSoundOn ? 1 : 0) == 1;
		AudioListener.volume = m_bIsSoundOn ? 1.0f : 0.0f;
		m_bIsNotificationsOn = EncryptedPlayerPrefs.GetInt(k_sCurrentNotificationsOnKey, m_bIsNotificationsOn ? 1 : 0) == 1;
		
		// Reported only the first time notifications are found off; the stored flag prevents
		// repeats even if the setting is switched back and off again.
		if(!m_bIsNotificationsOn && !EncryptedPlayerPrefs.HasKey(k_sStoredNotificationsOffKey))
		{
			ZalnoviaAnalytics.Log(k_sFlurryNotificationsOff, ZalnoviaAnalytics.EAnalyticsProvider.k_eAll);
			EncryptedPlayerPrefs.SetInt(k_sStoredNotificationsOffKey, 1);
		}
		
		m_bHasNotificationsDialogBeenShown = EncryptedPlayerPrefs.GetInt(k_sHasNotificationsDialogBeenShownKey, m_bHasNotificationsDialogBeenShown ? 1 : 0) == 1;
		
		m_nTotalFelonTDs = EncryptedPlayerPrefs.GetInt(k_sTotalFelonTDsKey, m_nTotalFelonTDs);
		m_nTotalFelonKills = EncryptedPlayerPrefs.GetInt(k_sTotalFelonKillsKey, m_nTotalFelonKills);
		m_nTotalCopTDs = EncryptedPlayerPrefs.GetInt(k_sTotalCopTDsKey, m_nTotalCopTDs);
		m_nTotalCopKills = EncryptedPlayerPrefs.GetInt(k_sTotalCopKillsKey, m_nTotalCopKills);
		m_nTotalSuperCopsUsed = EncryptedPlayerPrefs.GetInt(k_sTotalSuperCopsUsedKey, m_nTotalSuperCopsUsed);
		
		++m_nNumAppStarts;
		EncryptedPlayerPrefs.SetInt(k_sNumAppStartsKey, m_nNumAppStarts);
		
		// The store singleton must exist before Start calls RequestProductList; the social
		// singleton gets its leaderboards here.
		Awake_Store();
		Awake_Social();
		
		ZalnoviaAds.Get.RequestRewards();
	}
	
	private void OnDestroy()
	{
		// Only the score-loaded handler is removed here; the store handlers are removed in
		// OnApplicationQuit.
		DestroySocial();
	}

	//###########################################################################
	//	[MonoBehaviour] Start
	//###########################################################################
	private void Start()
	{
		// Reapplies the permanent purchases whose flags CompletePurchaseStoreProduct stored.
		if (EncryptedPlayerPrefs.GetInt(k_sUnlockAllKey, 0) == 1)
		{
			UnlockEverything();
		}
		
		if (EncryptedPlayerPrefs.GetInt(k_sUnlockVehiclesKey, 0) == 1)
		{
			UnlockAllVehicles();
		}
		
		if (EncryptedPlayerPrefs.GetInt(k_sDonutFinderKey, 0) == 1)
		{
			UnlockDonutFinder();
		}
		
		if(m_vehicleSkins != null)
		{
			for (int i = 0; i < m_vehicleSkins.Length; i++)
			{
				// Skin purchases are looked up under the skin's resource name as the key.
				if (EncryptedPlayerPrefs.GetInt(m_vehicleSkins[i].m_sResourceName, 0) == 1)
				{
					UnlockVehicleSkin(i);
				} 
			}
		}
		
		if(EncryptedPlayerPrefs.GetInt(k_sFacebookLikeKey, 0) == 1)
		{
			m_bHasFacebookLiked = true;
		}
		
		if(EncryptedPlayerPrefs.GetInt(k_sTwitterFollowKey, 0) == 1)
		{
			m_bHasTwitterFollowed = true;
		}
		
		// Only a real next level replaces the stored one; -1 keeps the previous value.
		int nNextLevel = GetNextLevel();
		if(nNextLevel >= 0)
		{
			NextLevelIndex = nNextLevel;
		}
		
		RequestProductList();
		
		// Social Integration
		RequestSocialData();
		
		// Daily Rewards
		ProcessDailyReward();
				
		
		Notifications.ProcessNotifications(m_notifications, nNextLevel);
		
		// When no FrontEnd is present, the URLs, review texts and frustration limit keep their
		// previous values.
		if(FrontEnd.Get != null)
		{
			m_sFaceBookUrl = FrontEnd.Get.m_sFaceBookURL;
			m_sTwitterUrl = FrontEnd.Get.m_sTwitterURL;
			
			m_sReviewTitle = FrontEnd.Get.m_sReviewTitle;
			m_sReviewMessage = FrontEnd.Get.m_sReviewMessage;
			m_sReviewITunesURL = FrontEnd.Get.m_sReviewITunesURL;
			
			m_nFrustrationFailureLimit = FrontEnd.Get.m_nFrustrationFailureLimit;
		}

		CheckOrientation();
		
		LogUserUpdate();
	}

	//###########################################################################
	//	[MonoBehaviour] Update
	//###########################################################################
	private void Update()
	{
		// Runs each frame so a device rotation is countered as soon as it happens.
		CheckOrientation();
	}
	
	private void CheckOrientation()
	{		
		// When m_bReverseOrientation is set, the screen is forced to the landscape side opposite
		// the one the device reports, turning the picture by 180 degrees; other device
		// orientations leave it as it is.
		if (m_bReverseOrientation)
		{
		    if (Input.deviceOrientation == DeviceOrientation.LandscapeRight)
		    {
		    	Screen.orientation = ScreenOrientation.LandscapeLeft;
		    }
		    else if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
		    {
					Screen.orientation = ScreenOrientation.LandscapeRight;
		    }
		}
	}
	
	public void OnApplicationPause(bool bPause)
	{
		if ( bPause )
		{
			Debug.Log("Pause and Add a Play");
			bool bProcessTime = true;
			// Pauses that happen while ZalnoviaAds reports an ad on screen are not counted as a
			// play.
			if (ZalnoviaAds.IsShowingAd)
			{
				bProcessTime = false;
			}
			
			if (bProcessTime)
			{
				NumAppPlays++;
			}
			
			// Finds the first non-tutorial level with no record time, or the level count when
			// every one has a record; notifications are scheduled for that index.
			int i = 0;
			for (; i < m_levels.Length; i++)
			{
				if (m_levels[i].m_nRecordTime == k_nMaxLevelTimeHundreths && m_levels[i].m_eType != ELevelType.k_eTutorial)
				{
					break;
				}
			}
			
			Notifications.ScheduleNotifications(m_notifications, i);
		}
		else if (!bPause)
		{
			Debug.Log("UnPause");
			
			// On resume, ad rewards are requested again and the internet time refreshed before the
			// daily reward and pending notifications are processed with the same kind of index.
			ZalnoviaAds.Get.RequestRewards();
			
			int i = 0;
			for (; i < m_levels.Length; i++)
			{
				if (m_levels[i].m_nRecordTime == k_nMaxLevelTimeHundreths && m_levels[i].m_eType != ELevelType.k_eTutorial )
				{
					break;
				}
			}
			
			InternetDateTime.Get.Refresh();
			
			ProcessDailyReward();
			Notifications.ProcessNotifications(m_notifications, i);
		}
	}
	
	public static void IncentivePerformed(string sName, int nAmount)
	{
		// Static so it can be attached to the ads event. The name passes through
		// StringToConsumable, so SuperCop and k_eSuperCop both work, and an unknown name grants
		// nothing.
		EConsumableType eConsumableType = StringToConsumable(sName);
		if (eConsumableType != EConsumableType.k_eNone)
		{
			GameManager.Get.AddConsumables(eConsumableType, nAmount);
		}
	}
	
	public static void CheckForCustomUrl()
	{
		if (!PlayerPrefs.HasKey(k_sCustomUrlKey))
		{
			return;
		}
		
		string sCustomUrl = PlayerPrefs.GetString(k_sCustomUrlKey);
		Debug.Log("Custom Url Processing: " + sCustomUrl);
		
		// Inside a level the URL is discarded, not kept for later.
		if (LevelManager.Get != null)
		{
			PlayerPrefs.SetString(k_sCustomUrlKey, string.Empty);
			return;
		}
		
		string[] sUrlElements;
		if (!string.IsNullOrEmpty(sCustomUrl) && sCustomUrl.StartsWith(k_sCustomUrlAppKey))
		{
			sUrlElements = sCustomUrl.Split( new char[] {'/'}, System.StringSplitOptions.RemoveEmptyEntries );
			
			// With fewer than three parts there is no argument, so nothing happens, but the URL is
			// still cleared below.
			if (sUrlElements.Length > 2)
			{
				if (string.Compare(sUrlElements[1], k_sCustomUrlPurchaseKey) == 0)
				{
					// Only products that IsPurchaseAvailable recognises can be started from a URL.
					if (GameManager.Get.IsPurchaseAvailable(sUrlElements[2]))
					{
						GameManager.Get.StartingItem = sUrlElements[2];
						ChangeScreenToUrl(FrontEnd.Get.m_cartScreenButton.m_destinationScreen);
						GameManager.Get.StartPurchaseStoreProduct(sUrlElements[2]);
					}
				}
				else if (string.Compare(sUrlElements[1], k_sCustomUrlBootKey) == 0)
				{
					int nLevelNumber = -1;
					if (int.TryParse(sUrlElements[2], out nLevelNumber))
					{
						// Boot numbers are one-based: boot/5 becomes index 4, and boot/0 becomes
						// -1, which the range check rejects.
						--nLevelNumber;
					}
					
					if (nLevelNumber >= 0 && nLevelNumber < GameManager.Get.m_levels.Length)
					{
						// A locked level opens the mission screen on that level instead of loading
						// it.
						if (GameManager.Get.m_levels[nLevelNumber].m_bIsLocked)
						{
							GameManager.Get.StartingItem = nLevelNumber.ToString();
							ChangeScreenToUrl(FrontEnd.Get.m_missionScreenButton.m_destinationScreen);
						}
						else
						{
							GameManager.Get.LoadLevel(nLevelNumber);
						}
					}
				}
				else if (string.Compare(sUrlElements[1], k_sCustomUrlStoreMenuKey) == 0)
				{
					GameManager.Get.StartingItem = sUrlElements[2];
					ChangeScreenToUrl(FrontEnd.Get.m_cartScreenButton.m_destinationScreen);
				}
				else if (string.Compare(sUrlElements[1], k_sCustomUrlMainMenuKey) == 0)
				{
					int  nLevelNumber = -1;
					// Unlike boot, the number is passed on without the one-based adjustment.
					if (int.TryParse(sUrlElements[2], out nLevelNumber))
					{
						GameManager.Get.StartingItem = nLevelNumber.ToString();
						ChangeScreenToUrl(FrontEnd.Get.m_missionScreenButton.m_destinationScreen);
					}
				}
				else if (string.Compare(sUrlElements[1], k_sCustomUrlGarageMenuKey) == 0)
				{
					GameManager.Get.StartingItem = sUrlElements[2];
					ChangeScreenToUrl(FrontEnd.Get.m_garageScreenButton.m_destinationScreen);
				}
			}
		}
		
		// Clearing the URL on every path that reaches here means each URL acts only once.
		PlayerPrefs.SetString(k_sCustomUrlKey, string.Empty);
	}
	
	private static void ChangeScreenToUrl(GuiScreen screen)
	{
		// Empties the front-end screen stack before pushing, so the target becomes the only
		// screen.
		FrontEnd.Get.ClearScreens();
		FrontEnd.Get.PushScreen(screen);
	}
	
	public string CurrentLevelNotificationMessage()
	{
		// Falls back to the localised default when no next level is set or that level has no
		// message of its own.
		if (m_nNextLevelToPlay == -1)
		{
			return g_sDefaultNotification;
		}
		
		string sMessage = m_levels[m_nNextLevelToPlay].m_sNotificationMessage;
		return string.IsNullOrEmpty(sMessage) ? g_sDefaultNotification : sMessage;
	}
	
	public void OnApplicationQuit()
	{
		OnDestroy_Store();
		// Clearing the static reference lets a later Get build a fresh instance.
		g_instance = null;
	}
	#endregion MonoBehaviour_Callbacks
	#region Misc_Functionality
	public void ResetProgress()
	{
		NumAppStarts = 0;
		ShownDonutInterstitial = false;
		m_nCurrentLevel = -1;
		m_nCurrentVehicle = 0;
		// Points are written to the fields directly, bypassing the setters, so no rank or unlock
		// checks run here.
		m_nCurrentPoints = 0;
		m_nCurrentBonusPoints = 0;
		NextLevelIndex = 0;
		for(int i = 0; i < m_levels.Length; ++i)
		{
			// Only level 0 starts unlocked; CheckUnlockLevel then unlocks whatever the zeroed
			// points and records still allow.
			m_levels[i].m_bIsLocked = i == 0 ? false : true;
			m_levels[i].m_nHighScore = 0;
			m_levels[i].m_nRecordTime = k_nMaxLevelTimeHundreths;
			m_levels[i].m_nOwnedDonutPieces = 0;
			m_levels[i].m_nAttempts = 0;
			CheckUnlockLevel(i);
		}
		for(int i = 0; i < m_vehicles.Length; ++i)
		{
			// Only vehicle 0 starts unlocked before CheckUnlockVehicle applies the zeroed points
			// and donuts.
			m_vehicles[i].m_bIsLocked = i == 0 ? false : true;
			m_vehicles[i].m_nNumberOfTimesUsed = 0;
			CheckUnlockVehicle(i);
		}
		
		for(int i = 0; i < m_consumables.Length; ++i)
		{
			m_consumables[i].m_nQuantity = 0;
			m_consumables[i].m_bActive = false;
		}
		
		// Deletes every PlayerPrefs key; the writes that come after this line are the ones left in
		// place.
		PlayerPrefs.DeleteAll();
		m_bDonutFinderUnlocked = false;
		m_bHasFacebookLiked = false;
		m_bHasTwitterFollowed = false;
		LockVehicleSkins();
		CurrentSkin = -1;
		
		Notifications.ResetNotificationsRecieved(m_notifications);
		
		// Stamping now as the last reward time stops a daily reward from being granted straight
		// after the reset.
		EncryptedPlayerPrefs.SetString(k_sLastRewardedDateTimeKey, System.DateTime.Now.ToString());

		// Zeroes the pending reward count under every enum name, k_eNone and k_eLast included.
		foreach(string sType in Enum.GetNames(typeof(EConsumableType)))
		{
			EncryptedPlayerPrefs.SetInt(k_sRewardConsumablePreKey + sType, 0);
		}
	}

	public void UnlockEverything()
	{
		// Unlocks every level and every vehicle, rentals included, and sets NumAppStarts to 0.
		NumAppStarts = 0;
		for(int i = 0; i < m_levels.Length; ++i)
		{
			UnlockLevel(i);
		}
		for(int i = 0; i < m_vehicles.Length; ++i)
		{
			UnlockVehicle(i);
		}
	}

	public void DebugUnlockEverything()
	{
		NumAppStarts = 0;
		for(int i = 0; i < m_levels.Length; ++i)
		{
			UnlockLevel(i);
		}
		for(int i = 0; i < m_vehicles.Length; ++i)
		{
			// Unlike UnlockEverything, rental vehicles stay locked here, and the donut finder and
			// every skin are unlocked as well.
			if (m_vehicles[i].m_eUnlockType != GarageScreen.EUnlockType.k_eRental)
			{
				UnlockVehicle(i);
			}
		}
		
		UnlockDonutFinder();
		
		for(int i = 0; i < m_vehicleSkins.Length; ++i)
		{
			UnlockVehicleSkin(i);
		}
	}
	
	public void DebugAddConsumables()
	{
		AddConsumables(EConsumableType.k_eSuperCop, 3);
		AddConsumables(EConsumableType.k_eInstaRam, 3);
	}

	public void UnlockAllVehicles()
	{
		for(int i = 0; i < m_vehicles.Length; ++i)
		{
			UnlockVehicle(i);
		}
	}
	
	public void UnlockDonutFinder()
	{
		// Sets the in-memory flag only; the stored flag is written by CompletePurchaseStoreProduct
		// under k_sDonutFinderKey.
		m_bDonutFinderUnlocked = true;
	}

	public bool IsCurrentVehicleARental()
	{
		return m_vehicles[m_nCurrentVehicle].m_eUnlockType == GarageScreen.EUnlockType.k_eRental;
	}

	public void RentVehicle(VehicleDef vehicle, int nLength)
	{
		if(m_vehicles == null || vehicle == null)
		{
			return;
		}

		// Unlocks the vehicle for nLength uses, stores the count under its name and selects it.
		vehicle.m_bIsLocked = false;
		vehicle.m_nRentalsLeft = nLength;
		EncryptedPlayerPrefs.SetInt(vehicle.m_sName + k_sRentalKey, nLength);
		int vehicleIndex = m_vehicleIndexDictionary[vehicle.m_sName];
		// The previous vehicle is saved only when switching away, so renting the vehicle already
		// in use keeps the older return target.
		if (vehicleIndex != GameManager.Get.CurrentVehicle)
		{
			EncryptedPlayerPrefs.SetInt(k_sPreviousToRentalKey, GameManager.Get.CurrentVehicle);
		}
		
		GameManager.Get.CurrentVehicle = vehicleIndex;
	}

	public int GetRentalLength()
	{
		if(m_vehicles == null || m_nCurrentVehicle == -1)
		{
			return 0;
		}
	
		return m_vehicles[m_nCurrentVehicle].m_nRentalsLeft;
	}

	public bool UseRentalVehicle()
	{
		// Called per use of the current vehicle. With rentals left it spends one and locks the
		// vehicle at zero; an unlocked vehicle with none left simply succeeds; a locked one
		// switches back to the saved vehicle and returns false. A rental of 3 gives three true
		// results, the third locking the vehicle, then a switch back on the fourth call.
		if(m_vehicles == null || m_nCurrentVehicle == -1)
		{
			return false;
		}
		
		if(m_vehicles[m_nCurrentVehicle].m_nRentalsLeft > 0)
		{
			--m_vehicles[m_nCurrentVehicle].m_nRentalsLeft;
			EncryptedPlayerPrefs.SetInt(m_vehicles[m_nCurrentVehicle].m_sName + k_sRentalKey, m_vehicles[m_nCurrentVehicle].m_nRentalsLeft);
			
			if(m_vehicles[m_nCurrentVehicle].m_nRentalsLeft == 0)
			{
				m_vehicles[m_nCurrentVehicle].m_bIsLocked = true;
			}
			
			return true;
		}
		else if(!m_vehicles[m_nCurrentVehicle].m_bIsLocked)
		{
			EncryptedPlayerPrefs.SetInt(m_vehicles[m_nCurrentVehicle].m_sName + k_sRentalKey, m_vehicles[m_nCurrentVehicle].m_nRentalsLeft);
			return true;
		}
		else
		{
			GameManager.Get.CurrentVehicle = EncryptedPlayerPrefs.GetInt(k_sPreviousToRentalKey, 0);
		}

		return false;
	}
	
	public void ProcessDailyReward()
	{
		// Grants the FrontEnd daily reward at most once per change of day, only after the
		// tutorials are done and only when no earlier reward is still waiting to be collected.
		if (!AllTutorialsCompleted() || HasNotificationAndDailyReward())
		{
			return;
		}
		
		Debug.Log("Processing Daily Reward");
		DateTime? oInternetDateTime = null;
		// The internet time is preferred; when it has no value, the last successfully processed
		// time is used instead, and with neither the method returns without granting.
		if (m_bUseInternetTimeDate)
		{
			oInternetDateTime = InternetDateTime.Get.Last;
		}
		else
		{
			oInternetDateTime = DateTime.Now;
		}
		
		Debug.Log("Internet DateTime: " + (oInternetDateTime.HasValue ? oInternetDateTime.Value.ToString() : "No DateTime Recieved"));

		if ( oInternetDateTime.HasValue )
		{
			EncryptedPlayerPrefs.SetString("LastProcessedDailyRewards", oInternetDateTime.Value.ToString());
		}
		else
		{
			string sLastProcessedDailyRewards = EncryptedPlayerPrefs.GetString("LastProcessedDailyRewards", string.Empty);
			DateTime oLastProcessedDailyRewards;
			if (!string.IsNullOrEmpty(sLastProcessedDailyRewards) && DateTime.TryParse(sLastProcessedDailyRewards, out oLastProcessedDailyRewards))
			{
				oInternetDateTime = oLastProcessedDailyRewards;
			}
		}
		
		if ( !oInternetDateTime.HasValue )
		{
			return;
		}
		
		// The stored last-reward date defaults to now, so the first call grants nothing; the
		// stored value is overwritten with now before the comparison.
		DateTime oLastRewared = DateTime.Parse(EncryptedPlayerPrefs.GetString(k_sLastRewardedDateTimeKey, oInternetDateTime.ToString()));
		EncryptedPlayerPrefs.SetString(k_sLastRewardedDateTimeKey, oInternetDateTime.ToString() );

		// Whole day numbers counted from DateTime's zero point are compared, so 23:50 on one day
		// and 00:10 on the next count as different days although only twenty minutes apart.
		TimeSpan tsLastRewarded = new TimeSpan(oLastRewared.Ticks);
		TimeSpan tsCurrentDateTime = new TimeSpan(oInternetDateTime.Value.Ticks);
		if ((int)tsLastRewarded.TotalDays < (int)tsCurrentDateTime.TotalDays)
		{
			foreach (ConsumableReward reward in FrontEnd.Get.m_dailyReward)
			{
				AddToNotificationAndDailyRewards(reward.m_eType, reward.m_nQuantity);
			}
		}
	}
	
	public void AddToNotificationAndDailyRewards(EConsumableType eType, int nQuantity)
	{
		// Adds to the pending count stored for the type; nothing reaches the inventory until
		// RewardNotificationAndDailyReward runs. k_eNone is ignored.
		if (eType == EConsumableType.k_eNone)
		{
			return;
		}
		
		nQuantity += EncryptedPlayerPrefs.GetInt(k_sRewardConsumablePreKey + eType.ToString(), 0);
		EncryptedPlayerPrefs.SetInt(k_sRewardConsumablePreKey + eType.ToString(), nQuantity);
	}
	
	public bool HasNotificationAndDailyReward()
	{
		// True as soon as any type has a positive pending count.
		foreach (EConsumableType eType in Enum.GetValues(typeof(EConsumableType)))
		{
			if (EncryptedPlayerPrefs.GetInt(k_sRewardConsumablePreKey + eType.ToString(), 0) > 0)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public string RewardNotificationFormatString(string sDesc)
	{
		StringBuilder oFormatString = new StringBuilder();
		oFormatString.Append(sDesc);
		oFormatString.Append ("\n");

		foreach (string sType in Enum.GetNames(typeof(EConsumableType)))
		{
			int nQuantity = EncryptedPlayerPrefs.GetInt(k_sRewardConsumablePreKey + sType.ToString(), 0);
			if (nQuantity > 0)
			{
				oFormatString.Append(nQuantity.ToString());
				oFormatString.Append(" ");
				oFormatString.Append(sType.Substring(3));
				if (nQuantity > 1)
				{
					oFormatString.Append("s");
				}
				oFormatString.Append("\n");
			}
		}
		
		return oFormatString.ToString();	
	}
	
	public void RewardNotificationAndDailyReward()
	{
		// Moves every positive pending count into the inventory through AddConsumables and zeroes
		// all counts; the analytics event is logged once even if nothing was pending.
		foreach (EConsumableType eType in Enum.GetValues(typeof(EConsumableType)))
		{
			int nQuantity = EncryptedPlayerPrefs.GetInt(k_sRewardConsumablePreKey + eType.ToString(), 0);
			if (nQuantity > 0)
			{
				AddConsumables(eType, nQuantity);
			}
			EncryptedPlayerPrefs.SetInt(k_sRewardConsumablePreKey + eType.ToString(), 0);
		}
		
		ZalnoviaAnalytics.Log(k_sRewardConsumableRewarded, ZalnoviaAnalytics.EAnalyticsProvider.k_eAll);
	}
	
	public void FacebookLiked()
	{
		// Acts once only: the stored flag is set before the page opens, so repeat calls do
		// nothing.
		if(EncryptedPlayerPrefs.GetInt(k_sFacebookLikeKey, 0) == 0)
		{
			EncryptedPlayerPrefs.SetInt(k_sFacebookLikeKey, 1);
			ZalnoviaAnalytics.Log(k_sFacebookLikeKey, ZalnoviaAnalytics.EAnalyticsProvider.k_eAll);
		
			Web.ShowWebPage(m_sFaceBookUrl);
			m_bHasFacebookLiked = true;
		}
	}
	
	public void TwitterFollowed()
	{
		// Same once-only guard as FacebookLiked, with its own stored flag.
		if(EncryptedPlayerPrefs.GetInt(k_sTwitterFollowKey, 0) == 0)
		{
			EncryptedPlayerPrefs.SetInt(k_sTwitterFollowKey, 1);
			ZalnoviaAnalytics.Log(k_sTwitterFollowKey, ZalnoviaAnalytics.EAnalyticsProvider.k_eAll);
		
			Web.ShowWebPage(m_sTwitterUrl);
			m_bHasTwitterFollowed = true;
		}
	}
	
	public void RandomiseTip()
	{
		m_fTipRandom = UnityEngine.Random.value;
	}
	
	public void SetupNotifications(Notification[] notifications)
	{
		m_notifications = notifications;
	}
	
	public void SetupHints(string[] sHints, string[] sTutorialHints)
	{
		m_sHints = sHints;
		m_sTutorialHints = sTutorialHints;
	}
	
	public string GetHint()
	{
		int nRandomIndex;
		// Tutorial levels draw from their own list; any other level, or none, uses the general
		// hints.
		if(CurrentLevelType == ELevelType.k_eTutorial)
		{
			if(m_sTutorialHints == null || m_sTutorialHints.Length == 0)
			{
				return string.Empty;
			}
			
			// Picks index floor(count × roll), clamped to the last index: with 4 hints and a roll
			// of 0.6 that is 2, and a roll of 1.0 gives 4, clamped to 3.
			nRandomIndex = (int)Mathf.Clamp(m_sTutorialHints.Length * m_fTipRandom,
				0, m_sTutorialHints.Length - 1);
			
			return m_sTutorialHints[nRandomIndex];
		}
		else
		{
			if(m_sHints == null || m_sHints.Length == 0)
			{
				return string.Empty;
			}
			
			nRandomIndex = (int)Mathf.Clamp(m_sHints.Length * m_fTipRandom,
				0, m_sHints.Length - 1);
			
			return m_sHints[nRandomIndex];
		}
	}
	
	public string GetTip(bool bNotSupercop = false)
	{
		// Splits the roll into quarters: below 0.25 a rank tip, below 0.5 a level tip, below 0.75
		// a vehicle tip.
		if(m_fTipRandom < 0.25f)
		{
			string result = GetRankTip();
			if(result != null)
			{
				return result;
			}
		}
		else if(m_fTipRandom < 0.5f)
		{
			string result = GetLevelTip();
			if(result != null)
			{
				return result;
			}
		}
		else if(m_fTipRandom < 0.75f)
		{
			string result = GetVehicleTip();
			if(result != null)
			{
				return result;
			}
		}
		
		// Reached when the chosen tip was null or the roll was 0.75 or more: the consumable tip if
		// SuperCop is available and not excluded, otherwise the vehicle tip, which may itself be
		// null.
		return IsSupercopAvailable && !bNotSupercop ? GetConsumableTip() : GetVehicleTip();
	}
	
	public void LogStoreVisit()
	{
		ZalnoviaAnalytics.Log(k_sFlurryEventStoreVisit, ZalnoviaAnalytics.EAnalyticsProvider.k_eAll);
	}
	
	public void LogUserUpdate()
	{
		Dictionary<string, string> oAttributes = new Dictionary<string, string>();
		oAttributes.Add( "Device", UnityEngine.SystemInfo.deviceModel );
		oAttributes.Add( "OSVersion", UnityEngine.SystemInfo.operatingSystem );
		oAttributes.Add( "Language", Language.LanguageCodeToString(Language.CurrentLanguage()) );
		// Sent one-based, so -1 for no level completed becomes 0.
		oAttributes.Add( "HighestLevelCompleted", (GetHighestLevelCompleted() + 1).ToString() );
		oAttributes.Add( "SuperCops", GetConsumableQuantity(EConsumableType.k_eSuperCop).ToString() );
		oAttributes.Add( "InstaRams", GetConsumableQuantity(EConsumableType.k_eInstaRam).ToString() );
		ZalnoviaAnalytics.LogUserUpdate(oAttributes, ZalnoviaAnalytics.EAnalyticsProvider.k_eAll);
	}

	public void MigrateToEncryptedPlayerPref(string sOldKey, string sNewKey, bool bDeleteOldKey = true)
	{
		// Copies an int from plain PlayerPrefs into the encrypted store only while the encrypted
		// key doesn't exist, so a value migrated earlier is never replaced by the old one.
		if (!EncryptedPlayerPrefs.HasKey(sNewKey))
		{
			if (!PlayerPrefs.HasKey(sOldKey))
			{
				// Without an old key there is nothing to copy, and the delete below is skipped as
				// well.
				return;
			}
			
			int nValue = PlayerPrefs.GetInt(sOldKey, 0);
			EncryptedPlayerPrefs.SetInt(sNewKey, nValue);
		}
		
		// When asked, the old key is removed even if the encrypted key already existed and nothing
		// was copied.
		if (bDeleteOldKey)
		{
			PlayerPrefs.DeleteKey(sOldKey);
		}
	}
	#endregion Misc_Functionality
	#region Rank_Functionality
	public void SetupRankList(RankDef[] rankList)
	{
		// Only the first non-empty list is kept; later calls are ignored. The same rule applies to
		// the level, vehicle, consumable and skin lists.
		if(m_ranks != null || rankList.Length == 0)
		{
			return;
		}
		
		m_ranks = rankList;
	}
	
	public RankDef[] GetRankList()
	{
		return m_ranks;
	}
	
	//###########################################################################
	//	[Rank_Functionality] Get_Rank_Index
	//###########################################################################
	public int GetCurrentRankIndex()
	{
		if(m_ranks == null)
		{
			return -1;
		}

		// Ranks are compared with stars, half of CurrentPoints, scanning from the top rank down.
		// With thresholds 0, 10 and 25 and 42 points, that is 21 stars and index 1; -1 when no
		// rank is reached or none are set.
		int nRanks = CurrentPoints / 2;
		for(int i = m_ranks.Length - 1; i >= 0; --i)
		{
			if(nRanks >= m_ranks[i].m_nPointsToUnlock)
			{
				return i;
			}
		}
		
		return -1;
	}

	//###########################################################################
	//	[Rank_Functionality] GetRankName_For_Current_User
	//###########################################################################
	public string GetCurrentRankName()
	{
		int nRankIndex = GetCurrentRankIndex();
		if(nRankIndex == -1)
		{
			return "None";
		}
		
		return m_ranks[nRankIndex].m_sName;
	}

	//###########################################################################
	//	[Rank_Functionality] GetRankIcon_For_Current_User
	//###########################################################################
	public Texture GetCurrentRankIcon()
	{
		int nRankIndex = GetCurrentRankIndex();
		if(nRankIndex == -1)
		{
			return null;
		}
		
		return m_ranks[nRankIndex].m_icon;
	}
	
	//###########################################################################
	//	[Rank_Functionality] UnlockRank
	//###########################################################################
	public bool UnlockRank(int nRankIndex)
	{
		// Records the rank in the reward record and reports its achievement; ReportAchievement
		// ignores an achievement already reported at 100 percent.
		if(m_ranks == null || nRankIndex < 0 || nRankIndex >= m_ranks.Length)
		{
			return false;
		}

		m_lastLevelCompleteRewards.m_nRankIndex = nRankIndex;
		
		ReportAchievement(m_ranks[nRankIndex].m_sEarnRankAchieveId);
		
		return true;
	}
	
	public string GetRankTip()
	{
		if(m_ranks == null)
		{
			return null;
		}
		
		int nRankIndex = GetCurrentRankIndex();
		// No tip once the top rank is reached; from index -1 the next rank is index 0.
		if(nRankIndex == m_ranks.Length - 1)
		{
			return null;
		}
		
		int nPoints = CurrentPoints / 2;
		// Stars still needed: with 21 stars and a next threshold of 25, the tip says 4.
		int nPointsToUnlock = m_ranks[nRankIndex + 1].m_nPointsToUnlock - nPoints;
		string result = string.Format(g_sUnlockRankTip, nPointsToUnlock, nPointsToUnlock == 1 ? string.Empty : "s", m_ranks[nRankIndex + 1].m_sName);
		return result;
	}
	#endregion Rank_Functionality
	#region Level_Functionality
	//###########################################################################
	//	[Level_Functionality] SetupLevelList
	//###########################################################################
	public void SetupLevelList(LevelDef[] levelList)
	{
		// Takes the first non-empty list, derives each level's ids and keys from its one-based
		// number, migrates old keys, loads stored progress and rebuilds points, bonus points,
		// MaxPoints and the precinct record count from it.
		if(m_levels != null || levelList.Length == 0)
		{
			return;
		}
		
		m_levels = levelList;
		m_nPrecinctRecordsHeld = 0;
		
		for(int i = 0; i < m_levels.Length; ++i)
		{
			// {1:00} pads to two digits, so index 2 gives Mission03 and keys such as
			// Mission03_RecordTime.
			m_levels[i].m_sGameItemId = string.Format("{0}{1:00}", k_sLevelBaseName, i + 1);
			m_levels[i].m_sUnlockedKey = string.Format("{0}{1:00}{2}", k_sLevelBaseName, i + 1, k_sUnlockedKey);
			m_levels[i].m_sRecordTimeKey = string.Format("{0}{1:00}{2}", k_sLevelBaseName, i + 1, k_sRecordTimeKey);
			m_levels[i].m_sFriendRecordTimeKey = string.Format("{0}{1:00}{2}", k_sLevelBaseName, i + 1, k_sFriendRecordTimeKey);
			m_levels[i].m_sFriendRecordNameKey = string.Format("{0}{1:00}{2}", k_sLevelBaseName, i + 1, k_sFriendRecordNameKey);
			m_levels[i].m_sFriendRecordUserIDKey = string.Format("{0}{1:00}{2}", k_sLevelBaseName, i + 1, k_sFriendRecordUserIDKey);
			m_levels[i].m_sOwnedDonutPiecesKey = string.Format("{0}{1:00}{2}", k_sLevelBaseName, i + 1, k_sOwnedDonutPiecesKey);
			m_levels[i].m_sAttemptsKey = string.Format("{0}{1:00}{2}", k_sLevelBaseName, i + 1, k_sNumAttemptsKey);
			m_levels[i].m_sHighScoreKey = string.Format("{0}{1:00}{2}", k_sLevelBaseName, i + 1, k_sHighScoreKey);
			m_levels[i].m_sLeaderboardId = string.Format("{0}{1:00}", k_sLevelBaseLeaderboardId, i + 1);
			m_levels[i].m_sCompleteAchieveId = string.Format("{0}{1}{2:00}", k_sCompleteAchieve, k_sLevelBaseName, i + 1);
			m_levels[i].m_sAllStarAchieveId = string.Format("{0}{1}{2:00}", k_sAllStarAchieve, k_sLevelBaseName, i + 1);
			m_levels[i].m_nStoreProductIndex = -1;
			m_levels[i].m_nRecordTime = k_nMaxLevelTimeHundreths;
			// Team target seconds become rounded hundredths, 45.5 giving 4550; this serves as the
			// friend record until a stored one is read.
			m_levels[i].m_nFriendRecordTime = GetLevelTeamTargetTime(i);
			m_levels[i].m_sFriendRecordName = m_levels[i].m_sTeamTargetName;
			m_levels[i].m_sFriendRecordUserID = k_sDefaultUserID;
			m_levels[i].m_nOwnedDonutPieces = 0;
			m_levels[i].m_nAttempts = 0;

			MigrateToEncryptedPlayerPref(string.Format("{0}{1:00}{2}", k_sLevelBaseName, i + 1, k_sHighScoreOldKey), m_levels[i].m_sHighScoreKey);
			MigrateToEncryptedPlayerPref(string.Format("{0}{1:00}{2}", k_sLevelBaseName, i + 1, k_sRecordTimeOldKey), m_levels[i].m_sRecordTimeKey);
			// The old unlocked key was built from the level name rather than its number, and is
			// kept until the loop at the end deletes it.
			MigrateToEncryptedPlayerPref(m_levels[i].m_sName + k_sUnlockedOldKey, m_levels[i].m_sUnlockedKey, false);

			m_levels[i].m_nRecordTime = EncryptedPlayerPrefs.GetInt(m_levels[i].m_sRecordTimeKey, k_nMaxLevelTimeHundreths);
			m_levels[i].m_nFriendRecordTime = EncryptedPlayerPrefs.GetInt(m_levels[i].m_sFriendRecordTimeKey, m_levels[i].m_nFriendRecordTime);
			m_levels[i].m_sFriendRecordName = EncryptedPlayerPrefs.GetString(m_levels[i].m_sFriendRecordNameKey, m_levels[i].m_sFriendRecordName);
			m_levels[i].m_sFriendRecordUserID = EncryptedPlayerPrefs.GetString(m_levels[i].m_sFriendRecordUserIDKey, m_levels[i].m_sFriendRecordUserID);
			
			// A never-completed level has the sentinel time, so it counts here only when its
			// friend record time is at least one hour.
			if(m_levels[i].m_nRecordTime <= m_levels[i].m_nFriendRecordTime)
			{
				++m_nPrecinctRecordsHeld;
			}

			// A stored 1 means unlocked; the default is the inverse of the serialized m_bIsLocked,
			// so a level with nothing stored keeps its edited state.
			m_levels[i].m_bIsLocked = EncryptedPlayerPrefs.GetInt(m_levels[i].m_sUnlockedKey,
				m_levels[i].m_bIsLocked ? 0 : 1) == 0;
			m_levels[i].m_nOwnedDonutPieces = EncryptedPlayerPrefs.GetInt(m_levels[i].m_sOwnedDonutPiecesKey, m_levels[i].m_nOwnedDonutPieces);
			m_levels[i].m_nAttempts = EncryptedPlayerPrefs.GetInt(m_levels[i].m_sAttemptsKey, m_levels[i].m_nAttempts);

			// Adds 10 for each non-bonus, non-tutorial level that has a type, giving the MaxPoints
			// total.
			if(!m_levels[i].m_bBonus && m_levels[i].m_eType != ELevelType.k_eNone && m_levels[i].m_eType != ELevelType.k_eTutorial)
			{
				m_nMaxPoints += 10;
			}
			
			m_levels[i].m_nHighScore = EncryptedPlayerPrefs.GetInt(m_levels[i].m_sHighScoreKey, 0);
			if (m_levels[i].m_bBonus)
			{
				if (m_nFirstBonusLevelIndex == -1)
				{
					m_nFirstBonusLevelIndex = i;
				}
				// Adding through the properties rather than the fields runs the rank and unlock
				// checks as each high score is restored.
				CurrentBonusPoints += m_levels[i].m_nHighScore;
			}
			else
			{
				CurrentPoints += m_levels[i].m_nHighScore;
			}
		}
		
		// The old unlocked keys are removed only after every level has been migrated.
		for(int i = 0; i < m_levels.Length; ++i)
		{
			PlayerPrefs.DeleteKey(m_levels[i].m_sName + k_sUnlockedOldKey);
		}
	}
	
	public LevelDef[] GetLevelList()
	{
		return m_levels;
	}
	
	public int GetNumLevelsUnlocked()
	{
		if(m_levels == null)
		{
			return 0;
		}
		
		int nCount = 0;
		for(int i = 0; i < m_levels.Length; ++i)
		{
			// Main levels only; bonus levels are counted separately.
			if(!m_levels[i].m_bIsLocked && !m_levels[i].m_bBonus)
			{
				++nCount;
			}
		}
		
		return nCount;
	}

	public int GetNumBonusLevelsUnlocked()
	{
		if(m_levels == null)
		{
			return 0;
		}
		
		int nCount = 0;
		for(int i = 0; i < m_levels.Length; ++i)
		{
			if(!m_levels[i].m_bIsLocked && m_levels[i].m_bBonus)
			{
				++nCount;
			}
		}
		
		return nCount;
	}
	
	public int GetNumBonusLevels()
	{
		if(m_levels == null)
		{
			return 0;
		}
		
		int nCount = 0;
		for(int i = 0; i < m_levels.Length; ++i)
		{
			if(m_levels[i].m_bBonus)
			{
				++nCount;
			}
		}
		
		return nCount;
	}

	public int GetNumLevelsCompleted(bool bIncludeBonus = true)
	{
		if(m_levels == null)
		{
			return 0;
		}
		
		int nCount = 0;
		for(int i = 0; i < m_levels.Length; ++i)
		{
			if (!bIncludeBonus && m_levels[i].m_bBonus)
			{
				continue;
			}
			
			// k_eNone and tutorial levels count as completed whatever their record; bonus levels
			// can be left out.
			if(m_levels[i].m_eType == ELevelType.k_eNone || m_levels[i].m_eType == ELevelType.k_eTutorial || IsLevelCompleted(i))
			{
				++nCount;
			}
		}
		
		return nCount;
	}
	
	public int GetHighestLevelCompleted()
	{
		if(m_levels == null)
		{
			return -1;
		}
		
		int nCount = -1;
		// Keeps overwriting, so the result is the index of the last completed typed level in list
		// order, or -1.
		for(int i = 0; i < m_levels.Length; ++i)
		{
			if(m_levels[i].m_eType != ELevelType.k_eNone && IsLevelCompleted(i))
			{
				nCount = i;
			}
		}
		
		return nCount;
	}
	
	public bool AllDonutsCollected()
	{
		// Every level, bonus ones included, must hold all three donut pieces.
		return m_levels != null && m_levels.Length == GetNumLevelsDonutsCompleted();
	}
	
	public int GetNumLevelsDonutsCompleted()
	{
		if(m_levels == null)
		{
			return 0;
		}
		
		int nCount = 0;
		for(int i = 0; i < m_levels.Length; ++i)
		{
			if(m_levels[i].m_nOwnedDonutPieces == k_nMaxDonutPiecesBitmask)
			{
				++nCount;
			}
		}
		
		return nCount;
	}

	public int GetNumLevelsTeamTimeBeaten()
	{
		if(m_levels == null)
		{
			return 0;
		}
		
		int nCount = 0;
		for(int i = 0; i < m_levels.Length; ++i)
		{
			// A never-completed level holds the sentinel time, so it counts only when its team
			// target is one hour or more.
			if(m_levels[i].m_nRecordTime <= GetLevelTeamTargetTime(i))
			{
				++nCount;
			}
		}
		
		return nCount;
	}

	public int GetNextLevel(bool bUncompletedOnly = true)
	{
		if(m_levels == null)
		{
			return -1;
		}
		
		// Returns the first unlocked, uncompleted level that has a type; tutorials are skipped
		// once any non-tutorial level has a record time.
		if(bUncompletedOnly)
		{
			bool bCanPlayTutorial = false;
			for(int i = 0; i < m_levels.Length; ++i)
			{
				if(m_levels[i].m_eType != ELevelType.k_eTutorial &&
					!m_levels[i].m_bIsLocked && m_levels[i].m_nRecordTime < k_nMaxLevelTimeHundreths)
				{
					bCanPlayTutorial = true;
					break;
				}
			}
			for(int i = 0; i < m_levels.Length; ++i)
			{
				if(m_levels[i].m_eType != ELevelType.k_eTutorial || !bCanPlayTutorial)
				{
					if(m_levels[i].m_eType != ELevelType.k_eNone && !m_levels[i].m_bIsLocked &&
						m_levels[i].m_nRecordTime == k_nMaxLevelTimeHundreths)
					{
						return i;
					}
				}
			}
		}
		else
		{
			// Otherwise returns the next unlocked level after the current one in the same group,
			// bonus with bonus and main with main; m_nCurrentLevel must be a valid index here,
			// since its entry decides the group.
			for(int i = m_nCurrentLevel + 1; i < m_levels.Length; ++i)
			{
				if(m_levels[i].m_eType != ELevelType.k_eNone && !m_levels[i].m_bIsLocked)
				{
					if(m_levels[m_nCurrentLevel].m_bBonus)
					{
						if(m_levels[i].m_bBonus)
						{
							return i;
						}
					}
					else
					{
						if(!m_levels[i].m_bBonus)
						{
							return i;
						}
					}
				}
			}
		}
		
		return -1;
	}

	public bool IsLevelLocked(int nLevelIndex)
	{
		if(m_levels == null || nLevelIndex < 0 || nLevelIndex >= m_levels.Length)
		{
			return false;
		}
		
		return m_levels[nLevelIndex].m_bIsLocked;
	}
	
	public bool IsBonusLevel(int nLevelIndex)
	{
		if(m_levels == null || nLevelIndex < 0 || nLevelIndex >= m_levels.Length)
		{
			return false;
		}
		
		return m_levels[nLevelIndex].m_bBonus;
	}
	
	public EUnlockType LevelUnlockType(int nLevelIndex)
	{
		if(m_levels == null || nLevelIndex < 0 || nLevelIndex >= m_levels.Length)
		{
			return EUnlockType.k_ePreviousLevel;
		}

		return m_levels[nLevelIndex].m_eUnlockType;
	}

	public bool IsLevelCompleted(int nLevelIndex)
	{
		if(m_levels == null || nLevelIndex < 0 || nLevelIndex >= m_levels.Length)
		{
			return false;
		}
		// k_eNone always counts as completed; any other level must be unlocked and have a record
		// time other than the sentinel.
		if(m_levels[nLevelIndex].m_eType == ELevelType.k_eNone)
		{
			return true;
		}
		else if(!m_levels[nLevelIndex].m_bIsLocked && m_levels[nLevelIndex].m_nRecordTime != k_nMaxLevelTimeHundreths)
		{
			return true;
		}
		
		return false;
	}
	
	public bool UnlockLevel(int nLevelIndex)
	{
		if(m_levels == null || nLevelIndex < 0 || nLevelIndex >= m_levels.Length)
		{
			return false;
		}

		// Returns true only on a real change; the change is stored, recorded as this run's level
		// reward and logged to analytics.
		if(!m_levels[nLevelIndex].m_bIsLocked)
		{
			return false;
		}
			
		m_levels[nLevelIndex].m_bIsLocked = false;
		EncryptedPlayerPrefs.SetInt(m_levels[nLevelIndex].m_sUnlockedKey, 1);
		m_lastLevelCompleteRewards.m_nLevelIndex = nLevelIndex;

        ZalnoviaAnalytics.LogLevelComplete(nLevelIndex, ZalnoviaAnalytics.EAnalyticsProvider.k_eAll);

		return true;
	}
	
	public bool CheckUnlockLevel(int nLevelIndex)
	{
		if(m_levels == null || nLevelIndex < 0 || nLevelIndex >= m_levels.Length)
		{
			return false;
		}
		if(m_levels[nLevelIndex].m_eUnlockType == EUnlockType.k_ePreviousLevel)
		{
			// A record time of 0 is treated the same as no record.
			if(m_levels[nLevelIndex - 1].m_nRecordTime != k_nMaxLevelTimeHundreths && m_levels[nLevelIndex - 1].m_nRecordTime != 0)
			{				
				return UnlockLevel(nLevelIndex);
			}
		}
		else
		{
			// Points are halved into stars from the bonus or the main total, depending on the
			// unlock type.
			int nPoints = m_levels[nLevelIndex].m_eUnlockType == EUnlockType.k_eBonusPoints ? CurrentBonusPoints / 2 : CurrentPoints / 2;
			
			if(m_levels[nLevelIndex].m_bIsLocked)
			{
				// Non-tutorial levels wait for AllTutorialsCompleted whatever the points.
				if(m_levels[nLevelIndex].m_eType != ELevelType.k_eTutorial && !AllTutorialsCompleted())
				{
					return false;
				}
				else if(nPoints >= m_levels[nLevelIndex].m_nPointsToUnlock)
				{
					return UnlockLevel(nLevelIndex);				
				}
			}
		}
		
		return false;
	}
	
	public bool AllTutorialsCompleted()
	{
		// Looks at the levels from the start of the list: returns false at an incomplete tutorial
		// and true at the first non-tutorial level.
		for(int i = 0; i < m_levels.Length; ++i)
		{
			if(m_levels[i].m_eType == ELevelType.k_eTutorial && !IsLevelCompleted(i))
			{
				return false;
			}
			else if (m_levels[i].m_eType != ELevelType.k_eTutorial)
			{
				return true;
			}
		}
		
		return true;
	}
	
	public void DebugCompleteTutorials()
	{
	}
	#endregion Level_Functionality
	#region Frontend_LevelManager_Functionality
	public bool IsTablet()
	{
		// Only the Large and XLarge Android size classes count as tablets.
		return m_ePlatformResolution == EPlatformResolution.k_eLarge || m_ePlatformResolution == EPlatformResolution.k_eXLarge;
	}
	
	public void LoadLevel(int nLevelIndex)
	{
		// Moving to a different level resets the frustration count; reloading the same level keeps
		// it.
		if(m_nCurrentLevel != nLevelIndex)
		{
			m_nFrustrationFailures = 0;
		}
		
		m_bIsLoadingRestart = false;
		m_bSuperCopSalesBannersActive = true;
		m_bInstraRamSalesBannersActive = true;
		m_bStunnerSalesBannersActive = true;
		m_nCurrentLevel = nLevelIndex;
		// The level just started also becomes the stored next level, until LevelComplete picks
		// another.
		NextLevelIndex = m_nCurrentLevel;
		m_usedConsumables.Clear();
		m_bLevelPlayed = true;
		Get.AdPostLevelShown = false;

		// Loads only the loading-screen scene; LoadPlatformAdditive later adds the level scene,
		// since m_nCurrentLevel is now set.
		switch(m_ePlatformResolution)
		{
			case EPlatformResolution.k_eSmall:
				Application.LoadLevel(k_sLoadingScreenSmallSceneName);
				break;
				
			case EPlatformResolution.k_eMedium:
				Application.LoadLevel(k_sLoadingScreenMediumSceneName);
				break;
				
			case EPlatformResolution.k_eLarge:
				Application.LoadLevel(k_sLoadingScreenLargeSceneName);
				break;

			case EPlatformResolution.k_eXLarge:
				Application.LoadLevel(k_sLoadingScreenXLargeSceneName);
				break;
				
			case EPlatformResolution.k_e3GS:
				Application.LoadLevel(k_sLoadingScreen3GSSceneName);
				break;
				
			case EPlatformResolution.k_eIPhone:
				Application.LoadLevel(k_sLoadingScreenIPhoneSceneName);
				break;
				
			case EPlatformResolution.k_eIPad:
				Application.LoadLevel(k_sLoadingScreenIPadSceneName);
				break;
				
			default:
				Application.LoadLevel(k_sLoadingScreenIPad3SceneName);
				break;
		}
	}
	
	public void ReloadLevel()
	{
		Dictionary<string, string> oAttributes = new Dictionary<string, string>();
		oAttributes.Add("Level", (Get.CurrentLevelIndex + 1).ToString());
		// Logs what the abandoned attempt consumed before LoadLevel clears m_usedConsumables.
		foreach (KeyValuePair<EConsumableType, int> oryValue in m_usedConsumables)
		{
			// Substring(3) strips k_e, so k_eSuperCop gives the event Consumable_SuperCop.
			ZalnoviaAnalytics.Log(k_sFlurryEventConsumableUsed + oryValue.Key.ToString().Substring(3),
				oAttributes, ZalnoviaAnalytics.EAnalyticsProvider.k_eAll);
			if (oryValue.Key == EConsumableType.k_eSuperCop)
			{
				ZalnoviaAnalytics.LogPurchaseItem("Used_Mission" + CurrentLevelStaticName, "SuperCops", oryValue.Value, 1,
					ZalnoviaAnalytics.EAnalyticsProvider.k_eSwrve);
			}
			else if (oryValue.Key == EConsumableType.k_eInstaRam)
			{
				ZalnoviaAnalytics.LogPurchaseItem("Used_Mission" + CurrentLevelStaticName, "InstaRams", oryValue.Value, 1,
					ZalnoviaAnalytics.EAnalyticsProvider.k_eSwrve);	
			}
		}
		ZalnoviaAnalytics.Log(k_sFlurryEventLevelRestart, oAttributes, ZalnoviaAnalytics.EAnalyticsProvider.k_eAll);
		LoadLevel(m_nCurrentLevel);
	}
	
	public void UnloadLevel()
	{
		// Setting m_nCurrentLevel to -1 first makes the next LoadPlatformAdditive bring in the
		// front end.
		m_nCurrentLevel = -1;
		switch(m_ePlatformResolution)
		{
			case EPlatformResolution.k_eSmall:
				Application.LoadLevel(k_sLoadingScreenSmallSceneName);
				break;
				
			case EPlatformResolution.k_eMedium:
				Application.LoadLevel(k_sLoadingScreenMediumSceneName);
				break;
				
			case EPlatformResolution.k_eLarge:
				Application.LoadLevel(k_sLoadingScreenLargeSceneName);
				break;
				
			case EPlatformResolution.k_eXLarge:
				Application.LoadLevel(k_sLoadingScreenXLargeSceneName);
				break;
				
			case EPlatformResolution.k_e3GS:
				Application.LoadLevel(k_sLoadingScreen3GSSceneName);
				break;
				
			case EPlatformResolution.k_eIPhone:
				Application.LoadLevel(k_sLoadingScreenIPhoneSceneName);
				break;
				
			case EPlatformResolution.k_eIPad:
				Application.LoadLevel(k_sLoadingScreenIPadSceneName);
				break;
				
			default:
				Application.LoadLevel(k_sLoadingScreenIPad3SceneName);
				break;
		}
	}
	
	public void LoadPlatformAdditive()
	{
		// -1 means front end; any other value loads the level scene for the device's resolution
		// class.
		if(m_nCurrentLevel == -1)
		{
			switch(m_ePlatformResolution)
			{
				case EPlatformResolution.k_eSmall:
					Application.LoadLevelAdditive(k_sFrontEndSmallSceneName);
					break;
					
				case EPlatformResolution.k_eMedium:
					Application.LoadLevelAdditive(k_sFrontEndMediumSceneName);
					break;
					
				case EPlatformResolution.k_eLarge:
					Application.LoadLevelAdditive(k_sFrontEndLargeSceneName);
					break;
					
				case EPlatformResolution.k_eXLarge:
					Application.LoadLevelAdditive(k_sFrontEndXLargeSceneName);
					break;
					
				case EPlatformResolution.k_e3GS:
					Application.LoadLevelAdditive(k_sFrontEnd3GSSceneName);
					break;
					
				case EPlatformResolution.k_eIPhone:
					Application.LoadLevelAdditive(k_sFrontEndIPhoneSceneName);
					break;
					
				case EPlatformResolution.k_eIPad:
					Application.LoadLevelAdditive(k_sFrontEndIPadSceneName);
					break;
					
				default:
					Application.LoadLevelAdditive(k_sFrontEndIPad3SceneName);
					break;
			}
		}
		else
		{
			switch(m_ePlatformResolution)
			{
				case EPlatformResolution.k_eSmall:
					Application.LoadLevelAdditive(k_sLevelSmallSceneName);
					break;
					
				case EPlatformResolution.k_eMedium:
					Application.LoadLevelAdditive(k_sLevelMediumSceneName);
					break;
					
				case EPlatformResolution.k_eLarge:
					Application.LoadLevelAdditive(k_sLevelLargeSceneName);
					break;
					
				case EPlatformResolution.k_eXLarge:
					Application.LoadLevelAdditive(k_sLevelXLargeSceneName);
					break;
					
				case EPlatformResolution.k_e3GS:
					Application.LoadLevelAdditive(k_sLevel3GSSceneName);
					break;
					
				case EPlatformResolution.k_eIPhone:
					Application.LoadLevelAdditive(k_sLevelIPhoneSceneName);
					break;
					
				case EPlatformResolution.k_eIPad:
					Application.LoadLevelAdditive(k_sLevelIPadSceneName);
					break;
					
				default:
					Application.LoadLevelAdditive(k_sLevelIPad3SceneName);
					break;
			}
		}
	}

	public void LevelStart(int nLevelIndex)
	{
		if(m_consumables != null)
		{
			// Clears every consumable's used-last-level flag before the new attempt.
			for(int i = 0; i < m_consumables.Length; ++i)
			{
				m_consumables[i].m_bUsedLastLevel = false;
			}
		}
		
		string levelStaticName = GetLevelStaticName(m_nCurrentLevel);
		
		Dictionary<string, string> oAttributes = new Dictionary<string, string>();
		oAttributes.Add("Vehicle Used", string.Empty + GetVehicleName(m_nCurrentVehicle));
		oAttributes.Add("Level Name", string.Empty + levelStaticName);
		// Substring(1) drops the leading k of the control type, so kPush becomes Push.
		oAttributes.Add("Control Type", string.Empty + m_eCurrentControlType.ToString().Substring(1) );
		
		//Log for Flurry
		ZalnoviaAnalytics.Log(k_sFlurryEventLevelStart + levelStaticName, oAttributes, ZalnoviaAnalytics.EAnalyticsProvider.k_eFlurry);
		
		//Log for Swrve
		ZalnoviaAnalytics.Log("LevelBegin."+ levelStaticName, oAttributes, ZalnoviaAnalytics.EAnalyticsProvider.k_eSwrve);
		
		//Log for All
		ZalnoviaAnalytics.Log(k_sFlurryEventLevelStart, oAttributes, ZalnoviaAnalytics.EAnalyticsProvider.k_eAll);


	}

	public int CurrentLevelIndex
	{
		get
		{
			return m_nCurrentLevel;
		}
		set
		{
			m_nCurrentLevel = value;
		}
	}

	public string CurrentLevelSceneName
	{
		get
		{
			// Falls back to the front-end scene name when no valid level is current.
			return m_levels == null || m_nCurrentLevel < 0 || m_nCurrentLevel >= m_levels.Length ? k_sFrontEndSceneName : m_levels[m_nCurrentLevel].m_sSceneName;
		}
	}
	
	public string CurrentLevelName
	{
		get
		{
			return m_levels == null || m_nCurrentLevel < 0 || m_nCurrentLevel >= m_levels.Length ? null : m_levels[m_nCurrentLevel].m_sName;
		}
	}
	
	public string CurrentLevelStaticName
	{
		get
		{
			return GetLevelStaticName(m_nCurrentLevel);
		}
	}
	
	public GameManager.ConsumableReward[] CurrentLevelConsumables
	{
		get
		{
			return m_levels == null || m_nCurrentLevel < 0 || m_nCurrentLevel >= m_levels.Length ? null : m_levels[m_nCurrentLevel].m_levelConsumables;
		}
	}
	
	public GameManager.ConsumableReward[] CurrentLevelPremiumConsumables
	{
		get
		{
			return m_levels == null || m_nCurrentLevel < 0 || m_nCurrentLevel >= m_levels.Length ? null : m_levels[m_nCurrentLevel].m_premiumConsumables;
		}
	}

	public ELevelType CurrentLevelType
	{
		get
		{
			return GetLevelType(m_nCurrentLevel);
		}
	}

	public int NextLevelIndex
	{
		get
		{
			return m_nNextLevelToPlay;
		}
		
		set
		{
			m_nNextLevelToPlay = value;
			// Each change is written to storage under the CurrentLevel key.
			EncryptedPlayerPrefs.SetInt(k_sCurrentLevelKey, m_nNextLevelToPlay);
		}
	}

	public void AddFrustrationFailure()
	{
		++m_nFrustrationFailures;
	}
	
	public void LevelFailed(int nLevelIndex, LevelManager.ScoreRecord scoreRecord, string sReason)
	{
		// Counts the attempt and logs the failure with its reason, the vehicle and each consumable
		// used; the frustration count is raised only through AddFrustrationFailure.
		m_nLastLevelPlayed = nLevelIndex;
		EncryptedPlayerPrefs.SetInt(k_sLastLevelKey, m_nLastLevelPlayed);
		
		m_levels[nLevelIndex].m_nAttempts++;
		EncryptedPlayerPrefs.SetInt(m_levels[nLevelIndex].m_sAttemptsKey, m_levels[nLevelIndex].m_nAttempts);
		
		Dictionary<string, string> oAttributes = new Dictionary<string, string>();
		oAttributes.Add("Reason", sReason);
		oAttributes.Add("Vehicle Used", string.Empty + GetVehicleName(m_nCurrentVehicle));
		Dictionary<string, string> oTimedAttributes = new Dictionary<string, string>();
		oTimedAttributes.Add("Level", (Get.CurrentLevelIndex + 1).ToString());
		foreach (KeyValuePair<EConsumableType, int> oryValue in m_usedConsumables)
		{
			oAttributes.Add(k_sFlurryEventConsumableUsed + oryValue.Key.ToString().Substring(3), oryValue.Value.ToString());
			ZalnoviaAnalytics.Log(k_sFlurryEventConsumableUsed + oryValue.Key.ToString().Substring(3),
				oTimedAttributes, ZalnoviaAnalytics.EAnalyticsProvider.k_eAll);
			if (oryValue.Key == EConsumableType.k_eSuperCop)
			{
				ZalnoviaAnalytics.LogPurchaseItem("Used_Mission" + CurrentLevelStaticName, "SuperCops", oryValue.Value, 1,
					ZalnoviaAnalytics.EAnalyticsProvider.k_eSwrve);
			}
			else if (oryValue.Key == EConsumableType.k_eInstaRam)
			{
				ZalnoviaAnalytics.LogPurchaseItem("Used_Mission" + CurrentLevelStaticName, "InstaRams", oryValue.Value, 1,
					ZalnoviaAnalytics.EAnalyticsProvider.k_eSwrve);
			}
		}
		
		string levelStaticName = GetLevelStaticName(m_nCurrentLevel);
		ZalnoviaAnalytics.Log(k_sFlurryEventLevelFailed + levelStaticName, oAttributes, ZalnoviaAnalytics.EAnalyticsProvider.k_eFlurry);
		ZalnoviaAnalytics.Log("LevelFailed." + levelStaticName, oAttributes, ZalnoviaAnalytics.EAnalyticsProvider.k_eSwrve);
	}

	public bool LevelComplete(int nLevelIndex, LevelManager.ScoreRecord scoreRecord)
	{	
		// The frustration count resets even when the index turns out to be invalid.
		m_nFrustrationFailures = 0;
		
		if(m_levels == null || nLevelIndex < 0 || nLevelIndex >= m_levels.Length)
		{
			return false;
		}
		
		m_nLastLevelPlayed = nLevelIndex;
		EncryptedPlayerPrefs.SetInt(k_sLastLevelKey, m_nLastLevelPlayed);
		
		m_levels[nLevelIndex].m_nAttempts++;
		EncryptedPlayerPrefs.SetInt(m_levels[nLevelIndex].m_sAttemptsKey, m_levels[nLevelIndex].m_nAttempts);
		
		// Before-values are captured so the reward record can report what this run changed.
		int nBeforeLevelsUnlocked = GetNumLevelsUnlocked();
		int nBeforeBonusLevelsUnlocked = GetNumBonusLevelsUnlocked();
		int nTempCompletedBeforeUnlocked = GetNumLevelsCompleted(false);
		int nBeforeCurrentPoints = m_levels[nLevelIndex].m_bBonus ? CurrentBonusPoints : CurrentPoints;
		
		// From here on every rank, level and vehicle unlock and every consumable grant lands in
		// the emptied reward record.
		m_lastLevelCompleteRewards.Reset();
		
		m_vehicles[m_nCurrentVehicle].m_nNumberOfTimesUsed++;
		EncryptedPlayerPrefs.SetInt(m_vehicles[m_nCurrentVehicle].m_sName + k_sVehicleUsedKey, m_vehicles[m_nCurrentVehicle].m_nNumberOfTimesUsed);
		
		int nUsedAmount = 0;
		// The preferred vehicle becomes the one with the highest use count; on a tie the earlier
		// one in the list stays.
		foreach(VehicleDef vehicle in m_vehicles)
		{
			if(vehicle.m_nNumberOfTimesUsed > nUsedAmount)
			{
				m_sPreferredVehicle = vehicle.m_sName;
				nUsedAmount = vehicle.m_nNumberOfTimesUsed;
			}
		}
		
		Dictionary<EConsumableType, int> rewardCompletion = new Dictionary<EConsumableType, int>();
		// Rating gain over the old high score; negative when this run scored lower.
		int nScoreChanged = scoreRecord.m_nRating - m_levels[nLevelIndex].m_nHighScore;
		// A new best time is saved, the precinct record count is rebuilt, team-time achievements
		// may be reported and the time is posted to the leaderboard.
		if(scoreRecord.m_nTime < m_levels[nLevelIndex].m_nRecordTime)
		{
			int nPreviousRecordTime = m_levels[nLevelIndex].m_nRecordTime;
			m_levels[nLevelIndex].m_nRecordTime = scoreRecord.m_nTime;
			EncryptedPlayerPrefs.SetInt(m_levels[nLevelIndex].m_sRecordTimeKey, m_levels[nLevelIndex].m_nRecordTime);

			m_nPrecinctRecordsHeld = 0;
			foreach(LevelDef level in m_levels)
			{
				if(level.m_nRecordTime <= level.m_nFriendRecordTime)
				{
					++m_nPrecinctRecordsHeld;
				}
			}
			
			if(scoreRecord.m_nTime <= GetLevelTeamTargetTime(nLevelIndex))
			{
				int nTeamTimes = GetNumLevelsTeamTimeBeaten();
				// Team-time achievements fire when the number of beaten targets reaches exactly 1,
				// 5 or 30 on a run that beats its own target.
				if(nTeamTimes == 1)
				{
					ReportAchievement(k_sTeamTimeAchieve + 1);
				}
				else if(nTeamTimes == 5)
				{
					ReportAchievement(k_sTeamTimeAchieve + 5);
				}
				else if(nTeamTimes == 30)
				{
					ReportAchievement(k_sTeamTimeAchieve + 30);
				}
			}
			
			ReportScore(scoreRecord.m_nTime, m_levels[nLevelIndex].m_sLeaderboardId);

			// A previous time equal to the sentinel means this is the first completion, which
			// alone grants the completion achievement and the completion rewards.
			if(nPreviousRecordTime == k_nMaxLevelTimeHundreths)
			{
				ReportAchievement(m_levels[nLevelIndex].m_sCompleteAchieveId);
				
				if(m_levels[nLevelIndex].m_completionRewards != null && m_levels[nLevelIndex].m_completionRewards.Length > 0)
				{
					foreach(ConsumableReward reward in m_levels[nLevelIndex].m_completionRewards)
					{
						if(reward.m_nQuantity > 0)
						{
							// Rewards of the same type are merged, so each type is added once
							// below.
							if(rewardCompletion.ContainsKey(reward.m_eType))
							{
								rewardCompletion[reward.m_eType] += reward.m_nQuantity;
							}
							else
							{
								rewardCompletion.Add(reward.m_eType, reward.m_nQuantity);
							}
						}
					}
				}
			}
		}
		
		// Per-star rewards: one grant for every two rating points gained, rounded down. Going from
		// 4 to 9 gains 5 points and grants twice; a lower score grants nothing.
		if(m_levels[nLevelIndex].m_completionRewardPerStar != null && nScoreChanged != 0
			&& m_levels[nLevelIndex].m_completionRewardPerStar.m_eType != EConsumableType.k_eNone
			&& m_levels[nLevelIndex].m_completionRewardPerStar.m_nQuantity > 0)
		{
			for(int x = 0; x < nScoreChanged / 2; ++x)
			{
				if(rewardCompletion.ContainsKey(m_levels[nLevelIndex].m_completionRewardPerStar.m_eType))
				{
					rewardCompletion[m_levels[nLevelIndex].m_completionRewardPerStar.m_eType] = rewardCompletion[m_levels[nLevelIndex].m_completionRewardPerStar.m_eType] + m_levels[nLevelIndex].m_completionRewardPerStar.m_nQuantity;
				}
				else
				{
					rewardCompletion.Add(m_levels[nLevelIndex].m_completionRewardPerStar.m_eType, m_levels[nLevelIndex].m_completionRewardPerStar.m_nQuantity);
				}
			}
		}
		
		foreach(KeyValuePair<EConsumableType, int> pair in rewardCompletion)
		{
			AddConsumables(pair.Key, pair.Value);
		}
		
		if(m_levels[nLevelIndex].m_eType == ELevelType.k_eTutorial)
		{
			// A finished tutorial may release levels that were held back by AllTutorialsCompleted.
			for(int i = m_levels.Length - 1; i >= 0; --i)
			{
				CheckUnlockLevel(i);
			}
		}

		// True when no rating had been stored before this run.
		bool bWasPlayedBefore = (m_levels[nLevelIndex].m_nHighScore == 0);
		if(scoreRecord.m_nRating > m_levels[nLevelIndex].m_nHighScore)
		{
			if(m_levels[nLevelIndex].m_bBonus)
			{
				// Adds only the gain, through the setter, so the rank and unlock checks see the
				// new total.
				CurrentBonusPoints = CurrentBonusPoints + nScoreChanged;
			}
			else
			{
				CurrentPoints = CurrentPoints + nScoreChanged;
			}
			
			m_levels[nLevelIndex].m_nHighScore = scoreRecord.m_nRating;
			EncryptedPlayerPrefs.SetInt(m_levels[nLevelIndex].m_sHighScoreKey, m_levels[nLevelIndex].m_nHighScore);
			
			if(scoreRecord.m_nRating == 10)
			{
				ReportAchievement(m_levels[nLevelIndex].m_sAllStarAchieveId);
			}
		}

		// OR-ing adds the newly found pieces: owned 001 plus found 110 gives 111, the full set,
		// which counts towards the donut achievements and donut-unlocked vehicles.
		if((scoreRecord.m_nDonutPieces | m_levels[nLevelIndex].m_nOwnedDonutPieces) != m_levels[nLevelIndex].m_nOwnedDonutPieces)
		{
			m_levels[nLevelIndex].m_nOwnedDonutPieces |= scoreRecord.m_nDonutPieces;
			EncryptedPlayerPrefs.SetInt(m_levels[nLevelIndex].m_sOwnedDonutPiecesKey, m_levels[nLevelIndex].m_nOwnedDonutPieces);
			m_lastLevelCompleteRewards.m_nDonutPieces = GetLevelNumOwnedDonutPieces(nLevelIndex);
			
			if(m_levels[nLevelIndex].m_nOwnedDonutPieces == k_nMaxDonutPiecesBitmask)
			{
				int nCompletedDonutPieces = GetNumLevelsDonutsCompleted();
				// Achievements fire when the number of fully collected levels reaches exactly 1, 5
				// or 30.
				if(nCompletedDonutPieces == 1)
				{
					ReportAchievement(k_sDonutCollectAchieve + 1);
				}
				else if(nCompletedDonutPieces == 5)
				{
					ReportAchievement(k_sDonutCollectAchieve + 5);
				}
				else if(nCompletedDonutPieces == 30)
				{
					ReportAchievement(k_sDonutCollectAchieve + 30);
				}
				
				if(m_vehicles != null)
				{
					for(int i = 0; i < m_vehicles.Length; ++i)
					{
						CheckUnlockVehicle(i);
					}
				}
			}
		}

		// Per-run and running-total achievements apply only to levels that are neither tutorials
		// nor challenges.
		if(m_levels[nLevelIndex].m_eType != ELevelType.k_eTutorial && m_levels[nLevelIndex].m_eType != ELevelType.k_eChallenge)
		{
			if(scoreRecord.m_nFelonKills >= 5)
			{
				ReportAchievement(k_sFelonKillsAchieve + 5);
			}
			if(scoreRecord.m_nCopTDs >= 1)
			{
				ReportAchievement(k_sCopTDsAchieve + 1);
			}
			if(scoreRecord.m_nCopKills >= 4)
			{
				ReportAchievement(k_sCopKillsAchieve + 4);
			}
			if(scoreRecord.m_nHealth >= 100)
			{
				ReportAchievement(k_sHealthAchieve + 100);
			}
			
			TotalFelonTDs += scoreRecord.m_nFelonTDs;
			TotalFelonKills += scoreRecord.m_nFelonKills;
			TotalCopTDs += scoreRecord.m_nCopTDs;
			TotalCopKills += scoreRecord.m_nCopKills;
			
			// Fires only on the run that crosses the threshold: 8 before plus 3 now gives 11, and
			// 11 − 3 = 8 is below 10.
			if(TotalFelonTDs >= 10 && TotalFelonTDs - scoreRecord.m_nFelonTDs < 10)
			{
				ReportAchievement(k_sTotalFelonTDsAchieve + 10);
			}
			if(TotalFelonTDs >= 100 && TotalFelonTDs - scoreRecord.m_nFelonTDs < 100)
			{
				ReportAchievement(k_sTotalFelonTDsAchieve + 100);
			}
			if(TotalFelonKills >= 10 && TotalFelonKills - scoreRecord.m_nFelonKills < 10)
			{
				ReportAchievement(k_sTotalFelonKillsAchieve + 10);
			}
			if(TotalFelonKills >= 50 && TotalFelonKills - scoreRecord.m_nFelonKills < 50)
			{
				ReportAchievement(k_sTotalFelonKillsAchieve + 50);
			}
		}
		
		int nNextLevel = GetNextLevel();
		// The stored next level only changes when there is an uncompleted one to offer.
		if(nNextLevel != -1)
		{
			NextLevelIndex = nNextLevel;
		}
		
		m_lastLevelCompleteRewards.m_nNumLevels = GetNumLevelsUnlocked() - nBeforeLevelsUnlocked;
		m_lastLevelCompleteRewards.m_nNumBonusLevels = GetNumBonusLevelsUnlocked() - nBeforeBonusLevelsUnlocked;
		// Completion special: the main levels were not all complete before this run and are now.
		if (nTempCompletedBeforeUnlocked < m_levels.Length - GetNumBonusLevels() &&
			GetNumLevelsCompleted(false) == m_levels.Length - GetNumBonusLevels())
		{
			m_lastLevelCompleteRewards.m_nSpecial = k_nSpecialRewardCompletion;
		}

		// All-stars special: main points changed on this run and now equal MaxPoints; it replaces
		// the completion special when both apply.
		if(!m_levels[nLevelIndex].m_bBonus && nBeforeCurrentPoints != CurrentPoints && CurrentPoints == m_nMaxPoints)
		{
			m_lastLevelCompleteRewards.m_nSpecial = k_nSpecialRewardAllStars;
		}
		
		if(m_lastLevelCompleteRewards.m_nVehicleIndex != -1)
		{
			// A vehicle unlocked during this run is queued for the new-vehicle prompt.
			m_nNewVehiclePrompt = m_lastLevelCompleteRewards.m_nVehicleIndex;
		}
		
		Dictionary<string, string> oAttributes = new Dictionary<string, string>();
		oAttributes.Add("Star Rating", string.Empty + scoreRecord.m_nRating / 2);
		// Grades 1, 2 and 3 are logged as Gold, Silver and Bronze and anything else as None; the
		// wreck grade is Good only for 1.
		oAttributes.Add("Time Grade", string.Empty + (scoreRecord.m_nTimeGrade == 1 ? "Gold" : scoreRecord.m_nTimeGrade == 2 ? "Silver" : scoreRecord.m_nTimeGrade == 3 ? "Bronze" : "None"));
		oAttributes.Add("Health Grade", string.Empty + (scoreRecord.m_nHealthGrade == 1 ? "Gold" : scoreRecord.m_nHealthGrade == 2 ? "Silver" : scoreRecord.m_nHealthGrade == 3 ? "Bronze" : "None"));
		oAttributes.Add("Arrest Grade", string.Empty + (scoreRecord.m_nFelonKillGrade == 1 ? "Gold" : scoreRecord.m_nFelonKillGrade == 2 ? "Silver" : scoreRecord.m_nFelonKillGrade == 3 ? "Bronze" : "None"));
		oAttributes.Add("Wreck Grade", string.Empty + (scoreRecord.m_nCopKillGrade == 1 ? "Good" : "Bad"));
		oAttributes.Add("Vehicle Used", string.Empty + GetVehicleName(m_nCurrentVehicle));
		Dictionary<string, string> oTimedAttributes = new Dictionary<string, string>();
		oTimedAttributes.Add("Level", (Get.CurrentLevelIndex + 1).ToString());
		foreach (KeyValuePair<EConsumableType, int> oryValue in m_usedConsumables)
		{
			oAttributes.Add(k_sFlurryEventConsumableUsed + oryValue.Key.ToString().Substring(3), oryValue.Value.ToString());
			ZalnoviaAnalytics.Log(k_sFlurryEventConsumableUsed + oryValue.Key.ToString().Substring(3),
				oTimedAttributes, ZalnoviaAnalytics.EAnalyticsProvider.k_eAll);
			if (oryValue.Key == EConsumableType.k_eSuperCop)
			{
				ZalnoviaAnalytics.LogPurchaseItem("Used_Mission" + CurrentLevelStaticName, "SuperCops", oryValue.Value, 1,
					ZalnoviaAnalytics.EAnalyticsProvider.k_eSwrve);
			}
			else if (oryValue.Key == EConsumableType.k_eInstaRam)
			{
				ZalnoviaAnalytics.LogPurchaseItem("Used_Mission" + CurrentLevelStaticName, "InstaRams", oryValue.Value, 1,
					ZalnoviaAnalytics.EAnalyticsProvider.k_eSwrve);
			}
		}
		if (bWasPlayedBefore)
		{
			oAttributes.Add("Attempts", string.Empty + m_levels[nLevelIndex].m_nAttempts.ToString());
		}
		if (scoreRecord.m_nRating == 10)
		{
			oAttributes.Add("Attempts 5Stars)", string.Empty + m_levels[nLevelIndex].m_nAttempts);
		}
		
		string levelStaticName = GetLevelStaticName(m_nCurrentLevel);
		ZalnoviaAnalytics.Log(k_sFlurryEventLevelComplete + levelStaticName, oAttributes, ZalnoviaAnalytics.EAnalyticsProvider.k_eFlurry);
		ZalnoviaAnalytics.Log("LevelComplete." + levelStaticName, oAttributes, ZalnoviaAnalytics.EAnalyticsProvider.k_eSwrve);
		
		oAttributes.Add("Level Name", string.Empty + levelStaticName );
		ZalnoviaAnalytics.Log(k_sFlurryEventLevelComplete, oAttributes, ZalnoviaAnalytics.EAnalyticsProvider.k_eAll);

		// Both return paths give false; the outcome of the run is left in
		// m_lastLevelCompleteRewards.
		return false;
	}
	
	public bool CurrentLevelComplete(LevelManager.ScoreRecord scoreRecord)
	{
		return LevelComplete(m_nCurrentLevel, scoreRecord);
	}
	
	public void CurrentLevelFailed(LevelManager.ScoreRecord scoreRecord, string sReason)
	{
		LevelFailed(m_nCurrentLevel, scoreRecord, sReason);
	}
	
	public string GetLevelName(int nLevelIndex)
	{
		if(m_levels == null || nLevelIndex < 0 || nLevelIndex >= m_levels.Length)
		{
			return null;
		}

		return m_levels[nLevelIndex].m_sName;
	}
	
	public string GetLevelStaticName(int nLevelIndex)
	{
		if(m_levels == null || nLevelIndex < 0 || nLevelIndex >= m_levels.Length)
		{
			return null;
		}

		// Two-digit one-based number followed by the type name, for example 05PURSUIT for index 4;
		// a k_eNone level gives just the number, as a null argument formats as empty.
		string desc = string.Format("{0:00}{1}", nLevelIndex + 1, GetLevelTypeName(nLevelIndex));
		return desc;
	}
	
	public string GetLevelTypeName(int nLevelIndex)
	{
		if(m_levels == null || nLevelIndex < 0 || nLevelIndex >= m_levels.Length)
		{
			return null;
		}

		switch(m_levels[nLevelIndex].m_eType)
		{
			case ELevelType.k_eNone:
				return null;
			case ELevelType.k_ePursuit:
				return "PURSUIT";
			case ELevelType.k_eEscape:
				return "EMERGENCY";
			case ELevelType.k_eChallenge:
				return "CHALLENGE";
			case ELevelType.k_eEscort:
				return "ESCORT";
			case ELevelType.k_eTutorial:
				return "TUTORIAL";
		}

		return null;
	}
	
	public string GetLevelDescription(int nLevelIndex)
	{
		if(m_levels == null || nLevelIndex < 0 || nLevelIndex >= m_levels.Length)
		{
			return null;
		}

		return m_levels[nLevelIndex].m_sDescription;
	}
	
	public string GetLevelHeadline(int nLevelIndex)
	{
		if(m_levels == null || nLevelIndex < 0 || nLevelIndex >= m_levels.Length)
		{
			return null;
		}

		return m_levels[nLevelIndex].m_sHeadline;
	}
	
	public string GetLevelLocation(int nLevelIndex)
	{
		if(m_levels == null || nLevelIndex < 0 || nLevelIndex >= m_levels.Length)
		{
			return null;
		}

		return m_levels[nLevelIndex].m_sLocation;
	}

	public int GetLevelPointsToUnlock(int nLevelIndex)
	{
		if(m_levels == null || nLevelIndex < 0 || nLevelIndex >= m_levels.Length)
		{
			return 0;
		}

		return m_levels[nLevelIndex].m_nPointsToUnlock;
	}

	public ELevelType GetLevelType(int nLevelIndex)
	{
		if(m_levels == null || nLevelIndex < 0 || nLevelIndex >= m_levels.Length)
		{
			return ELevelType.k_eNone;
		}
		
		return m_levels[nLevelIndex].m_eType;
	}
	
	public int GetLevelStoreProductIndex(int nLevelIndex)
	{
		if(m_levels == null || nLevelIndex < 0 || nLevelIndex >= m_levels.Length)
		{
			return -1;
		}
		
		return m_levels[nLevelIndex].m_nStoreProductIndex;
	}

	public int GetLevelRecordTime(int nLevelIndex)
	{
		if(m_levels == null || nLevelIndex < 0 || nLevelIndex >= m_levels.Length)
		{
			return k_nMaxLevelTimeHundreths;
		}

		return m_levels[nLevelIndex].m_nRecordTime;
	}
	
	public int GetLevelTeamTargetTime(int nLevelIndex)
	{
		if(m_levels == null || nLevelIndex < 0 || nLevelIndex >= m_levels.Length)
		{
			return k_nMaxLevelTimeHundreths;
		}
		
		// Target seconds to rounded hundredths: 45.5 becomes 4550.
		return (int)Mathf.Round(m_levels[nLevelIndex].m_fTeamTargetTime * 100.0f);
	}

	public bool SetLevelFriendRecord(int nLevelIndex, int nTime, string sName, string sUserID = k_sDefaultUserID)
	{
		if(m_levels == null || nLevelIndex < 0 || nLevelIndex >= m_levels.Length)
		{
			return false;
		}

		// Replaces the friend record unconditionally and stores all three parts; any
		// better-or-worse check is left to the caller.
		m_levels[nLevelIndex].m_nFriendRecordTime = nTime;
		m_levels[nLevelIndex].m_sFriendRecordName = sName;
		m_levels[nLevelIndex].m_sFriendRecordUserID = sUserID;
		
		EncryptedPlayerPrefs.SetInt(m_levels[nLevelIndex].m_sFriendRecordTimeKey,
			m_levels[nLevelIndex].m_nFriendRecordTime);
		EncryptedPlayerPrefs.SetString(m_levels[nLevelIndex].m_sFriendRecordNameKey,
			m_levels[nLevelIndex].m_sFriendRecordName);
		EncryptedPlayerPrefs.SetString(m_levels[nLevelIndex].m_sFriendRecordUserIDKey,
			m_levels[nLevelIndex].m_sFriendRecordUserID);

		return true;
	}
	
	public int GetLevelFriendRecordTime(int nLevelIndex)
	{
		if(m_levels == null || nLevelIndex < 0 || nLevelIndex >= m_levels.Length)
		{
			return k_nMaxLevelTimeHundreths;
		}

		return m_levels[nLevelIndex].m_nFriendRecordTime;
	}
	
	public string GetLevelFriendRecordName(int nLevelIndex)
	{
		if(m_levels == null || nLevelIndex < 0 || nLevelIndex >= m_levels.Length)
		{
			return g_sDefaultRecordName;
		}

		return m_levels[nLevelIndex].m_sFriendRecordName;
	}

	public int GetLevelHighScore(int nLevelIndex)
	{
		if(m_levels == null || nLevelIndex < 0 || nLevelIndex >= m_levels.Length)
		{
			return 0;
		}
		
		return m_levels[nLevelIndex].m_nHighScore;
	}

	public int GetLevelNumOwnedDonutPieces(int nLevelIndex)
	{
		if(m_levels == null || nLevelIndex < 0 || nLevelIndex >= m_levels.Length)
		{
			return 0;
		}
		
		// Add bits up.
		int nPieceCount = 0;
		// Counts set bits among the three piece bits: mask 5, binary 101, gives 2.
		for(int i = 0; i < k_nMaxDonutPieces; ++i)
		{
			if((m_levels[nLevelIndex].m_nOwnedDonutPieces & (1 << i)) != 0)
			{
				++nPieceCount;
			}
		}
		
		return nPieceCount;
	}
	
	public int GetLevelOwnedDonutPiecesBitMask(int nLevelIndex)
	{
		if(m_levels == null || nLevelIndex < 0 || nLevelIndex >= m_levels.Length)
		{
			return 0;
		}

		return m_levels[nLevelIndex].m_nOwnedDonutPieces;
	}

	public string GetLevelTip()
	{
		if(m_levels == null)
		{
			return null;
		}
		
		int nPoints = CurrentPoints / 2;
		// Only the first locked level in list order is considered: the tip gives the stars it
		// still needs, or null when it is already affordable or nothing is locked.
		for(int i = 0; i < m_levels.Length; ++i)
		{
			if(m_levels[i].m_bIsLocked)
			{
				int nPointsToUnlock = m_levels[i].m_nPointsToUnlock - nPoints;
				if(nPointsToUnlock > 0)
				{
					string result = string.Format(g_sUnlockLevelTip, nPointsToUnlock, nPointsToUnlock == 1 ? string.Empty : "s");
					return result;
				}
				break;
			}
		}

		return null;
	}
	#endregion Level_Functionality
	#region Vehicle_Functionality
	public void SetupVehicleList(GarageScreen.CarDescript[] carDescriptionList)
	{
		// Builds runtime vehicle entries once from the garage descriptions, restoring use counts,
		// unlock state and rentals, and indexes them by name; names must be unique, as
		// Dictionary.Add throws on a duplicate.
		if(m_vehicles != null || carDescriptionList.Length == 0)
		{
			return;
		}
		
		m_vehicles = new VehicleDef[carDescriptionList.Length];
		m_vehicleIndexDictionary = new Dictionary<string, int>(carDescriptionList.Length);
		
		int nFavourite = 0;
		for(int i = 0; i < m_vehicles.Length; ++i)
		{
			m_vehicles[i] = new VehicleDef();
			m_vehicles[i].m_sName = carDescriptionList[i].m_sName;
			m_vehicles[i].m_sModelResourceName = carDescriptionList[i].m_sModelResourceName;
			m_vehicles[i].m_sPrefabResourceName = carDescriptionList[i].m_sPrefabResourceName;
			m_vehicles[i].m_sGameItemId = carDescriptionList[i].m_sStoreId;
			// Achievement id is Unlock followed by the store id.
			m_vehicles[i].m_sAchievementId = string.Format("{0}{1}", k_sUnlockAchieve, carDescriptionList[i].m_sStoreId);
			m_vehicles[i].m_bIsLocked = carDescriptionList[i].m_isLocked;
			m_vehicles[i].m_nPointsToUnlock = carDescriptionList[i].m_nPointsToUnlock;
			m_vehicles[i].m_eUnlockType = carDescriptionList[i].m_unlockType;
			m_vehicles[i].m_nStoreProductIndex = -1;
			m_vehicles[i].m_rewardIcon = carDescriptionList[i].m_rewardIcon;
			
			m_vehicles[i].m_nNumberOfTimesUsed = EncryptedPlayerPrefs.GetInt(m_vehicles[i].m_sName + k_sVehicleUsedKey, m_vehicles[i].m_nNumberOfTimesUsed);
			if(m_vehicles[i].m_nNumberOfTimesUsed > nFavourite)
			{
				m_sPreferredVehicle = m_vehicles[i].m_sName;
				nFavourite = m_vehicles[i].m_nNumberOfTimesUsed;
			}

			MigrateToEncryptedPlayerPref(m_vehicles[i].m_sName + k_sUnlockedOldKey, m_vehicles[i].m_sName + k_sUnlockedKey);
			// A stored 1 means unlocked; a vehicle with nothing stored keeps the description's
			// lock state.
			m_vehicles[i].m_bIsLocked = EncryptedPlayerPrefs.GetInt(m_vehicles[i].m_sName + k_sUnlockedKey,
				m_vehicles[i].m_bIsLocked ? 0 : 1) == 0;
			m_vehicles[i].m_nRentalsLeft = EncryptedPlayerPrefs.GetInt(m_vehicles[i].m_sName + k_sRentalKey, 0);
			
			// Remaining rentals keep the vehicle usable whatever the unlock key says.
			if(m_vehicles[i].m_nRentalsLeft > 0)
			{
				m_vehicles[i].m_bIsLocked = false;
			}

			// Points and donuts held at this moment may already be enough to unlock it.
			CheckUnlockVehicle(i);
			m_vehicleIndexDictionary.Add(m_vehicles[i].m_sName, i);
		}
		
		// When no vehicle has been used yet, the current vehicle is stored as used once and
		// becomes the preferred one; its in-memory use count stays 0.
		if(string.IsNullOrEmpty(m_sPreferredVehicle))
		{
			EncryptedPlayerPrefs.SetInt(m_vehicles[m_nCurrentVehicle].m_sName + k_sVehicleUsedKey, 1);
			m_sPreferredVehicle = m_vehicles[m_nCurrentVehicle].m_sName;
		}
	}

	public VehicleDef[] GetVehicleList()
	{
		return m_vehicles;
	}
	
	public int GetNumVehiclesUnlocked()
	{
		if(m_vehicles == null)
		{
			return 0;
		}
		
		int nCount = 0;
		for(int i = 0; i < m_vehicles.Length; ++i)
		{
			if(!m_vehicles[i].m_bIsLocked)
			{
				++nCount;
			}
		}
		
		return nCount;
	}
	
	public int CurrentVehicle
	{
		get
		{
			return m_nCurrentVehicle;
		}
		
		set
		{
			m_nCurrentVehicle = value;
			// Each change is written to storage under the CurrentVehicle key.
			EncryptedPlayerPrefs.SetInt(k_sCurrentVehicleKey, m_nCurrentVehicle);
		}
	}

	public string GetVehicleName(int nVehicleIndex)
	{
		if(m_vehicles == null || nVehicleIndex < 0 || nVehicleIndex >= m_vehicles.Length)
		{
			return null;
		}
		
		return m_vehicles[nVehicleIndex].m_sName;
	}
	
	public string GetVehicleProductId(int nVehicleIndex)
	{
		if(m_vehicles == null || nVehicleIndex < 0 || nVehicleIndex >= m_vehicles.Length)
		{
			return null;
		}
		
		return m_vehicles[nVehicleIndex].m_sGameItemId;
	}
	
	public string GetVehicleModelResourceName(int nVehicleIndex)
	{
		if(m_vehicles == null || nVehicleIndex < 0 || nVehicleIndex >= m_vehicles.Length)
		{
			return null;
		}
		
		return m_vehicles[nVehicleIndex].m_sModelResourceName;
	}
	
	public string GetVehiclePrefabResourceName(int nVehicleIndex)
	{
		if(m_vehicles == null || nVehicleIndex < 0 || nVehicleIndex >= m_vehicles.Length)
		{
			return null;
		}
		
		return m_vehicles[nVehicleIndex].m_sPrefabResourceName;
	}
	
	public int GetVehicleStoreProductIndex(int nVehicleIndex)
	{
		if(m_vehicles == null || nVehicleIndex < 0 || nVehicleIndex >= m_vehicles.Length)
		{
			return -1;
		}
		
		return m_vehicles[nVehicleIndex].m_nStoreProductIndex;
	}

	public bool IsVehicleLocked(int nVehicleIndex)
	{
		if(m_vehicles == null || nVehicleIndex < 0 || nVehicleIndex >= m_vehicles.Length)
		{
			return true;
		}
		
		return m_vehicles[nVehicleIndex].m_bIsLocked;
	}

	public int GetVehiclePointsToUnlock(int nVehicleIndex)
	{
		if(m_vehicles == null || nVehicleIndex < 0 || nVehicleIndex >= m_vehicles.Length)
		{
			return 0;
		}
		
		return m_vehicles[nVehicleIndex].m_nPointsToUnlock;
	}
	
	public GarageScreen.EUnlockType GetVehicleUnlockType(int nVehicleIndex)
	{
		if(m_vehicles == null || nVehicleIndex < 0 || nVehicleIndex >= m_vehicles.Length)
		{
			return GarageScreen.EUnlockType.k_eStar;
		}

		return m_vehicles[nVehicleIndex].m_eUnlockType;
	}
	
	public bool UnlockVehicle(int nVehicleIndex)
	{
		if(m_vehicles == null || nVehicleIndex < 0 || nVehicleIndex >= m_vehicles.Length)
		{
			return false;
		}
		// Remaining rentals are cleared first, so a bought vehicle is not locked again when a
		// rental would have run out.
		if(m_vehicles[nVehicleIndex].m_nRentalsLeft > 0)
		{
			m_vehicles[nVehicleIndex].m_nRentalsLeft = 0;
		}

		// Returns true only on a real change, which is stored, recorded as this run's vehicle
		// reward and reported as an achievement.
		if(!m_vehicles[nVehicleIndex].m_bIsLocked)
		{
			return false;
		}
			
		m_vehicles[nVehicleIndex].m_bIsLocked = false;
		EncryptedPlayerPrefs.SetInt(m_vehicles[nVehicleIndex].m_sName + k_sUnlockedKey, 1);
		m_lastLevelCompleteRewards.m_nVehicleIndex = nVehicleIndex;
		
		ReportAchievement(m_vehicles[nVehicleIndex].m_sAchievementId);
		
		return true;
	}
	
	public bool CheckUnlockVehicle(int nVehicleIndex)
	{
		if(m_vehicles == null || nVehicleIndex < 0 || nVehicleIndex >= m_vehicles.Length)
		{
			return false;
		}

		int nPoints = CurrentPoints / 2;
		int nDonutsCollected = GetNumLevelsDonutsCompleted();

		if(m_vehicles[nVehicleIndex].m_bIsLocked)
		{
			// Star vehicles compare stars and donut vehicles compare the number of levels with all
			// pieces collected.
			if(m_vehicles[nVehicleIndex].m_eUnlockType == GarageScreen.EUnlockType.k_eRental ||
				m_vehicles[nVehicleIndex].m_eUnlockType == GarageScreen.EUnlockType.k_ePurchaseOnly)
			{
				// Rentals unlock via a special purchase and purchase only can't be unlocked by points/item collected
			}
			else if(m_vehicles[nVehicleIndex].m_eUnlockType == GarageScreen.EUnlockType.k_eStar)
			{
				if(nPoints >= m_vehicles[nVehicleIndex].m_nPointsToUnlock)
				{
					return UnlockVehicle(nVehicleIndex);
				}
			}
			else if(m_vehicles[nVehicleIndex].m_eUnlockType == GarageScreen.EUnlockType.k_eDonut)
			{
				if(nDonutsCollected >= m_vehicles[nVehicleIndex].m_nPointsToUnlock)
				{
					return UnlockVehicle(nVehicleIndex);
				}
			}
		}
		
		return false;
	}
	
	public string GetVehicleTip()
	{
		if(m_vehicles == null)
		{
			return null;
		}
		
		int nPoints = CurrentPoints / 2;
		int nCurrent = -1;
		
		for(nCurrent = m_vehicles.Length - 1; nCurrent >= 0; --nCurrent)
		{
			if(!m_vehicles[nCurrent].m_bIsLocked)
			{
				break;
			}
		}
		
		// Only the first locked star-unlocked vehicle in list order is considered: the tip gives
		// the stars it still needs, or null when it is already affordable or none is locked.
		for(int i = 0; i < m_vehicles.Length; ++i)
		{
			if(m_vehicles[i].m_bIsLocked && m_vehicles[i].m_eUnlockType == GarageScreen.EUnlockType.k_eStar)
			{
				int nPointsToUnlock = m_vehicles[i].m_nPointsToUnlock - nPoints;
				if(nPointsToUnlock > 0)
				{
					string result = string.Format(g_sUnlockVehicleTip, nPointsToUnlock, nPointsToUnlock == 1 ? string.Empty : "s", m_vehicles[i].m_sName);
					return result;
				}
				break;
			}
		}

		return null;
	}
	
	public int GetRecommendedVehicle(int nLevelId)
	{
		if(m_vehicles == null)
		{
			return -1;
		}
		
		if(m_levels[nLevelId].m_sRecommendedVehicles == null || m_levels[nLevelId].m_sRecommendedVehicles.Length == 0)
		{
			return -1;
		}
		
		int nRecommendedIndex = -1;
		// Takes the first recommended name that maps to an unlocked vehicle which is neither a
		// rental nor purchase-only; names not in the index are skipped.
		for(int i = 0; i < m_levels[nLevelId].m_sRecommendedVehicles.Length; ++i)
		{
			if(!m_vehicleIndexDictionary.ContainsKey(m_levels[nLevelId].m_sRecommendedVehicles[i]))
			{
				continue;
			}
			
			int nIndex = m_vehicleIndexDictionary[m_levels[nLevelId].m_sRecommendedVehicles[i]];
			if(!m_vehicles[nIndex].m_bIsLocked && m_vehicles[nIndex].m_eUnlockType !=
				GarageScreen.EUnlockType.k_eRental && m_vehicles[nIndex].m_eUnlockType !=
				GarageScreen.EUnlockType.k_ePurchaseOnly)
			{
				nRecommendedIndex = nIndex;
				break;
			}
		}
		
		// A recommendation is only returned when it lies later in the vehicle list than the
		// current vehicle; otherwise -1.
		if(nRecommendedIndex == -1 || nRecommendedIndex <= m_nCurrentVehicle)
		{
			return -1;
		}
		
		return nRecommendedIndex;
	}
	#endregion Vehicle_Functionality
	#region Social_Functionality
	// Don't make this a lambda function - it will result in an error as Google were funny about adding the callback to the event
	private void SocialNetworkLogInSuccess( ZalnoviaSocial.ESocialProvider eProvider )
	{
		switch (eProvider)
		{
			case ZalnoviaSocial.ESocialProvider.k_eFacebook:
				break;
			case ZalnoviaSocial.ESocialProvider.k_eGameCenter:
				break;
		}
	}
	
	private void Awake_Social()
	{
		//Add log in event
		ZalnoviaSocial.NetworkLogInSuccess += SocialNetworkLogInSuccess;
		
		//Create Zalnovia Social Singleton
		ZalnoviaSingleton<ZalnoviaSocial>.Create();
		
		//Setup Leaderboard
		Debug.Log("Start Zalnovia Social");
		ZalnoviaSocial oSocialSingleton = ZalnoviaSocial.Get;
		if(oSocialSingleton)
		{
			//Setup Leaderboards
			for(int i = k_nMissionLeaderboardStartIndex; i <= k_nMissionLeaderboardCount; ++i)
			{
				// Builds a two-digit id, 3 giving 03 and 12 giving 12, so mission 3's leaderboard
				// is HeatMission03, the same name ReportScore sends.
				string sLevelId = "0";
				if(i < 10)
				{
					sLevelId += i.ToString();
				}
				else
				{
					sLevelId = i.ToString();
				}
				
				// Setup GPGS Leaderboards
				string sLeaderboardName = k_sGameGameCenterId + k_sLevelBaseLeaderboardId + sLevelId;
				// Friends-only, all-time leaderboards of elapsed time sorted low to high, so lower
				// times rank higher.
				oSocialSingleton.AddLeaderboard(sLeaderboardName, UserScope.FriendsOnly, TimeScope.AllTime, 1, 10, ZalnoviaSocial.EScoreFormatType.k_eElapsedTimeHun, ZalnoviaSocial.EScoreSortOrder.k_eLowToHigh, ZalnoviaSocial.ESocialProvider.k_eGooglePlayGameServices);
			}
			// Loaded scores arrive in OnLoadScoresSucceeded, which updates the friend and own
			// record times.
			ZalnoviaSocial.loadScoresSucceededEvent += OnLoadScoresSucceeded;
		}
	}
	
	private void DestroySocial()
	{
		ZalnoviaSocial.loadScoresSucceededEvent -= OnLoadScoresSucceeded;
	}
	
	public void SetupOpenFeintAcheivementIds(OpenFeintItem[] items)
	{
		// Maps titles to numeric ids; a repeated title throws from Dictionary.Add. The leaderboard
		// variant below follows the same rule.
		m_openFeintAchievementIds = new Dictionary<string, int>();
		
		foreach(OpenFeintItem item in items)
		{
			m_openFeintAchievementIds.Add(item.m_sTitle, item.m_nUniqueId);
		}
	}
	
	public void SetupOpenFeintLeaderboardIds(OpenFeintItem[] items)
	{
		m_openFeintLeaderboardIds = new Dictionary<string, int>();
		
		foreach(OpenFeintItem item in items)
		{
			m_openFeintLeaderboardIds.Add(item.m_sTitle, item.m_nUniqueId);
		}
	}
	
	public string PlayerAlias
	{
		get
		{
			return k_sDefaultPlayerAlias;
		}
	}
	
	public void RequestSocialData()
	{

	}
	
	public void SyncSocialData()
	{
		// Resends every achievement and leaderboard score stored locally; the Sync methods skip
		// anything never earned or never posted.
		SyncAchievement(k_sFelonKillsAchieve + 5);
		SyncAchievement(k_sCopTDsAchieve + 1);
		SyncAchievement(k_sCopKillsAchieve + 4);
		SyncAchievement(k_sHealthAchieve + 100);
		SyncAchievement(k_sTotalFelonTDsAchieve + 10);
		SyncAchievement(k_sTotalFelonTDsAchieve + 100);
		SyncAchievement(k_sTotalFelonKillsAchieve + 10);
		SyncAchievement(k_sTotalFelonKillsAchieve + 50);
		SyncAchievement(k_sTotalSuperCopsUsedAchieve + 5);
		SyncAchievement(k_sDonutCollectAchieve + 1);
		SyncAchievement(k_sDonutCollectAchieve + 5);
		SyncAchievement(k_sDonutCollectAchieve + 30);
		SyncAchievement(k_sTeamTimeAchieve + 1);
		SyncAchievement(k_sTeamTimeAchieve + 5);
		SyncAchievement(k_sTeamTimeAchieve + 30);
		
		for(int i = 0; i < m_ranks.Length; ++i)
		{
			SyncAchievement(m_ranks[i].m_sEarnRankAchieveId);
		}
		for(int i = 0; i < m_levels.Length; ++i)
		{
			SyncScore(m_levels[i].m_sLeaderboardId);
			SyncAchievement(m_levels[i].m_sCompleteAchieveId);
			SyncAchievement(m_levels[i].m_sAllStarAchieveId);
		}
		
		for(int i = 0; i < m_vehicles.Length; ++i)
		{
			SyncAchievement(m_vehicles[i].m_sAchievementId);
		}
		
		for(int i = 0; i < m_consumables.Length; ++i)
		{
		}
	}		
	
	public void ReportAchievement(string sAchievementName, float fPercentComplete = 100.0f)
	{
		// Prefixes Heat and compares with the stored percent, reporting only an increase, so
		// calling again for an earned achievement costs nothing; the percent is stored as an int,
		// so 50.5 is kept as 50.
		sAchievementName = k_sGameGameCenterId + sAchievementName;
		float fCurrentPercentComplete = EncryptedPlayerPrefs.GetInt(k_sAchievementKey + sAchievementName, 0);
		if(fPercentComplete > fCurrentPercentComplete)
		{
			EncryptedPlayerPrefs.SetInt(k_sAchievementKey + sAchievementName,
				(int)fPercentComplete);
			
			ZalnoviaSocial oSocialSingleton = ZalnoviaSocial.Get;
			if(oSocialSingleton)
			{
				oSocialSingleton.ReportAchievement(sAchievementName, fPercentComplete);
			}
		}
	}
	
	public void SyncAchievement(string sAchievementName)
	{
		sAchievementName = k_sGameGameCenterId + sAchievementName;
		float fCurrentPercentComplete = EncryptedPlayerPrefs.GetInt(k_sAchievementKey + sAchievementName, 0);
		// Only achievements with a stored percent above zero are sent again.
		if(fCurrentPercentComplete > 0.0f)
		{
			ZalnoviaSocial oSocialSingleton = ZalnoviaSocial.Get;
			if(oSocialSingleton)
			{
				oSocialSingleton.SyncAchievement(sAchievementName);
			}
		}
	}
	
	public void ReportScore(int nScore, string sLeaderboardName)
	{
		sLeaderboardName = k_sGameGameCenterId + sLeaderboardName;
		// Stores the score unconditionally before posting it to every provider.
		EncryptedPlayerPrefs.SetInt(k_sLeaderboardKey + sLeaderboardName, nScore);
		
		ZalnoviaSocial oSocialSingleton = ZalnoviaSocial.Get;
		if(oSocialSingleton)
		{
			oSocialSingleton.ReportScore(sLeaderboardName, nScore, ZalnoviaSocial.ESocialProvider.k_eAll);
		}
	}
	
	public void SyncScore(string sLeaderboardName)
	{
		sLeaderboardName = k_sGameGameCenterId + sLeaderboardName;
		int nScore = EncryptedPlayerPrefs.GetInt(k_sLeaderboardKey + sLeaderboardName, k_nMaxLevelTimeHundreths);
		// Leaderboards whose stored score is still the sentinel are skipped.
		if(nScore != k_nMaxLevelTimeHundreths)
		{
			ZalnoviaSocial oSocialSingleton = ZalnoviaSocial.Get;
			if(oSocialSingleton)
			{
				oSocialSingleton.SyncScore(sLeaderboardName, ZalnoviaSocial.ESocialProvider.k_eAll);
			}
		}
	}
	
	public void AskForReview()
	{
		EtceteraAndroid.askForReviewNow(m_sReviewTitle, m_sReviewMessage, false);
	}

	public void RequestLevelScores(int nLevelIndex)
	{
		// The index is only range-checked and isn't passed on; results arrive through
		// OnLoadScoresSucceeded.
		if(m_levels == null || nLevelIndex < 0 ||
			nLevelIndex >= m_levels.Length)
		{
			return;
		}
		
		ZalnoviaSocial oSocialSingleton = ZalnoviaSocial.Get;
		if(oSocialSingleton)
		{
			oSocialSingleton.RequestScores(ZalnoviaSocial.ESocialProvider.k_eAll);
		}
	}
	
	private void OnLoadScoresSucceeded( string sLeaderboardId, List<GPGScore> scores )
	{
		if(m_levels == null || m_levels.Length == 0)
		{
			ZalnoviaCore.Log("ZalnoviaSocial[GooglePlayGameServices] - No levels exist.");
			return;
		}
		if(string.IsNullOrEmpty(sLeaderboardId))
		{
			ZalnoviaCore.Log("ZalnoviaSocial[GooglePlayGameServices] - The leaderboard ID is empty/null.");
			return;
		}
		
		GPGPlayerInfo oInfo = PlayGameServices.getLocalPlayerInfo();
		if(oInfo == null)
		{
			ZalnoviaCore.Log("ZalnoviaSocial[GooglePlayGameServices] - Player info is null when scores were loaded so don't process friend times.");
			return;
		}
		
		for(int i = 0; i < m_levels.Length; ++i)
		{
			// Matches the level whose leaderboard id appears inside the received id, so
			// HeatMission03 matches Mission03; only the first match is processed.
			if(sLeaderboardId.Contains(m_levels[i].m_sLeaderboardId))
			{
				ZalnoviaCore.Log("ZalnoviaSocial[GooglePlayGameServices] - Received level '" + (i+1) + "'.");

				foreach(GPGScore score in scores)
				{
					// Scores are divided by 10 before being compared with the stored times.
					int nScore = (int)score.value / 10;
					// Another player's lower score becomes the friend record; the local player's
					// lower score becomes the own record and is stored. Scores that are not lower
					// change nothing.
					if(score.playerId != oInfo.playerId)
					{
						if(nScore < m_levels[i].m_nFriendRecordTime)
						{
							SetLevelFriendRecord(i, nScore, score.displayName);
							ZalnoviaCore.Log("ZalnoviaSocial[GooglePlayGameServices] - Friend '" + score.displayName + "' has set a new friend record time of '" + nScore + "'.");
						}
					}
					else if(nScore < m_levels[i].m_nRecordTime)
					{
						m_levels[i].m_nRecordTime = nScore;
						EncryptedPlayerPrefs.SetInt(m_levels[i].m_sRecordTimeKey,
							m_levels[i].m_nRecordTime);
						ZalnoviaCore.Log("ZalnoviaSocial[GooglePlayGameServices] - Player '" + score.displayName + "' has set a new record time of '" + nScore + "'.");
					}
				}
				break;
			}
		}
	}
	#endregion Social_Functionality
	#region Store_Fuctionality
	public int DefaultRentalPeriod
	{
		get
		{
			return k_nDefaultRentalPeriod;
		}
	}
	
	public string CurrencySymbol
	{
		get
		{
			return m_currencySymbol;
		}
	}
	
	private void Awake_Store()
	{
		//Create
		ZalnoviaSingleton<ZalnoviaStore>.Create();

		//Setup store/product callbacks
		ZalnoviaSingleton<ZalnoviaStore>.Get.ProductSetup += ProductSetup;
		// Product, setup, purchase and refund handlers are attached here and removed by
		// OnDestroy_Store, which OnApplicationQuit calls.
		ZalnoviaSingleton<ZalnoviaStore>.Get.StoreSetup += StoreSetup;
		ZalnoviaSingleton<ZalnoviaStore>.Get.PurchaseComplete += CompletePurchaseStoreProduct;
		ZalnoviaSingleton<ZalnoviaStore>.Get.PurchaseRefund += CompletePurchaseRefundProduct;
		
		//Setup other callbacks
		ZalnoviaSingleton<ZalnoviaAnalytics>.Get.ABTestDataReceived += ABTestDataReceived;
	}
	
	private void OnDestroy_Store()
	{
		//Setup store/product callbacks
		ZalnoviaSingleton<ZalnoviaStore>.Get.ProductSetup -= ProductSetup;
		// Handlers are removed before the store singleton is destroyed.
		ZalnoviaSingleton<ZalnoviaStore>.Get.StoreSetup -= StoreSetup;
		ZalnoviaSingleton<ZalnoviaStore>.Get.PurchaseComplete -= CompletePurchaseStoreProduct;
		ZalnoviaSingleton<ZalnoviaStore>.Get.PurchaseRefund -= CompletePurchaseRefundProduct;
		
		//Destroy
		ZalnoviaSingleton<ZalnoviaStore>.Destroy();
		
		//Destroy other callbacks
		ZalnoviaSingleton<ZalnoviaAnalytics>.Get.ABTestDataReceived -= ABTestDataReceived;
	}
	
	public bool IsWaitingForPurchase
	{
		get
		{
			return ZalnoviaSingleton<ZalnoviaStore>.Get.IsWaitingForPurchase;
		}
	}
	
	public string StartingItem
	{
		get
		{
			return m_sStartingProductInStore;
		}
		set
		{
			m_sStartingProductInStore = value;
		}
	}

	public bool ReceivedProductList
	{
		get
		{
			return ZalnoviaSingleton<ZalnoviaStore>.Get.IsStoreSetup;
		}
	}

	public bool NoProductsReceived
	{
		get
		{
			return !ZalnoviaSingleton<ZalnoviaStore>.Get.IsStoreSetup;
		}
	}

	private bool IsProductAConsumable(string sProductId, ref int nQuantity)
	{
		// Reports whether the store marked the product consumable and passes its quantity out; a
		// missing or non-consumable product yields quantity 1 and false.
		ZalnoviaStore.Product product = ZalnoviaSingleton<ZalnoviaStore>.Get.GetProduct(sProductId);
		
		if (product != null && product.m_bIsConsumable)
		{
			nQuantity = product.m_nQuantity;
			return true;
		}
		else
		{
			nQuantity = 1;
			return false;
		}
	}

	public void SetupConsumableList(ConsumableDef[] consumableList)
	{
		if(m_consumables != null || consumableList.Length == 0)
		{
			return;
		}

		// Enum.GetValues counts five values, -1 through 3, so the map has five slots, and any slot
		// not written below stays -1.
		m_nConsumableTypeIndices = new int[Enum.GetValues(typeof(EConsumableType)).Length];
		for (int i = 0; i < m_nConsumableTypeIndices.Length; ++i)
		{
			m_nConsumableTypeIndices[i] = -1;
		}
		
		m_consumables = consumableList;
		for(int i = 0; i < m_consumables.Length; ++i)
		{
			m_consumables[i].m_bActive = false;
			m_consumables[i].m_bUsedLastLevel = false;
			// UsedToComplete followed by the item id.
			m_consumables[i].m_sUsedToCompleteAchieveId = string.Format("{0}{1}", k_sUsedToCompleteAchieve, m_consumables[i].m_sGameItemId);
			
			MigrateToEncryptedPlayerPref(m_consumables[i].m_sName + k_sQuantityOldKey, m_consumables[i].m_sName + k_sQuantityKey);
			m_consumables[i].m_nQuantity = EncryptedPlayerPrefs.GetInt(m_consumables[i].m_sName + k_sQuantityKey,
				m_consumables[i].m_nQuantity);
			
			// A later entry of the same type replaces the earlier index in the map.
			m_nConsumableTypeIndices[(int)m_consumables[i].m_eType] = i;
		}
	}
	
	public ConsumableDef[] GetConsumableList()
	{
		return m_consumables;
	}
	
	public void ConsumeConsumables(EConsumableType eConsumableType, bool onlyIfActive = true)
	{
		// The use is recorded for analytics even if nothing is spent below.
		if (m_usedConsumables.ContainsKey(eConsumableType))
		{
			m_usedConsumables[eConsumableType] += 1;
		}
		else
		{
			m_usedConsumables.Add(eConsumableType, 1);
		}
			
		if(m_consumables != null)
		{
			for(int i = 0; i < m_consumables.Length; ++i)
			{
				// Decrements each matching entry that is armed, or every matching entry when
				// onlyIfActive is false, and stores the new count.
				if((m_consumables[i].m_bActive || !onlyIfActive) && m_consumables[i].m_eType == eConsumableType)
				{
					m_consumables[i].m_bUsedLastLevel = true;
					m_consumables[i].m_nQuantity = m_consumables[i].m_nQuantity - 1;
					EncryptedPlayerPrefs.SetInt(m_consumables[i].m_sName + k_sQuantityKey, m_consumables[i].m_nQuantity);
				}
				// Every consumable's armed flag is cleared, not only those of the given type.
				m_consumables[i].m_bActive = false;
			}
		}
	}
	
	public EConsumableType GetConsumableIndexType(int nConsumableIndex)
	{
		if(m_consumables == null || nConsumableIndex < 0 || nConsumableIndex >= m_consumables.Length)
		{
			return EConsumableType.k_eNone;
		}
		
		return m_consumables[nConsumableIndex].m_eType;
	}
	
	public int GetConsumableTypeIndex(EConsumableType eConsumableType)
	{
		// Casts the type straight to the map index; k_eNone and an unset map give -1.
		if (m_nConsumableTypeIndices == null || eConsumableType == EConsumableType.k_eNone)
		{
			return -1;
		}
		
		return m_nConsumableTypeIndices[(int)eConsumableType];
	}
	
	public bool IsConsumableActive(EConsumableType eConsumableType)
	{
		int nIndex = GetConsumableTypeIndex(eConsumableType);
		if(m_consumables == null || nIndex < 0 || nIndex >= m_consumables.Length)
		{
			return false;
		}

		return m_consumables[nIndex].m_bActive;
	}
	
	public int GetConsumableQuantity(EConsumableType eConsumableType)
	{
		// Inside a tutorial the level's scripted quantity of that type is reported instead of the
		// owned stock, or 0 when the level lists none.
		if (GameManager.Get.CurrentLevelType == ELevelType.k_eTutorial)
		{
			if(m_levels == null || m_nCurrentLevel < 0 || m_nCurrentLevel >= m_levels.Length)
			{
				return 0;
			}
			
			foreach (ConsumableReward reward in m_levels[m_nCurrentLevel].m_levelConsumables)
			{
				if (eConsumableType == reward.m_eType)
				{
					return reward.m_nQuantity;
				}
			}
			
			return 0;
		}
		
		int nIndex = GetConsumableTypeIndex(eConsumableType);
		if(m_consumables == null || nIndex < 0 || nIndex >= m_consumables.Length)
		{
			return 0;
		}
		
		return m_consumables[nIndex].m_nQuantity;
	}
	
	public bool AddConsumables(EConsumableType eConsumableType, int nQuantity = 1)
	{
		int nIndex = GetConsumableTypeIndex(eConsumableType);
		// False with nothing changed when the type isn't configured.
		if(m_consumables == null || nIndex < 0 || nIndex >= m_consumables.Length)
		{
			return false;
		}

		m_consumables[nIndex].m_nQuantity += nQuantity;
		EncryptedPlayerPrefs.SetInt(m_consumables[nIndex].m_sName + k_sQuantityKey, m_consumables[nIndex].m_nQuantity);
		// The grant is appended to the reward record whatever its source, purchases and daily
		// rewards included.
		m_lastLevelCompleteRewards.m_consumables.Add(new ConsumableReward(eConsumableType, nQuantity));

		if (ConsumerableAdded != null)
		{
			ConsumerableAdded(eConsumableType);			
		}
		
		if (eConsumableType == EConsumableType.k_eSuperCop)
		{
			ZalnoviaAnalytics.LogCurrencyGiven("SuperCops", nQuantity,
				ZalnoviaAnalytics.EAnalyticsProvider.k_eAll);
		}
		else if (eConsumableType == EConsumableType.k_eInstaRam)
		{
			ZalnoviaAnalytics.LogCurrencyGiven("InstaRams", nQuantity,
				ZalnoviaAnalytics.EAnalyticsProvider.k_eAll);
		}

		return true;
	}

	public string GetConsumableTip()
	{
		return g_sConsumableTip;
	}
	
	//###########################################################################
	//	[SmashStore_Functionality] Start_Query
	//###########################################################################
	public void RequestProductList()
	{
		// Registers each product id with its default quantity, then asks the store for the list
		// and at once reapplies A/B overrides through ABTestDataReceived.
		ZalnoviaSingleton<ZalnoviaStore>.Get.AddProduct(k_sAllProductId, 1, false);
		ZalnoviaSingleton<ZalnoviaStore>.Get.AddProduct(k_sAllVehiclesProductId, 1, false);
		ZalnoviaSingleton<ZalnoviaStore>.Get.AddProduct(k_sDonutFinderId, 1, false);
		
		if(m_vehicleSkins != null)
		{
			for(int i = 0; i < m_vehicleSkins.Length; ++i)
			{
				// Skin product ids are the lowercased resource names, the form
				// GetVehicleSkinIndexFromResourceName matches against.
				ZalnoviaSingleton<ZalnoviaStore>.Get.AddProduct(m_vehicleSkins[i].m_sResourceName.ToLower(), 1, false);
			}
		}
		
		// Pack products registered with suffix 4 and default quantities 8 and 10.
		ZalnoviaSingleton<ZalnoviaStore>.Get.AddProduct(k_sInstaRamConsumablePackPrefix + "4", k_nInstaramPack4NumInstarams, false);
		ZalnoviaSingleton<ZalnoviaStore>.Get.AddProduct(k_sSuperCopConsumablePackPrefix + "4", k_nSupercopPack4NumInstarams, false);
		
		if(m_vehicles != null)
		{
			for(int i = 0; i < m_vehicles.Length; ++i)
			{
				// Only star, rental and purchase-only vehicles with a non-empty store id are
				// registered as products.
				if(m_vehicles[i].m_eUnlockType == GarageScreen.EUnlockType.k_eStar || 
					m_vehicles[i].m_eUnlockType == GarageScreen.EUnlockType.k_eRental ||
					m_vehicles[i].m_eUnlockType == GarageScreen.EUnlockType.k_ePurchaseOnly)
				{
					if(!string.IsNullOrEmpty(m_vehicles[i].m_sGameItemId))
					{
						ZalnoviaSingleton<ZalnoviaStore>.Get.AddProduct(m_vehicles[i].m_sGameItemId, 1, false);
					}
				}
			}
		}
		
		ZalnoviaSingleton<ZalnoviaStore>.Get.RequestProductList();
		
		ABTestDataReceived();
	}

	private void ProductSetup(string sProductIdentifier)
	{
		// Called per product by the store and again for every known product by ABTestDataReceived.
		Debug.Log("Setup Product: " + sProductIdentifier);
		ZalnoviaStore.Product oProduct = ZalnoviaSingleton<ZalnoviaStore>.Get.GetProduct(sProductIdentifier);
		if (oProduct != null)
		{
			if (oProduct.m_sDescription != null)
			{
				Debug.Log("Description for: " + sProductIdentifier + " = " + oProduct.m_sDescription);
				// A description such as Consumable 8 InstaRams splits into words; a first word of
				// consumable, in any case, marks the product consumable, and a numeric second word
				// sets its quantity, here 8.
				char[] seps = {' ', ',', '.', ':', '\t', '\n', '\r'};
				string[] split = oProduct.m_sDescription.Split(seps, System.StringSplitOptions.RemoveEmptyEntries);
				if (split.Length > 1 &&
					String.Compare(split[0].ToLower(), k_sGameItemTypeConsumableId.ToLower()) == 0)
				{
					oProduct.m_bIsConsumable = true;
					Debug.Log("Make Consumable: " + sProductIdentifier);
					int nQuantity = 1;
					if (int.TryParse(split[1], out nQuantity))
					{
						oProduct.m_nQuantity = nQuantity;
					}
				}
			}
			else
			{
				Debug.Log("No description for: " + sProductIdentifier);
			}
			
			// Allow Swrve to change this setting, but don't let UnityIAP change the setting from false to true.
			int nCurrentQuantity = oProduct.m_nQuantity;
			// An A/B value of 0 disables purchase; any other value keeps the store's own
			// availability. The default passed is the current availability as 0 or 1, so without
			// A/B data nothing changes.
			int nIsAvailable = oProduct.m_available == 0 ? 0 : 1;
			int nApiIsAvailable = ZalnoviaAnalytics.GetABTestAttributeInt(oProduct.m_sProductIdentifier + ".IsAvailable", nIsAvailable, ZalnoviaAnalytics.EAnalyticsProvider.k_eAll);
			oProduct.m_available = nApiIsAvailable == 0 ? ZalnoviaStore.Product.Availability.kPurchaseDisabled : oProduct.m_available;
			oProduct.m_nQuantity = ZalnoviaAnalytics.GetABTestAttributeInt(oProduct.m_sProductIdentifier + ".Quantity", oProduct.m_nQuantity, ZalnoviaAnalytics.EAnalyticsProvider.k_eAll);
			if (oProduct.m_nQuantity != nCurrentQuantity)
			{
				ZalnoviaCore.Log("Product:" + oProduct.m_sProductIdentifier + " quantity changed from " + nCurrentQuantity +
					" to " + oProduct.m_nQuantity + " by Swrve data.");
			}
			
			// Every product overwrites the symbol, so the last one processed sets it.
			m_currencySymbol = oProduct.m_sCurrencySymbol;
			
			Debug.Log("Product Setup Complete: " + sProductIdentifier);
		}
		else
		{
			Debug.Log("Product Setup Failed: " + sProductIdentifier);
		}
	}

	private void ABTestDataReceived()
	{
		// Reapplies ProductSetup to every known product, then raises StoreHasBeenSetup through
		// StoreSetup even when the list is null.
		Dictionary<string, ZalnoviaStore.Product> oProductList = ZalnoviaSingleton<ZalnoviaStore>.Get.GetProductList();
		if (oProductList != null)
		{
			foreach (KeyValuePair<string, ZalnoviaStore.Product> oPair in oProductList)
			{
				ProductSetup(oPair.Key);
			}
		}
		
		StoreSetup();
	}
	
	private void StoreSetup()
	{
		if (StoreHasBeenSetup != null)
		{
			StoreHasBeenSetup();
		}
	}
	//###########################################################################
	//	[SmashStore_Functionality] End_Query
	//###########################################################################
	//###########################################################################
	//	[SmashStore_Functionality] RestorePurchases
	//###########################################################################
	public void RestorePurchases()
	{
		ZalnoviaSingleton<ZalnoviaStore>.Get.RestorePurchases();
	}
	
	//###########################################################################
	//	[SmashStore_Functionality] StartPurchaseStoreProduct
	//###########################################################################
	public bool StartPurchaseStoreProduct(string sProductId)
	{
		bool bStartedPurchase = false;
		
		bStartedPurchase = ZalnoviaSingleton<ZalnoviaStore>.Get.StartPurchaseStoreProduct(sProductId);
		
		// Analytics are logged only when the store actually started the purchase.
		if (bStartedPurchase)
		{
			Dictionary<string, string> oAttributes = new Dictionary<string, string>();
			// The first-purchase event is sent once, guarded by a stored flag.
			if (EncryptedPlayerPrefs.GetInt(k_sFirstPurchaseMadeKey, 0) == 0 )
			{
				oAttributes.Add("Product", sProductId);
				oAttributes.Add("LastMission", m_nLastLevelPlayed.ToString());
				oAttributes.Add("CurrentMission", m_nCurrentLevel.ToString());
				oAttributes.Add("StarCount", (Get.CurrentPoints / 2).ToString());
				oAttributes.Add("Session", m_nSessionsPlayed.ToString());
				ZalnoviaAnalytics.Log(k_sFlurryEventFirstPurchase, oAttributes, ZalnoviaAnalytics.EAnalyticsProvider.k_eAll);
				EncryptedPlayerPrefs.SetInt(k_sFirstPurchaseMadeKey, 1);
			}
			oAttributes.Clear();
			oAttributes.Add("Product", sProductId);
			ZalnoviaAnalytics.Log(k_sFlurryEventPurchase, oAttributes, ZalnoviaAnalytics.EAnalyticsProvider.k_eAll);
		}
		
		return bStartedPurchase;
	}
	
	//###########################################################################
	//	[SmashStore_Functionality] CompletePurchaseStoreProduct
	//###########################################################################
	public void CompletePurchaseStoreProduct(string sProductId, bool bIsActualSale)
	{
		// Matches the id against the pack prefixes, the fixed unlock products, the skin prefix,
		// then the vehicle ids; permanent unlocks also store a flag that Start reapplies on later
		// launches.
		int nQuantity = 1;
		
		// Packs grant the quantity the store holds for the product, possibly replaced in
		// ProductSetup; a pack not marked consumable grants nothing.
		if(sProductId.StartsWith(k_sInstaRamConsumablePackPrefix))
		{
			if(IsProductAConsumable(sProductId, ref nQuantity))
			{
				AddConsumables(EConsumableType.k_eInstaRam, nQuantity);
			}
		}
		else if(sProductId.StartsWith(k_sSuperCopConsumablePackPrefix))
		{
			if(IsProductAConsumable(sProductId, ref nQuantity))
			{
				AddConsumables(EConsumableType.k_eSuperCop, nQuantity);
			}
		}
		else if(String.Compare(sProductId, k_sAllProductId) == 0)
		{
			UnlockEverything();
			EncryptedPlayerPrefs.SetInt(k_sUnlockAllKey, 1);
		}
		else if(String.Compare(sProductId, k_sAllVehiclesProductId) == 0)
		{
			UnlockAllVehicles();
			EncryptedPlayerPrefs.SetInt(k_sUnlockVehiclesKey, 1);
		}
		else if(String.Compare(sProductId, k_sDonutFinderId) == 0)
		{
			UnlockDonutFinder();
			EncryptedPlayerPrefs.SetInt(k_sDonutFinderKey, 1);
		}
		else if(sProductId.StartsWith(k_sSkinId))
		{
			int nSkinIndex =  GetVehicleSkinIndexFromResourceName(sProductId);
			if (nSkinIndex != -1)
			{
				UnlockVehicleSkin(nSkinIndex);
			}
		}
		else
		{
			// Rental vehicles are rented for the product's quantity, defaulting to 1; other
			// vehicles are unlocked outright.
			for(int i = 0; i < m_vehicles.Length; ++i)
			{
				if(String.Compare(sProductId, m_vehicles[i].m_sGameItemId) == 0)
				{
					if(m_vehicles[i].m_eUnlockType == GarageScreen.EUnlockType.k_eRental)
					{
						RentVehicle(m_vehicles[i], ZalnoviaSingleton<ZalnoviaStore>.Get.GetProductQuantity(sProductId, 1));
					}
					else
					{
						UnlockVehicle(i);
					}
				}
			}
		}

		// When bIsActualSale is false only the unlock above happens; actual sales are also logged
		// and counted.
		if (bIsActualSale)
		{
			ZalnoviaStore.Product oProduct = ZalnoviaSingleton<ZalnoviaStore>.Get.GetProduct(sProductId);
			if (oProduct != null)
			{
				Dictionary<string, string> oAttributes = new Dictionary<string, string>();
				oAttributes.Add("ProductID", sProductId);
				if (!string.IsNullOrEmpty(oProduct.m_sCurrencyCode))
				{
					oAttributes.Add("LocalCurrency", oProduct.m_sCurrencyCode);
				}
				oAttributes.Add("LocalPrice", oProduct.m_sPrice);
				oAttributes.Add("LastMission", m_nLastLevelPlayed.ToString());
				oAttributes.Add("CurrentMission", m_nCurrentLevel.ToString());
				oAttributes.Add("StarCount", (Get.CurrentPoints / 2).ToString());
				oAttributes.Add("Session", m_nSessionsPlayed.ToString());
				ZalnoviaAnalytics.Log(k_sFlurryEventPurchaseComplete, oAttributes, ZalnoviaAnalytics.EAnalyticsProvider.k_eAll);
				
				//Swrve Buy In Logging
				Dictionary<string, string> oUserUpdates = new Dictionary<string, string>();
				string sCurrency = "IAP";
				double fPrice = 0;
				if (!string.IsNullOrEmpty(oProduct.m_sPrice))
				{
					// A price that doesn't parse leaves 0.
					double.TryParse(oProduct.m_sPrice, out fPrice);
				}
				if (sProductId.StartsWith(k_sInstaRamConsumablePackPrefix))
				{
					sCurrency = "InstaRams";
					oUserUpdates.Add(sCurrency, GetConsumableQuantity(EConsumableType.k_eInstaRam).ToString());
				}
				else if (sProductId.StartsWith(k_sSuperCopConsumablePackPrefix))
				{
					sCurrency = "SuperCops";
					oUserUpdates.Add(sCurrency, GetConsumableQuantity(EConsumableType.k_eSuperCop).ToString());
				}
				Debug.Log("LogBuyIn: Currency: " + sCurrency + " - Quantity: " + oProduct.m_nQuantity.ToString() + " - Price: " + fPrice.ToString() + " - CurrencyCode: " + oProduct.m_sCurrencyCode + " - Provider: " + ZalnoviaAnalytics.EAnalyticsProvider.k_eSwrve.ToString());
				ZalnoviaAnalytics.LogBuyIn(string.Empty, sCurrency, oProduct.m_nQuantity, fPrice,
				   oProduct.m_sCurrencyCode, ZalnoviaAnalytics.EAnalyticsProvider.k_eSwrve);
				ZalnoviaAnalytics.LogPurchaseItem(sProductId, "IAP", 0, 1, ZalnoviaAnalytics.EAnalyticsProvider.k_eSwrve);
				
				if (oUserUpdates.Count > 0)
				{
					ZalnoviaAnalytics.LogUserUpdate(oUserUpdates, ZalnoviaAnalytics.EAnalyticsProvider.k_eSwrve);
				}
			}
			// The first-completed-purchase event is sent once, guarded by its own stored flag.
			if (EncryptedPlayerPrefs.GetInt(k_sFirstPurchaseCompleteMadeKey, 0) == 0 )
			{
				Dictionary<string, string> oAttributes = new Dictionary<string, string>();
				oAttributes.Add("Product", sProductId);
				oAttributes.Add("LastMission", m_nLastLevelPlayed.ToString());
				oAttributes.Add("CurrentMission", m_nCurrentLevel.ToString());
				oAttributes.Add("StarCount", (Get.CurrentPoints / 2).ToString());
				oAttributes.Add("Session", m_nSessionsPlayed.ToString());
				ZalnoviaAnalytics.Log(k_sFlurryEventFirstPurchaseComplete, oAttributes, ZalnoviaAnalytics.EAnalyticsProvider.k_eAll);
				EncryptedPlayerPrefs.SetInt(k_sFirstPurchaseCompleteMadeKey, 1);
			}
			// Goes through the property so the session and play of this purchase are recorded too.
			NumPurchases = NumPurchases + 1;
		}
	}

	private void CompletePurchaseRefundProduct(string sProductId)
	{
		
	}
	
	public string GetStoreProductPriceFull(string sProductId)
	{
		return ZalnoviaSingleton<ZalnoviaStore>.Get.GetProductFormattedPrice(sProductId, false, false);
	}

	public int GetProductQuantity(string sProductId, int nStartQuantity)
	{
		return ZalnoviaSingleton<ZalnoviaStore>.Get.GetProductQuantity(sProductId, nStartQuantity);
	}
	
	public bool SetProductQuantity(string sProductId, int nQuantity)
	{
		ZalnoviaStore.Product product = ZalnoviaSingleton<ZalnoviaStore>.Get.GetProduct(sProductId);
		if(product != null)
		{
			product.m_nQuantity = nQuantity;
			return true;
		}

		return false;
	}

	public bool IsProductInStore(string sProductId)
	{
		return ZalnoviaSingleton<ZalnoviaStore>.Get.IsProductAvailableInStore(sProductId);
	}
	
	public bool IsPurchaseAvailable(string sProductId)
	{
		// Only the donut finder, the two unlock-all products and skins are recognised; every other
		// id, packs and vehicles included, gives false.
		if(String.Compare(sProductId, k_sDonutFinderId) == 0)
		{
			return IsUnlockDonutFinderAvailable;
		}
		else if(String.Compare(sProductId, k_sAllProductId) == 0)
		{
			return IsUnlockAllAvailable;
		}
		else if(String.Compare(sProductId, k_sAllVehiclesProductId) == 0)
		{
			return IsUnlockAllVehiclesAvailable;
		}
		else if(sProductId.StartsWith(k_sSkinId))
		{
			int nSkinIndex =  GetVehicleSkinIndexFromResourceName(sProductId);
			if (nSkinIndex != -1)
			{
				return IsVehicleSkinLocked(nSkinIndex);
			}
		}

		return false;
	}
	
	public void ProvideReward(string sRewardId, string sProductId, int nQuantity)
	{
		// The product's consumables are granted only when the reward action itself ran: Facebook
		// and Twitter rewards run once each, the daily reward collects pending counts, and the
		// offer wall just opens.
		bool bRewarded = false;
		if(String.Compare(sRewardId, k_sFacebookLikeReward) == 0 && EncryptedPlayerPrefs.GetInt(k_sFacebookLikeKey, 0) == 0)
		{
			FacebookLiked();
			bRewarded = true;
		}
		else if(String.Compare(sRewardId, k_sTwitterFollowReward) == 0 && EncryptedPlayerPrefs.GetInt(k_sTwitterFollowKey, 0) == 0)
		{
			TwitterFollowed();
			bRewarded = true;
		}
		else if(String.Compare(sRewardId, k_sRewardKey) == 0)
		{
			RewardNotificationAndDailyReward();
			bRewarded = true;
		}
		else if(String.Compare(sRewardId, k_sOfferWallKey) == 0)
		{
			ZalnoviaAds.Get.LaunchOfferWall();
			bRewarded = true;
		}
		
		if(bRewarded)
		{
			if(String.Compare(sProductId, k_sSuperCopReward) == 0)
			{
				AddConsumables(EConsumableType.k_eSuperCop, nQuantity);
			}
			else if(String.Compare(sProductId, k_sInstaRamReward) == 0)
			{
				AddConsumables(EConsumableType.k_eInstaRam, nQuantity);
			}
		}
	}
	
	public bool IsRewardAvailable(string sRewardId)
	{
		if(String.Compare(sRewardId, k_sFacebookLikeReward) == 0)
		{
			return IsFacebookLikeRewardAvailable;
		}
		else if(String.Compare(sRewardId, k_sTwitterFollowReward) == 0)
		{
			return IsTwitterFollowRewardAvailable;
		}
		else if(String.Compare(sRewardId, k_sRewardKey) == 0)
		{
			return HasNotificationAndDailyReward();
		}
		else if(String.Compare(sRewardId, k_sOfferWallKey) == 0)
		{
			return ZalnoviaAds.Get.OfferWallAvailable();
		}
		return false;
	}

	public static string ConsumableToString(EConsumableType eType)
	{
		// Drops the k_e prefix, so k_eInstaRam gives InstaRam.
		return eType.ToString().Substring(3);
	}

	public static EConsumableType StringToConsumable(string sType)
	{
		// Adds the k_e prefix when missing and parses ignoring case, so supercop and k_eSuperCop
		// both give k_eSuperCop; an unknown name logs an error and returns k_eNone.
		if (string.IsNullOrEmpty(sType))
		{
			return EConsumableType.k_eNone;
		}
		
		if (!sType.StartsWith("k_e"))
		{
			sType = "k_e" + sType;
		}
		
		EConsumableType eEType = EConsumableType.k_eNone;
		try
		{
			eEType = (EConsumableType)Enum.Parse( typeof(EConsumableType), sType, true );
		}
		catch (ArgumentException)
		{
			Debug.LogError("Failed to convert enum");
		}
		return eEType;
	}
	#endregion Store_Fuctionality
	#region Skin_Functionality
	public int CurrentSkin
	{
		get
		{
			return m_nCurrentSkin;
		}

		set
		{
			// -1 means no skin; each change is written to storage.
			m_nCurrentSkin = value;
			EncryptedPlayerPrefs.SetInt(k_sCurrentSkinKey, m_nCurrentSkin);
		}
	}

	public void SetupVehicleSkinList(VehicleSkinDef[] vehicleSkinList)
	{
		// Keeps the first non-empty list and restores each skin's lock state from its name plus
		// _Unlocked, with the serialized state as default.
		if(m_vehicleSkins != null || vehicleSkinList.Length == 0)
		{
			return;
		}
		
		m_vehicleSkins = vehicleSkinList;
		for (int i = 0; i < m_vehicleSkins.Length; i++)
		{
			m_vehicleSkins[i].m_bIsLocked = EncryptedPlayerPrefs.GetInt(m_vehicleSkins[i].m_sName + k_sUnlockedKey,
				m_vehicleSkins[i].m_bIsLocked ? 0 : 1) == 0;
		}
	}

	public VehicleSkinDef[] GetVehicleSkinList()
	{
		return m_vehicleSkins;
	}
	
	public string GetVehicleSkinName(int nVehicleSkinIndex)
	{
		if(m_vehicleSkins == null || nVehicleSkinIndex < 0 || nVehicleSkinIndex >= m_vehicleSkins.Length)
		{
			return null;
		}
		
		return m_vehicleSkins[nVehicleSkinIndex].m_sName;
	}
	
	public string GetVehicleSkinResourceName(int nVehicleSkinIndex)
	{
		if(m_vehicleSkins == null || nVehicleSkinIndex < 0 || nVehicleSkinIndex >= m_vehicleSkins.Length)
		{
			return null;
		}
		
		// Returns the m_sRefName field.
		return m_vehicleSkins[nVehicleSkinIndex].m_sRefName;
	}
	
	public bool IsVehicleSkinLocked(int nVehicleSkinIndex)
	{
		if(m_vehicleSkins == null || nVehicleSkinIndex < 0 || nVehicleSkinIndex >= m_vehicleSkins.Length)
		{
			return true;
		}
		
		return m_vehicleSkins[nVehicleSkinIndex].m_bIsLocked;
	}
	
	public bool UnlockVehicleSkin(int nVehicleSkinIndex)
	{
		if(m_vehicleSkins == null || nVehicleSkinIndex < 0 || nVehicleSkinIndex >= m_vehicleSkins.Length)
		{
			return false;
		}

		// Returns true only on a real change, which is stored as 1 under the skin's name key.
		if(!m_vehicleSkins[nVehicleSkinIndex].m_bIsLocked)
		{
			return false;
		}
		
		m_vehicleSkins[nVehicleSkinIndex].m_bIsLocked = false;
		EncryptedPlayerPrefs.SetInt(m_vehicleSkins[nVehicleSkinIndex].m_sName + k_sUnlockedKey, 1);
		
		return true;
	}
	
	public bool LockVehicleSkin(int nVehicleSkinIndex)
	{
		if(m_vehicleSkins == null || nVehicleSkinIndex < 0 || nVehicleSkinIndex >= m_vehicleSkins.Length)
		{
			return false;
		}
		
		// Returns true only on a real change, which is stored as 0 under the skin's name key.
		if(m_vehicleSkins[nVehicleSkinIndex].m_bIsLocked)
		{
			return false;
		}
		
		m_vehicleSkins[nVehicleSkinIndex].m_bIsLocked = true;
		EncryptedPlayerPrefs.SetInt(m_vehicleSkins[nVehicleSkinIndex].m_sName + k_sUnlockedKey, 0);
		
		return true;
	}
	
	public bool LockVehicleSkins()
	{
		if(m_vehicleSkins == null)
		{
			return false;
		}
		
		for(int i = 0; i < m_vehicleSkins.Length; ++i)
		{
			if(!LockVehicleSkin(i))
			{
				return false;
			}
		}
		
		return true;
	}
	
	public int GetVehicleSkinIndexFromResourceName(string sResourceName)
	{
		// Case-insensitive match against resource names; -1 when no skin matches or none are set
		// up.
		if (m_vehicleSkins != null)
		{
			for (int i = 0; i < m_vehicleSkins.Length; ++i)
			{
				if (string.Compare(sResourceName.ToLower(), m_vehicleSkins[i].m_sResourceName.ToLower()) == 0)
				{
					return i;
				}
			}
		}
		return -1;
	}
	#endregion Skin_Functionality
}
