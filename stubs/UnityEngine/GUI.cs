// Stand-in for the game engine (UnityEngine): immediate-mode GUI (GUI, Event, ScaleMode). Plain, not the engine's code.
// Each draw call is recorded with its absolute rect; the record of the last finished frame is Engine.Drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ScaleMode
	{
		StretchToFill,
		ScaleAndCrop
	}

	public static class GUI
	{
		public static Color color = Color.white;
		public static int depth;
		// Held for the callers; drawing does not read it.
		public static GUISkin skin;

		private static List<Engine.DrawCall> g_lDrawn = new List<Engine.DrawCall>();
		// Absolute rects of the open BeginGroup/BeginArea groups, innermost last.
		private static readonly List<Rect> g_lGroups = new List<Rect>();
		internal static readonly GUIStyle g_defaultStyle = new GUIStyle();

		internal static void BeginFrame()
		{
			g_lDrawn = new List<Engine.DrawCall>();
			color = Color.white;
			depth = 0;
			g_lGroups.Clear();
			GUILayout.Reset();
		}

		internal static void EndFrame()
		{
			Engine.Drawn = g_lDrawn;
		}

		internal static float OffsetX
		{
			get { return g_lGroups.Count > 0 ? g_lGroups[g_lGroups.Count - 1].x : 0.0f; }
		}

		internal static float OffsetY
		{
			get { return g_lGroups.Count > 0 ? g_lGroups[g_lGroups.Count - 1].y : 0.0f; }
		}

		internal static void PushGroup(Rect position)
		{
			g_lGroups.Add(new Rect(OffsetX + position.x, OffsetY + position.y, position.width, position.height));
		}

		internal static void PopGroup()
		{
			if (g_lGroups.Count > 0)
			{
				g_lGroups.RemoveAt(g_lGroups.Count - 1);
			}
		}

		// Records a draw call at a rect local to the open group; returns the absolute rect.
		internal static Rect Record(string sKind, string sText, Texture texture, Rect position)
		{
			Rect rect = new Rect(OffsetX + position.x, OffsetY + position.y, position.width, position.height);
			g_lDrawn.Add(new Engine.DrawCall { m_sKind = sKind, m_sText = sText, m_sTexture = texture != null ? texture.name : null, m_rect = rect });
			return rect;
		}

		// The mouse in GUI coordinates (origin top-left).
		internal static float MouseX
		{
			get { return Input.mousePosition.x; }
		}

		internal static float MouseY
		{
			get { return Screen.height - Input.mousePosition.y; }
		}

		internal static bool Inside(Rect rect, float fX, float fY)
		{
			return fX >= rect.x && fX < rect.x + rect.width && fY >= rect.y && fY < rect.y + rect.height;
		}

		public static void BeginGroup(Rect position)
		{
			PushGroup(position);
		}

		public static void EndGroup()
		{
			PopGroup();
		}

		public static void Label(Rect position, string text, GUIStyle style = null)
		{
			Record("Label", text, null, position);
		}

		public static void Label(Rect position, Texture image, GUIStyle style = null)
		{
			Record("Label", null, image, position);
		}

		public static void Label(Rect position, GUIContent content, GUIStyle style = null)
		{
			Record("Label", content.text, content.image, position);
		}

		// A null texture draws nothing.
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode = ScaleMode.StretchToFill, bool alphaBlend = true)
		{
			if (image != null)
			{
				Record("Texture", null, image, position);
			}
		}

		public static bool Button(Rect position, string text, GUIStyle style = null)
		{
			return Clicked(Record("Button", text, null, position));
		}

		public static bool Button(Rect position, Texture image, GUIStyle style = null)
		{
			return Clicked(Record("Button", null, image, position));
		}

		public static bool Button(Rect position, GUIContent content, GUIStyle style = null)
		{
			return Clicked(Record("Button", content.text, content.image, position));
		}

		// True in the frame in which mouse button 0 is released inside the button.
		private static bool Clicked(Rect rect)
		{
			return Input.GetMouseButtonUp(0) && Inside(rect, MouseX, MouseY);
		}

		// While mouse button 0 is held or released inside the bar, the value follows the mouse x.
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider = null, GUIStyle thumb = null)
		{
			Rect rect = Record("Slider", null, null, position);
			if ((Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) && Inside(rect, MouseX, MouseY))
			{
				value = leftValue + (rightValue - leftValue) * (MouseX - rect.x) / rect.width;
			}
			return value;
		}
	}

	public class Event
	{
		private static readonly Event g_current = new Event();

		public static Event current
		{
			get { return g_current; }
		}

		// GUI coordinates, relative to the open group as the engine gives them.
		public Vector2 mousePosition
		{
			get { return new Vector2(GUI.MouseX - GUI.OffsetX, GUI.MouseY - GUI.OffsetY); }
		}
	}
}
