/*
 * Connects the garage dress-up web page to the game, one handler per page event. Each handler
 * parses the event's arguments, may move the garage camera, and then either previews a change on
 * the car or starts a server request. A request is built, passed to openSendPacket with a matching
 * send method, and answered through a callback. On success the callback calls closeSendPacket, may
 * update the car model, and replies to the page through webController.NextPage; on failure it
 * calls handleRequestError. AddEventHandler and RemoveEventHandler attach and detach every handler
 * under the string IDs below.
 */
using System;
using System.Collections.Generic;
using JalvoDex.Protocol;

public class HCCarDressUpScript : htmlControllerBase
{
	#region EventId
	
	/// <summary>
	/// These strings are the event names the page raises, and they do not always match the handler
	/// names (the exit event is "OnMoveDressUp"). Change a value only together with the page that
	/// sends it.
	/// </summary>
	private const string eventIDEnter              = "OnCarDressUp";
	private const string eventIDExit               = "OnMoveDressUp";
	private const string eventIDTabSelect          = "OnDressUpTabSelected";
	private const string eventIDSelectColor        = "OnColorSelected";
	private const string eventIDSelectWheel        = "OnWheelSelected";
	private const string eventIDSelectNeon         = "OnNeonSelected";
	private const string eventIDRemoveSticker      = "OnStickerRemoved";
	private const string eventIDSelectWingAero     = "OnWingAeroSelected";
	private const string eventIDDisplayVehicleHeight = "OnDisplayVehicleHeight";
	private const string eventIDDisplayWheelAlignment = "OnDisplayWheelAlignment";
	private const string eventIDSendAlignment         = "OnSendAlignment";
	
	#endregion
	
	//------------------------------------------------------------------------------------
	#region Wheel alignment
	
	private enum WheelFrontRear {
		/// <summary>
		/// Parsed from the "wheel" argument by ParseEnum in OnDisplayWheelAlignment, so the page
		/// must send one of these member names.
		/// </summary>
		Front,
		Rear
	}
	
	#endregion
	
	
	//------------------------------------------------------------------------------------
	#region UI Event Callback
	
	void OnEnter(IDictionary<string, object> args) {
		
		// Every handler calls the base handler first, before any argument is parsed, so this runs
		// even when parsing later fails.
		OnUIEventHandlerBase(args);
		
		// reload requested data
		setCurrentTab("Color");
		// The tab is reset to "Color" before the info request goes out, so the camera moves at
		// once. The page gets its data later, as JSON built in callbackDressUpInfoPacket.
		requestDressUpInfo();
	}
	
	
	/// <summary>
	/// Handles the page's "OnMoveDressUp" event.
	/// </summary>
	void OnExit(IDictionary<string, object> args) {

		OnUIEventHandlerBase(args);
		
		// webviewの削除に時間がかかるのでカメラを先に戻す
		changeCameraMode(GarageCameraController.CameraMode.Default);
		webController.NextPage(null);		// notify after call ChangeGarageCamera()
	}
	
	
	void OnTabSelect(IDictionary<string, object> args) {
		
		OnUIEventHandlerBase(args);
		
		string tab_name;
		// If parsing throws, the handler returns without moving the camera and without calling
		// NextPage.
		try{
			ParseStringErrCodes argErrs;
			argErrs.KeyNotFound    = WebViewErrorCode.CarDressUpTabSelectTypeNotFound;
			argErrs.InvalidCast    = WebViewErrorCode.CarDressUpTabSelectTypeInvalidCast;
			tab_name = ParseString(args, "type", argErrs, false);
		}
		catch(Exception){ return; }
		// An unknown tab name leaves the camera as it is, because setCurrentTab has no default
		// case.
		setCurrentTab(tab_name);

		string camera;
		// The optional "camera" argument runs after setCurrentTab, so it wins. For example, type
		// "Color" with camera "Wing" ends in the Wing camera mode. Any other camera value, such as
		// "Color", goes to setWingAeroCamera's default Color mode.
		if (TryParseString(args, "camera", null, out camera))
			setWingAeroCamera(camera);

		// notify after call ChangeGarageCamera()
		webController.NextPage(null);
	}

	
	void OnSelectColor(IDictionary<string, object> args) {

		OnUIEventHandlerBase(args);
		
		int color_index;
		// Any exception from ParseInt ends the handler before a request is sent, so a bad index
		// changes nothing on the car or the server.
		try
		{
			ParseIntErrorCodes argErrs;
			argErrs.KeyNotFound    = WebViewErrorCode.CarDressUpColorSelectIndexNotFound;
			argErrs.InvalidCast    = WebViewErrorCode.CarDressUpColorSelectIndexInvalidCast;
			argErrs.Overflow       = WebViewErrorCode.CarDressUpColorSelectIndexOverflow;
			color_index = ParseInt(args, "index", argErrs, /*enableNull*/true);
		}
		catch(Exception){ return; }
		
		// The colour shown on the car is not changed here. callbackSetColorPacket applies the
		// index the server returns.
		requestSetColor(color_index);
	}


