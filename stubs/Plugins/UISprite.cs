// Stand-in for the UI sprite toolkit plug-in: sprites, buttons, progress bars and their animations. Plain, not the plug-in's code.
using System;
using System.Collections;
using UnityEngine;

// A sprite holds the state the renderer would draw; nothing is drawn. Coordinates: see UIToolkit.cs.
public class UISprite
{
	protected UIToolkit m_toolkit;
	private string m_sImage;
	// The origin is the top-left corner until centerize() puts it at the centre; position stays where it is.
	private bool m_bCentred;
	private UIAnimation m_animPosition;
	private UIAnimation m_animColor;

	internal UISprite(UIToolkit toolkit, string sImage, int nX, int nY, float fScale, int nDepth, bool bCentred)
	{
		m_toolkit = toolkit;
		m_sImage = sImage;
		m_bCentred = bCentred;
		Rect frame = toolkit.textureInfoForFilename(sImage).frame;
		width = frame.width * fScale;
		height = frame.height * fScale;
		position = new Vector3(nX, -nY, nDepth);
		localScale = Vector3.one;
		color = Color.white;
		toolkit.m_aDraws.Add(() =>
		{
			if (!hidden && color.a > 0f && m_sImage != null)
			{
				Rect rect = new Rect(position.x - (m_bCentred ? width * 0.5f : 0f), -position.y - (m_bCentred ? height * 0.5f : 0f), width, height);
				GUI.DrawTexture(rect, (Texture)Resources.Load(m_sImage, typeof(Texture)));
			}
		});
	}

	public Vector3 position { get; set; }
	public Vector3 localScale { get; set; }
	public Vector3 eulerAngles { get; set; }
	public Color color { get; set; }
	public bool hidden { get; set; }
	public float width { get; set; }
	public float height { get; set; }

	public float zIndex
	{
		get { return position.z; }
		set { position = new Vector3(position.x, position.y, value); }
	}

	public void centerize()
	{
		m_bCentred = true;
	}

	public void setSize(float fWidth, float fHeight)
	{
		width = fWidth;
		height = fHeight;
	}

	// Every frame of the placeholder atlas is the same size, so the size stays.
	public void setSpriteImage(string sImage)
	{
		m_sImage = sImage;
	}

	public UIAnimation positionTo(float fDuration, Vector3 vTo, Func<float, float> ease)
	{
		Vector3 vFrom = position;
		return m_toolkit.Animate(ref m_animPosition, fDuration, ease, fT => position = vFrom + (vTo - vFrom) * fT);
	}

	public UIAnimation colorTo(float fDuration, Color to, Func<float, float> ease)
	{
		return colorFromTo(fDuration, color, to, ease);
	}

	public UIAnimation colorFromTo(float fDuration, Color from, Color to, Func<float, float> ease)
	{
		return m_toolkit.Animate(ref m_animColor, fDuration, ease, fT => color = from + (to - from) * fT);
	}

	// Only the alpha moves; the colour's other channels stay as they are set meanwhile.
	public UIAnimation alphaFromTo(float fDuration, float fFrom, float fTo, Func<float, float> ease)
	{
		return m_toolkit.Animate(ref m_animColor, fDuration, ease, fT =>
		{
			Color c = color;
			c.a = fFrom + (fTo - fFrom) * fT;
			color = c;
		});
	}
}

public class UIButton : UISprite
{
	private UIButton(UIToolkit toolkit, string sImage, int nX, int nY, float fScale, int nDepth, bool bCentred)
		: base(toolkit, sImage, nX, nY, fScale, nDepth, bCentred)
	{
	}

	// Shown with its highlighted image while true.
	public bool highlighted { get; set; }

	public static UIButton create(UIToolkit toolkit, string sImage, string sHighlightedImage, int nX, int nY, float fScale, int nDepth, bool bCentred = false)
	{
		return new UIButton(toolkit, sImage, nX, nY, fScale, nDepth, bCentred);
	}
}

// The sprite is the bar's background; the bar in front of it has its own colour, visibility and depth.
public class UIProgressBar : UISprite
{
	private UIAnimation m_animBarAlpha;

	private UIProgressBar(UIToolkit toolkit, string sImage, int nX, int nY, float fScale, int nDepth)
		: base(toolkit, sImage, nX, nY, fScale, nDepth, false)
	{
		BarColor = Color.white;
	}

	// Filled part, 0..1.
	public float value { get; set; }
	public bool resizeTextureOnChange { get; set; }
	public Color BarColor { get; set; }
	public bool BarHidden { get; set; }
	public float BarZIndex { get; set; }

	// The bar sits at (nBarX, nBarY) from the background at (nX, nY). What bOption selects does not show in the
	// callers and nothing is drawn, so it is not kept.
	public static UIProgressBar create(UIToolkit toolkit, string sBarImage, string sBackImage, int nBarX, int nBarY, int nX, int nY, bool bOption, float fScale, int nDepth, int nBarDepth)
	{
		UIProgressBar bar = new UIProgressBar(toolkit, sBackImage, nX, nY, fScale, nDepth);
		bar.BarZIndex = nBarDepth;
		return bar;
	}

	public UIAnimation alphaTo(float fDuration, float fTo, Func<float, float> ease)
	{
		return alphaFromTo(fDuration, color.a, fTo, ease);
	}

	// The bar's alpha, linearly.
	public UIAnimation BarAlphaTo(float fDuration, float fTo)
	{
		float fFrom = BarColor.a;
		return m_toolkit.Animate(ref m_animBarAlpha, fDuration, Easing.Linear.easeInOut, fT =>
		{
			Color c = BarColor;
			c.a = fFrom + (fTo - fFrom) * fT;
			BarColor = c;
		});
	}
}

// One value moving from its start to its end over a duration, eased; the toolkit's Update steps it.
public class UIAnimation
{
	private readonly float m_fDuration;
	private readonly Func<float, float> m_ease;
	private readonly Action<float> m_apply;
	private float m_fElapsed;
	// Finished, or replaced by a newer animation of the same value.
	internal bool m_bDone;

	internal UIAnimation(float fDuration, Func<float, float> ease, Action<float> apply)
	{
		m_fDuration = fDuration;
		m_ease = ease;
		m_apply = apply;
		m_apply(m_ease(0f));
	}

	// True once the animation has ended.
	internal bool Step(float fDeltaTime)
	{
		if (m_bDone)
		{
			return true;
		}
		m_fElapsed += fDeltaTime;
		m_apply(m_ease(m_fDuration > 0f ? Mathf.Clamp01(m_fElapsed / m_fDuration) : 1f));
		m_bDone = m_fElapsed >= m_fDuration;
		return m_bDone;
	}

	// Yielded from a coroutine, it waits until this animation has ended, so what follows runs after it.
	public IEnumerator chain()
	{
		while (!m_bDone)
		{
			yield return null;
		}
	}
}
