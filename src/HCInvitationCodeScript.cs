/*
 * Serves the invitation code web page. It takes a typed invitation code, normalises it to ASCII
 * digits and sends it to the server. It also shares a message by mail, Twitter or Facebook, and
 * reports which of those services the device supports. Each web view event name is bound in
 * AddEventHandler to one handler, and results go back to the page through webController.NextPage
 * or ErrorPage. The code request uses the open, send, callback cycle: openSendPacket, then
 * sendInvitationCodePacket, then callbackInvitationCodePacket.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using ContributionService;
using static ContributionService.Protocol.ShowTweetComposer;

public class HCInvitationCodeScript : htmlControllerBase
{
	const string eventIDInput = "OnInputInvitationCode";
	const string eventIDPost = "OnPostInvitationCode";
	const string eventIDShowPage = "OnShowInvitationCodePage";
	//-------------------------------------------------------------
	void OnInput(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args,true);
		
		string code;

		// A missing or non-string code ends the handler here, and this method sends no page
		// response.
		try
		{
			ParseStringErrCodes pErr1 = new ParseStringErrCodes();
			pErr1.KeyNotFound = WebViewErrorCode.InvitationCodeInputCodeNotFound;
			pErr1.InvalidCast = WebViewErrorCode.InvitationCodeInputCodeInvalidCast;
			code = ParseString(args, "code", pErr1);
		}
		catch (Exception)
		{
			return;
		}
		
		//全角を半角に変換する
		code = this.ValidateInvitaionCodeString(code);
		
		// A null result means some character was neither an ASCII nor a full-width digit, so the
		// page gets the parameterless failure JSON and nothing is sent. An empty input comes back
		// as an empty string, which is not null and is sent as a request.
		if (code != null)
		{
			this.requestInvitationCode(code);
		}
		else
		{
			//失敗レスポンス生成
			string resultJson = ViewJson.Converter.ToInputInvitationCodeResult();
			//NextPage → javascript:FlashCallback
			webController.NextPage(resultJson);
		}
		
	}
	//-------------------------------------------------------------
	void OnPost(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args,true);

		PostType postType;
		string message;
		string url;
		
		try
		{
			ParseEnumErrorCodes pErr1 = new ParseEnumErrorCodes();
			pErr1.KeyNotFound = WebViewErrorCode.InvitationCodePostPostNotFound;
			pErr1.InvalidCast = WebViewErrorCode.InvitationCodePostPostInvalidCast;
			pErr1.Argument    = WebViewErrorCode.InvitationCodePostPostArgument;
			postType = ParseEnum<PostType>(args, "post", pErr1);

			ParseStringErrCodes pErr2 = new ParseStringErrCodes();
			pErr2.KeyNotFound    = WebViewErrorCode.InvitationCodePostMessageNotFound;
			pErr2.InvalidCast    = WebViewErrorCode.InvitationCodePostMessageInvalidCast;
			message = ParseString(args, "message", pErr2);
			// url is read with TryParseString and a null fallback, unlike post and message, so it
			// has no error codes of its own.
			TryParseString(args, "url", null, out url);
		}
		catch (Exception)
		{
			return;
		}

		switch (postType)
		{
		case PostType.mail:
			// title is read only for mail, with an empty string as its fallback, and is escaped in
			// postMail.
			string title;
			TryParseString(args, "title", string.Empty, out title);
			this.postMail(title, message);
			break;
		case PostType.twitter:
			this.postTwitter(message, url);
			break;
		case PostType.facebook:
			this.postFacebook(message, url);
			break;
		// Any PostType value other than the three named members reaches this branch and is
		// reported as a fatal web view error with the bad-post-argument code.
		default:
			webController.WebViewFatalError(WebViewErrorCode.InvitationCodePostPostArgument, true);
			return;
		}
	}
	//-------------------------------------------------------------
	void OnShowPage(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args,false);
		
		string responseJson = this.GetShowPageResponseJson();
		
		webController.NextPage(responseJson);
	}
	//-------------------------------------------------------------
	private void requestInvitationCode(string code)
	{
		// パケットを開く
		var request = new JalvoDex.Protocol.UsersInputInvitationCode.Request();
		request.invitationCode = code;
		
		this.openSendPacket(request, sendInvitationCodePacket);
	}

	//-------------------------------------------------------------
	// パケットを送る
	private void sendInvitationCodePacket(JalvoDex.Protocol.UsersInputInvitationCode.Request request)
	{
		// レスポンスのコールバックを登録してパケットを送る
		GARRIREXRacing.service.bsConnection.UsersInputInvitationCode(
			request, callbackInvitationCodePacket);
	}

	//-------------------------------------------------------------
	private void callbackInvitationCodePacket(JalvoDex.Protocol.UsersInputInvitationCode.Response response, AsyncRequestError err)
	{
		// 成功
		if (err == AsyncRequestError.None)
		{
			// The packet is closed only on success; other errors go to handleRequestError without
			// this call.
			this.closeSendPacket();

			string resultJson = ViewJson.Converter.ToInputInvitationCodeResult(response);
			webController.NextPage(resultJson);
		}
		// API リクエストエラー
		else
		{
			this.handleRequestError(err);
		}
	}
	//-------------------------------------------------------------
	private string ValidateInvitaionCodeString(string s)
	{
		// Returns the code with each full-width digit U+FF10 to U+FF19 mapped to its ASCII digit,
		// or null at the first other character. Full-width one is 0xFF11; 0xFF11 minus 0xFF10 is
		// 1, plus '0' gives '1', so full-width one, full-width two, then ASCII 3 becomes "123".
		StringBuilder sb = new StringBuilder(s.Length);
		
		foreach (char c in s)
		{
			Boolean isOk = false;
			if ( ('0' <= c && c <= '9') )
			{
				sb.Append(c);
				isOk = true;
			}
			if ( (0xFF10 <= c && c <= 0xFF19) )
			{
				// 全角の０−９
				int c2 = c - 0xFF10 + '0';
				sb.Append((char) c2);
				isOk = true;
			}
			
			if(!isOk)
			{
				return null;
			}
		}
		
		return sb.ToString();
	}
	//-------------------------------------------------------------
	enum PostType
	{
		mail = 0,
		twitter = 1,
		facebook = 2,
	}
	//-------------------------------------------------------------
	private void postMail(string title, string message)
	{
		// メーラー起動
		StringBuilder sb = new StringBuilder(1024);
		// The address part is left empty, so only the subject and body are filled in.
		// EscapeDataString percent-encodes spaces and ampersands so they cannot split the query.
		sb.Append("mailto:");
		sb.Append("?subject=").Append(Uri.EscapeDataString(title));
		sb.Append("&body=").Append(Uri.EscapeDataString(message));
		
		Application.OpenURL(sb.ToString());
		
		// NextPage runs right after OpenURL, without waiting for the mail client.
		webController.NextPage(null);
	}
	//-------------------------------------------------------------
	private void postTwitter(string message, string url)
	{
		IContributionService service = GARRIREXRacing.service.contributionService;
		// When tweeting is unsupported the page gets ErrorPage at once. Otherwise the page moves
		// on only inside the composer callback: NextPage when response.result is true, ErrorPage
		// when it is false.
		if (service.IsSupportTweet())
		{
			var request = new Request();
			request.message = message;
			request.url = url;
			service.ShowTweetComposer(request, (response, err) =>
				                          {
				if (err == AsyncRequestError.None)
				{
					// 成功
					if (response.result)
						webController.NextPage(null);
					else
						webController.ErrorPage(null);// 投稿失敗
				}
			});
		}
		else
		{
			webController.ErrorPage(null);// Twitter未対応
		}
	}
	//-------------------------------------------------------------
	private void postFacebook(string message, string url)
	{
		IContributionService service = GARRIREXRacing.service.contributionService;
		if (service.IsSupportFacebook())
		{

			var request = new ContributionService.Protocol.ShowFacebookComposer.Request();
			request.message = message;
			request.url = url;
			service.ShowFacebookComposer(request, (response, err) =>
				                             {
				if (err == AsyncRequestError.None)
				{
					// 成功
					if (response.result)
						webController.NextPage(null);
					else
						webController.ErrorPage(null);// 投稿失敗
				}
			});
		}
		else
		{
			webController.ErrorPage(null);// Facebook未対応
		}
	}
	//-------------------------------------------------------------
	class ResponseShowPage
	{
		/// <summary>
		/// These fields are serialized under these names for the page, and each holds 1 or -1 from
		/// GetPostSupportValue.
		/// </summary>
		public int can_post_twitter;
		public int can_post_facebook;
	};
	//-------------------------------------------------------------
	private string GetShowPageResponseJson()
	{
		ResponseShowPage p = new ResponseShowPage();

		var contribution = GARRIREXRacing.service.contributionService;
		p.can_post_twitter = this.GetPostSupportValue(contribution.IsSupportTweet());
		p.can_post_facebook = this.GetPostSupportValue(contribution.IsSupportFacebook());
				
		string json;
		// A serialization failure yields an empty string instead of an exception, so OnShowPage
		// still calls NextPage.
		try
		{
			json = JsonHelper.Serialize(p);
		}
		catch (Exception)
		{
			json = string.Empty;
		}
		return json;
	}
	//-------------------------------------------------------------
	private int GetPostSupportValue(bool support)
	{
		// Unsupported maps to -1, so the page never sees 0 for these flags.
		return support ? 1 : -1;
	}
	//-------------------------------------------------------------

	public override void AddEventHandler()
	{
		var instance = UIManagerScript.Instance;

		instance.AddEventHandler(eventIDInput, OnInput);
		instance.AddEventHandler(eventIDPost, OnPost);
		instance.AddEventHandler(eventIDShowPage, OnShowPage);
	}
	public override void RemoveEventHandler()
	{
		var instance = UIManagerScript.Instance;

		instance.RemoveEventHandler(eventIDInput, OnInput);
		instance.RemoveEventHandler(eventIDPost, OnPost);
		instance.RemoveEventHandler(eventIDShowPage, OnShowPage);
	}
}
