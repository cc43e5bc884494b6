// The scenes the game loads by name, built in code with only the objects and inspector values its scripts look up.
using System.IO;
using UnityEngine;

/// <summary>
/// Builds the game's scenes in code, in place of scene files, with only the objects and inspector
/// values the game's scripts look up. Start resets the engine, applies the screen, folders and
/// device settings, then registers a builder for each scene name and loads the boot scene.
/// BuildFrontEnd, BuildLoadingScreen and BuildLevel each create their objects inactive, fill in
/// inspector fields through the small Image, Text and Tex helpers, and then activate them. The
/// static arrays of level and car data are read index by index in Levels and Cars, and
/// g_levelExtras lets a caller add to each level scene before it wakes.
/// </summary>
public static class Scenes
{
	public const string k_sBootScene = "Boot";
	public const string k_sFrontEndScene = "FrontEnd";
	// As an install from the store leaves it: main.<version>.<package>.obb in the expansion folder.
	public const string k_sMainObbFile = "main.1.com.example.carchase.obb";
	// The size suffixes of GameManager's FrontEnd_, LoadingScreen_ and Level_ scene names.
	public static readonly string[] k_asSizes = { "Small", "Medium", "Large", "XLarge", "3GS", "iPhone", "iPad", "iPad3" };

	/// <summary>
	/// Levels reads this array, k_asLevelScenes and k_aeLevelTypes by the same index up to the
	/// length of k_asLevelScenes, so all three must stay the same length and in the same order.
	/// </summary>
	public static readonly string[] k_asLevelNames = { "Bank Job", "Getaway", "Convoy" };
	public static readonly string[] k_asLevelScenes = { "Mission01Pursuit", "Mission02Escape", "Mission03Escort" };
	public static readonly GameManager.ELevelType[] k_aeLevelTypes = { GameManager.ELevelType.k_ePursuit, GameManager.ELevelType.k_eEscape, GameManager.ELevelType.k_eEscort };
	/// <summary>
	/// An index into the level arrays, not a count: with 2, the third level is the only locked one,
	/// and it needs k_nLockedLevelPoints (5) to unlock.
	/// </summary>
	public const int k_nLockedLevel = 2;
	public const int k_nLockedLevelPoints = 5;

	/// <summary>
	/// Cars reads k_asCarPrefabs by the index of each name here, so the two arrays must match in
	/// length and order.
	/// </summary>
	public static readonly string[] k_asCarNames = { "Cruiser", "Interceptor", "Enforcer" };
	public static readonly string[] k_asCarPrefabs = { "CarCruiser", "CarInterceptor", "CarEnforcer" };
	/// <summary>
	/// Every car after the first starts locked and needs this many points; the car at k_nCarForSale
	/// also starts locked but unlocks only by purchase.
	/// </summary>
	public const int k_nLockedCarPoints = 10;
	// The car only a purchase unlocks, with a Buy button in the garage.
	public const int k_nCarForSale = 2;
	public const string k_sSkinName = "Stripes";
	/// <summary>
	/// A format string: filling {0} with 1 gives the texture name registered in RegisterAll, which
	/// the splash screen also receives as its animation name with a count of 1.
	/// </summary>
	public const string k_sSplashFrame = "SplashFrame{0}";
	public const string k_sInstaRamParticles = "InstaRamParticles";
	public const string k_sSkidSmoke = "SkidSmoke";

	/// <summary>
	/// Level positions in world units. Every car spawns at y 0.25, just above the ground's top
	/// surface at y 0. The felon starts 25 units ahead of the player along z, and the escape
	/// checkpoint sits 100 units ahead.
	/// </summary>
	public static readonly Vector3 k_vPlayerStart = new Vector3(0.0f, 0.25f, 0.0f);
	public static readonly Vector3 k_vFelonStart = new Vector3(0.0f, 0.25f, 25.0f);
	public static readonly Vector3 k_vCheckpoint = new Vector3(0.0f, 0.25f, 100.0f);

	// A fresh start: the screen, the save folder, the expansion folder (empty means no external storage), a
	// development build or not, the device's network, the scene builders, then the boot scene.
	public static void Start(string sSaveDir, string sObbDir, int nWidth = 1280, int nHeight = 720, bool bDebugBuild = false, bool bInternet = false)
	{
		// The reset comes first so that nothing a previous run registered or set survives, and
		// g_levelExtras is cleared for the same reason.
		Engine.Reset();
		g_levelExtras = null;
		Engine.SetScreen(nWidth, nHeight);
		Engine.SetPersistentDataPath(sSaveDir);
		Engine.SetDebugBuild(bDebugBuild);
		Engine.SetInternetReachable(bInternet);
		GooglePlayDownloader.g_sExpansionFilePath = sObbDir;
		// Registration comes before the load, because the boot scene's name is paired with
		// BuildBoot only inside RegisterAll.
		RegisterAll();
		Engine.LoadScene(k_sBootScene);
	}