	void OnSelectWheel(IDictionary<string, object> args) {
		
		OnUIEventHandlerBase(args);
		
		int wheel_id;
		try {
			ParseIntErrorCodes argErrs;
			argErrs.KeyNotFound    = WebViewErrorCode.CarDressUpWheelSelectIdNotFound;
			argErrs.InvalidCast    = WebViewErrorCode.CarDressUpWheelSelectIdInvalidCast;
			argErrs.Overflow       = WebViewErrorCode.CarDressUpWheelSelectIdOverflow;
			wheel_id = ParseInt(args, "id", argErrs, /*enableNull*/true);
		}
		catch(Exception) { return; }

		// The wheel model is swapped only after the server answers, in callbackSetWheelPacket.
		requestSetWheel(wheel_id);
	}


	void OnSelectNeon(IDictionary<string, object> args) {

		OnUIEventHandlerBase(args);
		
		int neon_id;
		try {
			ParseIntErrorCodes argErrs;
			argErrs.KeyNotFound    = WebViewErrorCode.CarDressUpNeonSelectIdNotFound;
			argErrs.InvalidCast    = WebViewErrorCode.CarDressUpNeonSelectIdInvalidCast;
			argErrs.Overflow       = WebViewErrorCode.CarDressUpNeonSelectIdOverflow;
			neon_id = ParseInt(args, "id", argErrs, /*enableNull*/true);
		}
		catch(Exception) { return; }

		// No car model change follows a neon request. Its callback only closes the packet and
		// replies to the page.
		requestSetNeon(neon_id);
	}
	
	
	void OnSelectWingAero(IDictionary<string, object> args) {
		
		OnUIEventHandlerBase(args);

		int dressUpCarId, colorIndex, wingAeroIndex;
		bool removeSticker;
		string camera_type;

		// All five arguments are parsed before anything acts on them, so one bad field stops the
		// whole update. intErrs is reused, and its codes are reassigned before each field so that
		// a failure reports the field that caused it.
		try {
			ParseIntErrorCodes intErrs;
			intErrs.KeyNotFound    = WebViewErrorCode.CarDressUpWingAeroSelectDressUpCarIdNotFound;
			intErrs.InvalidCast    = WebViewErrorCode.CarDressUpWingAeroSelectDressUpCarIdInvalidCast;
			intErrs.Overflow       = WebViewErrorCode.CarDressUpWingAeroSelectDressUpCarIdOverflow;
			dressUpCarId = ParseInt(args, "dress_up_car_id", intErrs, /*enableNull*/true);

			intErrs.KeyNotFound    = WebViewErrorCode.CarDressUpWingAeroSelectColorIndexNotFound;
			intErrs.InvalidCast    = WebViewErrorCode.CarDressUpWingAeroSelectColorIndexInvalidCast;
			intErrs.Overflow       = WebViewErrorCode.CarDressUpWingAeroSelectColorIndexOverflow;
			colorIndex = ParseInt(args, "color_index", intErrs, /*enableNull*/true);

			intErrs.KeyNotFound    = WebViewErrorCode.CarDressUpWingAeroSelectWingAeroIndexNotFound;
			intErrs.InvalidCast    = WebViewErrorCode.CarDressUpWingAeroSelectWingAeroIndexInvalidCast;
			intErrs.Overflow       = WebViewErrorCode.CarDressUpWingAeroSelectWingAeroIndexOverflow;
			wingAeroIndex = ParseInt(args, "wing_aero_index", intErrs, /*enableNull*/true);
			
			ParseBoolErrorCodes boolErrs;
			boolErrs.KeyNotFound    = WebViewErrorCode.CarDressUpWingAeroSelectRemoveStickerNotFound;
			boolErrs.InvalidCast    = WebViewErrorCode.CarDressUpWingAeroSelectRemoveStickerInvalidCast;
			removeSticker = ParseBool(args, "remove_sticker", boolErrs, /*enableNull*/true);

			ParseStringErrCodes stringErrs;
			stringErrs.KeyNotFound    = WebViewErrorCode.CarDressUpWingAeroSelectCameraTypeNotFound;
			stringErrs.InvalidCast    = WebViewErrorCode.CarDressUpWingAeroSelectCameraTypeInvalidCast;
			camera_type = ParseString(args, "camera_type", stringErrs, /*enableNull*/true);
		}
		catch(Exception){ return; }

		// The camera moves before the request is sent. It stays moved even if the server request
		// later fails.
		setWingAeroCamera(camera_type);
		requestSetWingAero(dressUpCarId, colorIndex, wingAeroIndex, removeSticker);
	}


