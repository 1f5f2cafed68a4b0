/*
 * Turns the player state held in PlayerDataScript, and the server protocol responses, into the
 * ViewJson.Schema view objects and then into JSON strings through the private Serialize helper,
 * grouped by the screen that uses them. Some methods build a schema object by copying fields and
 * adding up values such as slot sizes, gasoline recovery and part activation timers. Others only
 * re-serialize a response's raw payload or a helper object's output. Builders that return schema
 * objects are reused by the string methods and by each other: ToBattlePage embeds the profile
 * header, and the grade-up and power-up results embed the garage header. Gasoline estimates use
 * the device UTC clock and part timers use the game's server clock, so repeated calls can return
 * different values.
 */
using UnityEngine;
using System.Collections.Generic;


namespace ViewJson {
	public static class Converter
	{

		#region Scene : Common

		/// <summary>
		/// Builds the profile header as an object so that other screens can embed it. When
		/// playerData or its serverRawPlayerBase is null, the header is returned exactly as
		/// constructed, with none of its fields filled in.
		/// </summary>
		public static ViewJson.Schema.ProfileHeader MakeProfileHeaderRaw(PlayerDataScript playerData)
		{
			var headerJson = new ViewJson.Schema.ProfileHeader();

			if ((playerData != null) && (playerData.serverRawPlayerBase != null)) {
				headerJson.name = playerData.serverRawPlayerBase.name;
				headerJson.level = playerData.serverRawPlayerBase.level;

				headerJson.xp = playerData.serverRawPlayerBase.xp;
				headerJson.xp_next = playerData.serverRawPlayerBase.xp_next;

				// Uses the locally estimated current gasoline rather than the last value the
				// server sent, so the header counts recovery that happened after that update.
				var nowGasoline = GetNowGasoline(playerData);
				headerJson.gasoline = nowGasoline.gasoline;
				headerJson.gasoline_max = nowGasoline.gasoline_max;

				headerJson.nitro = playerData.serverRawPlayerBase.nitro;
				headerJson.coin = playerData.serverRawPlayerBase.coin;
				headerJson.gold = playerData.serverRawPlayerBase.gold;

				// Car details are copied only when a current car exists; mycar.common is read
				// without its own null check.
				var mycar = playerData.myCar;
				if (mycar != null) {
					headerJson.mycar.name_id = mycar.common.name_id;
					headerJson.mycar.maker_name_id = mycar.common.maker_name_id;
					headerJson.mycar.icon_path = mycar.common.icon_path;
					headerJson.mycar.rarity = mycar.common.rarity;
					headerJson.mycar.rp = mycar.common.rp;
				}
			}

			return headerJson;
		}
		/// <summary>
		/// String form of MakeProfileHeaderRaw.
		/// </summary>
		public static string MakeProfileHeader(PlayerDataScript playerData)
		{
			return Serialize(MakeProfileHeaderRaw(playerData));
		}

		#endregion


		#region Scene : ProfileHeader

		/// <summary>
		/// Estimates the current gasoline from the last server value, the time passed since
		/// lastServerGasolineUpdateTime, and gasoline_recover_interval, which is in seconds per
		/// unit. Example: gasoline 3, max 10, interval 300 s, 1000 s elapsed gives 1000 / 300 = 3
		/// units, so the result is 6. When the server value is already at or above the max, it is
		/// returned unchanged and no recovery is added. A null player or base leaves both fields at
		/// their defaults.
		/// </summary>
		public static ViewJson.Schema.NowGasoline GetNowGasoline(PlayerDataScript playerData)
		{
			var nowGasoline = new ViewJson.Schema.NowGasoline();

			if ((playerData != null) && (playerData.serverRawPlayerBase != null)) {
				if (playerData.serverRawPlayerBase.gasoline_max > playerData.serverRawPlayerBase.gasoline) {
					var utcNow = System.DateTime.UtcNow;
					var lastServerGasolineUpdateTime = playerData.lastServerGasolineUpdateTime;
					var elapsedTime = utcNow - lastServerGasolineUpdateTime;
					var recoverGasoline = 0;
					if (playerData.serverRawPlayerBase.gasoline_recover_interval > 0) {
						// The int cast truncates TotalSeconds before the integer division, so
						// partial intervals never count. For example, 599 s at 300 s per unit
						// recovers 1 unit. An interval of zero or less disables recovery, which
						// also avoids division by zero.
						recoverGasoline = (int)elapsedTime.TotalSeconds / playerData.serverRawPlayerBase.gasoline_recover_interval;
					}
					nowGasoline.gasoline = playerData.serverRawPlayerBase.gasoline + recoverGasoline;
					// Caps the estimate so that a long absence never reports more than
					// gasoline_max.
					nowGasoline.gasoline = System.Math.Min(nowGasoline.gasoline, playerData.serverRawPlayerBase.gasoline_max);
				}
				else {
					nowGasoline.gasoline = playerData.serverRawPlayerBase.gasoline;
				}
				nowGasoline.gasoline_max = playerData.serverRawPlayerBase.gasoline_max;
			}
			
			return nowGasoline;
		}

		/// <summary>
		/// Returns the number of seconds from now until the tank is full. The full time is the last
		/// server update plus the missing units times the interval. Example: max 10, gasoline 7,
		/// interval 300 gives full at 900 s after the update; if 200 s have passed, the result is
		/// 700. Returns 0 for a null player.
		/// </summary>
		public static int GetMaxGasoline(PlayerDataScript playerData)	// 次のガソリンが満タンになるまでの秒数
		{
			var result = 0;
			if ((playerData != null) && (playerData.serverRawPlayerBase != null)) {

				var utcNow = System.DateTime.UtcNow;
				var diffGasoline = playerData.serverRawPlayerBase.gasoline_max - playerData.serverRawPlayerBase.gasoline;
				result = diffGasoline * playerData.serverRawPlayerBase.gasoline_recover_interval;
				var gasolineFullTime = playerData.lastServerGasolineUpdateTime.AddSeconds(result);
				result = (int)(gasolineFullTime - utcNow).TotalSeconds;
			}
			// A full tank, or a full time already in the past, gives a negative difference; the
			// floor turns this into 0.
			result = System.Math.Max(result, 0);
			return result;
		}

		/// <summary>
		/// String form of GetNowGasoline.
		/// </summary>
		public static string ToNowGasoline(PlayerDataScript playerData)
		{
			return Serialize(GetNowGasoline(playerData));
		}

		/// <summary>
		/// Serializes response.raw and deserializes it into the JsonSchema response type, then
		/// rewrites the SNS posting fields on that deserialized object instead of on response.raw.
		/// A posting field is set to -1 when the caller reports that the platform is unavailable;
		/// otherwise the server's value is kept.
		/// </summary>
		public static string ToUserItemsGetGasolinesInfo(
			JalvoDex.Protocol.UserItemsGetGasolinesInfo.Response response,
			bool canUseTwitter,
			bool canUseFacebook
		)
		{
			var json = Serialize(response.raw);
			var raw = JsonHelper.Deserialize<JalvoDex.JsonSchema.Response.UserItemsGetGasolinesInfo>(json);

			if (!canUseTwitter) {
				raw.can_post_twitter = -1;
			}
			
			if (!canUseFacebook) {
				raw.can_post_facebook = -1;
			}

			return Serialize(raw);
		}

		/// <summary>
		/// Returns the server JSON unchanged; both gasoline-use results need no conversion.
		/// </summary>
		public static string ToUserItemsUseGasoline(string srcJson)
		{
			return srcJson;
		}

		public static string ToUserItemsUseGasolineHalf(string srcJson)
		{
			return srcJson;
		}

		/// <summary>
		/// Re-serializes the raw SNS contribution response.
		/// </summary>
		public static string ToUserItemsSnsContribution(JalvoDex.Protocol.UserItemsSnsContribution.Response response)
		{
			return Serialize(response.raw);
		}
		#endregion

		#region Scene : CarList

