// Stand-in for the studio's analytics service (ZalnoviaAnalytics): records events; no A/B data arrives. Plain, not the service's code.
using System.Collections.Generic;
using UnityEngine;

public class ZalnoviaAnalytics : ZalnoviaSingleton<ZalnoviaAnalytics>
{
	public enum EAnalyticsProvider
	{
		k_eAll,
		k_eFlurry,
		k_eSwrve,
	}

	// Every event logged, one line each, in order (for tests to read; they may clear it).
	public static readonly List<string> g_asEvents = new List<string>();

	// Never raised: no A/B data arrives.
#pragma warning disable 67
	public event System.Action ABTestDataReceived;
#pragma warning restore 67

	public static void StartSession()
	{
		Record("StartSession", null, EAnalyticsProvider.k_eAll);
	}

	public static void Log(string sEvent, EAnalyticsProvider eProvider)
	{
		Record(sEvent, null, eProvider);
	}

	public static void Log(string sEvent, Dictionary<string, string> attributes, EAnalyticsProvider eProvider = EAnalyticsProvider.k_eAll)
	{
		Record(sEvent, attributes, eProvider);
	}

	public static void LogUserUpdate(Dictionary<string, string> attributes, EAnalyticsProvider eProvider)
	{
		Record("UserUpdate", attributes, eProvider);
	}

	public static void LogLevelComplete(int nLevelIndex, EAnalyticsProvider eProvider)
	{
		Record("LevelComplete", Attributes("Level", nLevelIndex.ToString()), eProvider);
	}

	public static void LogPurchaseItem(string sItem, string sCurrency, int nCost, int nQuantity, EAnalyticsProvider eProvider)
	{
		Dictionary<string, string> attributes = Attributes("Item", sItem);
		attributes["Currency"] = sCurrency;
		attributes["Cost"] = nCost.ToString();
		attributes["Quantity"] = nQuantity.ToString();
		Record("PurchaseItem", attributes, eProvider);
	}

	public static void LogCurrencyGiven(string sCurrency, int nAmount, EAnalyticsProvider eProvider)
	{
		Dictionary<string, string> attributes = Attributes("Currency", sCurrency);
		attributes["Amount"] = nAmount.ToString();
		Record("CurrencyGiven", attributes, eProvider);
	}

	public static void LogBuyIn(string sName, string sCurrency, int nQuantity, double fPrice, string sLocalCurrency, EAnalyticsProvider eProvider)
	{
		Dictionary<string, string> attributes = Attributes("Name", sName);
		attributes["Currency"] = sCurrency;
		attributes["Quantity"] = nQuantity.ToString();
		attributes["Price"] = fPrice.ToString();
		attributes["LocalCurrency"] = sLocalCurrency;
		Record("BuyIn", attributes, eProvider);
	}

	// No A/B data arrives: every attribute keeps the default it is given, and there is nothing to apply.
	public static int GetABTestAttributeInt(string sName, int nDefault, EAnalyticsProvider eProvider = EAnalyticsProvider.k_eAll)
	{
		return nDefault;
	}

	public static float GetABTestAttributeFloat(string sName, float fDefault, EAnalyticsProvider eProvider)
	{
		return fDefault;
	}

	public static void ApplyABTestAttributes(string sName, EAnalyticsProvider eProvider)
	{
	}

	// No messages arrive from the service, so there are none to display.
	public static void DisplayNotifications(EAnalyticsProvider eProvider)
	{
	}

	static Dictionary<string, string> Attributes(string sKey, string sValue)
	{
		Dictionary<string, string> attributes = new Dictionary<string, string>();
		attributes[sKey] = sValue;
		return attributes;
	}

	static void Record(string sEvent, Dictionary<string, string> attributes, EAnalyticsProvider eProvider)
	{
		string sLine = sEvent + " [" + eProvider + "]";
		if (attributes != null)
		{
			foreach (KeyValuePair<string, string> pair in attributes)
			{
				sLine += " " + pair.Key + "=" + pair.Value;
			}
		}
		g_asEvents.Add(sLine);
		Debug.Log("Analytics: " + sLine);
	}
}
