/*
 * Receives an event enemy's leave and end times from JavaScript and passes them to the
 * notification service, together with up to two messages and their offset seconds. When enabled,
 * it hides the car garage and plays the battle BGM.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class HCBattlePageScript : htmlControllerBase
{
    // Call from Javascript
    private const string eventIDReceiveEventEnemyLeaveTime = "OnReceiveEventEnemyLeaveTime";

    /*************************
     * Call from Javascript 処理
     *************************/
    // 敵撤退時刻の取得
    private void OnReceiveEventEnemyLeaveTime(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args, false);

        string leaveTimeString, closedTimeString, message1, message2;
        int messageOffsetSeconds1, messageOffsetSeconds2;
        try
        {
            // A missing or unparsable message or message2 becomes null.
            if (!TryParseString(args, "message", null, out message1))
                message1 = null;
            if (!TryParseString(args, "message2", null, out message2))
                message2 = null;
            
            // If leave_time, end_time or either offset fails to parse, only message1 is cleared;
            // the other values are passed on as TryParse left them.
            if (!TryParseString(args, "leave_time", null, out leaveTimeString))
                message1 = null;
            if (!TryParseString(args, "end_time", null, out closedTimeString))
                message1 = null;
            if (!TryParseInt(args, "offset_seconds", 0, out messageOffsetSeconds1))
                message1 = null;
            if (!TryParseInt(args, "offset_seconds2", 0, out messageOffsetSeconds2))
                message1 = null;
        }
        catch (Exception)
        {
            // If parsing throws, the notification service is not updated.
            return;
        }

        GARRIREXRacing.service.notificationService.SetEventEnemyLeaveTime(
            leaveTimeString, closedTimeString, messageOffsetSeconds1, message1, messageOffsetSeconds2, message2);
    }


    /**************
     * イベント処理
     **************/
    private void OnEnable()
    {
        webController.displayCarGarage(false);
        webController.PlayBGM( WebController.BGM.MenuBattle );
    }

    public override void AddEventHandler()
    {
        UIManagerScript ui = UIManagerScript.Instance;
        ui.AddEventHandler(eventIDReceiveEventEnemyLeaveTime, OnReceiveEventEnemyLeaveTime);
    }

    public override void RemoveEventHandler()
    {
        UIManagerScript ui = UIManagerScript.Instance;
        ui.RemoveEventHandler(eventIDReceiveEventEnemyLeaveTime, OnReceiveEventEnemyLeaveTime);
    }
}