	// The expansion folder as an install from the store leaves it, with the main expansion file.
	public static void MakeObb(string sObbDir)
	{
		// CreateDirectory does nothing if the folder already exists. The one-byte file is written
		// only when it is missing, so an existing file is left untouched.
		Directory.CreateDirectory(sObbDir);
		string sFile = Path.Combine(sObbDir, k_sMainObbFile);
		if (!File.Exists(sFile))
		{
			File.WriteAllBytes(sFile, new byte[1]);
		}
	}

	public static void RegisterAll()
	{
		Engine.RegisterScene(k_sBootScene, BuildBoot);
		Engine.RegisterScene(k_sFrontEndScene, BuildFrontEnd);
		foreach (string sSize in k_asSizes)
		{
			// For each of the eight sizes, the FrontEnd_ and Level_ names get empty builders, so
			// loading them adds nothing. Only LoadingScreen_ names build objects.
			Engine.RegisterScene("FrontEnd_" + sSize, () => { });
			Engine.RegisterScene("Level_" + sSize, () => { });
			Engine.RegisterScene("LoadingScreen_" + sSize, BuildLoadingScreen);
		}
		// Scene names registered nowhere here, such as the mission names in k_asLevelScenes, are
		// left to BuildLevel, which receives the scene's name.
		Engine.SetDefaultScene(BuildLevel);
		Engine.RegisterResource(string.Format(k_sSplashFrame, 1), new Texture2D(64, 64) { name = string.Format(k_sSplashFrame, 1) });
	}

	// The boot screen with its loading and downloading icons (its text is laid out beside them).
	public static void BuildBoot()
	{
		GoogleDownloadObb boot = new GameObject("GoogleDownloadObb").AddComponent<GoogleDownloadObb>();
		boot.m_loadingTextures = new Texture2D[] { Resources.Load("GuiIconLoading", typeof(Texture2D)) as Texture2D };
		boot.m_downloadingTextures = new Texture2D[] { Resources.Load("GuiIconDownloading", typeof(Texture2D)) as Texture2D };
	}

	// ---- front end ----