	void OnRemoveSticker(IDictionary<string, object> args) {

		OnUIEventHandlerBase(args);
		
		bool remove;
		try
		{
			ParseBoolErrorCodes argErrs;
			argErrs.KeyNotFound    = WebViewErrorCode.CarDressUpSetStickerRemoveNotFound;
			argErrs.InvalidCast    = WebViewErrorCode.CarDressUpSetStickerRemoveInvalidCast;
			remove = ParseBool( args, "remove", argErrs, /*enableNull*/true);
		}
		catch(Exception){ return; }
		// The sticker is shown or hidden only in callbackSetStickerPacket, using the server's
		// removeSticker value.
		requestSetSticker(remove);
	}
	
	
	void OnDisplayVehicleHeight(IDictionary<string, object> args) {
		
		OnUIEventHandlerBase(args);
		
        int  level;
        try{
            ParseIntErrorCodes argErrs;
            argErrs.KeyNotFound    = WebViewErrorCode.CarDressUpDisplayVehicleHeightLevelNotFound;
			argErrs.InvalidCast    = WebViewErrorCode.CarDressUpDisplayVehicleHeightLevelInvalidCast;
			argErrs.Overflow       = WebViewErrorCode.CarDressUpDisplayVehicleHeightLevelOverflow;
			level = ParseInt(args, "level", argErrs, /*enableNull*/true);
		}
		catch(Exception) { return; }
		// This is a local preview only: no server request is made, and the page gets its NextPage
		// reply at once. The height is saved to the server through OnSendAlignment instead.
		webController.ChangeCarHeightLevel(level);
		webController.NextPage(null);
	}


