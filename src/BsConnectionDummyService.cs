/*
 * Answers each IBsConnectionService request locally, with no network, by reading and changing the
 * in-memory database component held in db, then passing a response and an AsyncRequestError status
 * to Answer. Start attaches that database, and Update runs Recover every frame and seeds the
 * garage once db is ready. Several handlers also write into req.reference, the client's
 * player-base object, and then call Sync so the client matches db. Story progress is the world,
 * stage and mission-count triple in db.user: StoryMissionsResult advances it, while
 * StoryMissionsGetStagesInfo and StoryMissionsReady read it. The Find and Get helpers turn
 * master-table rows into race, car and JSON objects.
 */
using System;
using UnityEngine;
using JalvoDex.Protocol;

public partial class BsConnectionDummyService : MonoBehaviour, IBsConnectionService
{
	/// <summary>
	/// Replaced in Start by a newly added database component, so any value set in the inspector is
	/// discarded and every handler needs Start to have run first.
	/// </summary>
	public BsConnectionDummyServiceDatabase db;
	public int possessionId;

// api/users/register
    void IBsConnectionService.Registeruser(JalvoDex.Protocol.RegisterUser.Request req, AsyncCallback<JalvoDex.Protocol.RegisterUser.Response> callback)
	{
		// Only the name changes; user_id is the userId already held in db, so registering again
		// gives no new id.
		db.user.name = req.name;

		RegisterUser.Response res = new RegisterUser.Response();
		res.user_id = db.user.userId;

		if (callback != null)
		{
			// With a null callback the change to db still happens, but no answer is delivered.
			Answer(callback, res, AsyncRequestError.Success);
		}
	}

// api/top/login
    void IBsConnectionService.Login(JalvoDex.Protocol.Login.Request req, AsyncCallback<JalvoDex.Protocol.Login.Response> callback)
	{
		var res = new JalvoDex.Protocol.Login.Response();
		res.name = db.user.name;
		if (callback != null)
		{
			// LoginUser both fills res and returns the status, so res.name is set to the stored
			// name before that call.
			Answer(callback, res, LoginUser(req, res));
		}
	}

// api/top/get_base
    void IBsConnectionService.GetBase(JalvoDex.Protocol.GetBase.Request req, AsyncCallback<JalvoDex.Protocol.GetBase.Response> callback)
	{
		var res = new JalvoDex.Protocol.GetBase.Response();
		// Creates the player base when it is missing so that the gasoline fields below have
		// somewhere to go.
		if (req.reference.serverRawPlayerBase == null)
		{
			req.reference.serverRawPlayerBase = new JalvoDex.JsonSchema.Response.GetBase();
		}
		req.reference.serverRawPlayerBase.gasoline = db.user.gasoline;
		req.reference.serverRawPlayerBase.gasoline_max = db.user.gasolineMax;
		// Fixed at 30 for every user instead of being read from db.
		req.reference.serverRawPlayerBase.gasoline_recover_interval = 30;	// これはてきとー
		// Records when the gasoline value was taken, together with that value.
		req.reference.lastServerGasolineUpdateTime = DateTime.UtcNow;
		// Unlike the gasoline-item handlers, req.reference is used here without a null check.
		Sync(req.reference);
		if (callback != null)
		{
			Answer(callback, res, AsyncRequestError.Success);
		}
	}

// api/user_items/use_gasoline
    void IBsConnectionService.UserItemsUseGasoline(JalvoDex.Protocol.UserItemsUseGasoline.Request req, AsyncCallback<JalvoDex.Protocol.UserItemsUseGasoline.Response> callback)
	{
		// Both item kinds are counted, but only the Gasoline count decides the outcome;
		// haveGasoline ends up as the last Gasoline item in list order.
		int haveGasolineCount = 0;
		int haveGasolineHalfCount = 0;
		BsConnectionDummyServiceDatabase.Item haveGasoline = null;
        foreach (var item in db.user.itemList)
        {
			if (item.type == BsConnectionDummyServiceDatabase.ItemType.Gasoline)
			{
				haveGasolineCount++;
				haveGasoline = item;
			}
			else if (item.type == BsConnectionDummyServiceDatabase.ItemType.GasolineHalf)
			{
				haveGasolineHalfCount++;
			}
        }

		if (haveGasolineCount > 0)
		{
			// A full item sets gasoline to the maximum rather than adding to it, and exactly one
			// item is consumed.
			db.user.gasoline = db.user.gasolineMax;
			db.user.itemList.Remove(haveGasoline);
		}

		var res = new UserItemsUseGasoline.Response ();
		var resGasoline = new JalvoDex.JsonSchema.Response.ItemsUseGasoline();
		resGasoline.gasoline = db.user.gasoline;
		// The reference is optional here; without it only db and the JSON response carry the new
		// value.
		if (req.reference != null && req.reference.serverRawPlayerBase != null)
		{
			req.reference.serverRawPlayerBase.gasoline = resGasoline.gasoline;
		}

		res.convertSrcJson = JsonHelper.Serialize(resGasoline);

		if (callback != null)
		{
			// With no Gasoline item the value is left unchanged but still reported, and the status
			// is Game_Execute_Failed.
			Answer(callback, res, haveGasolineCount > 0 ? AsyncRequestError.Success : AsyncRequestError.Game_Execute_Failed);
		}
	}

// api/user_items/use_gasoline_half
    void IBsConnectionService.UserItemsUseGasolineHalf(JalvoDex.Protocol.UserItemsUseGasolineHalf.Request req, AsyncCallback<JalvoDex.Protocol.UserItemsUseGasolineHalf.Response> callback)
	{
		int haveGasolineCount = 0;
		int haveGasolineHalfCount = 0;
		BsConnectionDummyServiceDatabase.Item haveGasolineHalf = null;
        foreach (var item in db.user.itemList)
        {
			if (item.type == BsConnectionDummyServiceDatabase.ItemType.Gasoline)
			{
				haveGasolineCount++;
			}
			else if (item.type == BsConnectionDummyServiceDatabase.ItemType.GasolineHalf)
			{
				haveGasolineHalfCount++;
				haveGasolineHalf = item;
			}
        }

		if (haveGasolineHalfCount > 0)
		{
			// Adds half the maximum and then clamps. For example, with a maximum of 100 and 70
			// held, the value becomes 120 and is clamped to 100.
			db.user.gasoline += db.user.gasolineMax / 2;
			db.user.gasoline = Math.Min(db.user.gasolineMax, db.user.gasoline);
			db.user.itemList.Remove(haveGasolineHalf);
		}

		var res = new UserItemsUseGasolineHalf.Response ();
		var resGasoline = new JalvoDex.JsonSchema.Response.ItemsUseGasolineHalf();
		resGasoline.gasoline = db.user.gasoline;
		if (req.reference != null && req.reference.serverRawPlayerBase != null)
		{
			// Unlike the full refill, this handler also refreshes lastServerGasolineUpdateTime.
			req.reference.lastServerGasolineUpdateTime = DateTime.UtcNow;
			req.reference.serverRawPlayerBase.gasoline = resGasoline.gasoline;
		}

		res.convertSrcJson = JsonHelper.Serialize(resGasoline);

		if (callback != null)
		{
			Answer(callback, res, haveGasolineHalfCount > 0 ? AsyncRequestError.Success : AsyncRequestError.Game_Execute_Failed);
		}
	}