	public static void BuildFrontEnd()
	{
		// Unity runs Awake when an inactive object is activated, so adding the components to an
		// inactive object lets every field below be set before any of them wakes.
		GameObject go = new GameObject("FrontEnd");
		go.SetActive(false);
		GUIManager guiManager = go.AddComponent<GUIManager>();
		SplashScreen splash = go.AddComponent<SplashScreen>();
		MainMenuScreen mainMenu = go.AddComponent<MainMenuScreen>();
		GarageScreen garage = go.AddComponent<GarageScreen>();
		StoreScreen store = go.AddComponent<StoreScreen>();
		OptionsMenuScreen options = go.AddComponent<OptionsMenuScreen>();
		FrontEnd frontEnd = go.AddComponent<FrontEnd>();
		// The screen's aspect ratio lets an image of full width fill the screen: at 1280x720 the
		// aspect is about 1.78, so a width fraction of 1.0 gives 1280 pixels and a height of 1280
		// / 1.78 = 720.
		float fScreenAspect = (float)Screen.width / Screen.height;

		// Width 0.4 of the parent with aspect 4: on a 1280-wide screen this is 512 by 128 pixels,
		// starting at x 384.
		guiManager.m_logoHeat = Image(0.3f, 0.05f, 0.4f, 4.0f, "GuiLogo");

		splash.m_background = Image(0.0f, 0.0f, 1.0f, fScreenAspect);
		splash.m_sPreAnimationName = k_sSplashFrame;
		splash.m_nAnimationCount = 1;
		splash.m_nextPlayScreen = mainMenu;
		splash.m_playButtonPos = new Vector2(0.4f, 0.55f);
		splash.m_playButtonSize = new Vector2(0.2f, 0.2f);
		splash.m_playButtonGlowTexture = Tex("GuiBtnBigStartGlow");
		splash.m_leaderboardIcon = Image(0.02f, 0.8f, 0.08f, 1.0f, "GuiBtnLeaderboards");
		splash.m_GooglePlusSignInIcon = Image(0.9f, 0.8f, 0.08f, 1.0f, "GuiBtnGPlusSignIn");
		splash.m_GooglePlusSignOutIcon = Image(0.9f, 0.8f, 0.08f, 1.0f, "GuiBtnGPlusSignOut");

		mainMenu.m_levelList = Levels();
		mainMenu.m_carouselItemBackground = Tex("GuiPanelMission");
		mainMenu.m_carouselItemSelectIcon = Tex("GuiDotOn");
		mainMenu.m_carouselItemNonSelectIcon = Tex("GuiDotOff");
		mainMenu.m_missionNumber = Image(0.05f, 0.05f, 0.1f, 1.0f);
		mainMenu.m_missionName = Image(0.0f, 0.05f, 0.7f, 7.0f);
		mainMenu.m_missionDescription = Image(0.05f, 0.4f, 0.9f, 6.0f);
		mainMenu.m_ratingStar = Image(0.1f, 0.75f, 0.1f, 1.0f, "GuiIconStar");
		mainMenu.m_lock = Image(0.4f, 0.3f, 0.2f, 1.0f, "GuiIconLock");
		mainMenu.m_unlockText = Image(0.05f, 0.75f, 0.9f, 9.0f);
		mainMenu.m_unlockTutorialText = Image(0.05f, 0.75f, 0.9f, 9.0f);

		garage.m_carDescriptionList = Cars();
		// The resource name is built from the skin name in lower case: "heatskin" + "stripes".
		garage.m_vehicleSkinList = new GameManager.VehicleSkinDef[] { new GameManager.VehicleSkinDef { m_sName = k_sSkinName, m_sResourceName = "heatskin" + k_sSkinName.ToLower(), m_sRefName = k_sSkinName, m_bIsLocked = true } };
		// Five meters, each with its own numbered texture, GuiStatMeter1 through GuiStatMeter5,
		// plus a shared SuperCop texture.
		garage.m_statList = new GarageScreen.StatMeter[5];
		for (int i = 0; i < garage.m_statList.Length; ++i)
		{
			garage.m_statList[i] = new GarageScreen.StatMeter { m_texture = Tex("GuiStatMeter" + (i + 1)), m_superCopTexture = Tex("GuiStatMeterSuperCop") };
		}
		garage.m_vehicleLockedTitleBackgrnd = Tex("GuiTitleLocked");
		garage.m_BuyNowUnselectedButtonBackgrnd = Tex("GuiBtnBuyNow");
		garage.m_vehicleUnlockedTitleBackgrnd = Tex("GuiTitleUnlocked");
		garage.m_vehicleSelectedTitleBackgrnd = Tex("GuiTitleSelected");
		garage.m_garageBottomBar = Image(0.0f, 0.8f, 1.0f, 10.0f, "GuiGarageBottomBar");
		garage.m_padlock = Image(0.4f, 0.3f, 0.2f, 1.0f, "GuiIconLock");
		garage.m_skinLayout = Image(0.0f, 0.2f, 1.0f, 2.0f);
		garage.m_unlockText = Image(0.05f, 0.85f, 0.9f, 9.0f);
		garage.m_BoughtButton = Image(0.55f, 0.85f, 0.4f, 4.0f, "GuiBtnBought");
		// This array and m_skinButtonsDisabled are parallel: index 0 is the default skin and index
		// 1 is the Stripes skin.
		garage.m_skinButtons = new GUIManager.GUIImage[] { Image(0.05f, 0.65f, 0.1f, 1.0f, "GuiBtnSkinDefault"), Image(0.2f, 0.65f, 0.1f, 1.0f, "GuiBtnSkin" + k_sSkinName) };
		garage.m_skinButtonsDisabled = new Texture[] { Tex("GuiBtnSkinDefaultOff"), Tex("GuiBtnSkin" + k_sSkinName + "Off") };

		store.m_carouselItemBackground = Tex("GuiPanelStore");
		// The daily and notification rewards are collected through the Reward item.
		StoreScreen.StoreGroupDescript reward = StoreGroup(GameManager.k_sRewardKey, GameManager.k_sRewardKey);
		reward.m_eProductType = StoreScreen.EProductType.NonReplenishable;
		// StoreGroup always builds exactly one item, so index 0 exists here.
		reward.m_purchasableItemDescriptionList[0].m_transactionType = StoreScreen.StoreTransactionType.k_eReward;
		reward.m_purchasableItemDescriptionList[0].m_sRewardId = GameManager.k_sRewardKey;
		// Three groups in this order: SuperCop, InstaRam, then the Reward group.
		store.m_storeGroupDescriptionList = new StoreScreen.StoreGroupDescript[] { StoreGroup("SuperCop", "heatsupercop_pack1"), StoreGroup("InstaRam", "heatinstaram_pack1"), reward };

		options.m_about = new string[] { "Version " };
		options.m_resetButton = Image(0.3f, 0.75f, 0.4f, 4.0f, "GuiBtnReset");

		frontEnd.m_initialScreen = splash;
		frontEnd.m_returnScreen = mainMenu;
		frontEnd.m_lockedReactionPanel = Image(0.2f, 0.15f, 0.6f, 1.6f, "GuiPanelLocked");
		frontEnd.m_lockedReactionBackButton = Image(0.45f, 0.75f, 0.1f, 1.0f, "GuiBtnBack");
		// Each body text carries a {0} placeholder for the number of stars still needed.
		frontEnd.m_lockedPanels = new FrontEnd.LockedReactionPanelLayout[] { LockedPanel(FrontEnd.ELockedReactionPanelType.k_eLevel, "MISSION LOCKED", "Earn {0} more stars to unlock it"), LockedPanel(FrontEnd.ELockedReactionPanelType.k_eVehicle, "CAR LOCKED", "Earn {0} more stars to unlock this car") };
		// Rookie is held from 0 points and Sergeant from 5.
		frontEnd.m_rankList = new GameManager.RankDef[] { Rank("Rookie", 0), Rank("Sergeant", 5) };
		frontEnd.m_consumableList = new GameManager.ConsumableDef[] { Consumable("SuperCop", GameManager.EConsumableType.k_eSuperCop, 1), Consumable("Stunner", GameManager.EConsumableType.k_eStunner, 0), Consumable("InstaRam", GameManager.EConsumableType.k_eInstaRam, 1) };
		frontEnd.m_dailyReward = new GameManager.ConsumableReward[] { new GameManager.ConsumableReward(GameManager.EConsumableType.k_eSuperCop, 1) };
		// 24 * 60 * 60 = 86400 seconds, which is one day.
		frontEnd.m_notificationList = new GameManager.Notification[] { new GameManager.Notification { m_nTimeInSeconds = 24 * 60 * 60, m_eRewards = new GameManager.ConsumableReward[] { new GameManager.ConsumableReward(GameManager.EConsumableType.k_eInstaRam, 1) } } };
		frontEnd.m_rewardInterstitial = Image(0.2f, 0.15f, 0.6f, 2.0f, "GuiRewardInterstitial");
		frontEnd.m_topBar = Image(0.0f, 0.0f, 1.0f, 10.0f, "GuiTopBar");
		frontEnd.m_bottomBar = Image(0.0f, 0.0f, 1.0f, 10.0f, "GuiBottomBar");
		frontEnd.m_ratingStar = Image(0.02f, 0.3f, 0.05f, 1.0f, "GuiIconStar");
		frontEnd.m_ratingText = Image(0.08f, 0.3f, 0.15f, 4.0f);
		frontEnd.m_rankBadge = Image(0.25f, 0.3f, 0.05f, 1.0f);
		frontEnd.m_rankText = Image(0.31f, 0.3f, 0.2f, 5.0f);
		// These helpers fill in the button objects the FrontEnd already holds rather than
		// replacing them.
		PushButton(frontEnd.m_superCopPushButton, 0.75f, "HudSuperCopPlate");
		PushButton(frontEnd.m_instaRamButton, 0.87f, "HudInstaramCounter");
		// The four bottom buttons start at x 0.05, 0.25, 0.45 and 0.65, each with a glow 0.15
		// wide, which leaves a gap of 0.05 between them.
		BottomButton(frontEnd.m_missionScreenButton, 0.05f, "Missions", mainMenu);
		BottomButton(frontEnd.m_garageScreenButton, 0.25f, "Garage", garage);
		BottomButton(frontEnd.m_cartScreenButton, 0.45f, "Store", store);
		BottomButton(frontEnd.m_optionsButton, 0.65f, "Options", options);

		// Activating the object here wakes all the components at once, with every field above
		// already set.
		go.SetActive(true);
	}

