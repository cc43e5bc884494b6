// Stand-in for the UI sprite toolkit plug-in: easing curves, as functions of the time t from 0 to 1 giving 0 to 1 (Penner's forms with start 0, change 1, duration 1). Plain, not the plug-in's code.
using System;

public static class Easing
{
	public static class Linear
	{
		public static float easeInOut(float fT)
		{
			return fT;
		}
	}

	public static class Circular
	{
		public static float easeOut(float fT)
		{
			fT -= 1f;
			return (float)Math.Sqrt(1f - fT * fT);
		}
	}

	public static class Sinusoidal
	{
		public static float easeInOut(float fT)
		{
			return (float)(-0.5 * (Math.Cos(Math.PI * fT) - 1.0));
		}
	}
}
