/*
 * Handles three web-view events: opening the item-use window, using a gasoline tank, and posting
 * to a social network. Each server call follows one pattern. A request method builds a request
 * that references the player data and passes it, with a send method, to openSendPacket. The send
 * method calls bsConnection with a callback. On success the callback closes the packet and moves
 * the web view to the next page with converted JSON; on failure it hands the error to
 * handleRequestError. An SNS post first opens a platform composer, and only a positive composer
 * result leads to the server contribution request.
 */
using System.Collections.Generic;
using JalvoDex.Protocol;
using ContributionService.Protocol;
using UnityEngine;

public class HCUseItemScript : htmlControllerBase {

	private enum SNSType
	{
		twitter, facebook
	}
	private const string eventIDShowWindow = "OnUseItemWindow";
	private const string eventIDUseItem = "OnUseItem";
	private const string eventIDPostSNS = "OnPostSocialNetwork";

	/// <summary>
	/// Binds each event ID to its handler. RemoveEventHandler must detach exactly these same pairs.
	/// </summary>
	public override void AddEventHandler()
	{
		var ui = UIManagerScript.Instance;
		ui.AddEventHandler(eventIDShowWindow, OnShowWindow);
		ui.AddEventHandler(eventIDUseItem, OnUseItem);
		ui.AddEventHandler(eventIDPostSNS, OnPostSNS);
	}
	
	public override void RemoveEventHandler()
	{
		var ui = UIManagerScript.Instance;
		ui.RemoveEventHandler(eventIDShowWindow, OnShowWindow);
		ui.RemoveEventHandler(eventIDUseItem, OnUseItem);
		ui.RemoveEventHandler(eventIDPostSNS, OnPostSNS);
	}

	private void OnShowWindow(IDictionary<string, object> args) {

		// Base preprocessing runs before the server request starts.
		OnUIEventHandlerBase(args, true);
		requestGetItemGasolineInfo();
	}
	private void requestGetItemGasolineInfo() {
		var req = new UserItemsGetGasolinesInfo.Request();
		req.reference = GARRIREXRacing.instance.playerData;
		// openSendPacket receives the request together with the method that actually transmits it,
		// so sending goes through the base class's packet handling.
		openSendPacket(req, sendGetItemGasolineInfoPacket);
	}
	private void sendGetItemGasolineInfoPacket(UserItemsGetGasolinesInfo.Request request) {
		GARRIREXRacing.service.bsConnection.UserItemsGetGasolinesInfo(request, callbackGetItemGasolineInfoPacket);
	}
	/// <summary>
	/// Closes the packet only on success, before navigating. On error nothing is closed here and
	/// handleRequestError takes over.
	/// </summary>
	private void callbackGetItemGasolineInfoPacket(UserItemsGetGasolinesInfo.Response response, AsyncRequestError err) {
		if(err == AsyncRequestError.None) {
			closeSendPacket();
			// The page JSON also carries whether the tweet and Facebook composers are supported,
			// so the window can reflect which posting options exist.
			webController.NextPage(ViewJson.Converter.ToUserItemsGetGasolinesInfo(response, isUseTwitter(), isUseFacebook()));
			// Gasoline is synced after the page change, in every success path of this class that
			// touches gasoline.
			webController.SyncGasoline();
		}
		else {
			handleRequestError(err, null);
		}
	}