	public static GameManager.LevelDef[] Levels()
	{
		GameManager.LevelDef[] levels = new GameManager.LevelDef[k_asLevelScenes.Length];
		for (int i = 0; i < levels.Length; ++i)
		{
			levels[i] = new GameManager.LevelDef
			{
				m_sName = k_asLevelNames[i],
				m_eType = k_aeLevelTypes[i],
				m_sDescription = k_aeLevelTypes[i].ToString().Substring(3) + " mission",
				m_sHeadline = "Police in " + k_asLevelNames[i].ToLower(),
				m_sLocation = "Downtown",
				m_sSceneName = k_asLevelScenes[i],
				m_bIsLocked = i == k_nLockedLevel,
				m_nPointsToUnlock = i == k_nLockedLevel ? k_nLockedLevelPoints : 0,
				m_fTeamTargetTime = 120.0f,
				m_sRecommendedVehicles = new string[0],
				m_levelConsumables = new GameManager.ConsumableReward[0],
				m_premiumConsumables = new GameManager.ConsumableReward[0],
				m_completionRewards = new GameManager.ConsumableReward[0],
				m_completionRewardPerStar = new GameManager.ConsumableReward(GameManager.EConsumableType.k_eNone, 0)
			};
		}
		return levels;
	}

	public static GarageScreen.CarDescript[] Cars()
	{
		GarageScreen.CarDescript[] cars = new GarageScreen.CarDescript[k_asCarNames.Length];
		for (int i = 0; i < cars.Length; ++i)
		{
			string sName = k_asCarNames[i];
			cars[i] = new GarageScreen.CarDescript
			{
				m_sName = sName,
				m_sModelResourceName = sName,
				m_sPrefabResourceName = k_asCarPrefabs[i],
				m_sStoreId = sName.ToLower(),
				m_sGoogleStoreId = sName.ToLower(),
				m_isLocked = i > 0,
				m_unlockType = i == k_nCarForSale ? GarageScreen.EUnlockType.k_ePurchaseOnly : GarageScreen.EUnlockType.k_eStar,
				m_bCanBuy = i == k_nCarForSale,
				m_nPointsToUnlock = i > 0 ? k_nLockedCarPoints : 0,
				m_nSpeed = 2 + i,
				m_nHealth = 3,
				m_nAttack = 2 + i,
				m_garageIcon = Tex("GuiIcon" + sName),
				m_garageIconSkins = new Texture[] { Tex("GuiIcon" + sName + k_sSkinName) },
				m_garageBackground = Tex("GuiGarage" + sName),
				m_skins = new Texture[] { Tex("GuiSkin" + sName + k_sSkinName) },
				m_lockedSkin = Tex("GuiSkin" + sName + "Locked")
			};
		}
		return cars;
	}

