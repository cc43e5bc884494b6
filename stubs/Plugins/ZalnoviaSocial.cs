// Stand-in for the studio's social service (ZalnoviaSocial): sign-in, scores and achievements kept on this machine, in memory. Plain, not the service's code.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class ZalnoviaSocial : ZalnoviaSingleton<ZalnoviaSocial>
{
	public enum ESocialProvider
	{
		k_eAll,
		k_eFacebook,
		k_eGameCenter,
		k_eGooglePlayGameServices,
	}

	public enum EScoreFormatType
	{
		k_eElapsedTimeHun,
	}

	public enum EScoreSortOrder
	{
		k_eLowToHigh,
	}

	const string k_sLocalPlayerId = "LocalPlayer";
	const string k_sLocalPlayerName = "Player";

	public static event System.Action<ESocialProvider> NetworkLogInSuccess;
	public static event System.Action<string, List<GPGScore>> loadScoresSucceededEvent;

	bool m_bLoggedIn;
	List<string> m_asLeaderboards = new List<string>();
	Dictionary<string, int> m_bestScores = new Dictionary<string, int>();
	Dictionary<string, float> m_achievements = new Dictionary<string, float>();

	public bool UseLeaderboards
	{
		get
		{
			return true;
		}
	}

	public bool UseAchievements
	{
		get
		{
			return true;
		}
	}

	public bool LeaderboardsAvailable
	{
		get
		{
			return m_bLoggedIn;
		}
	}

	public bool AchievementsAvailable
	{
		get
		{
			return m_bLoggedIn;
		}
	}

	public bool IsLoggedIn(ESocialProvider eProvider)
	{
		return m_bLoggedIn;
	}

	public void LogIn(ESocialProvider eProvider, bool bSilent)
	{
		m_bLoggedIn = true;
		Debug.Log("Social: signed in (" + eProvider + ")");
		if (NetworkLogInSuccess != null)
		{
			NetworkLogInSuccess(eProvider);
		}
	}

	public void LogOut(ESocialProvider eProvider)
	{
		m_bLoggedIn = false;
		Debug.Log("Social: signed out (" + eProvider + ")");
	}

	public void AddLeaderboard(string sId, UserScope eUserScope, TimeScope eTimeScope, int nFirstRank, int nRankCount, EScoreFormatType eFormat, EScoreSortOrder eOrder, ESocialProvider eProvider)
	{
		if (!m_asLeaderboards.Contains(sId))
		{
			m_asLeaderboards.Add(sId);
		}
	}

	// Every leaderboard sorts low to high (times), so the lowest score is the best.
	public void ReportScore(string sId, int nScore, ESocialProvider eProvider)
	{
		int nBest;
		if (!m_bestScores.TryGetValue(sId, out nBest) || nScore < nBest)
		{
			m_bestScores[sId] = nScore;
		}
	}

	// Scores and achievements are kept here as they are reported: nothing to sync.
	public void SyncScore(string sId, ESocialProvider eProvider)
	{
	}

	public void SyncAchievement(string sId)
	{
	}

	public void ReportAchievement(string sId, float fPercentComplete)
	{
		float fKept;
		if (!m_achievements.TryGetValue(sId, out fKept) || fPercentComplete > fKept)
		{
			m_achievements[sId] = fPercentComplete;
		}
	}

	// Answers each leaderboard that has a kept score, with the local player's best. The boards are of elapsed time
	// in hundredths, which the service answers in thousandths.
	public void RequestScores(ESocialProvider eProvider)
	{
		foreach (KeyValuePair<string, int> pair in new Dictionary<string, int>(m_bestScores))
		{
			GPGScore score = new GPGScore();
			score.playerId = k_sLocalPlayerId;
			score.displayName = k_sLocalPlayerName;
			score.value = pair.Value * 10L;
			if (loadScoresSucceededEvent != null)
			{
				loadScoresSucceededEvent(pair.Key, new List<GPGScore> { score });
			}
		}
	}

	public void ShowLeaderboards(string sId)
	{
		foreach (string sLeaderboard in m_asLeaderboards)
		{
			int nBest;
			if ((string.IsNullOrEmpty(sId) || sLeaderboard == sId) && m_bestScores.TryGetValue(sLeaderboard, out nBest))
			{
				Debug.Log("Social: leaderboard " + sLeaderboard + ": " + k_sLocalPlayerName + " " + nBest);
			}
		}
	}

	public void ShowAchievements()
	{
		foreach (KeyValuePair<string, float> pair in m_achievements)
		{
			Debug.Log("Social: achievement " + pair.Key + ": " + pair.Value + "%");
		}
	}
}
