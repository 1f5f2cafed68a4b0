/*
 * Contract for scheduling local notifications and registering push notifications. The setters
 * store titles and messages for later scheduling, and lastGotLoginBonusDate is write-only.
 */
using System;

// 通知 (ローカル通知とプッシュ通知) のサービス
public interface INotificationService
{
	void SetMaxGasolineNotificationMessage(string title, string message);
	void SetNextLoginBonusNotificationMessage(string title, string message);
	void SetNotLoginNotificationMessage(string title, string message);
	void Init();
	void InitialConfirm(Action callback = null);
	void SetEventEnemyLeaveTime(string leaveTime, string closedTime, int offsetSeconds1, string message1, int offsetSeconds2, string message2);
	DateTime lastGotLoginBonusDate { set; }
	void RefleshLocalNotification();
	void RefleshPusuNotification();
}
