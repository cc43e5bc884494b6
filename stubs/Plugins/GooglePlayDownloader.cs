// Stand-in for the Google Play expansion-file (OBB) downloader plug-in. Plain, not the plug-in's code.
using System;
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	// The expansion folder on external storage (the host sets it); empty when there is no external storage.
	public static string g_sExpansionFilePath = string.Empty;

	public static string GetExpansionFilePath()
	{
		return g_sExpansionFilePath;
	}

	// The main expansion file (main.<version>.<package>.obb) in the folder, or null when there is none.
	public static string GetMainOBBPath(string sPath)
	{
		if (!Directory.Exists(sPath))
		{
			return null;
		}

		string[] sFiles = Directory.GetFiles(sPath, "main.*.obb");
		Array.Sort(sFiles, StringComparer.Ordinal);
		return sFiles.Length > 0 ? sFiles[0] : null;
	}

	// A download needs the store's licence server, which is not here: it always fails.
	public static void FetchOBB()
	{
		Debug.LogWarning("GooglePlayDownloader: no licence server, the expansion file was not downloaded.");
	}
}
