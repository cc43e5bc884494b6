// Stand-in for the game engine (UnityEngine): RGBA colour, components 0..1. Plain, not the engine's code.
using System.Globalization;

namespace UnityEngine
{
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float fR, float fG, float fB, float fA)
		{
			r = fR;
			g = fG;
			b = fB;
			a = fA;
		}

		public Color(float fR, float fG, float fB) : this(fR, fG, fB, 1f)
		{
		}

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
		public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
		public static Color grey { get { return gray; } }
		/// <summary>
		/// Unlike Unity's Color, there are no yellow, cyan or magenta colours here and no
		/// conversion to or from Vector4.
		/// </summary>
		public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

		// Clamped to 0..1.
		public static Color Lerp(Color c1, Color c2, float fT)
		{
			fT = Mathf.Clamp01(fT);
			return new Color(c1.r + (c2.r - c1.r) * fT, c1.g + (c2.g - c1.g) * fT, c1.b + (c2.b - c1.b) * fT, c1.a + (c2.a - c1.a) * fT);
		}

		public static Color operator +(Color c1, Color c2) { return new Color(c1.r + c2.r, c1.g + c2.g, c1.b + c2.b, c1.a + c2.a); }
		public static Color operator -(Color c1, Color c2) { return new Color(c1.r - c2.r, c1.g - c2.g, c1.b - c2.b, c1.a - c2.a); }
		public static Color operator *(Color c1, Color c2) { return new Color(c1.r * c2.r, c1.g * c2.g, c1.b * c2.b, c1.a * c2.a); }
		public static Color operator *(Color c, float f) { return new Color(c.r * f, c.g * f, c.b * f, c.a * f); }
		public static Color operator *(float f, Color c) { return c * f; }
		public static Color operator /(Color c, float f) { return new Color(c.r / f, c.g / f, c.b / f, c.a / f); }

		// Equal when closer than 1e-5, as the engine compares.
		public static bool operator ==(Color c1, Color c2)
		{
			Color d = c1 - c2;
			return d.r * d.r + d.g * d.g + d.b * d.b + d.a * d.a < 1e-10f;
		}

		public static bool operator !=(Color c1, Color c2) { return !(c1 == c2); }

		public override bool Equals(object o) { return o is Color c && r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a); }
		public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
	}
}
