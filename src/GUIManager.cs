using UnityEngine;
using System.Collections.Generic;
using System.Text;

// The game's immediate-mode GUI helper: layout from screen fractions, images, texts, buttons, dialogs,
// the options layout and the menu sounds. One lives in each scene that draws menus.
public class GUIManager : MonoBehaviour
{
	#region Constants
	private const string k_sStoreLanguageSheet = "Store";
	private const string k_sMenuLanguageSheet = "MenuScreens";

	private const string k_sBodyStyleName = "Body";
	private const string k_sHeadingStyleName = "Heading";
	private const string k_sFineStyleName = "Fine";

	// The bounce pulse rises and falls once in k_fBounceTime at the start of every k_fBouncePeriod
	// seconds and is 0 for the rest of the period.
	private const float k_fBouncePeriod = 1.5f;
	private const float k_fBounceTime = 0.4f;
	// A full bounce grows a bouncing button by this fraction of its size.
	private const float k_fBounceScale = 0.1f;
	// A held button is pushed down by this fraction of its height.
	private const float k_fPressDepth = 0.05f;

	// Size of a GUIOptionToggle, as fractions of the screen; the label button takes the top part.
	private const float k_fToggleWidth = 0.13f;
	private const float k_fToggleHeight = 0.1f;
	private const float k_fToggleButtonPart = 0.6f;
	// The options layout is a grid of this many columns; each toggle fills this much of its cell.
	private const int k_nOptionColumns = 4;
	private const int k_nOptionPreferences = 4;
	private const float k_fOptionCellFill = 0.9f;

	// Dialog box, as fractions of the screen, and its parts as fractions of the box.
	private const float k_fDialogX = 0.2f;
	private const float k_fDialogY = 0.3f;
	private const float k_fDialogWidth = 0.6f;
	private const float k_fDialogHeight = 0.4f;
	private const float k_fDialogButtonY = 0.75f;
	private const float k_fDialogButtonWidth = 0.3f;
	private const float k_fDialogButtonHeight = 0.18f;
	#endregion Constants
	#region Enums
	public enum EGUISound
	{
		k_eSlide,
		k_eTick,
		k_eSwipe,
		k_ePause,
		k_eClickNeg
	};

	public enum EGUIStyle
	{
		k_eFine
	};
	#endregion Enums
	#region Layout_Classes
	[System.Serializable]
	public abstract class GUIItem
	{
		public abstract void Draw();
	}

	// An image laid out from the inspector values: m_fPosX/m_fPosY are the top-left corner as
	// fractions of the parent's width/height, m_fWidth the width as a fraction of the parent's width,
	// and the height follows from m_fAspectRatio (width / height; 0 takes the texture's).
	[System.Serializable]
	public class GUIImage : GUIItem
	{
		public Texture m_texture;
		public float m_fPosX;
		public float m_fPosY;
		public float m_fWidth;
		public float m_fAspectRatio;
		public Rect m_pixelRect;

		// Against the parent image, or the screen when there is none. A positive fMaxHeight caps the
		// height in pixels, and the width shrinks with it.
		public void ComputeRect(GUIImage parent = null, float fMaxHeight = -1.0f)
		{
			ComputeRect(parent != null ? parent.m_pixelRect : ScreenRect, fMaxHeight);
		}

		public void ComputeRect(Rect parentRect, float fMaxHeight = -1.0f)
		{
			float fAspect = (m_fAspectRatio > 0.0f) ? m_fAspectRatio : TextureAspect(m_texture);
			m_pixelRect = CreateRectWithinAspect(parentRect, m_fPosX, m_fPosY, m_fWidth, fAspect);
			LimitHeight(ref m_pixelRect, fMaxHeight, fAspect);
		}

		public override void Draw()
		{
			GUI.DrawTexture(m_pixelRect, m_texture);
		}

		public void Draw(Color colour)
		{
			Color oldColour = GUI.color;
			GUI.color = colour;
			Draw();
			GUI.color = oldColour;
		}

