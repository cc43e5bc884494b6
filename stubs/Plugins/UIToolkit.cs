// Stand-in for the UI sprite toolkit plug-in: the toolkit, its placeholder atlas and screen-relative placement. Plain, not the plug-in's code.
using System;
using System.Collections.Generic;
using UnityEngine;

// Screen coordinates of the toolkit, as its callers use them: x in pixels right from the left edge; y in pixels down from
// the top edge where a call takes a place (addSprite, addTextInstance, UIRelative, xPos/yPos), and its negative in a
// `position` (so position.y is 0 at the top and -Screen.height at the bottom); position.z is the depth (smaller in front).
public enum UIxAnchor
{
	kLeft,
	kRight
}

public enum UIyAnchor
{
	kTop
}

public class UI
{
	public static UIToolkit firstToolkit;

	private static UI g_instance;

	public static UI instance
	{
		get
		{
			if (g_instance == null)
			{
				g_instance = new UI();
			}
			return g_instance;
		}
	}

	// The high-resolution size: a screen 960 pixels wide or more. Its art (atlas frames, glyphs) is twice the size.
	public bool isHD
	{
		get { return Screen.width >= 960; }
	}

	internal float ArtScale
	{
		get { return isHD ? 2f : 1f; }
	}
}

public class UITextureInfo
{
	public Rect frame;
}

public static class UIRelative
{
	// Pixels from the left edge: fPercent of the width, plus fOffset, measured inward from the anchor's edge.
	public static float xPercentFrom(UIxAnchor eAnchor, float fPercent, float fOffset = 0f)
	{
		float fFromEdge = fPercent * Screen.width + fOffset;
		return eAnchor == UIxAnchor.kLeft ? fFromEdge : Screen.width - fFromEdge;
	}

	// Pixels down from the top edge.
	public static float yPercentFrom(UIyAnchor eAnchor, float fPercent)
	{
		return fPercent * Screen.height;
	}
}

public class UISpriteManager : MonoBehaviour
{
	// The atlas art is not here: every name answers a blank frame of this size (doubled at the HD size).
	private const float k_fFrameSize = 64f;

	public UITextureInfo textureInfoForFilename(string sName)
	{
		float fSize = k_fFrameSize * UI.instance.ArtScale;
		UITextureInfo info = new UITextureInfo();
		info.frame = new Rect(0f, 0f, fSize, fSize);
		return info;
	}
}

public class UIToolkit : UISpriteManager
{
	public string texturePackerConfigName;

	private readonly List<UIAnimation> m_animations = new List<UIAnimation>();
	// What the toolkit renders: each draws its sprite or text through the engine's GUI while it is visible.
	internal readonly List<Action> m_aDraws = new List<Action>();

	private void Awake()
	{
		if (UI.firstToolkit == null)
		{
			UI.firstToolkit = this;
		}
	}

	// Runs every animation of this toolkit's sprites; finished or replaced ones are dropped.
	private void Update()
	{
		float fDeltaTime = Time.deltaTime;
		m_animations.RemoveAll(anim => anim.Step(fDeltaTime));
	}

	// The toolkit's meshes are the engine's to render; this stand-in hands what is visible to the engine's GUI
	// instead (images as blank placeholders named after them), so that what GUI drew shows the HUD too.
	private void OnGUI()
	{
		foreach (Action draw in m_aDraws)
		{
			draw();
		}
	}

	// The atlas is art that is not here: nothing to load.
	public void loadTextureAndPrepareForUse()
	{
	}

	public UISprite addSprite(string sName, int nX, int nY, int nDepth)
	{
		return addSprite(sName, nX, nY, 1f, nDepth);
	}

	// bCentred: the sprite's origin is its centre from the start, as after centerize().
	public UISprite addSprite(string sName, int nX, int nY, float fScale, int nDepth, bool bCentred = false)
	{
		return new UISprite(this, sName, nX, nY, fScale, nDepth, bCentred);
	}

	// Starts an animation in a sprite's slot, replacing the one running there.
	internal UIAnimation Animate(ref UIAnimation slot, float fDuration, Func<float, float> ease, Action<float> apply)
	{
		if (slot != null)
		{
			slot.m_bDone = true;
		}
		slot = new UIAnimation(fDuration, ease, apply);
		m_animations.Add(slot);
		return slot;
	}
}
