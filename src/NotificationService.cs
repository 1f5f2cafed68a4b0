/*
 * Schedules the game's local notifications and switches push registration on or off. Titles,
 * messages, the last login bonus date and event times are stored first. RefleshLocalNotification
 * then clears all pending local notifications and re-sends each kind whose delay is positive,
 * whose message is set and whose preference is on. Setting the login bonus date or the event times
 * reschedules at once.
 */
using UnityEngine;
using System;

// ローカル通知 (ガソリン満タン、ログインボーナス、未ログイン、イベント敵の撤退) の予約と、プッシュ通知の登録
public class NotificationService : MonoBehaviour, INotificationService
{
	/// <summary>
	/// Numbering starts at 1, and each value is passed as that notification's id.
	/// </summary>
	private enum ID { MaxGasoline = 1, NextLoginBonus, NotLogin, EventEnemyLeave, EventEnemyClosed }
	private const int notLoginSeconds = 3 * 24 * 60 * 60;	// 最後の起動から三日

	/// <summary>
	/// Every message setter overwrites this, so both event notifications use whichever title was
	/// set last.
	/// </summary>
	private string title = string.Empty;	// 最後に設定された題名 (イベント敵の通知用)
	private string maxGasolineTitle, nextLoginBonusTitle, notLoginTitle;
	private string maxGasolineMessage, nextLoginBonusMessage, notLoginMessage;
	private DateTime lastLoginBonusDate = DateTime.MinValue;
	private DateTime eventLeaveTime, eventClosedTime;
	private int eventOffset1, eventOffset2;
	private string eventMessage1, eventMessage2;

	public void SetMaxGasolineNotificationMessage(string title, string message) { this.title = maxGasolineTitle = title; maxGasolineMessage = message; }
	public void SetNextLoginBonusNotificationMessage(string title, string message) { this.title = nextLoginBonusTitle = title; nextLoginBonusMessage = message; }
	public void SetNotLoginNotificationMessage(string title, string message) { this.title = notLoginTitle = title; notLoginMessage = message; }

	public DateTime lastGotLoginBonusDate {
		set { lastLoginBonusDate = value; RefleshLocalNotification(); }
	}

	public void Init()
	{
		RefleshLocalNotification();
	}

	// 初回の確認: 保存された設定 (既定はオン) でプッシュ通知を登録する
	public void InitialConfirm(Action callback = null)
	{
		RefleshPusuNotification();
		if (callback != null) callback();
	}

	// イベント敵の撤退時刻 leaveTime の offsetSeconds1 秒前と、終了時刻 closedTime の offsetSeconds2 秒前に通知する
	public void SetEventEnemyLeaveTime(string leaveTime, string closedTime, int offsetSeconds1, string message1, int offsetSeconds2, string message2)
	{
		// A string that fails to parse leaves DateTime.MinValue, which gives a negative delay and
		// no event notification.
		DateTime.TryParse(leaveTime, out eventLeaveTime);
		DateTime.TryParse(closedTime, out eventClosedTime);
		eventOffset1 = offsetSeconds1;
		eventOffset2 = offsetSeconds2;
		eventMessage1 = message1;
		eventMessage2 = message2;
		RefleshLocalNotification();
	}

	public void RegisterMaxGasoline(PlayerDataScript data)
	{
		Send(ID.MaxGasoline, ViewJson.Converter.GetMaxGasoline(data), maxGasolineTitle, maxGasolineMessage, OutGamePlayerPrefs.notificationGasoline);
	}

	public void RefleshLocalNotification()
	{
		NotificationHandler.ClearLocalNotifications();
		RegisterMaxGasoline(GARRIREXRacing.instance.playerData);
		if (lastLoginBonusDate != DateTime.MinValue)
			Send(ID.NextLoginBonus, (lastLoginBonusDate.ToLocalTime().Date.AddDays(1) - DateTime.Now).TotalSeconds, nextLoginBonusTitle, nextLoginBonusMessage, OutGamePlayerPrefs.notificationLogin);
		// Uses a fixed three-day delay from each refresh with no preference check; only an empty
		// message stops it.
		Send(ID.NotLogin, notLoginSeconds, notLoginTitle, notLoginMessage, true);
		// A leave time two hours away with an offset of 600 schedules 6600 seconds from now.
		Send(ID.EventEnemyLeave, (eventLeaveTime - DateTime.Now).TotalSeconds - eventOffset1, title, eventMessage1, OutGamePlayerPrefs.notificationBossBattle);
		Send(ID.EventEnemyClosed, (eventClosedTime - DateTime.Now).TotalSeconds - eventOffset2, title, eventMessage2, OutGamePlayerPrefs.notificationBossBattle2);
	}

	public void RefleshPusuNotification()
	{
		if (OutGamePlayerPrefs.notificationPush)
			NotificationHandler.RegisterRemoteNotification(NativeLib.GetApplicationManifestMetaData("com.elrira.driftspirits.gcm.regid"));
		else
			NotificationHandler.UnregisterRemoteNotification();
	}

	private void Send(ID id, double seconds, string title, string message, bool enabled)
	{
		// The int cast truncates fractional seconds, so a delay between 0 and 1 second is sent as
		// 0.
		if (enabled && seconds > 0 && !string.IsNullOrEmpty(message))
			NotificationHandler.SendLocalNotification((int)seconds, title, message, (int)id);
	}
}
