// Stand-in for the game engine's host (not engine API): what GUI drew in the last frame.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
	public static partial class Engine
	{
		public class DrawCall
		{
			public string m_sKind;
			public string m_sText;
			public string m_sTexture;
			public Rect m_rect;
		}

		// The draw calls of the last finished frame, in order (set by GUI.EndFrame).
		public static List<DrawCall> Drawn { get; internal set; } = new List<DrawCall>();

		// One line a call, e.g. `Label "Play" (100,200 300x40)` or `Texture logo (0,0 1280x720)`.
		public static string DrawnText()
		{
			StringBuilder sb = new StringBuilder();
			foreach (DrawCall call in Drawn)
			{
				sb.Append(call.m_sKind);
				if (call.m_sText != null)
				{
					sb.Append(" \"").Append(call.m_sText).Append('"');
				}
				if (call.m_sTexture != null)
				{
					sb.Append(' ').Append(call.m_sTexture);
				}
				Rect r = call.m_rect;
				sb.Append(string.Format(CultureInfo.InvariantCulture, " ({0:0.##},{1:0.##} {2:0.##}x{3:0.##})", r.x, r.y, r.width, r.height)).Append('\n');
			}
			return sb.ToString();
		}
	}
}