	void OnDisplayWheelAlignment(IDictionary<string, object> args) {
		
		OnUIEventHandlerBase(args);
		
		WheelFrontRear wh;
		try{
			ParseEnumErrorCodes argErrs;
			argErrs.KeyNotFound    = WebViewErrorCode.CarDressUpDisplayWheelAlignmentWheelNotFound;
			argErrs.InvalidCast    = WebViewErrorCode.CarDressUpDisplayWheelAlignmentWheelInvalidCast;
			argErrs.Argument       = WebViewErrorCode.CarDressUpDisplayWheelAlignmentWheelArgument;
			wh = ParseEnum<WheelFrontRear>(args, "wheel", argErrs, /*enableNull*/true);
		}
		catch(Exception) { return; }
		
		int? wheelOffset;
		// The return value is ignored, so a missing or unreadable "offset" or "camber" is passed
		// on as null. Only "wheel" is required.
		TryParseIntNullable(args, "offset", out wheelOffset);

		int? wheelCamber;
		TryParseIntNullable(args, "camber", out wheelCamber);
		
		// After ParseEnum succeeds, Rear is the only other possible value, so the else branch
		// handles the rear wheels.
		if (wh == WheelFrontRear.Front)
			webController.ChangeCarFrontWheelAlignment(wheelOffset, wheelCamber);
		else
			webController.ChangeCarRearWheelAlignment(wheelOffset, wheelCamber);
		webController.NextPage(null);
	}
	
	
	void OnSendAlignment(IDictionary<string, object> args) {
		
		OnUIEventHandlerBase(args);
		
		int height;
		const int invalidHeight = -1000;
		// TryParseInt's result is ignored, and -1000 is the value it is given for each key, so the
		// request below is sent even when keys are absent.
		TryParseInt(args, "height", invalidHeight, out height);
		
		const int invalid    = -1000;
		int frontOffset;
		TryParseInt(args, "front_offset", invalid, out frontOffset);
		int frontCamber;
		TryParseInt(args, "front_camber", invalid, out frontCamber);
		int rearOffset;
		TryParseInt(args, "rear_offset", invalid, out rearOffset);
		int rearCamber;
		TryParseInt(args, "rear_camber", invalid, out rearCamber);
		
		// The car is taken from playerData.myCarHaveId rather than from the page's arguments.
		// Unlike the preview handlers, this one does not call NextPage directly;
		// callbackSendAlignment does.
		requestSendAlignment(BNGRacing.instance.playerData.myCarHaveId, height, frontOffset, frontCamber, rearOffset, rearCamber);
	}
	
	#endregion
	

	//------------------------------------------------------------------------------------
	#region Camera Operation
	
	void setCurrentTab(string name)
	{
		// Several tabs share camera modes: "Sticker" uses the Color mode. A name not listed here
		// leaves the camera unchanged.
		switch(name)
		{
		case "Color":
			changeCameraMode(GarageCameraController.CameraMode.Color);
			break;
		case "Wing":
			changeCameraMode(GarageCameraController.CameraMode.Wing);
			break;
		case "Aero":
			changeCameraMode(GarageCameraController.CameraMode.Aero);
			break;
		case "Sticker":
			changeCameraMode(GarageCameraController.CameraMode.Color);
			break;
		case "Wheel":
			changeCameraMode(GarageCameraController.CameraMode.Wheel);
			break;
		case "VehicleHeight":
			changeCameraMode(GarageCameraController.CameraMode.Height);
			break;
		case "FrontWheel":
			changeCameraMode(GarageCameraController.CameraMode.FrontWheel);
			break;
		case "RearWheel":
			changeCameraMode(GarageCameraController.CameraMode.RearWheel);
			break;
		case "Neon":
			changeCameraMode(GarageCameraController.CameraMode.Neon);
			break;
		}
	}

	void setWingAeroCamera(string camera)
	{
		// Unlike setCurrentTab, this has a default. Any other string, and a null camera_type,
		// falls to the Color mode, because a string switch with no null case sends null to
		// default.
		switch(camera)
		{
		case "Wing":
			changeCameraMode(GarageCameraController.CameraMode.Wing);
			break;
		case "Aero":
			changeCameraMode(GarageCameraController.CameraMode.Aero);
			break;
		case "Wheel":
			changeCameraMode(GarageCameraController.CameraMode.Wheel);
			break;
		default:
			changeCameraMode(GarageCameraController.CameraMode.Color);
			break;
		}
	}