		// Text in the image's rect; the texture is not drawn.
		public void DrawText(string sText, GUIStyle style, Color colour)
		{
			Color oldColour = GUI.color;
			GUI.color = colour;
			GUI.Label(m_pixelRect, sText, style);
			GUI.color = oldColour;
		}
	}

	// A text laid out like an image, with its own height: m_fPosX, m_fPosY, m_fWidth, m_fHeight are
	// fractions of the parent. m_sText is a format string for the arguments Draw is given.
	[System.Serializable]
	public class GUIText
	{
		public string m_sText = "";
		public float m_fPosX;
		public float m_fPosY;
		public float m_fWidth;
		public float m_fHeight;
		public Rect m_pixelRect;

		public void ComputeRect(GUIImage parent = null, float fMaxHeight = -1.0f)
		{
			ComputeRect(parent != null ? parent.m_pixelRect : ScreenRect, fMaxHeight);
		}

		public void ComputeRect(Rect parentRect, float fMaxHeight = -1.0f)
		{
			m_pixelRect = CreateRectWithin(parentRect, m_fPosX, m_fPosY, m_fWidth, m_fHeight);
			if(fMaxHeight > 0.0f && m_pixelRect.height > fMaxHeight)
			{
				m_pixelRect.height = fMaxHeight;
			}
		}

		public void Draw(GUIStyle style, Color colour, params object[] args)
		{
			Color oldColour = GUI.color;
			GUI.color = colour;
			GUI.Label(m_pixelRect, Format(args), style);
			GUI.color = oldColour;
		}

		// Each word of asWords in the text marks where an icon goes (the n-th word the n-th icon).
		// The text wraps to the rect and is aligned by the style; the marker words are drawn in the
		// caller's GUI.color (a blank colour) and the icons centred over them, at their own pixel
		// size or at the line height, untinted or in the text colour.
		public void Draw(GUIStyle style, Color colour, string[] asWords, GUIImage[] icons, bool bTintIcons = false, bool bIconsAtLineHeight = false, params object[] args)
		{
			Color blankColour = GUI.color;
			List<string> lines = new List<string>();
			foreach(string sParagraph in Format(args).Split('\n'))
			{
				string sLine = null;
				foreach(string sWord in sParagraph.Split(' '))
				{
					string sTry = (sLine == null) ? sWord : sLine + " " + sWord;
					if(sLine != null && style.CalcSize(new GUIContent(sTry)).x > m_pixelRect.width)
					{
						lines.Add(sLine);
						sLine = sWord;
					}
					else
					{
						sLine = sTry;
					}
				}
				lines.Add(sLine);
			}

			float fLineHeight = style.CalcSize(new GUIContent("M")).y;
			string sAnchor = style.alignment.ToString();
			float fY = m_pixelRect.y;
			if(sAnchor.StartsWith("Middle"))
			{
				fY += (m_pixelRect.height - fLineHeight * lines.Count) * 0.5f;
			}
			else if(sAnchor.StartsWith("Lower"))
			{
				fY += m_pixelRect.height - fLineHeight * lines.Count;
			}

			foreach(string sLine in lines)
			{
				string[] asTokens = sLine.Split(' ');
				StringBuilder blanked = new StringBuilder();
				for(int i = 0; i < asTokens.Length; ++i)
				{
					bool bMarker = asWords != null && System.Array.IndexOf(asWords, asTokens[i]) >= 0;
					blanked.Append(i > 0 ? " " : "").Append(bMarker ? new string(' ', asTokens[i].Length) : asTokens[i]);
				}
				float fLineWidth = style.CalcSize(new GUIContent(sLine)).x;
				float fX = m_pixelRect.x;
				if(sAnchor.EndsWith("Center"))
				{
					fX += (m_pixelRect.width - fLineWidth) * 0.5f;
				}
				else if(sAnchor.EndsWith("Right"))
				{
					fX += m_pixelRect.width - fLineWidth;
				}

				GUI.color = colour;
				GUI.Label(new Rect(fX, fY, fLineWidth, fLineHeight), blanked.ToString(), style);

				string sPrefix = "";
				foreach(string sToken in asTokens)
				{
					int nWord = (asWords != null) ? System.Array.IndexOf(asWords, sToken) : -1;
					if(nWord >= 0)
					{
						Rect wordRect = new Rect(fX + style.padding.left + TextWidth(style, sPrefix), fY, TextWidth(style, sToken), fLineHeight);
						GUI.color = blankColour;
						GUI.Label(wordRect, sToken, style);
						if(icons != null && icons.Length > 0)
						{
							GUIImage icon = icons[Mathf.Min(nWord, icons.Length - 1)];
							float fHeight = bIconsAtLineHeight ? fLineHeight : icon.m_pixelRect.height;
							float fWidth = bIconsAtLineHeight ? fLineHeight * TextureAspect(icon.m_texture) : icon.m_pixelRect.width;
							GUI.color = bTintIcons ? colour : Color.white;
							GUI.DrawTexture(new Rect(wordRect.x + (wordRect.width - fWidth) * 0.5f, fY + (fLineHeight - fHeight) * 0.5f, fWidth, fHeight), icon.m_texture);
						}
					}
					sPrefix += sToken + " ";
				}
				fY += fLineHeight;
			}
			GUI.color = blankColour;
		}

