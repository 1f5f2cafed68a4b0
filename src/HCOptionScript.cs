/*
 * Serves the option screens of the HTML UI, and AddEventHandler binds each event ID to a handler
 * that either shows a page or applies a setting. Show handlers build a small JSON string from
 * OutGamePlayerPrefs and pass it to webController.NextPage. Set handlers parse the event
 * arguments, write the result to OutGamePlayerPrefs (and, for sound, notifications and resolution
 * ratio, also to the matching service or controller), then rebuild the same JSON so the page
 * reflects the stored state. Handlers using ParseEnum or ParseBool return without calling NextPage
 * when parsing throws, while TryParse handlers apply only the keys that parse. The cloud backup
 * handlers call NextPage from asynchronous service callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using UnityEngine;

/// <summary>
/// オプション表示用ハンドラー
/// <summary>
public class HCOptionScript : htmlControllerBase {

    /// <summary>
    /// 設定画面表示のイベントID
    /// </summary>
    private const string eventIDShow = "OnShowOption";

    /// <summary>
    /// ボリューム設定のイベントID
    /// </summary>
    private const string eventIDShowSound = "OnShowSoundOption";
    /// <summary>
    /// ボリューム設定のイベントID
    /// </summary>
    private const string eventIDSetVolume = "OnSetSoundVolume";

    /// <summary>
    /// 通知設定イベントID
    /// </summary>
    private const string eventIDShowNotification = "OnShowNotificationOption";
    /// <summary>
    /// 通知設定イベントID
    /// </summary>
    private const string eventIDSetNotification = "OnSetNotificationConfig";

    /// <summary>
    /// op-260 SNS設定をリセット(ログアウト)するイベントID
    /// </summary>
    private const string eventIDResetSnsSetting = "OnResetSnsSetting";
    /// <summary>
    /// These are the values accepted for the type argument of OnRestSnsSetting, and each member has
    /// its own logout branch there.
    /// </summary>
    private enum SnsType
    {
        @twitter,
        @facebook,
    }

    /// <summary>
    /// 距離単位の設定イベントID
    /// </summary>
    private const string eventIDShowDistanceUnit = "OnShowDistanceUnit";
    /// <summary>
    /// 距離単位の設定イベントID
    /// </summary>
    private const string eventIDSetDistanceUnit = "OnSetDistanceUnit";

    /// <summary>
    /// アバター読み込みスキップ設定のイベントID
    /// </summary>
    private const string eventIDShowSkipLoadAvatar = "OnShowSkipLoadAvatar";
    /// <summary>
    /// アバター読み込みスキップ設定のイベントID
    /// </summary>
    private const string eventIDSetSkipLoadAvatar = "OnSetSkipLoadAvatar";

    /// <summary>
    /// 部品強化オート選択設定のイベントID
    /// </summary>
    private const string eventIDShowPartsAutoSelect = "OnShowPartsPowerUpAutoSelect";
    /// <summary>
    /// 部品強化オート選択設定のイベントID
    /// </summary>
    private const string eventIDSetPartsAutoSelect = "OnSetPartsPowerUpAutoSelect";

    /// <summary>
    /// 映像クオリティ設定のイベントID
    /// </summary>
    private const string eventIDShowVideoQuality = "OnShowVideoQualitySettings";
    /// <summary>
    /// 映像クオリティ設定のイベントID
    /// </summary>
    private const string eventIDSetVideoQuality = "OnSetVideoQualitySettings";

    /// <summary>
    /// Event IDs for the cloud backup page, bound to OnShowTransferCloudBackup and
    /// OnSetTransferCloudBackup.
    /// </summary>
    private const string eventIDShowTransferCloudBackup = "OnShowTransferCloudBackup";
    private const string eventIDSetTransferCloudBackup = "OnSetTransferCloudBackup";

    /// <summary>
    /// サウンド種別
    /// </summary>
    private enum SoundType
    {
        SE,
        BGM
    };

    /// <summary>
    /// 通知種別
    /// </summary>
    private enum NotificationType
    {
        /// <summary>
        /// Each member maps to its own OutGamePlayerPrefs flag in setNotificationConfig and to a
        /// key in makeNotificationPageJson. ANNOUNCE refreshes push notifications, while the other
        /// members refresh local ones.
        /// </summary>
        GASOLINE,
        LOGIN,
        ANNOUNCE,
		BOSS,
		BOSS2,
    };

    /// <summary>
    /// 設定画面表示
    /// </summary>
    private void OnShowPage(IDictionary<string, object> args)
    {
        GarrirexLog.Log(LogChannel.Garrirex, "BNGHTML5 call event=" + eventIDShow);

        // This handler and the sound and notification show handlers pass true here; every other
        // handler in this class passes false.
        OnUIEventHandlerBase(args, true);

        // HTML表示更新
        htmlControllerBase.webController.NextPage(null);
    }

    /// <summary>
    /// サウンド設定表示
    /// </summary>
    private void OnShowSoundPage(IDictionary<string, object> args)
    {
        GarrirexLog.Log(LogChannel.Garrirex, "BNGHTML5 call event=" + eventIDShowSound);

        OnUIEventHandlerBase(args, true);

        // HTML表示更新
        string dispJson = makeSoundPageJson();
        htmlControllerBase.webController.NextPage(dispJson);
    }

    /// <summary>
    /// サウンド設定
    /// </summary>
    private void OnSetSoundVolume(IDictionary<string, object> args)
    {
        GarrirexLog.Log(LogChannel.Garrirex, "BNGHTML5 call event=" + eventIDSetVolume);

        OnUIEventHandlerBase(args, false);

        // 引数を取得
        SoundType type;
        int volume;
        // Each failure kind gets its own WebViewErrorCode. Any exception from the two parses ends
        // the handler before the volume changes or the page is redrawn.
        try {
            var error = new ParseEnumErrorCodes();
            error.KeyNotFound = WebViewErrorCode.OptionSetVolumeTypeNotFound;
            error.InvalidCast = WebViewErrorCode.OptionSetVolumeTypeInvalidCast;
            error.Argument = WebViewErrorCode.OptionSetVolumeTypeArgument;
            type = ParseEnum<SoundType>(args, "type", error);
            var error2 = new ParseIntErrorCodes();
            error2.KeyNotFound = WebViewErrorCode.OptionSetVolumeVolumeNotFound;
            error2.InvalidCast = WebViewErrorCode.OptionSetVolumeVolumeInvalidCast;
            error2.Overflow = WebViewErrorCode.OptionSetVolumeVolumeOverflow;
            // volume is not range-checked at this point; setSoundVolume clamps it to 0 to 100.
            volume = ParseInt(args, "volume", error2);
        }
        catch(Exception) {
            return;
        }

        // セットアップ
        setSoundVolume(type, volume);

        // HTML表示更新
        string dispJson = makeSoundPageJson();
        // The page is rebuilt after the change, so it shows the stored, clamped volume rather than
        // the raw input.
        htmlControllerBase.webController.NextPage(dispJson);
    }

    /// <summary>
    /// 通知設定表示
    /// </summary>
    private void OnShowNotificationPage(IDictionary<string, object> args)
    {
        GarrirexLog.Log(LogChannel.Garrirex, "BNGHTML5 call event=" + eventIDShowNotification);

        OnUIEventHandlerBase(args, true);

        // HTML表示更新
        string dispJson = makeNotificationPageJson();
        htmlControllerBase.webController.NextPage(dispJson);
    }
	
    /// <summary>
    /// 通知設定
    /// </summary>
    private void OnSetNotificationConfig(IDictionary<string, object> args)
    {
        GarrirexLog.Log(LogChannel.Garrirex, "BNGHTML5 call event=" + eventIDSetNotification);

        OnUIEventHandlerBase(args, false);

        // 引数を取得
        NotificationType type;
        bool config;
        // A missing or invalid type or notification value ends the handler with no setting saved
        // and no redraw.
        try {
            var error = new ParseEnumErrorCodes();
            error.KeyNotFound = WebViewErrorCode.OptionSetNotificationTypeNotFound;
            error.InvalidCast = WebViewErrorCode.OptionSetNotificationTypeInvalidCast;
            error.Argument = WebViewErrorCode.OptionSetNotificationTypeArgument;
            type = ParseEnum<NotificationType>(args, "type", error);
            var error2 = new ParseBoolErrorCodes();
            error2.KeyNotFound = WebViewErrorCode.OptionSetNotificationNotificationNotFound;
            error2.InvalidCast = WebViewErrorCode.OptionSetNotificationNotificationInvalidCast;
            config = ParseBool(args, "notification", error2);
        }
        catch(Exception) {
            return;
        }

        // 設定・プリフに保存
        setNotificationConfig(type, config);
        // ローカル通知を設定
		switch (type) {
		// The setting is saved first, then the matching notification set is refreshed. The four
		// local kinds share RefleshLocalNotification, and ANNOUNCE, stored as notificationPush,
		// goes to RefleshPusuNotification.
		case NotificationType.GASOLINE:
		case NotificationType.LOGIN:
		case NotificationType.BOSS:
		case NotificationType.BOSS2:
			GARRIREXRacing.service.notificationService.RefleshLocalNotification();
			break;
		case NotificationType.ANNOUNCE:
			GARRIREXRacing.service.notificationService.RefleshPusuNotification();
			break;
		}

        // HTML表示更新
        string dispJson = makeNotificationPageJson();
        htmlControllerBase.webController.NextPage(dispJson);
    }

    /// <summary>
    /// op-260 SNSログアウト
    /// </summary>
    private void OnRestSnsSetting(IDictionary<string, object> args)
    {
        GarrirexLog.Log(LogChannel.Garrirex, "BNGHTML5 call event=" + eventIDResetSnsSetting);

        OnUIEventHandlerBase(args, false);

        // 引数を取得
        SnsType sns;
        // An unparsable type returns before any logout and without redrawing the page.
        try {
            var error = new ParseEnumErrorCodes();
            error.KeyNotFound = WebViewErrorCode.OptionSnsRestTypeNotFound;
            error.InvalidCast = WebViewErrorCode.OptionSnsRestTypeInvalidCast;
            error.Argument = WebViewErrorCode.OptionSnsRestTypeArgument;
            sns = ParseEnum<SnsType>(args, "type", error);
        }
        catch(Exception) {
            return;
        }
        // SNSのログアウト処理
        switch(sns) {

        case SnsType.twitter:       // Twitterログアウト
            GARRIREXRacing.service.contributionService.LogoutTwitter();
            break;

        case SnsType.facebook:      // Facebookログアウト
            GARRIREXRacing.service.contributionService.LogoutFacebook();
            break;
        }

        // HTML表示更新
        htmlControllerBase.webController.NextPage(null);
    }

    /// <summary>
    /// 距離単位設定イベントハンドリング
    /// </summary>
    private void OnShowDistanceUnit(IDictionary<string, object> args)
    {
        GarrirexLog.Log(LogChannel.Garrirex, "BNGHTML5 call event=" + eventIDShowDistanceUnit);

        OnUIEventHandlerBase(args, false);

        // HTML表示更新
        var dispJson = makeDistancePageJson();
        htmlControllerBase.webController.NextPage(dispJson);
    }

    private void OnSetDistanceUnit(IDictionary<string, object> args)
    {
        GarrirexLog.Log(LogChannel.Garrirex, "BNGHTML5 call event=" + eventIDSetDistanceUnit);

        OnUIEventHandlerBase(args, false);

        // 引数を取得
        RaceUIScript.DistanceUnit unit;
        try
        {
            var error = new ParseEnumErrorCodes();
            error.KeyNotFound = WebViewErrorCode.OptionSetDistanceUnitUnitNotFount;
            error.InvalidCast = WebViewErrorCode.OptionSetDistanceUnitUnitInvalidCast;
            error.Argument = WebViewErrorCode.OptionSetDistanceUnitUnitArgument;
            // The unit argument must parse as a RaceUIScript.DistanceUnit member. On failure the
            // stored unit stays unchanged and no page is sent.
            unit = ParseEnum<RaceUIScript.DistanceUnit>(args, "unit", error);
        }
        catch (Exception)
        {
            return;
        }

        // 設定・プリフに保存
        OutGamePlayerPrefs.distanceUnit = unit;

        // HTML表示更新
        var dispJson = makeDistancePageJson();
        htmlControllerBase.webController.NextPage(dispJson);
    }

    /// <summary>
    /// アバター読み込みスキップ設定表示
    /// </summary>
    private void OnShowSkipLoadAvatar(IDictionary<string, object> args)
    {
        GarrirexLog.Log(LogChannel.Garrirex, "BNGHTML5 call event=" + eventIDShowSkipLoadAvatar);

        OnUIEventHandlerBase(args, false);

        // HTML表示更新
        var dispJson = makeSkipLoadAvatarPageJson();
        htmlControllerBase.webController.NextPage(dispJson);
    }

    /// <summary>
    /// アバター読み込みスキップ設定イベントハンドリング
    /// </summary>
    private void OnSetSkipLoadAvatar(IDictionary<string, object> args)
    {
        GarrirexLog.Log(LogChannel.Garrirex, "BNGHTML5 call event=" + eventIDSetSkipLoadAvatar);

        OnUIEventHandlerBase(args, false);

        // 引数を取得
        bool skip;

        try
        {
            var error = new ParseBoolErrorCodes();
            error.KeyNotFound = WebViewErrorCode.OptionSetSkipLoadAvatarSkipNotFount;
            error.InvalidCast = WebViewErrorCode.OptionSetSkipLoadAvatarSkipInvalidCast;
            // A missing or mistyped skip value returns early, leaving skipLoadAvatar as it was and
            // sending no page.
            skip = ParseBool(args, "skip", error);
        }
        catch (Exception)
        {
            return;
        }

        // 設定・プリフに保存
        OutGamePlayerPrefs.skipLoadAvatar = skip;

        // HTML表示更新
        var dispJson = makeSkipLoadAvatarPageJson();
        htmlControllerBase.webController.NextPage(dispJson);
    }

    /// <summary>
    /// 部品強化オート選択設定表示
    /// </summary>
    private void OnShowPartsAutoSelect(IDictionary<string, object> args)
    {
        GarrirexLog.Log(LogChannel.Garrirex, "BNGHTML5 call event=" + eventIDShowPartsAutoSelect);

        OnUIEventHandlerBase(args, false);

        // HTML表示更新
        var dispJson = makePartsAutoSelectPageJson();
        htmlControllerBase.webController.NextPage(dispJson);
    }

    /// <summary>
    /// 部品強化オート選択設定イベントハンドリング
    /// </summary>
    private void OnSetPartsAutoSelect(IDictionary<string, object> args)
    {
        GarrirexLog.Log(LogChannel.Garrirex, "BNGHTML5 call event=" + eventIDSetPartsAutoSelect);

        OnUIEventHandlerBase(args, false);

        // 引数を取得
        bool option;

        // Each key is read separately, so a request may carry one or both. A key that TryParseBool
        // rejects leaves that preference as it was. The third argument is false for auto_select
        // and true for under_base_size.
        if (TryParseBool(args, "auto_select", false, out option)) {
            // 設定・プリフに保存
            OutGamePlayerPrefs.partsPowerUpAutoSelect = option;
        }
        if (TryParseBool(args, "under_base_size", true, out option)) {
            // 設定・プリフに保存
            OutGamePlayerPrefs.partsPowerUpAutoSelectSize = option;
        }

        // HTML表示更新
        var dispJson = makePartsAutoSelectPageJson();
        htmlControllerBase.webController.NextPage(dispJson);
    }

    /// <summary>
    /// 映像クオリティ設定表示
    /// </summary>
    private void OnShowVideoQuality(IDictionary<string, object> args)
    {
        GarrirexLog.Log(LogChannel.Garrirex, "BNGHTML5 call event=" + eventIDShowVideoQuality);

        OnUIEventHandlerBase(args, false);

        // HTML表示更新
        var dispJson = makeVideoQualityPageJson();
        htmlControllerBase.webController.NextPage(dispJson);
    }
    /// <summary>
    /// 映像クオリティ設定
    /// </summary>
    private void OnSetVideoQuality(IDictionary<string, object> args)
    {
        GarrirexLog.Log(LogChannel.Garrirex, "BNGHTML5 call event=" + eventIDSetVideoQuality);

        OnUIEventHandlerBase(args, false);

        // 引数を取得
        bool option;

        // The same per-key pattern covers every video setting, and each stored value changes only
        // when its own key parses.
        if (TryParseBool(args, "headlight", false, out option)) {
            OutGamePlayerPrefs.headLight = option;
        }
        if (TryParseBool(args, "tail_blur", false, out option)) {
            OutGamePlayerPrefs.tailLampBlur = option;
        }
        if (TryParseBool(args, "share", true, out option)) {
            OutGamePlayerPrefs.shareGamePlay = option;
        }
        if (TryParseBool(args, "race_start_video_quality_confirm", false, out option))
        {
            OutGamePlayerPrefs.raceStartVideoQualityConfirm = option;
        }
        int value;
        // resolution is stored as given, with no range check here.
        if (TryParseInt(args, "resolution", 0, out value)) {
            OutGamePlayerPrefs.resolution = value;
        }
        float f;
        string str;
        // Both steps must succeed: the string must be present and must parse as a float under the
        // invariant culture, so "0.75" reads as 0.75 whatever decimal separator the device locale
        // uses. A string such as "abc" leaves the ratio unchanged. On success, the stored ratio is
        // then copied into the resolution service.
        if(TryParseString(args, "resolution_ratio", "1.0", out str) && (float.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out f))) {
            OutGamePlayerPrefs.resolutionRatio = f;
            GARRIREXRacing.service.resolutionService.ratio = OutGamePlayerPrefs.resolutionRatio;
        }

        // HTML表示更新
        var dispJson = makeVideoQualityPageJson();
        htmlControllerBase.webController.NextPage(dispJson);
    }

    private void OnShowTransferCloudBackup(IDictionary<string, object> args)
    {
        GarrirexLog.Log(LogChannel.Garrirex, "BNGHTML5 call event=" + eventIDShowTransferCloudBackup);

        OnUIEventHandlerBase(args, false);

        // The page is sent from inside the CheckUploaded callback, so nothing is shown until the
        // service answers.
        GARRIREXRacing.service.cloudBackupService.CheckUploaded(new CloudBackupService.Protocol.CheckUploaded.Request(), 
            (CloudBackupService.Protocol.CheckUploaded.Response result, AsyncRequestError err) => {
            int status = 0;
            int errCode = (int)err;
            // status is 2 on success, 0 when the check fails with the not-authenticated error, and
            // 1 for any other error. status_code carries the error value cast to int.
            if (err == AsyncRequestError.None) {
                status = 2;
            }
            else if (err == AsyncRequestError.CloudBackupServiceCheckUploadedNotAuthenticate) {
                status = 0;
            }
            else {
                status = 1;
            }
            // The JSON holds enable written by ToJsonString and status and status_code as bare
            // integers, with no spaces between tokens.
            var json = new StringBuilder(256);
            json.Append("{");
            json.Append("\"enable\":").Append(OutGamePlayerPrefs.cloudBackup.ToJsonString());
            json.Append(",");
            json.Append("\"status\":").Append(status);
            json.Append(",");
            json.Append("\"status_code\":").Append(errCode);
            json.Append("}");
            htmlControllerBase.webController.NextPage(json.ToString());
        });
    }

    private void OnSetTransferCloudBackup(IDictionary<string, object> args)
    {
        GarrirexLog.Log(LogChannel.Garrirex, "BNGHTML5 call event=" + eventIDSetTransferCloudBackup);

        OnUIEventHandlerBase(args, false);

        bool enable;
        // If enable is missing or unparsable, the stored flag stays as it was, and the branch
        // below still runs on that stored value.
        if (TryParseBool(args, "enable",  false, out enable)) {
            OutGamePlayerPrefs.cloudBackup = enable;
        }

        if (OutGamePlayerPrefs.cloudBackup) {
            // When enabled, the handler authenticates, then uploads with isOverride set, and sends
            // the page only from the upload callback. The upload is requested whatever authErr
            // holds, and the page is sent whatever the upload result.
            GARRIREXRacing.service.cloudBackupService.Authenticate(new CloudBackupService.Protocol.Authenticate.Request(),
                (CloudBackupService.Protocol.Authenticate.Response authResult, AsyncRequestError authErr) => {
                    var req = new CloudBackupService.Protocol.Upload.Request();
                    req.isOverride = true;
                    GARRIREXRacing.service.cloudBackupService.Upload(req,
                        (CloudBackupService.Protocol.Upload.Response uploadResult, AsyncRequestError uppadErr) => {
                        htmlControllerBase.webController.NextPage(null);
                    });
                });
        }
        else {
            // When disabled, Delete is requested without a callback and the page is sent
            // immediately, without waiting for the delete.
            GARRIREXRacing.service.cloudBackupService.Delete(new CloudBackupService.Protocol.Delete.Request());
            htmlControllerBase.webController.NextPage(null);
        }
    }

    /// <summary>
    /// サウンド設定をする
    /// </summary>
    private void setSoundVolume(SoundType type, int volume)
    {
        // 安全のため範囲を制限する
        volume = Mathf.Clamp(volume, 0, 100);

        // Example: a volume of 150 becomes 100 and -5 becomes 0. The clamped value is both saved
        // and applied to the web controller's SE or BGM volume.
        switch (type)
        {
            case SoundType.SE:
                OutGamePlayerPrefs.soundVolumeSE = volume;
                htmlControllerBase.webController.SetupVolumeSE(volume);
                break;

            case SoundType.BGM:
                OutGamePlayerPrefs.soundVolumeBGM = volume;
                htmlControllerBase.webController.SetupVolumeBGM(volume);
                break;
        }
    }

    /// <summary>
    /// サウンド設定ページのJsonを作る
    /// </summary>
    private string makeSoundPageJson()
    {
        // Builds the sound page from the stored volumes, for example
        // {"volume_bgm":80,"volume_se":100}.
        var buf = new StringBuilder(256);

        buf.Append("{");

        // ボリューム BGM
        buf.Append("\"volume_bgm\":").Append(OutGamePlayerPrefs.soundVolumeBGM);
        buf.Append(",");

        // ボリューム SE
        buf.Append("\"volume_se\":").Append(OutGamePlayerPrefs.soundVolumeSE);

        buf.Append("}");

        return buf.ToString();
    }

    /// <summary>
    /// 通知設定をする
    /// </summary>
    private void setNotificationConfig(NotificationType type, bool config)
    {
        // A value outside the five members matches no case and changes nothing.
        switch (type)
        {
            case NotificationType.GASOLINE:
                OutGamePlayerPrefs.notificationGasoline = config;
                break;

            case NotificationType.LOGIN:
                OutGamePlayerPrefs.notificationLogin = config;
                break;

            case NotificationType.ANNOUNCE:
                OutGamePlayerPrefs.notificationPush = config;
                break;

			case NotificationType.BOSS:
				OutGamePlayerPrefs.notificationBossBattle = config;
				break;

			case NotificationType.BOSS2:
				OutGamePlayerPrefs.notificationBossBattle2 = config;
				break;
        }
    }

    /// <summary>
    /// 通知設定ページのJsonを作る
    /// </summary>
    private string makeNotificationPageJson()
    {
        // Keys follow the NotificationType order, with a comma after each key except the last,
        // notification_boss2. ANNOUNCE appears as notification_announce.
        var buf = new StringBuilder(512);

        buf.Append("{");

        buf.Append("\"notification_gasoline\":").Append(OutGamePlayerPrefs.notificationGasoline.ToJsonString());
        buf.Append(",");

        buf.Append("\"notification_login\":").Append(OutGamePlayerPrefs.notificationLogin.ToJsonString());
        buf.Append(",");

        buf.Append("\"notification_announce\":").Append(OutGamePlayerPrefs.notificationPush.ToJsonString());
        buf.Append(",");

		buf.Append("\"notification_boss\":").Append(OutGamePlayerPrefs.notificationBossBattle.ToJsonString());
		buf.Append(",");
		
		buf.Append("\"notification_boss2\":").Append(OutGamePlayerPrefs.notificationBossBattle2.ToJsonString());
        
		buf.Append("}");

        return buf.ToString();
    }

    /// <summary>
    /// 距離単位設定ページのJsonを作る
    /// </summary>
    private string makeDistancePageJson()
    {
        var buf = new StringBuilder(128);

        buf.Append("{");

        // The unit is written as its enum member name inside quotes, unlike the other settings,
        // which are bare JSON values.
        buf.Append("\"unit\":\"").Append(OutGamePlayerPrefs.distanceUnit.ToString()).Append("\"");

        buf.Append("}");

        return buf.ToString();
    }

    /// <summary>
    /// アバター読み込みスキップ設定ページのJsonを作る
    /// </summary>
    private string makeSkipLoadAvatarPageJson()
    {
        var buf = new StringBuilder(128);

        buf.Append("{");

        buf.Append("\"skip\":").Append(OutGamePlayerPrefs.skipLoadAvatar.ToJsonString());

        buf.Append("}");

        return buf.ToString();
    }

    /// <summary>
    /// 映像クオリティ設定のJsonを作る
    /// </summary>
    private string makeVideoQualityPageJson()
    {
        var buf = new StringBuilder(128);

        buf.Append("{");

        // These keys are the same names that OnSetVideoQuality reads from its arguments.
        buf.Append("\"headlight\":").Append(OutGamePlayerPrefs.headLight.ToJsonString()).Append(",");
        buf.Append("\"tail_blur\":").Append(OutGamePlayerPrefs.tailLampBlur.ToJsonString()).Append(",");
        buf.Append("\"share\":").Append(OutGamePlayerPrefs.shareGamePlay.ToJsonString()).Append(",");
        buf.Append("\"race_start_video_quality_confirm\":").Append(OutGamePlayerPrefs.raceStartVideoQualityConfirm.ToJsonString()).Append(",");
        buf.Append("\"resolution\":").Append(OutGamePlayerPrefs.resolution.ToString()).Append(",");
        // The ratio is formatted with the invariant culture, matching how OnSetVideoQuality parses
        // it, so the decimal separator is a dot.
        buf.Append("\"resolution_ratio\":").Append(OutGamePlayerPrefs.resolutionRatio.ToString(CultureInfo.InvariantCulture));

        buf.Append("}");

        return buf.ToString();
    }
    
    /// <summary>
    /// 部品強化オート選択設定ページのJsonを作る
    /// </summary>
    private string makePartsAutoSelectPageJson()
    {
        var buf = new StringBuilder(128);

        buf.Append("{");
        
        // These keys match the argument names that OnSetPartsAutoSelect reads.
        buf.Append("\"auto_select\":").Append(OutGamePlayerPrefs.partsPowerUpAutoSelect.ToJsonString()).Append(",");
        buf.Append("\"under_base_size\":").Append(OutGamePlayerPrefs.partsPowerUpAutoSelectSize.ToJsonString());

        buf.Append("}");

        return buf.ToString();
    }

    /// <summary>
    /// Unity calls this each time the component is enabled. The option pages hide the car garage,
    /// unlike HCMyPageScript, which shows it, and both play the main menu BGM.
    /// </summary>
    void OnEnable()
    {
        GarrirexLog.Log(LogChannel.Garrirex, "OnEnable");

        htmlControllerBase.webController.displayCarGarage(false);
        htmlControllerBase.webController.PlayBGM(WebController.BGM.MenuMain);
    }

    /// <summary>
    /// イベントの追加
    /// </summary>
    public override void AddEventHandler()
    {
        // Every handler bound here is unbound in RemoveEventHandler with the same ID and method,
        // so the two lists must change together.
        UIManagerScript ui = UIManagerScript.Instance;
        ui.AddEventHandler(eventIDShow, OnShowPage);
        ui.AddEventHandler(eventIDShowSound, OnShowSoundPage);
        ui.AddEventHandler(eventIDSetVolume, OnSetSoundVolume);
        ui.AddEventHandler(eventIDShowNotification, OnShowNotificationPage);
        ui.AddEventHandler(eventIDSetNotification, OnSetNotificationConfig);
        ui.AddEventHandler(eventIDResetSnsSetting, OnRestSnsSetting);
        ui.AddEventHandler(eventIDShowDistanceUnit, OnShowDistanceUnit);
        ui.AddEventHandler(eventIDSetDistanceUnit, OnSetDistanceUnit);
        ui.AddEventHandler(eventIDShowSkipLoadAvatar, OnShowSkipLoadAvatar);
        ui.AddEventHandler(eventIDSetSkipLoadAvatar, OnSetSkipLoadAvatar);
        ui.AddEventHandler(eventIDShowPartsAutoSelect, OnShowPartsAutoSelect);
        ui.AddEventHandler(eventIDSetPartsAutoSelect, OnSetPartsAutoSelect);
        ui.AddEventHandler(eventIDShowVideoQuality, OnShowVideoQuality);
        ui.AddEventHandler(eventIDSetVideoQuality, OnSetVideoQuality);
        ui.AddEventHandler(eventIDShowTransferCloudBackup, OnShowTransferCloudBackup);
        ui.AddEventHandler(eventIDSetTransferCloudBackup, OnSetTransferCloudBackup);
    }

    /// <summary>
    /// イベントの破棄
    /// </summary>
    public override void RemoveEventHandler()
    {
        UIManagerScript ui = UIManagerScript.Instance;
        ui.RemoveEventHandler(eventIDShow, OnShowPage);
        ui.RemoveEventHandler(eventIDShowSound, OnShowSoundPage);
        ui.RemoveEventHandler(eventIDSetVolume, OnSetSoundVolume);
        ui.RemoveEventHandler(eventIDShowNotification, OnShowNotificationPage);
        ui.RemoveEventHandler(eventIDSetNotification, OnSetNotificationConfig);
        ui.RemoveEventHandler(eventIDResetSnsSetting, OnRestSnsSetting);
        ui.RemoveEventHandler(eventIDShowDistanceUnit, OnShowDistanceUnit);
        ui.RemoveEventHandler(eventIDSetDistanceUnit, OnSetDistanceUnit);
        ui.RemoveEventHandler(eventIDShowSkipLoadAvatar, OnShowSkipLoadAvatar);
        ui.RemoveEventHandler(eventIDSetSkipLoadAvatar, OnSetSkipLoadAvatar);
        ui.RemoveEventHandler(eventIDShowPartsAutoSelect, OnShowPartsAutoSelect);
        ui.RemoveEventHandler(eventIDSetPartsAutoSelect, OnSetPartsAutoSelect);
        ui.RemoveEventHandler(eventIDShowVideoQuality, OnShowVideoQuality);
        ui.RemoveEventHandler(eventIDSetVideoQuality, OnSetVideoQuality);
        ui.RemoveEventHandler(eventIDShowTransferCloudBackup, OnShowTransferCloudBackup);
        ui.RemoveEventHandler(eventIDSetTransferCloudBackup, OnSetTransferCloudBackup);
    }
}
