/*
 * Drives the main page. On enable it briefly activates each child so the children initialise, then
 * requests the player's base data and, when logged in, the garage car list. isGetBase becomes true
 * once that chain finishes. The page's start event sets isStartPage and waits for isGetBase before
 * sending the profile header and starting login-dependent services. A failed request waits for
 * isStartPage before its error is handled, so the two flags let the network chain and the page
 * wait for each other. Other events answer page queries, copy text, toggle JavaScript updates on
 * old Android and record the transfer dialog state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using JalvoDex.Protocol;
using AchievementService.Protocol;

public class HCMainPageScript : htmlControllerBase
{
    /// <summary>
    /// OnGetPageName sends the int value of this enum: MyPage is 0 and Battle is 1.
    /// </summary>
    public enum StartPage
    {
        MyPage,
        Battle,
    }

    public void SetStartPage(StartPage page)
    {
        startPage = page;
    }

    private void StartCheckPendingTransaction()
    {
        GARRIREXRacing.service.pendingTransactionProcess.CheckStart();
    }

    #region private members
    /// <summary>
    /// These strings must match the event names the page sends.
    /// </summary>
    private const string eventIDStartMainPage = "OnStartMainPage";
    private const string eventIDGetPageName = "OnGetPageName";
    private const string evnetIDMyPage = "OnShowMyPage";
    private const string eventIDBattlePage = "OnShowBattlePage";
    private const string eventIDTermOfService = "OnShowTermsOfService";
    private const string eventIDCopyClipboard = "OnCopyClipboard";
    private const string eventIDEnableUpdateJS = "OnEnableUpdateFromUnity";
    private const string eventIDRecommendTransferDialog = "OnRecommendTransferDialog";

    /// <summary>
    /// Left at its default, MyPage, until SetStartPage is called.
    /// </summary>
    private StartPage startPage;
    /// <summary>
    /// Cleared by requestGetBase and set by doneGetBase; waitGetBase polls it.
    /// </summary>
    private bool isGetBase;
    /// <summary>
    /// Cleared in OnEnable and set by OnStartMainPage; waitStartPage polls it, so request errors
    /// are held until the page has started.
    /// </summary>
    private bool isStartPage;
    // call UIManagerScript.sendForm
    private void OnStartMainPage(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);

        webController.SetInReview(GARRIREXRacing.instance.inReview);
        webController.EnableCarPartsResultWindow(true);
        isStartPage = true;
        // The callback runs only once base data (and the car list when logged in) has arrived, so
        // the header is built from updated player data.
        StartCoroutine(waitGetBase(() =>
        {
            webController.NextPage(ViewJson.Converter.MakeProfileHeader(GARRIREXRacing.instance.playerData));
            webController.SyncGasoline();
            if (webController.Login)
            {
                GARRIREXRacing.service.pendingTransactionProcess.CheckStart();
                var achievement = GARRIREXRacing.service.achievementService;
                // Authenticates only when not already authenticated and no earlier sign-out was
                // recorded. A response without error whose result is false records a sign-out, so
                // later visits skip the attempt.
                if ((!achievement.authenticated) && (!OutGamePlayerPrefs.googleServiceSignout))
                {
                    var request = new AchievementService.Protocol.Authenticate.Request();
                    achievement.Authenticate(request, (res, err) =>
                    {
                        if ((err == AsyncRequestError.None) && (!res.result))
                        {
                            OutGamePlayerPrefs.googleServiceSignout = true;
                        }
                    });
                }
            }
            else if (OutGamePlayerPrefs.cloudBackup && (!GARRIREXRacing.service.cloudBackupService.authenticated))
            {
                // Reached only when not logged in, with cloud backup on and its service not yet
                // authenticated.
                GARRIREXRacing.service.cloudBackupService.Authenticate(new CloudBackupService.Protocol.Authenticate.Request());
            }
        }));
        // Runs at once, without waiting for base data.
        if (OutGamePlayerPrefs.cloudBackup)
        {
            var diffTime = System.DateTime.Now - GARRIREXRacing.service.cloudBackupService.lastUploadTime;
            // An upload happens when at least five minutes have passed since the last one. Four
            // minutes gives no upload; five or more uploads with isOverride set.
            if (diffTime.TotalMinutes >= 5)
            {
                var request = new CloudBackupService.Protocol.Upload.Request();
                request.isOverride = true;
                GARRIREXRacing.service.cloudBackupService.Upload(request);
            }
        }
        // 利用規約の更新チェック
        GARRIREXRacing.service.termsOfService.CheckUpdate();
    }

    // call UIManagerScript.sendForm
    private void OnGetPageName(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);
        // The enum is sent as its number, for example "1" for Battle.
        var startPageName = (int)startPage;
        webController.NextPage(startPageName.ToString());
    }

    // call UIManagerScript.sendForm
    private void OnShowMyPage(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);
        webController.NextPage(ViewJson.Converter.MakeProfileHeader(GARRIREXRacing.instance.playerData));
    }

    // call UIManagerScript.sendForm
    private void OnShowBattlePage(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);
        webController.NextPage(ViewJson.Converter.ToBattlePage(GARRIREXRacing.instance.playerData));
    }

    private void OnTermOfService(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);
        GARRIREXRacing.service.termsOfService.ShowTermsOfService();
    }

    // call UIManagerScript.sendForm
    private void OnCopyClipboard(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args, false);
        string text;
        try
        {
            ParseStringErrCodes errCodes;
            errCodes.KeyNotFound = WebViewErrorCode.CopyClipboardTextNotFound;
            errCodes.InvalidCast = WebViewErrorCode.CopyClipboardTextInvalidCast;
            // If parsing fails the handler returns before copying, and NextPage is not called.
            text = ParseString(args, "text", errCodes, false);
        }
        catch(System.Exception)
        {
            return;
        }
        NativeLib.CopyToClipboard(text);
        webController.NextPage();
    }

    // call UIManagerScript.sendForm
    private void OnEnableUpdateJS(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args, false);

        bool enable;
        try
        {
            ParseBoolErrorCodes errCodes;
            errCodes.KeyNotFound = WebViewErrorCode.EnableCallJSEnableNotFound;
            errCodes.InvalidCast = WebViewErrorCode.EnableCallJSEnableInvalidCast;
            enable = ParseBool(args, "enable", errCodes, false);
        }
        catch(System.Exception)
        {
            return;
        }

        // The flag is forwarded only on Android with an API level below 19. On other platforms the
        // value is parsed and then ignored.
        if ((Application.platform == RuntimePlatform.Android) && (getAndroidAPILevel() < 19))
        {
            webController.EnableUpdateCallJavascript(enable);
        }
    }

    // call UIManagerScript.sendForm
    private void OnRecommendTransferDialog(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args, false);

        bool isOpened;
        // The stored flag changes only when "is_opened" parses. The reply always reports the
        // stored value, so a level of 12 produces "player_level":12 next to the stored is_opened
        // value.
        if (TryParseBool(args, "is_opened", false, out isOpened))
        {
            OutGamePlayerPrefs.initialCloudBackup = isOpened;
        }
        var json = new StringBuilder(256);
        json.Append("{");
        json.Append("\"player_level\":").Append(GARRIREXRacing.instance.playerData.serverRawPlayerBase.level);
        json.Append(",");
        json.Append("\"is_opened\":").Append(BooleanExtention.ToJsonString(OutGamePlayerPrefs.initialCloudBackup));
        json.Append("}");
        webController.NextPage(json.ToString());
    }

    private int getAndroidAPILevel()
    {
        // The result is compared against 19 in OnEnableUpdateJS.
        return NativeLib.getDeviceParameter<int>("VERSION.SDK_INT", 0);
    }

    /// <summary>
    /// This is the second step of the chain, reached only after base data succeeds while logged in.
    /// </summary>
    private void requestGetCarList()
    {
        var request = new UserCarsGetGarageCars.Request();
        request.reference = GARRIREXRacing.instance.playerData;

        openSendPacket(request, sendGetCarListPacket);
    }

    private void sendGetCarListPacket(UserCarsGetGarageCars.Request request)
    {
        GARRIREXRacing.service.bsConnection.UserCarsGetGarageCars(request, callbackGetCarListPacket);
    }

    private void callbackGetCarListPacket(UserCarsGetGarageCars.Response response, AsyncRequestError err)
    {
        // Success ends the chain through doneGetBase. An error is held by waitStartPage until the
        // page has started, then passed to handleRequestError.
        if (AsyncRequestError.None == err)
        {
            closeSendPacket();
            doneGetBase();
        }
        else
        {
            StartCoroutine(waitStartPage(() =>
            {
                handleRequestError(err);
            }));
        }
    }

    private void requestGetBase()
    {
        // Resetting here means any waitGetBase started later waits for this fresh request rather
        // than an earlier result.
        isGetBase = false;

        var request = new GetBase.Request();
        request.user_id = GARRIREXRacing.service.localSaveData.data.userID;
        request.reference = GARRIREXRacing.instance.playerData;

        openSendPacket(request, sendGetBasePacket);
    }

    private void sendGetBasePacket(GetBase.Request request)
    {
        GARRIREXRacing.service.bsConnection.GetBase(request, callbackGetBasePacket);
    }

    private void callbackGetBasePacket(GetBase.Response response, AsyncRequestError err)
    {
        // The response is acted on only while isOpenSendPacket reports true; OnDisable calls
        // closeSendPacket.
        if (isOpenSendPacket())
        {
            if (AsyncRequestError.None == err)
            {
                closeSendPacket();
                // Logged-in players also fetch their garage car list before the chain ends; others
                // finish straight away.
                if (webController.Login)
                {
                    requestGetCarList();
                }
                else
                {
                    doneGetBase();
                }
            }
            else
            {
                StartCoroutine(waitStartPage(()=>
                {
                    handleRequestError(err);
                }));
            }
        }
    }

    private void doneGetBase()
    {
        // Setting the flag releases any waitGetBase coroutine, and the player's car object is
        // loaded.
        isGetBase = true;
        webController.LoadMyCarObject();
    }

    /// <summary>
    /// Polls once per frame. While isGetBase stays false, for example after a failed request, the
    /// action never runs.
    /// </summary>
    private IEnumerator waitGetBase(System.Action action)
    {
        while (!isGetBase)
        {
            yield return null;
        }
        action();
    }

    private IEnumerator waitStartPage(System.Action action)
    {
        while (!isStartPage)
        {
            yield return null;
        }
        action();
    }

    void OnEnable()
    {
        // Reset before the network chain starts, so errors from the new chain wait for this
        // visit's start event.
        isStartPage = false;
        AddAllEventHandlersInChildren();

        var activeObjects = new List<GameObject>();
        foreach (Transform child in transform)
        {
            // 子部品の初期化処理を実行するために一度Activeにする
            // Start()内に初期処理を行う実装の場合にはも一度Activeにする必要がある
            // この処理でネットワークにリクエストを送信することは禁止
            var childObj = child.gameObject;
            // Children that were active are recorded so they can be switched back on after the
            // toggle below.
            if (childObj.activeSelf)
            {
                activeObjects.Add(childObj);
            }
            // The true argument includes components on inactive objects. With the components
            // disabled, activating the object runs their Awake but not OnEnable or Start.
            var monoObjects = childObj.GetComponentsInChildren<MonoBehaviour>(true);
            foreach (var monoObj in monoObjects)
            {
                monoObj.enabled = false;
            }
            childObj.SetActive(true);
            childObj.SetActive(false);            
            // Components are re-enabled while their objects are inactive, so nothing runs until
            // the object is activated again.
            foreach (var monoObj in monoObjects)
            {
                monoObj.enabled = true;
            }
        }
        foreach (var obj in activeObjects)
        {
            obj.SetActive(true);
        }
        // The list is only needed for the restore above.
        activeObjects.Clear();
        activeObjects = null;

        // The data request starts only after every child has gone through its initialisation
        // toggle.
        requestGetBase();
    }

    void OnDisable()
    {
        // Closing the send state first means a GetBase response arriving after this point fails
        // the isOpenSendPacket check.
        closeSendPacket();
        RemoveAllEventHandlersInChildren();
    }
    #endregion

    #region IUIEventReceivable implementation
    /// <summary>
    /// These registrations are made through AddAllEventHandlersInChildren in OnEnable, and
    /// RemoveEventHandler mirrors them.
    /// </summary>
    public override void AddEventHandler()
    {
        var ui = UIManagerScript.Instance;
        ui.AddEventHandler(eventIDStartMainPage, OnStartMainPage);
        ui.AddEventHandler(eventIDGetPageName, OnGetPageName);
        ui.AddEventHandler(evnetIDMyPage, OnShowMyPage);
        ui.AddEventHandler(eventIDBattlePage, OnShowBattlePage);
        ui.AddEventHandler(eventIDTermOfService, OnTermOfService);
        ui.AddEventHandler(eventIDCopyClipboard, OnCopyClipboard);
        ui.AddEventHandler(eventIDEnableUpdateJS, OnEnableUpdateJS);
        ui.AddEventHandler(eventIDRecommendTransferDialog, OnRecommendTransferDialog);
    }

    public override void RemoveEventHandler()
    {
        var ui = UIManagerScript.Instance;
        ui.RemoveEventHandler(eventIDStartMainPage, OnStartMainPage);
        ui.RemoveEventHandler(eventIDGetPageName, OnGetPageName);
        ui.RemoveEventHandler(evnetIDMyPage, OnShowMyPage);
        ui.RemoveEventHandler(eventIDBattlePage, OnShowBattlePage);
        ui.RemoveEventHandler(eventIDTermOfService, OnTermOfService);
        ui.RemoveEventHandler(eventIDCopyClipboard, OnCopyClipboard);
        ui.RemoveEventHandler(eventIDEnableUpdateJS, OnEnableUpdateJS);
        ui.RemoveEventHandler(eventIDRecommendTransferDialog, OnRecommendTransferDialog);
    }
    #endregion
}
