/*
 * Runs the present-box web screens: pending presents by category and page, receiving one present
 * or a whole page of them, and the history of received presents. Fetches are asynchronous. Request
 * methods set the cached data to null and send a packet, callbacks fill userPresentBox or
 * userPresentRecieved, and coroutines poll each frame until the field is non-null before
 * rendering. Pages are built by Converter and sent with NextPage, and server errors go to
 * handleRequestError. The current page number and category are kept in fields, so refreshes after
 * a receive or after closing the failure window return to the same view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JalvoDex.Protocol;
using ViewJson;
using Logger = UnityLogger.Logger;

public class HCPresentBoxScript : htmlControllerBase
{
	private const string eventIDShow = "OnShowPresentBox";
	private const string eventIDPage = "OnPagePresentBox";
	private const string eventIDReceive = "OnReceivePresentBox";
	private const string eventIDReceiveBulk = "OnReceivePresentBoxBulk";
	private const string eventIDCloseFailWindow = "OnClosePresentBoxFailWindow";
	private const string eventIDShowHistory = "OnShowPresentBoxHistory";

	/// <summary>
	/// Page numbers start at 1, and this value is the default when no page argument parses.
	/// </summary>
	private const int startPageNo = 1;
	private int presentBoxPageNo = startPageNo;
	private ViewJson.UserPresents userPresentBox;
	private PlayerDataScript.UserPresentsCategory presentBoxCategory;
	/// <summary>
	/// Received-history data: null until its callback stores it, and cleared on each history
	/// request and on disable.
	/// </summary>
	private ViewJson.UserPresntsReceivedInfo userPresentRecieved;
	private PlayerDataScript.UserPresentsCategory historyCategory;

	private void OnShow(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, true);
		PlayerDataScript.UserPresentsCategory category = PlayerDataScript.UserPresentsCategory.All;
		if(args != null) {
			// Category is optional and defaults to All.
			TryParseEnum(args, "category", PlayerDataScript.UserPresentsCategory.All, out category);
		}
		// The request sets userPresentBox to null before the coroutine starts, so the wait cannot
		// finish on stale data. The page renders only after the callback stores fresh data.
		requestGetPresentBoxInfo(category);
		StartCoroutine(waitGetUserPresentBoxInfo(delegate () {
			// js側には渡さないので、処理が終わった後に普通に設定しておく
			presentBoxCategory = category;
			presentBoxPageNo = startPageNo;
			ShowPresentBoxPage(startPageNo, category);
		}));
	}

	private void OnPage(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, true);
		int page = startPageNo;
		if(args != null) {
			PlayerDataScript.UserPresentsCategory category;
			// Nothing is fetched here, so the wait ends as soon as box data exists. The category
			// changes only when the argument parses, and the page falls back to 1.
			if(TryParseEnum(args, "category", PlayerDataScript.UserPresentsCategory.All, out category)) {
				presentBoxCategory = category;
			}
			TryParseInt(args, "page", startPageNo, out page);
		}
		StartCoroutine(waitGetUserPresentBoxInfo(delegate () {
			// js側には渡さないので、処理が終わった後に普通に設定しておく
			presentBoxPageNo = page;
			ShowPresentBoxPage(page, presentBoxCategory);
		}));
	}

	private void OnReceive(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, true);
		int id;
		try {
			ParseIntErrorCodes idec;
			idec.KeyNotFound = WebViewErrorCode.PresentBoxReceiveIdNotFound;
			idec.InvalidCast = WebViewErrorCode.PresentBoxReceiveIdInvalidCast;
			idec.Overflow = WebViewErrorCode.PresentBoxReceiveIdOverflow;
			id = ParseInt(args, "present_id", idec, true);
		}
		catch(System.Exception) {
			return;
		}
		// A single id is wrapped in an array and sent with the same request that bulk receiving
		// uses.
		requestPresentBoxRecieve(new int[]{id});
	}

	private void OnReceiveBulk(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, true);
		PlayerDataScript.UserPresentsCategory category;
		int page;
		try {
			ParseEnumErrorCodes cerc;
			cerc.KeyNotFound = WebViewErrorCode.PresentBoxReceiveBulkCategoryNotFound;
			cerc.InvalidCast = WebViewErrorCode.PresentBoxReceiveBulkCategoryInvalidCast;
			cerc.Argument = WebViewErrorCode.PresentBoxReceiveBulkCategoryArgument;
			category = ParseEnum<PlayerDataScript.UserPresentsCategory>(args, "category", cerc, true);
			ParseIntErrorCodes ierc;
			ierc.KeyNotFound = WebViewErrorCode.PresentBoxReceiveBulkPageNotFound;
			ierc.InvalidCast = WebViewErrorCode.PresentBoxReceiveBulkPageInvalidCast;
			ierc.Overflow = WebViewErrorCode.PresentBoxReceiveBulkPageOverflow;
			page = ParseInt(args, "page", ierc, true);
		}
		catch(System.Exception) {
			return;
		}
		// The ids come from the cached box for the page and category sent by the page, not from
		// the stored fields. An empty result re-renders the current view with no request.
		int[] ids = userPresentBox.GetPresentNumbers(page, category);
		if(ids.Length > 0) {
			requestPresentBoxRecieve(ids);
		}
		else {
			ShowPresentBoxPage(presentBoxPageNo, presentBoxCategory);
		}
	}

	private void OnCloseFailWindow(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, true);
		ShowPresentBoxPage(presentBoxPageNo, presentBoxCategory);
	}

	private void OnShowHistory(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, true);
		// reset stays true only when neither category nor page parses, as on a first opening. Only
		// then is the history refetched, with the category back at All. Paging and category
		// changes reuse the cached history.
		bool reset = true;
		int page = startPageNo;
		if(args != null) {
			PlayerDataScript.UserPresentsCategory category;
			if(TryParseEnum(args, "category", PlayerDataScript.UserPresentsCategory.All, out category)) {
				historyCategory = category;
				reset = false;
			}
			if(TryParseInt(args, "page", startPageNo, out page)) {
				reset = false;
			}
		}
		if(reset) {
			historyCategory = PlayerDataScript.UserPresentsCategory.All;
			requestGetPresentBoxRecievedInfo();
		}
		StartCoroutine(waitGetUserPresentBoxRecievedInfo(delegate () {
			ShowPresentBoxHistoryPage(page, historyCategory);
		}));
	}

	private void requestGetPresentBoxInfo(PlayerDataScript.UserPresentsCategory category)
	{
		var request = new UserPresentsGetPresentsInfo.Request();
		request.category = category;
		userPresentBox = null;
		openSendPacket(request, sendGetPresentBoxInfoPacket);
	}

	private void sendGetPresentBoxInfoPacket(UserPresentsGetPresentsInfo.Request request)
	{
		GARRIREXRacing.service.bsConnection.UserPresentsGetPresentsInfo(
			request, callbackGetPresentBoxInfoPacket);
	}

	private void callbackGetPresentBoxInfoPacket(UserPresentsGetPresentsInfo.Response response, AsyncRequestError err)
	{
		if((int)err == 0) {
			closeSendPacket();
			userPresentBox = Converter.GetPresentBox(response);
		}
		else {
			handleRequestError(err, null);
		}
	}

	private void requestPresentBoxRecieve(int[] ids)
	{
		var request = new UserPresentsReceive.Request();
		request.presentNo = ids;
		request.reference = GARRIREXRacing.instance.playerData;
		openSendPacket(request, sendPresentBoxRecievePacket);
	}

	private void sendPresentBoxRecievePacket(UserPresentsReceive.Request request)
	{
		GARRIREXRacing.service.bsConnection.UserPresentsReceive(
			request, callbackPresentBoxRecievePacket);
	}

	private void callbackPresentBoxRecievePacket(UserPresentsReceive.Response response, AsyncRequestError err)
	{
		if((int)err == 0) {
			closeSendPacket();
			// If MarkReceived returns true, the current page is refreshed. Otherwise failure JSON
			// is shown as an error page, and closing it raises the event handled by
			// OnCloseFailWindow, which re-renders the stored page.
			if(userPresentBox.MarkReceived(response)) {
				ShowPresentBoxPage(presentBoxPageNo, presentBoxCategory);
			}
			else {
				string json = Converter.ToPresentBoxReceiveFail(userPresentBox, response);
				webController.ErrorPage(json);
			}
		}
		else {
			handleRequestError(err, null);
		}
	}

	private void requestGetPresentBoxRecievedInfo()
	{
		var request = new UserPresentsGetReceivedInfo.Request();
		userPresentRecieved = null;
		openSendPacket(request, sendGetPresentBoxRecievedInfoPacket);
	}

	private void sendGetPresentBoxRecievedInfoPacket(UserPresentsGetReceivedInfo.Request request)
	{
		GARRIREXRacing.service.bsConnection.UserPresentsGetReceivedInfo(
			request, callbackGetPresentBoxRecievedInfoPacket);
	}

	private void callbackGetPresentBoxRecievedInfoPacket(UserPresentsGetReceivedInfo.Response response, AsyncRequestError err)
	{
		if((int)err == 0) {
			closeSendPacket();
			userPresentRecieved = Converter.GetPresentBoxReceivedInfo(response);
		}
		else {
			handleRequestError(err, null);
		}
	}

	private IEnumerator waitGetUserPresentBoxInfo(System.Action action)
	{
		// Polls once per frame with no time limit. After a failed request the field stays null,
		// and the action waits for a later successful fetch.
		while(userPresentBox == null) {
			yield return null;
		}
		action();
	}

	private void ShowPresentBoxPage(int page, PlayerDataScript.UserPresentsCategory category)
	{
		// Without data, only a warning is logged and no page is sent.
		if(userPresentBox != null) {
			string json = Converter.ToPresentBox(userPresentBox, page, category);
			webController.NextPage(json);
		}
		else {
			Logger.W("showing presentBox page without getting data");
		}
	}

	private IEnumerator waitGetUserPresentBoxRecievedInfo(System.Action action)
	{
		while(userPresentRecieved == null) {
			yield return null;
		}
		action();
	}

	private void ShowPresentBoxHistoryPage(int page, PlayerDataScript.UserPresentsCategory category)
	{
		if(userPresentRecieved != null) {
			string json = Converter.ToPresentBoxReceivedInfo(userPresentRecieved, page, category);
			webController.NextPage(json);
		}
		else {
			Logger.W("showing presentBoxHistory page without getting data");
		}
	}

	/// <summary>
	/// On every enable, the garage view is hidden and the main menu BGM plays.
	/// </summary>
	private void OnEnable()
	{
		webController.displayCarGarage(false);
		webController.PlayBGM(WebController.BGM.MenuMain);
	}

	private void OnDisable()
	{
		// Clearing both caches makes the waits in OnPage and OnShowHistory block until a new fetch
		// fills them.
		userPresentBox = null;
		userPresentRecieved = null;
	}

	public override void AddEventHandler()
	{
		UIManagerScript uiManager = UIManagerScript.Instance;
		uiManager.AddEventHandler(eventIDPage, OnPage);
		uiManager.AddEventHandler(eventIDShow, OnShow);
		uiManager.AddEventHandler(eventIDReceive, OnReceive);
		uiManager.AddEventHandler(eventIDReceiveBulk, OnReceiveBulk);
		uiManager.AddEventHandler(eventIDCloseFailWindow, OnCloseFailWindow);
		uiManager.AddEventHandler(eventIDShowHistory, OnShowHistory);
	}

	public override void RemoveEventHandler()
	{
		UIManagerScript uiManager = UIManagerScript.Instance;
		uiManager.RemoveEventHandler(eventIDPage, OnPage);
		uiManager.RemoveEventHandler(eventIDShow, OnShow);
		uiManager.RemoveEventHandler(eventIDReceive, OnReceive);
		uiManager.RemoveEventHandler(eventIDReceiveBulk, OnReceiveBulk);
		uiManager.RemoveEventHandler(eventIDCloseFailWindow, OnCloseFailWindow);
		uiManager.RemoveEventHandler(eventIDShowHistory, OnShowHistory);
	}
}
