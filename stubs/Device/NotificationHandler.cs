// Stand-in for the push / local-notification plug-in NotificationHandler (not the device): there is no push registration
// (deviceToken stays null) and local notifications are only printed.
using UnityEngine;

public static class NotificationHandler
{
	public static string deviceToken { get { return null; } }

	public static void Initialize() {}
	public static void RegisterRemoteNotification(string senderId) {}
	public static void UnregisterRemoteNotification() {}

	public static void SendLocalNotification(int delaySeconds, string title, string message, int id)
	{
		HostLoop.Print("[notification] in " + delaySeconds + " s: " + title + ": " + message + " (id " + id + ")");
	}

	public static void CancelLocalNotification(int id) {}
	public static void ClearLocalNotifications() {}
}
