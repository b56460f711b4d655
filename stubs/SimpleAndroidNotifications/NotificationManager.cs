// Stand-in for Simple Android Notifications' NotificationManager: keeps scheduled notifications in a list instead of the OS.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
	public static class NotificationManager
	{
		// What the game has scheduled, in order; the host prints it.
		public static readonly List<(TimeSpan delay, string title, string message)> scheduled = new List<(TimeSpan delay, string title, string message)>();

		private static int s_NextId = 1;

		public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon icon = NotificationIcon.Bell)
		{
			scheduled.Add((delay, title, message));
			return s_NextId++;
		}

		public static void CancelAll()
		{
			scheduled.Clear();
		}
	}
}
