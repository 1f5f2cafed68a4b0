/*
 * Answers two page events with Facebook user data. Both events set snsMode and request the user id
 * through the SNS avatar service. The shared callback reads snsMode to build either a JSON object
 * with the user id or one with the base64-encoded first name. SNS-specific errors show a dialog
 * that leads to the error page, and other errors go to handleRequestError. snsMode is a single
 * field, so the callback uses whichever mode was set last.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class HCSNSAvatarScript : htmlControllerBase
{
    private enum SNSMode
    {
        AvatarInfo,
        UserName,
    }

    // call UIManagerScript.sendForm
    private void OnGetSNSAvatarInfo(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);

        snsMode = SNSMode.AvatarInfo;
        requestGetUserID(SNSAvatarService.SNSType.FACEBOOK);
    }

    // call UIManagerScript.sendForm
    private void OnGetSNSUserName(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);

        snsMode = SNSMode.UserName;
        requestGetUserID(SNSAvatarService.SNSType.FACEBOOK);
    }

    #region GetSNSUserID
    /// <summary>
    /// Holds the SNS type so openSendPacket can pass it on to sendGetUserID.
    /// </summary>
    private class GetSNSUserIDRequest
    {
        public SNSAvatarService.SNSType snsType;
    }

    private void requestGetUserID(SNSAvatarService.SNSType type)
    {
        var request = new GetSNSUserIDRequest();
        request.snsType = type;

        openSendPacket(request, sendGetUserID);
    }

    private void sendGetUserID(GetSNSUserIDRequest request)
    {
        GARRIREXRacing.service.snsAvatarService.requestUserid(request.snsType, callbackGetUserID);
    }

    private void callbackGetUserID(SNSAvatarService.UserData userData, AsyncRequestError err)
    {
        if (err == AsyncRequestError.None)
        {
            closeSendPacket();
            string json = null;
            // The shape of the reply depends only on the mode set by the last event.
            switch (snsMode)
            {
            case SNSMode.AvatarInfo:
                json = makeFacebookUserIDJson(userData.id);
                break;

            case SNSMode.UserName:
                json = makeSNSUserNameJson(userData.firstName);
                break;
            }
            webController.NextPage(json);
        }
        else if (isSNSAvatarError(err))
        {
            // For the six SNS error codes the send state is closed here, and dismissing the dialog
            // moves to the error page.
            closeSendPacket();
            webController.ShowAsyncRequestErrorDialog(err, (btn)=>{
                webController.ErrorPage();
            });
        }
        else
        {
            // Every other error code is left to the shared handler.
            handleRequestError(err);
        }
    }

    /// <summary>
    /// An id of 12345 produces {"facebook_user_id":"12345"}.
    /// </summary>
    static string makeFacebookUserIDJson(string userid)
    {
        var stb = new StringBuilder(256);
        stb.Append("{");
        stb.Append("\"facebook_user_id\":");
        stb.Append("\"").Append(userid).Append("\"");
        stb.Append("}");
        return stb.ToString();
    }

    /// <summary>
    /// The first name goes through CheckString.EncodeBase64 before being quoted, so the page
    /// receives it under "base64_user_name" and must decode it.
    /// </summary>
    static string makeSNSUserNameJson(string username)
    {
        var stb = new StringBuilder(256);
        stb.Append("{");
        stb.Append("\"base64_user_name\":");
        stb.Append("\"").Append(CheckString.EncodeBase64(username)).Append("\"");
        stb.Append("}");
        return stb.ToString();
    }
    #endregion

    /// <summary>
    /// True for exactly six SNS avatar error codes; callbackGetUserID treats these differently from
    /// all other errors.
    /// </summary>
    static bool isSNSAvatarError(AsyncRequestError err)
    {
        return err == AsyncRequestError.SNSAvatarNotSupported
            || err == AsyncRequestError.SNSAvatarLoginFailed
            || err == AsyncRequestError.SNSAvatarSessionOpenedButInvalid
            || err == AsyncRequestError.SNSAvatarGraphRequestError
            || err == AsyncRequestError.SNSAvatarGraphRequestNullObj
            || err == AsyncRequestError.SNSAvatarGraphRequestNoUserid
        ;
    }

	#region private member functions & valiables
    private const string eventIDGetSNSAvatarInfo = "OnGetSNSAvatarInfo";
    private const string eventIDGetSNSUserName = "OnGetSNSUserName";

    /// <summary>
    /// Set by each event handler before the request is sent, and read in callbackGetUserID.
    /// </summary>
    private SNSMode snsMode;
    #endregion

	#region IUIEventReceivable
    /// <summary>
    /// The two event strings must match the names the page sends.
    /// </summary>
    public override void AddEventHandler()
    {
        var ui = UIManagerScript.Instance;
        ui.AddEventHandler(eventIDGetSNSAvatarInfo, OnGetSNSAvatarInfo);
        ui.AddEventHandler(eventIDGetSNSUserName, OnGetSNSUserName);
    }
    
    public override void RemoveEventHandler()
    {
        var ui = UIManagerScript.Instance;
        ui.RemoveEventHandler(eventIDGetSNSAvatarInfo, OnGetSNSAvatarInfo);
        ui.RemoveEventHandler(eventIDGetSNSUserName, OnGetSNSUserName);
    }
	#endregion
}