	// ---- loading screen ----

	public static void BuildLoadingScreen()
	{
		GameObject go = new GameObject("LoadingScreen");
		go.SetActive(false);
		LoadingScreen loading = go.AddComponent<LoadingScreen>();
		loading.m_loadGUISkin = new GUISkin();
		loading.m_textureSolid = Tex("GuiPanelSolid");
		// Both panel rects are fractions of the screen: the briefing panel covers y 0.1 to 0.5 and
		// the tips panel covers y 0.6 to 0.9.
		loading.m_rectBriefingPanel = new Rect(0.1f, 0.1f, 0.8f, 0.4f);
		loading.m_rectTipsPanel = new Rect(0.1f, 0.6f, 0.8f, 0.3f);
		go.SetActive(true);
	}

	// ---- level ----

	// What a test's job adds to the level scene: called with the LevelManager object before it wakes (cleared by Start).
	public static System.Action<GameObject> g_levelExtras;

	// Any level scene: the ground, the player's place (LevelManager swaps the car prefab in), a felon on a loop, the
	// camera and the LevelManager object with the mode of the current level's type.
	public static void BuildLevel(string sSceneName)
	{
		GameManager.ELevelType eType = GameManager.Get.CurrentLevelType;
		// A prefab is generated and registered only when no resource of that name loads, so later
		// builds of the same car reuse the first one.
		string sPrefab = GameManager.Get.GetVehiclePrefabResourceName(GameManager.Get.CurrentVehicle);
		if (sPrefab != null && Resources.Load(sPrefab, typeof(GameObject)) == null)
		{
			Engine.RegisterResource(sPrefab, MakePlayerCarPrefab(sPrefab));
		}

		MakeGround();
		GameObject goPlayer = new GameObject("Player");
		goPlayer.transform.position = k_vPlayerStart;
		// The felon's route is a loop: it heads to (0, 60), then runs around a 120-unit square
		// centred on the origin, corners at x and z of plus or minus 60.
		PointPath route = MakeRoute(new Vector3(0.0f, 0.25f, 60.0f), new Vector3(60.0f, 0.25f, 60.0f), new Vector3(60.0f, 0.25f, -60.0f), new Vector3(-60.0f, 0.25f, -60.0f), new Vector3(-60.0f, 0.25f, 60.0f));
		GameObject goFelon = MakeFelonCar(k_vFelonStart, route);

		GameObject go = new GameObject("LevelManager");
		go.SetActive(false);
		// The camera's parent object sits 40 units above and 20 units behind the player's start,
		// turned to face it. The camera below copies that pose through a zero local position and
		// an identity rotation.
		go.transform.position = k_vPlayerStart + new Vector3(0.0f, 40.0f, -20.0f);
		go.transform.LookAt(k_vPlayerStart);
		GameObject goCamera = new GameObject("MainCamera");
		goCamera.tag = "MainCamera";
		goCamera.AddComponent<Camera>();
		goCamera.transform.parent = go.transform;
		goCamera.transform.localPosition = Vector3.zero;
		goCamera.transform.localRotation = Quaternion.identity;

		UIToolkit toolkit = go.AddComponent<UIToolkit>();
		go.AddComponent<GUIManager>();
		go.AddComponent<IngameHUD>().m_mainToolKit = toolkit;
		go.AddComponent<LevelManager>();
		go.AddComponent<CameraScript>().m_tTarget = goPlayer.transform;
		// The PauseMenu is looked up, not added, on this object.
		PauseMenu pause = go.GetComponent<PauseMenu>();
		// A single 224x64 texture is shared by all four navigation button fields.
		pause.m_textureLeftNavButton = pause.m_textureCentreNavButton = pause.m_textureRightNavButton = pause.m_textureRightLockedNavButton = new Texture2D(224, 64) { name = "GuiBtnNav" };
		PushButton(pause.m_superCopPushButton, 0.35f, "HudSuperCopPlate", 0.5f);
		PushButton(pause.m_instaRamPushButton, 0.55f, "HudInstaramCounter", 0.5f);
		// Escape levels get one checkpoint at k_vCheckpoint, Escort levels escort the felon, and
		// any other type, Pursuit included, chases the felon.
		switch (eType)
		{
		case GameManager.ELevelType.k_eEscape:
			GameObject goCheckpoint = new GameObject("Checkpoint");
			goCheckpoint.transform.position = k_vCheckpoint;
			EscapeMode escape = go.AddComponent<EscapeMode>();
			escape.m_oCheckpoints = new GameObject[] { goCheckpoint };
			escape.m_bCheckpointsMustDie = false;
			break;
		case GameManager.ELevelType.k_eEscort:
			go.AddComponent<EscortMode>().m_oTargets = new GameObject[] { goFelon };
			break;
		default:
			go.AddComponent<ChaseMode>().m_oTargets = new GameObject[] { goFelon };
			break;
		}
		// Called while the object is still inactive, so anything it adds or sets is in place
		// before the components wake.
		if (g_levelExtras != null)
		{
			g_levelExtras(go);
		}
		// Activating the object wakes every component added above, with the mode and any extras
		// already attached.
		go.SetActive(true);
	}

