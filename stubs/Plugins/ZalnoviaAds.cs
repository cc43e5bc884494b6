// Stand-in for the studio's ad service (ZalnoviaAds): there is no ad network, so nothing is cached or shown. Plain, not the service's code.
using UnityEngine;

public class ZalnoviaAds : ZalnoviaSingleton<ZalnoviaAds>
{
	public enum AdZones
	{
		ForGeneralPlay,
	}

	// Never raised: no ad, video or reward ever arrives.
#pragma warning disable 67
	public static event System.Action InterstitialClosed;
	public static event System.Action<string, int> IncentivePerformed;
	public static event System.Action UpdateVideoDetails;
#pragma warning restore 67

	public AdZones CurrentAdZone;

	public static bool IsShowingAd
	{
		get
		{
			return false;
		}
	}

	public bool IsAdCached()
	{
		return false;
	}

	public void ShowAd()
	{
		Debug.Log("Ads: no ad to show");
	}

	public bool IsVideoIncentiveAvailable()
	{
		return false;
	}

	public void ShowVideoIncentive()
	{
		Debug.Log("Ads: no video to show");
	}

	public int VideoIncentiveAmount()
	{
		return 0;
	}

	public string VideoIncentiveName()
	{
		return string.Empty;
	}

	public bool OfferWallAvailable()
	{
		return false;
	}

	public void LaunchOfferWall()
	{
		Debug.Log("Ads: no offer wall");
	}

	// Finds no rewards, so IncentivePerformed is not raised.
	public void RequestRewards()
	{
	}
}