	// api/user_cars/get_garage_cars
	void IBsConnectionService.UserCarsGetGarageCars(JalvoDex.Protocol.UserCarsGetGarageCars.Request req, AsyncCallback<JalvoDex.Protocol.UserCarsGetGarageCars.Response> callback)
	{
		AsyncRequestError result = AsyncRequestError.Success;
		UserCarsGetGarageCars.Response res = new UserCarsGetGarageCars.Response();

		// Each car goes through a serialize and deserialize round trip, so the client gets
		// separate objects and later edits on either side do not reach the other.
		var copyCars = new System.Collections.Generic.List<JalvoDex.JsonSchema.Response.Car>();
		foreach (var car in db.user.cars)
		{
			var json = JalvoDex.JsonSerializer.Serialize(car);
			var newCar = JalvoDex.JsonSerializer.Deserialize<JalvoDex.JsonSchema.Response.Car>(json);
			copyCars.Add(newCar);
		}
		var caers = new JalvoDex.JsonSchema.Response.UserCaersGetGarageCars();
		caers.cars = copyCars.ToArray();
		// The cars reach the caller through req.reference and Sync; the response object itself
		// stays empty.
		req.reference.ReplaceHaveCars(caers);
		Sync(req.reference);

		if (callback != null)
		{
			Answer(callback, res, result);
		}
	}

