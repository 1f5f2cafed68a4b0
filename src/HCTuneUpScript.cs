/*
 * Controls the web-view car tuning screen: each UI event ID is bound in AddEventHandler to a
 * handler that parses its arguments, plays a sound where needed and starts a server request. Every
 * request follows the same pattern: build the request, hand it with its send method to
 * openSendPacket, and in the callback call closeSendPacket on success or handleRequestError on
 * failure. Successful callbacks render the next page through webController.NextPage and update the
 * waiting-cars service. The field slotPartsResponse is a shared cache of the current slot's parts
 * list. Null means it must be fetched, and any change to the equipped parts clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JalvoDex.Protocol;
using Car = JalvoDex.JsonSchema.Response.Car;
using AdvertiseInterface = AdvertiseService.Interface;

/// HTMLのくるまチューン画面用コントローラー
public class HCTuneUpScript : htmlSortControllerBase
{

	/// <summary>
	/// Receives each slot's activation time from controlPartsSlotActivate whenever the top page
	/// JSON is built.
	/// </summary>
	[SerializeField]
	private HCMyCarActivateTimeScript mycarActivateTimeScript;

	/// <summary>
	/// Each event ID is registered and unregistered with the same handler, so AddEventHandler and
	/// RemoveEventHandler must list identical pairs.
	/// </summary>
	private const string eventIDTuneUp = "OnTuneUp";

	private const string eventIDSlotPartsList = "OnTuneUpPartsList";

	private const string eventIDAttachParts = "OnSetParts";

	private const string eventIDDetachParts = "OnRemoveParts";

	private const string eventIDOpenPartsTicketWindow = "OnPartsActivateRightNowWindow";

	private const string eventIDUsePartsTicket = "OnUsePartsActivateTicket";

	private const string eventIDMaxTuneUp = "OnSetMaxTuningParts";

	private const string eventIDDetachAllParts = "OnRemoveAllParts";

	/// <summary>
	/// Null until the list callback stores a response. It is reset on a slot change, on a list
	/// request without sort arguments, after every successful attach, detach, max-tune or
	/// detach-all, and in OnDisable.
	/// </summary>
	private JalvoDex.Protocol.UserPartsGetSlotParts.Response slotPartsResponse;

	/// <summary>
	/// The slot whose list is cached in slotPartsResponse. A request for any other slot invalidates
	/// the cache.
	/// </summary>
	private CarSlotType carSlotType = CarSlotType.Engine;


	/// くるまチューン画面を開く
	private void OnTuneUp(IDictionary<string, System.Object> args)
	{
		OnUIEventHandlerBase(args);
		webController.NextPage(getTopPageJSON());
	}

	/// パーツ選択画面を取得
	private void OnTuneUpSlotPartsList(IDictionary<string, System.Object> args)
	{
		OnUIEventHandlerBase(args);
		CarSlotType slot_type;
		PartsSortSet sort;
		try {
			ParseEnumErrorCodes error;
			error.KeyNotFound = WebViewErrorCode.TuneUpPartsListTypeNotFound;
			error.InvalidCast = WebViewErrorCode.TuneUpPartsListTypeInvalidCast;
			error.Argument = WebViewErrorCode.TuneUpPartsListTypeArgument;
			// Any exception from parsing here or from GetPartsSort lands in the catch below, which
			// returns without sending a request or changing pages.
			slot_type = ParseEnum<CarSlotType>(args, "slot_type", error);

			// Example: the Engine list is cached and slot_type is Tire. carSlotType becomes Tire,
			// the cache is cleared and the Tire list is fetched.
			if (slot_type != carSlotType) {
				carSlotType = slot_type;
				slotPartsResponse = null;
			}

			// A request for the same slot that only carries new sort arguments reuses the cached
			// list. A request with no sort arguments always fetches it again.
			if (! ContainsPartsSortArguments(args)) {
				slotPartsResponse = null;
			}

			// Starts from the sort last saved in OutGamePlayerPrefs.slotParts and applies whatever
			// sort arguments are present.
			sort = GetPartsSort(args);
		} catch (Exception) {
			return;
		}

		// The coroutine polls until callbackGetSlotPartsListPacket fills the cache. When the cache
		// is already filled, the action runs on the coroutine's first step.
		if (slotPartsResponse == null) {
			requestGetSlotPartsList(slot_type);
		}
		StartCoroutine(waitGetSlotPartsList(() => {
			// The sort is saved only once the list is actually rendered.
			SavePartsSort(sort);
			string json = ViewJson.Converter.ToPartsList(GARRIREXRacing.instance.playerData, slotPartsResponse, sort.Sort, sort.Order);
			webController.NextPage(json);
		}));
	}

	/// パーツを装着する
	private void OnAttachParts(IDictionary<string, System.Object> args)
	{
		OnUIEventHandlerBase(args);
		CarSlotType slot_type;
		int have_id;
		try {
			ParseEnumErrorCodes slot_type_error;
			slot_type_error.KeyNotFound = WebViewErrorCode.TuneUpAttachTypeNotFound;
			slot_type_error.InvalidCast = WebViewErrorCode.TuneUpAttachTypeInvalidCast;
			slot_type_error.Argument = WebViewErrorCode.TuneUpAttachTypeArgument;
			slot_type = ParseEnum<CarSlotType>(args, "slot_type", slot_type_error);
			ParseIntErrorCodes have_id_error;
			have_id_error.KeyNotFound = WebViewErrorCode.TuneUpAttachHaveIdNotFound;
			have_id_error.InvalidCast = WebViewErrorCode.TuneUpAttachHaveIdInvalidCast;
			have_id_error.Overflow = WebViewErrorCode.TuneUpAttachHaveIdOverflow;
			have_id = ParseInt(args, "have_id", have_id_error);
		} catch (Exception) {
			return;
		}
		// The slot-specific sound plays before the request is sent, whatever the server later
		// answers.
		PlayAttachSE(slot_type);
		requestAttachParts(slot_type, have_id);
	}

	/// パーツを装着解除する
	private void OnDetachParts(IDictionary<string, System.Object> args)
	{
		OnUIEventHandlerBase(args);
		int have_id;
		try {
			ParseIntErrorCodes have_id_error;
			have_id_error.KeyNotFound = WebViewErrorCode.TuneUpDetachHaveIdNotFound;
			have_id_error.InvalidCast = WebViewErrorCode.TuneUpDetachHaveIdInvalidCast;
			have_id_error.Overflow = WebViewErrorCode.TuneUpDetachHaveIdOverflow;
			have_id = ParseInt(args, "have_id", have_id_error);
		} catch (Exception) {
			return;
		}
		requestDetachParts(have_id);
	}

	/// パーツ即時活性化チケットを開く
	private void OnOpenPartsTicketWindow(IDictionary<string, System.Object> args)
	{
		OnUIEventHandlerBase(args);
		requestGetPartsActivateTicketNum();
		// Video loading starts alongside the ticket-count request so that
		// waitPartsActivateWindowLoadVideoAds can report whether a rewarded video is ready.
		GARRIREXRacing.service.fyberService.LoadRewardedVideo();
	}

	/// パーツ即時活性化チケットを使用する
	private void OnUsePartsTicket(IDictionary<string, System.Object> args)
	{
		OnUIEventHandlerBase(args);
		webController.PlaySE(WebController.SE.UsePartsTicket);
		requestUsePartsActivateTicket();
	}

	/// パーツを一括セットする
	private void OnMaxTuneUp(IDictionary<string, System.Object> args)
	{
		OnUIEventHandlerBase(args);
		requestMaxTuningParts();
	}

	/// パーツを一括解除する
	private void OnDetachAllParts(IDictionary<string, System.Object> args)
	{
		OnUIEventHandlerBase(args);
		requestDetachAllParts();
	}

	private string getTopPageJSON()
	{
		var tuneup = ViewJson.Converter.GetCarTuningTop(GARRIREXRacing.instance.playerData);
		// Before the JSON is serialized, each slot's activation time is passed to
		// mycarActivateTimeScript as a side effect.
		controlPartsSlotActivate(tuneup.parts_slot);
		return ViewJson.Converter.ToCarTuningTop(tuneup);
	}

	private void controlPartsSlotActivate(ViewJson.Schema.CarTuningTop.PartsSlot[] partsSlots)
	{
		// The array index is passed as the slot position. An empty slot (parts null) reports an
		// activation time of 0.
		int num = partsSlots.Length;
		for (int i = 0; i < num; i++) {
			ViewJson.Schema.CarTuningTop.PartsSlot slot = partsSlots[i];
			int activateTime = 0;
			if (slot.parts != null) {
				activateTime = slot.parts.activate_time;
			}
			mycarActivateTimeScript.updatePartsSlot(slot.type, i, activateTime);
		}
	}

	private void requestGetSlotPartsList(CarSlotType slot)
	{
		UserPartsGetSlotParts.Request request = new UserPartsGetSlotParts.Request();
		request.carSlotType = slot;
		openSendPacket<UserPartsGetSlotParts.Request>(request, sendGetSlotPartsListPacket);
	}

	private void sendGetSlotPartsListPacket(UserPartsGetSlotParts.Request request)
	{
		GARRIREXRacing.service.bsConnection.UserPartsGetSlotParts(request, callbackGetSlotPartsListPacket);
	}

	private void callbackGetSlotPartsListPacket(UserPartsGetSlotParts.Response response, AsyncRequestError err)
	{
		// Only a successful response is stored. On error the cache stays null.
		if (err == AsyncRequestError.NoError) {
			closeSendPacket();
			slotPartsResponse = response;
		} else {
			handleRequestError(err);
		}
	}

	/// <summary>
	/// Yields once per frame while the cache is null, then runs the action exactly once.
	/// </summary>
	private IEnumerator waitGetSlotPartsList(Action action)
	{
		while (slotPartsResponse == null) {
			yield return null;
		}
		action();
	}

	private PartsSortSet GetPartsSort(IDictionary<string, System.Object> args)
	{
		PartsSortSet lastSort;
		processLoadPartsSort(out lastSort, OutGamePlayerPrefs.slotParts);
		return ParsePartsSortArguments(args, lastSort);
	}

	private void SavePartsSort(PartsSortSet sort)
	{
		processSavePartsSort(sort, ref OutGamePlayerPrefs.slotParts);
	}

	private void requestAttachParts(CarSlotType slot, int have_id)
	{
		UserPartsAttachParts.Request request = new UserPartsAttachParts.Request();
		request.carSlotType = slot;
		request.partsHaveId = have_id;
		request.reference = GARRIREXRacing.instance.playerData;
		openSendPacket<UserPartsAttachParts.Request>(request, sendAttachPartsPacket);
	}

	private void sendAttachPartsPacket(UserPartsAttachParts.Request request)
	{
		GARRIREXRacing.service.bsConnection.UserPartsAttachParts(request, callbackAttachPartsPacket);
	}

	private void callbackAttachPartsPacket(UserPartsAttachParts.Response response, AsyncRequestError err)
	{
		if (err == AsyncRequestError.NoError) {
			closeSendPacket();
			// The top page is rebuilt from playerData, which was also passed as the request's
			// reference, before the waiting-cars update and the cache reset.
			webController.NextPage(getTopPageJSON());
			updateWaitingCarsAfterAttach(response.raw.cars);
			// Equipped parts changed, so the next parts-list request must fetch fresh data from
			// the server.
			slotPartsResponse = null;
		} else {
			handleRequestError(err);
		}
	}

	/// <summary>
	/// Example: cars holds the player's car and car B, and car B has no parts left. The player's
	/// car is registered with its total remaining activation time and car B is force-removed. Other
	/// cars that still have parts are left unchanged.
	/// </summary>
	private void updateWaitingCarsAfterAttach(Car[] cars)
	{
		int myCarHaveID = GARRIREXRacing.instance.playerData.myCarHaveId;
		foreach (var car in cars) {
			int haveID = car.possession.have_id;

			if (myCarHaveID == haveID) {
				int remTime = ViewJson.Converter.CalcPartsActivateTimeAll(car);
				GARRIREXRacing.service.waitingCars.Register(haveID, remTime);
			} else if (GetAttachPartsSlotNum(car) == 0) {
				GARRIREXRacing.service.waitingCars.ForceRemove(haveID);
			}
		}
	}

	private void requestDetachParts(int have_id)
	{
		UserPartsDetachParts.Request request = new UserPartsDetachParts.Request();
		request.partsHaveId = have_id;
		request.reference = GARRIREXRacing.instance.playerData;
		openSendPacket<UserPartsDetachParts.Request>(request, sendDetachPartsPacket);
	}

	private void sendDetachPartsPacket(UserPartsDetachParts.Request request)
	{
		GARRIREXRacing.service.bsConnection.UserPartsDetachParts(request, callbackDetachPartsPacket);
	}

	private void callbackDetachPartsPacket(UserPartsDetachParts.Response response, AsyncRequestError err)
	{
		if (err == AsyncRequestError.NoError) {
			closeSendPacket();
			webController.NextPage(getTopPageJSON());
			updateWaitingCarAfterDetach(response.raw.car);
			slotPartsResponse = null;
		} else {
			handleRequestError(err);
		}
	}

	/// <summary>
	/// A car is dropped from the waiting cars only when no parts remain attached. Detaching one of
	/// several parts leaves its registration as it was.
	/// </summary>
	private void updateWaitingCarAfterDetach(Car car)
	{
		if (GetAttachPartsSlotNum(car) == 0) {
			GARRIREXRacing.service.waitingCars.ForceRemove(car.possession.have_id);
		}
	}

	/// <summary>
	/// Counts the slots whose parts entry is not null. For example, two filled slots out of seven
	/// give 2.
	/// </summary>
	private int GetAttachPartsSlotNum(Car car)
	{
		int partsNum = 0;
		foreach (var partsSlot in car.parts_slot) {
			if (partsSlot.parts != null) {
				partsNum++;
			}
		}
		return partsNum;
	}

	private void requestGetPartsActivateTicketNum()
	{
		var request = new UserItemsGetPartsActivateTicketNum.Request();
		openSendPacket<UserItemsGetPartsActivateTicketNum.Request>(request, sendGetPartsActivateTicketNumPacket);
	}

	private void sendGetPartsActivateTicketNumPacket(UserItemsGetPartsActivateTicketNum.Request request)
	{
		GARRIREXRacing.service.bsConnection.UserItemsGetPartsActivateTicketNum(request, callbackGetPartsActivateTicketNumPacket);
	}

	private void callbackGetPartsActivateTicketNumPacket(UserItemsGetPartsActivateTicketNum.Response response, AsyncRequestError err)
	{
		if (err == AsyncRequestError.NoError) {
			closeSendPacket();
			StartCoroutine(waitPartsActivateWindowLoadVideoAds(response));
		} else {
			handleRequestError(err);
		}
	}

	/// <summary>
	/// Waits for the rewarded video to finish loading only when the server reports
	/// can_view_video_ads as 1. The confirmation page then receives true only if the load status is
	/// SUCCESS.
	/// </summary>
	private IEnumerator waitPartsActivateWindowLoadVideoAds(UserItemsGetPartsActivateTicketNum.Response response)
	{
		var service = GARRIREXRacing.service.fyberService;
		if (response.raw.can_view_video_ads == 1) {
			while (service.HasLoadedRewardedVideo(AdvertiseInterface.ADType.NONE) == AdvertiseInterface.LoadStatus.LOADING) {
				yield return null;
			}
		}
		webController.NextPage(ViewJson.Converter.ToUsePartsActivateTicketConfirmation(response, 
			service.HasLoadedRewardedVideo(AdvertiseInterface.ADType.NONE) == AdvertiseInterface.LoadStatus.SUCCESS));
	}

	private void requestUsePartsActivateTicket()
	{
		UserPartsUsePartsActivateTicket.Request request = new UserPartsUsePartsActivateTicket.Request();
		request.reference = GARRIREXRacing.instance.playerData;
		openSendPacket<UserPartsUsePartsActivateTicket.Request>(request, sendUsePartsActivateTicketPacket);
	}

	private void sendUsePartsActivateTicketPacket(UserPartsUsePartsActivateTicket.Request request)
	{
		GARRIREXRacing.service.bsConnection.UserItemsPartsActivateTicket(request, callbackUsePartsActivateTicketPacket);
	}

	private void callbackUsePartsActivateTicketPacket(UserPartsUsePartsActivateTicket.Response response, AsyncRequestError err)
	{
		if (err == AsyncRequestError.NoError) {
			closeSendPacket();
			// A transport-level success can still carry a non-success status, which shows the
			// error page instead of advancing.
			if (response.status == UserPartsUsePartsActivateTicket.Response.Status.Success) {
				webController.NextPage(null);
			} else {
				webController.ErrorPage(null);
			}
		} else {
			handleRequestError(err);
		}
	}

	private void requestMaxTuningParts()
	{
		UserPartsMaxTuningParts.Request request = new UserPartsMaxTuningParts.Request();
		request.reference = GARRIREXRacing.instance.playerData;
		openSendPacket<UserPartsMaxTuningParts.Request>(request, sendMaxTuningPartsPacket);
	}

	private void sendMaxTuningPartsPacket(UserPartsMaxTuningParts.Request request)
	{
		GARRIREXRacing.service.bsConnection.UserPartsMaxTuningParts(request, callbackMaxTuningPartsPacket);
	}

	private void callbackMaxTuningPartsPacket(UserPartsMaxTuningParts.Response response, AsyncRequestError err)
	{
		if (err == AsyncRequestError.NoError) {
			closeSendPacket();
			// Max tuning can attach parts across several cars, so it shares the multi-car waiting
			// update with single attach.
			webController.NextPage(getTopPageJSON());
			updateWaitingCarsAfterAttach(response.raw.cars);
			slotPartsResponse = null;
		} else {
			handleRequestError(err);
		}
	}

	private void requestDetachAllParts()
	{
		UserPartsAllDetachParts.Request request = new UserPartsAllDetachParts.Request();
		request.reference = GARRIREXRacing.instance.playerData;
		openSendPacket<UserPartsAllDetachParts.Request>(request, sendDetachAllPartsPacket);
	}

	private void sendDetachAllPartsPacket(UserPartsAllDetachParts.Request request)
	{
		GARRIREXRacing.service.bsConnection.UserPartsAllDetachParts(request, callbackDetachAllPartsPacket);
	}

	private void callbackDetachAllPartsPacket(UserPartsAllDetachParts.Response response, AsyncRequestError err)
	{
		if (err == AsyncRequestError.NoError) {
			closeSendPacket();
			webController.NextPage(getTopPageJSON());
			// Detach-all returns a single car, so it reuses the single-car detach update.
			updateWaitingCarAfterDetach(response.raw.car);
			slotPartsResponse = null;
		} else {
			handleRequestError(err);
		}
	}

	private void PlayAttachSE(CarSlotType slot)
	{
		// Free1 and Free2 share one sound. Slot types not listed play no sound.
		switch (slot) {
		case JalvoDex.Protocol.CarSlotType.Engine:
			webController.PlaySE(WebController.SE.PartsEngine);
			break;
		case JalvoDex.Protocol.CarSlotType.Transmission:
			webController.PlaySE(WebController.SE.PartsTransmission);
			break;
		case JalvoDex.Protocol.CarSlotType.Tire:
			webController.PlaySE(WebController.SE.PartsTire);
			break;
		case JalvoDex.Protocol.CarSlotType.Nitro:
			webController.PlaySE(WebController.SE.PartsNitroKit);
			break;
		case JalvoDex.Protocol.CarSlotType.Ecu:
			webController.PlaySE(WebController.SE.PartsECU);
			break;
		case JalvoDex.Protocol.CarSlotType.Free1:
		case JalvoDex.Protocol.CarSlotType.Free2:
			webController.PlaySE(WebController.SE.PartsFree);
			break;
		}
	}

	/// <summary>
	/// Clearing the cache when the component is disabled forces a fresh fetch the next time the
	/// parts list opens.
	/// </summary>
	void OnDisable()
	{
		slotPartsResponse = null;
	}

	/// <summary>
	/// Binds every event ID to its handler on UIManagerScript.Instance. RemoveEventHandler undoes
	/// exactly these bindings.
	/// </summary>
	public override void AddEventHandler()
	{
		UIManagerScript uim = UIManagerScript.Instance;
		uim.AddEventHandler(eventIDTuneUp, OnTuneUp);
		uim.AddEventHandler(eventIDSlotPartsList, OnTuneUpSlotPartsList);
		uim.AddEventHandler(eventIDAttachParts, OnAttachParts);
		uim.AddEventHandler(eventIDDetachParts, OnDetachParts);
		uim.AddEventHandler(eventIDOpenPartsTicketWindow, OnOpenPartsTicketWindow);
		uim.AddEventHandler(eventIDUsePartsTicket, OnUsePartsTicket);
		uim.AddEventHandler(eventIDMaxTuneUp, OnMaxTuneUp);
		uim.AddEventHandler(eventIDDetachAllParts, OnDetachAllParts);
	}

	public override void RemoveEventHandler()
	{
		UIManagerScript uim = UIManagerScript.Instance;
		uim.RemoveEventHandler(eventIDTuneUp, OnTuneUp);
		uim.RemoveEventHandler(eventIDSlotPartsList, OnTuneUpSlotPartsList);
		uim.RemoveEventHandler(eventIDAttachParts, OnAttachParts);
		uim.RemoveEventHandler(eventIDDetachParts, OnDetachParts);
		uim.RemoveEventHandler(eventIDOpenPartsTicketWindow, OnOpenPartsTicketWindow);
		uim.RemoveEventHandler(eventIDUsePartsTicket, OnUsePartsTicket);
		uim.RemoveEventHandler(eventIDMaxTuneUp, OnMaxTuneUp);
		uim.RemoveEventHandler(eventIDDetachAllParts, OnDetachAllParts);
	}
}
