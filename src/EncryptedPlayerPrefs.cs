using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

// Saved values in the engine's PlayerPrefs, each stored as "value|check" where the check is the MD5 hex of the value
// and one of the keys (picked by the length of the name). A value whose check does not match reads as the default.
public static class EncryptedPlayerPrefs
{
	private const char k_cSeparator = '|';

	public static string[] keys;

	public static void SetInt(string sName, int nValue)
	{
		SetString(sName, nValue.ToString());
	}

	public static int GetInt(string sName, int nDefault)
	{
		int nValue;
		return int.TryParse(GetString(sName, null), out nValue) ? nValue : nDefault;
	}

	public static void SetString(string sName, string sValue)
	{
		PlayerPrefs.SetString(sName, sValue + k_cSeparator + Check(sName, sValue));
	}

	public static string GetString(string sName, string sDefault)
	{
		string sStored = PlayerPrefs.GetString(sName, string.Empty);
		int nSeparator = sStored.LastIndexOf(k_cSeparator);
		if (nSeparator < 0)
		{
			return sDefault;
		}

		string sValue = sStored.Substring(0, nSeparator);
		return sStored.Substring(nSeparator + 1) == Check(sName, sValue) ? sValue : sDefault;
	}

	// True only for a value stored here with a matching check (a plain PlayerPrefs value of that name is not one).
	public static bool HasKey(string sName)
	{
		return GetString(sName, null) != null;
	}

	private static string Check(string sName, string sValue)
	{
		string sKey = keys[(sName ?? string.Empty).Length % keys.Length];
		return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(sValue + sKey)));
	}
}