	// api/user_cars/set_my_car
	void IBsConnectionService.UserCarsSetMyCar(JalvoDex.Protocol.UserCarsSetMyCar.Request req, AsyncCallback<JalvoDex.Protocol.UserCarsSetMyCar.Response> callback)
	{
		AsyncRequestError result = AsyncRequestError.Success;
		UserCarsSetMyCar.Response res = new UserCarsSetMyCar.Response();
		// Linear search by have_id that stops at the first match.
		foreach (var car in db.user.cars) {
			if (car.possession.have_id == req.haveId)
			{
				// The player base is written without a null check, so the reference must already
				// hold one.
				req.reference.serverRawPlayerBase.mycar_have_id = req.haveId;
				db.user.myCar = car;

				break;
			}
		}

		if (callback != null)
		{
			// Success is decided after the loop by comparing myCar's have_id. An unknown haveId
			// leaves myCar unchanged and gives BsPacketServerError, unless myCar already had that
			// id.
			Answer(callback, res, db.user.myCar.possession.have_id == req.haveId ? result : AsyncRequestError.BsPacketServerError);
		}
	}

// ストーリーモード
// api/story_missions/get_stages_info
    void IBsConnectionService.StoryMissionsGetStagesInfo(JalvoDex.Protocol.GetStoryMissionStagesInfo.Request req, AsyncCallback<JalvoDex.Protocol.GetStoryMissionStagesInfo.Response> callback)
	{
		var resCallback = new JalvoDex.Protocol.GetStoryMissionStagesInfo.Response();
		var stagesInfo = new JalvoDex.JsonSchema.Response.StoryMissionStages();
		// current_info is expected to exist already in a new StoryMissionStages.
		stagesInfo.current_info.all_clear = false;
		var tmpKey = new BsConnectionDummyServiceDatabase.StoryMissionStageRecord.Key();
		tmpKey.world_id = this.db.user.lastStoryMissionWorld;
		tmpKey.stage_id = this.db.user.lastStoryMissionStage;
		if (this.db.masterStoryMissionStage.ContainsKey(tmpKey))
		{
			var tmpStage = this.db.masterStoryMissionStage[tmpKey];
			stagesInfo.current_info.stage_title_key = tmpStage.title_key;
			// Cleared missions times 100 divided by the stage's mission count, with the divisor at
			// least 1. For example, 2 cleared out of 5 gives 200 / 5 = 40.
			stagesInfo.current_info.mission_clear_ratio = this.db.user.lastStoryMissionMissionCount * 100 / Math.Max(1, FindStoryMissionMissionRecords(tmpKey).Length);
		}
		// A negative world_id asks for the player's current world.
		if (req.world_id < 0)
		{
			stagesInfo.world_id = this.db.user.lastStoryMissionWorld;
		}
		else
		{
			stagesInfo.world_id = req.world_id;
		}
		var stages = new System.Collections.Generic.List<JalvoDex.JsonSchema.Response.StoryMissionStages.Stage>();
		var records = FindStoryMissionStageRecords(stagesInfo.world_id);
		foreach (var rec in records)
		{
			var jsonStage = new JalvoDex.JsonSchema.Response.StoryMissionStages.Stage();
			stages.Add(jsonStage);

			jsonStage.stage_id = rec.stage_id;

			// Stage status is derived by comparing stage ids with the player's current stage, and
			// only when the record's world is not before the player's world: a later stage is
			// locked, the same stage is in progress with the current ratio, and an earlier stage
			// gets 100.
			if (this.db.user.lastStoryMissionWorld <= rec.world_id) {
				if (this.db.user.lastStoryMissionStage < rec.stage_id) {
					jsonStage.clear_status = 2;     // ロック
					jsonStage.mission_clear_ratio = 0;
				} else {
					if (this.db.user.lastStoryMissionStage == rec.stage_id) {
						jsonStage.clear_status = 1; // 挑戦中
						jsonStage.mission_clear_ratio = stagesInfo.current_info.mission_clear_ratio;
					} else {
						jsonStage.mission_clear_ratio = 100;
					}
				}
			}

			var recKey = new BsConnectionDummyServiceDatabase.StoryMissionStageRecord.Key();
			recKey.world_id = rec.world_id;
			recKey.stage_id = rec.stage_id;
			// The boss is the first mission of the stage, by mission id, whose boss_flag is
			// non-zero.
			var missionBoss = FindStoryMissionBossRecord(recKey);
			if (missionBoss != null)
			{
				jsonStage.boss = new JalvoDex.JsonSchema.Response.StoryMissionStages.Stage.Boss();
				jsonStage.boss.icon_path = missionBoss.avatar_id;
				jsonStage.boss.name_id = missionBoss.npc_name_id;
			}
		}
		stagesInfo.stages = stages.ToArray();

		resCallback.raw = stagesInfo;
		// This can differ from stagesInfo.world_id when the request asked for another world.
		resCallback.currentWorldId = this.db.user.lastStoryMissionWorld;
		if (callback != null)
		{
			Answer(callback, resCallback, AsyncRequestError.Success);
		}
	}

// api/story_missions/ready
    void IBsConnectionService.StoryMissionsReady(JalvoDex.Protocol.StoryMissionReady.Request req, AsyncCallback<JalvoDex.Protocol.StoryMissionReady.Response> callback)
	{
		var resCallback = new JalvoDex.Protocol.StoryMissionReady.Response();
		BsConnectionDummyServiceDatabase.StoryMissionMissionRecord mrec = null;
		var keyMission = new BsConnectionDummyServiceDatabase.StoryMissionMissionRecord.Key();
		keyMission.world_id = req.world_id;
		keyMission.stage_id = req.stage_id;
		keyMission.mission_id = req.mission_id;

		// Status 0 is the default. An unknown mission leaves it at 0 and signals failure through
		// the error code instead.
		resCallback.status = 0;

		if (this.db.masterStoryMissionMission.ContainsKey(keyMission))
		{
			mrec = this.db.masterStoryMissionMission[keyMission];

			// Gasoline is deducted here, when the race is readied, and not when it starts or ends.
			if (mrec.use_gasoline > db.user.gasoline)
			{
				resCallback.status = 1;		// ガソリンが足りない
			}
			else
			{
				db.user.gasoline -= mrec.use_gasoline;

				resCallback.nextRaceParameter = new GARRIREXRacing.NextRaceParameter();

				resCallback.nextRaceParameter.stageId = mrec.course_id;
				resCallback.nextRaceParameter.player.car = FindCarParameter(this.db.user.myCar.common.id);
				// The player uses race parameters with id 1 and the enemy uses id 5; both then
				// take the mission's nitro_odds.
				resCallback.nextRaceParameter.player.raceParameter = GetRaceParameter();
				resCallback.nextRaceParameter.player.raceParameter.nitroOdds = mrec.nitro_odds;
				resCallback.nextRaceParameter.player.carIconPath = this.db.masterCarTable[this.db.user.myCar.common.id].icon_path;
				resCallback.nextRaceParameter.player.useNitroNum = 3;

				resCallback.nextRaceParameter.enemy.nameId = mrec.npc_name_id;
				resCallback.nextRaceParameter.enemy.car = FindCarParameter(mrec.npc_car_id);
				resCallback.nextRaceParameter.enemy.raceParameter = GetRaceParameter(5);
				resCallback.nextRaceParameter.enemy.raceParameter.nitroOdds = mrec.nitro_odds;
				resCallback.nextRaceParameter.enemy.carIconPath = this.db.masterCarTable[mrec.npc_car_id].icon_path;
				resCallback.nextRaceParameter.enemy.level = mrec.ai_level;
				resCallback.nextRaceParameter.enemy.car.colorIndex = mrec.color_index;
				resCallback.nextRaceParameter.enemy.useNitroNum = 3;
				// The mission's cheat values are added on top of the master levels.
				// FindCarParameter builds a new CarParameter on each call, so the boost applies to
				// this race only.
				resCallback.nextRaceParameter.enemy.car.powerLevel += mrec.cheat_power;
				resCallback.nextRaceParameter.enemy.car.corneringLevel += mrec.cheat_cornering;
				resCallback.nextRaceParameter.enemy.car.dashLevel += mrec.cheat_dash;
				resCallback.nextRaceParameter.enemy.car.nitroLevel += mrec.cheat_nitro_level;

				resCallback.nextRaceParameter.teamInfo = new GARRIREXRacing.NextRaceParameter.TeamInfo();
				// The last argument is true only for world 0.
				ReadyRace(resCallback.nextRaceParameter, mrec, req.world_id == 0);
			}
		}

		// The remaining gasoline is reported on every path, including a shortfall or an unknown
		// mission.
		resCallback.gasoline = this.db.user.gasoline;

		if (callback != null)
		{
			// A shortfall still returns Success with status 1, so callers must check status as
			// well as the error code.
			Answer(callback, resCallback, mrec != null ? AsyncRequestError.Success : AsyncRequestError.BsPacketServerError);
		}
	}

// api/story_missions/start
    void IBsConnectionService.StoryMissionsStart(JalvoDex.Protocol.StoryMissionsStart.Request req, AsyncCallback<JalvoDex.Protocol.StoryMissionsStart.Response> callback)
	{
		var resCallback = new JalvoDex.Protocol.StoryMissionsStart.Response();
		if (callback != null)
		{
			// StartRace supplies the status for the given race id.
			Answer(callback, resCallback, StartRace(req.raceId));
		}
	}

// api/story_missions/result
    void IBsConnectionService.StoryMissionsResult(JalvoDex.Protocol.StoryMissionsResult.Request req, AsyncCallback<JalvoDex.Protocol.StoryMissionsResult.Response> callback)
	{
		// Progress moves only on a win whose race id is the current story race; losses and other
		// races leave it unchanged.
		if (req.is_win == true && IsCurrentStoryRace(req.race_id)) {
			// レースに勝った
			this.db.user.lastStoryMissionMissionCount++;
			// After the increment the count is the next mission id, so a null record means the
			// stage is finished. For example, in a stage with missions 0, 1 and 2, winning mission
			// 2 gives count 3, finds no record, resets the count to 0 and moves to the next stage.
			var record = GetStoryMissionCurrentMissionRecord();
			if (record == null) {
				// ステージをクリアした
				this.db.user.lastStoryMissionMissionCount = 0;
				this.db.user.lastStoryMissionStage++;
				record = GetStoryMissionCurrentMissionRecord();
				// When the next stage has no mission 0, the world advances and the stage restarts
				// at 1, not at 0.
				if (record == null) {
					// ワールドをクリアした
					this.db.user.lastStoryMissionStage = 1;
					this.db.user.lastStoryMissionWorld++;
				}
			}
		}

		var resCallback = new JalvoDex.Protocol.StoryMissionsResult.Response();
		if (callback != null)
		{
			// EndRace runs for every result, after any progress change, and fills resCallback.raw
			// through its out parameter.
			Answer(callback, resCallback, EndRace(req.race_id, req.is_win, req.ghost_data, out resCallback.raw));
		}
	}

