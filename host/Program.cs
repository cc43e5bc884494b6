// The engine host's console loop: plays the game from its boot scene and reads commands from standard input, one a
// line: frames N, tap X Y, key NAME, screen, quit. Arguments: [save folder] [WIDTHxHEIGHT].
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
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
		Scenes.Start(sSaveDir, Path.Combine(sSaveDir, "obb"), nWidth, nHeight);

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
