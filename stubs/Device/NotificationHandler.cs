// Stand-in for the push / local-notification plug-in NotificationHandler (not the device): there is no push service
// (registering gets no deviceToken, it stays null); each call is only printed.
using UnityEngine;

public static class NotificationHandler
{
	public static string deviceToken { get { return null; } }

	public static void Initialize() {}
	public static void RegisterRemoteNotification(string senderId) { HostLoop.Print("[notification] register remote (sender " + (senderId ?? "none") + "): no push service, no device token"); }
	public static void UnregisterRemoteNotification() { HostLoop.Print("[notification] unregister remote"); }

	public static void SendLocalNotification(int delaySeconds, string title, string message, int id)
	{
		HostLoop.Print("[notification] in " + delaySeconds + " s: " + title + ": " + message + " (id " + id + ")");
	}

	public static void CancelLocalNotification(int id) { HostLoop.Print("[notification] cancel local (id " + id + ")"); }
	public static void ClearLocalNotifications() { HostLoop.Print("[notification] clear all local"); }
}