	public string lastLoginDateUtc
	{
		get { return db.user.lastLoginDateUtc; }
	}

	public JalvoDex.Protocol.TransferWaitGetInfo.Response.SucceedInfo lastTransferGetInfo
	{
		get { return transferGetInfo; }
	}

	private void Start()
	{
		// Adds a new database component to this GameObject; handlers depend on it, so requests
		// must not arrive before Start.
		this.db = gameObject.AddComponent<BsConnectionDummyServiceDatabase>();
	}

	private void Update()
	{
		// Recover runs every frame, before the seeding check.
		Recover();
		// Seeding waits for db.isReady and runs once, because setting myCar makes the condition
		// false afterwards.
		if (db.isReady && db.user != null && db.user.myCar == null)
		{
			// The first car is both myCar and the first entry in cars, so both refer to the same
			// object; each car gets a fresh have_id.
			db.user.myCar = GetCarJsonSchema(30204, true);
			db.user.cars.Add(db.user.myCar);
			db.user.cars.Add(GetCarJsonSchema(50, true));
			db.user.cars.Add(GetCarJsonSchema(54, true));
			db.user.cars.Add(GetCarJsonSchema(6, true));
			db.user.cars.Add(GetCarJsonSchema(30101, true));
			db.user.cars.Add(GetCarJsonSchema(30201, true));
			db.user.cars.Add(GetCarJsonSchema(30301, true));
			db.user.cars.Add(GetCarJsonSchema(40401, true));
		}
	}

