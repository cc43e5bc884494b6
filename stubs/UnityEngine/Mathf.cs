// Stand-in for the game engine (UnityEngine): float maths helpers. Plain, not the engine's code.
namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)System.Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs(float f) { return System.Math.Abs(f); }
		public static int Abs(int n) { return System.Math.Abs(n); }
		public static float Sqrt(float f) { return (float)System.Math.Sqrt(f); }
		public static float Sin(float f) { return (float)System.Math.Sin(f); }
		public static float Cos(float f) { return (float)System.Math.Cos(f); }
		public static float Asin(float f) { return (float)System.Math.Asin(f); }
		public static float Acos(float f) { return (float)System.Math.Acos(f); }
		public static float Atan(float f) { return (float)System.Math.Atan(f); }
		public static float Atan2(float fY, float fX) { return (float)System.Math.Atan2(fY, fX); }
		public static float Floor(float f) { return (float)System.Math.Floor(f); }
		public static int FloorToInt(float f) { return (int)System.Math.Floor(f); }
		// Halves go to the even number.
		public static float Round(float f) { return (float)System.Math.Round(f); }
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Clamp(float f, float fMin, float fMax) { return f < fMin ? fMin : (f > fMax ? fMax : f); }
		public static int Clamp(int n, int nMin, int nMax) { return n < nMin ? nMin : (n > nMax ? nMax : n); }
		public static float Clamp01(float f) { return Clamp(f, 0f, 1f); }
		public static float Repeat(float f, float fLength) { return Clamp(f - Floor(f / fLength) * fLength, 0f, fLength); }
		public static float Lerp(float a, float b, float fT) { return a + (b - a) * Clamp01(fT); }

		// Hermite ease between from and to; fT clamped to 0..1.
		public static float SmoothStep(float fFrom, float fTo, float fT)
		{
			fT = Clamp01(fT);
			fT = -2f * fT * fT * fT + 3f * fT * fT;
			return fTo * fT + fFrom * (1f - fT);
		}

		public static float SmoothDamp(float fCurrent, float fTarget, ref float fVelocity, float fSmoothTime)
		{
			return SmoothDamp(fCurrent, fTarget, ref fVelocity, fSmoothTime, Infinity, Time.deltaTime);
		}

		// Critically damped spring towards the target (reaches it in about fSmoothTime), never overshooting.
		public static float SmoothDamp(float fCurrent, float fTarget, ref float fVelocity, float fSmoothTime, float fMaxSpeed, float fDeltaTime)
		{
			fSmoothTime = Max(0.0001f, fSmoothTime);
			float fOmega = 2f / fSmoothTime;
			float fX = fOmega * fDeltaTime;
			float fExp = 1f / (1f + fX + 0.48f * fX * fX + 0.235f * fX * fX * fX);
			float fMaxChange = fMaxSpeed * fSmoothTime;
			float fChange = Clamp(fCurrent - fTarget, -fMaxChange, fMaxChange);
			float fGoal = fCurrent - fChange;
			float fTemp = (fVelocity + fOmega * fChange) * fDeltaTime;
			fVelocity = (fVelocity - fOmega * fTemp) * fExp;
			float fOut = fGoal + (fChange + fTemp) * fExp;
			if (fTarget - fCurrent > 0f == fOut > fTarget)
			{
				fOut = fTarget;
				fVelocity = 0f;
			}
			return fOut;
		}
	}
}