		/// <summary>
		/// Sorts the given cars and projects each one into a PlayerCars.Car row. The sort key and
		/// direction are recorded as enum names so the view can show them. Each of the three source
		/// sections (common, possession, parts_slot) is copied only when it is non-null, so a car
		/// that lacks one still produces a row with those fields at their defaults. The direction
		/// defaults to Descending.
		/// </summary>
		public static ViewJson.Schema.PlayerCars SortUserCar(JalvoDex.JsonSchema.Response.Car[] cars, int myCarHaveId, PlayerDataScript.GarageCarSort sort, PlayerDataScript.SortOrder sortOrder = PlayerDataScript.SortOrder.Descending)
		{
			var playerCars = new ViewJson.Schema.PlayerCars();
			playerCars.sort = sort.ToString();
			playerCars.sort_order = sortOrder.ToString();
			// Array.Sort reorders the caller's array in place, so the caller sees the sorted order
			// after this call.
			System.Array.Sort(cars, new CarSortComparer(sort, sortOrder));
			var lines = new List<ViewJson.Schema.PlayerCars.Car>();
			foreach (var car in cars) {

				var line = new ViewJson.Schema.PlayerCars.Car();

				// Common
				if (car.common != null) {
					line.name_id = car.common.name_id;
					line.maker_id = car.common.maker_id;
					line.maker_name_id = car.common.maker_name_id;
					line.icon_path = car.common.icon_path;
					line.rarity = car.common.rarity;
					line.rp = car.common.rp;
					line.system = car.common.system;
					line.power = car.common.power;
					line.dash = car.common.dash;
					line.handling = car.common.handling;
					line.nitro_level = car.common.nitro_level;
					line.fuel_cost = car.common.fuel_cost;
					line.grade_up_car_id = car.common.grade_up_car_id;
				}

				// Possession
				if (car.possession != null) {
					line.have_id = car.possession.have_id;
					line.aichaku = car.possession.aichaku_level;
					line.aichaku_xp = car.possession.aichaku_xp;
					line.aichaku_next_xp = car.possession.aichaku_next_xp;
					line.favorite_flag = car.possession.favorite_flag;
					if (car.common != null) {
						line.grade_up_car_id = car.common.grade_up_car_id;
					}

					// Total remaining part activation time in seconds, from
					// CalcPartsActivateTimeAll. Only a positive total creates activate_time;
					// otherwise the field keeps the schema's default. Example: 3725 s becomes h =
					// 1, m = 2, s = 5.
					var activateTime = CalcPartsActivateTimeAll(car);
					if (activateTime > 0) {
						line.activate_time = new ViewJson.Schema.PlayerCars.Car.ActivateTime();
						var timeSpan = System.TimeSpan.FromSeconds(activateTime);
						line.activate_time.h = timeSpan.Hours;
						line.activate_time.m = timeSpan.Minutes;
						line.activate_time.s = timeSpan.Seconds;
					}

					// Marks the row of the car whose have_id equals the one passed in as the
					// current car.
					if (myCarHaveId == car.possession.have_id) {
						line.mycar = true;
					}
				}

				// PartsSlot
				if (car.parts_slot != null) {
					// total_slot_size adds the capacity of every slot, and used_slot_size adds
					// only the sizes of equipped parts. Example: slots 3, 2 and 2 holding parts of
					// size 2 and 1 give total 7 and used 3.
					line.total_slot_size = 0;
					foreach (var parts in car.parts_slot) {
						line.total_slot_size += parts.size;
						if (parts.parts != null) {
							line.used_slot_size += parts.parts.size;
						}
					}
				}

				lines.Add (line);
			}
			playerCars.cars = lines.ToArray();

			return playerCars;
		}

		public static string ToUserCars(ViewJson.Schema.PlayerCars playerCars)
		{
			return Serialize(playerCars);
		}

		public static string ToUserCarActivateTime(ViewJson.Schema.PlayerCars.Car.ActivateTime t)
		{
			return Serialize(t);
		}

		/// <summary>
		/// Uses the player's owned cars and current car id, with the default Descending order.
		/// </summary>
		public static string ToUserCars(PlayerDataScript playerData, PlayerDataScript.GarageCarSort sort)
		{
			return Serialize(SortUserCar(playerData.GetHaveCarArray(), playerData.myCarHaveId, sort));
		}

		/// <summary>
		/// Builds the garage header. The car stats, slot totals, car box flag and campaign
		/// dictionary are filled only when the current car and all three of its sections (common,
		/// possession, parts_slot) are present. A null player returns the header exactly as
		/// constructed. The grade-up flag is evaluated separately and does not depend on the
		/// current car.
		/// </summary>
		private static ViewJson.Schema.GarageHeader GetGarageHeader(PlayerDataScript playerData, Dictionary<string, object> campaignDic = null)
		{
			var garageHeader = new ViewJson.Schema.GarageHeader();
			if (playerData == null) {
				return garageHeader;
			}

			var myCar = playerData.myCar;
			if ((myCar != null) && (myCar.common != null) && (myCar.possession != null) && (myCar.parts_slot != null)) {
				garageHeader.name_id = myCar.common.name_id;
				garageHeader.maker_name_id = myCar.common.maker_name_id;
				garageHeader.aichaku = myCar.possession.aichaku_level;
				garageHeader.aichaku_xp = myCar.possession.aichaku_xp;
				garageHeader.aichaku_next_xp = myCar.possession.aichaku_next_xp;
				garageHeader.system = myCar.common.system;
				garageHeader.rarity = myCar.common.rarity;
				garageHeader.rp = myCar.common.rp;
				garageHeader.power = myCar.common.power;
				garageHeader.handling = myCar.common.handling;
				garageHeader.dash = myCar.common.dash;
				garageHeader.nitro_level = myCar.common.nitro_level;
				garageHeader.fuel_cost = myCar.common.fuel_cost;

				// Slot totals follow the same rule as in SortUserCar: the capacity of every slot,
				// and the sizes of equipped parts only.
				foreach (var partsSlot in myCar.parts_slot) {
					garageHeader.total_slot_size += partsSlot.size;
					if (partsSlot.parts != null) {
						garageHeader.used_slot_size += partsSlot.parts.size;
					}
				}

				garageHeader.car_box_available = playerData.isCarBoxAvailable;
				
				garageHeader.parts_power_up_campaign = campaignDic;
			}

			// 自分の車以外に、合成可能な車が存在するかを判定する
			foreach (var haveCar in playerData.GetHaveCarArray()) {
				// Stops at the first owned car for which GetSyntheticCarArray with false returns
				// any entries, so a single candidate is enough to enable grade-up.
				if (playerData.GetSyntheticCarArray(haveCar.possession.have_id, false).Length > 0) {
					garageHeader.enable_car_gradeup = true;
					break;
				}
			}

			return garageHeader;
		}
		/// <summary>
		/// String form of GetGarageHeader; campaignDic is attached only when the current car is
		/// complete.
		/// </summary>
		public static string MakeGarageHeader(PlayerDataScript playerData, Dictionary<string, object> campaignDic = null)
		{
			return Serialize(GetGarageHeader(playerData, campaignDic));
		}
		#endregion


		#region Scene : CarTuningMain

