/*
 * Runs the web-view screens for strengthening a base part with material parts and for the
 * owned-parts list, by answering named UI events raised by the page. Each handler reads its
 * arguments from the event dictionary, updates the cached PartsPowerUp state, and sends JSON built
 * by Converter through webController.NextPage. Server calls take three steps: a request method
 * builds a packet and passes it to openSendPacket, a send method issues it on the connection, and
 * a callback either calls closeSendPacket, stores the result and renders a page, or passes the
 * error to handleRequestError. Sort choices for the base, material and list screens are loaded
 * from OutGamePlayerPrefs and written back on every list request.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using JalvoDex.Protocol;
using ViewJson;
using Logger = UnityLogger.Logger;

public class HCPartsPowerUpScript : htmlSortControllerBase
{
	private const string eventIDTop = "OnPartsPowerUpTop";
	private const string eventIDPowerUpParts = "OnPowerUpParts";
	private const string eventIDFinishResult = "OnFinishPowerUpResult";
	private const string eventIDMaterialList = "OnMaterialPartsList";
	private const string eventIDSelectMaterial = "OnChangeMaterialPartsSelect";
	private const string eventIDFinishMaterial = "OnFinishMaterialParts";
	private const string eventIDClearAllMaterial = "OnRemoveAllMaterialParts";
	private const string eventIDBaseList = "OnBasePartsList";
	private const string eventIDSelectBase = "OnSelectBaseParts";
	private const string eventIDPartsList = "OnPartsList";
	private const string eventIDSetFavoriteParts = "OnSetFavoriteParts";
	private const string pathSetFavoriteParts = "user_parts/set_favorite_parts";

	private enum SelectParts
	{
		BaseParts,
		MaterialParts
	}

	/// <summary>
	/// Snapshot of owned parts and of the current base and material selection. It is null until the
	/// get-all-parts callback succeeds, is reset to null when a refetch starts and on disable, and
	/// handlers that use it check for null first.
	/// </summary>
	private PartsPowerUp partsPowerUp;
	/// <summary>
	/// Chooses the page that the get-all-parts callback renders: the parts list when true, the
	/// power-up top page otherwise. OnTop clears it, and OnPartsList sets it only when it
	/// refetches.
	/// </summary>
	private bool inPartsList = false;
	/// <summary>
	/// The favorite request's arguments are kept here because the callback gets only the server
	/// response, and it must apply the same have_id and flag to the local state and echo them back
	/// to the page.
	/// </summary>
	private int favoriteRequestHaveId;
	private bool favoriteRequestFlag;
	/// <summary>
	/// Last material-list category, held in memory. GetPartsSort overwrites the category loaded
	/// from prefs with this value, so the material category comes from this field (the enum's
	/// default until the first save).
	/// </summary>
	private PlayerDataScript.PartsPowerUpCategory materialCategory;

	private void OnTop(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, true);
		inPartsList = false;
		// Always refetches, so the top page shows server state. The callback renders the top page
		// because inPartsList was just cleared.
		requestGetAllParts();
	}

	private void OnPowerUpParts(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, true);
		if(partsPowerUp != null) {
			int baseID = partsPowerUp.basePartsHaveId;
			int[] materialIDs = partsPowerUp.materialPartsHaveIdArray;
			// A base id of 0 or less, or an empty material array, is reported as a fatal web-view
			// error without contacting the server.
			if(baseID <= 0 || materialIDs.Length <= 0) {
				webController.WebViewFatalError(WebViewErrorCode.PartsPowerUpWrongExec, false);
			}
			else {
				bool isCampaign;
				// is_campaign is optional; the default passed here is false.
				TryParseBool(args, "is_campaign", false, out isCampaign);
				requestPartsPowerUp(baseID, materialIDs, isCampaign);
			}
		}
		else {
			showErrorPartsPowerUpNull();
		}
	}

	private void OnFinishResult(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, true);
		if(partsPowerUp != null) {
			webController.NextPage(Converter.ToPartsPowerUpTop(partsPowerUp));
		}
		else {
			showErrorPartsPowerUpNull();
		}
	}

	private void OnMaterialList(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, true);
		if(partsPowerUp != null) {
			// sort init
			PartsSortSet sort = GetPartsSort(SelectParts.MaterialParts, args);
			// Only when the page sent no sort arguments does the category default to the base
			// part's category. For example, if the base is in category X and 0 or 1 material parts
			// fall in X, the list opens at All instead.
			if(!ContainsPartsSortArguments(args)) {
				sort.Category = partsPowerUp.selectedBasePartsCategory;
				if(partsPowerUp.GetMaterialPartsNumCategory(sort.Category) <= 1) {
					sort.Category = PlayerDataScript.PartsPowerUpCategory.All;
				}
			}
			// Saved before rendering, so reopening without arguments restores the same sort and
			// order, and the same category through materialCategory.
			SavePartsSort(SelectParts.MaterialParts, sort);
			// web page
			string json = Converter.ToPartsPowerUpMaterialSelect(partsPowerUp, sort.Category, sort.Sort, sort.Order);
			webController.NextPage(json);
		}
		else {
			showErrorPartsPowerUpNull();
		}
	}

	private void OnSelectMaterial(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, true);
		if(partsPowerUp != null) {
			int haveId;
			bool selected;
			// Each parse call gets one error code per kind of failure. Any exception ends the
			// handler with no selection change and no page sent.
			try {
				ParseIntErrorCodes idec;
				idec.KeyNotFound = WebViewErrorCode.PartsPowerUpMaterialHaveIdNotFound;
				idec.InvalidCast = WebViewErrorCode.PartsPowerUpMaterialHaveIdInvalidCast;
				idec.Overflow = WebViewErrorCode.PartsPowerUpMaterialHaveIdOverflow;
				haveId = ParseInt(args, "have_id", idec, true);
				ParseBoolErrorCodes bec;
				bec.KeyNotFound = WebViewErrorCode.PartsPowerUpMaterialSelectedNotFound;
				bec.InvalidCast = WebViewErrorCode.PartsPowerUpMaterialSelectedInvalidCast;
				selected = ParseBool(args, "selected", bec, true);
			}
			catch(System.Exception) {
				return;
			}
			// The result of the toggle is rendered as a change payload rather than a full page.
			var result = partsPowerUp.SetMaterialParts(haveId, selected);
			webController.NextPage(Converter.ToPartsPowerUpMaterialSelectChanged(result));
		}
		else {
			showErrorPartsPowerUpNull();
		}
	}

	private void OnFinishMaterial(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, true);
		if(partsPowerUp != null) {
			webController.NextPage(Converter.ToPartsPowerUpTop(partsPowerUp));
		}
		else {
			showErrorPartsPowerUpNull();
		}
	}

	private void OnClearAllMaterial(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, true);
		if(partsPowerUp != null) {
			partsPowerUp.ClearAllMaterialParts();
			// After clearing, NextPage is called with null instead of page JSON.
			webController.NextPage(null);
		}
		else {
			showErrorPartsPowerUpNull();
		}
	}

	private void OnBaseList(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, true);
		if(partsPowerUp != null) {
			// sort init
			PartsSortSet sort = GetPartsSort(SelectParts.BaseParts, args);
			SavePartsSort(SelectParts.BaseParts, sort);
			// web page
			string json = Converter.ToPartsPowerUpBaseSelect(partsPowerUp, sort.Category, sort.Sort, sort.Order);
			webController.NextPage(json);
		}
		else {
			showErrorPartsPowerUpNull();
		}
	}

	private void OnSelectBase(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, true);
		if(partsPowerUp != null) {
			int haveId;
			try {
				ParseIntErrorCodes idec;
				idec.KeyNotFound = WebViewErrorCode.PartsPowerUpBaseHaveIdNotFound;
				idec.InvalidCast = WebViewErrorCode.PartsPowerUpBaseHaveIdInvalidCast;
				idec.Overflow = WebViewErrorCode.PartsPowerUpBaseHaveIdOverflow;
				haveId = ParseInt(args, "have_id", idec, true);
			}
			catch(System.Exception) {
				return;
			}
			// Choosing a base returns straight to the top page, built from the updated state.
			partsPowerUp.SetBaseParts(haveId);
			webController.NextPage(Converter.ToPartsPowerUpTop(partsPowerUp));
		}
		else {
			showErrorPartsPowerUpNull();
		}
	}

	private void OnPartsList(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, true);
		// sort init
		PartsSortSet sort = GetPartsListSort(args);
		SavePartsListSort(sort);
		// With no sort arguments this is an opening of the list, so all parts are refetched and
		// the callback renders the list. With arguments it is a re-sort, rendered from the cached
		// state. The sort was already saved above, so GetPartsListJson reads it back.
		if(!ContainsPartsSortArguments(args)) {
			inPartsList = true;
			requestGetAllParts();
		}
		else {
			webController.NextPage(GetPartsListJson());
		}
	}

	private void OnSetFavoriteParts(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, true);
		int haveId;
		bool favoriteFlag;
		try {
			ParseIntErrorCodes idec;
			idec.KeyNotFound = WebViewErrorCode.FavoritePartsSetIdNotFound;
			idec.InvalidCast = WebViewErrorCode.FavoritePartsSetIdInvalidaCast;
			idec.Overflow = WebViewErrorCode.FavoritePartsSetIdOverflow;
			haveId = ParseInt(args, "have_id", idec, true);
			ParseBoolErrorCodes bec;
			bec.KeyNotFound = WebViewErrorCode.FavoritePartsSetFavoriteNotFound;
			bec.InvalidCast = WebViewErrorCode.FavoritePartsSetFavoriteInvalidCast;
			favoriteFlag = ParseBool(args, "favorite", bec, true);
		}
		catch(System.Exception) {
			return;
		}
		requestSetFavoriteParts(haveId, favoriteFlag);
	}

	private void showErrorPartsPowerUpNull()
	{
	}

	private string GetPartsListJson()
	{
		// No event arguments are given here, so the result rests on the list sort stored by
		// SavePartsListSort.
		PartsSortSet sort = GetPartsListSort(null);
		return Converter.ToPartsList(partsPowerUp, sort.Category, sort.Sort, sort.Order);
	}

	private void requestGetAllParts()
	{
		// Cleared before sending, so handlers see null until the response is stored.
		partsPowerUp = null;
		var request = new UserPartsGetAllParts.Request();
		request.reference = GARRIREXRacing.instance.playerData;
		openSendPacket(request, sendGetAllPartsPacket);
	}

	private void sendGetAllPartsPacket(UserPartsGetAllParts.Request request)
	{
		GARRIREXRacing.service.bsConnection.UserPartsGetAllParts(
			request, callbackGetAllPartsPacket);
	}

	private void callbackGetAllPartsPacket(UserPartsGetAllParts.Response response, AsyncRequestError err)
	{
		// An AsyncRequestError of 0 counts as success; any other value goes to handleRequestError.
		if((int)err == 0) {
			closeSendPacket();
			partsPowerUp = Converter.GetPartsPowerUp(response);
			string json;
			if(inPartsList) {
				json = GetPartsListJson();
			}
			else {
				json = Converter.ToPartsPowerUpTop(partsPowerUp);
			}
			webController.NextPage(json);
		}
		else {
			handleRequestError(err, null);
		}
	}

	private void requestPartsPowerUp(int baseID, int[] materialIDs, bool isCampaign)
	{
		var request = new UserPartsPowerUp.Request();
		request.basePartsHaveId = baseID;
		request.materialPartsHaveIds = materialIDs;
		request.isCampaign = isCampaign;
		request.reference = GARRIREXRacing.instance.playerData;
		openSendPacket(request, sendPartsPowerUpPacket);
	}

	private void sendPartsPowerUpPacket(UserPartsPowerUp.Request request)
	{
		GARRIREXRacing.service.bsConnection.UserPartsPowerUp(
			request, callbackPartsPowerUpPacket);
	}

	private void callbackPartsPowerUpPacket(UserPartsPowerUp.Response response, AsyncRequestError err)
	{
		if((int)err == 0) {
			closeSendPacket();
			PartsPowerUp newPartsPowerUp = Converter.GetPartsPowerUp(response);
			// On status 0, SetupPowerUpCampaignBonus and the result JSON both read the old
			// partsPowerUp. The old state must therefore be replaced only after the JSON is built,
			// or the result would compare the new state with itself.
			if(response.raw.status == 0) {
				newPartsPowerUp.SetupPowerUpCampaignBonus(partsPowerUp);
				string json = Converter.ToPartsPowerUpResult(GARRIREXRacing.instance.playerData, partsPowerUp, newPartsPowerUp, response);
				partsPowerUp = newPartsPowerUp;
				webController.NextPage(json);
			}
			else if(response.raw.status == 1) {
				partsPowerUp.ClearPowerUpCampaign();
				webController.ErrorPage("{\"status\":1}");
			}
		}
		else {
			handleRequestError(err, null);
		}
	}

	private void requestSetFavoriteParts(int id, bool favorite)
	{
		var request = new ViewApiCall.Request();
		request.urlQuery = GetQueryPathSetFavoriteParts(id, favorite);
		favoriteRequestHaveId = id;
		favoriteRequestFlag = favorite;
		openSendPacket(request, sendSetFavoritePartsPacket);
	}

	/// <summary>
	/// Builds the API path with its query. For id 42 this gives the favorite path, then
	/// ?have_id=42&amp;is_favorite= and the flag in the form returned by ToJsonString.
	/// </summary>
	private string GetQueryPathSetFavoriteParts(int id, bool favorite)
	{
		StringBuilder ret = new StringBuilder(128);
		ret.Append(pathSetFavoriteParts).Append('?');
		ret.Append("have_id").Append('=').Append(id);
		ret.Append('&');
		ret.Append("is_favorite").Append('=').Append(favorite.ToJsonString());
		return ret.ToString();
	}

	private void sendSetFavoritePartsPacket(ViewApiCall.Request request)
	{
		GARRIREXRacing.service.bsConnection.ViewApiCall(
			request, callbackSetFavoritePartsPacket);

	}

	private void callbackSetFavoritePartsPacket(ViewApiCall.Response response, AsyncRequestError err)
	{
		if((int)err == 0) {
			closeSendPacket();
			// The flag changes locally only after the server call succeeds, using the values saved
			// when the request was made.
			partsPowerUp.SetFavoriteFlag(favoriteRequestHaveId, favoriteRequestFlag);
			string json = makeSetFavoriteResponseJson(favoriteRequestHaveId, favoriteRequestFlag);
			webController.NextPage(json);
		}
		else {
			handleRequestError(err, null);
		}
	}

	/// <summary>
	/// Loads the stored base or material sort; for materials the category is replaced by
	/// materialCategory. Event arguments are then applied on top.
	/// </summary>
	private PartsSortSet GetPartsSort(SelectParts select, IDictionary<string, object> args)
	{
		PartsSortSet ret;
		if(select == SelectParts.BaseParts) {
			processLoadPartsSort(out ret, OutGamePlayerPrefs.baseParts);
		}
		else {
			processLoadPartsSort(out ret, OutGamePlayerPrefs.materialParts);
			ret.Category = materialCategory;
		}
		return ParsePartsSortArguments(args, ret);
	}

	/// <summary>
	/// Writes the sort to prefs by reference. For materials it also remembers the category for the
	/// next GetPartsSort.
	/// </summary>
	private void SavePartsSort(SelectParts select, PartsSortSet sort)
	{
		if(select == SelectParts.BaseParts) {
			processSavePartsSort(sort, ref OutGamePlayerPrefs.baseParts);
		}
		else {
			processSavePartsSort(sort, ref OutGamePlayerPrefs.materialParts);
			materialCategory = sort.Category;
		}
	}

	private PartsSortSet GetPartsListSort(IDictionary<string, object> args)
	{
		PartsSortSet sort;
		processLoadPartsSort(out sort, OutGamePlayerPrefs.partsList);
		return ParsePartsSortArguments(args, sort);
	}

	private void SavePartsListSort(PartsSortSet sort)
	{
		processSavePartsSort(sort, ref OutGamePlayerPrefs.partsList);
	}

	private void OnDisable()
	{
		// Drops the cached state, so every later entry refetches it through OnTop or OnPartsList.
		partsPowerUp = null;
	}

	/// <summary>
	/// Maps each event name to its handler. RemoveEventHandler must unregister the same pairs.
	/// </summary>
	public override void AddEventHandler()
	{
		UIManagerScript uiManager = UIManagerScript.Instance;
		uiManager.AddEventHandler(eventIDTop, OnTop);
		uiManager.AddEventHandler(eventIDPowerUpParts, OnPowerUpParts);
		uiManager.AddEventHandler(eventIDFinishResult, OnFinishResult);
		uiManager.AddEventHandler(eventIDMaterialList, OnMaterialList);
		uiManager.AddEventHandler(eventIDSelectMaterial, OnSelectMaterial);
		uiManager.AddEventHandler(eventIDFinishMaterial, OnFinishMaterial);
		uiManager.AddEventHandler(eventIDClearAllMaterial, OnClearAllMaterial);
		uiManager.AddEventHandler(eventIDBaseList, OnBaseList);
		uiManager.AddEventHandler(eventIDSelectBase, OnSelectBase);
		uiManager.AddEventHandler(eventIDPartsList, OnPartsList);
		uiManager.AddEventHandler(eventIDSetFavoriteParts, OnSetFavoriteParts);
	}

	public override void RemoveEventHandler()
	{
		UIManagerScript uiManager = UIManagerScript.Instance;
		uiManager.RemoveEventHandler(eventIDTop, OnTop);
		uiManager.RemoveEventHandler(eventIDPowerUpParts, OnPowerUpParts);
		uiManager.RemoveEventHandler(eventIDFinishResult, OnFinishResult);
		uiManager.RemoveEventHandler(eventIDMaterialList, OnMaterialList);
		uiManager.RemoveEventHandler(eventIDSelectMaterial, OnSelectMaterial);
		uiManager.RemoveEventHandler(eventIDFinishMaterial, OnFinishMaterial);
		uiManager.RemoveEventHandler(eventIDClearAllMaterial, OnClearAllMaterial);
		uiManager.RemoveEventHandler(eventIDBaseList, OnBaseList);
		uiManager.RemoveEventHandler(eventIDSelectBase, OnSelectBase);
		uiManager.RemoveEventHandler(eventIDPartsList, OnPartsList);
		uiManager.RemoveEventHandler(eventIDSetFavoriteParts, OnSetFavoriteParts);
	}
}
