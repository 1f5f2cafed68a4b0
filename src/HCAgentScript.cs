/*
 * Handles a gacha page in the web view: it opens the page, loads one gacha's info, draws from it
 * and shows its item rates. Each JavaScript event handler parses its arguments and returns
 * silently if parsing throws. Otherwise it builds a request and hands it to openSendPacket
 * together with a send method, and that method's callback closes the packet and either advances
 * the page or routes the error. The info callback stores the payment number, free flag, gasha id
 * and gasha type. A later draw needs that stored id to match, and the stored type picks the gold
 * or the normal draw request. A successful draw resets the payment number, and so does OnEnable.
 */
using System;
using System.Text;
using System.Collections.Generic;
using JalvoDex.Protocol;

public class HCAgentScript : htmlControllerBase
{
    /// <summary>
    /// These strings are the keys under which AddEventHandler and RemoveEventHandler register the
    /// four handlers.
    /// </summary>
    private const string eventIDShowPage = "OnShowAgentPage";
    private const string eventIDShowInfo = "OnGashaShowInfo";
    private const string eventIDTakeGasha = "OnTakeGasha";
    private const string eventIDShowItemRate = "OnGashaShowItemRate";

    /// <summary>
    /// Taken from the info response and sent back with either draw request; set to 0 after a
    /// successful draw and in OnEnable.
    /// </summary>
    private int paymentNo;
    /// <summary>
    /// Taken from the info response; when true the normal draw sends a single pull. Only a
    /// successful normal draw clears it.
    /// </summary>
    private bool freeFlag;

    /// <summary>
    /// Id and type of the gasha whose info last loaded; as a struct field it holds Id 0 and Type 0
    /// until the first info response.
    /// </summary>
    private GashaInfo gashaInfo;