	void changeCameraMode(GarageCameraController.CameraMode camera)
	{
		// All camera changes go through this one method. OnExit and OnTabSelect reply to the page
		// only after it has run.
		webController.ChangeGarageCamera(camera);
	}

	#endregion
	

	//------------------------------------------------------------------------------------
	#region source of Request

	private void requestDressUpInfo() {
		// The request carries no fields. The whole dress-up state comes back in the response.
		var request = new JalvoDex.Protocol.CarDressUpsGetDressUpInfo.Request();
		// openSendPacket receives the request and the send method. Each success callback's
		// closeSendPacket call is its counterpart.
		openSendPacket(request, sendDressUpInfoPacket);
	}

	private void sendDressUpInfoPacket(JalvoDex.Protocol.CarDressUpsGetDressUpInfo.Request request) {
		BNGRacing.service.bsConnection.CarDressUpsGetDressUpInfo(request, callbackDressUpInfoPacket);
	}


	private void requestSetColor(int index) {
		var request = new JalvoDex.Protocol.CarDressUpsSetColor.Request();
		request.colorIndex = index;
		// Each set request carries playerData as its reference. The same object is passed to the
		// JSON converter when the dress-up info is returned.
		request.reference = BNGRacing.instance.playerData;
		openSendPacket(request, sendSetColorPacket);
	}

	private void sendSetColorPacket(JalvoDex.Protocol.CarDressUpsSetColor.Request request) {
		BNGRacing.service.bsConnection.CarDressUpsSetColor(request, callbackSetColorPacket);
	}

	
	private void requestSetWingAero(int dressUpCarId, int colorIndex, int wingAeroIndex, bool removeSticker) {
		// CarDressUpsSetDressUp is also used by requestSendAlignment. This path fills the
		// wing/aero fields and dressUpCarId, not carId, and its callback is
		// callbackSetWingAeroPacket.
		var request = new JalvoDex.Protocol.CarDressUpsSetDressUp.Request();
		request.dressUpCarId = dressUpCarId;
		request.colorIndex = colorIndex;
		request.wingAeroIndex = wingAeroIndex;
		request.removeSticker = removeSticker;
		request.reference = BNGRacing.instance.playerData;
		openSendPacket(request, sendSetWingAeroPacket);
	}

	private void sendSetWingAeroPacket(JalvoDex.Protocol.CarDressUpsSetDressUp.Request request) {
		BNGRacing.service.bsConnection.CarDressUpsSetDressUp(request, callbackSetWingAeroPacket);
	}


	private void requestSetWheel(int id) {
		var request = new JalvoDex.Protocol.CarDressUpsSetWheel.Request();
		request.wheelId = id;
		request.reference = BNGRacing.instance.playerData;
		openSendPacket(request, sendSetWheelPacket);
	}

	private void sendSetWheelPacket(JalvoDex.Protocol.CarDressUpsSetWheel.Request request) {
		BNGRacing.service.bsConnection.CarDressUpsSetWheel(request, callbackSetWheelPacket);
	}


	private void requestSetNeon(int id) {
		var request = new JalvoDex.Protocol.CarDressUpsSetNeon.Request();
		request.neonId = id;
		request.reference = BNGRacing.instance.playerData;
		openSendPacket(request, sendSetNeonPacket);
	}

	private void sendSetNeonPacket(JalvoDex.Protocol.CarDressUpsSetNeon.Request request) {
		BNGRacing.service.bsConnection.CarDressUpsSetNeon(request, callbackSetNeonPacket);
	}

	
	private void requestSetSticker(bool remove) {
		var request = new JalvoDex.Protocol.CarDressUpsSetSticker.Request();
		request.removeSticker = remove;
		request.reference = BNGRacing.instance.playerData;
		openSendPacket(request, sendSetStickerPacket);
	}
	
