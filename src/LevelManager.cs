/*
 * Runs a single level of a car-chase game as a scene singleton. It swaps in the chosen vehicle and
 * splits the world into a grid of tiles, switching props on and off around the camera's ground
 * look point. Update steps the level through intro, wait, play, outro or fail, and exit states.
 * Gameplay scripts report takedowns, kills, drifts, donut pieces, out-of-bounds and consumable use
 * into it, and it turns those counters, play time and health into a graded ScoreRecord when the
 * level ends. Time scale and fixed timestep are shared global state that slow motion, the intro
 * freeze and pause all change and that ResetGlobals restores. Awake must run before Start, and the
 * static queries only work while an instance is alive.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LevelManager : MonoBehaviour
{
    #region Classes/Enums

    /// <summary>
    /// Level phases in the order Update and ChangeLevelState drive them. Intro plays the opening
    /// cutscene, WaitToPlay freezes time until input and Playing runs the game. Outro or Fail
    /// follow a finished level, and Restart, Exit and ExitToNext wait for the fade to black before
    /// reloading or unloading.
    /// </summary>
    public enum ELevelState
    {
        k_eNone,

        k_eIntro,
        k_eWaitToPlay,
        k_ePlaying,
        k_eOutro,
        k_eFail,

        k_eRestart,
        k_eExit,
        k_eExitToNext
    }

    /// <summary>
    /// Holds one grid cell's contents. Props are grouped so UpdateTiles can switch a whole cell on
    /// or off together, and road junctions so GetClosestJunction scans only nearby cells. Add
    /// ignores an object already present, so tiling the same object twice leaves a single entry.
    /// </summary>
    [Serializable]
    private class LevelTile
    {
        public List<PropController> m_lProps;
        public List<RoadAIJunction> m_lRoadAIJunctions;

        public LevelTile()
        {
            m_lProps = new List<PropController>();
            m_lRoadAIJunctions = new List<RoadAIJunction>();
        }

        public void Add(PropController prop)
        {
            if (!m_lProps.Contains(prop))
                m_lProps.Add(prop);
        }

        public void Remove(PropController prop)
        {
            m_lProps.Remove(prop);
        }

        public void Add(RoadAIJunction roadAIJunction)
        {
            if (!m_lRoadAIJunctions.Contains(roadAIJunction))
                m_lRoadAIJunctions.Add(roadAIJunction);
        }

        public void Remove(RoadAIJunction roadAIJunction)
        {
            m_lRoadAIJunctions.Remove(roadAIJunction);
        }
    }

    /// <summary>
    /// Result of CalcLevelScore, handed to GameManager on success or failure. Grades run from 1
    /// (best) to 5. The point fields are summed into m_nTotalPoints, and m_nRating maps that total
    /// onto a 0 to 10 scale of half-star steps.
    /// </summary>
    [Serializable]
    public class ScoreRecord
    {
        /// <summary>
        /// Play time in hundredths of a second, truncated: 83.456 s is stored as 8345.
        /// </summary>
        public int m_nTime;

        public int m_nTimePoints;

        public int m_nTimeGrade;



        /// <summary>
        /// Remaining health; in two-player mode this is the average of both cars.
        /// </summary>
        public int m_nHealth;

        public int m_nHealthPoints;

        public int m_nHealthGrade;



        public int m_nFelonKills;

        public int m_nFelonKillPoints;

        public int m_nFelonKillGrade;



        public int m_nCopKills;

        /// <summary>
        /// Stored as a negative number so that adding it to the total subtracts.
        /// </summary>
        public int m_nCopKillPoints;

        public int m_nCopKillGrade;



        public int m_nFelonTDs;

        public int m_nFelonTDPoints;



        public int m_nCopTDs;

        public int m_nCopTDPoints;



        public int m_nDrifts;

        public int m_nDriftPoints;



        /// <summary>
        /// Bitmask of donut pieces picked up this run, bit n for m_donuts[n]; it adds no points to
        /// the total.
        /// </summary>
        public int m_nDonutPieces;



        public int m_nTotalPoints;

        public int m_nRating;
    }

    #endregion

    #region Publics

    /// <summary>
    /// Caps one frame's real-time step at 0.1 s, so a 0.5 s hitch advances RealTime by only 0.1 s.
    /// </summary>
    private static float k_fMaxDeltaRealTime = 0.1f;
    /// <summary>
    /// Seconds between a success or failure being declared and the Outro or Fail state starting;
    /// also the length of the fade to black for restart and exit.
    /// </summary>
    private static float k_fLevelCompleteDelay = 1.0f;

    /// <summary>
    /// Square of 50 world units; IsOnScreen compares squared horizontal distance from the camera
    /// look point against it.
    /// </summary>
    public const float k_fOnScreenCamDistSqr = 2500.0f;

    /// <summary>
    /// Distance along player 1's right vector at which player 2 is spawned and re-placed in
    /// two-player mode.
    /// </summary>
    private static float k_f2PlayerOffset = 4.0f;

    private static float k_fMinAudioPitch = 0.1f;
    private static float k_fJunctionApproxRadius = 10.0f;

    public const string k_sPropTag = "Rigidbody Prop";
    public const string k_sOutOfBoundsTag = "Out Of Bounds";

    public const int k_nLayerLight = 2;

    /// <summary>
    /// Grid cell size in world units on X and Z. All tile index maths divides a position, taken
    /// relative to the world bounds minimum, by these values.
    /// </summary>
    public float m_fTileSizeX = 100.0f;
    public float m_fTileSizeZ = 100.0f;

    /// <summary>
    /// Width of the square window of active props centred on the camera look point. 120 keeps props
    /// within 60 units on each side active, rounded out to whole tiles.
    /// </summary>
    public float m_fActiveCameraRange = 120.0f;

    public ParticleEmitter m_percussiveFlashEmitter;
    public Material m_flashMaterial;
    public Shader m_darkCarShader;
    public float m_fRoadHeightOffset = 0.25f;

    public int m_nPlayerStartHealth = 100;
    /// <summary>
    /// Fraction of starting health added when SuperCop is used: 0.25 × 100 gives 25 health.
    /// </summary>
    public float m_fHealthBump = 0.25f;

    public bool m_bIntroSlowMoTransition = true;

    /// <summary>
    /// Seconds of play time the player may stay out of bounds before the level fails.
    /// </summary>
    public float m_fOutOfBoundsFailTime = 3.0f;

    /// <summary>
    /// Localisation keys; Awake replaces them with their localised text.
    /// </summary>
    public string m_sDeadFailMessage = "DEAD_FAIL_DEFAULT";
    public string m_sOutOfBoundsFailMessage = "OUTOFBOUNDS_FAIL_DEFAULT";

    /// <summary>
    /// Target play time in seconds; CalcLevelScore grades how far play time runs past it.
    /// </summary>
    public float m_fScoreTargetTime = 120.0f;

    // New Scoring
    public int m_nScoreRatingHalfPoints = 500;

    /// <summary>
    /// Total-point thresholds for each half-star rating step, checked from the highest down in
    /// CalcLevelScore. SetAttribute overwrites each whole-star value together with the half step
    /// just below it.
    /// </summary>
    public int m_nScoreRating1Points = 500; // 1.0

    public int m_nScoreRating1HalfPoints = 600; // 1.5
    public int m_nScoreRating2Points = 700; // 2.0
    public int m_nScoreRating2HalfPoints = 750; // 2.5
    public int m_nScoreRating3Points = 800; // 3.0
    public int m_nScoreRating3HalfPoints = 900; // 3.5
    public int m_nScoreRating4Points = 1050; // 4.0
    public int m_nScoreRating4HalfPoints = 1150; // 4.5
    public int m_nScoreRating5Points = 1300; // 5.0
    // End New Scoring

    private static float k_fSlowMoTimeSlowdownSpeed = 2.0f;
    private static float k_fSlowMoTimeSpeedupSpeed = 2.0f;
    private static float k_fSlowMoTimeScale = 0.1f;
    private static float k_fSlowMoCameraZoomFOV = 15.0f;

    public const int k_nScoreMaxGrade = 4;
    public const int k_nScoreMaxRating = 10;

    /// <summary>
    /// Time grade bands, measured as percentage overrun of m_fScoreTargetTime. Up to 10% over earns
    /// grade 1 and 500 points, up to 20% earns grade 2, up to 35% grade 3, and up to 100% grade 4.
    /// </summary>
    private static int k_nScoreTimeGrade1Percentage = 10;
    private static int k_nScoreTimeGrade1Points = 500;

    private static int k_nScoreTimeGrade2Percentage = 20;
    private static int k_nScoreTimeGrade2Points = 300;

    private static int k_nScoreTimeGrade3Percentage = 35;
    private static int k_nScoreTimeGrade3Points = 200;

    private static int k_nScoreTimeGrade4Percentage = 100;
    private static int k_nScoreTimeGrade4Points = 100;



    /// <summary>
    /// Health grade bands, set by the minimum percentage of starting health left. 75% or more earns
    /// grade 1 and 500 points, then 60%, then 50%, and anything from 0% up earns grade 4.
    /// </summary>
    private static int k_nScoreHealthGrade1Percentage = 75;
    private static int k_nScoreHealthGrade1Points = 500;

    private static int k_nScoreHealthGrade2Percentage = 60;
    private static int k_nScoreHealthGrade2Points = 300;

    private static int k_nScoreHealthGrade3Percentage = 50;
    private static int k_nScoreHealthGrade3Points = 200;

    private static int k_nScoreHealthGrade4Percentage = 0;
    private static int k_nScoreHealthGrade4Points = 100;



    /// <summary>
    /// Points per kill; cop kills are subtracted. Takedowns and drifts are counted, but with these
    /// values they score zero points.
    /// </summary>
    private static int k_nScoreFelonKillPoints = 100;
    private static int k_nScoreCopKillPoints = 50;

    private static int k_nScoreFelonTakedownPoints = 0;
    private static int k_nScoreCopTakedownPoints = 0;

    private static int k_nScoreDriftPoints = 0;

    /// <summary>
    /// Minimum seconds between repeats of the charging message when InstaRam is used with none
    /// left.
    /// </summary>
    private static float k_fChargingTime = 1.0f;
    /// <summary>
    /// Fallback SuperCop duration when the A/B test read in Awake supplies no value.
    /// </summary>
    private static float k_fActiveSuperCopTime = 8.0f;

    private static string k_sSuperCopGroupTag = "SuperCop";
    private static string k_sSuperCopDurationTag = "SuperCop.Duration";

    private static string k_sLanguageSheet = "InGame";

    /// <summary>
    /// Gate checked first by UseSuperCop. It is kept out of serialisation, so it starts true on
    /// every load.
    /// </summary>
    [NonSerialized]
    public bool m_bCanSuperCop = true;

    // New Scoring
    public int m_nScoreFelonKillsGrade1 = 4;
    /// <summary>
    /// Minimum felon kills needed for grades 1 to 4; fewer kills than m_nScoreFelonKillsGrade4
    /// gives grade 5.
    /// </summary>
    public int m_nScoreFelonKillsGrade2 = 3;
    public int m_nScoreFelonKillsGrade3 = 2;
    public int m_nScoreFelonKillsGrade4 = 1;

    /// <summary>
    /// Cop kills at or below this count keep cop-kill grade 1; any more give grade 2.
    /// </summary>
    public int m_nScoreCopKillsGrade1 = 0;
    // End New Scoring


    private static string g_sGo = "GO_CAR_TEXT";
    /// <summary>
    /// Localisation keys for the GO and charging HUD text. They are static and localised only once
    /// per process, guarded by g_bLocalisedGlobals, so reloading the level does not try to localise
    /// text that is already localised.
    /// </summary>
    private static string g_sCharging = "CHARGING_HUD_TEXT";
    private static bool g_bLocalisedGlobals = false;


    /// <summary>
    /// Prefix of the analytics event name logged by LaunchSale; the consumable's name follows it.
    /// </summary>
    const string k_sSalesPageLaunched = "SalesPageLaunched_";


    public string m_sFelonTDMessage = "FELONTD_BULLETIN_DEFAULT";
    public string m_sCopTDMessage = "COPTD_BULLETIN_DEFAULT";
    public string m_sFelonKillMessage = "FELONKILL_BULLETIN_DEFAULT";
    public string m_sCopKillMessage = "COPKILL_BULLETIN_DEFAULT";
    public string m_sDriftMessage = "DRIFT_BULLETIN_DEFAULT";
    public string m_sDonutPieceMessage = "DONUT_BULLETIN_DEFAULT";
    public string m_sOutOfBoundsMessage = "OUTOFBOUNDS_BULLETIN_DEFAULT";
    public string m_sTimePenaltyMessage = "TIMEPENALTY_BULLETIN_DEFAULT";

    public string m_sOneInstraRamLeftMessage = "ONEINSTARAM_BULLETIN_DEFAULT";
    public string m_sOneSuperCopLeftMessage = "ONESUPERCOP_BULLETIN_DEFAULT";

    /// <summary>
    /// HUD text handles created in Start; each stays -1 until then.
    /// </summary>
    int m_nFelonTDBulletinID = -1;
    int m_nCopTDBulletinID = -1;
    int m_nFelonKillBulletinID = -1;
    int m_nCopKillBulletinID = -1;
    int m_nDonutPieceBulletinID = -1;
    int m_nOutOfBoundsBulletinID = -1;
    int m_nTimePenaltyBulletinID = -1;
    int m_nOneInstraRamLeftBulletinID = -1;
    int m_nOneSuperCopLeftBulletinID = -1;
    int m_nGoTextID = -1;
    int m_nChargingTextID = -1;

    /// <summary>
    /// Donut pieces of this level. Their array positions match the bit positions of the
    /// owned-pieces mask and of m_nCollectedDonutPieces.
    /// </summary>
    public DonutController[] m_donuts;

    public GameObject m_oIntroCutsceneObject;
    private Cutscene m_introCutscene;

    public GameObject m_oOutroCutsceneObject;
    private Cutscene m_outroCutscene;


    #endregion

    #region Privates

    /// <summary>
    /// Singleton set by the first Awake and cleared in OnDestroy; every static query reads through
    /// it.
    /// </summary>
    private static LevelManager g_instance;

    private IngameHUD m_ingameHUD;

    private ELevelState m_eLevelState;

    private Mesh m_preWarmerMesh;
    /// <summary>
    /// Frames left in which UpdatePreWarmRender draws level meshes; the HUD fades in when it
    /// reaches zero.
    /// </summary>
    private int m_nPreWarmRenderFrame = 2;

    private bool m_bIsPaused = false;

    /// <summary>
    /// Time.timeScale and Time.fixedDeltaTime as captured in Awake. Slow motion, the intro freeze
    /// and ResetGlobals restore to these values.
    /// </summary>
    private float m_fDefaultTimeScale = 1.0f;
    private float m_fDefaultFixedUpdate = 0.02f;

    // Slow Mo
    private bool m_bDoSlowMotion = false;
    /// <summary>
    /// Marks the second half of slow motion, where time ramps back up toward the default scale.
    /// </summary>
    private bool m_bSlowMoSpeedUpTime = false;
    // End Slow Mo

    // UnPause
    private float m_fSavedTimeScale;
    // End UnPause

    private float m_fRealTime = 0.0f;
    /// <summary>
    /// Unscaled clock advanced in Update with a clamped step. It keeps running while timeScale is
    /// zero.
    /// </summary>
    private float m_fDeltaRealTime = 0.0f;
    private float m_fLastUpdateRealTime = 0.0f;

    /// <summary>
    /// Union of all renderer bounds at Awake; m_worldBoundsMin is the origin of the tile grid.
    /// </summary>
    private Bounds m_worldBounds;
    private Vector3 m_worldBoundsMin;

    /// <summary>
    /// Tile grid flattened with index x * m_nTileArraySizeZ + z.
    /// </summary>
    private LevelTile[] m_tileArray;

    private int m_nTileArraySizeX;
    private int m_nTileArraySizeZ;

    /// <summary>
    /// Inclusive tile-index rectangle currently active around the camera; UpdateTiles updates it
    /// every frame.
    /// </summary>
    private int m_nCurrentMinCamX;
    private int m_nCurrentMinCamZ;
    private int m_nCurrentMaxCamX;
    private int m_nCurrentMaxCamZ;

    /// <summary>
    /// Y position of the first RoadAISection found, or 0 if there is none.
    /// </summary>
    private float m_fRoadHeight;

    /// <summary>
    /// Camera limits saved on intro entry and restored when WaitToPlay ends; these starting values
    /// only apply if that never happens.
    /// </summary>
    private float m_fOrgCameraMaxDistance = 18.0f;
    private float m_fOrgCameraMaxSpeed = 30.0f;
    private float m_fOrgCameraMaxRotationSpeed = 90.0f;

    private GameObject m_oCameraRoot;
    private Camera m_camera;
    private Transform m_tCameraTransform;
    private CameraScript m_cameraScript;

    private GameObject m_oPlayer1;
    private GameObject m_oPlayer2;
    private CarPhysics m_carPhysics1;
    private CarPhysics m_carPhysics2;

    private DriveAI[] m_allDriveAI;
    private ChaseAI[] m_allChaseAI;

    private GameObject[] m_allTargets;

    /// <summary>
    /// Per-frame cache for GetCameraLookPoint, keyed by Time.frameCount.
    /// </summary>
    private Vector3 m_vCurrentCameraLookPoint;
    private int m_nCurrentCameraLookPointFrame;

    private float m_fChargingTimer;

    private float m_fIntroSlowMoTimer = 0.0f;

    /// <summary>
    /// Time.time at which success or failure takes effect. Zero means not declared, and once either
    /// is set the other can no longer be.
    /// </summary>
    private float m_fSuccessTimer = 0.0f;
    private float m_fFailureTimer = 0.0f;

    private string m_sLevelCompleteMessage;

    // Out Of Bounds
    private bool m_bIsOutOfBounds = false;
    /// <summary>
    /// The flag is set by PlayerOutOfBounds and cleared every FixedUpdate. The timer is a play-time
    /// deadline for out-of-bounds failure, pushed forward on every Playing frame spent in bounds.
    /// </summary>
    private float m_fOutOfBoundsFailTimer = 0.0f;
    // End Out Of Bounds

    // Scoring
    private float m_fLevelPlayTime = 0.0f;

    /// <summary>
    /// Settings for the intro-to-play transition. For 0.5 s, time scale drops by 2 per scaled
    /// second toward 0.1, and the camera gets distant, slow follow limits during the intro.
    /// </summary>
    private const float k_fIntroSlowMoTime = 0.5f;
    private const float k_fIntroTimeSlowdownSpeed = 2.0f;
    private const float k_fIntroTimeScale = 0.1f;
    private const float k_fIntroCameraMaxDistance = 100.0f;
    private const float k_fIntroCameraMaxSpeed = 5.0f;
    private const float k_fIntroCameraMaxRotationSpeed = 5.0f;

    private int m_nNumFelonTakedowns = 0;
    private int m_nNumCopTakedowns = 0;
    private int m_nNumFelonKills = 0;
    private int m_nNumCopKills = 0;
    private int m_nNumDrifts = 0;
    /// <summary>
    /// Bitmask of donut pieces collected this run.
    /// </summary>
    private int m_nCollectedDonutPieces = 0;

    /// <summary>
    /// Result of GameManager.CurrentLevelComplete on outro entry; IsRecordTime reads it.
    /// </summary>
    private bool m_bNewRecordTimeAchieved = false;
    // End Scoring

    private bool m_bStunnerActive;
    private int m_nInstaRamsAvailable;
    /// <summary>
    /// Holds -1 until Awake reads the owned quantity.
    /// </summary>
    private int m_nStunnersAvailable = -1;
    private int m_nSuperCopsAvailable;
    
    /// <summary>
    /// Time.time at which SuperCop expires; UseSuperCop refuses while Time.time is still before it.
    /// </summary>
    private float m_fSuperCopActiveTime;
    private bool m_bSuperCopActive;

    /// <summary>
    /// SuperCop length in seconds. Awake replaces it with the A/B test value, using 8 s as the
    /// fallback.
    /// </summary>
    private float m_fSuperCopDuration = 8f;

    #endregion

    #region Events

    /// <summary>
    /// SuperCopActivated is raised after UseSuperCop succeeds. InputRecieved is raised on the input
    /// that starts play and on any key down while Playing.
    /// </summary>
    public Action SuperCopActivated;
    public Action InputRecieved;

    #endregion

    #region Unity Functions

    /// <summary>
    /// Builds everything Start and Update rely on, in dependency order. This covers localised text,
    /// HUD, camera, the prewarm triangle and saved time settings. It then sets up world bounds, the
    /// tile grid, tiled props and junctions, road height, AI lists and cutscenes. Last come the
    /// swapped-in player vehicle, the optional second player, controls, donut visibility and
    /// consumable counts. Only the first instance becomes g_instance.
    /// </summary>
    void Awake()
    {
        if (!g_instance)
            g_instance = this;

        // The static text is localised once per process; the flag survives scene reloads because
        // it is static.
        if (!g_bLocalisedGlobals)
        {
            g_sGo = ZalnoviaCore.Localise(g_sGo, k_sLanguageSheet);
            g_sCharging = ZalnoviaCore.Localise(g_sCharging, k_sLanguageSheet);
            g_bLocalisedGlobals = true;
        }

        // Instance strings hold the serialised keys again on each load, so they are localised on
        // every Awake.
        m_sDeadFailMessage = ZalnoviaCore.Localise(m_sDeadFailMessage, k_sLanguageSheet);
        m_sOutOfBoundsFailMessage = ZalnoviaCore.Localise(m_sOutOfBoundsFailMessage, k_sLanguageSheet);

        m_sFelonTDMessage = ZalnoviaCore.Localise(m_sFelonTDMessage, k_sLanguageSheet);
        m_sCopTDMessage = ZalnoviaCore.Localise(m_sCopTDMessage, k_sLanguageSheet);
        m_sFelonKillMessage = ZalnoviaCore.Localise(m_sFelonKillMessage, k_sLanguageSheet);
        m_sCopKillMessage = ZalnoviaCore.Localise(m_sCopKillMessage, k_sLanguageSheet);
        m_sDriftMessage = ZalnoviaCore.Localise(m_sDriftMessage, k_sLanguageSheet);
        m_sDonutPieceMessage = ZalnoviaCore.Localise(m_sDonutPieceMessage, k_sLanguageSheet);
        m_sOutOfBoundsMessage = ZalnoviaCore.Localise(m_sOutOfBoundsMessage, k_sLanguageSheet);
        m_sTimePenaltyMessage = ZalnoviaCore.Localise(m_sTimePenaltyMessage, k_sLanguageSheet);

        m_sOneInstraRamLeftMessage = ZalnoviaCore.Localise(m_sOneInstraRamLeftMessage, k_sLanguageSheet);
        m_sOneSuperCopLeftMessage = ZalnoviaCore.Localise(m_sOneSuperCopLeftMessage, k_sLanguageSheet);

        GameManager.Get.LoadPlatformAdditive();

        m_ingameHUD = GetComponent<IngameHUD>();

        // Finds the camera tagged MainCamera and the CameraScript. m_oCameraRoot is the object
        // whose child colliders SetEnableCameraCollision toggles.
        if (m_camera == null)
        {
            Camera[] aCameras = FindObjectsOfType(typeof(Camera)) as Camera[];

            foreach (Camera camera in aCameras)
            {
                if (camera.tag == "MainCamera")
                {
                    m_camera = camera;
                    break;
                }
            }

            if (m_camera)
                m_tCameraTransform = m_camera.transform;

            m_cameraScript = (CameraScript)FindObjectOfType(typeof(CameraScript));

            if (m_cameraScript)
                m_oCameraRoot = m_cameraScript.gameObject;
        }

        // Builds a single unit right triangle in the XY plane facing +Z. UpdatePreWarmRender draws
        // materials with it when they are not drawn through an object's own mesh.
        m_preWarmerMesh = new Mesh();
        m_preWarmerMesh.name = "Prewarmer";
        Vector3[] vertexes = new Vector3[3];
        Vector3[] normals = new Vector3[3];
        Vector2[] uvs = new Vector2[3];
        int[] triangles = new int[3];

        vertexes[0] = new Vector3(0.0f, 0.0f, 0.0f);
        vertexes[1] = new Vector3(1.0f, 0.0f, 0.0f);
        vertexes[2] = new Vector3(1.0f, 1.0f, 0.0f);

        normals[0] = new Vector3(0.0f, 0.0f, 1.0f);
        normals[1] = new Vector3(0.0f, 0.0f, 1.0f);
        normals[2] = new Vector3(0.0f, 0.0f, 1.0f);

        uvs[0] = new Vector2(0.0f, 0.0f);
        uvs[1] = new Vector2(1.0f, 0.0f);
        uvs[2] = new Vector2(1.0f, 1.0f);

        triangles[0] = 0;
        triangles[1] = 1;
        triangles[2] = 2;

        m_preWarmerMesh.vertices = vertexes;
        m_preWarmerMesh.normals = normals;
        m_preWarmerMesh.uv = uvs;
        m_preWarmerMesh.triangles = triangles;

        // Camera colliders stay off until Playing starts.
        SetEnableCameraCollision(false);

        // Players are taken from the camera's targets; player 1 is replaced below.
        m_oPlayer1 = m_cameraScript.m_tTarget != null ? m_cameraScript.m_tTarget.gameObject : null;
        m_oPlayer2 = m_cameraScript.m_tTarget2 != null ? m_cameraScript.m_tTarget2.gameObject : null;

        // Saved before any slow motion runs, so every later restore returns to the scene's own
        // settings.
        m_fDefaultTimeScale = Time.timeScale;
        m_fDefaultFixedUpdate = Time.fixedDeltaTime;

        if (m_percussiveFlashEmitter)
            m_percussiveFlashEmitter.emit = false;

        // Starts from the default Bounds, centred on the origin with zero size, so the grid covers
        // the origin as well as every renderer.
        UnityEngine.Object[] oRenderers = FindObjectsOfType(typeof(Renderer));
        foreach (Renderer renderer in oRenderers)
            m_worldBounds.Encapsulate(renderer.bounds);

        m_worldBoundsMin = m_worldBounds.min;

        // Adds one tile beyond the whole-tile count so the far edge is covered: a 350-unit span
        // with 100-unit tiles gives 3 + 1 = 4 tiles.
        m_nTileArraySizeX = (int)(Mathf.Abs(m_worldBounds.size.x) / m_fTileSizeX) + 1;
        m_nTileArraySizeZ = (int)(Mathf.Abs(m_worldBounds.size.z) / m_fTileSizeZ) + 1;

        m_tileArray = new LevelTile[m_nTileArraySizeX * m_nTileArraySizeZ];
        for (int i = 0; i < m_nTileArraySizeX * m_nTileArraySizeZ; i++)
            m_tileArray[i] = new LevelTile();

        // Each prop and junction is placed in its tile once here; -1 tells TileProp the prop has
        // no previous tile.
        PropController[] aProps = FindObjectsOfType(typeof(PropController)) as PropController[];

        foreach (PropController prop in aProps)
            TileProp(prop, -1);

        RoadAIJunction[] aRoadAIJunctions = FindObjectsOfType(typeof(RoadAIJunction)) as RoadAIJunction[];

        foreach (RoadAIJunction roadAIJunction in aRoadAIJunctions)
            TileRoadAIJunction(roadAIJunction);

        // Road height comes from whichever RoadAISection FindObjectOfType returns.
        RoadAISection firstRoadAISectionOnScene = (RoadAISection)FindObjectOfType(typeof(RoadAISection));

        if (firstRoadAISectionOnScene != null)
            m_fRoadHeight = firstRoadAISectionOnScene.transform.position.y;
        else
            m_fRoadHeight = 0.0f;

        // AI lists are captured once here and are not refreshed later.
        m_allDriveAI = FindObjectsOfType(typeof(DriveAI)) as DriveAI[];

        m_allChaseAI = FindObjectsOfType(typeof(ChaseAI)) as ChaseAI[];


        if (m_oIntroCutsceneObject != null)
        {
            m_introCutscene = m_oIntroCutsceneObject.GetComponent<Cutscene>();
        }

        if (m_oOutroCutsceneObject != null)
        {
            m_outroCutscene = m_oOutroCutsceneObject.GetComponent<Cutscene>();
        }

        // Replaces the placeholder player 1 with the prefab of the selected vehicle, at the same
        // position, rotation and parent. Every reference to the placeholder is repointed before it
        // is destroyed immediately: camera target, intro and outro cutscenes, chase AI targets and
        // the escape race vehicle list. This way none of them is left holding a destroyed object.
        // If the prefab does not load, the placeholder is kept.
        if (m_oPlayer1 != null)
        {
            object obj = Resources.Load(GameManager.Get.GetVehiclePrefabResourceName(GameManager.Get.CurrentVehicle), typeof(GameObject));
            if (obj != null)
            {
                GameObject newPlayer1 = Instantiate((UnityEngine.Object)obj, m_oPlayer1.transform.position, m_oPlayer1.transform.rotation) as GameObject;

                newPlayer1.transform.parent = m_oPlayer1.transform.parent;

                m_cameraScript.m_tTarget = newPlayer1.transform;

                if (m_introCutscene != null)
                {
                    m_introCutscene.SwitchObject(m_oPlayer1, newPlayer1);
                }

                if (m_outroCutscene != null)
                {
                    m_outroCutscene.SwitchObject(m_oPlayer1, newPlayer1);
                }

                foreach (ChaseAI chaseAI in m_allChaseAI)
                {
                    if (chaseAI.m_tTarget == m_oPlayer1.transform)
                    {
                        chaseAI.m_tTarget = newPlayer1.transform;
                    }
                }

                EscapeRace escapeRace = GetComponent<EscapeRace>();
                if (escapeRace != null)
                {
                    for (int idx = 0; idx < escapeRace.m_oVehicles.Length; idx++)
                    {
                        if (escapeRace.m_oVehicles[idx] == m_oPlayer1)
                        {
                            escapeRace.m_oVehicles[idx] = newPlayer1;
                        }
                    }
                }

                DestroyImmediate(m_oPlayer1);
                m_oPlayer1 = newPlayer1;
            }
        }

        
        // Sets up player 1: consumables are enabled outside the tutorial, start health is applied,
        // the camera offset follows the steering column, and the skin is applied to effects and
        // sound.
        if (m_oPlayer1 != null)
        {
            m_carPhysics1 = m_oPlayer1.GetComponent<CarPhysics>();

            if (m_carPhysics1 != null)
            {
                if (GameManager.Get.CurrentLevelType != GameManager.ELevelType.k_eTutorial)
                    m_carPhysics1.UseConsumables = true;

                m_carPhysics1.SetHealth(m_nPlayerStartHealth, false);

                m_cameraScript.m_vLocalTargetOffset = m_carPhysics1.LocalSteeringColumn;
            }

            CarVFX carVFX = m_oPlayer1.GetComponent<CarVFX>();

            if (carVFX != null)
                carVFX.PlayerSetSkin();

            CarSound carSound = m_oPlayer1.GetComponent<CarSound>();

            if (carSound != null)
                carSound.PlayerSetSkin();
        }

        // Two-player mode clones the swapped-in player 1 four units to its right with the same
        // rotation. The clone gets a "2" name suffix, and the two cars get different light
        // colours.
        if (GameManager.Get.In2PlayerMode && m_oPlayer1 != null)
        {
            m_oPlayer2 = Instantiate(m_oPlayer1, m_oPlayer1.transform.position + m_oPlayer1.transform.right * (float)k_f2PlayerOffset, m_oPlayer1.transform.rotation) as GameObject;

            if (m_oPlayer2)
            {
                m_oPlayer2.transform.parent = m_oPlayer1.transform.parent;
                m_oPlayer2.name = m_oPlayer1.name + "2";

                m_cameraScript.m_tTarget2 = m_oPlayer2.transform;

                m_carPhysics2 = m_oPlayer2.GetComponent<CarPhysics>();

                CarVFX carVFX1 = m_oPlayer1.GetComponent<CarVFX>();
                CarVFX carVFX2 = m_oPlayer2.GetComponent<CarVFX>();
                carVFX1.SetLightColour(true);
                carVFX2.SetLightColour(false);
            }
        }

        // Runs again when leaving Intro in two-player mode, after player 2 has been reactivated.
        SetupPlayerControls();

        // If bit n of the owned mask is set, piece n was collected in an earlier run and that
        // donut is hidden. Mask 5 (binary 101) hides donuts 0 and 2.
        int nDonutPiecesMask = GameManager.Get.GetLevelOwnedDonutPiecesBitMask(GameManager.Get.CurrentLevelIndex);
        for (int nCount = 0; nCount < m_donuts.Length; nCount++)
        {
            if ((nDonutPiecesMask & (1 << nCount)) != 0 && m_donuts[nCount])
                m_donuts[nCount].gameObject.SetActiveRecursively(false);
        }

        // Local counts start from GameManager's stock. The Use methods decrement them, and
        // OnConsumableValueChanged re-reads them when the stock changes.
        m_nStunnersAvailable = GameManager.Get.GetConsumableQuantity(GameManager.EConsumableType.k_eStunner);
        m_nInstaRamsAvailable = GameManager.Get.GetConsumableQuantity(GameManager.EConsumableType.k_eInstaRam);
        m_nSuperCopsAvailable = GameManager.Get.GetConsumableQuantity(GameManager.EConsumableType.k_eSuperCop);

        if (m_nStunnersAvailable > 0)
            m_bStunnerActive = true;

        // The subscription is removed in ResetGlobals, which Update calls before the level is
        // reloaded or unloaded.
        GameManager.Get.ConsumerableAdded += OnConsumableValueChanged;

        // Applies the mission-specific A/B test attributes, then reads the SuperCop duration from
        // them with 8 s as the default.
        ZalnoviaAnalytics.ApplyABTestAttributes("Mission" + GameManager.Get.CurrentLevelStaticName, ZalnoviaAnalytics.EAnalyticsProvider.k_eAll);
        m_fSuperCopDuration = ZalnoviaAnalytics.GetABTestAttributeFloat(k_sSuperCopDurationTag, k_fActiveSuperCopTime, ZalnoviaAnalytics.EAnalyticsProvider.k_eAll);
    }

    /// <summary>
    /// After a shutdown call into the core library, clears the singleton so static queries no
    /// longer reach this instance.
    /// </summary>
    void OnDestroy()
    {
        ZalnoviaCore.HutchStopAirplay();

        g_instance = null;
    }

    // Use this for initialization
    void Start()
    {
        // Seeds the real-time clock and computes the initial active tile rectangle around the
        // camera look point. It then deactivates props in every tile outside that rectangle, so
        // UpdateTiles afterwards only has to handle tiles entering or leaving it.
        m_fLastUpdateRealTime = Time.realtimeSinceStartup;

        Vector3 vCameraLookPoint = GetCameraLookPoint();
        float fMinCamTileX = (vCameraLookPoint.x - m_fActiveCameraRange * 0.5f);
        float fMinCamTileZ = (vCameraLookPoint.z - m_fActiveCameraRange * 0.5f);
        float fMaxCamTileX = (vCameraLookPoint.x + m_fActiveCameraRange * 0.5f);
        float fMaxCamTileZ = (vCameraLookPoint.z + m_fActiveCameraRange * 0.5f);

        m_nCurrentMinCamX = Mathf.Clamp((int)((fMinCamTileX - m_worldBoundsMin.x) / m_fTileSizeX), 0, m_nTileArraySizeX - 1);
        m_nCurrentMinCamZ = Mathf.Clamp((int)((fMinCamTileZ - m_worldBoundsMin.z) / m_fTileSizeZ), 0, m_nTileArraySizeZ - 1);
        m_nCurrentMaxCamX = Mathf.Clamp((int)((fMaxCamTileX - m_worldBoundsMin.x) / m_fTileSizeX), 0, m_nTileArraySizeX - 1);
        m_nCurrentMaxCamZ = Mathf.Clamp((int)((fMaxCamTileZ - m_worldBoundsMin.z) / m_fTileSizeZ), 0, m_nTileArraySizeZ - 1);

        for (int nCountX = 0; nCountX <= m_nTileArraySizeX - 1; nCountX++)
        {
            for (int nCountZ = 0; nCountZ <= m_nTileArraySizeZ - 1; nCountZ++)
            {
                int nArrayIndex = (nCountX * m_nTileArraySizeZ) + nCountZ;

                bool bOldTileIsNewTile = (nCountX >= m_nCurrentMinCamX && nCountX <= m_nCurrentMaxCamX &&
                    nCountZ >= m_nCurrentMinCamZ && nCountZ <= m_nCurrentMaxCamZ);

                if (!bOldTileIsNewTile)
                {
                    foreach (PropController prop in m_tileArray[nArrayIndex].m_lProps)
                        if (prop != null)
                            prop.SetObjectActive(false);
                }
            }
        }

        // HUD text handles are created once here and reused for every later bulletin.
        m_nFelonTDBulletinID = m_ingameHUD.CreateBulletinTextID(m_sFelonTDMessage);
        m_nCopTDBulletinID = m_ingameHUD.CreateBulletinTextID(m_sCopTDMessage);
        m_nFelonKillBulletinID = m_ingameHUD.CreateBulletinTextID(m_sFelonKillMessage);
        m_nCopKillBulletinID = m_ingameHUD.CreateBulletinTextID(m_sCopKillMessage);
        m_nDonutPieceBulletinID = m_ingameHUD.CreateBulletinTextID(m_sDonutPieceMessage);
        m_nOutOfBoundsBulletinID = m_ingameHUD.CreateBulletinTextID(m_sOutOfBoundsMessage);
        m_nTimePenaltyBulletinID = m_ingameHUD.CreateBulletinTextID(m_sTimePenaltyMessage);
        m_nOneInstraRamLeftBulletinID = m_ingameHUD.CreateBulletinTextID(m_sOneInstraRamLeftMessage);
        m_nOneSuperCopLeftBulletinID = m_ingameHUD.CreateBulletinTextID(m_sOneSuperCopLeftMessage);

        m_nGoTextID = m_ingameHUD.CreateCountdownTextID(g_sGo);
        m_nChargingTextID = m_ingameHUD.CreateCentralTextID(g_sCharging);

        // Entering Intro starts the intro cutscene and camera settings; GameManager is told the
        // level has started after that.
        ChangeLevelState(ELevelState.k_eIntro);

        GameManager.Get.LevelStart(GameManager.Get.CurrentLevelIndex);
    }

    /// <summary>
    /// Maps a prop's X/Z position to a clamped tile index and moves the prop between tile lists
    /// when that index differs from nOldArrayIndex. It returns the new index for the caller to pass
    /// back next time. Example: with world minimum x = -50 and z = 0 and 100-unit tiles, a prop at
    /// (175, y, 30) lands in tile x 2, z 0, index 2 × m_nTileArraySizeZ. Positions outside the
    /// bounds clamp to the edge tiles.
    /// </summary>
    int TileProp(PropController prop, int nOldArrayIndex = -1)
    {
        int nNewTileX = Mathf.Clamp((int)((prop.transform.position.x - m_worldBoundsMin.x) / m_fTileSizeX), 0, m_nTileArraySizeX - 1);
        int nNewTileZ = Mathf.Clamp((int)((prop.transform.position.z - m_worldBoundsMin.z) / m_fTileSizeZ), 0, m_nTileArraySizeZ - 1);

        int nArrayIndex = (nNewTileX * m_nTileArraySizeZ) + nNewTileZ;

        if (nOldArrayIndex != nArrayIndex)
        {
            if (nOldArrayIndex >= 0 && nOldArrayIndex < (m_nTileArraySizeX * m_nTileArraySizeZ))
                m_tileArray[nOldArrayIndex].Remove(prop);

            if (nArrayIndex >= 0 && nArrayIndex < (m_nTileArraySizeX * m_nTileArraySizeZ))
                m_tileArray[nArrayIndex].Add(prop);
        }

        return nArrayIndex;
    }

    /// <summary>
    /// Places a junction in its tile using the same clamped mapping as TileProp; junctions are
    /// tiled once and never moved.
    /// </summary>
    int TileRoadAIJunction(RoadAIJunction roadAIJunction)
    {
        int nNewTileX = Mathf.Clamp((int)((roadAIJunction.transform.position.x - m_worldBoundsMin.x) / m_fTileSizeX), 0, m_nTileArraySizeX - 1);
        int nNewTileZ = Mathf.Clamp((int)((roadAIJunction.transform.position.z - m_worldBoundsMin.z) / m_fTileSizeZ), 0, m_nTileArraySizeZ - 1);

        int nArrayIndex = (nNewTileX * m_nTileArraySizeZ) + nNewTileZ;

        if (nArrayIndex >= 0 && nArrayIndex < (m_nTileArraySizeX * m_nTileArraySizeZ))
            m_tileArray[nArrayIndex].Add(roadAIJunction);

        return nArrayIndex;
    }

    /// <summary>
    /// Moves the active-prop rectangle with the camera look point. It walks the bounding box of the
    /// old and new rectangles and only touches tiles that lie in exactly one of them. Props in
    /// tiles that left are deactivated, props in tiles that entered are activated, and tiles in
    /// both are skipped. Example: sliding from x tiles 1–2 to 2–3 deactivates column 1, activates
    /// column 3 and leaves column 2 alone.
    /// </summary>
    void UpdateTiles()
    {
        Vector3 vCameraLookPoint = GetCameraLookPoint();
        
        float fMinCamTileX = (vCameraLookPoint.x - m_fActiveCameraRange * 0.5f);
        float fMinCamTileZ = (vCameraLookPoint.z - m_fActiveCameraRange * 0.5f);
        float fMaxCamTileX = (vCameraLookPoint.x + m_fActiveCameraRange * 0.5f);
        float fMaxCamTileZ = (vCameraLookPoint.z + m_fActiveCameraRange * 0.5f);

        int nNewMinCamTileXIndex = Mathf.Clamp((int)((fMinCamTileX - m_worldBoundsMin.x) / m_fTileSizeX), 0, m_nTileArraySizeX - 1);
        int nNewMinCamTileZIndex = Mathf.Clamp((int)((fMinCamTileZ - m_worldBoundsMin.z) / m_fTileSizeZ), 0, m_nTileArraySizeZ - 1);
        int nNewMaxCamTileXIndex = Mathf.Clamp((int)((fMaxCamTileX - m_worldBoundsMin.x) / m_fTileSizeX), 0, m_nTileArraySizeX - 1);
        int nNewMaxCamTileZIndex = Mathf.Clamp((int)((fMaxCamTileZ - m_worldBoundsMin.z) / m_fTileSizeZ), 0, m_nTileArraySizeZ - 1);

        // Determine the loop bounds
        int nMinCountX = nNewMinCamTileXIndex < m_nCurrentMinCamX ? nNewMinCamTileXIndex : m_nCurrentMinCamX;
        int nMinCountZ = nNewMinCamTileZIndex < m_nCurrentMinCamZ ? nNewMinCamTileZIndex : m_nCurrentMinCamZ;
        int nMaxCountX = nNewMaxCamTileXIndex > m_nCurrentMaxCamX ? nNewMaxCamTileXIndex : m_nCurrentMaxCamX;
        int nMaxCountZ = nNewMaxCamTileZIndex > m_nCurrentMaxCamZ ? nNewMaxCamTileZIndex : m_nCurrentMaxCamZ;

        for (int nCountX = nMinCountX; nCountX <= nMaxCountX; nCountX++)
        {
            for (int nCountZ = nMinCountZ; nCountZ <= nMaxCountZ; nCountZ++)
            {
                // The first flag tests membership of the previous rectangle, the second membership
                // of the new one.
                bool bOldTileIsNewTile = (nCountX >= m_nCurrentMinCamX && nCountX <= m_nCurrentMaxCamX &&
                    nCountZ >= m_nCurrentMinCamZ && nCountZ <= m_nCurrentMaxCamZ);
                bool bNewTileIsOldTile = (nCountX >= nNewMinCamTileXIndex && nCountX <= nNewMaxCamTileXIndex &&
                    nCountZ >= nNewMinCamTileZIndex && nCountZ <= nNewMaxCamTileZIndex);

                if (bOldTileIsNewTile)
                {
                    if (!bNewTileIsOldTile)
                    {
                        int nArrayIndex = (nCountX * m_nTileArraySizeZ) + nCountZ;

                        for (int nPropCount = 0; nPropCount < m_tileArray[nArrayIndex].m_lProps.Count; nPropCount++)
                        {
                            PropController prop = m_tileArray[nArrayIndex].m_lProps[nPropCount];

                            if (prop != null)
                                prop.SetObjectActive(false);
                        }
                    }
                }
                else
                {
                    if (bNewTileIsOldTile)
                    {
                        int nArrayIndex = (nCountX * m_nTileArraySizeZ) + nCountZ;

                        for (int nPropCount = 0; nPropCount < m_tileArray[nArrayIndex].m_lProps.Count; nPropCount++)
                        {
                            PropController prop = m_tileArray[nArrayIndex].m_lProps[nPropCount];

                            if (prop != null)
                                prop.SetObjectActive(true);
                        }
                    }
                }
            }
        }

        // Stored last, so the next call compares against this frame's rectangle.
        m_nCurrentMinCamX = nNewMinCamTileXIndex;
        m_nCurrentMinCamZ = nNewMinCamTileZIndex;
        m_nCurrentMaxCamX = nNewMaxCamTileXIndex;
        m_nCurrentMaxCamZ = nNewMaxCamTileZIndex;
    }

    /// <summary>
    /// For the first two frames, draws every distinct mesh and textured material once at the camera
    /// look point, covering all GameObjects in layers the camera sees. This renders them once
    /// before the level is shown. Skid marks and the WaterAnimated material are left out. A
    /// material in the first slot draws the object's shared mesh; materials in other slots, or on
    /// objects without a mesh, draw the prewarm triangle instead.
    /// </summary>
    void UpdatePreWarmRender()
    {
        // Pre-warm the level
        if (m_nPreWarmRenderFrame > 0)
        {
            List<Mesh> lDrawnMeshes = new List<Mesh>();
            List<Material> lDrawnMaterials = new List<Material>();
            // Garbage collection is forced on each prewarm frame before the scan.
            System.GC.Collect();
            // Resources.FindObjectsOfTypeAll also returns inactive objects, so props already
            // disabled by the tile system are included.
            UnityEngine.Object[] oLevelRenderes = Resources.FindObjectsOfTypeAll(typeof(GameObject));
            foreach (UnityEngine.Object oLevelObject in oLevelRenderes)
            {
                GameObject oLevelGameObject = oLevelObject as GameObject;

                if (oLevelGameObject != null && oLevelGameObject.renderer != null && oLevelGameObject.renderer.sharedMaterials != null)
                {
                    // Only objects on layers in the camera's culling mask are drawn.
                    if ((m_camera.cullingMask & (1 << oLevelGameObject.layer)) != 0)
                    {
                        // Don't render skid marks as they mess up the look of the track
                        if (oLevelGameObject.GetComponent<Skidmarks>() == null)
                        {

                            for (int nMatCount = 0; nMatCount < oLevelGameObject.renderer.sharedMaterials.Length; nMatCount++)
                            {
                                if (oLevelGameObject.renderer.sharedMaterials[nMatCount] != null &&
                                    oLevelGameObject.renderer.sharedMaterials[nMatCount].mainTexture != null &&
                                    oLevelGameObject.renderer.sharedMaterials[nMatCount].name != "WaterAnimated")
                                {
                                    MeshFilter meshFilter = oLevelGameObject.GetComponent<MeshFilter>();

                                    if (meshFilter != null && meshFilter.sharedMesh != null && nMatCount == 0)
                                    {
                                        // A mesh is drawn only once. Its material is recorded too,
                                        // so the triangle branch does not draw that material a
                                        // second time.
                                        if (!lDrawnMeshes.Contains(meshFilter.sharedMesh))
                                        {
                                            Graphics.DrawMesh(meshFilter.sharedMesh, GetCameraLookPoint(), Quaternion.identity, oLevelGameObject.renderer.sharedMaterials[nMatCount], oLevelGameObject.layer, m_camera);

                                            lDrawnMeshes.Add(meshFilter.sharedMesh);

                                            if (!lDrawnMaterials.Contains(oLevelGameObject.renderer.sharedMaterials[nMatCount]))
                                            {
                                                lDrawnMaterials.Add(oLevelGameObject.renderer.sharedMaterials[nMatCount]);
                                            }
                                        }
                                    }
                                    else if (oLevelGameObject.renderer.sharedMaterials[nMatCount].mainTexture != null &&
                                        !lDrawnMaterials.Contains(oLevelGameObject.renderer.sharedMaterials[nMatCount]))
                                    {
                                        {
                                            Graphics.DrawMesh(m_preWarmerMesh, GetCameraLookPoint(), Quaternion.identity, oLevelGameObject.renderer.sharedMaterials[nMatCount], oLevelGameObject.layer, m_camera);

                                            lDrawnMaterials.Add(oLevelGameObject.renderer.sharedMaterials[nMatCount]);
                                        }
                                    }

                                }
                            }

                        }
                    }
                }
            }

            lDrawnMeshes.Clear();
            lDrawnMaterials.Clear();

            m_nPreWarmRenderFrame--;

            // The HUD fades in after the last prewarm frame.
            if (m_nPreWarmRenderFrame == 0)
                m_ingameHUD.FadeIn();

            // Takes this frame back out of RealTime so prewarm frames are not counted.
            m_fRealTime -= m_fDeltaRealTime;
            m_fDeltaRealTime = 0.0f;
        }
    }

    /// <summary>
    /// Runs the slow-motion curve started by DoSlowMotion. Time scale falls by 2 per scaled second
    /// down to 0.1, the camera FOV is sent back to default, then time climbs by 2 per scaled second
    /// back to the default scale, which ends the effect. Because Time.deltaTime is scaled, both
    /// ramps take longer in real time as the scale drops. Fixed timestep is scaled in proportion:
    /// scale 0.1 with defaults 1 and 0.02 gives 0.002, keeping physics steps per real second
    /// constant. Nothing changes while paused.
    /// </summary>
    void UpdateSlowMotion()
    {
        if (m_bIsPaused)
            return;

        // Do the slow mo
        if (m_bDoSlowMotion)
        {
            if (!m_bSlowMoSpeedUpTime)
            {
                Time.timeScale -= Time.deltaTime * k_fSlowMoTimeSlowdownSpeed;
                Time.timeScale = Mathf.Max(Time.timeScale, k_fSlowMoTimeScale);

                // Mathf.Max sets the value exactly to k_fSlowMoTimeScale, so this equality test
                // can be met.
                if (Time.timeScale == k_fSlowMoTimeScale)
                {
                    m_bSlowMoSpeedUpTime = true;
                    GetCameraScript().m_fTargetFOV = GetCameraScript().m_fDefaultFOV;
                }
            }
            else
            {
                Time.timeScale += Time.deltaTime * k_fSlowMoTimeSpeedupSpeed;
                Time.timeScale = Mathf.Min(Time.timeScale, GetDefaultTimeScale());

                if (Time.timeScale == GetDefaultTimeScale())
                {
                    m_bDoSlowMotion = false;
                    m_bSlowMoSpeedUpTime = false;
                }
            }

            Time.fixedDeltaTime = (Time.timeScale / GetDefaultTimeScale()) * GetDefaultFixedUpdate();
        }
        // End Slow Mo
    }

    /// <summary>
    /// Per-frame driver. It advances the clamped real-time clock, runs the prewarm, tile and
    /// slow-motion steps, then acts on the current level state. Some branches return early, which
    /// skips the rest of the frame.
    /// </summary>
    void Update()
    {
        m_fDeltaRealTime = Mathf.Min((Time.realtimeSinceStartup - m_fLastUpdateRealTime), k_fMaxDeltaRealTime);
        m_fRealTime += m_fDeltaRealTime;
        m_fLastUpdateRealTime = Time.realtimeSinceStartup;

        UpdatePreWarmRender();

        UpdateTiles();

        UpdateSlowMotion();

        switch (m_eLevelState)
        {
            case ELevelState.k_eNone:
                {
                }
                break;

            case ELevelState.k_eIntro:
                {
                    // Intro ends when there is no cutscene or less than 0.5 s of it is left,
                    // leaving that last half second for the slow-motion transition. Outside the
                    // tutorial, a click skips to the same point.
                    if (m_introCutscene == null || m_introCutscene.GetTimeFromEnd() < k_fIntroSlowMoTime)
                        ChangeLevelState(ELevelState.k_eWaitToPlay);

                    if (m_introCutscene != null && Input.GetMouseButtonDown(0) && GameManager.Get.CurrentLevelType != GameManager.ELevelType.k_eTutorial)
                    {
                        m_introCutscene.Skip(k_fIntroSlowMoTime);
                        ChangeLevelState(ELevelState.k_eWaitToPlay);
                    }
                }
                break;

            case ELevelState.k_eWaitToPlay:
                {
                    // While paused, the time scale set by PauseGame is left untouched.
                    if (m_bIsPaused)
                        return;

                    // While the 0.5 s intro timer runs, time scale drops toward 0.1; afterwards
                    // time is frozen at scale 0 until input arrives. The timer counts scaled time,
                    // so it lasts longer in real time as the scale falls.
                    if (m_fIntroSlowMoTimer > 0.0f)
                    {
                        m_fIntroSlowMoTimer -= Time.deltaTime;
                        Time.timeScale -= Time.deltaTime * k_fIntroTimeSlowdownSpeed;
                        Time.timeScale = Mathf.Max(Time.timeScale, k_fIntroTimeScale);
                        Time.fixedDeltaTime = (Time.timeScale / GetDefaultTimeScale()) * GetDefaultFixedUpdate();
                    }
                    else
                    {
                        Time.timeScale = 0.0f;
                        Time.fixedDeltaTime = m_fDefaultFixedUpdate;
                    }


                    // Any key or tap that is not on the pause button starts play. In the tutorial,
                    // only a touch that Tutorial.UnPauseTutorial accepts starts play.
                    if (Input.anyKeyDown && !m_ingameHUD.IsOnPauseButton(Input.mousePosition))
                    {
                        if (GameManager.Get.CurrentLevelType == GameManager.ELevelType.k_eTutorial)
                        {
                            Tutorial tutorial = GetComponent<Tutorial>();
                            if (tutorial != null)
                            {
                                for (int i = 0; i < Input.touchCount; ++i)
                                {
                                    Touch touch = Input.GetTouch(i);
                                    if (tutorial.UnPauseTutorial(touch.position))
                                    {
                                        ChangeLevelState(ELevelState.k_ePlaying);
                                    }
                                }
                            }
                        }
                        else
                        {
                            ChangeLevelState(ELevelState.k_ePlaying);
                        }

                        if (InputRecieved != null)
                            InputRecieved();
                    }
                }
                break;

            case ELevelState.k_ePlaying:
                {
                    // The camera offset follows player 1's steering column every frame.
                    if (m_carPhysics1 != null)
                        m_cameraScript.m_vLocalTargetOffset = m_carPhysics1.LocalSteeringColumn;

                    // Play time stops once an end is declared, which also fixes the time part of
                    // the score.
                    if (m_fSuccessTimer == 0.0f && m_fFailureTimer == 0.0f)
                        m_fLevelPlayTime += Time.deltaTime;

                    // Need to check if player is dead...
                    if (!IsAlive(GetPlayer1()) && !IsAlive(GetPlayer2()))
                    {
                        // A missing player counts as not alive, so in one-player mode this depends
                        // on player 1 alone.
                        OnLevelFailure(m_sDeadFailMessage);
                    }

                    // Need to check if player is out of bounds
                    if (m_bIsOutOfBounds)
                    {
                        // Fails only after out-of-bounds has lasted m_fOutOfBoundsFailTime of play
                        // time with no frame back in bounds. With 3 s, going out at play time 40
                        // fails once play time passes 43.
                        if (m_fLevelPlayTime > m_fOutOfBoundsFailTimer)
                        {
                            OnLevelFailure(m_sOutOfBoundsFailMessage);
                        }
                    }
                    else
                    {
                        m_fOutOfBoundsFailTimer = m_fLevelPlayTime + m_fOutOfBoundsFailTime;
                    }

                    // Success and failure take effect k_fLevelCompleteDelay after being declared.
                    if (m_fSuccessTimer > 0.0f && Time.time > m_fSuccessTimer)
                        ChangeLevelState(ELevelState.k_eOutro);
                    else if (m_fFailureTimer > 0.0f && Time.time > m_fFailureTimer)
                        ChangeLevelState(ELevelState.k_eFail);


                    // Keyboard shortcuts: t changes the tutorial state, 1 forces success, 2 forces
                    // failure, and 3 sets player 1 to 1 health.
                    if (Input.GetKeyDown("t"))
                    {
                        Tutorial tutorial = GetComponent<Tutorial>();
                        if (tutorial != null)
                            tutorial.ChangeState();
                    }

                    if (Input.GetKeyDown("1"))
                    {
                        OnLevelSuccess("SUCCESS!");
                    }

                    if (Input.GetKeyDown("2"))
                    {
                        OnLevelFailure("FAILED!");
                    }

                    if (Input.GetKeyDown("3"))
                    {
                        m_carPhysics1.SetHealth(1, false);
                    }


                    // SuperCop ends once its expiry time has passed.
                    if (m_bSuperCopActive && Time.time > m_fSuperCopActiveTime)
                    {
                        TurnOffSuperCop();
                    }


                    if (Input.anyKeyDown && InputRecieved != null)
                    {
                        InputRecieved();
                    }
                }
                break;

            case ELevelState.k_eOutro:
                {
                    // Replays the outro cutscene each time it finishes, so it loops until the
                    // state changes.
                    if (m_outroCutscene != null && m_outroCutscene.IsFinished())
                        m_outroCutscene.Play();
                }
                break;

            case ELevelState.k_eFail:
                {
                }
                break;

            case ELevelState.k_eRestart:
                {
                    if (m_outroCutscene != null && m_outroCutscene.IsFinished())
                        m_outroCutscene.Play();

                    // Waits for the fade started on entering Restart before acting.
                    if (!m_ingameHUD.IsFading())
                    {
                        ResetGlobals();

                        // A rental vehicle with no uses left cannot restart: the current level is
                        // requested and the level is unloaded instead. Otherwise one rental use is
                        // spent, audio is unpaused and the level is reloaded.
                        if (GameManager.Get.IsCurrentVehicleARental() && GameManager.Get.GetRentalLength() == 0)
                        {
                            GameManager.Get.NextLevelRequested = GameManager.Get.CurrentLevelIndex;
                            GameManager.Get.UnloadLevel();
                            return;
                        }
                        else
                        {
                            if (GameManager.Get.IsCurrentVehicleARental())
                                GameManager.Get.UseRentalVehicle();

                            AudioListener.pause = false;
                            GameManager.Get.ReloadLevel();
                        }
                    }

                    GameManager.Get.NextLevelRequested = null;
                }
                break;

            case ELevelState.k_eExit:
                {
                    if (m_outroCutscene != null && m_outroCutscene.IsFinished())
                        m_outroCutscene.Play();

                    if (!m_ingameHUD.IsFading())
                    {
                        ResetGlobals();

                        GameManager.Get.UnloadLevel();
                    }

                    GameManager.Get.NextLevelRequested = null;
                }
                break;

            case ELevelState.k_eExitToNext:
                {
                    if (m_outroCutscene != null && m_outroCutscene.IsFinished())
                        m_outroCutscene.Play();

                    if (!m_ingameHUD.IsFading())
                    {
                        ResetGlobals();

                        // GetNextLevel returns -1 when there is no next level, which is stored as
                        // a null request.
                        int nextLevelIndex = GameManager.Get.GetNextLevel(false);
                        if (nextLevelIndex == -1)
                        {
                            GameManager.Get.NextLevelRequested = null;
                        }
                        else
                        {
                            GameManager.Get.NextLevelRequested = nextLevelIndex;
                        }

                        GameManager.Get.UnloadLevel();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Clears the out-of-bounds flag each physics step; it only stays true if PlayerOutOfBounds
    /// sets it again.
    /// </summary>
    public void FixedUpdate()
    {
        m_bIsOutOfBounds = false;
    }

    /// <summary>
    /// Runs the leaving actions of the current state, then the entering actions of the new one, and
    /// only then stores the new state. Code called during entry therefore still sees the old state.
    /// Calling it with the current state runs both halves again.
    /// </summary>
    public void ChangeLevelState(ELevelState eNewLevelState)
    {
        switch (m_eLevelState)
        {
            case ELevelState.k_eNone:
                {
                }
                break;

            case ELevelState.k_eIntro:
                {
                    // Leaving Intro in two-player mode puts player 2 back beside player 1 and
                    // reactivates it after the cutscene hid it. It then stops the car and
                    // reapplies the control layout.
                    if (m_oPlayer1 != null && m_oPlayer2 != null && GameManager.Get.In2PlayerMode)
                    {
                        m_oPlayer2.transform.position = m_oPlayer1.transform.position + m_oPlayer1.transform.right * (float)k_f2PlayerOffset;
                        m_oPlayer2.transform.rotation = m_oPlayer1.transform.rotation;
                        m_oPlayer2.SetActiveRecursively(true);
                        m_carPhysics2.Halt();

                        SetupPlayerControls();
                    }
                }
                break;

            case ELevelState.k_eWaitToPlay:
                {
                    // Leaving WaitToPlay restores normal time and the camera limits saved on intro
                    // entry.
                    Time.timeScale = m_fDefaultTimeScale;
                    Time.fixedDeltaTime = m_fDefaultFixedUpdate;
                    m_cameraScript.m_fMaxDistance = m_fOrgCameraMaxDistance;
                    m_cameraScript.m_fMaxSpeed = m_fOrgCameraMaxSpeed;
                    m_cameraScript.m_fMaxRotationSpeed = m_fOrgCameraMaxRotationSpeed;
                    m_cameraScript.m_bIgnoreTimeScale = false;
                }
                break;

            case ELevelState.k_ePlaying:
                {
                    SetEnableCameraCollision(false);
                }
                break;

            case ELevelState.k_eOutro:
                {
                    // The outro cutscene keeps playing into Restart, Exit and ExitToNext, whose
                    // Update branches replay it; a move to any other state stops it.
                    if (m_outroCutscene != null && eNewLevelState != ELevelState.k_eRestart && eNewLevelState != ELevelState.k_eExit && eNewLevelState != ELevelState.k_eExitToNext)
                    {
                        m_outroCutscene.Stop();
                    }
                }
                break;

            case ELevelState.k_eFail:
                {
                    // Dropping the outro cutscene after a failure keeps later states from playing
                    // it or handing control to it.
                    m_outroCutscene = null;
                }
                break;

            case ELevelState.k_eRestart:
                break;

            case ELevelState.k_eExit:
            case ELevelState.k_eExitToNext:
                {
                }
                break;
        }

        switch (eNewLevelState)
        {
            case ELevelState.k_eNone:
                {
                }
                break;

            case ELevelState.k_eIntro:
                {
                    // Player 2 is hidden only when an intro cutscene actually plays.
                    if (m_introCutscene != null)
                    {
                        m_introCutscene.Play();
                        if (m_oPlayer2 != null && GameManager.Get.In2PlayerMode)
                        {
                            m_oPlayer2.SetActiveRecursively(false);
                        }
                    }

                    if (m_bIntroSlowMoTransition)
                        m_fIntroSlowMoTimer = k_fIntroSlowMoTime;

                    // Saves the camera's own limits before replacing them with the slow, distant
                    // intro limits; leaving WaitToPlay restores them.
                    m_fOrgCameraMaxDistance = m_cameraScript.m_fMaxDistance;
                    m_fOrgCameraMaxSpeed = m_cameraScript.m_fMaxSpeed;
                    m_fOrgCameraMaxRotationSpeed = m_cameraScript.m_fMaxRotationSpeed;
                    m_cameraScript.m_fMaxDistance = k_fIntroCameraMaxDistance;
                    m_cameraScript.m_fMaxSpeed = k_fIntroCameraMaxSpeed;
                    m_cameraScript.m_fMaxRotationSpeed = k_fIntroCameraMaxRotationSpeed;
                    m_cameraScript.m_bIgnoreTimeScale = true;

                    m_ingameHUD.TransitionToIntroState();
                }
                break;

            case ELevelState.k_eWaitToPlay:
                {
                    m_ingameHUD.TransitionToPlayingState();

                    // The GO countdown message shows only when no Tutorial component is present.
                    Tutorial t = GetComponent<Tutorial>();
                    if (t == null)
                        m_ingameHUD.PulseCountdownMessage(m_nGoTextID, m_oPlayer1.transform.position);
                }
                break;

            case ELevelState.k_ePlaying:
                {
                    SetEnableCameraCollision(true);
                }
                break;

            case ELevelState.k_eOutro:
                {
                    // The run is scored and completion is reported before anything else changes on
                    // outro entry.
                    m_bNewRecordTimeAchieved = GameManager.Get.CurrentLevelComplete(CalcLevelScore());

                    // The camera switches to the nearest target object, if any targets were set.
                    GameObject targetToFollow = GetClosestTargetObject(GetCameraLookPoint(), Mathf.Infinity);

                    if (targetToFollow != null)
                    {
                        m_cameraScript.m_tTarget = targetToFollow.transform;
                    }

                    // Felon chase AIs are sent after a randomly chosen traffic car and do not
                    // stop. The others head for the camera's new target and stop when they reach
                    // it.
                    foreach (ChaseAI chaseAI in m_allChaseAI)
                    {
                        if (Get.IsAFelon(chaseAI.gameObject))
                        {
                            TrafficAI[] aTraffic = TrafficManager.Get.GetAllTrafficAI();

                            if (aTraffic != null && aTraffic.Length > 0)
                            {
                                int nChosenIndex = (int)(UnityEngine.Random.value * (aTraffic.Length - 1));

                                chaseAI.m_tTarget = aTraffic[nChosenIndex].transform;
                                chaseAI.m_bStopWhenReachTarget = false;
                            }
                        }
                        else
                        {
                            chaseAI.m_tTarget = m_cameraScript.m_tTarget;
                            chaseAI.m_bStopWhenReachTarget = true;
                        }
                    }

                    if (m_carPhysics1 != null)
                        m_carPhysics1.Halt();
                    if (m_carPhysics2 != null)
                        m_carPhysics2.Halt();

                    if (m_outroCutscene != null)
                        m_outroCutscene.Play();

                    // SendMessage calls the method of this name on every component of this
                    // GameObject.
                    SendMessage("ShowSuccess", m_sLevelCompleteMessage);

                    m_ingameHUD.TransitionToOutroState();
                }
                break;

            case ELevelState.k_eFail:
                {
                    SendMessage("PauseFailure", m_sLevelCompleteMessage);

                    GameManager.Get.CurrentLevelFailed(CalcLevelScore(), m_sLevelCompleteMessage);

                    m_ingameHUD.TransitionToOutroState();
                }
                break;

            case ELevelState.k_eRestart:
                {
                    m_ingameHUD.TransitionToOutroState();
                    // Restart, Exit and ExitToNext all fade to black over k_fLevelCompleteDelay;
                    // Update waits for the fade before acting.
                    m_ingameHUD.FadeOutToBlack(k_fLevelCompleteDelay);
                }
                break;

            case ELevelState.k_eExit:
            case ELevelState.k_eExitToNext:
                {
                    AudioListener.pause = false;

                    m_ingameHUD.TransitionToOutroState();
                    m_ingameHUD.FadeOutToBlack(k_fLevelCompleteDelay);
                }
                break;
        }

        m_eLevelState = eNewLevelState;
    }

    /// <summary>
    /// Chooses the control layout. Two players share joypad controls on opposite hands; the
    /// tutorial forces push control with the path drawn. Otherwise the player's saved control type,
    /// arrow setting and handedness apply. Nothing happens without player 1's ControlManager; in
    /// every other case the HUD swaps sides.
    /// </summary>
    public void SetupPlayerControls()
    {
        ControlManager player1Controls = GetPlayer1() != null ? GetPlayer1().GetComponent<ControlManager>() : null;
        ControlManager player2Controls = GetPlayer2() != null ? GetPlayer2().GetComponent<ControlManager>() : null;

        if (player1Controls == null)
            return;

        if (GameManager.Get.In2PlayerMode && player2Controls != null)
        {
            player1Controls.SelectControlType(GameManager.EControlType.kJoyPad, true, false);
            player1Controls.SetControlsLeftHanded(true);

            player2Controls.SelectControlType(GameManager.EControlType.kJoyPad, false, true);
            player2Controls.SetControlsLeftHanded(false);

            m_ingameHUD.SwitchSides();
        }
        else if (GameManager.Get.CurrentLevelType == GameManager.ELevelType.k_eTutorial)
        {
            player1Controls.SelectControlType(GameManager.EControlType.kPush, true, true);
            player1Controls.SetDrawPath(true);
            player1Controls.SetControlsLeftHanded(GameManager.Get.IsControlLeftHanded);

            m_ingameHUD.SwitchSides();
        }
        else
        {
            player1Controls.SelectControlType(GameManager.Get.ControlType, true, true);
            player1Controls.SetDrawPath(GameManager.Get.IsDrawArrowOn);
            player1Controls.SetControlsLeftHanded(GameManager.Get.IsControlLeftHanded);

            m_ingameHUD.SwitchSides();
        }
    }

    /// <summary>
    /// The path is shown only when it is both requested here and enabled in the settings.
    /// </summary>
    public void DisplayDrawPath(bool bDraw)
    {
        ControlManager player1Controls = GetPlayer1() != null ? GetPlayer1().GetComponent<ControlManager>() : null;

        if (player1Controls == null)
            return;

        player1Controls.SetDrawPath(bDraw && GameManager.Get.IsDrawArrowOn);
    }


    public void DisplayTouchPad(bool bDraw)
    {
        ControlManager player1Controls = GetPlayer1() != null ? GetPlayer1().GetComponent<ControlManager>() : null;

        if (player1Controls == null)
            return;

        player1Controls.SetTouchPad(bDraw);
    }

    public void PerformFlash()
    {
        m_ingameHUD.Flash(1.0f);
    }

    public bool IsFading()
    {
        return m_ingameHUD.IsFading();
    }

    public bool IsFlashing()
    {
        return m_ingameHUD.IsFlashing();
    }

    /// <summary>
    /// Saves the current time scale, then freezes time and audio. A second call while paused is
    /// ignored, so the saved scale is never overwritten with 0.
    /// </summary>
    public void PauseGame()
    {
        if (m_bIsPaused)
            return;

        m_fSavedTimeScale = Time.timeScale;
        Time.timeScale = 0.0f;
        AudioListener.pause = true;

        m_bIsPaused = true;
    }

    /// <summary>
    /// Restores the saved scale, which may be a slow-motion value, and pulses the GO message over
    /// player 1.
    /// </summary>
    public void UnPauseGame()
    {
        if (!m_bIsPaused)
            return;

        Time.timeScale = m_fSavedTimeScale;
        AudioListener.pause = false;
        m_ingameHUD.PulseCountdownMessage(m_nGoTextID, m_oPlayer1.transform.position);
        m_ingameHUD.UnPause();

        m_bIsPaused = false;
    }

    /// <summary>
    /// Starts the slow-motion curve with a zoomed FOV; ignored while a curve is already running.
    /// </summary>
    public void DoSlowMotion()
    {
        if (!m_bDoSlowMotion)
        {
            m_bSlowMoSpeedUpTime = false;
            GetCameraScript().m_fTargetFOV = k_fSlowMoCameraZoomFOV;
            m_bDoSlowMotion = true;
        }
    }

    public void Restart()
    {
        ChangeLevelState(ELevelState.k_eRestart);
    }

    /// <summary>
    /// Falls back to a plain exit when there is no next level.
    /// </summary>
    public void Exit(bool bToNextLevel = false)
    {
        if (bToNextLevel && GameManager.Get.GetNextLevel(false) != -1)
            ChangeLevelState(ELevelState.k_eExitToNext);
        else
            ChangeLevelState(ELevelState.k_eExit);
    }

    /// <summary>
    /// When the app is paused during live play, opens the pause menu through the PauseMenu on this
    /// object.
    /// </summary>
    void OnApplicationPause(bool bPause)
    {
        if (bPause && !IsPaused && m_eLevelState == ELevelState.k_ePlaying)
        {
            PauseMenu menu = gameObject.GetComponent<PauseMenu>();
            menu.PauseInMenu();
        }
    }

    /// <summary>
    /// Searches only the tiles overlapping a square of side 2 × fRadius around vPos and returns the
    /// nearest junction within fRadius, or null. A negative radius defaults to half the larger tile
    /// size, 50 for 100-unit tiles. Infinity becomes the full grid extent so the squared radius
    /// stays finite. Ties go to the junction found later.
    /// </summary>
    public RoadAIJunction GetClosestJunction(Vector3 vPos, float fRadius = -1.0f)
    {
        if (fRadius < 0.0f)
            fRadius = Mathf.Max(m_fTileSizeX, m_fTileSizeZ) * 0.5f;

        if (fRadius == Mathf.Infinity)
            fRadius = Mathf.Max(m_fTileSizeX * m_nTileArraySizeX, m_fTileSizeZ * m_nTileArraySizeZ);

        float fMinTileX = vPos.x - fRadius;
        float fMinTileZ = vPos.z - fRadius;
        float fMaxTileX = vPos.x + fRadius;
        float fMaxTileZ = vPos.z + fRadius;

        int nTileXMin = Mathf.Clamp((int)((fMinTileX - m_worldBoundsMin.x) / m_fTileSizeX), 0, m_nTileArraySizeX - 1);
        int nTileZMin = Mathf.Clamp((int)((fMinTileZ - m_worldBoundsMin.z) / m_fTileSizeZ), 0, m_nTileArraySizeZ - 1);
        int nTileXMax = Mathf.Clamp((int)((fMaxTileX - m_worldBoundsMin.x) / m_fTileSizeX), 0, m_nTileArraySizeX - 1);
        int nTileZMax = Mathf.Clamp((int)((fMaxTileZ - m_worldBoundsMin.z) / m_fTileSizeZ), 0, m_nTileArraySizeZ - 1);

        RoadAIJunction closestRoadAIJunction = null;
        float fClosestDistanceSq = fRadius * fRadius;

        for (int nTileX = nTileXMin; nTileX <= nTileXMax; nTileX++)
        {
            for (int nTileZ = nTileZMin; nTileZ <= nTileZMax; nTileZ++)
            {
                int nTileArrayIndex = (nTileX * m_nTileArraySizeZ) + nTileZ;

                foreach (RoadAIJunction roadAIJunction in m_tileArray[nTileArrayIndex].m_lRoadAIJunctions)
                {
                    Vector3 vDelta = roadAIJunction.transform.position - vPos;
                    float fDeltaSq = vDelta.sqrMagnitude;

                    if (fDeltaSq <= fClosestDistanceSq)
                    {
                        closestRoadAIJunction = roadAIJunction;
                        fClosestDistanceSq = fDeltaSq;
                    }
                }
            }
        }

        return closestRoadAIJunction;
    }

    /// <summary>
    /// Linear scan of the DriveAI list captured in Awake, with the same default radius; destroyed
    /// entries are skipped.
    /// </summary>
    public DriveAI GetClosestDriveAI(Vector3 vPos, float fRadius = -1.0f)
    {
        if (fRadius < 0.0f)
            fRadius = Mathf.Max(m_fTileSizeX, m_fTileSizeZ) * 0.5f;

        DriveAI closestDriveAI = null;
        float fClosestDistanceSq = fRadius * fRadius;

        foreach (DriveAI driveAI in m_allDriveAI)
        {
            if (driveAI != null)
            {
                Vector3 vDelta = driveAI.transform.position - vPos;
                float fDeltaSq = vDelta.sqrMagnitude;

                if (fDeltaSq <= fClosestDistanceSq)
                {
                    closestDriveAI = driveAI;
                    fClosestDistanceSq = fDeltaSq;
                }
            }
        }

        return closestDriveAI;
    }

    /// <summary>
    /// Like GetClosestDriveAI, but only considers DriveAI objects that IsAFelon accepts.
    /// </summary>
    public GameObject GetClosestFelon(Vector3 vPos, float fRadius = -1.0f)
    {
        if (fRadius < 0.0f)
            fRadius = Mathf.Max(m_fTileSizeX, m_fTileSizeZ) * 0.5f;

        GameObject closestFelonAI = null;
        float fClosestDistanceSq = fRadius * fRadius;

        foreach (DriveAI driveAI in m_allDriveAI)
        {
            if (driveAI != null && IsAFelon(driveAI.gameObject))
            {
                Vector3 vDelta = driveAI.transform.position - vPos;
                float fDeltaSq = vDelta.sqrMagnitude;

                if (fDeltaSq <= fClosestDistanceSq)
                {
                    closestFelonAI = driveAI.gameObject;
                    fClosestDistanceSq = fDeltaSq;
                }
            }
        }

        return closestFelonAI;
    }

    /// <summary>
    /// Returns the nearest object in the current target list within the radius, or null when no
    /// targets are set.
    /// </summary>
    public GameObject GetClosestTargetObject(Vector3 vPos, float fRadius = -1.0f)
    {
        if (m_allTargets == null)
        {
            return null;
        }

        if (fRadius < 0.0f)
            fRadius = Mathf.Max(m_fTileSizeX, m_fTileSizeZ) * 0.5f;

        GameObject closestGameObject = null;
        float fClosestDistanceSq = fRadius * fRadius;

        foreach (GameObject targetObject in m_allTargets)
        {
            if (targetObject != null)
            {
                Vector3 vDelta = targetObject.transform.position - vPos;
                float fDeltaSq = vDelta.sqrMagnitude;

                if (fDeltaSq <= fClosestDistanceSq)
                {
                    closestGameObject = targetObject;
                    fClosestDistanceSq = fDeltaSq;
                }
            }
        }

        return closestGameObject;
    }

    #endregion

    #region Queries

    /// <summary>
    /// Static accessors read g_instance directly, so with no LevelManager alive they throw
    /// NullReferenceException; Get itself returns null.
    /// </summary>
    public static LevelManager Get
    {
        get { return g_instance; }
    }

    public static ELevelState State
    {
        get { return g_instance.m_eLevelState; }
    }

    public static bool IsPaused
    {
        get { return g_instance.m_bIsPaused; }
    }


    public static float PlayTime
    {
        get { return g_instance.m_fLevelPlayTime; }
    }

    public static float RealTime
    {
        get { return g_instance.m_fRealTime; }
    }

    public static float DeltaRealTime
    {
        get { return g_instance.m_fDeltaRealTime; }
    }

    public static Camera GetCamera()
    {
        return g_instance.m_camera;
    }

    public static Transform GetCameraTransform()
    {
        return g_instance.m_tCameraTransform;
    }

    public static CameraScript GetCameraScript()
    {
        return g_instance.m_cameraScript;
    }

    public static GameObject GetPlayer1()
    {
        return g_instance.m_oPlayer1;
    }

    public static GameObject GetPlayer2()
    {
        return g_instance.m_oPlayer2;
    }

    public static float GetDefaultTimeScale()
    {
        return g_instance.m_fDefaultTimeScale;
    }

    public static float GetDefaultFixedUpdate()
    {
        return g_instance.m_fDefaultFixedUpdate;
    }

    /// <summary>
    /// Road height plus the configured offset; GetCameraLookPoint uses it as the ground plane.
    /// </summary>
    public static float GetRoadHeight()
    {
        return g_instance.m_fRoadHeight + g_instance.m_fRoadHeightOffset;
    }


    /// <summary>
    /// Replaces the target list and turns on the target marker of every target that has a CarVFX.
    /// </summary>
    public static void SetTargets(GameObject[] oNewTargets)
    {
        g_instance.m_allTargets = oNewTargets;
        if (g_instance.m_allTargets != null)
        {
            foreach (GameObject g in g_instance.m_allTargets)
            {
                CarVFX vfx = g.GetComponent<CarVFX>();
                if (vfx)
                {
                    vfx.UseTargetMarker = true;
                }
            }
        }
    }

    /// <summary>
    /// Makes oNewTarget the only target, reusing a one-element array when there is one.
    /// </summary>
    public static void SetTarget(GameObject oNewTarget)
    {
        if (g_instance.m_allTargets == null || g_instance.m_allTargets.Length > 1)
        {
            g_instance.m_allTargets = new GameObject[1];
        }

        g_instance.m_allTargets[0] = oNewTarget;

        if (g_instance.m_allTargets != null)
        {
            foreach (GameObject g in g_instance.m_allTargets)
            {
                CarVFX vfx = g.GetComponent<CarVFX>();
                if (vfx)
                {
                    vfx.UseTargetMarker = true;
                }
            }
        }
    }

    public static void ClearTargets()
    {
        g_instance.m_allTargets = null;
    }

    public static DonutController[] GetAllDonuts()
    {
        return g_instance.m_donuts;
    }

    public static GameObject[] GetAllTargets()
    {
        return g_instance.m_allTargets;
    }

    public static ChaseAI[] GetAllChaseAI()
    {
        return g_instance.m_allChaseAI;
    }

    /// <summary>
    /// Audio pitch follows time scale but never drops below 0.1, including while paused at scale 0.
    /// </summary>
    public static float GetAudioPitch()
    {
        return Mathf.Max(Time.timeScale, k_fMinAudioPitch);
    }

    public static bool IsRecordTime()
    {
        return g_instance.m_bNewRecordTimeAchieved;
    }


    public int StunnersAvailable
    {
        get { return m_nStunnersAvailable; }
    }

    public bool StunnerActive
    {
        get { return m_bStunnerActive; }
    }

    public int InstaRamsAvailable
    {
        get { return m_nInstaRamsAvailable; }
    }

    public int SuperCopsAvailable
    {
        get { return m_nSuperCopsAvailable; }
    }

    public bool IsSuperCopOn
    {
        get { return m_bSuperCopActive; }
    }

    public float SuperCopTime
    {
        // Seconds of SuperCop left, or 0 when it is off.
        get { return m_bSuperCopActive ? m_fSuperCopActiveTime - Time.time : 0f; }
    }


    /// <summary>
    /// Projects the camera's forward ray down to the road height and caches the result for the rest
    /// of the frame. Example: a camera 20 units above road height looking 30° down (forward y =
    /// -0.5) gives 20 / 0.5 = 40 units along the ray. A perfectly level camera yields the world
    /// origin.
    /// </summary>
    public Vector3 GetCameraLookPoint()
    {
        if (m_nCurrentCameraLookPointFrame != Time.frameCount)
        {
            Vector3 vCameraForward = m_tCameraTransform.forward;
            Vector3 vCameraDirection = vCameraForward.normalized;

            // Avoid the division by zero here and just say that this is based around 0,0,0 if there is no direction
            if (vCameraDirection.y == 0.0f)
            {
                m_vCurrentCameraLookPoint = Vector3.zero;
            }
            // Important to take the abs of the distance because we need to
            // project a point in the direction we are currently looking,
            // which is back towards the road if the y direction is negative
            else
            {
                float fYDistance = (m_tCameraTransform.position.y - GetRoadHeight());
                float fDistance = fYDistance / Mathf.Abs(vCameraDirection.y);

                m_vCurrentCameraLookPoint = m_tCameraTransform.position + (vCameraDirection * fDistance);
            }

            m_nCurrentCameraLookPointFrame = Time.frameCount;
        }

        return m_vCurrentCameraLookPoint;
    }

    /// <summary>
    /// Toggles every collider under the camera root; they are off outside Playing.
    /// </summary>
    public void SetEnableCameraCollision(bool bEnable)
    {
        if (m_oCameraRoot == null)
            return;

        Collider[] colliders = m_oCameraRoot.GetComponentsInChildren<Collider>();

        foreach (Collider collider in colliders)
            collider.enabled = bEnable;
    }

    /// <summary>
    /// Checks a CameraScript component on this manager's own GameObject; returns false when it has
    /// none.
    /// </summary>
    public bool IsCameraFollowing(GameObject oObject)
    {
        CameraScript cameraScript = GetComponent<CameraScript>();

        if (cameraScript != null)
        {
            if (cameraScript.m_tTarget == oObject.transform ||
                cameraScript.m_tTarget2 == oObject.transform)
                return true;
        }

        return false;
    }

    public bool IsAPlayer(GameObject oObject)
    {
        if (oObject == m_oPlayer1 || oObject == m_oPlayer2)
            return true;

        return false;
    }

    // Need to call this if trying to do target only logic rather than chase logic
    public bool IsATarget(GameObject oObject)
    {
        // Matches by identity against the current target list; returns false when no list is set.
        if (m_allTargets == null || oObject == null)
            return false;

        foreach (GameObject targetObject in m_allTargets)
            if (targetObject == oObject)
                return true;

        return false;
    }

    /// <summary>
    /// Decides which side an object is on. Targets count as felons, except in escort levels, where
    /// that flips. Otherwise an object with a ChaseAI is a felon when it chases either player, or,
    /// in escort levels, when it chases anything else. Objects with no ChaseAI or no chase target
    /// are never felons.
    /// </summary>
    public bool IsAFelon(GameObject oObject)
    {
        if (oObject == null)
            return false;

        // Is the object a target? if so then it is by default an enemy given...
        if (IsATarget(oObject))
        {
            return !(GameManager.Get.GetLevelType(GameManager.Get.CurrentLevelIndex) == GameManager.ELevelType.k_eEscort);
        }

        // Is the object chasing the player?
        ChaseAI chaseAI = oObject.GetComponent<ChaseAI>();

        if (chaseAI == null || chaseAI.m_tTarget == null)
            return false;

        if (chaseAI.m_tTarget.gameObject == m_oPlayer1 || chaseAI.m_tTarget.gameObject == m_oPlayer2)
        {
            return true;
        }
        else
        {
            return (GameManager.Get.GetLevelType(GameManager.Get.CurrentLevelIndex) == GameManager.ELevelType.k_eEscort) ? true : false;
        }
    }

    public bool IsACar(GameObject oObject)
    {
        if (oObject == null)
            return false;

        CarPhysics carPhysics = oObject.GetComponent<CarPhysics>();

        if (carPhysics != null)
            return true;

        return false;
    }

    /// <summary>
    /// Null or inactive objects are not alive. Cars are not alive at zero or less health unless
    /// immortal. Active objects without CarPhysics count as alive.
    /// </summary>
    public bool IsAlive(GameObject oObject)
    {
        if (oObject == null || oObject.active == false)
            return false;

        CarPhysics carPhysics = oObject.GetComponent<CarPhysics>();

        if (carPhysics != null && carPhysics.GetHealth() <= 0 && !carPhysics.m_bImmortal)
            return false;

        return true;
    }

    /// <summary>
    /// Tells other scripts whether to leave an object alone. Players are locked throughout Intro,
    /// WaitToPlay and the exit states, and during Playing once an end is declared. Other objects
    /// are controlled only while the matching cutscene is unfinished and claims them. In Fail it
    /// returns false for everything.
    /// </summary>
    public bool IsCutsceneControlling(GameObject oObject)
    {
        switch (m_eLevelState)
        {
            case ELevelState.k_eIntro:
            case ELevelState.k_eWaitToPlay:
                {
                    // Hack to lock the players in place
                    if (oObject == GetPlayer1() || oObject == GetPlayer2())
                        return true;

                    if (m_introCutscene != null && !m_introCutscene.IsFinished())
                        return m_introCutscene.IsControlling(oObject);
                }
                break;

            case ELevelState.k_ePlaying:
                {
                    if (m_fSuccessTimer != 0 || m_fFailureTimer != 0)
                    {
                        if (oObject == GetPlayer1() || oObject == GetPlayer2())
                            return true;
                    }
                }
                break;

            case ELevelState.k_eOutro:
            case ELevelState.k_eRestart:
            case ELevelState.k_eExit:
            case ELevelState.k_eExitToNext:
                {
                    // Hack to lock the players in place
                    if (oObject == GetPlayer1() || oObject == GetPlayer2())
                        return true;

                    // if m_outroCutscene == null we are failing
                    if (m_outroCutscene != null && !m_outroCutscene.IsFinished())
                        return m_outroCutscene.IsControlling(oObject);
                }
                break;
        }

        return false;
    }

    /// <summary>
    /// Checks horizontal distance only: a point 40 units from the look point (1600 &lt; 2500)
    /// counts as on screen, one 60 units away (3600) does not.
    /// </summary>
    public bool IsOnScreen(Vector3 vWorldPos)
    {
        Vector3 vCameraLookPoint = GetCameraLookPoint();
        Vector3 vDelta = (vWorldPos - vCameraLookPoint);
        vDelta.y = 0.0f;
        float fDistanceSq = vDelta.sqrMagnitude;

        if (fDistanceSq < k_fOnScreenCamDistSqr)
            return true;

        return false;
    }

    public bool IsARace()
    {
        EscapeRace escapeRace = GetComponent<EscapeRace>();

        if (escapeRace != null && escapeRace.enabled)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The HUD is wanted only in WaitToPlay and Playing.
    /// </summary>
    public bool IsHUDWanted()
    {
        switch (m_eLevelState)
        {
            case ELevelState.k_eWaitToPlay:
            case ELevelState.k_ePlaying:
                {
                    return true;
                }
            default:
                {
                    return false;
                }
        }
    }

    /// <summary>
    /// The game is over once an end is declared during Playing, and in every later state.
    /// </summary>
    public bool IsGameOver()
    {
        switch (m_eLevelState)
        {
            case ELevelState.k_ePlaying:
                {
                    if (m_fSuccessTimer != 0 || m_fFailureTimer != 0)
                        return true;
                }
                break;

            case ELevelState.k_eOutro:
            case ELevelState.k_eFail:
            case ELevelState.k_eRestart:
            case ELevelState.k_eExit:
            case ELevelState.k_eExitToNext:
                {
                    return true;
                }
        }

        return false;
    }

    /// <summary>
    /// Scoring events count only during Playing, before an end is declared.
    /// </summary>
    public bool CanScore()
    {
        if (m_eLevelState == ELevelState.k_ePlaying && m_fSuccessTimer == 0.0f && m_fFailureTimer == 0.0f)
            return true;

        return false;
    }

    #endregion

    #region Events

    /// <summary>
    /// Counts a takedown as felon or cop according to IsAFelon and shows the matching bulletin. A
    /// takedown sound plays on player 1's CarSound when the car is within on-screen range.
    /// </summary>
    public void ScoreTakedown(GameObject oCar, CarPhysics.ECollisionSide eTakedownSide = CarPhysics.ECollisionSide.k_eFront)
    {
        if (!CanScore())
            return;

        bool bIsFelon = IsAFelon(oCar);

        if (bIsFelon)
        {
            m_nNumFelonTakedowns++;
            m_ingameHUD.ShowBulletinTextID(m_nFelonTDBulletinID, true);
        }
        else
        {
            m_nNumCopTakedowns++;
            m_ingameHUD.ShowBulletinTextID(m_nCopTDBulletinID);
        }

        if (IsOnScreen(oCar.transform.position))
        {
            CarSound playerSound = m_oPlayer1.GetComponent<CarSound>();
            if (playerSound)
                playerSound.Takedown();
        }
    }

    /// <summary>
    /// bForceFelon counts a felon kill without consulting IsAFelon. bShowBulletin only suppresses
    /// the message, not the count.
    /// </summary>
    public void ScoreKill(GameObject oCar, bool bShowBulletin = true, bool bForceFelon = false)
    {
        if (!CanScore())
            return;

        bool bIsFelon = bForceFelon || IsAFelon(oCar);

        if (bIsFelon)
        {
            m_nNumFelonKills++;

            if (bShowBulletin)
            {
                m_ingameHUD.ShowBulletinTextID(m_nFelonKillBulletinID, true, true);
            }
        }
        else
        {
            m_nNumCopKills++;

            if (bShowBulletin)
            {
                m_ingameHUD.ShowBulletinTextID(m_nCopKillBulletinID, false, true);
            }
        }
    }

    public void ScoreDrift()
    {
        if (!CanScore())
            return;

        m_nNumDrifts += 1;
    }

    /// <summary>
    /// Sets the bit of the matching donut; the shift keeps only the low five bits of the index, so
    /// it stays within 32 bits. A controller not in m_donuts sets no bit but still shows the
    /// bulletin and returns true. Returns false only when scoring is closed.
    /// </summary>
    public bool ScoreDonutPiece(DonutController dc)
    {
        if (!CanScore())
            return false;

        for (int nCount = 0; nCount < m_donuts.Length; nCount++)
        {
            if (m_donuts[nCount] == dc)
            {
                m_nCollectedDonutPieces |= (1 << (nCount & 0x1F));

                break;
            }
        }

        m_ingameHUD.ShowBulletinTextID(m_nDonutPieceBulletinID, true);

        return true;
    }

    /// <summary>
    /// Marks the player out of bounds for the current physics step; the failure timer lives in the
    /// Playing branch of Update.
    /// </summary>
    public void PlayerOutOfBounds()
    {
        m_bIsOutOfBounds = true;

        m_ingameHUD.ShowBulletinTextID(m_nOutOfBoundsBulletinID);
    }

    /// <summary>
    /// Adds seconds to play time, which worsens the time grade.
    /// </summary>
    public void ApplyTimePenalty(float fTimePenalty)
    {
        m_fLevelPlayTime += fTimePenalty;

        m_ingameHUD.ShowBulletinTextID(m_nTimePenaltyBulletinID);
    }

    public void DisplayBulletinMessage(int nMessageID, bool bIsGood = false)
    {
        m_ingameHUD.ShowBulletinTextID(nMessageID, bIsGood);
    }

    public void DoPercussiveFlash()
    {
        if (m_percussiveFlashEmitter)
            m_percussiveFlashEmitter.Emit();
    }

    /// <summary>
    /// Builds a ScoreRecord from play time, health and the event counters without changing any
    /// state, so both success and failure can call it.
    /// </summary>
    public ScoreRecord CalcLevelScore()
    {
        ScoreRecord scoreRecord = new ScoreRecord();

        scoreRecord.m_nTime = (int)(m_fLevelPlayTime * 100);

        // Percentage overrun of the target time, clamped to 0–100. With a 120 s target, 138 s
        // gives 1.15 − 1 = 0.15, so 15%, grade 2 and 300 points. Finishing at or under 120 s gives
        // 0%, grade 1.
        int nTimePercentage = (int)(Mathf.Clamp01((m_fLevelPlayTime / m_fScoreTargetTime) - 1.0f) * 100);

        if (nTimePercentage <= k_nScoreTimeGrade1Percentage)
        {
            scoreRecord.m_nTimePoints = k_nScoreTimeGrade1Points;
            scoreRecord.m_nTimeGrade = 1;
        }
        else if (nTimePercentage <= k_nScoreTimeGrade2Percentage)
        {
            scoreRecord.m_nTimePoints = k_nScoreTimeGrade2Points;
            scoreRecord.m_nTimeGrade = 2;
        }
        else if (nTimePercentage <= k_nScoreTimeGrade3Percentage)
        {
            scoreRecord.m_nTimePoints = k_nScoreTimeGrade3Points;
            scoreRecord.m_nTimeGrade = 3;
        }
        else if (nTimePercentage <= k_nScoreTimeGrade4Percentage)
        {
            scoreRecord.m_nTimePoints = k_nScoreTimeGrade4Points;
            scoreRecord.m_nTimeGrade = 4;
        }
        else
        {
            scoreRecord.m_nTimePoints = 0;
            scoreRecord.m_nTimeGrade = 5;
        }

        EscapeRace escapeRace = GetComponent<EscapeRace>();

        // In an enabled escape race, the race position replaces the time grade. 1st to 4th map
        // onto the same point values; any other position gives grade 5 with no points.
        if (escapeRace != null && escapeRace.enabled)
        {
            scoreRecord.m_nTimeGrade = escapeRace.GetRacePosition(m_oPlayer1);

            if (scoreRecord.m_nTimeGrade == 1)
            {
                scoreRecord.m_nTimePoints = k_nScoreTimeGrade1Points;
            }
            else if (scoreRecord.m_nTimeGrade == 2)
            {
                scoreRecord.m_nTimePoints = k_nScoreTimeGrade2Points;
            }
            else if (scoreRecord.m_nTimeGrade == 3)
            {
                scoreRecord.m_nTimePoints = k_nScoreTimeGrade3Points;
            }
            else if (scoreRecord.m_nTimeGrade == 4)
            {
                scoreRecord.m_nTimePoints = k_nScoreTimeGrade4Points;
            }
            else
            {
                scoreRecord.m_nTimePoints = 0;
                scoreRecord.m_nTimeGrade = 5;
            }
        }


          
        // Two-player mode averages both cars' health: 80 and 50 give 65, so 65%, grade 2 and 300
        // points with a start health of 100.
        float fHealthVal = (GameManager.Get.In2PlayerMode && m_carPhysics2) ? (m_carPhysics1.GetHealth() + m_carPhysics2.GetHealth())*0.5f : m_carPhysics1.GetHealth();
        int nHealthPercentage = (int)((fHealthVal / (float)m_nPlayerStartHealth) * 100);

        scoreRecord.m_nHealth = (int)fHealthVal;

        if (nHealthPercentage >= k_nScoreHealthGrade1Percentage)
        {
            scoreRecord.m_nHealthPoints = k_nScoreHealthGrade1Points;
            scoreRecord.m_nHealthGrade = 1;
        }
        else if (nHealthPercentage >= k_nScoreHealthGrade2Percentage)
        {
            scoreRecord.m_nHealthPoints = k_nScoreHealthGrade2Points;
            scoreRecord.m_nHealthGrade = 2;
        }
        else if (nHealthPercentage >= k_nScoreHealthGrade3Percentage)
        {
            scoreRecord.m_nHealthPoints = k_nScoreHealthGrade3Points;
            scoreRecord.m_nHealthGrade = 3;
        }
        else if (nHealthPercentage >= k_nScoreHealthGrade4Percentage)
        {
            scoreRecord.m_nHealthPoints = k_nScoreHealthGrade4Points;
            scoreRecord.m_nHealthGrade = 4;
        }
        else
        {
            scoreRecord.m_nHealthPoints = 0;
            scoreRecord.m_nHealthGrade = 5;
        }



        scoreRecord.m_nFelonKills = m_nNumFelonKills;

        // With the default thresholds, 3 felon kills give 300 points and grade 2.
        scoreRecord.m_nFelonKillPoints = (int)(m_nNumFelonKills * k_nScoreFelonKillPoints);

        if (scoreRecord.m_nFelonKills >= m_nScoreFelonKillsGrade1)
        {
            scoreRecord.m_nFelonKillGrade = 1;
        }
        else if (scoreRecord.m_nFelonKills >= m_nScoreFelonKillsGrade2)
        {
            scoreRecord.m_nFelonKillGrade = 2;
        }
        else if (scoreRecord.m_nFelonKills >= m_nScoreFelonKillsGrade3)
        {
            scoreRecord.m_nFelonKillGrade = 3;
        }
        else if (scoreRecord.m_nFelonKills >= m_nScoreFelonKillsGrade4)
        {
            scoreRecord.m_nFelonKillGrade = 4;
        }
        else
        {
            scoreRecord.m_nFelonKillGrade = 5;
        }



        scoreRecord.m_nCopKills = m_nNumCopKills;

        // Each cop kill subtracts 50 points; any cop kill drops the grade to 2.
        scoreRecord.m_nCopKillPoints = -(int)(m_nNumCopKills * k_nScoreCopKillPoints);

        if (scoreRecord.m_nCopKills <= m_nScoreCopKillsGrade1)
        {
            scoreRecord.m_nCopKillGrade = 1;
        }
        else
        {
            scoreRecord.m_nCopKillGrade = 2;
        }



        scoreRecord.m_nFelonTDs = m_nNumFelonTakedowns;

        scoreRecord.m_nFelonTDPoints = (int)(m_nNumFelonTakedowns * k_nScoreFelonTakedownPoints);



        scoreRecord.m_nCopTDs = m_nNumCopTakedowns;

        scoreRecord.m_nCopTDPoints = -(int)(m_nNumCopTakedowns * k_nScoreCopTakedownPoints);



        scoreRecord.m_nDrifts = m_nNumDrifts;

        scoreRecord.m_nDriftPoints = m_nNumDrifts * k_nScoreDriftPoints;



        scoreRecord.m_nDonutPieces = m_nCollectedDonutPieces;



        // Donut pieces add no points.
        scoreRecord.m_nTotalPoints = scoreRecord.m_nTimePoints + scoreRecord.m_nHealthPoints +
            scoreRecord.m_nFelonKillPoints + scoreRecord.m_nCopKillPoints +
            scoreRecord.m_nFelonTDPoints + scoreRecord.m_nCopTDPoints +
            scoreRecord.m_nDriftPoints;


        // Maps the total onto 0–10 in half-star steps. 1100 points reaches 1050 but not 1150, so
        // the rating is 8, meaning 4 stars.
        if (scoreRecord.m_nTotalPoints >= m_nScoreRating5Points)
        {
            scoreRecord.m_nRating = 10;
        }
        else if (scoreRecord.m_nTotalPoints >= m_nScoreRating4HalfPoints)
        {
            scoreRecord.m_nRating = 9;
        }
        else if (scoreRecord.m_nTotalPoints >= m_nScoreRating4Points)
        {
            scoreRecord.m_nRating = 8;
        }
        else if (scoreRecord.m_nTotalPoints >= m_nScoreRating3HalfPoints)
        {
            scoreRecord.m_nRating = 7;
        }
        else if (scoreRecord.m_nTotalPoints >= m_nScoreRating3Points)
        {
            scoreRecord.m_nRating = 6;
        }
        else if (scoreRecord.m_nTotalPoints >= m_nScoreRating2HalfPoints)
        {
            scoreRecord.m_nRating = 5;
        }
        else if (scoreRecord.m_nTotalPoints >= m_nScoreRating2Points)
        {
            scoreRecord.m_nRating = 4;
        }
        else if (scoreRecord.m_nTotalPoints >= m_nScoreRating1HalfPoints)
        {
            scoreRecord.m_nRating = 3;
        }
        else if (scoreRecord.m_nTotalPoints >= m_nScoreRating1Points)
        {
            scoreRecord.m_nRating = 2;
        }
        else if (scoreRecord.m_nTotalPoints >= m_nScoreRatingHalfPoints)
        {
            scoreRecord.m_nRating = 1;
        }
        else
        {
            scoreRecord.m_nRating = 0;
        }

        // Tutorials zero every points, grade and rating field but keep the raw counts and time.
        if (GameManager.Get.CurrentLevelType == GameManager.ELevelType.k_eTutorial)
        {
            scoreRecord.m_nTimePoints = 0;
            scoreRecord.m_nTimeGrade = 5;
            scoreRecord.m_nHealthPoints = 0;
            scoreRecord.m_nHealthGrade = 5;
            scoreRecord.m_nFelonKillPoints = 0;
            scoreRecord.m_nFelonKillGrade = 5;
            scoreRecord.m_nCopKillPoints = 0;
            scoreRecord.m_nCopKillGrade = 5;
            scoreRecord.m_nFelonTDPoints = 0;
            scoreRecord.m_nCopTDPoints = 0;
            scoreRecord.m_nDriftPoints = 0;
            scoreRecord.m_nTotalPoints = 0;
            scoreRecord.m_nRating = 0;
        }

        return scoreRecord;
    }

    /// <summary>
    /// Restores time settings and unsubscribes from consumable changes; Update calls it before any
    /// reload or unload.
    /// </summary>
    public void ResetGlobals()
    {
        Time.timeScale = m_fDefaultTimeScale;
        Time.fixedDeltaTime = m_fDefaultFixedUpdate;

        GameManager.Get.ConsumerableAdded -= OnConsumableValueChanged;
    }

    /// <summary>
    /// The first end declared wins, so a later success or failure is ignored. It schedules the
    /// Outro one delay later and stores the message for the outro or fail screens. It then zeroes
    /// both cars' controls and clears the bulletin by passing ID -1.
    /// </summary>
    private void OnLevelSuccess(string sMessage)
    {
        if (m_fSuccessTimer != 0 || m_fFailureTimer != 0)
            return;

        m_fSuccessTimer = Time.time + k_fLevelCompleteDelay;
        m_sLevelCompleteMessage = sMessage;
        if (m_carPhysics1)
            m_carPhysics1.SetControls(0.0f, 0.0f, false);
        if (m_carPhysics2)
            m_carPhysics2.SetControls(0.0f, 0.0f, false);
        m_ingameHUD.ShowBulletinTextID(-1);
    }

    /// <summary>
    /// Declares success with no delay. The Outro starts on a later Update, because Time.time must
    /// exceed the timer.
    /// </summary>
    private void OnLevelSuccessInstant(string sMessage)
    {
        OnLevelSuccess(sMessage);
        m_fSuccessTimer = Time.time;
    }

    private void OnLevelFailure(string sMessage)
    {
        if (m_fSuccessTimer != 0 || m_fFailureTimer != 0)
            return;

        m_fFailureTimer = Time.time + k_fLevelCompleteDelay;
        m_sLevelCompleteMessage = sMessage;
        if (m_carPhysics1)
            m_carPhysics1.SetControls(0.0f, 0.0f, false);
        if (m_carPhysics2)
            m_carPhysics2.SetControls(0.0f, 0.0f, false);

        m_ingameHUD.ShowBulletinTextID(-1);
    }

    /// <summary>
    /// Runs when GameManager reports a consumable change. Player 1 is set to 100 health, then the
    /// matching local count is re-read and shown on the HUD.
    /// </summary>
    private void OnConsumableValueChanged(GameManager.EConsumableType eConsumableType)
    {
        if (m_carPhysics1)
            m_carPhysics1.SetHealth(100);

        switch (eConsumableType)
        {
            case GameManager.EConsumableType.k_eStunner:
                {
                    m_nStunnersAvailable = GameManager.Get.GetConsumableQuantity(GameManager.EConsumableType.k_eStunner);

                    m_ingameHUD.UpdateStunnerCount(m_nStunnersAvailable);
                }
                break;

            case GameManager.EConsumableType.k_eInstaRam:
                {
                    m_nInstaRamsAvailable = GameManager.Get.GetConsumableQuantity(GameManager.EConsumableType.k_eInstaRam);

                    m_ingameHUD.UpdateInstaRamCount(m_nInstaRamsAvailable);
                }
                break;

            case GameManager.EConsumableType.k_eSuperCop:
                {
                    m_nSuperCopsAvailable = GameManager.Get.GetConsumableQuantity(GameManager.EConsumableType.k_eSuperCop);

                    m_ingameHUD.UpdateSuperCopCount(m_nSuperCopsAvailable);
                }
                break;
        }
    }


    /// <summary>
    /// Spends one stunner locally and on the HUD; outside the tutorial, GameManager's stock is
    /// consumed too. With none left, a sales page may be offered outside the tutorial.
    /// </summary>
    public bool UseStunner()
    {
        if (m_nStunnersAvailable > 0)
        {
            m_nStunnersAvailable--;

            m_ingameHUD.UpdateStunnerCount(m_nStunnersAvailable);

            if (GameManager.Get.CurrentLevelType != GameManager.ELevelType.k_eTutorial)
            {
                GameManager.Get.ConsumeConsumables(GameManager.EConsumableType.k_eStunner, false);
            }

            return true;
        }
        else
        {
            if (GameManager.Get.CurrentLevelType != GameManager.ELevelType.k_eTutorial)
                LaunchSale(GameManager.EConsumableType.k_eStunner);
        }

        return false;
    }

    /// <summary>
    /// Same flow as UseStunner, plus a bulletin when exactly one InstaRam is left after use. With
    /// none left and no sales page shown, the charging message pulses over player 1 at most once
    /// per k_fChargingTime.
    /// </summary>
    public bool UseInstaRam()
    {
        if (m_nInstaRamsAvailable > 0)
        {
            m_nInstaRamsAvailable--;

            m_ingameHUD.UpdateInstaRamCount(m_nInstaRamsAvailable);

            if (GameManager.Get.CurrentLevelType != GameManager.ELevelType.k_eTutorial)
            {
                GameManager.Get.ConsumeConsumables(GameManager.EConsumableType.k_eInstaRam, false);

                if (m_nInstaRamsAvailable == 1)
                {
                    m_ingameHUD.ShowBulletinTextID(m_nOneInstraRamLeftBulletinID);
                }
            }

            return true;
        }
        else
        {
            if (GameManager.Get.CurrentLevelType != GameManager.ELevelType.k_eTutorial)
            {
                if (!LaunchSale(GameManager.EConsumableType.k_eInstaRam))
                {
                    if (Time.time > m_fChargingTimer)
                    {
                        m_ingameHUD.PulseCentralMessage(m_nChargingTextID, m_oPlayer1.transform.position);
                        m_fChargingTimer = Time.time + k_fChargingTime;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Refused when m_bCanSuperCop blocks it or a previous SuperCop is still active. On success it
    /// turns on the effects and adds m_fHealthBump of start health to player 1, 25 with the
    /// defaults. It then spends one charge, warns when one is left, starts the m_fSuperCopDuration
    /// timer and raises SuperCopActivated.
    /// </summary>
    public bool UseSuperCop()
    {
        if (!m_bCanSuperCop)
        {
            return false;
        }

        if (Time.time < m_fSuperCopActiveTime)
        {
            return false;
        }

        if (m_nSuperCopsAvailable > 0)
        {
            CarVFX carVFX = m_oPlayer1.GetComponent<CarVFX>();
            carVFX.ActivateSuperCop();

            m_carPhysics1.SetHealth(m_carPhysics1.GetHealth() + (int)(m_nPlayerStartHealth * m_fHealthBump));
            m_carPhysics1.ActivateSuperCop();

            m_nSuperCopsAvailable--;

            m_ingameHUD.UpdateSuperCopCount(m_nSuperCopsAvailable);

            if (GameManager.Get.CurrentLevelType != GameManager.ELevelType.k_eTutorial)
            {
                GameManager.Get.ConsumeConsumables(GameManager.EConsumableType.k_eSuperCop, false);

                if (m_nSuperCopsAvailable == 1)
                {
                    m_ingameHUD.ShowBulletinTextID(m_nOneSuperCopLeftBulletinID);
                }
            }

            m_fSuperCopActiveTime = Time.time + m_fSuperCopDuration;
            m_bSuperCopActive = true;

            if (SuperCopActivated != null)
                SuperCopActivated();

            return true;
        }
        else
        {
            if (GameManager.Get.CurrentLevelType != GameManager.ELevelType.k_eTutorial)
                LaunchSale(GameManager.EConsumableType.k_eSuperCop);
        }

        return false;
    }

    /// <summary>
    /// Turns SuperCop off on player 1's effects and physics and on the HUD; Update calls it when
    /// the timer runs out.
    /// </summary>
    public void TurnOffSuperCop()
    {
        CarVFX carVFX = m_oPlayer1.GetComponent<CarVFX>();
        carVFX.DeactivateSuperCop();

        m_carPhysics1.DeactivateSuperCop();

        m_bSuperCopActive = false;

        m_ingameHUD.TurnOffSuperCop();
    }

    /// <summary>
    /// Opens a sales pause menu for the consumable when its banners are enabled and GameManager has
    /// the product list. It first logs an event with the 1-based level number. Returns true only
    /// when the menu was opened.
    /// </summary>
    private bool LaunchSale(GameManager.EConsumableType eConsumableType)
    {
        switch (eConsumableType)
        {
            case GameManager.EConsumableType.k_eSuperCop:
                if (!GameManager.Get.SuperCopSalesBannersActive)
                    return false;
                break;

            case GameManager.EConsumableType.k_eStunner:
                if (!GameManager.Get.StunnerSalesBannersActive)
                    return false;
                break;

            case GameManager.EConsumableType.k_eInstaRam:
                if (!GameManager.Get.InstaRamSalesBannersActive)
                    return false;
                break;
        }


        bool bReceivedProductList = false;

        bReceivedProductList = GameManager.Get.ReceivedProductList;

        if (bReceivedProductList)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("Level", (GameManager.Get.CurrentLevelIndex + 1).ToString());
            string sAction = k_sSalesPageLaunched + GameManager.ConsumableToString(eConsumableType);
            ZalnoviaAnalytics.Log(sAction, dict);

            PauseMenu menu = gameObject.GetComponent<PauseMenu>();
            menu.PauseInMenuForSales(eConsumableType);

            m_ingameHUD.Pause();

            return true;
        }

        return false;
    }

    /// <summary>
    /// Parses "Property.Value" and sets a whole-star rating threshold together with the half-star
    /// threshold just below it. "ScoreRating3Points.850" sets both m_nScoreRating2HalfPoints and
    /// m_nScoreRating3Points to 850. Strings without a dot or with unknown names are ignored; a
    /// non-integer value makes Int32.Parse throw.
    /// </summary>
    public void SetAttribute(string sArgument)
    {
        int stringIndex = sArgument.IndexOf('.');
        if (stringIndex == -1)
            return;

        string sProperty = sArgument.Substring(0, stringIndex);
        string sValue = sArgument.Substring(stringIndex + 1);
        if (sProperty == "ScoreRating1Points")
        {
            m_nScoreRatingHalfPoints = m_nScoreRating1Points = Int32.Parse(sValue);
        }
        else if (sProperty == "ScoreRating2Points")
        {
            m_nScoreRating1HalfPoints = m_nScoreRating2Points = Int32.Parse(sValue);
        }
        else if (sProperty == "ScoreRating3Points")
        {
            m_nScoreRating2HalfPoints = m_nScoreRating3Points = Int32.Parse(sValue);
        }
        else if (sProperty == "ScoreRating4Points")
        {
            m_nScoreRating3HalfPoints = m_nScoreRating4Points = Int32.Parse(sValue);
        }
        else if (sProperty == "ScoreRating5Points")
        {
            m_nScoreRating4HalfPoints = m_nScoreRating5Points = Int32.Parse(sValue);
        }
    }

    #endregion
}
