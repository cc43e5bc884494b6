using System.Collections.Generic;
using UnityEngine;

// The studio framework's core: localisation from the language sheets, log, device and build facts.
public static class ZalnoviaCore
{
	const string k_sLanguagesPath = "Languages/";

	// Sheets already read, by path; each maps a key to its text.
	static readonly Dictionary<string, Dictionary<string, string>> g_sheets = new Dictionary<string, Dictionary<string, string>>();

	// The text of sKey in sheet sSheet of the current language, or the key itself when the sheet holds none.
	public static string Localise(string sKey, string sSheet)
	{
		string sText;
		if (sKey != null && GetSheet(sSheet).TryGetValue(sKey, out sText))
		{
			return sText;
		}
		return sKey;
	}

	// A sheet is plain text, one "key=text" a line ("\n" in a text stands for a new line); other lines are notes.
	static Dictionary<string, string> GetSheet(string sSheet)
	{
		string sPath = k_sLanguagesPath + Language.LanguageCodeToString(Language.CurrentLanguage()) + "/" + sSheet;
		Dictionary<string, string> sheet;
		if (!g_sheets.TryGetValue(sPath, out sheet))
		{
			sheet = new Dictionary<string, string>();
			TextAsset textAsset = Resources.Load(sPath, typeof(TextAsset)) as TextAsset;
			if (textAsset)
			{
				foreach (string sLine in textAsset.text.Split('\n'))
				{
					int nEquals = sLine.IndexOf('=');
					if (nEquals > 0)
					{
						sheet[sLine.Substring(0, nEquals).Trim()] = sLine.Substring(nEquals + 1).TrimEnd('\r').Replace("\\n", "\n");
					}
				}
			}
			else
			{
				Debug.LogWarning("ZalnoviaCore: no sheet " + sPath);
			}
			g_sheets[sPath] = sheet;
		}
		return sheet;
	}

	// Assets and fonts have no per-language variants: every language with sheets (English) uses the base ones.
	// The localised assets are the textures that carry text.
	public static Object LocaliseAsset(string sName)
	{
		return Resources.Load(sName, typeof(Texture));
	}

	public static string LocaliseFontName(string sName)
	{
		return sName;
	}

	public static Font LocaliseFont(string sKey, Font font)
	{
		return font;
	}

	public static void Log(string sMessage)
	{
		Debug.Log(sMessage);
	}

	public static string GetSystemLanguageString()
	{
		return System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
	}

	// 0 for a low-power device, 1 otherwise.
	public static int GetDevicePowerIndex()
	{
		return SystemInfo.processorCount >= 2 ? 1 : 0;
	}

	// The game assembly's version.
	public static string GetBundleVersion()
	{
		return typeof(ZalnoviaCore).Assembly.GetName().Version.ToString();
	}

	// Nothing to stop: there is no AirPlay here.
	public static void HutchStopAirplay()
	{
	}
}
