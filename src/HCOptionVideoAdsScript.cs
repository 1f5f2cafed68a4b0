/*
 * Shows and sets the battle video-ad option in the HTML UI, reading and writing
 * OutGamePlayerPrefs.showBattleAds. Both handlers answer with the same one-key JSON page built
 * from the stored flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using JalvoDex.Protocol;

/// <summary>
/// Video広告設定表示用ハンドラー
/// <summary>
public class HCOptionVideoAdsScript : htmlControllerBase
{
    /// <summary>
    /// ダイアログ表示状態の表示イベントID
    /// </summary>
    private const string eventIDShowVideoAds = "OnShowVideoAdsOption";

    /// <summary>
    /// ダイアログ表示状態の設定イベントID
    /// </summary>
    private const string eventIDSetVideoAds = "OnSetVideoAdsOption";

    /// <summary>
    /// ダイアログ表示状態表示用イベントハンドラ
    /// </summary>
    private void OnShowVideoAds(IDictionary<string, object> args)
    {
        GarrirexLog.Log(LogChannel.Garrirex, "BNGHTML5 call event=" + eventIDShowVideoAds);

        // This handler only redraws from the stored preference and takes no setting from its
        // arguments.
        OnUIEventHandlerBase(args, false);

        // HTML表示更新
        var dispJson = makeAdsDialogPageJson();
        htmlControllerBase.webController.NextPage(dispJson);
    }

    /// <summary>
    /// ダイアログ表示状態設定用イベントハンドラ
    /// </summary>
    private void OnSetVideoAds(IDictionary<string, object> args)
    {
        GarrirexLog.Log(LogChannel.Garrirex, "BNGHTML5 call event=" + eventIDSetVideoAds);

        OnUIEventHandlerBase(args, false);

        // 引数を取得
        bool option;

        // Only a battle value that TryParseBool accepts overwrites the stored flag; otherwise the
        // page is redrawn with the setting unchanged.
        if (TryParseBool(args, "battle", false, out option)) {
            OutGamePlayerPrefs.showBattleAds = option;
        }

        // HTML表示更新
        var dispJson = makeAdsDialogPageJson();
        htmlControllerBase.webController.NextPage(dispJson);
    }

    /// <summary>
    /// ダイアログ表示状態ページのJsonを作る
    /// </summary>
    private string makeAdsDialogPageJson()
    {
        var buf = new StringBuilder(128);

        buf.Append("{");

        // Produces {"battle":…} with the flag written by ToJsonString, using the same key that
        // OnSetVideoAds reads.
        buf.Append("\"battle\":").Append(OutGamePlayerPrefs.showBattleAds.ToJsonString());

        buf.Append("}");

        return buf.ToString();
    }

    /// <summary>
    /// イベントの追加
    /// </summary>
    public override void AddEventHandler()
    {
        // Each ID added here is removed in RemoveEventHandler with the same method, so changing
        // one list without the other leaves a handler bound.
        UIManagerScript ui = UIManagerScript.Instance;
        ui.AddEventHandler(eventIDShowVideoAds, OnShowVideoAds);
        ui.AddEventHandler(eventIDSetVideoAds, OnSetVideoAds);
    }

    /// <summary>
    /// イベントの破棄
    /// </summary>
    public override void RemoveEventHandler()
    {
        UIManagerScript ui = UIManagerScript.Instance;
        ui.RemoveEventHandler(eventIDShowVideoAds, OnShowVideoAds);
        ui.RemoveEventHandler(eventIDSetVideoAds, OnSetVideoAds);
    }
}
