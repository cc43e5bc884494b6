// Stand-in for the game engine (UnityEngine): automatic GUI layout (GUILayout, GUILayoutOption). Plain, not the engine's code.
// One pass: vertical groups stack items downward, horizontal groups place them rightward, each item sized by its
// Width/Height options or its style; FlexibleSpace takes no room.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal bool m_bWidth;
		internal float m_fValue;
	}

	public static class GUILayout
	{
		private class Group
		{
			public bool m_bHorizontal;
			public bool m_bArea;
			public float m_fX;
			public float m_fY;
			public float m_fCursor;
			public float m_fCross;
			public float m_fWidth = -1.0f;
			public float m_fHeight = -1.0f;
		}

		// Positions are local to the innermost area (or the screen); the open GUI groups add their offset.
		private static readonly List<Group> g_lGroups = new List<Group>();

		internal static void Reset()
		{
			g_lGroups.Clear();
			g_lGroups.Add(new Group { m_bArea = true });
		}

		private static Group Top
		{
			get
			{
				if (g_lGroups.Count == 0)
				{
					Reset();
				}
				return g_lGroups[g_lGroups.Count - 1];
			}
		}

		private static void Sizes(GUILayoutOption[] options, ref float fWidth, ref float fHeight)
		{
			foreach (GUILayoutOption option in options)
			{
				if (option.m_bWidth)
				{
					fWidth = option.m_fValue;
				}
				else
				{
					fHeight = option.m_fValue;
				}
			}
		}

		private static void Advance(Group group, float fWidth, float fHeight)
		{
			group.m_fCursor += group.m_bHorizontal ? fWidth : fHeight;
			group.m_fCross = Mathf.Max(group.m_fCross, group.m_bHorizontal ? fHeight : fWidth);
		}

		private static Rect Place(float fWidth, float fHeight)
		{
			Group group = Top;
			Rect rect = group.m_bHorizontal
				? new Rect(group.m_fX + group.m_fCursor, group.m_fY, fWidth, fHeight)
				: new Rect(group.m_fX, group.m_fY + group.m_fCursor, fWidth, fHeight);
			Advance(group, fWidth, fHeight);
			return rect;
		}

		private static void Begin(bool bHorizontal, GUILayoutOption[] options)
		{
			Group parent = Top;
			Group group = new Group { m_bHorizontal = bHorizontal };
			group.m_fX = parent.m_fX + (parent.m_bHorizontal ? parent.m_fCursor : 0.0f);
			group.m_fY = parent.m_fY + (parent.m_bHorizontal ? 0.0f : parent.m_fCursor);
			Sizes(options, ref group.m_fWidth, ref group.m_fHeight);
			g_lGroups.Add(group);
		}

		private static void End()
		{
			Group group = Top;
			if (group.m_bArea)
			{
				return;
			}
			g_lGroups.RemoveAt(g_lGroups.Count - 1);
			float fWidth = group.m_fWidth >= 0.0f ? group.m_fWidth : (group.m_bHorizontal ? group.m_fCursor : group.m_fCross);
			float fHeight = group.m_fHeight >= 0.0f ? group.m_fHeight : (group.m_bHorizontal ? group.m_fCross : group.m_fCursor);
			Advance(Top, fWidth, fHeight);
		}

		public static void BeginArea(Rect screenRect)
		{
			GUI.PushGroup(screenRect);
			g_lGroups.Add(new Group { m_bArea = true, m_fWidth = screenRect.width, m_fHeight = screenRect.height });
		}

		public static void EndArea()
		{
			while (g_lGroups.Count > 1 && !Top.m_bArea)
			{
				g_lGroups.RemoveAt(g_lGroups.Count - 1);
			}
			if (g_lGroups.Count > 1)
			{
				g_lGroups.RemoveAt(g_lGroups.Count - 1);
				GUI.PopGroup();
			}
		}

		public static void BeginVertical(params GUILayoutOption[] options)
		{
			Begin(false, options);
		}

		public static void EndVertical()
		{
			End();
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
			Begin(true, options);
		}

		public static void EndHorizontal()
		{
			End();
		}

		public static void Space(float pixels)
		{
			Group group = Top;
			group.m_fCursor += pixels;
		}

		public static void FlexibleSpace()
		{
		}

		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption { m_bWidth = true, m_fValue = width };
		}

		public static GUILayoutOption Height(float height)
		{
			return new GUILayoutOption { m_bWidth = false, m_fValue = height };
		}

		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			Item(new GUIContent(text), style, options);
		}

		public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options)
		{
			Item(new GUIContent(image), style, options);
		}

		public static void Label(Texture image, params GUILayoutOption[] options)
		{
			Item(new GUIContent(image), null, options);
		}

		public static void Label(GUIContent content, params GUILayoutOption[] options)
		{
			Item(content, null, options);
		}

		// Unset sizes come from the style: width from CalcSize, height wrapped to a given width.
		private static void Item(GUIContent content, GUIStyle style, GUILayoutOption[] options)
		{
			// A label given no style, or one of the overloads that take none, gets the shared
			// default GUIStyle here; Unity's GUILayout.Label uses GUI.skin.label in that case, so
			// a skin set on GUI.skin does not change these labels.
			style = style ?? GUI.g_defaultStyle;
			float fWidth = -1.0f;
			float fHeight = -1.0f;
			Sizes(options, ref fWidth, ref fHeight);
			// With no Width option a label is as wide as its measured text, whereas Unity's
			// default label style stretches it across its group.
			if (fWidth < 0.0f)
			{
				fWidth = style.CalcSize(content).x;
			}
			if (fHeight < 0.0f)
			{
				fHeight = style.CalcHeight(content, fWidth);
			}
			GUI.Record("Label", content.text, content.image, Place(fWidth, fHeight));
		}
	}
}
