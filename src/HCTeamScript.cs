/*
 * Handles web-view UI events for the team screens: registering a team name with theme ids,
 * registering three kinds of team text, and loading or saving two sort settings kept in
 * OutGamePlayerPrefs. Text events decode Base64 input and validate it locally, then run a two-step
 * server exchange. A register call returns a temporary message id, and one second later a verify
 * call is sent with that id. A Checking status schedules retrySendPacket two seconds later. Each
 * step opens a send with openSendPacket and a send method that records the time before calling
 * bsConnection.
 */
using System;
using System.Collections.Generic;

public class HCTeamScript : htmlSortControllerBase
{
	/// <summary>
	/// Each event ID is passed to UIManagerScript with its handler, in both AddEventHandler and
	/// RemoveEventHandler.
	/// </summary>
	const string eventIDTeamRegist = "OnTeamRegist";

	const string eventIDTeamChatRegist = "OnTeamChatRegist";
	const string eventIDTeamIntroductionCommentRegist = "OnTeamIntroductionCommentRegist";
	const string eventIDTeamInformationCommentRegist = "OnTeamInformationCommentRegist";

	const string eventIDLoadSearchSort = "OnLoadTeamSearchSort";
	const string eventIDSaveSearchSort = "OnSaveTeamSearchSort";
	const string eventIDLoadMemberSort = "OnLoadTeamMemberSort";
	const string eventIDSaveMemberSort = "OnSaveTeamMemberSort";

	/// <summary>
	/// Lengths are compared with string.Length after Base64 decoding, and a value exactly at the
	/// limit is accepted, since the checks use &lt;=.
	/// </summary>
	const int MaxTeamNameLength = 10;
	const int MaxTeamChatLength = 30;
	const int MaxTeamIntroductionCommentLength = 28;
	const int MaxTeamInformationCommentLength = 30;

	void OnTeamRegist(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, true);
		