		// An empty text shows the arguments themselves.
		private string Format(object[] args)
		{
			if(args == null || args.Length == 0)
			{
				return m_sText;
			}
			return string.Format(string.IsNullOrEmpty(m_sText) ? "{0}" : m_sText, args);
		}

		private static float TextWidth(GUIStyle style, string sText)
		{
			return style.CalcSize(new GUIContent(sText)).x - style.padding.left - style.padding.right;
		}
	}

	// A holdable button made from one image.
	[System.Serializable]
	public class GUIButton
	{
		public GUIImage m_background;

		public void Create(GUIImage parent, float fMaxHeight)
		{
			m_background.ComputeRect(parent, fMaxHeight);
		}

		public bool Draw(bool bBounce)
		{
			Rect drawnRect;
			return GUIManager.Get.GUIHoldableButton(m_background.m_pixelRect, Vector2.zero, m_background.m_pixelRect, m_background.m_texture, true, out drawnRect, bBounce);
		}
	}

	// A consumable button: the back glow is its frame (and glow texture), the button image sits
	// inside it and the count text is laid out within it.
	[System.Serializable]
	public class GUIPushButton
	{
		public GUIImage m_backGlow;
		public GUIImage m_button;
		public GUIText m_countText;
		public Color m_countColour = Color.white;

		public void Create(GUIImage parent = null, float fMaxHeight = -1.0f)
		{
			m_backGlow.ComputeRect(parent, fMaxHeight);
			m_button.ComputeRect(m_backGlow);
			m_countText.ComputeRect(m_backGlow);
		}

		public bool Draw(bool bGlow, bool bBounce, int nCount)
		{
			if(bGlow)
			{
				m_backGlow.Draw();
			}
			Rect drawnRect;
			bool bPressed = GUIManager.Get.GUIHoldableButton(m_backGlow.m_pixelRect, Vector2.zero, m_button.m_pixelRect, m_button.m_texture, true, out drawnRect, bBounce);
			m_countText.Draw(GUIManager.Get.m_bodyGUIStyle, m_countColour, nCount);
			return bPressed;
		}
	}
	#endregion Layout_Classes
	#region Member_Variables
	private static GUIManager g_instance;
	private static bool g_bLocalisedGlobals;

	public static string g_sWaitingForPurchaseMsg = "WAITING_FOR_PURCHASE";
	private static string g_sOk = "DIALOG_OK";
	private static string g_sCancel = "DIALOG_CANCEL";
	private static string g_sOn = "OPTION_ON";
	private static string g_sOff = "OPTION_OFF";
	private static string g_sLeftHanded = "OPTION_LEFT_HANDED";
	private static string g_sDrawArrow = "OPTION_DRAW_ARROW";
	private static string g_sSound = "OPTION_SOUND";
	private static string g_sNotifications = "OPTION_NOTIFICATIONS";
	// One per GameManager.EControlType, in its order.
	private static string[] g_asControlNames = { "CONTROL_DPAD", "CONTROL_JOYPAD", "CONTROL_SLIDERBAR", "CONTROL_FOLLOW", "CONTROL_PUSH", "CONTROL_DRAW", "CONTROL_GESTURE" };