	private void OnUseItem(IDictionary<string, object> args) {

		OnUIEventHandlerBase(args, true);
		
		string item_name;
		try {
			// A missing "item" key and a non-string value map to their own error codes.
			var itemErrCodes = new ParseStringErrCodes();
			itemErrCodes.KeyNotFound = WebViewErrorCode.UseItemItemNotFound;
			itemErrCodes.InvalidCast = WebViewErrorCode.UseItemItemInvalidCast;
			item_name = ParseString(args, "item", itemErrCodes, true);
		}
		catch(System.Exception) {
			return;
		}
		
		// "GasTankL" uses a full tank and "GasTankS" uses the half-tank request. Any other name is
		// a fatal web-view error and sends nothing. The sound plays before the request, so it
		// plays even if the server call later fails.
		switch(item_name) {
		case "GasTankL":
			webController.PlaySE(WebController.SE.UseGasoline);
		   	requestUseGasolineTank();
			break;

		case "GasTankS":
			webController.PlaySE(WebController.SE.UseGasoline);
			requestUseGasolineTankHalf();
			break;

		default:
			webController.WebViewFatalError(WebViewErrorCode.UseItemInvalidItemName, true);
			return;
		}
	}
	private void requestUseGasolineTank() {
		var req = new UserItemsUseGasoline.Request();
		req.reference = GARRIREXRacing.instance.playerData;
		openSendPacket(req, sendUseGasolineTankPacket);
	}
	private void sendUseGasolineTankPacket(UserItemsUseGasoline.Request request) {
		GARRIREXRacing.service.bsConnection.UserItemsUseGasoline(request, callbackUseGasolineTank);
	}
	private void callbackUseGasolineTank(UserItemsUseGasoline.Response response, AsyncRequestError err) {
		if(err == AsyncRequestError.None) {
			closeSendPacket();
			// This converter takes response.convertSrcJson rather than the whole response, unlike
			// the info callback.
			webController.NextPage(ViewJson.Converter.ToUserItemsUseGasoline(response.convertSrcJson));
			webController.SyncGasoline();
		}
		else {
			handleRequestError(err, null);
		}
	}
	private void requestUseGasolineTankHalf() {
		var req = new UserItemsUseGasolineHalf.Request();
		req.reference = GARRIREXRacing.instance.playerData;
		openSendPacket(req, sendUseGasolineTankHalfPacket);
	}
	private void sendUseGasolineTankHalfPacket(UserItemsUseGasolineHalf.Request request) {
		GARRIREXRacing.service.bsConnection.UserItemsUseGasolineHalf(request, callbackUseGasolineTankHalfPacket);
	}
	/// <summary>
	/// Mirrors callbackUseGasolineTank, but uses the half-tank converter.
	/// </summary>
	private void callbackUseGasolineTankHalfPacket(UserItemsUseGasolineHalf.Response response, AsyncRequestError err) {
		if(err == AsyncRequestError.None) {
			closeSendPacket();
			webController.NextPage(ViewJson.Converter.ToUserItemsUseGasolineHalf(response.convertSrcJson));
			webController.SyncGasoline();
			
		}
		else {
			handleRequestError(err, null);
		}
	}

	private void OnPostSNS(IDictionary<string, object> args) {

		OnUIEventHandlerBase(args, true);
		
		SNSType type;
		string message;
		string url;

		try {
			var postErrCodes = new ParseEnumErrorCodes();
			postErrCodes.KeyNotFound = WebViewErrorCode.PostSNSPostNotFound;
			postErrCodes.InvalidCast = WebViewErrorCode.PostSNSPostInvalidCast;
			postErrCodes.Argument = WebViewErrorCode.PostSNSPostArgument;
			// "post" must parse to an SNSType value, and "message" is required. Either failure
			// throws and ends the handler in the catch below.
			type = ParseEnum<SNSType>(args, "post", postErrCodes, true);
			var messageErrCodes = new ParseStringErrCodes();
			messageErrCodes.KeyNotFound = WebViewErrorCode.PostSNSMessageNotFound;
			messageErrCodes.InvalidCast = WebViewErrorCode.PostSNSMessageInvalidCast;
			message = ParseString(args, "message", messageErrCodes, true);
			
			// url is optional. TryParseString is given null as its fallback, so a missing url is
			// passed on to the composer as null.
			TryParseString(args, "url", null, out url);
		}
		catch(System.Exception) {
			return;
		}

		// Only Twitter posts get the date appended. Facebook receives the message unchanged.
		switch(type) {
		case SNSType.twitter:
			{
				var culture = new System.Globalization.CultureInfo(nationalLanguageString);
				// The "M" pattern is the culture's month-day form. For en-US it is the month name
				// followed by the day, so "Hello" becomes "Hello " plus that date text.
				message = message + " " + System.DateTime.Now.ToString("M", culture);

				requestPostTwitter(message, url);
			}
			break;
			
		case SNSType.facebook:
			requestPostFacebook(message, url);
			break;
		}
	}

