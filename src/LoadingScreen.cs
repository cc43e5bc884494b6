/*
 * Shows a loading screen that first unloads unused assets and then loads the current level scene
 * asynchronously, with a briefing panel and a tip panel drawn on top. Awake resolves fonts and
 * styles, converts the panel rects from screen fractions to pixels, places the logo, picks a tip
 * and starts the unloading stage. Update polls the single stored async operation and calls
 * ChangeLoadingState. ChangeLoadingState runs an exit step for the old state and an entry step for
 * the new one. OnGUI draws a black screen during a restart, the briefing and tip panels when a
 * level index is set, or otherwise the logo and tip panel.
 */
using UnityEngine;

using System;

[AddComponentMenu("FrontEnd/Loading Screen")]
public class LoadingScreen : MonoBehaviour
{
    // Loading state

    public enum ELoadingState
    {
        /// <summary>
        /// States only move forward, Unloading to Loading to Complete, driven by Update; None is
        /// the field's default before Awake sets Unloading.
        /// </summary>
        k_eNone,
        k_eUnloading,
        k_eLoading,
        k_eComplete
    }

    #region Serialized Attributes

    // GUI Objects

    public GUISkin m_loadGUISkin;

    /// <summary>
    /// The key and the inspector font are passed to ZalnoviaCore.LocaliseFont in Awake, and its
    /// result overwrites the font field.
    /// </summary>
    public string m_sHeadingFontKey;
    public Font m_headingFont;

    public string m_sBodyFontKey;
    public Font m_bodyFont;

    /// <summary>
    /// Drawn only when its texture is set; otherwise OnGUI fills the screen with a flat colour
    /// instead.
    /// </summary>
    public GUIManager.GUIImage m_background;
    public Texture m_textureSolid;
    /// <summary>
    /// These corner textures and the solid texture make up each panel's background; if any of the
    /// five is null, panels are laid out with no background.
    /// </summary>
    public Texture m_textureCornerTL, m_textureCornerTR, m_textureCornerBL, m_textureCornerBR;

    // Colors

    public Color m_colorBriefHeading = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public Color m_colorBriefBody = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    public Color m_colorTipsHeading = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public Color m_colorTipsBody = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    public Color m_colorBriefingPanel;
    public Color m_colorTipsPanel;

    // Location of screen elements, all percentages

    public Rect m_rectBriefingPanel;
    /// <summary>
    /// Values are fractions of the screen, e.g. an x of 0.1 on a 1920-wide screen gives 192 pixels.
    /// </summary>
    public Rect m_rectTipsPanel;
    /// <summary>
    /// Drawn only on the front-end return layout, centred above the tips panel.
    /// </summary>
    public GUIManager.GUIImage m_exitScreenHeatLogo;

    #endregion

    #region Variables

    // Layout constants

    private const float k_fSpacer = 0.02f;
    /// <summary>
    /// Used both as the body text's side padding and as the panel corner width, both as a fraction
    /// of panel width.
    /// </summary>
    private const float k_fTextPadding = 0.05f;

    // Loading state

    private ELoadingState m_eLoadingState;

    // GUI objects

    private GUIStyle m_headingGUIStyle, m_bodyGUIStyle;

    /// <summary>
    /// Filled once in Awake, so a later screen size change does not move the panels.
    /// </summary>
    private Rect m_rectBriefingPanelPixels;
    private Rect m_rectTipsPanelPixels;

    // Async operation info

    private AsyncOperation m_asyncOp;

    enum ObbType
    {
        main,
        patch
    };
    #endregion

    // Use this for initialization

