// Stand-in for the UI sprite toolkit plug-in: bitmap-font text and its instances. Plain, not the plug-in's code.
using System;
using System.Collections;
using UnityEngine;

// The font art is not here: every font measures a fixed placeholder glyph (doubled at the HD size) times the scale.
public class UIText
{
	private const float k_fGlyphWidth = 16f;
	private const float k_fGlyphHeight = 32f;

	internal UIToolkit m_toolkit;

	public UIText(UIToolkit toolkit, string sFontName, string sTextureName, bool bFontNameAlreadyHD = false)
	{
		m_toolkit = toolkit;
	}

	// Width of the longest line, height of all lines.
	public Vector2 sizeForText(string sText, float fScale)
	{
		int nColumns = 0;
		int nColumn = 0;
		int nLines = 1;
		foreach (char c in sText)
		{
			if (c == '\n')
			{
				nLines++;
				nColumn = 0;
			}
			else
			{
				nColumns = Mathf.Max(nColumns, ++nColumn);
			}
		}
		float fGlyphScale = fScale * UI.instance.ArtScale;
		return new Vector2(nColumns * k_fGlyphWidth * fGlyphScale, nLines * k_fGlyphHeight * fGlyphScale);
	}

	// (fX, fY): the top-left corner, y down from the top edge. White unless a colour is given.
	public UITextInstance addTextInstance(string sText, float fX, float fY, float fScale, int nDepth = 0, Color? color = null)
	{
		return new UITextInstance(this, sText, fX, fY, fScale, nDepth, color ?? Color.white);
	}

	// An instance holds its own values and nothing is drawn, so there is nothing to rebuild.
	public void updateText(ref UITextInstance instance)
	{
	}

	public void updateColorForTextInstance(ref UITextInstance instance)
	{
	}
}

// A value, as its callers use it (passed by ref; one never made reads as empty text). Copies share one state, as
// the plug-in's instances all point into their font's text.
public struct UITextInstance
{
	private class State
	{
		public UIText m_font;
		public string m_sText;
		public float m_fX, m_fY, m_fScale, m_fDepth;
		public Color m_color;
		public bool m_bHidden;
	}

	private readonly State m_state;

	internal UITextInstance(UIText font, string sText, float fX, float fY, float fScale, int nDepth, Color color)
	{
		State state = new State { m_font = font, m_sText = sText, m_fX = fX, m_fY = fY, m_fScale = fScale, m_fDepth = nDepth, m_color = color };
		m_state = state;
		font.m_toolkit.m_aDraws.Add(() =>
		{
			if (!state.m_bHidden && state.m_color.a > 0f && state.m_sText != null)
			{
				Vector2 vSize = font.sizeForText(state.m_sText, state.m_fScale);
				GUI.Label(new Rect(state.m_fX, state.m_fY, vSize.x, vSize.y), state.m_sText);
			}
		});
	}

	public string text { get { return m_state?.m_sText; } set { m_state.m_sText = value; } }
	public float xPos { get { return m_state.m_fX; } set { m_state.m_fX = value; } }
	// Down from the top edge.
	public float yPos { get { return m_state.m_fY; } set { m_state.m_fY = value; } }
	public float scale { get { return m_state.m_fScale; } set { m_state.m_fScale = value; } }

	// In the toolkit's position convention: (xPos, -yPos, depth).
	public Vector3 getPosition()
	{
		return new Vector3(xPos, -yPos, m_state.m_fDepth);
	}

	// Places the instance at a position in the toolkit's convention (as getPosition answers).
	public void resetPositionBy(Vector3 vPosition)
	{
		xPos = vPosition.x;
		yPos = -vPosition.y;
		m_state.m_fDepth = vPosition.z;
	}

	public Vector2 getSize()
	{
		return m_state.m_font.sizeForText(text, scale);
	}

	public void showText()
	{
		m_state.m_bHidden = false;
	}

	public void hideText()
	{
		m_state.m_bHidden = true;
	}

	public void setColorForAllLetters(Color color)
	{
		m_state.m_color = color;
	}

	// A coroutine (the caller starts it): moves the instance by vBy over fDuration seconds, eased.
	public IEnumerator positionBy(float fDuration, Vector3 vBy, Func<float, float> ease)
	{
		Vector3 vFrom = getPosition();
		for (float fElapsed = 0f; fElapsed < fDuration; fElapsed += Time.deltaTime)
		{
			resetPositionBy(vFrom + vBy * ease(fElapsed / fDuration));
			yield return null;
		}
		resetPositionBy(vFrom + vBy * ease(1f));
	}
}
