// Stand-in for the game engine (UnityEngine): 2D rectangle (x, y is its minimum corner). Plain, not the engine's code.
using System.Globalization;

namespace UnityEngine
{
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float fX, float fY, float fWidth, float fHeight)
		{
			x = fX;
			y = fY;
			width = fWidth;
			height = fHeight;
		}

		// Setting a min edge keeps the opposite edge where it is.
		public float xMin { get { return x; } set { float fMax = xMax; x = value; width = fMax - x; } }
		public float yMin { get { return y; } set { float fMax = yMax; y = value; height = fMax - y; } }
		public float xMax { get { return x + width; } set { width = value - x; } }
		public float yMax { get { return y + height; } set { height = value - y; } }
		public Vector2 center { get { return new Vector2(x + width * 0.5f, y + height * 0.5f); } }
		public Vector2 position { get { return new Vector2(x, y); } }

		// Min edges inside, max edges outside.
		public bool Contains(Vector2 v)
		{
			return v.x >= xMin && v.x < xMax && v.y >= yMin && v.y < yMax;
		}

		public bool Contains(Vector3 v)
		{
			return Contains(new Vector2(v.x, v.y));
		}

		public static bool operator ==(Rect a, Rect b) { return a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height; }
		public static bool operator !=(Rect a, Rect b) { return !(a == b); }

		public override bool Equals(object o) { return o is Rect r && this == r; }
		public override int GetHashCode() { return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
	}
}
