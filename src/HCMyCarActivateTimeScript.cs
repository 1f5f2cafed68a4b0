/*
 * Tracks MyCar part-attachment times each frame and pushes changes into the web view through
 * JavaScript calls. Update reads the player's activate times and sends the overall total whenever
 * it differs from the last value sent. Only while the tune-up top page is flagged as shown does it
 * also check per-slot times. Slots must first be registered through updatePartsSlot with their
 * display index, and a slot whose time drops to zero has its text removed at that index. The enter
 * and exit events toggle the flag, and exit also empties the slot table, so slots have to be
 * registered again for the next visit.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// MyCarのパーツ取り付け時間表示用ハンドラー
/// <summary>
public class HCMyCarActivateTimeScript : htmlControllerBase
{
    /// <summary>
    /// チューンアップトップ遷移時のイベントID
    /// </summary>
    private const string eventIDEnterTuneUpTop = "OnEnterTuneUpTop";

    /// <summary>
    /// チューンアップトップ退場時のイベントID
    /// </summary>
    private const string eventIDExitTuneUpTop = "OnExitTuneUpTop";

    /// <summary>
    /// Last total sent to the page. Update resets it to 0 when no data is available, so the next
    /// non-zero total is sent again.
    /// </summary>
    int carActivateTime;
    /// <summary>
    /// Set by OnEnterTuneUpTop and cleared by OnExitTuneUpTop; Update checks per-slot times only
    /// while it is true.
    /// </summary>
    bool flagTuneUpTop;
    /// <summary>
    /// Per-slot time and display index, keyed by slot type and created in Start. updatePartsSlot
    /// and OnExitTuneUpTop both rely on Start having run first.
    /// </summary>
    Dictionary<JalvoDex.Protocol.CarSlotType, PartsSlotInfo> partsSlotInfo;
    private struct PartsSlotInfo
    {
        public int activateTime;
        public int dispIndex;
    }

    //
    // 遷移時のイベントハンドラ
    //
    private void OnEnterTuneUpTop(IDictionary<string, object> args)
    {
        GarrirexLog.Log(LogChannel.Garrirex, "BNGHTML5 call event=" + eventIDEnterTuneUpTop);

        OnUIEventHandlerBase(args, false);

        // チューニングアップトップ表示中フラグをセット
        flagTuneUpTop = true;
    }

    //
    // 退場時のイベントハンドラ
    //
    private void OnExitTuneUpTop(IDictionary<string, object> args)
    {
        GarrirexLog.Log(LogChannel.Garrirex, "BNGHTML5 call event=" + eventIDExitTuneUpTop);

        OnUIEventHandlerBase(args, false);

        // チューニングアップトップ表示中フラグをリセット
        flagTuneUpTop = false;

        // リストをクリア
        partsSlotInfo.Clear();
    }

    /// <summary>
    /// パーツ取り付け合計時間を更新する
    /// </summary>
    /// <remarks>
    /// マイページ、部品選択トップ、チューンアップトップ
    /// </remarks>
    private void updateCarActivateTime(int remainTime)
    {
        // The raw value is compared before clamping, so the page is called only when it differs
        // from what was stored; a negative value is sent and stored as 0.
        if(this.carActivateTime != remainTime) {
            if(remainTime < 0) {
                remainTime = 0;
            }
            // 更新
            htmlControllerBase.webController.callJavaScript(
                "PartsAttachmentTime.updatePartsAttachmentTime(" + remainTime.ToString() + ");");
            // 値を保存
            this.carActivateTime = remainTime;
        }
    }

    /// <summary>
    /// パーツスロット情報を更新
    /// </summary>
    public void updatePartsSlot(JalvoDex.Protocol.CarSlotType type, int index, int activateTime)
    {
        var info = new PartsSlotInfo();
        info.dispIndex = index;
        info.activateTime = activateTime;
        // Indexer assignment adds a new slot or overwrites an existing one, so registering the
        // same type twice keeps only the latest index and time.
        this.partsSlotInfo[type] = info;
    }

    /// <summary>
    /// パーツスロット配列情報を更新する
    /// </summary>
    /// <remark>
    /// パーツスロットのリストが更新されたら呼び出す。
    /// removeSlotListPartsAttachingTextで削除を行う
    /// </remark>
    private void innerUpdatePartsSlot(ViewJson.Schema.MyCarPartsActivateTimes.PartsSlot[] partsSlots)
    {
        foreach(var e in partsSlots) {
            int activateTime = e.activateTime;
            if(activateTime < 0) {
                activateTime = 0;
            }
            // A slot type never registered through updatePartsSlot throws KeyNotFoundException and
            // is skipped; any other exception is ignored as well.
            try {
                var info = partsSlotInfo[e.type];
                if(info.activateTime != activateTime) {
                    // Example: stored 120, incoming -3 is clamped to 0, which differs, so the slot
                    // text at dispIndex is removed and 0 is stored. On the next frame 0 equals 0
                    // and nothing is sent.
                    if(activateTime == 0) {
                        // remove slot
                        htmlControllerBase.webController.callJavaScript(
                            "removeSlotListPartsAttachingText("
                            + info.dispIndex.ToString() + ");");
                    }
                    info.activateTime = activateTime;
                    // PartsSlotInfo is a struct, so info is a copy and the change must be written
                    // back to the dictionary to persist.
                    this.partsSlotInfo[e.type] = info;
                }
            }
            catch(KeyNotFoundException) {
            }
            catch(Exception) {
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        var types = (JalvoDex.Protocol.CarSlotType[])Enum.GetValues(typeof(JalvoDex.Protocol.CarSlotType));
        // The capacity is the number of CarSlotType members, enough for one entry per slot type.
        this.partsSlotInfo = new Dictionary<JalvoDex.Protocol.CarSlotType, PartsSlotInfo>(types.Length);
    }

    // Update is called once per frame
    void Update()
    {
        var myCarPartsActivateTimes = ViewJson.Converter.GetMyCarPartsActivateTimes(GARRIREXRacing.instance.playerData);
        if (myCarPartsActivateTimes != null) {
            updateCarActivateTime(myCarPartsActivateTimes.allActivateTime);

            if(flagTuneUpTop) {
                innerUpdatePartsSlot(myCarPartsActivateTimes.partsSlot);
            }
        } else {
            // myCarPartsActivateTimesがnullだった場合
            carActivateTime = 0;
        }
    }

    /// <summary>
    /// イベントの追加
    /// </summary>
    public override void AddEventHandler()
    {
        UIManagerScript ui = UIManagerScript.Instance;
        ui.AddEventHandler(eventIDEnterTuneUpTop, OnEnterTuneUpTop);
        ui.AddEventHandler(eventIDExitTuneUpTop, OnExitTuneUpTop);
    }

    /// <summary>
    /// イベントの破棄
    /// </summary>
    public override void RemoveEventHandler()
    {
        UIManagerScript ui = UIManagerScript.Instance;
        ui.RemoveEventHandler(eventIDEnterTuneUpTop, OnEnterTuneUpTop);
        ui.RemoveEventHandler(eventIDExitTuneUpTop, OnExitTuneUpTop);
    }
}
