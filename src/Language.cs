using UnityEngine;

// The languages that have sheets under Resources/Languages/<name>/, and the current one (kept in PlayerPrefs).
public static class Language
{
	const string k_sPrefsKey = "Language";

	static readonly string[] g_asCodes = { "en" };
	static readonly string[] g_asNames = { "English" };

	// The current language's code; the first language when none is saved or the saved one has no sheets.
	public static string CurrentLanguage()
	{
		if (PlayerPrefs.HasKey(k_sPrefsKey))
		{
			string sCode = PlayerPrefs.GetString(k_sPrefsKey);
			if (System.Array.IndexOf(g_asCodes, sCode) >= 0)
			{
				return sCode;
			}
		}
		return g_asCodes[0];
	}

	// The names of the languages that have sheets.
	public static string[] GetLanguages()
	{
		return (string[])g_asNames.Clone();
	}

	public static string LanguageCodeToString(string sCode)
	{
		int nIndex = System.Array.IndexOf(g_asCodes, sCode);
		return nIndex >= 0 ? g_asNames[nIndex] : sCode;
	}

	// Takes a language's code or name; a language without sheets is not switched to.
	public static void SwitchLanguage(string sLanguage)
	{
		int nIndex = System.Array.IndexOf(g_asCodes, sLanguage);
		if (nIndex < 0)
		{
			nIndex = System.Array.IndexOf(g_asNames, sLanguage);
		}
		if (nIndex >= 0)
		{
			PlayerPrefs.SetString(k_sPrefsKey, g_asCodes[nIndex]);
		}
	}
}
