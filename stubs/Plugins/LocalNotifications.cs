// Stand-in for the device's local-notification service (Android): it keeps what was scheduled with its fire time. Plain, not the device's code.
using System;
using System.Collections.Generic;

public static class LocalNotifications
{
	public class Scheduled
	{
		public int m_nId;
		public string m_sMessage;
		public DateTime m_dtFireTime;
	}

	// What is scheduled now, in the order it was scheduled (the host and tests read it).
	public static readonly List<Scheduled> g_scheduled = new List<Scheduled>();

	public static void Schedule(int nId, string sMessage, int nDelaySeconds)
	{
		g_scheduled.Add(new Scheduled { m_nId = nId, m_sMessage = sMessage, m_dtFireTime = DateTime.Now.AddSeconds(nDelaySeconds) });
	}

	// The ids of the notifications whose fire time has passed; they are delivered, so they leave the schedule.
	public static List<int> TakeFired()
	{
		List<int> fired = new List<int>();
		for (int i = g_scheduled.Count - 1; i >= 0; --i)
		{
			if (g_scheduled[i].m_dtFireTime <= DateTime.Now)
			{
				fired.Insert(0, g_scheduled[i].m_nId);
				g_scheduled.RemoveAt(i);
			}
		}
		return fired;
	}

	public static void CancelAll()
	{
		g_scheduled.Clear();
	}
}
