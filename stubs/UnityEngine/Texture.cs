// Stand-in for the game engine (UnityEngine): textures, state only (nothing is drawn). Plain, not the engine's code.
namespace UnityEngine
{
	public class Texture : Object
	{
		// The art is not here: a texture is a 64x64 placeholder unless made with a size.
		public int width { get; set; } = 64;
		public int height { get; set; } = 64;
	}

	public class Texture2D : Texture
	{
		private Color[] m_aPixels;

		public Texture2D(int nWidth, int nHeight)
		{
			width = nWidth;
			height = nHeight;
			m_aPixels = new Color[nWidth * nHeight];
		}

		public void SetPixel(int nX, int nY, Color c)
		{
			if (nX >= 0 && nY >= 0 && nX < width && nY < height)
			{
				m_aPixels[nY * width + nX] = c;
			}
		}

		// Nothing to upload.
		public void Apply()
		{
		}
	}

	public class Font : Object
	{
	}
}
