// Stand-in for the Google Play game services plug-in: the local player signed in through ZalnoviaSocial's stand-in, and its scores. Plain, not the plug-in's code.
public class GPGPlayerInfo
{
	public string playerId;
}

public class GPGScore
{
	public string playerId;
	public string displayName;
	public long value;
}

public static class PlayGameServices
{
	// The id ZalnoviaSocial's stand-in gives the local player's scores.
	private const string k_sLocalPlayerId = "LocalPlayer";

	// Null when nobody is signed in.
	public static GPGPlayerInfo getLocalPlayerInfo()
	{
		if (!ZalnoviaSocial.Exists || !ZalnoviaSocial.Get.IsLoggedIn(ZalnoviaSocial.ESocialProvider.k_eGooglePlayGameServices))
		{
			return null;
		}
		return new GPGPlayerInfo { playerId = k_sLocalPlayerId };
	}
}