	public static GameObject MakeGround()
	{
		GameObject go = new GameObject("Ground");
		// A 400-by-400 box 1 unit thick, centred at y -0.5, so its top surface lies at y 0.
		go.transform.position = new Vector3(0.0f, -0.5f, 0.0f);
		go.AddComponent<BoxCollider>().size = new Vector3(400.0f, 1.0f, 400.0f);
		return go;
	}

	// A looping route of world points.
	public static PointPath MakeRoute(params Vector3[] avPoints)
	{
		PointPath path = new GameObject("Route").AddComponent<PointPath>();
		path.m_vPathPoints = avPoints;
		// With repetition on, the path loops back to its first point after its last.
		path.m_bRepeatingPath = true;
		return path;
	}

	public static GameObject MakeFelonCar(Vector3 vPosition, PointPath route)
	{
		GameObject go = MakeCar("Felon", vPosition);
		go.AddComponent<NavigateAI>();
		FollowRouteAI follow = go.AddComponent<FollowRouteAI>();
		follow.m_path = route != null ? route : go.GetComponent<PointPath>();
		if (route == null)
		{
			follow.m_path.m_vPathPoints = new Vector3[] { vPosition + Vector3.forward * 30.0f, vPosition + Vector3.forward * 60.0f };
		}
		// MakeCar returns the car inactive, so the felon is activated here once its AI components
		// are added.
		go.SetActive(true);
		return go;
	}

