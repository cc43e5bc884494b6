// The engine host's console loop: plays the game from its boot scene and reads commands from standard input, one a
// line: frames N, tap X Y, down N X Y, move N X Y, up N, key NAME, pause, resume, screen, quit.
// Arguments: [save folder] [WIDTHxHEIGHT]. The device's settings are read from the environment (see the README).
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
	private const string k_sDebugBuildVariable = "CARCHASE_DEBUG_BUILD";
	private const string k_sInternetVariable = "CARCHASE_INTERNET";
	private const string k_sObbDirVariable = "CARCHASE_OBB_DIR";
	private const string k_sNone = "none";

	public static void Main(string[] args)
	{
		string sLocal = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
		string sSaveDir = args.Length > 0 ? args[0] : string.IsNullOrEmpty(sLocal) ? "save" : Path.Combine(sLocal, "CarChase", "save");
		int nWidth = 1280;
		int nHeight = 720;
		if (args.Length > 1)
		{
			string[] asSize = args[1].Split('x');
			nWidth = int.Parse(asSize[0]);
			nHeight = int.Parse(asSize[1]);
		}
		// The expansion folder: <save>/obb, made with the main expansion file, unless the setting names one ("none" or
		// empty: no external storage).
		string sObbDir = Environment.GetEnvironmentVariable(k_sObbDirVariable);
		if (sObbDir == null)
		{
			sObbDir = Path.Combine(sSaveDir, "obb");
			Scenes.MakeObb(sObbDir);
		}
		else if (sObbDir == k_sNone)
		{
			sObbDir = string.Empty;
		}
		bool bDebugBuild = Environment.GetEnvironmentVariable(k_sDebugBuildVariable) == "1";
		bool bInternet = Environment.GetEnvironmentVariable(k_sInternetVariable) != k_sNone;
		Scenes.Start(sSaveDir, sObbDir, nWidth, nHeight, bDebugBuild, bInternet);

		string sLine;
		while (!Engine.QuitRequested && (sLine = Console.ReadLine()) != null)
		{
			string[] asWords = sLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (asWords.Length == 0)
			{
				continue;
			}
			switch (asWords[0])
			{
			case "frames":
				Engine.Frames(int.Parse(asWords[1]));
				break;
			case "tap":
				Engine.Tap(float.Parse(asWords[1], CultureInfo.InvariantCulture), float.Parse(asWords[2], CultureInfo.InvariantCulture));
				break;
			case "down":
				Engine.TouchDown(int.Parse(asWords[1]), float.Parse(asWords[2], CultureInfo.InvariantCulture), float.Parse(asWords[3], CultureInfo.InvariantCulture));
				break;
			case "move":
				Engine.TouchMove(int.Parse(asWords[1]), float.Parse(asWords[2], CultureInfo.InvariantCulture), float.Parse(asWords[3], CultureInfo.InvariantCulture));
				break;
			case "up":
				Engine.TouchUp(int.Parse(asWords[1]));
				break;
			case "pause":
				Engine.Pause(true);
				break;
			case "resume":
				Engine.Pause(false);
				break;
			case "key":
				Engine.Key(Enum.Parse<KeyCode>(asWords[1], true));
				break;
			case "screen":
				Console.Write(Engine.DrawnText());
				break;
			case "quit":
				return;
			default:
				Console.WriteLine("Unknown command: " + sLine);
				break;
			}
		}
	}
}
