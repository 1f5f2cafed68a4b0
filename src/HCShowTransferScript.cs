/*
 * Shows or renews the account transfer ID in two server steps. TransferGetInfo returns a request
 * ID, and then TransferWaitGetInfo is polled every 2 seconds until it reports Success, when the
 * result is rendered with NextPage. isRenew is kept in a field because both callbacks read it:
 * renewal also starts an overriding cloud backup upload and selects renew-specific error dialogs.
 * Known failures show a dialog whose button opens an error page, and all other errors go to
 * handleRequestError.
 */
using System.Collections;
using System.Collections.Generic;
using ViewJson;
using CloudBackupService.Protocol;

public class HCShowTransferScript : htmlControllerBase
{
	[UIEvent]
	private const string eventIDShow = "OnShowTransferID";
	[UIEvent]
	private const string eventIDRenew = "OnRenewTransferID";
	
	/// <summary>
	/// Written at the start of each request and read later by the callbacks, so a new Show or Renew
	/// overwrites the mode of the one before.
	/// </summary>
	private bool isRenew;
	
	#region	HTMLイベント処理

	private void OnShow(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args, true);

        requestTransferGetInfo(false);
    }
	
	private void OnRenew(IDictionary<string, object> args)
	{
        OnUIEventHandlerBase(args, true);

        requestTransferGetInfo(true);
	}

    #endregion

	
	#region	パケット
	
	//移行情報を取得
	private void requestTransferGetInfo(bool renew)
	{
		JalvoDex.Protocol.TransferGetInfo.Request request = new JalvoDex.Protocol.TransferGetInfo.Request();
        request.isNew = renew;

        //待機中にキャプチャするために保存しておく
        isRenew = renew;

        openSendPacket(request, sendTransferGetInfoPacket);
	}

    private void sendTransferGetInfoPacket(JalvoDex.Protocol.TransferGetInfo.Request request)
    {
        GARRIREXRacing.service.bsConnection.TransferGetInfo(request, callbackTransferGetInfoPacket);
	}

    private void callbackTransferGetInfoPacket(JalvoDex.Protocol.TransferGetInfo.Response response, AsyncRequestError err)
    {
        if (err == AsyncRequestError.NoError)
        {
            closeSendPacket();

			//2s後に結果
			startRecordDelayExec(2.0f, () =>
            {
                requestTransferWaitGetInfo(response.requestId);
			});
		}
		else if (err == AsyncRequestError.Result_IdTransfer_CurrentDataInvalid && isRenew)
		{
			// This error gets its own dialog only when renewing. On a plain show, the same error
			// falls through to handleRequestError.
			closeSendPacket();
			
			webController.ShowWebViewErrorDialog(WebViewErrorCode.ShowTransferRenewUpdateError, (ErrorDialogService.ButtonResult btn) =>
            {
                webController.ErrorPage("0");
			});
		}
		else
        {
            handleRequestError(err);
        }
	}

	private void requestTransferWaitGetInfo(string request_id)
	{
		JalvoDex.Protocol.TransferWaitGetInfo.Request request = new JalvoDex.Protocol.TransferWaitGetInfo.Request();
		request.requestId = request_id;

        openSendPacket(request, sendTransferWaitGetInfoPacket);
	}

    private void sendTransferWaitGetInfoPacket(JalvoDex.Protocol.TransferWaitGetInfo.Request request)
    {
		GARRIREXRacing.service.bsConnection.TransferWaitGetInfo(request, callbackTransferWaitGetInfoPacket);
	}
	
	private void callbackTransferWaitGetInfoPacket(JalvoDex.Protocol.TransferWaitGetInfo.Response response, AsyncRequestError err)
    {
		if (err == AsyncRequestError.NoError)
		{
			switch (response.result)
            {
                // While the server is still processing, closeSendPacket is not called, unlike in
                // the Success case, and retrySendPacket runs after the delay.
                case JalvoDex.Protocol.TransferWaitGetInfo.Response.Result.Process:
                    //2s後に再試行
                    startRecordDelayExec(2.0f, retrySendPacket);
				break;
				
				case JalvoDex.Protocol.TransferWaitGetInfo.Response.Result.Success:
				    closeSendPacket();

                    if (isRenew)
                    {
                        //BackUpデータ更新
                        CloudBackupService.Protocol.Upload.Request request = new CloudBackupService.Protocol.Upload.Request();
                        // isOverride is set and null is passed as the callback, so the transfer
                        // page is rendered without waiting for the upload's result.
                        request.isOverride = true;
                        GARRIREXRacing.service.cloudBackupService.Upload(request, null);
                    }
					
					string json = Converter.ToTransferGetInfo(response);
					webController.NextPage(json);
				break;
			}
		}
		else if (isLANDALINError(err))
		{
			closeSendPacket();
			
			// isRenew picks the dialog code, so the same account errors are reported separately
			// for show and for renew.
			webController.ShowWebViewErrorDialog((isRenew ? WebViewErrorCode.ShowTransferRenewGetRequestIdGameAuthInvalid : WebViewErrorCode.ShowTransferNewGetRequestIdGameAuthInvalid), 
                                                 (ErrorDialogService.ButtonResult btn) =>
            {
                webController.ErrorPage("1");
			});	
		}
        else
        {
            handleRequestError(err);
        }
    }

    /// <summary>
    /// Matches only the two transfer token errors. This check is separate from
    /// HCGoldShopScript.isLANDALINError, which the shop uses.
    /// </summary>
    private static bool isLANDALINError(AsyncRequestError err)
    {
        return err == AsyncRequestError.Result_IdTransfer_IossGameToken_InvalidLANDALINAccount || err == AsyncRequestError.Result_IdTransfer_IossGameToken_NoneMatchPackageName;
    }

    #endregion
	
	public override void AddEventHandler()
 	{
        UIManagerScript uiManager = UIManagerScript.Instance;
        uiManager.AddEventHandler(eventIDShow, OnShow);
        uiManager.AddEventHandler(eventIDRenew, OnRenew);
 	}
    
    public override void RemoveEventHandler()
    {
        UIManagerScript uiManager = UIManagerScript.Instance;
        uiManager.RemoveEventHandler(eventIDShow, OnShow);
        uiManager.RemoveEventHandler(eventIDRenew, OnRenew);
    }
}