	public GUISkin m_guiSkin;
	public GUIStyle m_bodyGUIStyle;
	public GUIStyle m_headingGUIStyle;
	public GUIStyle m_fineGUIStyle;
	public GUIImage m_logoHeat;

	public Texture m_dialogBackground;
	public Color m_dialogColour = new Color(0.15f, 0.15f, 0.15f, 0.9f);
	public Color m_dimColour = new Color(0.0f, 0.0f, 0.0f, 0.5f);

	public AudioClip m_slideSound;
	public AudioClip m_tickSound;
	public AudioClip m_swipeSound;
	public AudioClip m_pauseSound;
	public AudioClip m_clickNegSound;
	public float m_fSoundVolume = 1.0f;

	private AudioSource m_audioSource;
	private Texture2D m_plainTexture;
	private int m_nDialogFrame = -2;
	// Where the current press began, in screen GUI coordinates.
	private Vector2 m_vPressPoint = new Vector2(-1.0f, -1.0f);
	#endregion Member_Variables
	#region Properties
	// The instance that woke in the current scene.
	public static GUIManager Get
	{
		get
		{
			return g_instance;
		}
	}

	public static GUISkin Skin
	{
		get
		{
			return (g_instance != null) ? g_instance.m_guiSkin : null;
		}
	}

	// True while a dialog was drawn this frame or the last.
	public bool IsDialogOpen
	{
		get
		{
			return Time.frameCount - m_nDialogFrame <= 1;
		}
	}

	private static Rect ScreenRect
	{
		get
		{
			return new Rect(0.0f, 0.0f, Screen.width, Screen.height);
		}
	}
	#endregion Properties
	#region MonoBehaviour_Callbacks
	private void Awake()
	{
		g_instance = this;

		if(!g_bLocalisedGlobals)
		{
			g_sWaitingForPurchaseMsg = ZalnoviaCore.Localise(g_sWaitingForPurchaseMsg, k_sStoreLanguageSheet);
			g_sOk = ZalnoviaCore.Localise(g_sOk, k_sMenuLanguageSheet);
			g_sCancel = ZalnoviaCore.Localise(g_sCancel, k_sMenuLanguageSheet);
			g_sOn = ZalnoviaCore.Localise(g_sOn, k_sMenuLanguageSheet);
			g_sOff = ZalnoviaCore.Localise(g_sOff, k_sMenuLanguageSheet);
			g_sLeftHanded = ZalnoviaCore.Localise(g_sLeftHanded, k_sMenuLanguageSheet);
			g_sDrawArrow = ZalnoviaCore.Localise(g_sDrawArrow, k_sMenuLanguageSheet);
			g_sSound = ZalnoviaCore.Localise(g_sSound, k_sMenuLanguageSheet);
			g_sNotifications = ZalnoviaCore.Localise(g_sNotifications, k_sMenuLanguageSheet);
			for(int i = 0; i < g_asControlNames.Length; ++i)
			{
				g_asControlNames[i] = ZalnoviaCore.Localise(g_asControlNames[i], k_sMenuLanguageSheet);
			}
			g_bLocalisedGlobals = true;
		}

		// Styles the inspector left unset come from the skin, or are plain ones.
		if(m_guiSkin == null)
		{
			m_guiSkin = new GUISkin();
		}
		if(m_bodyGUIStyle == null)
		{
			m_bodyGUIStyle = m_guiSkin.FindStyle(k_sBodyStyleName) ?? new GUIStyle();
		}
		if(m_headingGUIStyle == null)
		{
			m_headingGUIStyle = m_guiSkin.FindStyle(k_sHeadingStyleName) ?? new GUIStyle();
		}
		if(m_fineGUIStyle == null)
		{
			m_fineGUIStyle = m_guiSkin.FindStyle(k_sFineStyleName) ?? new GUIStyle();
		}

		if(m_logoHeat != null)
		{
			m_logoHeat.ComputeRect();
		}

		m_audioSource = GetComponent<AudioSource>();
		if(m_audioSource == null)
		{
			m_audioSource = gameObject.AddComponent<AudioSource>();
			m_audioSource.playOnAwake = false;
		}

		// A white pixel, tinted for the dialog box and the dimmed screen behind it
		m_plainTexture = new Texture2D(1, 1);
		m_plainTexture.SetPixel(0, 0, Color.white);
		m_plainTexture.Apply();
	}

