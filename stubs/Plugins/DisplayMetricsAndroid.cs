// Stand-in for the Android display-metrics plug-in: the device's screen-size class from the engine's Screen size. Plain, not the plug-in's code.
using UnityEngine;

public enum AndroidScreenSize
{
	k_eSmall,
	k_eNormal,
	k_eLarge,
	k_eXLarge
}

public class DisplayMetricsAndroid
{
	// Pixels per density-independent pixel: the device is taken as xhdpi.
	private const float k_fDensity = 2.0f;

	private static DisplayMetricsAndroid g_instance;

	public static DisplayMetricsAndroid Get
	{
		get
		{
			if (g_instance == null)
			{
				g_instance = new DisplayMetricsAndroid();
			}
			return g_instance;
		}
	}

	// Android's size classes by the long and short sides in dp: xlarge 960x720, large 640x480, normal 470x320.
	public AndroidScreenSize ScreenSize
	{
		get
		{
			float fLong = Mathf.Max(Screen.width, Screen.height) / k_fDensity;
			float fShort = Mathf.Min(Screen.width, Screen.height) / k_fDensity;
			if (fLong >= 960.0f && fShort >= 720.0f)
			{
				return AndroidScreenSize.k_eXLarge;
			}
			if (fLong >= 640.0f && fShort >= 480.0f)
			{
				return AndroidScreenSize.k_eLarge;
			}
			if (fLong >= 470.0f && fShort >= 320.0f)
			{
				return AndroidScreenSize.k_eNormal;
			}
			return AndroidScreenSize.k_eSmall;
		}
	}
}
