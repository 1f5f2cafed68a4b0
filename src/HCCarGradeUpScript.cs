/*
 * Drives the grade-up screen, where a base car is graded up using a material car. Web-view events
 * reach the handlers registered in AddEventHandler. Opening the base-car list requests grade-up
 * info from the server and waits for it in a coroutine. Picking a base car stores its have_id and
 * shows the material choices, and picking a material stores its have_id. The grade-up event then
 * sends both ids. The two ids and the cached server response are shared by all of these steps, and
 * OnSelectBaseCar builds a page only after the list step has cached the response.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using JalvoDex.Protocol;

public class HCCarGradeUpScript : htmlSortControllerBase
{
	private const string eventIDBaseCarList = "OnCarGradeUpBaseCarList";
	private const string eventIDSelectBaseCar = "OnCarGradeUpSelectBaseCar";
	private const string eventIDSelectMaterialCar = "OnCarGradeUpSelectMaterialCar";
	private const string eventIDGradeUp = "OnGradeUpCar";
	private const string eventIDCloseReesult = "OnCloseGradeUpCarResultWindow";

	/// <summary>
	/// Cached reply of the grade-up info request. It is set to null before each request, so
	/// waitGetGradeUpCarInfo can tell when the reply to that request has arrived.
	/// </summary>
	private UserCarsGetGradeUpCarInfo.Response responseGradeUpCarInfo;

	// 基点となる車のhave_id
	private int baseCarHaveId;
	// 素材となる車のhave_id
	private int materialCarHaveId;

	private void OnBaseCarList(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, true);

		// Only a call without sort arguments clears the selection and fetches the info again. A
		// call that carries sort arguments reuses the cached response, so the coroutine below runs
		// its action at once if that response is already set.
		if (!this.ContainsCarSortArguments(args))
		{
			this.clearSelectedHaveId();
			this.resetMakerId();
			this.requestGetGradeUpCarInfo();
		}
		CarSortSet sort = this.GetCarSort(args);
		
		// The page is built only once the response is non-null, and the sort is saved inside that
		// callback, so it is not stored if no reply ever arrives.
		StartCoroutine(this.waitGetGradeUpCarInfo( () => {
			this.SaveCarSort(sort);
			string json = ViewJson.Converter.ToCarGradeUpBaseSelect(
					GARRIREXRacing.instance.playerData, 
					sort.Sort,
					this.responseGradeUpCarInfo,
					sort.Order,
					sort.Filter);
			webController.NextPage(json);
		}));
	}
	
	private void OnSelectBaseCar(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, true);
		
		int haveId;
		try 
		{
			ParseIntErrorCodes ecodes;
			ecodes.KeyNotFound = WebViewErrorCode.CarGradeUpBaseHaveIdNotFound; 
			ecodes.InvalidCast = WebViewErrorCode.CarGradeUpBaseHaveIdInvalidCast;
			ecodes.Overflow = WebViewErrorCode.CarGradeUpBaseHaveIdOverflow;
			// If ParseInt throws for any reason, the handler returns and baseCarHaveId keeps its
			// previous value.
			haveId = this.ParseInt(args, "have_id", ecodes, true);
		} 
		catch(Exception)
		{
			return;
		}
		if (this.responseGradeUpCarInfo != null) 
		{
			this.baseCarHaveId = haveId;
			string json = ViewJson.Converter.ToCarGradeUpMaterialSelect(
					GARRIREXRacing.instance.playerData, 
					haveId,
					this.responseGradeUpCarInfo);
			webController.NextPage(json);
		}
		else 
		{
			this.showErrorGradeUpCarInfoResponseNull();
		}
	}

	private void OnSelectMaterialCar(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, true);
		
		int haveId;
		try 
		{
			ParseIntErrorCodes ecodes;
			ecodes.KeyNotFound = WebViewErrorCode.CarGradeUpMaterialHaveIdNotFound; 
			ecodes.InvalidCast = WebViewErrorCode.CarGradeUpMaterialHaveIdInvalidCast;
			ecodes.Overflow = WebViewErrorCode.CarGradeUpMaterialHaveIdOverflow;
			haveId = ParseInt(args, "have_id", ecodes, true);
		} 
		catch(Exception)
		{
			return;
		}
		// Only the id is kept here; OnGradeUp uses it later. NextPage(null) moves the web view on
		// without sending data.
		this.materialCarHaveId = haveId;
		webController.NextPage(null);
	}

	private void OnGradeUp(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, true);

		// 車が入れ替わるかもしれないので、今の車を破棄する
		if (this.baseCarHaveId == GARRIREXRacing.instance.playerData.myCarHaveId) 
		{
			webController.UnloadMyCarObject();
		}
		// Both ids are still 0 if nothing was selected since the last clearSelectedHaveId or since
		// the object was created.
		this.requestGradeUpCar(this.baseCarHaveId, this.materialCarHaveId);
	}

	private void OnCloseResult(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, true);

		webController.ChangeMyCarObject();
	}

	private void requestGetGradeUpCarInfo()
	{
		// Clearing the field first keeps waitGetGradeUpCarInfo waiting until this request's
		// callback stores the new reply.
		this.responseGradeUpCarInfo = null;
		UserCarsGetGradeUpCarInfo.Request request = new UserCarsGetGradeUpCarInfo.Request();
		this.openSendPacket(request, this.sendGetGradeUpCarInfoPacket);
	}
	
	private void sendGetGradeUpCarInfoPacket(UserCarsGetGradeUpCarInfo.Request request)
	{
		GARRIREXRacing.service.bsConnection.UserCarsGetGradeUpCarInfo(request, this.callbackGetGradeUpCarInfoPacket);
	}
	
	/// <summary>
	/// On error the response field stays null, so a waiting waitGetGradeUpCarInfo coroutine keeps
	/// yielding.
	/// </summary>
	private void callbackGetGradeUpCarInfoPacket(UserCarsGetGradeUpCarInfo.Response response, AsyncRequestError err)
	{
		if (err == AsyncRequestError.None)
		{
			this.closeSendPacket();
			this.responseGradeUpCarInfo = response;
		}
		else
		{
			this.handleRequestError(err, null);
		}
	}

	private void requestGradeUpCar( int baseId, int materialId )
	{
		UserCarsGradeUpCar.Request request = new UserCarsGradeUpCar.Request();
		request.baseHaveId = baseId;
		request.materialHaveId = materialId;
		request.reference = GARRIREXRacing.instance.playerData;
		this.openSendPacket(request, this.sendGradeUpCarPacket);
	}

	private void sendGradeUpCarPacket(UserCarsGradeUpCar.Request request)
	{
		GARRIREXRacing.service.bsConnection.UserCarsGradeUpCar(request, this.callbackGradeUpCarPacket);
	}

	private void callbackGradeUpCarPacket(UserCarsGradeUpCar.Response response, AsyncRequestError err)
	{
		if (err == AsyncRequestError.None)
		{
			// After success both selections return to 0, and the have_id reported in lostCarHaveId
			// is removed from waitingCars before the result page is shown.
			this.closeSendPacket();
			this.clearSelectedHaveId();
			GARRIREXRacing.service.waitingCars.ForceRemove(response.lostCarHaveId);
			string json = ViewJson.Converter.ToCarGradeUpResult(GARRIREXRacing.instance.playerData, response);
			webController.NextPage(json);
		}
		else
		{
			this.handleRequestError(err, null);
		}
	}

	private void showErrorGradeUpCarInfoResponseNull()
	{
	}

	/// <summary>
	/// Yields one frame at a time until the response field is non-null, then runs the action once.
	/// There is no timeout.
	/// </summary>
	private IEnumerator waitGetGradeUpCarInfo(System.Action action)
	{
		while (this.responseGradeUpCarInfo == null) 
		{
			yield return null;
		}
		action();
	}
	
	private void clearSelectedHaveId()
	{
		this.baseCarHaveId = 0;
		this.materialCarHaveId = 0;
	}

	private CarSortSet GetCarSort(IDictionary<string, object> args)
	{
		CarSortSet loadSort;
		this.processLoadCarSort(out loadSort, OutGamePlayerPrefs.gradeUpCar);
		return this.ParseCarSortArguments(args, loadSort);
	}

	private void SaveCarSort(CarSortSet sort)
	{
		this.processSaveCarSort(sort, ref OutGamePlayerPrefs.gradeUpCar);
	}

	/// <summary>
	/// Every event id added here is removed with the same handler in RemoveEventHandler, so the two
	/// lists must stay in step.
	/// </summary>
	public override void AddEventHandler()
	{
		UIManagerScript ui = UIManagerScript.Instance;
		ui.AddEventHandler(eventIDBaseCarList, OnBaseCarList);
		ui.AddEventHandler(eventIDSelectBaseCar, OnSelectBaseCar);
		ui.AddEventHandler(eventIDSelectMaterialCar, OnSelectMaterialCar);
		ui.AddEventHandler(eventIDGradeUp, OnGradeUp);
		ui.AddEventHandler(eventIDCloseReesult, OnCloseResult);
	}

	public override void RemoveEventHandler()
	{
		UIManagerScript ui = UIManagerScript.Instance;
		ui.RemoveEventHandler(eventIDBaseCarList, OnBaseCarList);
		ui.RemoveEventHandler(eventIDSelectBaseCar, OnSelectBaseCar);
		ui.RemoveEventHandler(eventIDSelectMaterialCar, OnSelectMaterialCar);
		ui.RemoveEventHandler(eventIDGradeUp, OnGradeUp);
		ui.RemoveEventHandler(eventIDCloseReesult, OnCloseResult);
	}
}