	// A prefab template (inactive) of the player's car with its controls, sound, effects and health bar.
	public static GameObject MakePlayerCarPrefab(string sName = null)
	{
		// With no name, the car takes the first car prefab's name. Unlike MakeFelonCar, this never
		// activates the car, so it stays an inactive template.
		GameObject go = MakeCar(sName ?? k_asCarPrefabs[0], Vector3.zero);
		go.AddComponent<CarSound>();
		CarVFX vfx = go.AddComponent<CarVFX>();
		go.AddComponent<HealthBar>();
		go.AddComponent<ControlManager>();
		TouchDPadControl dpad = go.AddComponent<TouchDPadControl>();
		go.AddComponent<TouchSliderBarControl>();
		go.AddComponent<TouchDrawControl>();
		go.AddComponent<TouchRamControl>();

		dpad.m_dPadUpTexture = Tex("HudDPadUp");
		dpad.m_dPadDownTexture = Tex("HudDPadDown");
		dpad.m_dPadLeftTexture = Tex("HudDPadLeft");
		dpad.m_dPadRightTexture = Tex("HudDPadRight");
		vfx.m_instaRam.m_bUse = true;
		vfx.m_instaRam.m_oPrefab = EffectPrefab<ParticleSystem>(k_sInstaRamParticles);
		vfx.m_skidSmoke.m_bUse = true;
		vfx.m_skidSmoke.m_oPrefab = EffectPrefab<ParticleEmitter>(k_sSkidSmoke);
		return go;
	}

	// A particle effect's prefab, registered once.
	private static GameObject EffectPrefab<T>(string sName) where T : Component
	{
		// A name that already loads is reused. Otherwise an inactive object holding a T component
		// is made and registered under that name.
		GameObject go = Resources.Load(sName, typeof(GameObject)) as GameObject;
		if (go == null)
		{
			go = new GameObject(sName);
			go.SetActive(false);
			go.AddComponent<T>();
			Engine.RegisterResource(sName, go);
		}
		return go;
	}

	// Inactive: a body with four wheels (each with its tyre graphic).
	private static GameObject MakeCar(string sName, Vector3 vPosition)
	{
		GameObject go = new GameObject(sName);
		go.SetActive(false);
		go.transform.position = vPosition;
		go.AddComponent<Rigidbody>();
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = new Vector3(0.0f, 0.75f, 0.0f);
		// The box is centred 0.75 up and 1.5 tall, so its bottom sits at the car's origin. It is 2
		// units wide and 4 long, with wheels at x plus or minus 0.9 and z plus or minus 1.3.
		box.size = new Vector3(2.0f, 1.5f, 4.0f);
		CarPhysics car = go.AddComponent<CarPhysics>();
		car.m_tFrontWheels = new Transform[] { Wheel(go, "WheelFL", -0.9f, 1.3f), Wheel(go, "WheelFR", 0.9f, 1.3f) };
		car.m_tRearWheels = new Transform[] { Wheel(go, "WheelRL", -0.9f, -1.3f), Wheel(go, "WheelRR", 0.9f, -1.3f) };
		return go;
	}

	// Under a pivot of its own, which CarPhysics turns to steer the wheel (the wheel's parent).
	private static Transform Wheel(GameObject goCar, string sName, float fX, float fZ)
	{
		Transform tPivot = new GameObject(sName + "Pivot").transform;
		tPivot.parent = goCar.transform;
		// The pivot sits 0.4 up at the wheel's corner. The wheel itself stays at the pivot's
		// origin, so turning the pivot turns the wheel in place.
		tPivot.localPosition = new Vector3(fX, 0.4f, fZ);
		Transform tWheel = new GameObject(sName).transform;
		tWheel.parent = tPivot;
		tWheel.localPosition = Vector3.zero;
		GameObject goTyre = new GameObject("Tyre");
		goTyre.AddComponent<MeshRenderer>();
		goTyre.transform.parent = tWheel;
		goTyre.transform.localPosition = Vector3.zero;
		goTyre.transform.localScale = new Vector3(0.3f, 0.8f, 0.8f);
		// The wheel transform is returned, not its pivot.
		return tWheel;
	}

	// ---- inspector values ----

	private static Texture Tex(string sName)
	{
		// The result is null when no resource of that name loads or the resource is not a Texture.
		return Resources.Load(sName, typeof(Texture)) as Texture;
	}

	// Top-left corner and width as fractions of the parent, height from the aspect ratio (width / height).
	private static GUIManager.GUIImage Image(float fX, float fY, float fWidth, float fAspect, string sTexture = null)
	{
		GUIManager.GUIImage image = new GUIManager.GUIImage();
		image.m_fPosX = fX;
		image.m_fPosY = fY;
		image.m_fWidth = fWidth;
		image.m_fAspectRatio = fAspect;
		// With no texture name, the image has no texture. An aspect of 0 would then fall back to
		// 1.0 in GUIImage.ComputeRect.
		image.m_texture = sTexture != null ? Tex(sTexture) : null;
		return image;
	}