		string text;
		int[] theme_ids;
		// The parse helpers receive the per-key error codes, and this method itself only returns
		// when any exception is thrown, so nothing is requested.
		try
		{
			ParseStringErrCodes text_errcodes;
			text_errcodes.KeyNotFound = WebViewErrorCode.TeamRegistTextNotFound;
			text_errcodes.InvalidCast = WebViewErrorCode.TeamRegistTextInvalidCast;
			text = ParseString(args, "text", text_errcodes);
			ParseArrayErrorCodes theme_ids_errcodes;
			theme_ids_errcodes.KeyNotFound = WebViewErrorCode.TeamRegistThemeIdsNotFound;
			theme_ids_errcodes.InvalidCast = WebViewErrorCode.TeamRegistThemeIdsInvalidCast;
			theme_ids = ParseArray<int>(args, "theme_ids", theme_ids_errcodes);
		}
		catch (Exception)
		{
			return;
		}
		// Decoding happens before every check, so the limits count decoded characters. For
		// example, a 10-character name reaches requestTeamRegister, while an 11-character one gets
		// TeamRegistTextLengthOver.
		text = CheckString.DecodeBase64(text);
		// The checks run in this order: blank first, then invalid text, then length. Only the
		// first failing rule is reported.
		if (CheckString.IsNullOrWhiteSpace(text))
		{
			showRegistError(WebViewErrorCode.TeamRegistTextLengthZero);
		}
		else if (CheckString.IsInvalidString(text))
		{
			showRegistError(WebViewErrorCode.TeamRegistTextInvalidText);
		}
		else if (text.Length <= MaxTeamNameLength)
		{
			requestTeamRegister(text, theme_ids);
		}
		else
		{
			showRegistError(WebViewErrorCode.TeamRegistTextLengthOver);
		}
	}

	void OnTeamChatRegist(IDictionary<string, object> args)
	{
		// Chat is the only text that passes permitEmpty as false, so a blank chat is rejected.
		// Both comment kinds keep the default of true.
		OnTeamStringRegist(args, MaxTeamChatLength, "team_chat/register", "team_chat/verify", false);
	}

	void OnTeamIntroductionCommentRegist(IDictionary<string, object> args)
	{
		OnTeamStringRegist(args, MaxTeamIntroductionCommentLength, "team_option/introduction_comment_register", "team_option/introduction_comment_verify");
	}

	void OnTeamInformationCommentRegist(IDictionary<string, object> args)
	{
		OnTeamStringRegist(args, MaxTeamInformationCommentLength, "team/information_comment_register", "team/information_comment_verify");
	}

	/// <summary>
	/// This is shared validation for the three team text kinds. The two API names travel inside the
	/// request, and the register response echoes apiNameVerify back, so the verify step calls the
	/// matching endpoint.
	/// </summary>
	void OnTeamStringRegist(IDictionary<string, object> args, int length, string apiNameRegister, string apiNameVerify, bool permitEmpty = true)
	{
		OnUIEventHandlerBase(args, true);

		string comment;
		try
		{
			ParseStringErrCodes comment_errcodes;
			comment_errcodes.KeyNotFound = WebViewErrorCode.TeamStringRegistCommentNotFound;
			comment_errcodes.InvalidCast = WebViewErrorCode.TeamStringRegistCommentInvalidCast;
			comment = ParseString(args, "comment", comment_errcodes);
		}
		catch (Exception)
		{
			return;
		}
		comment = CheckString.DecodeBase64(comment);
		if (CheckString.IsNullOrWhiteSpace(comment))
		{
			if (permitEmpty)
			{
				//空白の文字列は赤文字になってしまうので、スペースを 1 個いれるようにする
				comment = " ";
			}
			else
			{
				// The return is needed because falling through would run the invalid-text and
				// length checks on the blank comment and could start a request.
				showRegistError(WebViewErrorCode.TeamStringRegistCommentLengthZero);
				return;
			}
		}
		// A comment replaced by a single space still goes through this check, and its length of 1
		// is within every limit used here.
		if (CheckString.IsInvalidString(comment))
		{
			showRegistError(WebViewErrorCode.TeamStringRegistCommentInvalidText);
		}
		else if (comment.Length <= length)
		{
			requestTeamStringRegister(comment, apiNameRegister, apiNameVerify);
		}
		else
		{
			showRegistError(WebViewErrorCode.TeamStringRegistCommentLengthOver);
		}
	}

	void OnLoadSeachSort(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, false);
		
		// The stored search sort setting is turned into a response and handed to NextPage.
		var response = makeLoadSortResponseJaon(OutGamePlayerPrefs.teamSearch);
		htmlControllerBase.webController.NextPage(response);
	}

	void OnSaveSeachSort(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, false);
		
		// The field is passed by ref, so the parsed values are written straight into the prefs
		// field. NextPage is then given no payload.
		ParseSaveSortArgument(args, ref OutGamePlayerPrefs.teamSearch);
		
		htmlControllerBase.webController.NextPage(null);
	}

	void OnLoadMemberSort(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, false);
		
		var response = makeLoadSortResponseJaon(OutGamePlayerPrefs.teamMember);
		htmlControllerBase.webController.NextPage(response);
	}

	void OnSaveMemberSort(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, false);
		
		ParseSaveSortArgument(args, ref OutGamePlayerPrefs.teamMember);
		
		htmlControllerBase.webController.NextPage(null);
	}
	
	void requestTeamRegister(string text, int[] theme_ids)
	{
		var request = new JalvoDex.Protocol.TeamRegister.Request();
		request.text = text;
		request.themeIds = theme_ids;
		// The request and sendTeamRegister are handed to openSendPacket. The send method is the
		// one that contacts the server.
		openSendPacket(request, sendTeamRegister);
	}

	void sendTeamRegister(JalvoDex.Protocol.TeamRegister.Request request)
	{
		// The time is recorded before every server call in this class.
		recordCurrentTime();
		GARRIREXRacing.service.bsConnection.TeamRegister(request, callbackTeamRegister);
	}

	void callbackTeamRegister(JalvoDex.Protocol.TeamRegister.Response response, AsyncRequestError err)
	{
		if (err == AsyncRequestError.None)
		{
			closeSendPacket();
			// The send is closed first because the verify step opens its own. The verify step uses
			// the tempMessageId and themeIds from the response, not the values the user entered,
			// and starts after a one-second delay.
			startRecordDelayExec(1f, () => requestTeamVerify(response.tempMessageId, response.themeIds));
		}
		else
		{
			// A transport error skips the verify step entirely.
			handleRequestError(err, null);
		}
	}
	
	void requestTeamVerify(string message_id, int[] theme_ids)
	{
		var request = new JalvoDex.Protocol.TeamVerify.Request();
		request.tempMessageId = message_id;
		request.themeIds = theme_ids;
		openSendPacket(request, sendTeamVerify);
	}
	
	void sendTeamVerify(JalvoDex.Protocol.TeamVerify.Request request)
	{
		recordCurrentTime();
		GARRIREXRacing.service.bsConnection.TeamVerify(request, callbackTeamVerify);
	}
	
	void callbackTeamVerify(JalvoDex.Protocol.TeamVerify.Response response, AsyncRequestError err)
	{
		if (err == AsyncRequestError.None)
		{
			// Success, Error, BanWord and TooLongWord each close the send before continuing.
			// Checking leaves the send open.
			switch (response.status)
			{
				case JalvoDex.Protocol.TeamVerify.Response.Status.Success:
					closeSendPacket();
					// On success the response is converted to view JSON for the next page.
					htmlControllerBase.webController.NextPage(ViewJson.Converter.ToTeamVerify(response));
					break;
				case JalvoDex.Protocol.TeamVerify.Response.Status.Checking:
					// Each further Checking reply schedules another call two seconds later, so
					// polling continues until another status arrives.
					startRecordDelayExec(2f, retrySendPacket);
					break;
				case JalvoDex.Protocol.TeamVerify.Response.Status.Error:
					closeSendPacket();
					showRegistError(WebViewErrorCode.TeamRegistTextFailed);
					break;
				case JalvoDex.Protocol.TeamVerify.Response.Status.BanWord:
					closeSendPacket();
					showRegistError(WebViewErrorCode.TeamRegistTextNGWord);
					break;
				case JalvoDex.Protocol.TeamVerify.Response.Status.TooLongWord:
					closeSendPacket();
					// A server-side TooLongWord uses the same error code as the local length
					// check.
					showRegistError(WebViewErrorCode.TeamRegistTextLengthOver);
					break;
			}
		}
		else
		{
			handleRequestError(err, null);
		}
	}

	void requestTeamStringRegister(string comment, string api_name_register, string api_name_verify)
	{
		var request = new JalvoDex.Protocol.TeamStringRegister.Request();
		request.comment = comment;
		request.apiNameRegister = api_name_register;
		request.apiNameVerify = api_name_verify;
		openSendPacket(request, sendTeamStringRegister);
	}

	void sendTeamStringRegister(JalvoDex.Protocol.TeamStringRegister.Request request)
	{
		recordCurrentTime();
		GARRIREXRacing.service.bsConnection.TeamStringRegister(request, callbackTeamStringRegister);
	}

	void callbackTeamStringRegister(JalvoDex.Protocol.TeamStringRegister.Response response, AsyncRequestError err)
	{
		if (err == AsyncRequestError.None)
		{
			closeSendPacket();
			// The verify endpoint name is taken from the register response rather than from a
			// field of this class.
			startRecordDelayExec(1f, () => requestTeamStringVerify(response.tempMessageId, response.apiNameVerify));
		}
		else
		{
			handleRequestError(err, null);
		}
	}

	void requestTeamStringVerify(string message_id, string api_name_verify)
	{
		var request = new JalvoDex.Protocol.TeamStringVerify.Request();
		request.tempMessageId = message_id;
		request.apiNameVerify = api_name_verify;
		openSendPacket(request, sendTeamStringVerify);
	}
	
	void sendTeamStringVerify(JalvoDex.Protocol.TeamStringVerify.Request request)
	{
		recordCurrentTime();
		GARRIREXRacing.service.bsConnection.TeamStringVerify(request, callbackTeamStringVerify);
	}
	
	void callbackTeamStringVerify(JalvoDex.Protocol.TeamStringVerify.Response response, AsyncRequestError err)
	{
		if (err == AsyncRequestError.None)
		{
			switch (response.status)
			{
				case JalvoDex.Protocol.TeamStringVerify.Response.Status.Success:
					closeSendPacket();
					htmlControllerBase.webController.NextPage(ViewJson.Converter.ToTeamStringVerify(response));
					break;
				case JalvoDex.Protocol.TeamStringVerify.Response.Status.Checking:
					// This mirrors the team-name verify: the send stays open and retrySendPacket
					// is scheduled after two seconds.
					startRecordDelayExec(2f, retrySendPacket);
					break;
				case JalvoDex.Protocol.TeamStringVerify.Response.Status.Error:
					closeSendPacket();
					showRegistError(WebViewErrorCode.TeamStringRegistCommentFailed);
					break;
				case JalvoDex.Protocol.TeamStringVerify.Response.Status.BanWord:
					closeSendPacket();
					showRegistError(WebViewErrorCode.TeamStringRegistCommentNGWord);
					break;
				case JalvoDex.Protocol.TeamStringVerify.Response.Status.TooLongWord:
					closeSendPacket();
					showRegistError(WebViewErrorCode.TeamStringRegistCommentLengthOver);
					break;
			}
		}
		else
		{
			handleRequestError(err, null);
		}
	}

	void showRegistError(WebViewErrorCode err)
	{
		// Whichever button closes the dialog, btn is ignored and the callback goes to ErrorPage
		// with no payload.
		htmlControllerBase.webController.ShowWebViewErrorDialog(err, btn => htmlControllerBase.webController.ErrorPage(null));
	}

	/// <summary>
	/// On enable, the car garage is hidden and the main menu BGM starts.
	/// </summary>
	void OnEnable()
	{
		htmlControllerBase.webController.displayCarGarage(false);
		htmlControllerBase.webController.PlayBGM(WebController.BGM.MenuMain);
	}

	/// <summary>
	/// All eight handlers are registered here. RemoveEventHandler must pass the same ID and method
	/// pairs for the removal to match.
	/// </summary>
	public override void AddEventHandler()
	{
		var uiMgr = UIManagerScript.Instance;
		uiMgr.AddEventHandler(eventIDTeamRegist, OnTeamRegist);
		uiMgr.AddEventHandler(eventIDTeamChatRegist, OnTeamChatRegist);
		uiMgr.AddEventHandler(eventIDTeamIntroductionCommentRegist, OnTeamIntroductionCommentRegist);
		uiMgr.AddEventHandler(eventIDTeamInformationCommentRegist, OnTeamInformationCommentRegist);
		
		uiMgr.AddEventHandler(eventIDLoadSearchSort, OnLoadSeachSort);
		uiMgr.AddEventHandler(eventIDSaveSearchSort, OnSaveSeachSort);
		uiMgr.AddEventHandler(eventIDLoadMemberSort, OnLoadMemberSort);
		uiMgr.AddEventHandler(eventIDSaveMemberSort, OnSaveMemberSort);
	}

	public override void RemoveEventHandler()
	{
		var uiMgr = UIManagerScript.Instance;
		uiMgr.RemoveEventHandler(eventIDTeamRegist, OnTeamRegist);
		uiMgr.RemoveEventHandler(eventIDTeamChatRegist, OnTeamChatRegist);
		uiMgr.RemoveEventHandler(eventIDTeamIntroductionCommentRegist, OnTeamIntroductionCommentRegist);
		uiMgr.RemoveEventHandler(eventIDTeamInformationCommentRegist, OnTeamInformationCommentRegist);
		
		uiMgr.RemoveEventHandler(eventIDLoadSearchSort, OnLoadSeachSort);
		uiMgr.RemoveEventHandler(eventIDSaveSearchSort, OnSaveSeachSort);
		uiMgr.RemoveEventHandler(eventIDLoadMemberSort, OnLoadMemberSort);
		uiMgr.RemoveEventHandler(eventIDSaveMemberSort, OnSaveMemberSort);
	}
}