	// RaceParameterのファクトリ
	public RaceParameter GetRaceParameter(int id = 1)
	{
		// Falls back to the first row when no row has the requested id.
		BsConnectionDummyServiceDatabase.MstRaceRecord rec = db.mstRaceTable[0];
		foreach (var recfor in db.mstRaceTable)
		{
			if(id == recfor.id)
			{
				rec = recfor;
				break;
			}
		}
		
		// A new object is built on each call, so callers can overwrite fields such as nitroOdds
		// without affecting other races.
		var race = new RaceParameter {
			corneringLevelMax = rec.drift_cornering_level_max,
			dashLevelMax = rec.dash_level_max,
			driftMiniNitroAddSpeed = rec.mini_nitro_add_speed,
			driftMiniNitroTime = rec.mini_nitro_time,
			driftRatingAtExcellent = rec.drift_rating_at_excellent,
			driftRatingAtGood = rec.drift_rating_at_good,
			driftRatingAtJust = rec.drift_rating_at_just,
			driftUltimateAddSpeed = rec.drift_ultimate_add_speed,
			nitroAccelerationMs = rec.nitro_acceleration_ms,
			nitroOverSpeed = rec.nitro_over_speed,
			nitroTime = rec.nitro_time,
			nitroLevelMax = rec.nitro_level_max,
			rocketStartNitroSpeedMax = rec.rocket_start_nitro_speed_max,
			rocketStartNitroSpeedMin = rec.rocket_start_nitro_speed_min,
			rocketStartNitroTime = rec.rocket_start_nitro_time,
			nitroOdds = rec.nitro_odds,
			startWheelSpinRate = rec.start_wheel_spin_rate,
			sideOffsetSpeedCoeff = rec.side_offset_speed_coeff,
			courseOutBrake = rec.course_out_brake,
			driftBrake = rec.drift_brake,
			rocketStartFailedNitroRate = rec.rocket_start_failed_nitro_rate,
		};
		
		return race;
	}