    void Awake()
    {
        // work out font to use

        m_headingFont = ZalnoviaCore.LocaliseFont(m_sHeadingFontKey, m_headingFont);
        m_bodyFont = ZalnoviaCore.LocaliseFont(m_sBodyFontKey, m_bodyFont);

        // Setup GUI elements

        if (m_loadGUISkin != null)
        {
            m_headingGUIStyle = m_loadGUISkin.FindStyle("Heading");
            m_bodyGUIStyle = m_loadGUISkin.FindStyle("Body");

            if (m_headingGUIStyle != null)
            {
                m_headingGUIStyle.font = m_headingFont;
            }
            if (m_bodyGUIStyle != null)
            {
                m_bodyGUIStyle.font = m_bodyFont;
            }
        }

        m_background.ComputeRect(null, Screen.height * 2.0f);

        // Compute desired panel dimensions from percentages

        m_rectBriefingPanelPixels.x = m_rectBriefingPanel.x * Screen.width;
        m_rectBriefingPanelPixels.y = m_rectBriefingPanel.y * Screen.height;
        m_rectBriefingPanelPixels.width = m_rectBriefingPanel.width * Screen.width;
        m_rectBriefingPanelPixels.height = m_rectBriefingPanel.height * Screen.height;

        m_rectTipsPanelPixels.x = m_rectTipsPanel.x * Screen.width;
        m_rectTipsPanelPixels.y = m_rectTipsPanel.y * Screen.height;
        m_rectTipsPanelPixels.width = m_rectTipsPanel.width * Screen.width;
        m_rectTipsPanelPixels.height = m_rectTipsPanel.height * Screen.height;

        // The tips panel pixel rect must already be computed here, since the logo is centred
        // vertically in the space above it.
        m_exitScreenHeatLogo.ComputeRect(null, Screen.height * 0.9f);
        m_exitScreenHeatLogo.m_pixelRect.x = (Screen.width - m_exitScreenHeatLogo.m_pixelRect.width) / 2;
        // E.g. screen width 1920 and logo width 600 give x 660; tips top 800 and logo height 400
        // give y 200.
        m_exitScreenHeatLogo.m_pixelRect.y = (m_rectTipsPanelPixels.y - m_exitScreenHeatLogo.m_pixelRect.height) / 2;

        // Pick a random hint
        GameManager.Get.RandomiseTip();

        // Start off unloading

        ChangeLoadingState(ELoadingState.k_eUnloading);
    }

    void OnDestroy()
    {
        // Moving to Complete starts no new operation, but if the screen is destroyed while
        // unloading, the exit step still runs GC.Collect.
        ChangeLoadingState(ELoadingState.k_eComplete);
    }

    // Update is called once per frame

    void Update()
    {
        switch (m_eLoadingState)
        {
            case ELoadingState.k_eNone:
                break;
            case ELoadingState.k_eUnloading:
                // Polls whichever operation the last state entry stored; None and Complete have
                // nothing to poll.
                if (m_asyncOp.isDone)
                {
                    ChangeLoadingState(ELoadingState.k_eLoading);
                }
                break;
            case ELoadingState.k_eLoading:
                if (m_asyncOp.isDone)
                {
                    ChangeLoadingState(ELoadingState.k_eComplete);
                }
                break;
            case ELoadingState.k_eComplete:
                break;
            default:
                break;
        }
    }

    // Change state, perform any pending actions

    public void ChangeLoadingState(ELoadingState eNewLoadingState)
    {
        switch (m_eLoadingState)
        {
            case ELoadingState.k_eNone:
                break;
            case ELoadingState.k_eUnloading:
                // Exit step for Unloading, so garbage is collected after unused assets are
                // released and before the level load starts.
                GC.Collect();
                break;
            case ELoadingState.k_eLoading:
                break;
            case ELoadingState.k_eComplete:
                break;
            default:
                break;
        }

        switch (eNewLoadingState)
        {
            case ELoadingState.k_eNone:
                break;
            case ELoadingState.k_eUnloading:
                // Stored so that Update can poll it and move on to Loading.
                m_asyncOp = Resources.UnloadUnusedAssets();
                break;
            case ELoadingState.k_eLoading:
                m_asyncOp = Application.LoadLevelAsync(GameManager.Get.CurrentLevelSceneName);
                if (m_asyncOp == null)
                {
                    Debug.LogError("Failed to load level " + GameManager.Get.CurrentLevelSceneName);
                    Debug.Break();
                }
                // Priority orders this load against other queued async operations.
                m_asyncOp.priority = 1;
                break;
            case ELoadingState.k_eComplete:
                break;
            default:
                break;
        }

        // Set only after both switches, so the first switch still sees the previous state.
        m_eLoadingState = eNewLoadingState;
    }

    // Update GUI

    void OnGUI()
    {
        GUI.depth = 0;

        // During a restart, only a black full-screen fill is drawn, with no panels.
        if (GameManager.Get.IsLoadingRestart)
        {
            Color colorBackup = GUI.color;
            GUI.color = Color.black;

            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_textureSolid);

            GUI.color = colorBackup;
            return;
        }
        // back screen is an image or just the background color

