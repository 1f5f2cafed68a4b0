/*
 * Runs the shop web page. Showing the page fetches item info from the server, and buying sends the
 * chosen pack ID together with the payment number taken from the last item-info response. A
 * successful purchase fetches item info again so the page is redrawn. Purchase execution errors
 * show a dialog and then fetch again with the error flag set, which sends the result to
 * webController.ErrorPage instead of NextPage. paymentNo is reset to 0 on enable, so the page must
 * be shown before a buy can carry a number issued by the server.
 */
using System.Collections.Generic;
using ViewJson;

public class HCShopScript : htmlControllerBase
{
    [UIEvent]
    private const string eventIDShowPage = "OnShowShopPage";
    [UIEvent]
    private const string eventIDBuyItem = "OnShopBuyItem";

    /// <summary>
    /// Set by each requestShopsItemsInfo call and read in its callback, which has no parameter for
    /// it.
    /// </summary>
    private bool itemsInfoError; //HTML生成失敗時の処理の判定に使う
    private int paymentNo; //支払い番号

    #region	WebViewイベント

    private void OnShowPage(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args, true);

        requestShopsItemsInfo(false);
    }

    private void OnBuyItem(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args, true);

        int packId;
        
        try
        {
            ParseIntErrorCodes intErrors;
            intErrors.KeyNotFound = WebViewErrorCode.ShopBuyItemPackIdNotFound;
            intErrors.InvalidCast = WebViewErrorCode.ShopBuyItemPackIdInvalidCast;
            intErrors.Overflow = WebViewErrorCode.ShopBuyItemPackIdOverflow;
            // A missing, non-integer or overflowing shop_item_pack_id each map to their own error
            // code. Any exception ends the handler with no request sent.
            packId = ParseInt(args, "shop_item_pack_id", intErrors, true);
        }
        catch (System.Exception)
        {
            return;
        }

        requestBuyItem2(packId);        
    }

    #endregion

    #region	パケット送受信

    private void requestShopsItemsInfo(bool error)
    {
        // False for normal display, and true only on the purchase-error dialog path.
        itemsInfoError = error;

        JalvoDex.Protocol.ShopsItemsInfo.Request request = new JalvoDex.Protocol.ShopsItemsInfo.Request();
        request.reference = GARRIREXRacing.instance.playerData;

        openSendPacket(request, sendShopsItemsInfoPacket);
    }

    private void sendShopsItemsInfoPacket(JalvoDex.Protocol.ShopsItemsInfo.Request request)
    {
        GARRIREXRacing.service.bsConnection.ShopsItemsInfo(request, callbackShopsItemsInfoPacket);
    }

    //商品情報
    private void callbackShopsItemsInfoPacket(JalvoDex.Protocol.ShopsItemsInfo.Response response, AsyncRequestError err)
    {
        if (err == AsyncRequestError.NoError)
        {
            closeSendPacket();

            //支払い番号を記録
            paymentNo = response.payment_no;

            string json = Converter.ToShopInfo(response);

            if (itemsInfoError)
            {
                webController.ErrorPage(json);
            }
            else
            {
                webController.NextPage(json);
            }
        }
        else
        {
            handleRequestError(err);
        }
    }
	
	private void requestBuyItem2(int id)
	{
		JalvoDex.Protocol.ShopsBuyItem2.Request request = new JalvoDex.Protocol.ShopsBuyItem2.Request();
        request.shopItemPackId = id;
		request.paymentNo = paymentNo;
        
		openSendPacket(request, sendBuyItem2Packet);
	}

	private void sendBuyItem2Packet(JalvoDex.Protocol.ShopsBuyItem2.Request request)
    {
        // The current time is recorded just before the buy packet is sent.
        recordCurrentTime();
		GARRIREXRacing.service.bsConnection.ShopsItemBuy2(request, callbackBuyItem2Packet);
	}
	
	private void callbackBuyItem2Packet(JalvoDex.Protocol.ShopsBuyItem2.Response response, AsyncRequestError err)
    {
        if (err == AsyncRequestError.NoError)
        {
            closeSendPacket();
            
            // Fetching again after a purchase also stores a new payment_no for the next buy.
            requestShopsItemsInfo(false);
        }
        else if (isBuyItemExecuteError(err))
        {
			//終了通信、エラーダイアログ
            closeSendPacket();
            webController.ShowAsyncRequestErrorDialog(err, (ErrorDialogService.ButtonResult btn) =>
            {        
                //リトライ通信後、エラーページ表示
                requestShopsItemsInfo(true);
            });
        }
        else
        {
            handleRequestError(err);
        }
	}

    /// <summary>
    /// True for the two execute-failure codes listed here or for any code that
    /// HCGoldShopScript.isLANDALINError accepts. Every other error goes to handleRequestError
    /// instead of the dialog-and-error-page path.
    /// </summary>
    private static bool isBuyItemExecuteError(AsyncRequestError err)
    {
        return err == AsyncRequestError.Game_Execute_Failed ||
            err == AsyncRequestError.SendPacket_InAppPurchase_ExecuteFailed ||
            HCGoldShopScript.isLANDALINError(err);
    }

    #endregion

    private void OnEnable()
    {
        //HTML用情報を更新
        paymentNo = 0;
        
        webController.displayCarGarage(false);
        webController.PlayBGM(WebController.BGM.MenuMain);
    }

    public override void AddEventHandler()
    {
        UIManagerScript uiManager = UIManagerScript.Instance;
        uiManager.AddEventHandler(eventIDShowPage, OnShowPage);
        uiManager.AddEventHandler(eventIDBuyItem, OnBuyItem);
    }
    
    public override void RemoveEventHandler()
    {
        UIManagerScript uiManager = UIManagerScript.Instance;
        uiManager.RemoveEventHandler(eventIDShowPage, OnShowPage);
        uiManager.RemoveEventHandler(eventIDBuyItem, OnBuyItem);
    }
}