	/// <summary>
	/// Maps the device's system language to a culture name for date formatting. Unknown, and any
	/// language without a case, falls back to "en-US".
	/// </summary>
	private string nationalLanguageString
	{
		get {
			switch(Application.systemLanguage) {
			case SystemLanguage.Afrikaans : return "af-ZA";
			case SystemLanguage.Arabic: return "ar-DZ";
			case SystemLanguage.Basque : return "eu-ES";
			case SystemLanguage.Belarusian : return "be-BY";
			case SystemLanguage.Bulgarian : return "bg-BG";
			case SystemLanguage.Catalan : return "ca-ES";
			case SystemLanguage.Chinese : return "zh-CN";
			case SystemLanguage.Czech : return "cs-CZ";
			case SystemLanguage.Danish : return "da-DK";
			case SystemLanguage.Dutch : return "nl-BE";
			case SystemLanguage.English : return "en-US";
			case SystemLanguage.Estonian : return "et-EE";
			case SystemLanguage.Faroese : return "fo-FO";
			case SystemLanguage.Finnish : return "fi-FI";
			case SystemLanguage.French : return "fr-FR";
			case SystemLanguage.German : return "de-DE";
			case SystemLanguage.Greek : return "el-GR";
			case SystemLanguage.Hebrew : return "he-IL";
			case SystemLanguage.Hungarian : return "hu-HU";
			case SystemLanguage.Icelandic : return "is-IS";
			case SystemLanguage.Indonesian : return "id-ID";
			case SystemLanguage.Italian : return "it-IT";
			case SystemLanguage.Japanese : return "ja-JP";
			case SystemLanguage.Korean : return "ko-KR";
			case SystemLanguage.Latvian : return "lv-LV";
			case SystemLanguage.Lithuanian : return "lt-LT";
			case SystemLanguage.Norwegian : return "nb-NO";
			case SystemLanguage.Polish : return "pl-PL";
			case SystemLanguage.Portuguese : return "pt-PT";
			case SystemLanguage.Romanian : return "ro-RO";
			case SystemLanguage.Russian : return "ru-RU";
			case SystemLanguage.SerboCroatian : return "sr-Cyrl-BA";
			case SystemLanguage.Slovak : return "sk-SK";
			case SystemLanguage.Slovenian : return "sl-SI";
			case SystemLanguage.Spanish : return "es-ES";
			case SystemLanguage.Swedish : return "sv-SE";
			case SystemLanguage.Thai : return "th-TH";
			case SystemLanguage.Turkish : return "tr-TR";
			case SystemLanguage.Ukrainian : return "uk-UA";
			case SystemLanguage.Vietnamese : return "vi-VN";
			case SystemLanguage.Unknown : return "en-US";
			}
			return "en-US";
		}
	}

	#region --- Contribution

	/// <summary>
	/// These static checks query the contribution service each time they are called. Their results
	/// go into the item-window page JSON.
	/// </summary>
	private static bool isUseTwitter() {
		return GARRIREXRacing.service.contributionService.IsSupportTweet();
	}
	private static bool isUseFacebook() {
		return GARRIREXRacing.service.contributionService.IsSupportFacebook();
	}

	private void requestPostTwitter(string message, string url) {
		
		var req = new ShowTweetComposer.Request();
		req.message = message;
		req.url = url;
		// Only a callback without an error forwards the composer result. On an error the callback
		// does nothing, so the page stays as it is.
		GARRIREXRacing.service.contributionService.ShowTweetComposer(req, (response, err) => {
			if(err == AsyncRequestError.None) {
				responsePostMessage(response.result, SNSType.twitter);
			}
		});
	}
	private void requestPostFacebook(string message, string url) {
		
		var req = new ShowFacebookComposer.Request();
		req.message = message;
		req.url = url;
		GARRIREXRacing.service.contributionService.ShowFacebookComposer(req, (response, err) => {
			if(err == AsyncRequestError.None) {
				responsePostMessage(response.result, SNSType.facebook);
			}
		});
	}

	/// <summary>
	/// A true result starts the server contribution for the same SNS. A false result shows the
	/// error page with SNSErrorCancel as text, that is "1".
	/// </summary>
	private void responsePostMessage(bool result, SNSType type) {
		if(result)
		{
			//成功
			requestSNSContribution(type);
		}
		else
		{
			int statusCode = SNSErrorCancel;
			webController.ErrorPage(statusCode.ToString());
		}
	}
	
	private const int SNSErrorMisc = -1;
	private const int SNSErrorCannotPost = 0;
	private const int SNSErrorCancel = 1;

	#endregion

	#region --- SNS Contribution
	
	/// <summary>
	/// Maps the local SNSType to the request's Type. Any other value returns before openSendPacket,
	/// so no packet is opened.
	/// </summary>
	private void requestSNSContribution(SNSType type) {
		var req = new UserItemsSnsContribution.Request();
		req.reference = GARRIREXRacing.instance.playerData;
		switch(type) {
		case SNSType.twitter:
			req.type = UserItemsSnsContribution.Request.Type.Twitter;
			break;
		case SNSType.facebook:
			req.type = UserItemsSnsContribution.Request.Type.Facebook;
			break;
		default:
			return;
		}
		//サーバ通信準備
		openSendPacket(req, sendSNSContribution);
	}
	private void sendSNSContribution(UserItemsSnsContribution.Request request) {
		GARRIREXRacing.service.bsConnection.UserItemsSnsContribution(request, callbackSNSContribution);
	}
	private void callbackSNSContribution(UserItemsSnsContribution.Response response, AsyncRequestError err) {
		if(err == AsyncRequestError.None) {
			closeSendPacket();
			
			// The response is converted first. The share is then reported to the advertise
			// service, before the next page is shown.
			string trimmedJsonString = ViewJson.Converter.ToUserItemsSnsContribution(response);
			GARRIREXRacing.service.advertiseService.SendShareSocialNetwork();
			webController.NextPage(trimmedJsonString);
		}
		else {
			handleRequestError(err, null);
		}
	}

	#endregion
}