	private void sendSetStickerPacket(JalvoDex.Protocol.CarDressUpsSetSticker.Request request) {
		BNGRacing.service.bsConnection.CarDressUpsSetSticker(request, callbackSetStickerPacket);
	}


	private void requestSendAlignment(int car_id, int height, int f_offset, int f_camber, int r_offset, int r_camber) {
		// Same request type as requestSetWingAero, but only the car id and the alignment levels
		// are set. The reply goes to callbackSendAlignment, which changes no car model.
		var request = new JalvoDex.Protocol.CarDressUpsSetDressUp.Request();
		
		request.carId                = car_id;
		request.vehicleHeightLevel   = height;
		request.frontWheelOffsetLevel = f_offset;
		request.frontCamberAngleLevel = f_camber;
		request.rearWheekOffsetLevel  = r_offset;
		request.rearCamberAngleLevel  = r_camber;
		request.reference = BNGRacing.instance.playerData;
		
		openSendPacket(request, sendSendAlignment);
	}
	
	private void sendSendAlignment(JalvoDex.Protocol.CarDressUpsSetDressUp.Request request) {
		BNGRacing.service.bsConnection.CarDressUpsSetDressUp(request, callbackSendAlignment);
	}
		
	#endregion
	

	//------------------------------------------------------------------------------------
	#region source of Callback
	
	void callbackDressUpInfoPacket(JalvoDex.Protocol.CarDressUpsGetDressUpInfo.Response response, AsyncRequestError err) {
		
		// On a non-success error, handleRequestError receives a null payload and closeSendPacket
		// is not called on this path.
		if ( err == AsyncRequestError.Success ) {
			
			closeSendPacket ();

			// The page's data is built from both the stored player data and this response.
			string jsonStr = ViewJson.Converter.ToCarDressUp(BNGRacing.instance.playerData, response);

			webController.NextPage(jsonStr);
		}
		else {
			
			handleRequestError (err, null);
		}
	}


	void callbackSetColorPacket(JalvoDex.Protocol.CarDressUpsSetColor.Response response, AsyncRequestError err) {
		
		if ( err == AsyncRequestError.Success ) {
			
			closeSendPacket ();

			// Applies response.colorIndex, the server's value, rather than the index the page
			// sent.
			webController.ChangeCarObjectColor(response.colorIndex);
			
			webController.NextPage (null);
		}
		else {
			
			handleRequestError (err, null);
		}
	}

	
	void callbackSetWingAeroPacket(JalvoDex.Protocol.CarDressUpsSetDressUp.Response response, AsyncRequestError err) {
		
		if ( err == AsyncRequestError.Success ) {
			
			closeSendPacket ();

			// removeSticker is read with .Value, so this call needs the response to carry a
			// non-null value. The page then receives the response converted to JSON rather than
			// null.
			webController.ChangeCarWingAero(response.dressUpCarId, response.colorIndex, response.wingAeroIndex, response.removeSticker.Value);
			
			webController.NextPage (ViewJson.Converter.ToCarDressUpsSetDressUp(response));
		} else {
			
			handleRequestError (err, null);
		}
	}


	void callbackSetWheelPacket(JalvoDex.Protocol.CarDressUpsSetWheel.Response response, AsyncRequestError err) {
		
		if ( err == AsyncRequestError.Success ) {
			closeSendPacket ();
			// Swaps the wheel model using the server's wheelId.
			webController.ChangeCarWheelObject(response.wheelId);
			webController.NextPage (null);
		}
		else {
			handleRequestError (err, null);
		}
	}