	private void OnDestroy()
	{
		if(g_instance == this)
		{
			g_instance = null;
		}
	}

	private void Update()
	{
		if(Input.GetMouseButtonDown(0))
		{
			m_vPressPoint = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
		}
	}
	#endregion MonoBehaviour_Callbacks
	#region Layout_Functionality
	public static void SetGUISkin()
	{
		if(Skin != null)
		{
			GUI.skin = Skin;
		}
	}

	public GUIStyle GetStyle(EGUIStyle eStyle)
	{
		switch(eStyle)
		{
		case EGUIStyle.k_eFine:
			return m_fineGUIStyle;
		}
		return m_bodyGUIStyle;
	}

	// 0 most of the time, rising to 1 and back once every k_fBouncePeriod seconds of real time.
	public static float GetBounce()
	{
		float fTime = Time.realtimeSinceStartup % k_fBouncePeriod;
		return (fTime < k_fBounceTime) ? Mathf.Sin(fTime / k_fBounceTime * Mathf.PI) : 0.0f;
	}

	public static void RoundRect(ref Rect rect)
	{
		rect = new Rect(Mathf.Round(rect.x), Mathf.Round(rect.y), Mathf.Round(rect.width), Mathf.Round(rect.height));
	}

	// All the CreateRect helpers take the top-left corner as fractions of the screen's (or the
	// parent rect's) width and height, and the width as a fraction of its width.
	// The height is one line of the style.
	public static Rect CreateRect(float fX, float fY, float fWidth, GUIStyle style)
	{
		return CreateRectWithin(ScreenRect, fX, fY, fWidth, style);
	}

	// The height keeps the texture's aspect ratio.
	public static Rect CreateRect(float fX, float fY, float fWidth, Texture texture)
	{
		return CreateRectAspect(fX, fY, fWidth, TextureAspect(texture));
	}

	// The height is the width over the aspect ratio (width / height).
	public static Rect CreateRectAspect(float fX, float fY, float fWidth, float fAspectRatio)
	{
		return CreateRectWithinAspect(ScreenRect, fX, fY, fWidth, fAspectRatio);
	}

	public static Rect CreateRectWithin(Rect parent, float fX, float fY, float fWidth, float fHeight)
	{
		return new Rect(parent.x + fX * parent.width, parent.y + fY * parent.height, fWidth * parent.width, fHeight * parent.height);
	}

	// The texture's aspect ratio kept, no taller than fHeight of the parent.
	public static Rect CreateRectWithin(Rect parent, float fX, float fY, float fWidth, Texture texture, float fHeight)
	{
		float fAspect = TextureAspect(texture);
		Rect rect = CreateRectWithinAspect(parent, fX, fY, fWidth, fAspect);
		LimitHeight(ref rect, fHeight * parent.height, fAspect);
		return rect;
	}

	public static Rect CreateRectWithin(Rect parent, float fX, float fY, float fWidth, GUIStyle style)
	{
		Rect rect = CreateRectWithin(parent, fX, fY, fWidth, 0.0f);
		rect.height = style.CalcSize(new GUIContent("M")).y;
		return rect;
	}

	public static Rect CreateRectWithinAspect(Rect parent, float fX, float fY, float fWidth, float fAspectRatio)
	{
		float fPixelWidth = fWidth * parent.width;
		return new Rect(parent.x + fX * parent.width, parent.y + fY * parent.height, fPixelWidth, fPixelWidth / fAspectRatio);
	}

