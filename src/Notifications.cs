using UnityEngine;

// The game's local notifications. A def applies at a level (the number of levels the player has got past) when it is
// active, the level is at least its m_nLevelCleared, and it is not a one-time def already received. The id given to
// the device is the def's index; a received one-time def is kept in PlayerPrefs as k_sReceivedKey + index.
public static class Notifications
{
	private const string k_sReceivedKey = "NotificationReceived";

	// Replaces whatever was scheduled with the defs that apply, each firing m_nTimeInSeconds from now.
	public static void ScheduleNotifications(GameManager.Notification[] defs, int nLevel)
	{
		LocalNotifications.CancelAll();
		if (defs == null || !GameManager.Get.IsNotificationsOn)
		{
			return;
		}

		for (int i = 0; i < defs.Length; ++i)
		{
			if (Applies(defs, i, nLevel))
			{
				string sMessage = string.IsNullOrEmpty(defs[i].m_sMessage) ? GameManager.Get.CurrentLevelNotificationMessage() : defs[i].m_sMessage;
				LocalNotifications.Schedule(i, sMessage, defs[i].m_nTimeInSeconds);
			}
		}
	}

	// Credits the rewards of the notifications that have fired and still apply; one-time ones are kept as received.
	public static void ProcessNotifications(GameManager.Notification[] defs, int nLevel)
	{
		if (defs == null)
		{
			return;
		}

		foreach (int nId in LocalNotifications.TakeFired())
		{
			if (nId >= defs.Length || !Applies(defs, nId, nLevel))
			{
				continue;
			}

			foreach (GameManager.ConsumableReward reward in defs[nId].m_eRewards)
			{
				GameManager.Get.AddToNotificationAndDailyRewards(reward.m_eType, reward.m_nQuantity);
			}

			if (defs[nId].m_bOneTime)
			{
				PlayerPrefs.SetInt(k_sReceivedKey + nId, 1);
			}
		}
	}

	public static void ResetNotificationsRecieved(GameManager.Notification[] defs)
	{
		if (defs == null)
		{
			return;
		}

		for (int i = 0; i < defs.Length; ++i)
		{
			PlayerPrefs.DeleteKey(k_sReceivedKey + i);
		}
	}

	private static bool Applies(GameManager.Notification[] defs, int nIndex, int nLevel)
	{
		GameManager.Notification def = defs[nIndex];
		return def.m_bActive && nLevel >= def.m_nLevelCleared && !(def.m_bOneTime && PlayerPrefs.GetInt(k_sReceivedKey + nIndex, 0) == 1);
	}
}
