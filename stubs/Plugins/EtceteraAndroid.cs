// Stand-in for the Android native-dialogs plug-in: the device's review prompt. Plain, not the plug-in's code.
using UnityEngine;

public static class EtceteraAndroid
{
	public static void askForReviewNow(string sTitle, string sMessage, bool bOption)
	{
		Debug.Log("Review prompt: " + sTitle + " - " + sMessage);
	}
}