	private static float TextureAspect(Texture texture)
	{
		return (texture != null && texture.height > 0) ? (float)texture.width / texture.height : 1.0f;
	}

	private static void LimitHeight(ref Rect rect, float fMaxHeight, float fAspectRatio)
	{
		if(fMaxHeight > 0.0f && rect.height > fMaxHeight)
		{
			rect.height = fMaxHeight;
			rect.width = fMaxHeight * fAspectRatio;
		}
	}
	#endregion Layout_Functionality
	#region Button_Functionality
	// Draws the texture in drawRect moved by vOffset (bouncing if asked, no bigger than
	// fMaxBounceSize pixels, pushed in while held) and gives where it was drawn. True in the frame
	// a press that began in touchRect is released in it, enabled or not (a disabled one is not
	// pushed in: callers act on a disabled button's tap themselves). Rects are in the current GUI group.
	public bool GUIHoldableButton(Rect touchRect, Vector2 vOffset, Rect drawRect, Texture texture, bool bEnabled, out Rect drawnRect, bool bBounce = false, float fMaxBounceSize = float.MaxValue)
	{
		return GUIHoldableButton(touchRect, vOffset, drawRect, texture, bEnabled, false, false, null, Color.white, 0.0f, out drawnRect, bBounce, fMaxBounceSize);
	}

	// As above, with a glow texture drawn behind the button, fGlowBorder pixels bigger on each
	// side, in glowColour (its alpha pulsing with the bounce if bPulseGlow).
	public bool GUIHoldableButton(Rect touchRect, Vector2 vOffset, Rect drawRect, Texture texture, bool bEnabled, bool bGlow, bool bPulseGlow, Texture glowTexture, Color glowColour, float fGlowBorder, out Rect drawnRect, bool bBounce = false, float fMaxBounceSize = float.MaxValue)
	{
		bool bHeld = false;
		bool bReleased = false;
		// Buttons under a dialog do not answer
		if(!IsDialogOpen)
		{
			// The press point is moved into the open group's coordinates, as the mouse is.
			Vector2 vGroupOffset = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y) - Event.current.mousePosition;
			bool bPressedHere = touchRect.Contains(Event.current.mousePosition) && touchRect.Contains(m_vPressPoint - vGroupOffset);
			bHeld = bPressedHere && Input.GetMouseButton(0);
			bReleased = bPressedHere && Input.GetMouseButtonUp(0);
		}

		Rect rect = new Rect(drawRect.x + vOffset.x, drawRect.y + vOffset.y, drawRect.width, drawRect.height);
		if(bBounce)
		{
			float fScale = 1.0f + GetBounce() * k_fBounceScale;
			float fWidth = Mathf.Min(rect.width * fScale, fMaxBounceSize);
			float fHeight = Mathf.Min(rect.height * fScale, fMaxBounceSize);
			rect = new Rect(rect.x + (rect.width - fWidth) * 0.5f, rect.y + (rect.height - fHeight) * 0.5f, fWidth, fHeight);
		}
		if(bHeld && bEnabled)
		{
			rect.y += rect.height * k_fPressDepth;
		}

		if(bGlow)
		{
			Color oldColour = GUI.color;
			GUI.color = new Color(glowColour.r, glowColour.g, glowColour.b, bPulseGlow ? glowColour.a * GetBounce() : glowColour.a);
			GUI.DrawTexture(new Rect(rect.x - fGlowBorder, rect.y - fGlowBorder, rect.width + fGlowBorder * 2.0f, rect.height + fGlowBorder * 2.0f), glowTexture);
			GUI.color = oldColour;
		}
		GUI.DrawTexture(rect, texture);