	public CarParameter FindCarParameter(int carId)
	{
		// Returns null when the car or its torque curve is missing; a missing maker only leaves
		// makerNameId unset.
		if (!this.db.masterCarTable.ContainsKey(carId))
		{
			return null;
		}

		var carRecord = this.db.masterCarTable[carId];

		if (!this.db.masterTorqueTable.ContainsKey(carRecord.mst_torque_curves_id))
		{
			return null;
		}

		var torqueRecord = this.db.masterTorqueTable[carRecord.mst_torque_curves_id];
		var car = new CarParameter();
		car.nameId = carRecord.car_name_id;
		if (this.db.masterMakerTable.ContainsKey(carRecord.mst_maker_id))
		{
			car.makerNameId = this.db.masterMakerTable[carRecord.mst_maker_id].maker_name_id;
		}
		// rp is fixed at 100 here, whereas GetCarJsonSchema uses 999.
		car.rp = 100;
		car.rarity = carRecord.rarity;
		car.id = carRecord.id;
		car.driveSystem = carRecord.system;
		car.mass = carRecord.mass;
		car.modelId = carRecord.model_id;
		car.rocketStartMaxRpm = carRecord.rocket_max_rpm;
		car.rocketStartMinRpm = carRecord.rocket_min_rpm;
		car.finalGear = carRecord.final_gear;
		car.dragCoefficient = carRecord.drag_coefficient;
		car.engineResponse = carRecord.engine_response;
		car.powerLevel = carRecord.power;
		car.corneringLevel = carRecord.handling;
		car.dashLevel = carRecord.dash;
		car.nitroLevel = carRecord.nitro_level;
		car.maxWingNum = carRecord.max_wing_num;
		car.maxColorNum = carRecord.max_color_num;
		car.maxAeroNum = carRecord.max_aero_num;
		// Starts at 6 and is lowered to the index of the first non-positive gear. For example,
		// ratios 3.5, 2.1, 1.4, 1.0, 0 and 0 give gearNum 4.
		car.gearNum = 6.0f;
		car.gear[0] = carRecord.gear_1;
		car.gear[1] = carRecord.gear_2;
		car.gear[2] = carRecord.gear_3;
		car.gear[3] = carRecord.gear_4;
		car.gear[4] = carRecord.gear_5;
		car.gear[5] = carRecord.gear_6;
		car.carType = carRecord.sub_model_id;
		for (var i = 0; i < car.gear.Length; ++i)
		{
			if (car.gear[i] <= 0.0f)
			{
				car.gearNum = i;
				break;
			}
		}
		car.torqueTable = torqueRecord.GetArray();

		var lowCars = this.db.masterCarLowRarityDressUpTable[carId];
		var dressupInfos = new System.Collections.Generic.List<CarParameter.DressupInfo>();
		
		// The first dress-up entry is always the car itself, followed by each low-rarity variant
		// that exists in masterCarTable.
		CarParameter.DressupInfo dressupInfo = null;
		dressupInfo = new CarParameter.DressupInfo();
		dressupInfo.carId = carRecord.id;
		dressupInfo.modelId = carRecord.model_id;
		dressupInfo.carType = carRecord.sub_model_id;
		dressupInfo.maxColorNum = carRecord.max_color_num;
		dressupInfo.maxWingNum = carRecord.max_wing_num;
		dressupInfo.maxAeroNum = carRecord.max_aero_num;
		dressupInfo.vehicleHeightMax = carRecord.vehicle_height_max;
		dressupInfo.vehicleHeightMin = carRecord.vehicle_height_min;
		dressupInfo.wheelOffsetMax = carRecord.wheel_offset_max;
		dressupInfo.wheelOffsetMin = carRecord.wheel_offset_min;
		dressupInfo.camberAngleMax = carRecord.camber_angle_max;
		dressupInfo.camberAngleMin = carRecord.camber_angle_min;
		dressupInfos.Add(dressupInfo);

		if (lowCars != null)
		{
			foreach (var i in lowCars)
			{
				if (!this.db.masterCarTable.ContainsKey(i.low_rarity_car_id))
				{
					continue;
				}

				var lowCarRecored = this.db.masterCarTable[i.low_rarity_car_id];
				
				if(lowCarRecored == null) continue;
				
				dressupInfo = new CarParameter.DressupInfo();
				dressupInfo.carId = lowCarRecored.id;
				dressupInfo.modelId = lowCarRecored.model_id;
				dressupInfo.carType = lowCarRecored.sub_model_id;
				dressupInfo.maxColorNum = lowCarRecored.max_color_num;
				dressupInfo.maxWingNum = lowCarRecored.max_wing_num;
				dressupInfo.maxAeroNum = lowCarRecored.max_aero_num;
				dressupInfo.vehicleHeightMax = lowCarRecored.vehicle_height_max;
				dressupInfo.vehicleHeightMin = lowCarRecored.vehicle_height_min;
				dressupInfo.wheelOffsetMax = lowCarRecored.wheel_offset_max;
				dressupInfo.wheelOffsetMin = lowCarRecored.wheel_offset_min;
				dressupInfo.camberAngleMax = lowCarRecored.camber_angle_max;
				dressupInfo.camberAngleMin = lowCarRecored.camber_angle_min;
				dressupInfos.Add(dressupInfo);
				
			}
		}
		car.dressupInfos = dressupInfos.ToArray();
		return car;
	}

