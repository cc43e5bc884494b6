// Stand-in for the game engine (UnityEngine): random numbers. Plain, not the engine's code.
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random g_random = new System.Random();

		// 0..1, both ends included.
		public static float value { get { return (float)(g_random.Next(0, 16777217) / 16777216.0); } }

		// Both ends included.
		public static float Range(float fMin, float fMax)
		{
			return fMin + (fMax - fMin) * value;
		}

		// nMax excluded; nMin when the range is empty.
		public static int Range(int nMin, int nMax)
		{
			return nMax > nMin ? nMin + g_random.Next(nMax - nMin) : nMin;
		}
	}
}