	private static GUIManager.GUIText Text(string sText, float fX, float fY, float fWidth, float fHeight)
	{
		// Unlike Image, the height is given as its own fraction of the parent instead of coming
		// from an aspect ratio.
		return new GUIManager.GUIText { m_sText = sText, m_fPosX = fX, m_fPosY = fY, m_fWidth = fWidth, m_fHeight = fHeight };
	}

	private static void BottomButton(BottomBarButton button, float fX, string sText, GuiScreen destination)
	{
		// Only the glow is placed on the bar. The selected and unselected images, at (0, 0) with
		// width 1, cover the whole of any rect they are computed against. At 1280 wide the glow is
		// 192 by about 85 pixels.
		button.m_glowImage = Image(fX, 0.05f, 0.15f, 2.25f, "GuiBtnGlow");
		button.m_selectedImage = Image(0.0f, 0.0f, 1.0f, 2.25f, "GuiBtn" + sText + "Selected");
		button.m_unselectedImage = Image(0.0f, 0.0f, 1.0f, 2.25f, "GuiBtn" + sText);
		button.m_text = sText;
		button.m_destinationScreen = destination;
	}

	private static void PushButton(GUIManager.GUIPushButton button, float fX, string sTexture, float fY = 0.1f)
	{
		// fY defaults to 0.1 for the front end; the pause menu passes 0.5. A width of 0.1 at
		// aspect 1 is 128 by 128 pixels on a 1280-wide screen.
		button.m_backGlow = Image(fX, fY, 0.1f, 1.0f, "GuiBtnGlow");
		button.m_button = Image(0.0f, 0.0f, 1.0f, 1.0f, sTexture);
		// GUIPushButton.Create lays the count out inside the glow, so it fills that rect's
		// lower-right 40 percent. The empty text makes the count draw alone.
		button.m_countText = Text("", 0.6f, 0.6f, 0.4f, 0.4f);
	}

	// A heading and a body (the body gets the amount still needed as {0}), laid out in the locked panel.
	private static FrontEnd.LockedReactionPanelLayout LockedPanel(FrontEnd.ELockedReactionPanelType eType, string sHeading, string sBody)
	{
		// The panel has no icon words and no icons, so its texts draw without any icons inside
		// them.
		return new FrontEnd.LockedReactionPanelLayout { m_type = eType, m_texts = new GUIManager.GUIText[] { Text(sHeading, 0.05f, 0.1f, 0.9f, 0.2f), Text(sBody, 0.05f, 0.4f, 0.9f, 0.3f) }, m_iconWords = new string[0], m_icons = new GUIManager.GUIImage[0] };
	}

	private static GameManager.RankDef Rank(string sName, int nPointsToUnlock)
	{
		// The icon and the achievement id are both derived from the name: Rookie gives
		// GuiRankRookie and EarnRankRookie.
		return new GameManager.RankDef { m_sName = sName, m_nPointsToUnlock = nPointsToUnlock, m_icon = Tex("GuiRank" + sName), m_sEarnRankAchieveId = "EarnRank" + sName };
	}

	private static GameManager.ConsumableDef Consumable(string sName, GameManager.EConsumableType eType, int nQuantity)
	{
		// The game item id is "heat" plus the name in lower case: SuperCop gives heatsupercop.
		return new GameManager.ConsumableDef { m_sName = sName, m_eType = eType, m_sGameItemId = "heat" + sName.ToLower(), m_nQuantity = nQuantity, m_icon = Tex("GuiIcon" + sName) };
	}

	private static StoreScreen.StoreGroupDescript StoreGroup(string sName, string sStoreId)
	{
		// The same id is used for both store fields, and each pack holds a quantity of 3.
		StoreScreen.PurchaseStoreItemDescript item = new StoreScreen.PurchaseStoreItemDescript
		{
			m_sStoreId = sStoreId,
			m_sGoogleStoreId = sStoreId,
			m_buyButton = Image(0.1f, 0.7f, 0.8f, 5.0f, "GuiBtnBuy"),
			m_boughtButton = Image(0.1f, 0.7f, 0.8f, 5.0f, "GuiBtnBought"),
			m_sProductText = sName,
			m_sBuyText = "Buy",
			m_nQuantity = 3
		};
		return new StoreScreen.StoreGroupDescript
		{
			m_sName = sName,
			m_description = Text(sName + " pack", 0.05f, 0.5f, 0.9f, 0.15f),
			m_storeIcon = Tex("GuiStore" + sName),
			m_purchasableItemDescriptionList = new StoreScreen.PurchaseStoreItemDescript[] { item }
		};
	}
}