	public BsConnectionDummyServiceDatabase.StoryMissionStageRecord[] FindStoryMissionStageRecords(int world_id)
	{
		var records = new System.Collections.Generic.List<BsConnectionDummyServiceDatabase.StoryMissionStageRecord>();
		if (this.db.masterStoryMissionWorld.ContainsKey(world_id))
		{
			var key = new BsConnectionDummyServiceDatabase.StoryMissionStageRecord.Key();
			// Scans stage ids 0 to 99, so results come out in stage order and ids outside that
			// range are never found; an unknown world gives an empty array.
			for (int i = 0; i < 100; ++i)
			{
				key.world_id = world_id;
				key.stage_id = i;
				if (this.db.masterStoryMissionStage.ContainsKey(key))
				{
					records.Add(this.db.masterStoryMissionStage[key]);
				}
			}
		}
		return records.ToArray();
	}

	public BsConnectionDummyServiceDatabase.StoryMissionMissionRecord[] FindStoryMissionMissionRecords(BsConnectionDummyServiceDatabase.StoryMissionStageRecord.Key key)
	{
		var records = new System.Collections.Generic.List<BsConnectionDummyServiceDatabase.StoryMissionMissionRecord>();
		if (this.db.masterStoryMissionStage.ContainsKey(key))
		{
			var keyMission = new BsConnectionDummyServiceDatabase.StoryMissionMissionRecord.Key();
			keyMission.world_id = key.world_id;
			keyMission.stage_id = key.stage_id;
			// Scans mission ids 0 to 99 in order; a stage missing from the master table gives an
			// empty array.
			for (var i = 0; i < 100; ++i)
			{
				keyMission.mission_id = i;
				if (this.db.masterStoryMissionMission.ContainsKey(keyMission))
				{
					records.Add(this.db.masterStoryMissionMission[keyMission]);
				}
			}
		}
		return records.ToArray();
	}

