/*
 * Tracks activation countdowns for the garage car list and shows the activation-complete window.
 * Each frame, Update passes every car's activation time from player data to the waiting-cars
 * service. While the list is open, it compares the service's time with the time last shown for
 * each car and sends only the changed entries to the page through JavaScript. carDispInfo, filled
 * by updateCarDisplayInfo, maps have_id to the car's list index and its shown time in seconds.
 * When enableWindow is set and no window is open, Update takes at most one pending notification
 * per frame.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class HCCarsActivateScript : htmlControllerBase 
{
	/// <summary>
	/// Set from outside this script; it gates the completion window in Update.
	/// </summary>
	[NonSerialized]
	public bool enableWindow;
	
	private string eventIDCloseWindow = "OnClosePartsActivateResultWindow";
	private string eventIDEnterCarList = "OnEnterGarageCarList";
	private string eventIDExitCarList = "OnExitGarageCarList";
	/// <summary>
	/// True while the completion window is shown. OnCloseWindow clears it so that Update can show
	/// the next one.
	/// </summary>
	private bool displayWindow;
	private bool displayCarsActivateTime;
	
	private struct CarDispInfo
	{
		public int dispIndex;
		public int activateTime;
	}
	/// <summary>
	/// Keyed by have_id. It is emptied when the list is rebuilt or exited.
	/// </summary>
	private Dictionary<int, CarDispInfo> carDispInfo;
		
	private void OnCloseWindow(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, true);
		this.displayWindow = false;
	}
	
	private void OnEnterCarList(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, false);	// htmlControllerBase.onBackKeyByAndroidを呼ばないようにオプション設定
		this.displayCarsActivateTime = true;
	}

	private void OnExitCarList(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, false);	// htmlControllerBase.onBackKeyByAndroidを呼ばないようにオプション設定
		this.displayCarsActivateTime = false;
		this.carDispInfo.Clear();
	}
	
	public void updateCarDisplayInfo(ViewJson.Schema.PlayerCars cars)
	{
		this.carDispInfo.Clear();
		for (var index = 0; index < cars.cars.Length; index++) {
			var car = cars.cars[index];
			// Each car's list position is its array index, and its activate_time object is
			// rewritten in place for display.
			this.updateDisplayCarInfo(car.have_id, index, ref car.activate_time);
		}
	}
	
	private void updateDisplayCarInfo(int have_id, int index, ref ViewJson.Schema.PlayerCars.Car.ActivateTime activateTime)
	{
		CarDispInfo dispInfo;
		dispInfo.dispIndex = index;
		int totalSec = 0;
		if (activateTime != null) 
		{
			// Seconds are stored before the display conversion below; for example, h=1, m=2, s=3
			// gives 3600+120+3 = 3723.
			totalSec = activateTime.h * 60 * 60 + activateTime.m * 60 + activateTime.s;
		}
		dispInfo.activateTime = totalSec;
		this.carDispInfo[have_id] = dispInfo;

		// 表示用時刻の変換
		this.convertDisplayCarActivateTime(ref activateTime);
	}

	// 車の生成が変わるときは必ず実行する。車所有解除も。（アクティベート時刻が変わるため）
	public static void SweepWaitingCarService()
	{
		int[] carHaveIdArray = GARRIREXRacing.instance.playerData.carHaveIdArray;
		if (carHaveIdArray != null) 
		{
			GARRIREXRacing.service.waitingCars.CleanUp(carHaveIdArray);
		}
	}

	// activateTimeの変換。hが0以下なら-1とし、かつ、mが0以下なら-1とする。
	private void convertDisplayCarActivateTime(ref ViewJson.Schema.PlayerCars.Car.ActivateTime activateTime)
	{
		if (activateTime != null && activateTime.h <= 0) 
		{
			activateTime.h = -1;
			if (activateTime.m <= 0) 
			{
				activateTime.m = -1;
			}
		}
	}

	/// <summary>
	/// Splits seconds into hours, minutes and seconds; for example, 3723 gives h=1, m=2, s=3. Zero
	/// or a negative value gives null, which GetActivateTimeJSON writes as null.
	/// </summary>
	private ViewJson.Schema.PlayerCars.Car.ActivateTime CreateActivateTime(int time)
	{
		if (time > 0) 
		{
			ViewJson.Schema.PlayerCars.Car.ActivateTime at = new ViewJson.Schema.PlayerCars.Car.ActivateTime();
			int h = time / 60 / 60;
			at.h = h;
			time -= h * 60 * 60;
			int m = time / 60;
			at.m = m;
			int s = time - (m * 60);
			at.s = s;
			return at;
		}
		return null;
	}

	// 現在用
	private string GetActivateTimeJSON(ViewJson.Schema.PlayerCars.Car.ActivateTime activateTime)
	{
		if (activateTime == null) 
		{
			return "null";
		}
		return ViewJson.Converter.ToUserCarActivateTime(activateTime);
	}

	private void Start()
	{
		this.carDispInfo = new Dictionary<int, CarDispInfo>();
	}

	private void Update()
	{
		WaitingCarsService waitingService = GARRIREXRacing.service.waitingCars;
		
		// 全パーツのアクティベート時間を、聞くだけ聞いて教えてくれないWaitingCarsServiceに教える。
		ViewJson.Schema.CarPartsActivateTime[] times = ViewJson.Converter.GetCarPartsActivateTimes(GARRIREXRacing.instance.playerData);
		foreach (ViewJson.Schema.CarPartsActivateTime i in times)
		{
			waitingService.UpdateActivateTime(i.haveId, i.allActivateTime);
		}
		
		//全車アクティベートサービスの車所有情報（アクティベート時刻）とカー一覧画面の情報を比べ、
		//差があったら更新する。
		if (this.displayCarsActivateTime) 
		{
			int t_updated = 0;
			StringBuilder sb_t = new StringBuilder(1024);
			sb_t.Append("[");
			foreach (ViewJson.Schema.CarPartsActivateTime i in times) 
			{
				int serviceActivateTime = waitingService.GetActivateTime(i.haveId);
				try 
				{
					// A car that is in times but not in carDispInfo throws KeyNotFoundException,
					// which is caught below, so that car is skipped.
					CarDispInfo dispInfo = this.carDispInfo [i.haveId];
					ViewJson.Schema.PlayerCars.Car.ActivateTime serviceDispTime = this.CreateActivateTime (serviceActivateTime);
					ViewJson.Schema.PlayerCars.Car.ActivateTime displayDispTime = this.CreateActivateTime (dispInfo.activateTime);
					this.convertDisplayCarActivateTime (ref serviceDispTime);
					this.convertDisplayCarActivateTime (ref displayDispTime);
					
					// A stored time of zero gives null and is never sent. Otherwise the entry is
					// sent when Equals reports the two converted times as different, and the
					// stored seconds take the service value so the same change is not sent again.
					if (displayDispTime != null && !displayDispTime.Equals (serviceDispTime)) {
						// 所有車が変わっていたら画面を更新する
						if (t_updated > 0) {
							sb_t.Append (",");
						}
						// Doubled braces are literal in AppendFormat, so each entry looks like
						// {index:2,activate_time:...}.
						sb_t.AppendFormat (
						"{{index:{0},activate_time:{1}}}", 
						dispInfo.dispIndex, 
						this.GetActivateTimeJSON (serviceDispTime));
						t_updated++;
						dispInfo.activateTime = serviceActivateTime;
						this.carDispInfo [i.haveId] = dispInfo;
					}
				} catch (KeyNotFoundException) {
				} catch (Exception) {
				}
			}
			// The JavaScript call happens only when at least one entry changed, and it passes the
			// array of just those entries.
			if (t_updated > 0) 
			{
				sb_t.Append("]");
				webController.callJavaScript("GarageCarList.updateCarListActivateTime(" + sb_t.ToString() + ");");
			}
		}

		//車アクティベート完了をお知らせする。
		if (this.enableWindow && !this.displayWindow) 
		{
			int notifyHaveID;
			// The notification is removed whether or not the car is still owned. Only an owned car
			// opens the window, which then blocks further notifications until OnCloseWindow runs.
			if (waitingService.TryGetNotifyHaveID(out notifyHaveID)) 
			{
				// 登録されている車でなければはじく
				CarParameter data = GARRIREXRacing.instance.playerData.GetHaveCarParameter(notifyHaveID);			
				if (data != null) 
				{
					string json = "{'car_name_id':'" + data.nameId + "'}"; 
					webController.callJavaScript("PartsActivateResultWindow.showPartsActivateResultWindow(" + json + ");");
					this.displayWindow = true;
				}
				waitingService.RemoveNotified();
			}
		}
	}

	void OnDestroy()
	{
		// On destroy, waiting-car data is cleaned up against the player's current have_id list.
		HCCarsActivateScript.SweepWaitingCarService();
	}
	
	public override void AddEventHandler()
	{
		var ui = UIManagerScript.Instance;
		ui.AddEventHandler(this.eventIDCloseWindow, this.OnCloseWindow);
		ui.AddEventHandler(eventIDEnterCarList, OnEnterCarList);
		ui.AddEventHandler(eventIDExitCarList, OnExitCarList);
	}
	
	public override void RemoveEventHandler()
	{
		var ui = UIManagerScript.Instance;
		ui.RemoveEventHandler(this.eventIDCloseWindow, this.OnCloseWindow);
		ui.RemoveEventHandler(eventIDEnterCarList, OnEnterCarList);
		ui.RemoveEventHandler(eventIDExitCarList, OnExitCarList);
	}
}
