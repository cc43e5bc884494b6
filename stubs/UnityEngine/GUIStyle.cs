// Stand-in for the game engine (UnityEngine): GUI styles, skin and content (GUIStyle, GUIStyleState, RectOffset,
// TextAnchor, GUIContent, GUISkin). Plain, not the engine's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		MiddleLeft,
		MiddleCenter,
		MiddleRight
	}

	public class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;
	}

	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	public class GUIContent
	{
		public static readonly GUIContent none = new GUIContent("");

		public string text;
		public Texture image;

		public GUIContent(string text)
		{
			this.text = text;
		}

		public GUIContent(Texture image)
		{
			this.image = image;
		}
	}

	// Text is measured with a placeholder glyph: each character 0.5 x fontSize wide, a line 1.2 x fontSize high
	// (fontSize 16 when 0); an image sits left of the text.
	public class GUIStyle
	{
		private const int k_nDefaultFontSize = 16;

		public string name = "";
		public TextAnchor alignment;
		public int fontSize;
		public float fixedWidth;
		public float fixedHeight;
		public Font font;
		public GUIStyleState normal = new GUIStyleState();
		public RectOffset padding = new RectOffset();

		private float CharWidth
		{
			get { return 0.5f * (fontSize > 0 ? fontSize : k_nDefaultFontSize); }
		}

		private float LineHeight
		{
			get { return 1.2f * (fontSize > 0 ? fontSize : k_nDefaultFontSize); }
		}

		public Vector2 CalcSize(GUIContent content)
		{
			int nChars = 0;
			string[] asLines = (content.text ?? "").Split('\n');
			foreach (string sLine in asLines)
			{
				nChars = Math.Max(nChars, sLine.Length);
			}
			return Fit(content, nChars * CharWidth, asLines.Length * LineHeight);
		}

		// Wraps the text at word breaks to the width (less padding).
		public float CalcHeight(GUIContent content, float width)
		{
			float fRoom = width - padding.left - padding.right - (content.image != null ? content.image.width : 0);
			int nMax = Math.Max(1, (int)(fRoom / CharWidth));
			int nLines = 0;
			foreach (string sLine in (content.text ?? "").Split('\n'))
			{
				int nLength = 0;
				nLines++;
				foreach (string sWord in sLine.Split(' '))
				{
					if (nLength > 0 && nLength + 1 + sWord.Length > nMax)
					{
						nLines++;
						nLength = 0;
					}
					nLength += (nLength > 0 ? 1 : 0) + sWord.Length;
					for (; nLength > nMax; nLength -= nMax)
					{
						nLines++;
					}
				}
			}
			return Fit(content, 0.0f, nLines * LineHeight).y;
		}

		private Vector2 Fit(GUIContent content, float fTextWidth, float fTextHeight)
		{
			float fWidth = fTextWidth + padding.left + padding.right;
			float fHeight = fTextHeight;
			if (content.image != null)
			{
				fWidth += content.image.width;
				fHeight = Math.Max(fHeight, content.image.height);
			}
			fHeight += padding.top + padding.bottom;
			return new Vector2(fixedWidth > 0.0f ? fixedWidth : fWidth, fixedHeight > 0.0f ? fixedHeight : fHeight);
		}
	}

	public class GUISkin : ScriptableObject
	{
		// The skin asset is not here, so every style is a plain default style, made the first time its name is
		// asked for (names match without regard to case).
		private readonly Dictionary<string, GUIStyle> m_dictStyles = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);

		public GUIStyle button
		{
			get { return FindStyle("button"); }
		}

		public GUIStyle horizontalSlider
		{
			get { return FindStyle("horizontalslider"); }
		}

		public GUIStyle horizontalSliderThumb
		{
			get { return FindStyle("horizontalsliderthumb"); }
		}

		public GUIStyle FindStyle(string styleName)
		{
			GUIStyle style;
			if (!m_dictStyles.TryGetValue(styleName, out style))
			{
				style = new GUIStyle { name = styleName };
				m_dictStyles[styleName] = style;
			}
			return style;
		}
	}
}