	public BsConnectionDummyServiceDatabase.StoryMissionMissionRecord FindStoryMissionBossRecord(BsConnectionDummyServiceDatabase.StoryMissionStageRecord.Key key)
	{
		var missions = this.FindStoryMissionMissionRecords(key);
		foreach (var m in missions)
		{
			// Missions are ordered by id, so the lowest-numbered boss mission wins.
			if (m.boss_flag != 0)
			{
				return m;
			}
		}
		return null;
	}

	/// <summary>
	/// Looks up the mission at the player's current position; null means the count has passed the
	/// stage's last mission.
	/// </summary>
	public BsConnectionDummyServiceDatabase.StoryMissionMissionRecord GetStoryMissionCurrentMissionRecord()
	{
		var keyMission = new BsConnectionDummyServiceDatabase.StoryMissionMissionRecord.Key();
		keyMission.world_id = this.db.user.lastStoryMissionWorld;
		keyMission.stage_id = this.db.user.lastStoryMissionStage;
		keyMission.mission_id = this.db.user.lastStoryMissionMissionCount;
		if (this.db.masterStoryMissionMission.ContainsKey(keyMission))
		{
			return this.db.masterStoryMissionMission[keyMission];
		}
		return null;
	}

	public JalvoDex.JsonSchema.Response.Car GetCarJsonSchema(int carId, bool possession)
	{
		if (!this.db.masterCarTable.ContainsKey(carId))
		{
			return null;
		}

		var carRecord = this.db.masterCarTable[carId];
		var car = new JalvoDex.JsonSchema.Response.Car();
		car.common = new JalvoDex.JsonSchema.Response.Car.Common();
		car.common.id = carRecord.id;
		car.common.model_id = carRecord.model_id;
		car.common.model_sub_id = carRecord.sub_model_id;
		car.common.name_id = carRecord.car_name_id;
		car.common.maker_id = carRecord.mst_maker_id;
		if (this.db.masterMakerTable.ContainsKey(carRecord.mst_maker_id))
		{
			var maker = this.db.masterMakerTable[carRecord.mst_maker_id];
			car.common.maker_name_id = maker.maker_name_id;
		}
		// Icon path is left empty and rp is fixed at 999 for every car built here.
		car.common.icon_path = string.Empty;
		car.common.rarity = carRecord.rarity;
		car.common.rp = 999;
		car.common.system = carRecord.system;
		car.common.power = carRecord.power;
		car.common.handling = carRecord.handling;
		car.common.dash = carRecord.dash;
		car.common.nitro_level = carRecord.nitro_level;
		car.common.fuel_cost = carRecord.fuel_cost;
		if (possession)
		{
			car.possession = new JalvoDex.JsonSchema.Response.Car.Possession();
			// Only owned cars get a have_id, which is taken from db.NewId.
			car.possession.have_id = this.db.NewId();
		}
		// FillCar completes the remaining fields from the same master record.
		FillCar(car, carRecord);
		return car;
	}
}
