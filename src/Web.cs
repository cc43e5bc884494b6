using UnityEngine;

// Web pages and connectivity, through the engine.
public static class Web
{
	public static void ShowWebPage(string sUrl)
	{
		Application.OpenURL(sUrl);
	}

	public static bool InternetAvailable()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
}