		/// <summary>
		/// Returns one entry per owned car, holding its have_id and the sum of its remaining part
		/// activation seconds. Returns null for a null player. A car whose
		/// CalcPartsActivateTimeArray result is null, because it has no parts_slot, keeps
		/// allActivateTime at its default.
		/// </summary>
		public static ViewJson.Schema.CarPartsActivateTime[] GetCarPartsActivateTimes(PlayerDataScript playerData)
		{
			ViewJson.Schema.CarPartsActivateTime[] result = null;
			if (playerData == null) {
				return result;
			}

			// The array is sized by haveCarCount but filled by indexing GetHaveCarArray with the
			// same index, so the two must agree in length.
			result = new ViewJson.Schema.CarPartsActivateTime[playerData.haveCarCount];
			
			var carArray = playerData.GetHaveCarArray();
			
			for (var iCar = 0; iCar < result.Length; iCar++) {
				result[iCar] = new ViewJson.Schema.CarPartsActivateTime();
				
				// have_idを保持するようにする
				if (carArray[iCar].possession != null) {
					result[iCar].haveId = carArray[iCar].possession.have_id;
				}
				
				// とりあえず全合計時間を表示する	
				var activateTimeArray = CalcPartsActivateTimeArray(carArray[iCar]);
				if (activateTimeArray != null) {
					var total = 0;
					foreach (var t in activateTimeArray) {
						total += t;
					}
					result[iCar].allActivateTime = total;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns per-slot remaining activation seconds and the total for the current car, or null
		/// when there is no player, no current car, or no slots. Because parts_slot is non-null
		/// here, CalcPartsActivateTimeArray returns an array with exactly one entry per slot, which
		/// is why indexing it by i is in range.
		/// </summary>
		public static ViewJson.Schema.MyCarPartsActivateTimes GetMyCarPartsActivateTimes(PlayerDataScript playerData)
		{
			ViewJson.Schema.MyCarPartsActivateTimes result = null;
			if (playerData == null) {
				return result;
			}

			var myCar = playerData.myCar;
			if ((myCar == null) || (myCar.parts_slot == null)) {
				return result;
			}

			result = new ViewJson.Schema.MyCarPartsActivateTimes();
			
			// とりあえず全合計時間を表示する
			var activateTimeArray = CalcPartsActivateTimeArray(myCar);
			result.partsSlot = new ViewJson.Schema.MyCarPartsActivateTimes.PartsSlot[myCar.parts_slot.Length];
			for (int i = 0; i < result.partsSlot.Length; i++) {
				var partsSlot = myCar.parts_slot[i];
				result.partsSlot[i] = new ViewJson.Schema.MyCarPartsActivateTimes.PartsSlot();
				var jsonPartsSlot = result.partsSlot[i];
				// A failed slot type conversion is ignored and leaves the type at its default; the
				// activation time is still filled in.
				try {
					jsonPartsSlot.type = (JalvoDex.Protocol.CarSlotType)partsSlot.type;
				}
				catch(System.Exception) {
				}
				jsonPartsSlot.activateTime = activateTimeArray[i];
				result.allActivateTime += activateTimeArray[i];
			}

			return result;
		}

		/// <summary>
		/// 車チューニングトップページの表示情報の組み立て
		/// </summary>
		/// <returns>The car tuning top.</returns>
		/// <param name="playerData">Player data.</param>
		public static ViewJson.Schema.CarTuningTop GetCarTuningTop(PlayerDataScript playerData)
		{
			var carTuningTop = new ViewJson.Schema.CarTuningTop();
			if (playerData == null) {
				return carTuningTop;
			}

			var myCar = playerData.myCar;
			if ((myCar == null) || (myCar.common == null) || (myCar.possession == null) || (myCar.parts_slot == null)) {
				return carTuningTop;
			}

			carTuningTop.rp = myCar.common.rp;
			carTuningTop.power = myCar.common.power;
			carTuningTop.dash = myCar.common.dash;
			carTuningTop.handling = myCar.common.handling;
			carTuningTop.nitro_level = myCar.common.nitro_level;
			carTuningTop.fuel_cost = myCar.common.fuel_cost;
			
			carTuningTop.used_slot_size = 0;
			foreach (var partsSlot in myCar.parts_slot) {
				carTuningTop.total_slot_size += partsSlot.size;
				if (partsSlot.parts != null) {
					carTuningTop.used_slot_size += partsSlot.parts.size;
				}
			}

			carTuningTop.parts_slot = new ViewJson.Schema.CarTuningTop.PartsSlot[myCar.parts_slot.Length];

			// The result has one entry per slot, in slot order, so index i here matches
			// myCar.parts_slot[i].
			var activateTimeArray = CalcPartsActivateTimeArray(myCar);
			
			for (int i = 0; i < carTuningTop.parts_slot.Length; i++) {
				carTuningTop.parts_slot[i] = new ViewJson.Schema.CarTuningTop.PartsSlot();
				var less = carTuningTop.parts_slot[i];
				var ms = myCar.parts_slot[i];

				try {
					less.type = (JalvoDex.Protocol.CarSlotType)ms.type;
				}
				catch(System.Exception) {
				}
				less.size = ms.size;
				if (ms.parts != null) {
					less.parts = new ViewJson.Schema.CarTuningTop.PartsSlot.Parts();
					less.parts.size = ms.parts.size;
					less.parts.max_level = ms.parts.max_level;
					less.parts.rarity = ms.parts.rarity;
					less.parts.name_id = ms.parts.name_id;
					less.parts.icon_path = ms.parts.icon_path;
					less.parts.id = ms.parts.id;
					less.parts.size_up_parts_id = ms.parts.size_up_parts_id;
					less.parts.kind = ms.parts.kind;
					// Level, enhancement values, stats and the favorite flag are copied only for a
					// part that has a possession section; an equipped part without one shows only
					// its catalogue fields.
					if (ms.parts.possession != null) {
						less.parts.level = ms.parts.possession.level;
						less.parts.kyoka_do = ms.parts.possession.kyoka_do;
						less.parts.kyoka_do_next = ms.parts.possession.kyoka_do_next;
						less.parts.power = ms.parts.power;
						less.parts.handling = ms.parts.handling;
						less.parts.dash = ms.parts.dash;
						less.parts.nitro_level = ms.parts.nitro_level;
						less.parts.fuel_cost = ms.parts.fuel_cost;
						less.parts.favorite_flag = ms.parts.possession.favorite_flag;
					}
					// Only equipped parts get a time; an empty slot still counts in the total
					// below, but its entry is always 0.
					carTuningTop.parts_slot[i].parts.activate_time = activateTimeArray[i];
				}
			}

			// Sums every slot's remaining time, giving the same figure as
			// CalcPartsActivateTimeAll.
			carTuningTop.activate_time = 0;
			foreach (var i in activateTimeArray) {
				carTuningTop.activate_time += i;
			}
			
			return carTuningTop;
		}

		public static string ToCarTuningTop(PlayerDataScript playerData)
		{
			return Serialize(GetCarTuningTop(playerData));
		}

		public static string ToCarTuningTop(ViewJson.Schema.CarTuningTop carTuningTop)
		{
			return Serialize(carTuningTop);
		}
		#endregion

		#region Scene : PA : Common
		/// <summary>
		/// Per-slot working record for CalcPartsActivateTimeArray. It carries the slot's original
		/// index so the array can be sorted by tuning time and then put back in slot order. Because
		/// setDt defaults to MaxValue, empty slots and slots whose date could not be read sort
		/// after every dated slot.
		/// </summary>
		public class ActivateTime
		{
			public System.DateTime setDt = System.DateTime.MaxValue;	// チューニング時刻
			public int slotIndex;		// 元のslotのインデックス
			public int activateRemain;	// PAの残り時間（差分計算）
			public int activateTime;	// PAの当初時間
		};

		/// <summary>
		/// チューニング済み車のパーツごとの残時間を計算する
		/// </summary>
		/// <returns>The parts activate time array.</returns>
		/// <param name="car">Car.</param>
		public static int[] CalcPartsActivateTimeArray(JalvoDex.JsonSchema.Response.Car car)
		{
			JalvoDex.JsonSchema.Response.Car.PartsSlot[] partsSlot = null;
			if (car == null) {
				return null;
			}
			if (car.parts_slot == null) {
				return null;
			}
			partsSlot = car.parts_slot;
			if (car.possession == null) {
				// A car with no possession, no attach time, or an unparsable attach time is
				// treated as having nothing running: every slot reports 0.
				return new int[partsSlot.Length];
			}
			if (car.possession.parts_attach_at == null) {
				return new int[partsSlot.Length];
			}
			if (car.possession.parts_attach_at.Length <= 0) {
				return new int[partsSlot.Length];
			}
			System.DateTime partsAttachAt;
			try {
				partsAttachAt = JalvoDex.Util.ToDateTime(car.possession.parts_attach_at);
			}
			catch (System.Exception) {
				return new int[partsSlot.Length];
			}
			var activateTimes = new ActivateTime[partsSlot.Length];
			var activateTimeTotal = 0;
			for (int i = 0; i < partsSlot.Length; i++) {
				var parts = partsSlot[i];
				activateTimes[i] = new ActivateTime();
				activateTimes[i].slotIndex = i;
				// Only an equipped part with a possession section gets a duration. If set_date
				// cannot be converted, the catch leaves this slot with MaxValue and 0 seconds.
				if ((parts.parts != null) && (parts.parts.possession != null)) {
					try {
						activateTimes[i].setDt = JalvoDex.Util.ToDateTime(parts.parts.possession.set_date);
						if (parts.parts.possession.activate_flag) {
							// A part whose activate_flag is set contributes no duration, so it
							// neither shows a timer nor uses up elapsed time.
							activateTimes[i].activateTime = 0;
						}
						else {
							activateTimes[i].activateTime = parts.parts.possession.activate_time;
						}
						activateTimes[i].activateRemain = activateTimes[i].activateTime;
						activateTimeTotal += activateTimes[i].activateTime;
					}
					catch(System.Exception) {
					}
				}
			}

			// 全PAスロットが空っ欠状態が確定したので、計算を終了する
			if (activateTimeTotal <= 0) {
				return new int[partsSlot.Length];
			}
			
			// チューニング時刻の古い順にソートする
			global::System.Array.Sort(activateTimes, delegate (ActivateTime x, ActivateTime y)
			{
				if (x == null && y == null) {
					return 0;
				}
				else if (x == null) {
					return -1;
				}
				else if (y == null) {
					return 1;
				}
				else {
					return System.DateTime.Compare(x.setDt, y.setDt);
				}
			});

			// パーツのアクティベート経過時間を調べる
			// 取り付けた時間からいくら経ったかを調べる！
			var now = GARRIREXRacing.service.clockService.serverTime;
			var elapsedTime = now - partsAttachAt;
			
			// 経過秒数
			var elapsedSec = System.Math.Max(0, (int)elapsedTime.TotalSeconds);
			
			// 全PA継続時間より、経過時間が長い（パーツが切れきっている状態なら、即残り時間0で帰る
			if (elapsedSec > activateTimeTotal) {
				return new int[partsSlot.Length];
			}
			
			// 経過時間の値から、パーツの残り時間を差分計算する
			var fillTime = elapsedSec;
			// Each part fully covered by the remaining elapsed time drops to 0 and passes the rest
			// on. The first part that outlasts the remainder keeps its unused seconds, and the
			// parts after it are untouched.
			foreach (var t in activateTimes) {
				if (t.activateRemain <= fillTime) {
					fillTime -= t.activateRemain;
					t.activateRemain = 0;
					// 続けてループ
				}
				else {
					t.activateRemain -= fillTime;
					fillTime = 0;
					// ループを抜ける
					break;
				}
			}

			// 差分計算したものを
			// また、元のインデックスに戻して、結果を返す
			global::System.Array.Sort(activateTimes, delegate (ActivateTime x, ActivateTime y)
			{
				if (x == null && y == null) {
					return 0;
				}
				else if (x == null) {
					return -1;
				}
				else if (y == null) {
					return 1;
				}
				else {
					return x.slotIndex - y.slotIndex;
				}
			});
			var result = new int[activateTimes.Length];
			for (int i = 0; i < result.Length; i++) {
				result[i] = activateTimes[i].activateRemain;
			}
			return result;
		}
		
		/// <summary>
		/// Sum of the per-slot remaining seconds, or 0 when the car or its slots are missing.
		/// </summary>
		public static int CalcPartsActivateTimeAll(JalvoDex.JsonSchema.Response.Car car)
		{
			var pats = CalcPartsActivateTimeArray(car);
			if (pats == null) {
				return 0;
			}
			var result = 0;
			foreach (var t in pats) {
				result += t;
			}
			return result;
		}
		#endregion
		
		#region Scene : PartsList

		/// <summary>
		/// Builds the parts list for one slot screen. It drops parts whose kind is 1, sorts the
		/// rest, and projects each part. For parts the player owns, it works out whether the part
		/// is on the current car, whether it is larger than a matching slot on that car, and
		/// whether it is the part in the slot shown on this screen. When src or its parts are
		/// missing, the result carries only the sort names. Enum.GetName gives null for values
		/// outside the enum.
		/// </summary>
		public static string ToPartsList(
			PlayerDataScript playerData,
			JalvoDex.Protocol.UserPartsGetSlotParts.Response src,
		    PlayerDataScript.PartsSort sort, PlayerDataScript.SortOrder sortOrder)
		{
			var partsList = new ViewJson.Schema.PartsList();
			partsList.sort = System.Enum.GetName(typeof(PlayerDataScript.PartsSort), sort);
			partsList.sort_order = System.Enum.GetName(typeof(PlayerDataScript.SortOrder), sortOrder);
			
			if ((src == null) || (src.raw == null) || (src.raw.parts == null)) {
				return Serialize(partsList);
			}

			partsList.slot_type = System.Enum.GetName(typeof(JalvoDex.Protocol.CarSlotType), src.carSlotType);
			
			var tmpParts = new JalvoDex.JsonSchema.Response.Car.PartsSlot.Parts[src.raw.parts.Length];
			// Sorting later works on a new array built from tmpPList, so the order of
			// src.raw.parts is left untouched.
			src.raw.parts.CopyTo (tmpParts, 0);

			// 転売防止対応（gashapon/tutorial）に伴い、
			// 車アクティベーション用のパーツはチューニングメインのリストに描画しないようにする
			var tmpPList = new List<JalvoDex.JsonSchema.Response.Car.PartsSlot.Parts>();
			tmpPList.AddRange(tmpParts);

			var tmpPList2 = new List<JalvoDex.JsonSchema.Response.Car.PartsSlot.Parts>();
			// Matching parts are collected first and removed afterwards, because removing items
			// from a List while enumerating it with foreach throws.
			foreach (var parts in tmpPList) {
				if (parts.kind == 1) {
					tmpPList2.Add(parts);
				}
			}
			foreach (var parts in tmpPList2) {
				tmpPList.Remove(parts);
			}
			
			tmpParts = tmpPList.ToArray();

			System.Array.Sort (tmpParts, new PartsSortComparer(sort, sortOrder));
			
			partsList.parts = new ViewJson.Schema.PartsList.Parts[tmpParts.Length];
			for (int i = 0; i < partsList.parts.Length; i++) {
				partsList.parts[i] = new ViewJson.Schema.PartsList.Parts();

				partsList.parts[i].type = tmpParts[i].type;
				partsList.parts[i].size = tmpParts[i].size;
				partsList.parts[i].max_level = tmpParts[i].max_level;
				partsList.parts[i].rarity = tmpParts[i].rarity;
				partsList.parts[i].name_id = tmpParts[i].name_id;
				partsList.parts[i].icon_path = tmpParts[i].icon_path;
				partsList.parts[i].power = tmpParts[i].power;
				partsList.parts[i].handling = tmpParts[i].handling;
				partsList.parts[i].dash = tmpParts[i].dash;
				partsList.parts[i].nitro_level = tmpParts[i].nitro_level;
				partsList.parts[i].fuel_cost = tmpParts[i].fuel_cost;
				partsList.parts[i].size_up_parts_id = tmpParts[i].size_up_parts_id;
				partsList.parts[i].id = tmpParts[i].id;
				partsList.parts[i].kind = tmpParts[i].kind;

				if (tmpParts[i].possession != null) {
					// Without player data, an owned part skips every possession-based field below,
					// including have_id and level.
					if (playerData == null) {
						continue;
					}
					// A negative myCarHaveId never marks any part as being on the current car.
					if ((playerData.myCarHaveId >= 0) && (playerData.myCarHaveId == tmpParts[i].possession.set_car_have_id)) {
						partsList.parts[i].set_mycar = true;
					}

					var mycar = playerData.myCar;

					// mycarに、パーツをつけることができる場所が存在しているか
					if ((mycar != null) && (mycar.parts_slot != null)) {
						// Maps the part's type to the car slot type it fits; Free parts fit both
						// Free1 and Free2. is_over_size becomes true when any matching slot is
						// smaller than the part. Example: a Free part of size 3 with Free1 size 2
						// and Free2 size 4 is over size because of Free1.
						foreach (var slot in mycar.parts_slot) {
							var carSlotType = (JalvoDex.Protocol.CarSlotType)slot.type;
				
							var sameType = false;
							switch ((JalvoDex.Protocol.PartsSlotType)tmpParts[i].type) {
							case JalvoDex.Protocol.PartsSlotType.Engine:
								sameType = ((carSlotType == JalvoDex.Protocol.CarSlotType.Engine));
								break;
							case JalvoDex.Protocol.PartsSlotType.Transmission:
								sameType = ((carSlotType == JalvoDex.Protocol.CarSlotType.Transmission));
								break;
							case JalvoDex.Protocol.PartsSlotType.Tire:
								sameType = ((carSlotType == JalvoDex.Protocol.CarSlotType.Tire));
								break;
							case JalvoDex.Protocol.PartsSlotType.Nitro:
								sameType = ((carSlotType == JalvoDex.Protocol.CarSlotType.Nitro));
								break;
							case JalvoDex.Protocol.PartsSlotType.Ecu:
								sameType = ((carSlotType == JalvoDex.Protocol.CarSlotType.Ecu));
								break;
							case JalvoDex.Protocol.PartsSlotType.Free:
								sameType = ((carSlotType == JalvoDex.Protocol.CarSlotType.Free1) || (carSlotType == JalvoDex.Protocol.CarSlotType.Free2));
								break;
							}
							
							if (sameType && (tmpParts[i].size > slot.size)){
								partsList.parts[i].is_over_size = true;
							}

							// mycarに着けているパーツなら、
							// 同じスロットに装着可能なパーツか、否かを判定する
							if (partsList.parts[i].set_mycar) {
								// set_this_slot is set only when the slot of this screen's type on
								// the current car holds the part with this exact have_id.
								if ((carSlotType == src.carSlotType)
									&& (slot.parts != null)
									&& (slot.parts.possession != null)
									&& (slot.parts.possession.have_id == tmpParts[i].possession.have_id)
								) {
									partsList.parts[i].set_this_slot = true;
								}
							}
						}
					}

					partsList.parts[i].set_car_name_id = tmpParts[i].possession.set_car_name_id;
					partsList.parts[i].have_id = tmpParts[i].possession.have_id;
					partsList.parts[i].level = tmpParts[i].possession.level;
					partsList.parts[i].kyoka_do = tmpParts[i].possession.kyoka_do;
					partsList.parts[i].kyoka_do_next = tmpParts[i].possession.kyoka_do_next;
					partsList.parts[i].get_date = tmpParts[i].possession.get_date;
					partsList.parts[i].favorite_flag = tmpParts[i].possession.favorite_flag;
					partsList.parts[i].activate_time = tmpParts[i].possession.activate_time;
				}
			}

			return Serialize(partsList);
		}
		#endregion
		
		
		#region Scene : PartsPowerUpReverse

		/// <summary>
		/// Wraps the all-parts response in a PartsPowerUp helper; the overload below does the same
		/// for a power-up result.
		/// </summary>
		public static PartsPowerUp GetPartsPowerUp(JalvoDex.Protocol.UserPartsGetAllParts.Response response)
		{
			return new PartsPowerUp(response);
		}

		public static PartsPowerUp GetPartsPowerUp(JalvoDex.Protocol.UserPartsPowerUp.Response response)
		{
			return new PartsPowerUp(response);
		}

		/// <summary>
		/// Produces the same output as ToPartsPowerUpBaseSelect.
		/// </summary>
		public static string ToPartsList(
			PartsPowerUp p,
			PlayerDataScript.PartsPowerUpCategory category,
			PlayerDataScript.PartsSort sort, PlayerDataScript.SortOrder sortOrder)
		{
			return Serialize(p.GetBaseSelect(category, sort, sortOrder));
		}

		public static string ToPartsPowerUpTop(PartsPowerUp p)
		{
			return Serialize(p.GetTop());
		}
		
		public static string ToPartsPowerUpBaseSelect(
			PartsPowerUp p,
			PlayerDataScript.PartsPowerUpCategory category,
			PlayerDataScript.PartsSort sort, PlayerDataScript.SortOrder sortOrder)
		{
			return Serialize(p.GetBaseSelect(category, sort, sortOrder));
		}

		public static string ToPartsPowerUpMaterialSelect(
			PartsPowerUp p,
			PlayerDataScript.PartsPowerUpCategory category,
			PlayerDataScript.PartsSort sort, PlayerDataScript.SortOrder sortOrder)
		{
			return Serialize(p.GetMaterialSelect(category, sort, sortOrder));
		}

		public static string ToPartsPowerUpMaterialSelectChanged(ViewJson.Schema.PartsPowerUpMaterialSelectChanged p)
		{
			return Serialize(p);
		}
		
		/// <summary>
		/// Looks up the base part by before.basePartsHaveId in both the before and the after
		/// snapshot, so both sides describe the same owned part. The possession fields are read
		/// without a null check. The garage header is rebuilt from the current playerData without a
		/// campaign dictionary, while the campaign shown comes from the after snapshot.
		/// </summary>
		public static string ToPartsPowerUpResult(
			PlayerDataScript playerData,
			PartsPowerUp before, PartsPowerUp after, JalvoDex.Protocol.UserPartsPowerUp.Response response)
		{
			var schema = new ViewJson.Schema.PartsPowerUpResult();
			
			var b = before.GetPartsRaw(before.basePartsHaveId);
			var a = after.GetPartsRaw(before.basePartsHaveId);

			if (b != null) {
				schema.before.id = b.id;
				schema.before.type = b.type;
				schema.before.size = b.size;
				schema.before.max_level = b.max_level;
				schema.before.rarity = b.rarity;
				schema.before.name_id = b.name_id;
				schema.before.icon_path = b.icon_path;
				schema.before.power = b.power;
				schema.before.handling = b.handling;
				schema.before.dash = b.dash;
				schema.before.nitro_level = b.nitro_level;
				schema.before.fuel_cost = b.fuel_cost;
				schema.before.size_up_parts_id = b.size_up_parts_id;
				schema.before.kind = b.kind;
				schema.before.level = b.possession.level;
				schema.before.kyoka_do = b.possession.kyoka_do;
				schema.before.kyoka_do_next = b.possession.kyoka_do_next;
				schema.before.set_car_have_id = b.possession.set_car_have_id;
				schema.before.set_car_name_id = b.possession.set_car_name_id;
				schema.before.favorite_flag = b.possession.favorite_flag;
			}
			
			if (a != null) {
				schema.after.id = b.id;
				schema.after.type = a.type;
				schema.after.size = a.size;
				schema.after.max_level = a.max_level;
				schema.after.rarity = a.rarity;
				schema.after.name_id = a.name_id;
				schema.after.icon_path = a.icon_path;
				schema.after.power = a.power;
				schema.after.handling = a.handling;
				schema.after.dash = a.dash;
				schema.after.nitro_level = a.nitro_level;
				schema.after.fuel_cost = a.fuel_cost;
				schema.after.size_up_parts_id = b.size_up_parts_id;
				schema.after.kind = a.kind;
				schema.after.level = a.possession.level;
				schema.after.kyoka_do = a.possession.kyoka_do;
				schema.after.kyoka_do_next = a.possession.kyoka_do_next;
				schema.after.set_car_have_id = a.possession.set_car_have_id;
				schema.after.set_car_name_id = a.possession.set_car_name_id;
				schema.after.favorite_flag = a.possession.favorite_flag;
			}
			
			// The status and enhancement amounts come straight from the power-up response.
			schema.status = response.raw.status;
			schema.kyoka_do = response.raw.kyoka_do;
			schema.bonus_kyoka_do = response.raw.bonus_kyoka_do;
			schema.campaign_kyoka_do = response.raw.campaign_kyoka_do;
			schema.garage_header = GetGarageHeader(playerData);
			schema.parts_power_up_campaign = after.partsPowerUpCampaign;
			
			return Serialize(schema);
		}
		#endregion

		/// <summary>
		/// Rewrites can_view_video_ads to -1 directly on response.raw, only when the server sent 1
		/// and the caller reports that video ads are unavailable; any other value passes through.
		/// </summary>
		public static string ToUsePartsActivateTicketConfirmation(
			JalvoDex.Protocol.UserItemsGetPartsActivateTicketNum.Response response,
			bool canUseVideoAds)
		{
			if (!canUseVideoAds && (response.raw.can_view_video_ads == 1)) {
				response.raw.can_view_video_ads = -1;
			}
			return Serialize(response.raw);
		}

		
		#region Scene : CarGradeUpBaseSelect
		/// <summary>
		/// Lists the cars that can serve as a grade-up base. These are the owned cars with common
		/// and possession sections and at least one synthesis partner according to
		/// GetSyntheticCarNum with false. The list is then filtered by CarFilter, sorted, and
		/// priced by rarity. A car whose rarity has no price entry keeps use_coin at its default.
		/// </summary>
		public static string ToCarGradeUpBaseSelect(
			PlayerDataScript playerData,
			PlayerDataScript.GarageCarSort sort,
			JalvoDex.Protocol.UserCarsGetGradeUpCarInfo.Response response,
		    PlayerDataScript.SortOrder sortOrder,
			CarFilter.FilterType filter
		)
		{
			var priceDic = new Dictionary<int, int>();
			// When several entries share a rarity, the first price wins because later duplicates
			// are skipped.
			foreach (var p in response.raw.rarities) {
				if (!priceDic.ContainsKey(p.rarity)) {
					priceDic.Add(p.rarity, p.price);
				}
			}
			
			var schema = new ViewJson.Schema.CarSynthesisBaseSelect();
			schema.coin = playerData.serverRawPlayerBase.coin;
			schema.sort = System.Enum.GetName(typeof(PlayerDataScript.GarageCarSort), sort);
			schema.sort_order = System.Enum.GetName(typeof(PlayerDataScript.SortOrder), sortOrder);
			schema.maker_id = filter.MakerId; 
			
			var cars = playerData.GetHaveCarArray();
			var dst = new List<JalvoDex.JsonSchema.Response.Car>();
			foreach (var car in cars) {
				if (car.common == null) {
					continue;
				}
				if (car.possession == null) {
					continue;
				}
				// 1つでも合成できる相手がいるときに、リストへ表示する
				if (playerData.GetSyntheticCarNum(car.possession.have_id, false) > 0) {
					dst.Add(car);
				}
			}

			var cars2 = dst.ToArray();

			cars2 = CarFilter.GetCarFilter(cars2, filter);
			System.Array.Sort(cars2, new CarSortComparer(sort, sortOrder));
			schema.cars = new ViewJson.Schema.CarSynthesisBaseSelect.Car[cars2.Length];
			for (int i = 0 ; i < schema.cars.Length ; i++) {
				var lessCar = new ViewJson.Schema.CarSynthesisBaseSelect.Car();
				var carRaw = cars2[i];
				lessCar.have_id = carRaw.possession.have_id;
				lessCar.aichaku = carRaw.possession.aichaku_level;
				lessCar.aichaku_xp = carRaw.possession.aichaku_xp;
				lessCar.aichaku_next_xp = carRaw.possession.aichaku_next_xp;
				lessCar.mycar = (carRaw.possession.have_id == playerData.myCarHaveId) ? true : false;
				lessCar.name_id = carRaw.common.name_id;
				lessCar.maker_name_id = carRaw.common.maker_name_id;
				lessCar.icon_path = carRaw.common.icon_path;
				lessCar.rarity = carRaw.common.rarity;
				lessCar.rp = carRaw.common.rp;
				lessCar.system = carRaw.common.system;
				lessCar.favorite_flag = carRaw.possession.favorite_flag;
				lessCar.grade_up_car_id = carRaw.common.grade_up_car_id;
				if (priceDic.ContainsKey(carRaw.common.rarity)) {
					lessCar.use_coin = priceDic[carRaw.common.rarity];
				}

				if (carRaw.parts_slot != null) {
					lessCar.total_slot_size = 0;
					foreach (var partsSlot in carRaw.parts_slot) {
						lessCar.total_slot_size += partsSlot.size;
						if (partsSlot.parts != null) {
							lessCar.used_slot_size += partsSlot.parts.size;
						}
					}
				}
				
				schema.cars[i] = lessCar;
			}
			return Serialize(schema);
		}
		#endregion
		
		#region Scene : CarGradeUpMaterialSelect

		/// <summary>
		/// Builds the material list for the chosen base car, together with the coin cost for the
		/// base's rarity. Reads serverRawPlayerBase and response.raw without null checks.
		/// </summary>
		public static string ToCarGradeUpMaterialSelect(
			PlayerDataScript playerData,
			int selectedBaseHaveId,
			JalvoDex.Protocol.UserCarsGetGradeUpCarInfo.Response response)
		{
			var result = new ViewJson.Schema.CarSynthesisMaterialSelect();
			result.coin = playerData.serverRawPlayerBase.coin;
			
			// 合成車の価格の計算
			var myCarHaveId = selectedBaseHaveId;
			var basecar = playerData.GetHaveCar (myCarHaveId);
			if (basecar != null) {
				var rarity = basecar.common.rarity;
				// The loop does not break, so if the rarity appears more than once, the last
				// matching price wins.
				for (int i = 0 ; i < response.raw.rarities.Length ; i++) {
					if (response.raw.rarities[i].rarity == rarity) {
						result.use_coin = response.raw.rarities[i].price;
					}
				}
			}
			
			// .. 合成車リストの作成
			var synthCars = playerData.GetSyntheticCarArray (selectedBaseHaveId, true);
			result.cars = new ViewJson.Schema.CarSynthesisMaterialSelect.Car[synthCars.Length];
			for (int i = 0 ; i < result.cars.Length; i++) {
				var car = new ViewJson.Schema.CarSynthesisMaterialSelect.Car();
				var synthCar = synthCars [i];
				car.have_id = synthCar.possession.have_id;
				car.aichaku = synthCar.possession.aichaku_level;
				car.aichaku_xp = synthCar.possession.aichaku_xp;
				car.aichaku_next_xp = synthCar.possession.aichaku_next_xp;
				car.name_id = synthCar.common.name_id;
				car.maker_name_id = synthCar.common.maker_name_id;
				car.icon_path = synthCar.common.icon_path;
				car.rarity = synthCar.common.rarity;
				car.rp = synthCar.common.rp;
				car.system = synthCar.common.system;
				car.favorite_flag = synthCar.possession.favorite_flag;
				car.grade_up_car_id = synthCar.common.grade_up_car_id;
				if (synthCar.possession.have_id == playerData.myCarHaveId) {
					car.mycar = true;
				}
				if (synthCar.parts_slot != null) {
					car.total_slot_size = 0;
					foreach (var partsSlot in synthCar.parts_slot) {
						car.total_slot_size += partsSlot.size;
						if (partsSlot.parts != null) {
							car.used_slot_size += partsSlot.parts.size;
						}
					}
				}
				
				result.cars [i] = car;
			}

			return Serialize(result);
		}
		#endregion
		
		#region Scene : CarGradeUpResult

		/// <summary>
		/// Fills before from response.lostCarBaseRaw and after from response.raw.new_car by pairing
		/// the two arrays, so both go through identical code. The stats reported are the car's own:
		/// the contribution of each equipped part is subtracted. A car without slots skips that
		/// adjustment and keeps its raw stats.
		/// </summary>
		public static string ToCarGradeUpResult(
			PlayerDataScript playerData,
			JalvoDex.Protocol.UserCarsGradeUpCar.Response response)
		{
			var schema = new ViewJson.Schema.CarSynthesisResult();
			schema.garage_header = GetGarageHeader(playerData);
			
			schema.before = new ViewJson.Schema.CarSynthesisResult.Car();
			schema.after = new ViewJson.Schema.CarSynthesisResult.Car();
			
			var cars = new ViewJson.Schema.CarSynthesisResult.Car[] {schema.before, schema.after};
			var serverCars = new JalvoDex.JsonSchema.Response.Car[] {response.lostCarBaseRaw, response.raw.new_car};
			for (int i_car = 0; i_car < cars.Length; i_car++) {
				var lessCar = cars[i_car];
				var serverCar = serverCars[i_car];
				lessCar.aichaku = serverCar.possession.aichaku_level;
				lessCar.aichaku_xp = serverCar.possession.aichaku_xp;
				lessCar.aichaku_next_xp = serverCar.possession.aichaku_next_xp;
				lessCar.name_id = serverCar.common.name_id;
				lessCar.maker_name_id = serverCar.common.maker_name_id;
				lessCar.icon_path = serverCar.common.icon_path;
				lessCar.rarity = serverCar.common.rarity;
				lessCar.rp = serverCar.common.rp;
				lessCar.system = serverCar.common.system;
				lessCar.power = serverCar.common.power;
				lessCar.handling = serverCar.common.handling;
				lessCar.dash = serverCar.common.dash;
				lessCar.nitro_level = serverCar.common.nitro_level;
				lessCar.fuel_cost = serverCar.common.fuel_cost;
				lessCar.max_color = serverCar.common.max_color_num;
				lessCar.max_wing = serverCar.common.max_wing_num;
				lessCar.max_aero = serverCar.common.max_aero_num;
				lessCar.favorite_flag = serverCar.possession.favorite_flag;
				lessCar.grade_up_car_id = serverCar.common.grade_up_car_id;

				if (serverCar.parts_slot == null) {
					continue;
				}
				lessCar.total_slot_size = 0;
				foreach (var partsSlot in serverCar.parts_slot) {
					lessCar.total_slot_size += partsSlot.size;
					// Records each slot's capacity by type; a type not listed still adds to
					// total_slot_size but sets no per-type field.
					switch ((JalvoDex.Protocol.CarSlotType)partsSlot.type) {
					case JalvoDex.Protocol.CarSlotType.Engine:
						lessCar.engine_slot_size = partsSlot.size;
						break;
					case JalvoDex.Protocol.CarSlotType.Transmission:
						lessCar.transmission_slot_size = partsSlot.size;
						break;
					case JalvoDex.Protocol.CarSlotType.Tire:
						lessCar.tire_slot_size = partsSlot.size;
						break;
					case JalvoDex.Protocol.CarSlotType.Nitro:
						lessCar.nitro_slot_size = partsSlot.size;
						break;
					case JalvoDex.Protocol.CarSlotType.Ecu:
						lessCar.ecu_slot_size = partsSlot.size;
						break;
					case JalvoDex.Protocol.CarSlotType.Free1:
						lessCar.free1_slot_size = partsSlot.size;
						break;
					case JalvoDex.Protocol.CarSlotType.Free2:
						lessCar.free2_slot_size = partsSlot.size;
						break;
					}
					if (partsSlot.parts != null) {
						lessCar.used_slot_size += partsSlot.parts.size;
						
						// Removes the equipped part's bonus. Example: power 500 with an engine
						// part worth 40 reports 460.
						lessCar.power -= partsSlot.parts.power;
						lessCar.handling -= partsSlot.parts.handling;
						lessCar.dash -= partsSlot.parts.dash;
						lessCar.nitro_level -= partsSlot.parts.nitro_level;
						lessCar.fuel_cost -= partsSlot.parts.fuel_cost;
					}
				}
			}

			return Serialize(schema);
		}
		#endregion

		#region Scene : CarDressUp
		
		/// <summary>
		/// Builds the dress-up screen from the current car and the server's options. The current
		/// car and its sections are read without null checks.
		/// </summary>
		public static string ToCarDressUp(
			PlayerDataScript playerData,
			JalvoDex.Protocol.CarDressUpsGetDressUpInfo.Response response)
		{
			var schema = new ViewJson.Schema.DressUpInfo();
			JalvoDex.JsonSchema.Response.Car myCar = playerData.myCar;
			
			schema.colors = response.raw.color_ids;
			schema.colors = new int[response.raw.color_ids.Length];
			response.raw.color_ids.CopyTo(schema.colors, 0);
			schema.color_index = myCar.possession.color_index;

			// Entry 0 is always the standard wheel with id 0. Server wheels follow only when the
			// car allows wheel changes. Example: 3 server wheels give 4 entries, or just 1 when
			// changes are not allowed.
			var wheelArrayLength = myCar.common.is_change_wheel ? response.raw.wheels.Length : 0;
			schema.wheels = new ViewJson.Schema.DressUpInfo.WheelInfo[wheelArrayLength + 1];
			for (int i_wheel = 0; i_wheel < schema.wheels.Length; i_wheel++) {
				schema.wheels[i_wheel] = new ViewJson.Schema.DressUpInfo.WheelInfo();
				var wheel = schema.wheels[i_wheel];
				if (i_wheel == 0) {
					wheel.id = 0;   // スタンダードタイヤの場合、wheelIdは0になる
				}
				else {
					var w = response.raw.wheels[i_wheel - 1];
					wheel.maker_icon_path = w.maker_icon_path;
					wheel.logo_path = w.wheel_logo_path;
					wheel.icon_path = w.wheel_icon_path;
					wheel.id = w.wheel_id;
				}
				// is_set marks the entry whose id matches the car's wheel_id, so a wheel_id of 0
				// selects the standard entry.
				if (myCar.possession.wheel_id == wheel.id) {
					wheel.is_set = true;
				}
			}
			schema.wheel_adjust_available = response.raw.wheel_adjust_available;
			
			var maxWingNum = myCar.common.max_wing_num;
			var maxAeroNum = myCar.common.max_aero_num;
			schema.dress_up_infos = new ViewJson.Schema.DressUpInfo.DressUpInfos[myCar.dress_up_infos.Length];
			// A dress_up_car_id of 0 falls back to the car's own id.
			schema.dress_up_car_id = (myCar.possession.dress_up_car_id == 0)
				? myCar.common.id
				: myCar.possession.dress_up_car_id;
			
			for (int i = 0; i < schema.dress_up_infos.Length; i++) {
				var dariyaMapping = new ViewJson.Schema.DressUpInfo.DressUpInfos();
				var s = myCar.dress_up_infos[i];
				dariyaMapping.car_id = s.car_id;
				dariyaMapping.model_id = s.model_id;
				dariyaMapping.rarity = s.rarity;
				dariyaMapping.model_sub_id = s.model_sub_id;
				dariyaMapping.max_color_num = s.max_color_num;
				dariyaMapping.max_wing_num = s.max_wing_num;
				dariyaMapping.max_aero_num = s.max_aero_num;
				dariyaMapping.max_neon_num = s.max_neon_num;
				dariyaMapping.is_change_neon = s.is_change_neon;
				dariyaMapping.is_change_wheel = s.is_change_wheel;
				dariyaMapping.is_change_sticker = s.is_change_sticker;
				dariyaMapping.vehicle_height_max = s.vehicle_height_max;
				dariyaMapping.vehicle_height_min = s.vehicle_height_min;
				dariyaMapping.wheel_offset_max = s.wheel_offset_max;
				dariyaMapping.wheel_offset_min = s.wheel_offset_min;
				dariyaMapping.camber_angle_max = s.camber_angle_max;
				dariyaMapping.camber_angle_min = s.camber_angle_min;
				schema.dress_up_infos[i] = dariyaMapping;

				// The wing and aero limits start from the car's common data and are replaced by
				// those of the dress-up entry matching dress_up_car_id.
				if (schema.dress_up_car_id == dariyaMapping.car_id) {
					maxWingNum = dariyaMapping.max_wing_num;
					maxAeroNum = dariyaMapping.max_aero_num;
				}
			}

			// wing_aero_index holds the wing index when wings are available, and the aero index
			// otherwise.
			if (maxWingNum > 0) {
				schema.wing_aero_index = myCar.possession.wing_index;
			}
			else {
				schema.wing_aero_index = myCar.possession.aero_index;
			}
			
			// remove_sticker is three-valued: -1 when stickers cannot be changed, otherwise 1 or 0
			// from the possession flag.
			if (myCar.common.is_change_sticker){
				schema.remove_sticker = myCar.possession.remove_sticker ? 1 : 0;
			}
			else {
				schema.remove_sticker = -1;
			}

			schema.vehicle_height_level = myCar.possession.vehicle_height_level;
			schema.front_wheel_offset_level = myCar.possession.front_wheel_offset_level;
			schema.front_camber_angle_level = myCar.possession.front_camber_angle_level;
			schema.rear_wheel_offset_level = myCar.possession.rear_wheel_offset_level;
			schema.rear_camber_angle_level = myCar.possession.rear_camber_angle_level;
			
			return Serialize(schema);
		}
		
		public static string ToCarDressUpsSetDressUp(JalvoDex.Protocol.CarDressUpsSetDressUp.Response response)
		{
			return Serialize(response.raw);
		}
		#endregion

		#region Scene : Shop

		public static string ToShopInfo(JalvoDex.Protocol.ShopsItemsInfo.Response response)
		{
			return Serialize(response.raw);
		}

		/// <summary>
		/// Lists the store products that the server also offers and marks as buyable with a
		/// positive gold amount. For each product, the first server entry with the same product id
		/// and can_buy set supplies gold, yen and icon; the store supplies title, description and
		/// formatted price. When the store returns no products, the schema carries no items,
		/// balance or limits.
		/// </summary>
		public static string ToShopGoldInfo(
			PlayerDataScript playerData,
			JalvoDex.JsonSchema.Response.ShopsGetGoldsInfo response,
			InGameStore.Protocol.RequestProductData.Response response2)
		{
			var schema = new ViewJson.Schema.ShopGoldInfo();

			if (response2.products != null) {
				var items = new List<ViewJson.Schema.ShopGoldInfo.Item>();
				for (int i = 0; i < response2.products.Length; i++) {
					var gold = 0;
					var jpy = 0;
					var iconPath = string.Empty;

					// サーバーからのValid判定を取得
					foreach (var jsonGold in response.golds) {
						if ((jsonGold.product_id == response2.products[i].productIdentifier) && jsonGold.can_buy) {
							gold = jsonGold.gold;
							jpy = jsonGold.jpy;
							iconPath = jsonGold.icon_path;
							break;
						}
					}
					
					if (gold > 0) {
						var item = new ViewJson.Schema.ShopGoldInfo.Item();
						item.product_id = response2.products[i].productIdentifier;
						item.gold = gold;
						item.jpy = jpy;
						item.title = response2.products[i].title;
						item.description = response2.products[i].description;
						item.price = response2.products[i].formattedPrice;
						item.icon_path = iconPath;
						items.Add(item);
					}
				}
				// Sort by point
				items.Sort(delegate(ViewJson.Schema.ShopGoldInfo.Item a, ViewJson.Schema.ShopGoldInfo.Item b) {
					return a.gold - b.gold;
				});
				schema.items = items.ToArray();

				if ((playerData != null) && (playerData.serverRawPlayerBase != null)) {
					schema.gold = playerData.serverRawPlayerBase.gold;
				}
				
				schema.monthly_limit = response.monthly_limit;
				schema.payment = response.payment;
			}

			return Serialize(schema);
		}

		/// <summary>
		/// Returns the current gold balance together with the amount just bought.
		/// </summary>
		public static string ToShopBuyGoldGold(PlayerDataScript playerData, int buy_gold)
		{
			var schema = new ViewJson.Schema.ShopBuyGoldGold();
			schema.gold = playerData.serverRawPlayerBase.gold;
			schema.buy_gold = buy_gold;
			return Serialize(schema);
		}
		#endregion		

		#region Scene : SaleTop

		/// <summary>
		/// Coin and medal balances for the sale top screen.
		/// </summary>
		public static string ToSaleTop(PlayerDataScript playerData)
		{
			var schema = new ViewJson.Schema.SaleTop();
			schema.coin = playerData.serverRawPlayerBase.coin;
			schema.medal = playerData.serverRawPlayerBase.medal;
			return Serialize(schema);
		}
		#endregion

		#region Scene : PartsSale
		/// <summary>
		/// Wraps a sale response in a SaleParts helper, whose methods produce the select and
		/// confirm schemas.
		/// </summary>
		public static SaleParts GetSaleParts(JalvoDex.Protocol.SalesGetPartsInfo.Response response)
		{
			return new SaleParts(response);
		}
		
		public static SaleParts GetSaleParts(JalvoDex.Protocol.SalesSaleParts.Response response)
		{
			return new SaleParts(response);
		}

		public static string ToSalePartsSelect(
			SaleParts p,
			PlayerDataScript.PartsPowerUpCategory category,
			PlayerDataScript.PartsSort sort,
			PlayerDataScript.SortOrder sortOrder)
		{
			return Serialize(p.GetSelectSchema(category, sort, sortOrder));
		}

		public static string ToSalePartsSelectChanged(ViewJson.Schema.SalePartsSelectChanged schema)
		{
			return Serialize(schema);
		}

		public static string ToSalePartsConfirm(SaleParts p)
		{
			return Serialize(p.GetConfirmSchema());
		}
		#endregion
		#region Scene : CarSale
		public static SaleCar GetSaleCar(JalvoDex.Protocol.SalesGetCarInfo.Response response)
		{
			return new SaleCar(response);
		}
		
		public static SaleCar GetSaleCar(JalvoDex.Protocol.SalesSaleCar.Response response)
		{
			return new SaleCar(response);
		}
		
		/// <summary>
		/// Overloads that take beforeSaleCar pass the previous SaleCar state into the new helper
		/// along with the response.
		/// </summary>
		public static SaleCar GetSaleCar(JalvoDex.Protocol.SalesBuyMedalCars.Response response, SaleCar beforeSaleCar)
		{
			return new SaleCar(response, beforeSaleCar);
		}
		
		public static SaleCar GetSaleCar(JalvoDex.Protocol.SalesGetBuyMedalCarInfo.Response response)
		{
			return new SaleCar(response);
		}
		
		public static SaleCar GetSaleCar(JalvoDex.Protocol.SalesSaleMedalCars.Response response)
		{
			return new SaleCar(response);
		}

		/// <summary>
		/// 交換売却 
		/// 商品変化データ取得
		/// </summary>
		/// <param name="response"></param>
		/// <returns></returns>
		public static SaleCar GetSaleCar(JalvoDex.Protocol.LowCarExchangeInfo.Response response)
		{
			return new SaleCar(response);
		}

		/// <summary>
		/// 交換売却
		/// 交換車情報取得
		/// </summary>
		/// <param name="response"></param>
		/// <returns></returns>
		public static SaleCar GetSaleCar(JalvoDex.Protocol.LowCarExchangeCarLineup.Response response)
		{
			return new SaleCar(response);
		}

		/// <summary>
		/// 交換売却
		/// 交換の売却を行う
		/// </summary>
		/// <param name="response"></param>
		/// <param name="beforeSaleCar"></param>
		/// <returns></returns>
		public static SaleCar GetSaleCar(JalvoDex.Protocol.LowCarExchangeExecute.Response response, SaleCar beforeSaleCar)
		{
			return new SaleCar(response, beforeSaleCar);
		}
		
		/// <summary>
		/// Delegates selection, sorting and filtering to the SaleCar helper.
		/// </summary>
		public static string ToSaleCarSelect(SaleCar p, PlayerDataScript playerData,
		                                     PlayerDataScript.GarageCarSort sort,
		                                     PlayerDataScript.SortOrder sortOrder,
		                                     CarFilter.FilterType filter)
		{
			return Serialize(p.GetSelectSchema(playerData, sort, sortOrder, filter));
		}
		
		public static string ToSaleCarSelectChanged(ViewJson.Schema.SaleCarSelectChanged schema)
		{
			return Serialize(schema);
		}
		
		public static string ToSaleCarConfirm(SaleCar p)
		{
			return Serialize(p.GetConfirmSchema());
		}
		#endregion
		
		#region Scene : Gacha
		public static string ToGashasInfo(JalvoDex.Protocol.GashasGetGashasInfo.Response src)
		{
			return Serialize(src.raw);
		}
		
		public static string ToGashaInfo(JalvoDex.Protocol.GashasGetGashaInfo.Response src)
		{
			return Serialize(src.raw);
		}
		
		public static string ToGashaResult(JalvoDex.Protocol.GashasTakeGasha.Response src)
		{
			return Serialize(src.raw);
		}
		
		public static string ToGashaResult(JalvoDex.Protocol.GashasTakeGoldGasha2.Response src)
		{
			return Serialize(src.raw);
		}
		
		public static string ToGashaObjectsRateInfo(JalvoDex.Protocol.GashasGetObjectsRateInfo.Response src)
		{
			return Serialize(src.raw);
		}			
		#endregion
		
		#region Scene : PresentBox
		/// <summary>
		/// Wraps the presents response so that ToPresentBox can page and filter it by category.
		/// </summary>
		public static UserPresents GetPresentBox(JalvoDex.Protocol.UserPresentsGetPresentsInfo.Response response)
		{
			return new UserPresents(response);
		}
		
		public static string ToPresentBox(UserPresents userPresents, int page, PlayerDataScript.UserPresentsCategory category)
		{
			return Serialize(userPresents.GetPresentBoxSchema(page, category));
		}
		
		public static string ToPresentBoxReceiveFail(UserPresents userPresents, JalvoDex.Protocol.UserPresentsReceive.Response response)
		{
			return Serialize(userPresents.GetPresentBoxReceiveFailSchema(response));
		}
		#endregion
		#region Scene : PresentBoxReceivedInfo
		public static UserPresntsReceivedInfo GetPresentBoxReceivedInfo(JalvoDex.Protocol.UserPresentsGetReceivedInfo.Response response)
		{
			return new UserPresntsReceivedInfo(response);
		}
		
		public static string ToPresentBoxReceivedInfo(UserPresntsReceivedInfo info, int page, PlayerDataScript.UserPresentsCategory category)
		{
			return Serialize(info.GetSchema(page, category));
		}		
		#endregion
		
		#region Scene:RC11 : VSBattleSelect
		public static string ToVsBattleSelect(JalvoDex.Protocol.VsBattleSelect.Response response)
		{
			return Serialize(response.raw);
		}
		#endregion

		#region Scene:RC12 : StoryMission
		public static string ToRaceResult(JalvoDex.Protocol.RaceResult.Response response)
		{
			return Serialize(response.raw);
		}
		
		public static string ToStoryMissionStages(JalvoDex.Protocol.GetStoryMissionStagesInfo.Response response)
		{
			return Serialize(response.raw);
		}
		
		public static string ToStoryMissionMissions(JalvoDex.Protocol.GetStoryMissionMissionsInfo.Response response)
		{
			return Serialize(response.raw);
		}
		
		public static string ToStoryMissionResult(JalvoDex.Protocol.StoryMissionsResult.Response response)
		{
			return Serialize(response.raw);
		}
		#endregion
		
		#region Scene : Tutorial

		/// <summary>
		/// One avatar entry per server avatar, plus the player's name.
		/// </summary>
		public static string ToTutorialInitAvatar(
			PlayerDataScript playerData,
			JalvoDex.Protocol.TutorialGetInitAvatar.Response response)
		{
			var schema = new ViewJson.Schema.TutorialGetInitAvatar();
			schema.name = playerData.serverRawPlayerBase.name;
			schema.avatars = new ViewJson.Schema.TutorialGetInitAvatar.Avatar[response.raw.avatars.Length];
			for (int i = 0; i < schema.avatars.Length; i++) {
				var avatar = new ViewJson.Schema.TutorialGetInitAvatar.Avatar();
				var source = response.raw.avatars[i];
				avatar.avatar_id = source.avatar_id;
				avatar.icon_path = source.icon_path;
				schema.avatars[i] = avatar;
			}
			
			return Serialize(schema);
		}
			
		/// <summary>
		/// select_car_id takes the catalogue id of each offered starter car.
		/// </summary>
		public static string ToTutorialInitCar(
			PlayerDataScript playerData,
			JalvoDex.Protocol.TutorialGetInitCar.Response response)
		{
			var schema = new ViewJson.Schema.TutorialInitCar();
			schema.name = playerData.serverRawPlayerBase.name;
			schema.cars = new ViewJson.Schema.TutorialInitCar.Car[response.raw.cars.Length];
			for (int i = 0; i < schema.cars.Length; i++) {
				var car = new ViewJson.Schema.TutorialInitCar.Car();
				var source = response.raw.cars[i];
				car.select_car_id = source.id;
				car.name_id = source.name_id;
				car.maker_name_id = source.maker_name_id;
				car.icon_path = source.icon_path;
				car.rp = source.rp;
				car.power = source.power;
				car.dash = source.dash;
				car.handling = source.handling;
				car.nitro_level = source.nitro_level;
				car.fuel_cost = source.fuel_cost;
				schema.cars[i] = car;
			}
			
			return Serialize(schema);
		}

		public static string ToTutorialTakeGasha(JalvoDex.Protocol.TutorialGetGashaObtainInfo.Response response)
		{
			return Serialize(response.raw);
		}

		/// <summary>
		/// Stores the caller's isRead array in the schema as is.
		/// </summary>
		public static string ToTutorialRookie(bool[] isRead, bool isReceived)
		{
			var schema = new ViewJson.Schema.TutorialRookie();
			schema.is_read = isRead;
			schema.is_recieved = isReceived;
			return Serialize(schema);
		}

		public static string ToStoryScenarioStart(ViewJson.Schema.StoryScenarioStart schema)
		{
			return Serialize(schema);
		}
		#endregion

		#region Scene : AccountMgtTop

		public static string ToInputInvitationCodeResult(JalvoDex.Protocol.UsersInputInvitationCode.Response response)
		{
			return Serialize(response.raw);
		}

		/// <summary>
		/// The overloads without arguments build a result with status 3 when no server response is
		/// available.
		/// </summary>
		public static string ToInputInvitationCodeResult()
		{
			var schema = new ViewJson.Schema.InputInvitationCodeResultClientDummy();
			schema.status = 3;
			return Serialize(schema);
		}

		public static string ToInputSerialResult(JalvoDex.Protocol.TopInputSerialCode.Response response)
		{
			return Serialize(response.raw);
		}

		public static string ToInputSerialResult()
		{
			var schema = new ViewJson.Schema.InputSerialResultClientDummy();
			schema.status = 3;
			return Serialize(schema);
		}


		public static string ToContactUs(PlayerDataScript playerData)
		{
			var schema = new ViewJson.Schema.ContactUs();
			schema.name = playerData.serverRawPlayerBase.name;
			schema.player_id = playerData.playerId;
			
			return Serialize(schema);
		}
		#endregion

		#region Scene : AccounMgtReceiveTranferCode
		/// <summary>
		/// Serializes only the "succeed_info" entry of the raw response.
		/// </summary>
		public static string ToTransferGetInfo(JalvoDex.Protocol.TransferWaitGetInfo.Response response)
		{
			return Serialize(response.raw["succeed_info"]);
		}
		
		public static string ToTransferTransfer(JalvoDex.Protocol.TransferWaitTransfer.Response response)
		{
			return Serialize(response.raw["succeed_info"]);
		}
		#endregion

		#region Common
		/// <summary>
		/// All JSON output goes through here. Any exception from JsonHelper.Serialize is swallowed,
		/// and string.Empty is returned in its place.
		/// </summary>
		static string Serialize(object o)
		{
			string o_script = string.Empty;
			try {
				o_script = JsonHelper.Serialize(o, false);
			}
			catch(System.Exception) {
			}
			return o_script;
		}
		#endregion
		
		#region Scene : CarBox
		
		/// <summary>
		/// Wraps the car box response so that the methods below can build the garage, car box and
		/// swap views.
		/// </summary>
		public static CarBox GetCarBox(JalvoDex.Protocol.UserCarsGetCarBoxCars.Response response)
		{
			var cb = new CarBox(response);
			return cb;
		}

		public static string ToCarBoxGarageCars(
			CarBox c,
			PlayerDataScript.GarageCarSort sort,
			PlayerDataScript.SortOrder sortOrder,
			CarFilter.FilterType filter
		)
		{
			return Serialize(c.ToGarageCars(sort, sortOrder, filter));
		}

		public static string ToCarBoxCarBoxCars(
			CarBox c,
			PlayerDataScript.GarageCarSort sort,
			PlayerDataScript.SortOrder sortOrder,
			CarFilter.FilterType filter
		)
		{
			return Serialize(c.ToCarBoxCars(sort, sortOrder, filter));
		}

		public static string ToCarBoxSwap(CarBox c)
		{
			return Serialize(c.ToCarBoxSwap());
		}
		#endregion
		
		#region Scene : SerialMgt
		public static string ToTeamVerify(JalvoDex.Protocol.TeamVerify.Response response)
		{
			return Serialize(response.raw);
		}

		public static string ToTeamStringVerify(JalvoDex.Protocol.TeamStringVerify.Response response)
		{
			return Serialize(response.raw);
		}
		#endregion
		
		#region Scene : VideoAdsApplyPartsActivate

		public static string ToVideoAdsApplyPartsActivate(JalvoDex.Protocol.VideoAdsApplyPartsActivate.Response response)
		{
			return Serialize(response.raw);
		}
		#endregion

		#region Scene : BattlePage

		/// <summary>
		/// Embeds the same profile header object that MakeProfileHeader serializes.
		/// </summary>
		public static string ToBattlePage(PlayerDataScript playerData)
		{
			var schema = new ViewJson.Schema.BattlePage();
			schema.profile = MakeProfileHeaderRaw(playerData);
			
			return Serialize(schema);
		}
		#endregion
	}
}