	void callbackSetNeonPacket(JalvoDex.Protocol.CarDressUpsSetNeon.Response response, AsyncRequestError err) {
		
		if ( err == AsyncRequestError.Success ) {
			closeSendPacket ();
			webController.NextPage (null);
		}
		else {
			handleRequestError (err, null);
		}
	}


	void callbackSetStickerPacket(JalvoDex.Protocol.CarDressUpsSetSticker.Response response, AsyncRequestError err) {
		
		if ( err == AsyncRequestError.Success ) {
			
			closeSendPacket ();

			// Shows or hides the sticker using the server's removeSticker value.
			webController.ChangeCarSticker(response.removeSticker);
			
			webController.NextPage (null);
		}
		else {
			
			handleRequestError (err, null);
		}
	}


	void callbackSendAlignment(JalvoDex.Protocol.CarDressUpsSetDressUp.Response response, AsyncRequestError err) {
		
		if ( err == AsyncRequestError.Success ) {
			
			closeSendPacket ();

			// Replies with the same converter as the wing/aero callback, but leaves the car model
			// alone. Height and alignment are previewed by OnDisplayVehicleHeight and
			// OnDisplayWheelAlignment.
			webController.NextPage (ViewJson.Converter.ToCarDressUpsSetDressUp(response));
		} else {
			
			handleRequestError (err, null);
		}
	}
	
	#endregion
	

	//------------------------------------------------------------------------------------
	#region Override
	
	public override void AddEventHandler()
	{
		// Registers eleven event-ID and handler pairs. RemoveEventHandler must list the same
		// pairs, or a handler stays attached after the screen is gone.
		UIManagerScript uiManage = UIManagerScript.Instance;
		uiManage.AddEventHandler(eventIDEnter, OnEnter);
		uiManage.AddEventHandler(eventIDExit, OnExit);
		uiManage.AddEventHandler(eventIDTabSelect, OnTabSelect);							// カスタムメニュー・タブボタン選択時
		uiManage.AddEventHandler(eventIDSelectColor, OnSelectColor);
		uiManage.AddEventHandler(eventIDSelectWheel, OnSelectWheel);
		uiManage.AddEventHandler(eventIDSelectNeon, OnSelectNeon);
		uiManage.AddEventHandler(eventIDRemoveSticker, OnRemoveSticker);
		uiManage.AddEventHandler(eventIDSelectWingAero, OnSelectWingAero);
		uiManage.AddEventHandler(eventIDDisplayVehicleHeight, OnDisplayVehicleHeight);
		uiManage.AddEventHandler(eventIDDisplayWheelAlignment, OnDisplayWheelAlignment);
		uiManage.AddEventHandler(eventIDSendAlignment, OnSendAlignment);
	}
	
	public override void RemoveEventHandler()
	{
		// Mirrors AddEventHandler pair for pair. When an event is added there, add its removal
		// here.
		UIManagerScript uiManage = UIManagerScript.Instance;
		uiManage.RemoveEventHandler(eventIDEnter, OnEnter);
		uiManage.RemoveEventHandler(eventIDExit, OnExit);
		uiManage.RemoveEventHandler(eventIDTabSelect, OnTabSelect);
		uiManage.RemoveEventHandler(eventIDSelectColor, OnSelectColor);
		uiManage.RemoveEventHandler(eventIDSelectWheel, OnSelectWheel);
		uiManage.RemoveEventHandler(eventIDSelectNeon, OnSelectNeon);
		uiManage.RemoveEventHandler(eventIDRemoveSticker, OnRemoveSticker);
		uiManage.RemoveEventHandler(eventIDSelectWingAero, OnSelectWingAero);
		uiManage.RemoveEventHandler(eventIDDisplayVehicleHeight, OnDisplayVehicleHeight);
		uiManage.RemoveEventHandler(eventIDDisplayWheelAlignment, OnDisplayWheelAlignment);
		uiManage.RemoveEventHandler(eventIDSendAlignment, OnSendAlignment);
	}
	#endregion

}
