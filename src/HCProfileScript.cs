/*
 * Handles two web-view events that submit text: a greeting for the player's own profile, and a
 * board comment addressed to another user. Both paths check the text locally (Base64 decode, blank
 * handling, invalid characters, length) and then send a register request. One second after a good
 * register reply, they send a verify request with the temporary message id the server returned. A
 * verify reply of "Checking" schedules retrySendPacket after two seconds. Success moves the web
 * view to the next page, rejections show an error dialog, and transport errors go to
 * handleRequestError.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using JalvoDex.Protocol;

public class HCProfileScript : htmlControllerBase
{
	/// <summary>
	/// Event ids that AddEventHandler and RemoveEventHandler bind to the two submit handlers.
	/// </summary>
	private const string eventIDCommentRegist = "OnCommentRegist";
	private const string eventIDBoardRegist = "OnBoardCommentRegist";

	/// <summary>
	/// Limits are compared against the decoded string's Length, which counts UTF-16 code units. For
	/// example, a 28-unit greeting is sent but a 29-unit greeting gets LengthOver. The board limit
	/// is 30. The server can still reject longer text with TooLongWord.
	/// </summary>
	private const int MaxCommentLength = 28;
	private const int MaxBoardCommentLength = 30;

#region 自分宛のメッセージ

	// メッセージ登録
	private void OnCommnetRegist(IDictionary<string, object> args) {
		// The base handler runs before any parsing, so it runs even when a parameter is missing
		// and the method returns early.
		this.OnUIEventHandlerBase(args, true);

		// パラメータ取得
		string comment;
		try {
			// The error-code pair tells ParseString which codes belong to a missing or wrongly
			// typed "comment". Any exception from it ends the handler without sending anything.
			ParseStringErrCodes err;
			err.KeyNotFound = WebViewErrorCode.ProfileRegistCommentNotFound;
			err.InvalidCast = WebViewErrorCode.ProfileRegistCommentInvalidCast;
			comment = this.ParseString(args, "comment", err, true);
		}
		catch (Exception) {
			return;	// パラメータ取得失敗時、ここからは抜ける...
		}

		// デコード
		comment = CheckString.DecodeBase64(comment);

		// 文字数が要求値を下回る場合は半角スペースに変換
		if (CheckString.IsNullOrWhiteSpace(comment)) comment = " ";

		// 不正および未対応文字チェック
		if (CheckString.IsInvalidString(comment)) {
			// The checks run in this order: decode, then replace a blank or whitespace-only
			// greeting with one space, then the invalid-character test, then length. Clearing the
			// greeting is therefore allowed, and the single space passes the length test.
			this.showCommentRegistError(WebViewErrorCode.ProfileRegistCommentInvalidText);
		}
		else if (comment.Length <= MaxCommentLength) {
			this.requestGreetingCommentRegister(comment);
		}
		else {
			this.showCommentRegistError(WebViewErrorCode.ProfileRegistCommentLengthOver);
		}
	}

	// 文字列登録要求
	private void requestGreetingCommentRegister(string comment) {
		ProfileGreetingCommentRegister.Request request = new ProfileGreetingCommentRegister.Request();
		request.comment = comment;
		// openSendPacket receives the request together with the method that performs the actual
		// send.
		openSendPacket(request, sendGreetingCommentRegister);
	}

	// パケット送信...
	private void sendGreetingCommentRegister(ProfileGreetingCommentRegister.Request request) {
		this.recordCurrentTime();
		GARRIREXRacing.service.bsConnection.ProfileGreetingCommentRegister(request, callbackGreetingCommentRegister);
	}

	// コールバック...
	private void callbackGreetingCommentRegister(ProfileGreetingCommentRegister.Response response, AsyncRequestError err) {
		if (err == AsyncRequestError.None) {
			// The register packet is closed here because requestGreetingCommentVerify opens a new
			// one through openSendPacket.
			this.closeSendPacket();
			// The lambda captures the response so the verify request can carry its tempMessageId
			// after the one-second delay.
			Action ac = () => { this.requestGreetingCommentVerify(response.tempMessageId); };
			this.startRecordDelayExec(1f, ac);
		}
		else {
			// fatal.
			this.handleRequestError(err);
			return;
		}
	}

	// 文字列チェック要求
	private void requestGreetingCommentVerify(string message_id) {
		ProfileGreetingCommentVerify.Request request = new ProfileGreetingCommentVerify.Request();
		request.tempMessageId = message_id;
		openSendPacket(request, sendGreetingCommentVerify);
	}

	// パケット送信...
	private void sendGreetingCommentVerify(ProfileGreetingCommentVerify.Request request) {
		this.recordCurrentTime();
		GARRIREXRacing.service.bsConnection.ProfileGreetingCommentVerify(request, callbackGreetingCommentVerify);
	}

	// コールバック...
	private void callbackGreetingCommentVerify(ProfileGreetingCommentVerify.Response response, AsyncRequestError err) {
		if (err == AsyncRequestError.None) {
			switch (response.status) {
				case ProfileGreetingCommentVerify.Response.Status.Success:
					this.closeSendPacket();
					htmlControllerBase.webController.NextPage(null);
					break;
				// Checking is the only status that does not call closeSendPacket. The open send
				// stays in place and retrySendPacket is scheduled two seconds later, which repeats
				// while the server keeps answering Checking.
				case ProfileGreetingCommentVerify.Response.Status.Checking:
					this.startRecordDelayExec(2f, retrySendPacket);
					break;
				case ProfileGreetingCommentVerify.Response.Status.Error:
					this.closeSendPacket();
					this.showCommentRegistError(WebViewErrorCode.ProfileRegistCommentFailed);
					break;

				case ProfileGreetingCommentVerify.Response.Status.BanWord:
					this.closeSendPacket();
					this.showCommentRegistError(WebViewErrorCode.ProfileRegistCommentNGWord);
					break;
				case ProfileGreetingCommentVerify.Response.Status.TooLongWord:
					this.closeSendPacket();
					this.showCommentRegistError(WebViewErrorCode.ProfileRegistCommentLengthOver);
					break;
			}
		}
		else {
			// fatal.
			this.handleRequestError(err);
			return;
		}
	}

	// エラーダイアログ
	private void showCommentRegistError(WebViewErrorCode err) {
		// The dialog callback ignores which button was pressed; any press leads to ErrorPage.
		Action<ErrorDialogService.ButtonResult> btnFunc = (ErrorDialogService.ButtonResult btn) => {
			htmlControllerBase.webController.ErrorPage(null);
		};
		htmlControllerBase.webController.ShowWebViewErrorDialog(err, btnFunc);
	}
	#endregion

#region ボードから登録するコメント用

	private static Action<ErrorDialogService.ButtonResult> vd;

	// 文字列登録
	private void OnBoardRegist(IDictionary<string, object> args) {
		// This is the board version of the greeting flow, with a different length limit, error
		// codes and endpoint, plus a target user.
		this.OnUIEventHandlerBase(args, true);

		// パラメータ取得
		string user_id;
		string comment;
		try {
			ParseStringErrCodes err;
			err.KeyNotFound = WebViewErrorCode.ProfileBoardRegistCommentNotFound;
			err.InvalidCast = WebViewErrorCode.ProfileBoardRegistCommentInvalidCast;
			comment = this.ParseString(args, "comment", err, true);

			// The same error-code struct is reused, so both fields are reassigned before parsing
			// "user_id". Its failures then report their own codes.
			err.KeyNotFound = WebViewErrorCode.ProfileBoardRegistUserIDNotFound;
			err.InvalidCast = WebViewErrorCode.ProfileBoardRegistUserIDInvalidCast;
			user_id = this.ParseString(args, "user_id", err, true);
		}
		catch (Exception) {
			return;	// パラメータ取得失敗時、ここからは抜ける...
		}

		// デコード
		comment = CheckString.DecodeBase64(comment);

		// 文字数が要求値を下回る場合はエラー
		if (CheckString.IsNullOrWhiteSpace(comment)) {
			// Unlike the greeting path, a blank board comment is rejected rather than turned into
			// a space.
			this.showCommentRegistError(WebViewErrorCode.ProfileBoardRegistCommentLengthZero);
		}
		// 不正および未対応文字チェック
		else if (CheckString.IsInvalidString(comment)) {
			showCommentRegistError(WebViewErrorCode.ProfileBoardRegistCommentInvalidText);
		}
		else if (comment.Length <= MaxBoardCommentLength) {
			this.requestChatRegister(user_id, comment);
		}
		else {
			this.showCommentRegistError(WebViewErrorCode.ProfileBoardRegistCommentLengthOver);
		}
	}

	// 文字列登録要求
	private void requestChatRegister(string user_id, string comment) {
		FriendChatRegister.Request request = new FriendChatRegister.Request();
		request.targetUserId = user_id;
		request.comment = comment;
		openSendPacket(request, sendChatRegister);
	}

	private void sendChatRegister(FriendChatRegister.Request request) {
		this.recordCurrentTime();
		GARRIREXRacing.service.bsConnection.FriendChatRegister(request, callbackChatRegister);
	}

	private void callbackChatRegister(FriendChatRegister.Response response, AsyncRequestError err) {
		if (err == AsyncRequestError.None) {
			this.closeSendPacket();
			// Verify uses the target user id echoed in the register response, not the one parsed
			// from the page.
			Action ac = () => { this.requestChatVerify(response.targetUserId, response.tempMessageId); };
			this.startRecordDelayExec(1f, ac);
		}
		else {
			// fatal.
			this.handleRequestError(err);
			return;
		}
	}

	// 文字列チェック
	private void requestChatVerify(string user_id, string message_id) {
		FriendChatVerify.Request request = new FriendChatVerify.Request();
		request.targetUserId = user_id;
		request.tempMessageId = message_id;
		openSendPacket(request, sendChatVerify);
	}

	private void sendChatVerify(FriendChatVerify.Request request) {
		this.recordCurrentTime();
		GARRIREXRacing.service.bsConnection.FriendChatVerify(request, callbackChatVerify);
	}

	private void callbackChatVerify(FriendChatVerify.Response response, AsyncRequestError err) {
		if (err == AsyncRequestError.None) {
			switch (response.status) {
				case FriendChatVerify.Response.Status.Success:
					this.closeSendPacket();
					htmlControllerBase.webController.NextPage(null);
					break;
				case FriendChatVerify.Response.Status.Checking:
					// As with the greeting, the send is left open and retried every two seconds
					// while the status stays Checking.
					this.startRecordDelayExec(2f, retrySendPacket);
					break;
				case FriendChatVerify.Response.Status.Error:
					this.closeSendPacket();
					this.showCommentRegistError(WebViewErrorCode.ProfileBoardRegistCommentFailed);
					break;

				case FriendChatVerify.Response.Status.BanWord:
					this.closeSendPacket();
					this.showCommentRegistError(WebViewErrorCode.ProfileBoardRegistCommentNGWord);
					break;
				case FriendChatVerify.Response.Status.TooLongWord:
					this.closeSendPacket();
					this.showCommentRegistError(WebViewErrorCode.ProfileBoardRegistCommentLengthOver);
					break;
			}
		}
		else {
			// fatal.
			this.handleRequestError(err);
			return;
		}
	}
#endregion

	/// <summary>
	/// Each time this controller is enabled, it hides the car garage and switches to the main menu
	/// music.
	/// </summary>
	void OnEnable () {
		htmlControllerBase.webController.displayCarGarage(false);
		htmlControllerBase.webController.PlayBGM(WebController.BGM.MenuMain);
	}

	/// <summary>
	/// Both handlers are registered under their event ids. RemoveEventHandler must pass the same
	/// methods so the delegates compare equal and are removed.
	/// </summary>
	public override void AddEventHandler() {
		var ui = UIManagerScript.Instance;
		ui.AddEventHandler(eventIDCommentRegist, OnCommnetRegist);
		ui.AddEventHandler(eventIDBoardRegist, OnBoardRegist);
	}
	public override void RemoveEventHandler() {
		var ui = UIManagerScript.Instance;
		ui.RemoveEventHandler(eventIDCommentRegist, OnCommnetRegist);
		ui.RemoveEventHandler(eventIDBoardRegist, OnBoardRegist);
	}
}