        if (m_background.m_texture != null)
        {
            m_background.Draw();
        }
        else
        {
            Color colorBackup = GUI.color;
            // With no background texture, the screen is tinted with the attached camera's
            // background colour, or white if there is no camera.
            GUI.color = ((Camera) this.GetComponent<Camera>()) ? ((Camera) this.GetComponent<Camera>()).backgroundColor : Color.white;

            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_textureSolid);

            GUI.color = colorBackup;
        }

        // create the GUIContent we want to display
        if (GameManager.Get.CurrentLevelIndex >= 0)
        {
            // A non-negative level index means a level is being loaded, so its briefing is shown;
            // otherwise the front-end return layout is drawn.
            DrawMissionBriefing();
        }
        else
        {
            DrawFrontEndReturn();
        }
    }
    private void DrawMissionBriefing()
    {
        // Save off current gui settings

        Color colorBackup = GUI.color;
        // The body style comes from the shared skin, so its padding and the GUI colour are saved
        // here and restored at the end, keeping these changes out of later GUI calls.
        int leftPaddingSave = m_bodyGUIStyle.padding.left;
        int rightPaddingSave = m_bodyGUIStyle.padding.right;

        // Set padding

        m_bodyGUIStyle.padding.left = (int) (k_fTextPadding * m_rectBriefingPanelPixels.width);
        // E.g. an 800-pixel-wide briefing panel gives 40 pixels of padding on each side.
        m_bodyGUIStyle.padding.right = (int) (k_fTextPadding * m_rectBriefingPanelPixels.width);

        // Draw Briefing Panel

        BeginPanel(m_rectBriefingPanelPixels, m_colorBriefingPanel);

        GUILayout.BeginVertical();
        GUILayout.Space(k_fSpacer * Screen.height);
        GUI.color = m_colorBriefHeading;

        // Bonus levels are numbered from the first bonus index, so index 12 with first bonus 10
        // gives "B3"; a regular index 4 gives "5"; two spaces and the level name follow.
        string sTitle = (GameManager.Get.IsBonusLevel(GameManager.Get.CurrentLevelIndex) ? "B" + (GameManager.Get.CurrentLevelIndex - GameManager.Get.FirstBonusLevelIndex + 1).ToString() : (GameManager.Get.CurrentLevelIndex + 1).ToString()) + "  " + GameManager.Get.GetLevelName(GameManager.Get.CurrentLevelIndex);
        GUILayout.Label(sTitle, m_headingGUIStyle, GUILayout.Width(m_rectBriefingPanelPixels.width));

        GUILayout.Space(k_fSpacer * Screen.height);
        GUI.color = m_colorBriefBody;

        string sBody = GameManager.Get.GetLevelDescription(GameManager.Get.CurrentLevelIndex);
        GUILayout.Label(sBody, m_bodyGUIStyle, GUILayout.Width(m_rectBriefingPanelPixels.width));
        GUILayout.EndVertical();

        EndPanel();

        // Draw Tips Panel

        BeginPanel(m_rectTipsPanelPixels, m_colorTipsPanel);

        GUILayout.BeginVertical();
        GUILayout.Space(k_fSpacer * Screen.height);
        GUI.color = m_colorTipsHeading;
        GUILayout.Label("Tip", m_headingGUIStyle, GUILayout.Width(m_rectTipsPanelPixels.width));
        GUILayout.Space(k_fSpacer * Screen.height);
        GUI.color = m_colorTipsBody;
        // The briefing layout takes its text from GetHint, while the return layout uses
        // GetTip(false).
        GUILayout.Label(GameManager.Get.GetHint(), m_bodyGUIStyle, GUILayout.Width(m_rectTipsPanelPixels.width));
        GUILayout.EndVertical();

        EndPanel();

        // Restore current gui settings

        m_bodyGUIStyle.padding.left = leftPaddingSave;
        m_bodyGUIStyle.padding.right = rightPaddingSave;
        GUI.color = colorBackup;
    }
    private void DrawFrontEndReturn()
    {
        // Save off current gui settings

        Color colorBackup = GUI.color;
        int leftPaddingSave = m_bodyGUIStyle.padding.left;
        int rightPaddingSave = m_bodyGUIStyle.padding.right;

        // Set padding

        m_bodyGUIStyle.padding.left = (int) (k_fTextPadding * m_rectBriefingPanelPixels.width);
        // Padding is still based on the briefing panel width, although only the tips panel is
        // drawn here.
        m_bodyGUIStyle.padding.right = (int) (k_fTextPadding * m_rectBriefingPanelPixels.width);

        // Draw Heatlogo

        m_exitScreenHeatLogo.Draw();

        // Draw Tips Panel

        BeginPanel(m_rectTipsPanelPixels, m_colorTipsPanel);

        GUILayout.BeginVertical();
        GUILayout.Space(k_fSpacer * Screen.height);
        GUI.color = m_colorTipsHeading;
        GUILayout.Label("Tip", m_headingGUIStyle, GUILayout.Width(m_rectTipsPanelPixels.width));
        GUILayout.Space(k_fSpacer * Screen.height);
        GUI.color = m_colorTipsBody;
        GUILayout.Label(GameManager.Get.GetTip(false), m_bodyGUIStyle, GUILayout.Width(m_rectTipsPanelPixels.width));
        GUILayout.EndVertical();

        EndPanel();

        // Restore current gui settings

        m_bodyGUIStyle.padding.left = leftPaddingSave;
        m_bodyGUIStyle.padding.right = rightPaddingSave;
        GUI.color = colorBackup;
    }

    // Begin/End panel

    private void BeginPanel(Rect rectPanel, Color backColor)
    {
        GUILayout.BeginArea(rectPanel);
        // The area is opened before this check, so the EndArea in EndPanel always has a matching
        // BeginArea even when textures are missing.
        if (m_textureSolid == null || m_textureCornerTL == null || m_textureCornerTR == null || m_textureCornerBL == null || m_textureCornerBR == null)
        {
            return;
        }

        GUI.color = backColor;

        // Rects

        float gap_x = 0.0f * rectPanel.width, gap_y = 0.0f * rectPanel.height;
        // Gaps are zero; e.g. an 800x300 panel gives 40x30 corners and a 720x240 centre.
        float corner_x = k_fTextPadding * rectPanel.width, corner_y = 0.1f * rectPanel.height;
        float center_x = rectPanel.width - gap_x * 2 - corner_x * 2, center_y = rectPanel.height - gap_y * 2 - corner_y * 2; // rest of area.

        // top row

        GUI.DrawTexture(new Rect(gap_x, gap_y, corner_x, corner_y), m_textureCornerTL, ScaleMode.StretchToFill, true);
        GUI.DrawTexture(new Rect(gap_x + corner_x, gap_y, center_x, corner_y), m_textureSolid, ScaleMode.StretchToFill, true);
        GUI.DrawTexture(new Rect(gap_x + corner_x + center_x, gap_y, corner_x, corner_y), m_textureCornerTR, ScaleMode.StretchToFill, true);

        // Middle row: left edge, centre and right edge are all filled with the solid texture.
        GUI.DrawTexture(new Rect(gap_x, gap_y + corner_y, corner_x, center_y), m_textureSolid, ScaleMode.StretchToFill, true);
        GUI.DrawTexture(new Rect(gap_x + corner_x, gap_y + corner_y, center_x, center_y), m_textureSolid, ScaleMode.StretchToFill, true);
        GUI.DrawTexture(new Rect(gap_x + corner_x + center_x, gap_y + corner_y, corner_x, center_y), m_textureSolid, ScaleMode.StretchToFill, true);

        // Bottom row mirrors the top, with the bottom corners.
        GUI.DrawTexture(new Rect(gap_x, gap_y + corner_y + center_y, corner_x, corner_y), m_textureCornerBL, ScaleMode.StretchToFill, true);
        GUI.DrawTexture(new Rect(gap_x + corner_x, gap_y + corner_y + center_y, center_x, corner_y), m_textureSolid, ScaleMode.StretchToFill, true);
        GUI.DrawTexture(new Rect(gap_x + corner_x + center_x, gap_y + corner_y + center_y, corner_x, corner_y), m_textureCornerBR, ScaleMode.StretchToFill, true);

        // reset color

        GUI.color = Color.white;
    }
    private void EndPanel()
    {
        // Closes the area opened by BeginPanel; every BeginPanel call must be paired with this
        // one.
        GUILayout.EndArea();
    }
}
