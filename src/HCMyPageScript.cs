using UnityEngine;
#if !UNITY_WEBPLAYER || UNITY_EDITOR
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// マイページ(車関連ページ)表示用ハンドラー
/// <summary>
public class HCMyPageScript : htmlControllerBase
{
    /// <summary>
    /// ログインボーナス受け取り時のイベントID
    /// </summary>
    private const string eventIDRecieveLoginBonus = "OnRecieveLoginBonus";

    /// <summary>
    /// Tapjoy広告表示用イベントID
    /// </summary>
    private const string eventIDShowTapjoyAnnouncement = "OnShowMypageTapjoyAnnouncement";

    /// <summary>
    /// ログインボーナス領収時のイベントハンドラ
    /// </summary>
    private void OnRecieveLoginBonus(IDictionary<string, object> args)
    {
        GarrirexLog.Log(LogChannel.Garrirex, "BNGHTML5 call event=" + eventIDRecieveLoginBonus);

        OnUIEventHandlerBase(args, false);

        // webviewはログインボーナス受け取り済み
        GARRIREXRacing.service.notificationService.lastGotLoginBonusDate = DateTime.UtcNow;
    }

    /// <summary>
    /// Tapjoy広告表示
    /// </summary>
    private void OnShowTapjoyAnnouncement(IDictionary<string, object> args)
    {
        GarrirexLog.Log(LogChannel.Garrirex, "BNGHTML5 call event=" + eventIDShowTapjoyAnnouncement);

        OnUIEventHandlerBase(args, false);

        GARRIREXRacing.service.tapjoyService.ShowAnnouncement(TapjoyService.AnnouncementID.MYPAGE);
    }

    void OnEnable()
    {
        GarrirexLog.Log(LogChannel.Garrirex, "OnEnable");

        htmlControllerBase.webController.displayCarGarage(true);
        htmlControllerBase.webController.PlayBGM(WebController.BGM.MenuMain);
    }

    /// <summary>
    /// イベントの追加
    /// </summary>
    public override void AddEventHandler()
    {
        UIManagerScript ui = UIManagerScript.Instance;
        ui.AddEventHandler(eventIDRecieveLoginBonus, OnRecieveLoginBonus);
        ui.AddEventHandler(eventIDShowTapjoyAnnouncement, OnShowTapjoyAnnouncement);
    }

    /// <summary>
    /// イベントの破棄
    /// </summary>
    public override void RemoveEventHandler()
    {
        UIManagerScript ui = UIManagerScript.Instance;
        ui.RemoveEventHandler(eventIDRecieveLoginBonus, OnRecieveLoginBonus);
        ui.RemoveEventHandler(eventIDShowTapjoyAnnouncement, OnShowTapjoyAnnouncement);
    }
}
#endif