		drawnRect = rect;
		return bReleased;
	}

	// A labelled toggle at (fX, fY) (fractions of the screen) showing sValue under its label. A radio
	// toggle only turns on; a momentary one is true in the frame it is tapped. Gives the new value.
	public bool GUIOptionToggle(bool bValue, bool bRadio, float fX, float fY, Texture icon, string sLabel, string sValue, bool bMomentary = false)
	{
		Rect rect = new Rect(fX * Screen.width, fY * Screen.height, k_fToggleWidth * Screen.width, k_fToggleHeight * Screen.height);
		return DrawToggle(rect, bValue, bRadio, icon, sLabel, sValue, bMomentary);
	}

	private bool DrawToggle(Rect rect, bool bValue, bool bRadio, Texture icon, string sLabel, string sValue, bool bMomentary)
	{
		Color oldColour = GUI.color;
		GUI.color = bValue ? Color.white : Color.gray;
		Rect buttonRect = new Rect(rect.x, rect.y, rect.width, rect.height * k_fToggleButtonPart);
		// Toggles under a dialog do not answer
		bool bPressed = GUI.Button(buttonRect, sLabel) && !IsDialogOpen;
		if(icon != null)
		{
			GUI.DrawTexture(new Rect(buttonRect.x, buttonRect.y, buttonRect.height, buttonRect.height), icon);
		}
		if(!string.IsNullOrEmpty(sValue))
		{
			GUI.Label(new Rect(rect.x, buttonRect.yMax, rect.width, rect.height - buttonRect.height), sValue, m_fineGUIStyle);
		}
		GUI.color = oldColour;

		if(bPressed)
		{
			PlaySound(EGUISound.k_eTick);
		}
		if(bMomentary)
		{
			return bPressed;
		}
		return bPressed ? (bRadio || !bValue) : bValue;
	}

	// The preferences in the area (fX, fY, fWidth, fHeight) (fractions of the screen): one radio
	// toggle per control type, then left-handed controls, the path arrow, sound and notifications.
	// GameManager saves each option as it is set.
	public void DrawOptionsLayout(float fX, float fY, float fWidth, float fHeight)
	{
		GameManager gameManager = GameManager.Get;
		int nControls = (int)GameManager.EControlType.kLast;
		int nRows = (nControls + k_nOptionPreferences + k_nOptionColumns - 1) / k_nOptionColumns;
		Rect area = new Rect(fX * Screen.width, fY * Screen.height, fWidth * Screen.width, fHeight * Screen.height);
		Vector2 vCell = new Vector2(area.width / k_nOptionColumns, area.height / nRows);

		bool bControlsChanged = false;
		int nCell = 0;
		for(; nCell < nControls; ++nCell)
		{
			GameManager.EControlType eControlType = (GameManager.EControlType)nCell;
			bool bOn = gameManager.ControlType == eControlType;
			if(DrawToggle(OptionCell(area, vCell, nCell), bOn, true, null, g_asControlNames[nCell], bOn ? g_sOn : g_sOff, false) && !bOn)
			{
				gameManager.ControlType = eControlType;
				bControlsChanged = true;
			}
		}

		bool bValue = gameManager.IsControlLeftHanded;
		if(DrawToggle(OptionCell(area, vCell, nCell++), bValue, false, null, g_sLeftHanded, bValue ? g_sOn : g_sOff, false) != bValue)
		{
			gameManager.IsControlLeftHanded = !bValue;
			bControlsChanged = true;
		}
		bValue = gameManager.IsDrawArrowOn;
		if(DrawToggle(OptionCell(area, vCell, nCell++), bValue, false, null, g_sDrawArrow, bValue ? g_sOn : g_sOff, false) != bValue)
		{
			gameManager.IsDrawArrowOn = !bValue;
			bControlsChanged = true;
		}
		// In a level (the pause menu) the player's car takes the changed controls at once.
		if(bControlsChanged && LevelManager.Get != null)
		{
			LevelManager.Get.SetupPlayerControls();
		}
		bValue = gameManager.IsSoundOn;
		if(DrawToggle(OptionCell(area, vCell, nCell++), bValue, false, null, g_sSound, bValue ? g_sOn : g_sOff, false) != bValue)
		{
			gameManager.IsSoundOn = !bValue;
		}
		bValue = gameManager.IsNotificationsOn;
		if(DrawToggle(OptionCell(area, vCell, nCell++), bValue, false, null, g_sNotifications, bValue ? g_sOn : g_sOff, false) != bValue)
		{
			gameManager.IsNotificationsOn = !bValue;
		}
	}

	private static Rect OptionCell(Rect area, Vector2 vCell, int nCell)
	{
		return new Rect(area.x + (nCell % k_nOptionColumns) * vCell.x, area.y + (nCell / k_nOptionColumns) * vCell.y, vCell.x * k_fOptionCellFill, vCell.y * k_fOptionCellFill);
	}
	#endregion Button_Functionality
	#region Dialog_Functionality
	public void GUIMessageDialog(string sTitle, string sMessage)
	{
		DrawDialog(sTitle, sMessage, false);
	}

	// True in the frame OK is tapped.
	public bool GUIOkDialog(string sTitle, string sMessage, bool bDimScreen)
	{
		Rect rect = DrawDialog(sTitle, sMessage, bDimScreen);
		return GUI.Button(CreateRectWithin(rect, (1.0f - k_fDialogButtonWidth) * 0.5f, k_fDialogButtonY, k_fDialogButtonWidth, k_fDialogButtonHeight), g_sOk);
	}

	// True in the frame OK or Cancel is tapped; bOk says which.
	public bool GUIOkCancelDialog(string sTitle, string sMessage, out bool bOk, bool bDimScreen)
	{
		Rect rect = DrawDialog(sTitle, sMessage, bDimScreen);
		bOk = GUI.Button(CreateRectWithin(rect, 0.1f, k_fDialogButtonY, k_fDialogButtonWidth, k_fDialogButtonHeight), g_sOk);
		bool bCancel = GUI.Button(CreateRectWithin(rect, 0.9f - k_fDialogButtonWidth, k_fDialogButtonY, k_fDialogButtonWidth, k_fDialogButtonHeight), g_sCancel);
		if(bCancel)
		{
			PlaySound(EGUISound.k_eClickNeg);
		}
		return bOk || bCancel;
	}

	// The box with its title and message, over the screen dimmed if asked; gives the box's rect.
	private Rect DrawDialog(string sTitle, string sMessage, bool bDimScreen)
	{
		m_nDialogFrame = Time.frameCount;
		Color oldColour = GUI.color;
		if(bDimScreen)
		{
			GUI.color = m_dimColour;
			GUI.DrawTexture(ScreenRect, m_plainTexture);
		}
		Rect rect = CreateRectWithin(ScreenRect, k_fDialogX, k_fDialogY, k_fDialogWidth, k_fDialogHeight);
		GUI.color = m_dialogColour;
		GUI.DrawTexture(rect, (m_dialogBackground != null) ? m_dialogBackground : m_plainTexture);
		GUI.color = Color.white;
		GUI.Label(CreateRectWithin(rect, 0.05f, 0.05f, 0.9f, 0.25f), sTitle, m_headingGUIStyle);
		GUI.Label(CreateRectWithin(rect, 0.05f, 0.3f, 0.9f, 0.4f), sMessage, m_bodyGUIStyle);
		GUI.color = oldColour;
		return rect;
	}
	#endregion Dialog_Functionality
	#region Sound_Functionality
	public void PlaySound(EGUISound eSound)
	{
		switch(eSound)
		{
		case EGUISound.k_eSlide:
			PlayAudioClip(m_slideSound, m_fSoundVolume);
			break;
		case EGUISound.k_eTick:
			PlayAudioClip(m_tickSound, m_fSoundVolume);
			break;
		case EGUISound.k_eSwipe:
			PlayAudioClip(m_swipeSound, m_fSoundVolume);
			break;
		case EGUISound.k_ePause:
			PlayAudioClip(m_pauseSound, m_fSoundVolume);
			break;
		case EGUISound.k_eClickNeg:
			PlayAudioClip(m_clickNegSound, m_fSoundVolume);
			break;
		}
	}

	public void PlayAudioClip(AudioClip clip, float fVolume)
	{
		if(clip != null)
		{
			m_audioSource.PlayOneShot(clip, fVolume);
		}
	}
	#endregion Sound_Functionality
}