    private void OnShowPage(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);
        webController.NextPage();
    }

    private void OnShowInfo(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);

        int gashaId;
        // ParseInt gets a set of error codes for a missing, non-integer or overflowing gasha_id;
        // if it throws, no request is sent.
        try
        {
            ParseIntErrorCodes codes;
            codes.KeyNotFound = WebViewErrorCode.GashaInfoGashaIdNotFound;
            codes.InvalidCast = WebViewErrorCode.GashaInfoGashaIdInvalidCast;
            codes.Overflow = WebViewErrorCode.GashaInfoGashaIdOverflow;
            gashaId = ParseInt(args, "gasha_id", codes);
        }
        catch (Exception)
        {
            return;
        }

        requestGetGashaInfo(gashaId);
    }

    private void OnTakeGasha(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);

        int gashaId, takeGashaNum;
        try
        {
            ParseIntErrorCodes codes;
            codes.KeyNotFound = WebViewErrorCode.GashaTakeGashaIdNotFound;
            codes.InvalidCast = WebViewErrorCode.GashaTakeGashaIdInvalidCast;
            codes.Overflow = WebViewErrorCode.GashaTakeGashaIdOverflow;
            gashaId = ParseInt(args, "gasha_id", codes);

            // The same codes struct is reused, with all three fields overwritten so that a failure
            // on num reports the num-specific codes.
            codes.KeyNotFound = WebViewErrorCode.GashaTakeGashaNumNotFound;
            codes.InvalidCast = WebViewErrorCode.GashaTakeGashaNumInvalidCast;
            codes.Overflow = WebViewErrorCode.GashaTakeGashaNumOverflow;
            takeGashaNum = ParseInt(args, "num", codes);
        }
        catch (Exception)
        {
            return;
        }

        // A draw is allowed only for the gasha whose info was last loaded: info loaded for id 5
        // followed by a draw on id 7 goes to the fatal error.
        if (this.gashaInfo.Id == gashaId)
        {
            // Type 3 selects the gold draw, which sends the requested count even when freeFlag is
            // set.
            if (isGoldGasha(this.gashaInfo.Type))
            {
                requestTakeGoldGasha2(gashaId, takeGashaNum);
            }
            else
            {
                requestTakeGasha(gashaId, takeGashaNum);
            }
        }
        else
        {
            webController.WebViewFatalError(WebViewErrorCode.GashaTakeGashaIdError);
        }
    }

    private void OnShowItemRate(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);

        int gashaId;
        try
        {
            ParseIntErrorCodes codes;
            codes.KeyNotFound = WebViewErrorCode.GashaShowRateGashaIdNotFound;
            codes.InvalidCast = WebViewErrorCode.GashaShowRateGashaIdInvalidCast;
            codes.Overflow = WebViewErrorCode.GashaShowRateGashaIdOverflow;
            gashaId = ParseInt(args, "gasha_id", codes);
        }
        catch (Exception)
        {
            return;
        }

        requestGetItemRate(gashaId);
    }

    private void requestGetGashaInfo(int id)
    {
        GashasGetGashaInfo.Request request = new GashasGetGashaInfo.Request();
        request.gashaId = id;
        // Every handled branch of the callback calls closeSendPacket; unhandled errors go to
        // handleRequestError instead.
        openSendPacket(request, sendGetGashaInfoPacket);
    }

    private void sendGetGashaInfoPacket(GashasGetGashaInfo.Request request)
    {
        GARRIREXRacing.service.bsConnection.GashasGetGashaInfo(request, callbackGetGashaInfoPacket);
    }

    private void callbackGetGashaInfoPacket(GashasGetGashaInfo.Response response, AsyncRequestError err)
    {
        if (err == AsyncRequestError.OK)
        {
            closeSendPacket();

            // This state is kept for the draw request that follows.
            this.paymentNo = response.paymentNo;
            this.freeFlag = response.freeFlag;
            this.gashaInfo.Id = response.gashaId;
            this.gashaInfo.Type = response.gashaType;

            webController.NextPage(ViewJson.Converter.ToGashaInfo(response));
        }
        else if (isGashaClosedError(err))
        {
            closeSendPacket();

            string json = @"{'error':0}";
            webController.ErrorPage(json);
        }
        else if (isGashaLimitError(err))
        {
            closeSendPacket();

            string json = @"{'error':2}";
            webController.ErrorPage(json);
        }
        else
        {
            handleRequestError(err);
        }
    }

    /// <summary>
    /// Selects the code that ToTakeGashaErrorJson writes: CLOSED gives 0 and ETC gives 1.
    /// </summary>
    private enum ErrorJsonType
    {
        CLOSED,
        ETC,
    }

    private void requestTakeGasha(int id, int num)
    {
        GashasTakeGasha.Request request = new GashasTakeGasha.Request();
        request.paymentNo = this.paymentNo;
        request.gashaId = id;
        request.freeFlag = this.freeFlag;
        // A free draw is always one pull, so freeFlag true with num 10 sends takeNum 1.
        request.takeNum = this.freeFlag ? 1 : num;
        request.reference = GARRIREXRacing.instance.playerData;
        openSendPacket(request, sendTakeGashaPacket);
    }

    private void sendTakeGashaPacket(GashasTakeGasha.Request request)
    {
        GARRIREXRacing.service.bsConnection.GashasTakeGasha(request, callbackTakeGashaPacket);
    }

    private void callbackTakeGashaPacket(GashasTakeGasha.Response response, AsyncRequestError err)
    {
        if (err == AsyncRequestError.OK)
        {
            closeSendPacket();
            // The payment number is used up, so a second draw without reloading info sends 0.
            this.paymentNo = 0;
            this.freeFlag = false;
            webController.NextPage(ViewJson.Converter.ToGashaResult(response));
        }
        else
        {
            handleTakeGashaRequestError(err);
        }
    }

    private void requestTakeGoldGasha2(int id, int num)
    {
        GashasTakeGoldGasha2.Request request = new GashasTakeGoldGasha2.Request();
        request.paymentNo = this.paymentNo;
        request.gashaId = id;
        request.takeNum = num;
        request.reference = GARRIREXRacing.instance.playerData;
        openSendPacket(request, sendTakeGoldGasha2Packet);
    }

    private void sendTakeGoldGasha2Packet(GashasTakeGoldGasha2.Request request)
    {
        GARRIREXRacing.service.bsConnection.GashasTakeGoldGasha2(request, callbackTakeGoldGasha2Packet);
    }

    private void callbackTakeGoldGasha2Packet(GashasTakeGoldGasha2.Response response, AsyncRequestError err)
    {
        if (err == AsyncRequestError.OK)
        {
            closeSendPacket();
            // Only paymentNo is reset here; freeFlag keeps the value the info response set.
            this.paymentNo = 0;
            webController.NextPage(ViewJson.Converter.ToGashaResult(response));
        }
        else
        {
            handleTakeGashaRequestError(err);
        }
    }

    /// <summary>
    /// Shared by both draw callbacks. A closed gasha goes straight to the error page with code 0. A
    /// payment execution error first shows a dialog, and its button callback then opens the error
    /// page with code 1. Any other error goes to handleRequestError.
    /// </summary>
    private void handleTakeGashaRequestError(AsyncRequestError err)
    {
        if (isGashaClosedError(err))
        {
            closeSendPacket();

            string json = ToTakeGashaErrorJson(ErrorJsonType.CLOSED);
            webController.ErrorPage(json);
        }
        else if (isTakeGashaExecuteError(err))
        {
            closeSendPacket();

            webController.ShowAsyncRequestErrorDialog(err, btn => {
                string json = ToTakeGashaErrorJson(ErrorJsonType.ETC);
                webController.ErrorPage(json);
            });
        }
        else
        {
            handleRequestError(err);
        }
    }

    private static string ToTakeGashaErrorJson(ErrorJsonType type)
    {
        // CLOSED yields {"error":0}; ETC yields {"error":1}.
        int errType = (type == ErrorJsonType.CLOSED) ? 0 : 1;

        StringBuilder sb = new StringBuilder(64);
        sb.Append("{\"error\":");
        sb.Append(errType);
        sb.Append("}");
        return sb.ToString();
    }

    private void requestGetItemRate(int id)
    {
        GashasGetObjectsRateInfo.Request request = new GashasGetObjectsRateInfo.Request();
        request.gashaId = id;
        openSendPacket(request, sendGetObjectsRateInfoPacket);
    }

    private void sendGetObjectsRateInfoPacket(GashasGetObjectsRateInfo.Request request)
    {
        GARRIREXRacing.service.bsConnection.GashasGetObjectsRateInfo(request, callbackGetObjectsRateInfoPacket);
    }

    private void callbackGetObjectsRateInfoPacket(GashasGetObjectsRateInfo.Response response, AsyncRequestError err)
    {
        if (err == AsyncRequestError.OK)
        {
            closeSendPacket();
            webController.NextPage(ViewJson.Converter.ToGashaObjectsRateInfo(response));
        }
        else if (isGashaClosedError(err))
        {
            closeSendPacket();

            // The rate lookup reuses the draw error JSON, so a closed gasha shows code 0 here too.
            string json = ToTakeGashaErrorJson(ErrorJsonType.CLOSED);
            webController.ErrorPage(json);
        }
        else
        {
            handleRequestError(err);
        }
    }

    private static bool isGashaClosedError(AsyncRequestError err)
    {
        return (err == ((AsyncRequestError)11601));
    }

    private static bool isGashaLimitError(AsyncRequestError err)
    {
        return (err == ((AsyncRequestError)11608)) ||
               (err == ((AsyncRequestError)11609));
    }

    private static bool isTakeGashaExecuteError(AsyncRequestError err)
    {
        // Also true for any error that HCGoldShopScript.isLANDALINError accepts.
        return (err == AsyncRequestError.EXTERNAL_PAYMENT_EXECUTE_FAILED)
            || (HCGoldShopScript.isLANDALINError(err));
    }

    private struct GashaInfo
    {
        public int Id;
        public int Type;
    }

    private static bool isGoldGasha(int gasha_type)
    {
        return (gasha_type == 3);
    }

    /// <summary>
    /// On enable, clears the pending payment number, hides the car garage and plays the main menu
    /// BGM.
    /// </summary>
    private void OnEnable()
    {
        this.paymentNo = 0;

        webController.displayCarGarage(false);
        webController.PlayBGM( WebController.BGM.MenuMain);
    }

    public override void AddEventHandler()
    {
        UIManagerScript ui = UIManagerScript.Instance;
        ui.AddEventHandler(eventIDShowPage, OnShowPage);
        ui.AddEventHandler(eventIDShowInfo, OnShowInfo);
        ui.AddEventHandler(eventIDTakeGasha, OnTakeGasha);
        ui.AddEventHandler(eventIDShowItemRate, OnShowItemRate);
    }

    /// <summary>
    /// Must mirror AddEventHandler so that all four handlers are unregistered.
    /// </summary>
    public override void RemoveEventHandler()
    {
        UIManagerScript ui = UIManagerScript.Instance;
        ui.RemoveEventHandler(eventIDShowPage, OnShowPage);
        ui.RemoveEventHandler(eventIDShowInfo, OnShowInfo);
        ui.RemoveEventHandler(eventIDTakeGasha, OnTakeGasha);
        ui.RemoveEventHandler(eventIDShowItemRate, OnShowItemRate);
    }
    
}
