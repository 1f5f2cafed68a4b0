/*
 * Garage-side API handlers of the dummy server: every explicit IBsConnectionService method here
 * checks its request against the collections on U, the limits and prices on S and the master
 * tables in db, changes U in place, and replies once through Answer with Ok, Refused or NotEnough.
 * The checks run before any change, so a refused or unaffordable request leaves coins, cars and
 * parts as they were. Changed cars pass through Publish with the request's reference, and
 * responses that return changed cars take them from its result; other lists handed back are copies
 * made by Db.Copy, not the live collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalvoDex.Protocol;
using R = JalvoDex.JsonSchema.Response;
using Car = JalvoDex.JsonSchema.Response.Car;
using Parts = JalvoDex.JsonSchema.Response.Car.PartsSlot.Parts;
using Db = BsConnectionDummyServiceDatabase;

// ダミーサーバーのガレージ系API: 車 (グレードアップ、カーボックス、着せ替え)、パーツ、売却と交換
public partial class BsConnectionDummyService
{
	#region 車

	// api/user_cars/get_grade_up_car_info
	void IBsConnectionService.UserCarsGetGradeUpCarInfo(UserCarsGetGradeUpCarInfo.Request req, AsyncCallback<UserCarsGetGradeUpCarInfo.Response> callback)
	{
		Answer(callback, new UserCarsGetGradeUpCarInfo.Response { raw = new R.UserCarsGetGradeUpCarInfo { rarities = S.grade_up_prices } }, Ok);
	}

	// api/user_cars/grade_up_car: ベース車と素材車を失い、コインを払ってグレードアップ車を得る
	void IBsConnectionService.UserCarsGradeUpCar(UserCarsGradeUpCar.Request req, AsyncCallback<UserCarsGradeUpCar.Response> callback)
	{
		var res = new UserCarsGradeUpCar.Response();
		var baseCar = FindCar(req.baseHaveId);
		var material = FindCar(req.materialHaveId);
		// Refused unless both ids name distinct owned cars, the base has a grade-up target
		// (grade_up_car_id non-zero) and the material's model id equals the base's
		// material_car_id.
		if (baseCar == null || material == null || baseCar == material || baseCar.common.grade_up_car_id == 0 || material.common.id != baseCar.common.material_car_id)
		{
			Answer(callback, res, Refused);
			return;
		}
		// A rarity missing from the price table costs nothing: Array.Find returns null and cost
		// falls to 0.
		var price = Array.Find(S.grade_up_prices, p => p.rarity == baseCar.common.rarity);
		var cost = price != null ? price.price : 0;
		// Equal is enough: with 500 coins and a cost of 500 the grade-up goes through and leaves
		// 0.
		if (cost > U.coin)
		{
			Answer(callback, res, NotEnough);
			return;
		}
		U.coin -= cost;
		// Copies are taken before RemoveCar, so the response keeps the lost cars' data.
		res.lostCarBaseRaw = Db.Copy<Car>(baseCar);
		res.lostCarMaterialRaw = Db.Copy<Car>(material);
		res.lostCarHaveId = new[] { req.baseHaveId, req.materialHaveId };
		// Checked before the removals; if either consumed car was the selected one, the new car
		// becomes U.myCar, so mycar_have_id in the response names a car that still exists.
		var wasMyCar = U.myCar == baseCar || U.myCar == material;
		RemoveCar(req.reference, baseCar);
		RemoveCar(req.reference, material);
		var car = GetCarJsonSchema(baseCar.common.grade_up_car_id, true);
		U.cars.Add(car);
		if (wasMyCar)
		{
			U.myCar = car;
		}
		res.raw = new R.UserCarsGradeUpCar { coin = U.coin, mycar_have_id = U.myCar.possession.have_id, lost_car_have_ids = res.lostCarHaveId, new_car = Publish(req.reference, car)[0] };
		Answer(callback, res, Ok);
	}

	// api/user_cars/get_car_box_cars
	void IBsConnectionService.UserCarsGetCarBoxCars(UserCarsGetCarBoxCars.Request req, AsyncCallback<UserCarsGetCarBoxCars.Response> callback)
	{
		var raw = new R.UserCarsGetCarBoxCars { have_cars_num = U.cars.Count, have_cars_limit = S.have_cars_limit, car_box_cars_num = U.carBox.Count, car_box_cars_limit = S.car_box_cars_limit, car_box_cars = Db.Copy<Car[]>(U.carBox) };
		Answer(callback, new UserCarsGetCarBoxCars.Response { raw = raw }, Ok);
	}

	// api/user_cars/swap_cars: ガレージの車をカーボックスへ、カーボックスの車をガレージへ (クライアントは自分で反映する)
	void IBsConnectionService.UserCarsSwapCars(UserCarsSwapCars.Request req, AsyncCallback<UserCarsSwapCars.Response> callback)
	{
		// Null id arrays count as empty; with both empty, the swap changes nothing and succeeds if
		// the current counts are within the limits.
		var res = new UserCarsSwapCars.Response { garageCarIds = req.garageCarIds ?? new int[0], carBoxCarIds = req.carBoxCarIds ?? new int[0] };
		var toBox = res.garageCarIds.Select(FindCar).ToList();
		var toGarage = res.carBoxCarIds.Select(id => U.carBox.Find(c => c.possession.have_id == id)).ToList();
		// Every id must resolve, the selected car may not go to the box, and both resulting counts
		// must fit: with 10 of 10 in the garage, sending 1 out and bringing 2 back gives 11 and is
		// refused.
		if (toBox.Contains(null) || toGarage.Contains(null) || toBox.Contains(U.myCar)
			|| U.cars.Count - toBox.Count + toGarage.Count > S.have_cars_limit || U.carBox.Count + toBox.Count - toGarage.Count > S.car_box_cars_limit)
		{
			Answer(callback, res, Refused);
			return;
		}
		toBox.ForEach(c => { U.cars.Remove(c); U.carBox.Add(c); });
		toGarage.ForEach(c => { U.carBox.Remove(c); U.cars.Add(c); });
		res.raw = new R.UserCarsSwapCars { car_box_cars = Db.Copy<Car[]>(toBox) };
		Answer(callback, res, Ok);
	}

	#endregion

	#region 着せ替え (自分の車)

	// api/car_dress_ups/get_dress_up_info
	void IBsConnectionService.CarDressUpsGetDressUpInfo(CarDressUpsGetDressUpInfo.Request req, AsyncCallback<CarDressUpsGetDressUpInfo.Response> callback)
	{
		var rec = DressUpCar(U.myCar);
		// color_ids run from 0 to max_color_num - 1 (4 colours give 0, 1, 2, 3); every master
		// wheel is offered; wheel adjustment is on only when wheel_offset_max exceeds
		// wheel_offset_min.
		var raw = new R.CarDressUpsGetDressUpInfo {
			color_ids = Enumerable.Range(0, rec.max_color_num).ToArray(),
			wheels = db.masterWheelRecord.Values.Select(w => new R.CarDressUpsGetDressUpInfo.WheelInfo { wheel_id = w.id }).ToArray(),
			wheel_adjust_available = rec.wheel_offset_max > rec.wheel_offset_min,
		};
		Answer(callback, new CarDressUpsGetDressUpInfo.Response { raw = raw }, Ok);
	}

	// api/car_dress_ups/set_dress_up: -1 (車高などは -1000) 以外の値を車に設定する
	void IBsConnectionService.CarDressUpsSetDressUp(CarDressUpsSetDressUp.Request req, AsyncCallback<CarDressUpsSetDressUp.Response> callback)
	{
		var res = new CarDressUpsSetDressUp.Response();
		var car = req.carId != -1 ? FindCar(req.carId) : U.myCar;
		// A given dressUpCarId must appear in the car's dress_up_infos; -1 takes the model record
		// from DressUpCar(car) instead.
		if (car == null || (req.dressUpCarId != -1 && !car.dress_up_infos.Any(i => i.car_id == req.dressUpCarId)))
		{
			Answer(callback, res, Refused);
			return;
		}
		var rec = req.dressUpCarId != -1 ? db.masterCarTable[req.dressUpCarId] : DressUpCar(car);
		// Only the upper bound is checked here; -1 passes and leaves the colour unchanged below.
		if (req.colorIndex >= rec.max_color_num)
		{
			Answer(callback, res, Refused);
			return;
		}
		var pos = car.possession;
		// Always written, also when -1 was sent, and then with the id of the record DressUpCar
		// gave.
		pos.dress_up_car_id = rec.id;
		pos.color_index = req.colorIndex != -1 ? req.colorIndex : pos.color_index;
		// One request value serves both: it becomes wing_index when the model has wings, otherwise
		// aero_index.
		if (req.wingAeroIndex != -1 && rec.max_wing_num > 0)
		{
			pos.wing_index = req.wingAeroIndex;
		}
		else if (req.wingAeroIndex != -1)
		{
			pos.aero_index = req.wingAeroIndex;
		}
		pos.wheel_id = req.wheelId != -1 ? req.wheelId : pos.wheel_id;
		pos.remove_sticker = req.removeSticker ?? pos.remove_sticker;
		// The level fields use -1000 as the keep marker, so -1 is stored as a real level.
		pos.vehicle_height_level = req.vehicleHeightLevel != -1000 ? req.vehicleHeightLevel : pos.vehicle_height_level;
		pos.front_wheel_offset_level = req.frontWheelOffsetLevel != -1000 ? req.frontWheelOffsetLevel : pos.front_wheel_offset_level;
		pos.front_camber_angle_level = req.frontCamberAngleLevel != -1000 ? req.frontCamberAngleLevel : pos.front_camber_angle_level;
		pos.rear_wheel_offset_level = req.rearWheekOffsetLevel != -1000 ? req.rearWheekOffsetLevel : pos.rear_wheel_offset_level;
		pos.rear_camber_angle_level = req.rearCamberAngleLevel != -1000 ? req.rearCamberAngleLevel : pos.rear_camber_angle_level;

		// The response echoes the stored values, so fields that were kept report their current
		// setting rather than the -1 or -1000 sent.
		res.carId = pos.have_id;
		res.dressUpCarId = rec.id;
		res.colorIndex = pos.color_index;
		res.wingAeroIndex = rec.max_wing_num > 0 ? pos.wing_index : pos.aero_index;
		res.wheelId = pos.wheel_id;
		res.removeSticker = pos.remove_sticker;
		res.vehicleHeightLevel = pos.vehicle_height_level;
		res.frontWheelOffsetLevel = pos.front_wheel_offset_level;
		res.frontCamberAngleLevel = pos.front_camber_angle_level;
		res.rearWheekOffsetLevel = pos.rear_wheel_offset_level;
		res.rearCamberAngleLevel = pos.rear_camber_angle_level;
		res.raw = new R.CarDressUpsSetDressUp { color_ids = Enumerable.Range(0, rec.max_color_num).ToArray() };
		Publish(req.reference, car);
		Answer(callback, res, Ok);
	}

	// 自分の車の着せ替えを1つ変える
	AsyncRequestError DressUp(PlayerDataScript reference, bool valid, Action<Car.Possession> change)
	{
		// When invalid, change is never called, and the caller still answers with the current
		// value, so a refused reply shows the unchanged setting.
		if (!valid)
		{
			return Refused;
		}
		change(U.myCar.possession);
		Publish(reference, U.myCar);
		return Ok;
	}

	// api/car_dress_ups/set_color
	void IBsConnectionService.CarDressUpsSetColor(CarDressUpsSetColor.Request req, AsyncCallback<CarDressUpsSetColor.Response> callback)
	{
		// Valid colours run from 0 to max_color_num - 1 of the selected car's dress-up model.
		var err = DressUp(req.reference, req.colorIndex >= 0 && req.colorIndex < DressUpCar(U.myCar).max_color_num, p => p.color_index = req.colorIndex);
		Answer(callback, new CarDressUpsSetColor.Response { colorIndex = U.myCar.possession.color_index }, err);
	}

	// api/car_dress_ups/set_wheel (0 は標準ホイール)
	void IBsConnectionService.CarDressUpsSetWheel(CarDressUpsSetWheel.Request req, AsyncCallback<CarDressUpsSetWheel.Response> callback)
	{
		// Wheel 0 is always allowed; any other id needs is_change_wheel and a master wheel record.
		var valid = req.wheelId == 0 || (U.myCar.common.is_change_wheel && db.masterWheelRecord.ContainsKey(req.wheelId));
		var err = DressUp(req.reference, valid, p => p.wheel_id = req.wheelId);
		Answer(callback, new CarDressUpsSetWheel.Response { wheelId = U.myCar.possession.wheel_id }, err);
	}

	// api/car_dress_ups/set_neon (0 はなし)
	void IBsConnectionService.CarDressUpsSetNeon(CarDressUpsSetNeon.Request req, AsyncCallback<CarDressUpsSetNeon.Response> callback)
	{
		// With max_neon_num 3, neon ids 0 to 3 pass when is_change_neon is set and 4 is refused; 0
		// passes even when it is not set.
		var valid = req.neonId == 0 || (U.myCar.common.is_change_neon && req.neonId > 0 && req.neonId <= U.myCar.common.max_neon_num);
		var err = DressUp(req.reference, valid, p => p.neon_id = req.neonId);
		Answer(callback, new CarDressUpsSetNeon.Response { neonId = U.myCar.possession.neon_id }, err);
	}

	// api/car_dress_ups/set_sticker
	void IBsConnectionService.CarDressUpsSetSticker(CarDressUpsSetSticker.Request req, AsyncCallback<CarDressUpsSetSticker.Response> callback)
	{
		var err = DressUp(req.reference, U.myCar.common.is_change_sticker, p => p.remove_sticker = req.removeSticker);
		Answer(callback, new CarDressUpsSetSticker.Response { removeSticker = U.myCar.possession.remove_sticker }, err);
	}

	#endregion

	#region パーツ

	// api/user_parts/get_slot_parts: そのスロットに付けられる種類の所持パーツ
	void IBsConnectionService.UserPartsGetSlotParts(UserPartsGetSlotParts.Request req, AsyncCallback<UserPartsGetSlotParts.Response> callback)
	{
		// Matches by slot type alone; unlike attaching, part size is not compared with a slot
		// here.
		var parts = AllParts().Where(p => FitsType(p, (int)req.carSlotType)).ToArray();
		Answer(callback, new UserPartsGetSlotParts.Response { carSlotType = req.carSlotType, raw = new R.UserPartsGetSlotParts { parts = Db.Copy<Parts[]>(parts) } }, Ok);
	}

	// api/user_parts/get_all_parts
	void IBsConnectionService.UserPartsGetAllParts(UserPartsGetAllParts.Request req, AsyncCallback<UserPartsGetAllParts.Response> callback)
	{
		var raw = new R.UserPartsGetAllParts { coin = U.coin, parts_cost = S.parts_cost, parts = Db.Copy<Parts[]>(AllParts()) };
		Answer(callback, new UserPartsGetAllParts.Response { raw = raw }, Ok);
	}

	// api/user_parts/attach_parts: 自分の車のスロットに付ける (他の車に付いていれば外して移す)
	void IBsConnectionService.UserPartsAttachParts(UserPartsAttachParts.Request req, AsyncCallback<UserPartsAttachParts.Response> callback)
	{
		var res = new UserPartsAttachParts.Response();
		var car = U.myCar;
		// Null when the selected car has no slot of that type, which refuses the request.
		var slot = Array.Find(car.parts_slot, s => s.type == (int)req.carSlotType);
		Car owner;
		// A part mounted on any car is found through its slot and owner; otherwise it is looked up
		// among U.parts.
		var from = FindSlot(req.partsHaveId, out owner);
		var parts = from != null ? from.parts : U.parts.Find(p => p.possession.have_id == req.partsHaveId);
		// The part must fit the slot's type and must not exceed its size: a size-2 part into a
		// size-1 slot is refused.
		if (slot == null || parts == null || !FitsType(parts, slot.type) || parts.size > slot.size)
		{
			Answer(callback, res, Refused);
			return;
		}
		var cars = new List<Car> { car };
		if (from != null)
		{
			// The old slot is cleared before the new mount, so re-attaching a part to the slot it
			// already sits in ends with it still mounted there.
			Mount(owner, from, null);
			// The previous owner is published too only when it is another car, so the selected car
			// appears once.
			if (owner != car)
			{
				cars.Add(owner);
			}
		}
		Mount(car, slot, parts);
		res.raw = new R.UserPartsAttachParts { cars = Publish(req.reference, cars.ToArray()) };
		Answer(callback, res, Ok);
	}

	// api/user_parts/detach_parts
	void IBsConnectionService.UserPartsDetachParts(UserPartsDetachParts.Request req, AsyncCallback<UserPartsDetachParts.Response> callback)
	{
		var res = new UserPartsDetachParts.Response();
		Car owner;
		// Works on whichever car holds the part, not only the selected one; an unmounted or
		// unknown id is refused.
		var slot = FindSlot(req.partsHaveId, out owner);
		if (slot == null)
		{
			Answer(callback, res, Refused);
			return;
		}
		Mount(owner, slot, null);
		res.raw = new R.UserPartsDetachParts { car = Publish(req.reference, owner)[0] };
		Answer(callback, res, Ok);
	}

	// api/user_parts/all_detach_parts
	void IBsConnectionService.UserPartsAllDetachParts(UserPartsAllDetachParts.Request req, AsyncCallback<UserPartsAllDetachParts.Response> callback)
	{
		foreach (var slot in U.myCar.parts_slot)
		{
			Mount(U.myCar, slot, null);
		}
		Answer(callback, new UserPartsAllDetachParts.Response { raw = new R.UserPartsAllDetachParts { car = Publish(req.reference, U.myCar)[0] } }, Ok);
	}

	// api/user_parts/max_tuning_parts: 各スロットに、外してあるパーツのうち一番強いものを付ける
	void IBsConnectionService.UserPartsMaxTuningParts(UserPartsMaxTuningParts.Request req, AsyncCallback<UserPartsMaxTuningParts.Response> callback)
	{
		var car = U.myCar;
		foreach (var slot in car.parts_slot)
		{
			// Candidates come from U.parts, must fit both type and size, and are ordered strongest
			// first by Power.
			var best = U.parts.Where(p => FitsType(p, slot.type) && p.size <= slot.size).OrderByDescending(Power).FirstOrDefault();
			// Replaces only with a strictly stronger part; equal power keeps the mounted one.
			if (best != null && (slot.parts == null || Power(best) > Power(slot.parts)))
			{
				Mount(car, slot, best);
			}
		}
		Answer(callback, new UserPartsMaxTuningParts.Response { raw = new R.UserPartsMaxTuningParts { cars = Publish(req.reference, car) } }, Ok);
	}

	// api/user_parts/power_up: 素材パーツ (外してあるもの) を使って強化する。費用は ベースのレベル x 単価 x 素材数
	void IBsConnectionService.UserPartsPowerUp(UserPartsPowerUp.Request req, AsyncCallback<UserPartsPowerUp.Response> callback)
	{
		var res = new UserPartsPowerUp.Response();
		// The base may be mounted or not; materials come from U.parts only, so a mounted part
		// cannot be used up.
		var basePart = AllParts().Find(p => p.possession.have_id == req.basePartsHaveId);
		// Distinct makes a repeated id count once; a null list becomes empty and is refused.
		var materials = (req.materialPartsHaveIds ?? new int[0]).Distinct().Select(id => U.parts.Find(p => p.possession.have_id == id)).ToList();
		if (basePart == null || materials.Count == 0 || materials.Contains(null) || materials.Contains(basePart))
		{
			Answer(callback, res, Refused);
			return;
		}
		// A base at level 3 with parts_cost 100 and two materials costs 3 × 100 × 2 = 600.
		var cost = basePart.possession.level * S.parts_cost * materials.Count;
		if (cost > U.coin)
		{
			Answer(callback, res, NotEnough);
			return;
		}
		res.raw = new R.UserPartsPowerUp { parts_cost = S.parts_cost, status = req.isCampaign ? 1 : 0 };	// キャンペーンは開催していない
		// A campaign request changes nothing and takes no coin, yet answers Ok with status 1 and
		// the current coin and parts.
		if (!req.isCampaign)
		{
			U.coin -= cost;
			Car owner;
			// If the base is mounted, its stats are taken off the owning car before levelling and
			// put back after, so the car reflects the new values.
			FindSlot(basePart.possession.have_id, out owner);
			if (owner != null)
			{
				Stats(owner, basePart, -1);
			}
			foreach (var m in materials)
			{
				U.parts.Remove(m);
				// The gain is the sum of material level × kyoka_material over all materials.
				res.raw.kyoka_do += m.possession.level * S.kyoka_material;
			}
			var pos = basePart.possession;
			pos.kyoka_do += res.raw.kyoka_do;
			// Surplus carries over: with kyoka_next 10, a level-1 part at 0 of 10 that gains 25
			// goes to level 2 with 15 of 20 and stops; at max_level the points stay banked.
			while (pos.kyoka_do >= pos.kyoka_do_next && pos.level < basePart.max_level)
			{
				pos.kyoka_do -= pos.kyoka_do_next;
				pos.level++;
				pos.kyoka_do_next = pos.level * S.kyoka_next;
				// Each stat moves one step away from zero: positive ones grow, negative ones fall,
				// and zero stays zero.
				basePart.power += Math.Sign(basePart.power);
				basePart.handling += Math.Sign(basePart.handling);
				basePart.dash += Math.Sign(basePart.dash);
				basePart.nitro_level += Math.Sign(basePart.nitro_level);
			}
			if (owner != null)
			{
				Stats(owner, basePart, 1);
			}
			// Publishes the selected car and the owner, the selected car twice when no other car
			// holds the base; the first returned element goes into mycar.
			res.raw.mycar = Publish(req.reference, U.myCar, owner ?? U.myCar)[0];
		}
		res.raw.coin = U.coin;
		res.raw.parts = Db.Copy<Parts[]>(AllParts());
		Answer(callback, res, Ok);
	}

	#endregion

	#region 売却と交換

	// api/sales/get_parts_info
	void IBsConnectionService.SalesGetPartsInfo(SalesGetPartsInfo.Request req, AsyncCallback<SalesGetPartsInfo.Response> callback)
	{
		Answer(callback, new SalesGetPartsInfo.Response { raw = new R.SalesGetPartsInfo { coin = U.coin, parts = Db.Copy<Parts[]>(AllParts()) } }, Ok);
	}

	// api/sales/sale_parts: 外してあるパーツだけ売れる
	void IBsConnectionService.SalesSaleParts(SalesSaleParts.Request req, AsyncCallback<SalesSaleParts.Response> callback)
	{
		var res = new SalesSaleParts.Response();
		// Only unmounted parts are found, so a mounted id puts null in the list and refuses the
		// whole sale; repeated ids count once.
		var parts = (req.haveId ?? new int[0]).Distinct().Select(id => U.parts.Find(p => p.possession.have_id == id)).ToList();
		if (parts.Count == 0 || parts.Contains(null))
		{
			Answer(callback, res, Refused);
			return;
		}
		foreach (var p in parts)
		{
			U.parts.Remove(p);
			U.coin += p.sale_price;
		}
		Sync(req.reference);
		res.raw = new R.SalesSaleParts { coin = U.coin, parts = Db.Copy<Parts[]>(AllParts()) };
		Answer(callback, res, Ok);
	}

	// api/sales/get_car_info
	void IBsConnectionService.SalesGetCarInfo(SalesGetCarInfo.Request req, AsyncCallback<SalesGetCarInfo.Response> callback)
	{
		Answer(callback, new SalesGetCarInfo.Response { raw = new R.SalesGetCarInfo { coin = U.coin, medal = U.medal, cars = Db.Copy<Car[]>(U.cars) } }, Ok);
	}

	// api/sales/sale_car: 自分の車以外を売ってコインを得る (付いていたパーツは所持パーツに戻る)
	void IBsConnectionService.SalesSaleCar(SalesSaleCar.Request req, AsyncCallback<SalesSaleCar.Response> callback)
	{
		var res = new SalesSaleCar.Response();
		// A null from OwnedCars refuses the request with nothing changed.
		var cars = OwnedCars(req.haveId);
		if (cars == null)
		{
			Answer(callback, res, Refused);
			return;
		}
		foreach (var car in cars)
		{
			U.coin += car.common.sale_price;
			RemoveCar(req.reference, car);
		}
		Sync(req.reference);
		res.lostCarHaveId = cars.Select(c => c.possession.have_id).ToArray();
		res.raw = new R.SalesSaleCar { coin = U.coin, cars = Db.Copy<Car[]>(U.cars) };
		Answer(callback, res, Ok);
	}

	// api/sales/sale_medal_cars: メダルになる車だけ
	void IBsConnectionService.SalesSaleMedalCars(SalesSaleMedalCars.Request req, AsyncCallback<SalesSaleMedalCars.Response> callback)
	{
		var res = new SalesSaleMedalCars.Response();
		var cars = OwnedCars(req.carHaveIds);
		// All or nothing: one car whose sale_medal is 0 or less refuses the whole batch.
		if (cars == null || cars.Any(c => c.common.sale_medal <= 0))
		{
			Answer(callback, res, Refused);
			return;
		}
		foreach (var car in cars)
		{
			U.medal += car.common.sale_medal;
			RemoveCar(req.reference, car);
		}
		Sync(req.reference);
		res.lostCarHaveId = cars.Select(c => c.possession.have_id).ToArray();
		res.raw = new R.SalesSaleMedalCars { medal = U.medal, cars = Db.Copy<Car[]>(U.cars) };
		Answer(callback, res, Ok);
	}

	// api/sales/get_buy_medal_car_info: メダルで買える車
	void IBsConnectionService.SalesGetBuyMedalCarInfo(SalesGetBuyMedalCarInfo.Request req, AsyncCallback<SalesGetBuyMedalCarInfo.Response> callback)
	{
		var raw = new R.SalesGetBuyMedalCarInfo {
			medal = U.medal, have_cars_num = U.cars.Count, have_cars_limit = S.have_cars_limit, exchange_item_num = db.Count(Db.ItemType.ExchangeItem),
			cars = Catalog(db.masterCarTable.Values.Where(r => r.buy_medal > 0).Select(r => r.id)),
		};
		Answer(callback, new SalesGetBuyMedalCarInfo.Response { raw = raw }, Ok);
	}

	// api/sales/buy_medal_cars
	void IBsConnectionService.SalesBuyMedalCars(SalesBuyMedalCars.Request req, AsyncCallback<SalesBuyMedalCars.Response> callback)
	{
		var res = new SalesBuyMedalCars.Response();
		// Unknown ids become null and refuse the order; repeated ids are not merged, so the same
		// car can be bought twice at twice the price.
		var recs = (req.carIds ?? new int[0]).Select(id => db.masterCarTable.ContainsKey(id) ? db.masterCarTable[id] : null).ToList();
		// With 48 cars, a limit of 50 and 3 requested, 51 exceeds the limit and the order is
		// refused.
		if (recs.Count == 0 || recs.Any(r => r == null || r.buy_medal <= 0) || U.cars.Count + recs.Count > S.have_cars_limit)
		{
			Answer(callback, res, Refused);
			return;
		}
		var cost = recs.Sum(r => r.buy_medal);
		if (cost > U.medal)
		{
			Answer(callback, res, NotEnough);
			return;
		}
		U.medal -= cost;
		var cars = recs.Select(r => GetCarJsonSchema(r.id, true)).ToArray();
		U.cars.AddRange(cars);
		res.raw = new R.SalesBuyMedalCars { have_cars_num = U.cars.Count, have_cars_limit = S.have_cars_limit, cars = Publish(req.reference, cars), medal = U.medal };
		Answer(callback, res, Ok);
	}

	// api/low_car_exchange/info: 低レアリティの車と交換できる車
	void IBsConnectionService.LowCarExchangeInfo(LowCarExchangeInfo.Request req, AsyncCallback<LowCarExchangeInfo.Response> callback)
	{
		var raw = new R.LowCarExchangeInfo { medal = U.medal, exchange_item_num = db.Count(Db.ItemType.ExchangeItem), cars = Catalog(db.masterCarLowRarityDressUpTable.Keys) };
		Answer(callback, new LowCarExchangeInfo.Response { raw = raw }, Ok);
	}

	// api/low_car_exchange/car_lineup: その車の系譜の低レアリティ車
	void IBsConnectionService.LowCarExchangeCarLineup(LowCarExchangeCarLineup.Request req, AsyncCallback<LowCarExchangeCarLineup.Response> callback)
	{
		var res = new LowCarExchangeCarLineup.Response();
		var lineup = db.masterCarLowRarityDressUpTable[req.car_id];
		if (lineup == null)
		{
			Answer(callback, res, Refused);
			return;
		}
		res.raw = new R.LowCarExchangeCarLineup {
			have_cars_num = U.cars.Count, have_cars_limit = S.have_cars_limit, medal = U.medal, exchange_item_num = db.Count(Db.ItemType.ExchangeItem),
			cars = Catalog(lineup.Select(l => l.low_rarity_car_id)),
		};
		Answer(callback, res, Ok);
	}

	// api/low_car_exchange/execute: 交換アイテムで低レアリティ車をもらう
	void IBsConnectionService.LowCarExchangeExecute(LowCarExchangeExecute.Request req, AsyncCallback<LowCarExchangeExecute.Response> callback)
	{
		var res = new LowCarExchangeExecute.Response();
		// The id must be some lineup's low-rarity car, and at least one garage place must be free:
		// 50 owned of 50 is refused.
		if (!db.masterCarLowRarityDressUpTable.Values.Any(l => l.Any(r => r.low_rarity_car_id == req.car_id)) || U.cars.Count >= S.have_cars_limit)
		{
			Answer(callback, res, Refused);
			return;
		}
		// Items are taken only after the other checks pass; a false from Take answers NotEnough.
		if (!db.Take(Db.ItemType.ExchangeItem, S.exchange_item_cost))
		{
			Answer(callback, res, NotEnough);
			return;
		}
		var car = GetCarJsonSchema(req.car_id, true);
		U.cars.Add(car);
		res.raw = new R.LowCarExchangeExecute { cars = Publish(req.reference, car), have_cars_num = U.cars.Count, have_cars_limit = S.have_cars_limit, medal = U.medal, exchange_item_num = db.Count(Db.ItemType.ExchangeItem) };
		Answer(callback, res, Ok);
	}

	#endregion
}
