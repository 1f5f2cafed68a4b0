/*
 * Handles the avatar-select event. It parses a required integer "avatar_id" and an optional user
 * id string, then sends an AvatarsSelectAvatar request. When the reply arrives without a transport
 * error, the web view moves to the next page.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using JalvoDex.Protocol;

public class HCSelectAvatarScript : htmlControllerBase
{
	private const string eventIDSelect = "OnSelectAvatar";

	private void OnSelect(IDictionary<string, object> args) {
		this.OnUIEventHandlerBase(args, true);

		// パラメータ取得
		int avatarId = 0;
		try {
			htmlControllerBase.ParseIntErrorCodes err;
			err.KeyNotFound = WebViewErrorCode.SelectAvatarIdNotFound;
			err.InvalidCast = WebViewErrorCode.SelectAvatarIdInvalidCast;
			err.Overflow = WebViewErrorCode.SelectAvatarIdOverflow;
			// Missing, non-integer and overflowing values each map to their own error code. Any
			// failure returns before a request is built.
			avatarId = this.ParseInt(args, "avatar_id", err, true);
		}
		catch (Exception) {
			return;	// パラメータ取得失敗時、ここからは抜ける...
		}

		string facebookUserId = null;
		// The return value is ignored, so a missing key does not block the request; whatever
		// TryParseString leaves in the out value is sent.
		this.TryParseString(args, "facebook_user_id", null, out facebookUserId);

		// requestSelectAvatar が呼ばれます
		requestSelectAvatar(avatarId, facebookUserId);
	}

	private void requestSelectAvatar(int id, string fbid) {
		AvatarsSelectAvatar.Request request = new AvatarsSelectAvatar.Request();
		request.avatarId = id;
		request.facebookUserId = fbid;
		openSendPacket(request, sendSelectAvatarPacket);
	}

	private void sendSelectAvatarPacket(AvatarsSelectAvatar.Request request) {
		GARRIREXRacing.service.bsConnection.AvatarsSelectAvatar(request, callbackSelectAvatarPacket);
	}

	// パケット通信 受信完了時のコールバック ...
	private void callbackSelectAvatarPacket(AvatarsSelectAvatar.Response response, AsyncRequestError err) {
		if (err == AsyncRequestError.None) {
			// The response body is not inspected; any reply without a transport error counts as
			// success.
			this.closeSendPacket();
			webController.NextPage(null);
		}
		else {
			this.handleRequestError(err);
			return;
		}
	}

	void OnEnable () {
		htmlControllerBase.webController.displayCarGarage(false);
		htmlControllerBase.webController.PlayBGM(WebController.BGM.MenuMain);
	}

	public override void AddEventHandler() {
		var ui = UIManagerScript.Instance;
		ui.AddEventHandler(eventIDSelect, OnSelect);
	}
	public override void RemoveEventHandler() {
		var ui = UIManagerScript.Instance;
		ui.RemoveEventHandler(eventIDSelect, OnSelect);
	}
}
