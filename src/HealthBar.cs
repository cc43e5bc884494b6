using UnityEngine;

public class HealthBar : MonoBehaviour
{
    // This class requires the existence of an IngameHUD component
    #region Members
    private const float k_fBarOffsetX = 0.01f;
    private const float k_fBarOffsetY = 0.0f;
    private const float k_fTargetOffsetY = 0.15f;
    private const float k_fBackAlpha = 0.75f;
    private const float k_fBarAlpha = 1f;
    private const float k_fHealthDisplayTime = 3f;
    private const float k_fFadeTime = 0.5f;
    private const string k_sHealthBarBackImg = "HudHealthBarBckgrnd.png";
    private const string k_sHealthBarMainImg = "HudHealthBarMain.png";

    private IngameHUD m_ingameHUD;
    private UIProgressBar m_progressBar;
    private float m_fTimeDisplayed = 0f;
    private float m_fTargetHealthValue = 1f;
    private bool m_bBeingDisplayed = false;
    private bool m_bAlwaysDisplayed = false;

    #endregion Members

    // Use this for initialization
    void Awake()
    {
        m_ingameHUD = FindObjectOfType(typeof(IngameHUD)) as IngameHUD;
    }

    void Start()
    {
        UITextureInfo backTextureInfo = ((UISpriteManager)UI.firstToolkit).textureInfoForFilename(k_sHealthBarBackImg);
        // Padding scales with both the background frame size and the global HUD scale.
        int xPadding = (int)(k_fBarOffsetX * (backTextureInfo.frame.width * m_ingameHUD.GlobalHUDScale));
        int yPading = (int)(k_fBarOffsetY * (backTextureInfo.frame.height * m_ingameHUD.GlobalHUDScale));
        m_progressBar = UIProgressBar.create(UI.firstToolkit, k_sHealthBarMainImg, k_sHealthBarBackImg, xPadding, yPading, 0, 0, false, m_ingameHUD.GlobalHUDScale, 1, 0);

        // Slightly lower z index so the bar draws in front of its background.
        m_progressBar.BarZIndex = m_progressBar.zIndex - .1f;
        m_progressBar.resizeTextureOnChange = true;

        m_progressBar.value = m_fTargetHealthValue;

        // We set the alpha value of both parts of the progress bar to 0 in order to fade it in
        m_progressBar.color = new Color(0, 0, 0, 0);
        m_progressBar.BarColor = new Color(0, 1, 0, 0);
    }

    void LateUpdate()
    {
        // Check whether the HUD should be displayed
        if (!LevelManager.Get.IsHUDWanted())
        {
            // Alpha is zeroed as well as hiding, so when the HUD returns the early-out below keeps
            // the bar invisible until health changes, unless it is always displayed.
            m_progressBar.hidden = true;
            m_progressBar.BarHidden = true;

            // Make sure the HUD objects are set to invisible
            Color color = m_progressBar.color;
            color.a = 0;
            m_progressBar.color = color;

            color = m_progressBar.BarColor;
            color.a = 0;
            m_progressBar.BarColor = color;
                    
            m_bBeingDisplayed = false;
            return;
        }

        // Check whether the HUD is flashing - if so, hide it since the reference HUD is flashing
        if (m_ingameHUD.IsFlashing())
        {
            m_progressBar.hidden = true;
            m_progressBar.BarHidden = true;
        }
        else
        {
            m_progressBar.hidden = false;
            m_progressBar.BarHidden = false;
        }

        // First check whether we should update anything at all
        if(!m_bBeingDisplayed && !m_bAlwaysDisplayed && m_progressBar.BarColor.a == 0)
            return;

        Vector3 screenposition = Camera.mainCamera.WorldToScreenPoint(transform.position);
        // Screen coordinates count y from the bottom, so subtracting the height gives a negative
        // offset from the top.
        screenposition.y -= Screen.height; // In 2d, y is counted from the top
        screenposition.z = 1; // Internally, the 3D UI is always at distance 1

        // Adjust the position so that the health bar is located above the target
        screenposition.x -= m_progressBar.width * 0.5f;        
        screenposition.y += k_fTargetOffsetY * Screen.height; 
        m_progressBar.position = screenposition;

        // Smoothly increase the ratio
        if (m_fTargetHealthValue > m_progressBar.value)
        {
            // Moves at 1 unit per second, so a full 0-to-1 change takes one second; the clamp
            // below stops overshoot.
            m_progressBar.value += 1f * Time.deltaTime;
            if (m_progressBar.value > m_fTargetHealthValue)
                m_progressBar.value = m_fTargetHealthValue;
        }
        // Smoothly reduce the ratio
        if (m_fTargetHealthValue < m_progressBar.value)
        {
            m_progressBar.value -= 1f * Time.deltaTime;
            if (m_progressBar.value < m_fTargetHealthValue)
                m_progressBar.value = m_fTargetHealthValue;
        }
        
        // Hue tracks the displayed (animating) value, not the target, so the colour slides with
        // the bar; alpha is carried over so fades keep working. Example: value 0.5 gives (0.5,
        // 0.5, 0).
        m_progressBar.BarColor = Color.Lerp(new Color(1f, 0f, 0f, m_progressBar.BarColor.a), new Color(0f, 1f, 0f, m_progressBar.BarColor.a), m_progressBar.value);

        // Handle HUD visibility
        if (m_bAlwaysDisplayed)
        {
            // Forced every frame, which overrides any fade started earlier; nothing here turns
            // this mode off again.
            Color color = m_progressBar.color;
            color.a = 1;
            m_progressBar.color = color;

            color = m_progressBar.BarColor;
            color.a = 1;
            m_progressBar.BarColor = color;
        }
        else if(m_bBeingDisplayed)
        {
            m_fTimeDisplayed += Time.deltaTime;
            if (m_fTimeDisplayed >= k_fHealthDisplayTime)
            {
                // Timer resets on every health change, so the bar stays up for 3 seconds after the
                // last change, then fades over 0.5 seconds.
                m_progressBar.alphaTo(k_fFadeTime, 0f, Easing.Linear.easeInOut);
                m_progressBar.BarAlphaTo(k_fFadeTime, 0f);
                m_bBeingDisplayed = false;
            }
        }
    }

    public float Health
    {
        get
        {
            return m_fTargetHealthValue;
        }
        set
        {
            // Input outside 0..1 is clamped, e.g. 1.4 becomes 1.
            m_fTargetHealthValue = Mathf.Clamp01(value);           
            OnHealthChanged();
        }
    }

    public void AlwaysShowHealth()
    {
        m_bAlwaysDisplayed = true;
    }

    private void OnHealthChanged()
    {
        m_fTimeDisplayed = 0f;

        // Before Start has run the bar does not exist, so an early Health set only records the
        // target and flags display; the bar then starts at that value.
        if (!m_bBeingDisplayed && m_progressBar != null)
        {
            m_progressBar.alphaTo(k_fFadeTime, k_fBackAlpha, Easing.Linear.easeInOut);
            m_progressBar.BarAlphaTo(k_fFadeTime, k_fBarAlpha);       
        }

        m_bBeingDisplayed = true;
    }
}
