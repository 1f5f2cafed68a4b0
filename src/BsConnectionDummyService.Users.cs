/*
 * Carries out the dummy server's account, item, tutorial, text-check and transfer API calls. Each
 * handler works its answer out from the request and db, changes db the way the real server would,
 * and replies through Answer, which sets the client's server time, saves db and calls the
 * callback. Sync and Publish copy the server-side user and car values into the client's
 * PlayerDataScript, so the client sees each change at once. Calls made in two steps (register then
 * verify, text register then verify, transfer request then wait) store an entry in db.pending
 * under a new id. The second call looks that id up and checks the stored kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using JalvoDex.Protocol;
using R = JalvoDex.JsonSchema.Response;
using Car = JalvoDex.JsonSchema.Response.Car;
using Parts = JalvoDex.JsonSchema.Response.Car.PartsSlot.Parts;
using Db = BsConnectionDummyServiceDatabase;

// ダミーサーバーの残りのAPIと共通処理。
// 応答はリクエストとデータベース(db)から計算し、本来のサーバーと同じように db の状態を変える。
public partial class BsConnectionDummyService
{
	const AsyncRequestError Ok = AsyncRequestError.Success;
	const AsyncRequestError Refused = AsyncRequestError.BsPacketServerError;	// 不明なID・受け付けられない要求
	const AsyncRequestError NotEnough = AsyncRequestError.Game_Execute_Failed;	// コイン・ゴールド・メダル・アイテムが足りない
	const AsyncRequestError GashaClosed = (AsyncRequestError)11601;				// HCAgentScript が見るガシャ終了

	Db.UserRecord U { get { return db.user; } }
	Db.SettingsRecord S { get { return db.settings; } }

	// 準備したレース
	Db.StoryMissionMissionRecord raceMission;
	string raceId;
	bool raceStarted;
	bool raceStory;
	TransferWaitGetInfo.Response.SucceedInfo transferGetInfo;

	#region 共通処理

	// 応答を返す: サーバー時刻を合わせ、db を保存して、呼び出し元に返す
	void Answer<T>(AsyncCallback<T> callback, T res, AsyncRequestError err)
	{
		// The client clock is set only while the game object exists. A zero offset makes client
		// time match Db.Now() exactly.
		if (GARRIREXRacing.instance != null)
		{
			GARRIREXRacing.service.clockService.SetServerTime(Db.Now(), TimeSpan.Zero);
		}
		// db is saved on every reply, refusals included, and before the callback runs. The stored
		// state is then up to date even if the callback throws.
		db.Save();
		if (callback != null)
		{
			callback(res, err);
		}
	}

	PlayerDataScript Player(PlayerDataScript p)
	{
		// A null argument falls back to the running game's playerData. The result is null when
		// neither exists, and callers skip the client update in that case.
		return p ?? (GARRIREXRacing.instance != null ? GARRIREXRacing.instance.playerData : null);
	}

	// クライアント側のプレイヤー情報をサーバーの値にする
	void Sync(PlayerDataScript p)
	{
		p = Player(p);
		if (p == null)
		{
			return;
		}
		if (p.serverRawPlayerBase == null)
		{
			p.serverRawPlayerBase = new R.GetBase();
		}
		var b = p.serverRawPlayerBase;
		b.name = U.name;
		b.level = U.level;
		b.xp = U.xp;
		// The XP needed grows linearly: at level 3 with xp_per_level 100 the client is told 300.
		b.xp_next = U.level * S.xp_per_level;
		b.gasoline = U.gasoline;
		b.gasoline_max = U.gasolineMax;
		b.gasoline_recover_interval = S.gasoline_recover_interval;
		b.coin = U.coin;
		b.gold = U.gold;
		b.medal = U.medal;
		// -1 tells the client there is no own car, which is the case before the tutorial's car
		// choice.
		b.mycar_have_id = U.myCar != null ? U.myCar.possession.have_id : -1;
		p.lastServerGasolineUpdateTime = U.gasolineAt;
		p.playerId = U.playerId;
		p.tutorialPhase = U.tutorialPhase;
		p.isCarBoxAvailable = S.car_box_cars_limit > 0;
		p.exchangeItemNum = db.Count(Db.ItemType.ExchangeItem);
	}

	// 車の情報をクライアントに渡す(コピー)
	Car[] Publish(PlayerDataScript p, params Car[] cars)
	{
		p = Player(p);
		foreach (var car in cars)
		{
			if (p != null)
			{
				// A copy is handed over, so later changes to the client's car object do not reach
				// the car stored in db.
				p.AddUpdateHaveCar(Db.Copy<Car>(car));
			}
		}
		Sync(p);
		// Sync runs even when no car was passed. The returned array holds copies in the same order
		// as the arguments.
		return Db.Copy<Car[]>(cars);
	}

	// ガソリンの時間回復
	void Recover()
	{
		if (!db.isReady)
		{
			return;
		}
		// Recover adds one gasoline for every whole interval since gasolineAt. A full tank or a
		// non-positive interval just restarts the clock at now.
		var interval = S.gasoline_recover_interval;
		if (U.gasoline >= U.gasolineMax || interval <= 0)
		{
			U.gasolineAt = DateTime.UtcNow;
			return;
		}
		// Worked example: interval 300 s and 700 s elapsed gives n = 2. gasoline rises by 2,
		// capped at gasolineMax, and gasolineAt moves forward 600 s, so the remaining 100 s still
		// count toward the next unit.
		var n = (int)((DateTime.UtcNow - U.gasolineAt).TotalSeconds / interval);
		U.gasoline = Math.Min(U.gasolineMax, U.gasoline + n);
		U.gasolineAt = U.gasolineAt.AddSeconds(n * interval);
	}

	static string Today()
	{
		// The first ten characters of Db.Now() act as the day key for the once-a-day checks (SNS
		// posts, video ads, login day).
		return Db.Now().Substring(0, 10);
	}

	bool Pending(string id, string kind)
	{
		object o;
		// A null id is looked up as the empty string, since a null dictionary key would throw. The
		// entry is not removed here, so a wait call can be repeated with the same request id.
		return db.pending.TryGetValue(id ?? string.Empty, out o) && kind.Equals(o);
	}

	// 付与 (object_type: 1 車, 2 コイン, 3 パーツ, 5 アイテム, 7 ゴールド, 8 メダル)。車が持てなければ false
	bool Give(int type, int id, int num, PlayerDataScript p)
	{
		// The car limit is checked for the whole num before anything is added, so a grant that
		// would overflow adds no cars at all.
		if (type == 1 && U.cars.Count + num > S.have_cars_limit)
		{
			return false;
		}
		for (int i = 0; i < num; i++)
		{
			if (type == 1)
			{
				// Each car is built fresh, so a grant of several cars of one id gives separate
				// owned cars.
				var car = GetCarJsonSchema(id, true);
				U.cars.Add(car);
				Publish(p, car);
			}
			else if (type == 3)
			{
				U.parts.Add(db.NewParts(id));
			}
			else if (type == 5)
			{
				U.itemList.Add(new Db.Item { type = (Db.ItemType)id });
			}
		}
		// Coins, gold and medals are added once as num after the loop, which adds nothing for
		// those types.
		U.coin += type == 2 ? num : 0;
		U.gold += type == 7 ? num : 0;
		U.medal += type == 8 ? num : 0;
		Sync(p);
		return true;
	}

	// 付与する。持てないものはプレゼントボックスへ
	void GiveOrPresent(Db.ObjectRecord o, PlayerDataScript p)
	{
		if (!Give(o.object_type, o.object_id, o.num, p))
		{
			// Only a refused Give reaches the present box, and with Give's current checks that
			// happens only for cars over the car limit.
			db.AddPresent(o.object_type, o.object_id, o.num, o.name_id, o.icon_path);
		}
	}

	// GetCarJsonSchema の続き: マスターの残りの値、着せ替え情報、所持車ならパーツスロット
	void FillCar(Car car, Db.CarRecord rec)
	{
		// The master record's values are copied onto car.common by serializing the record and
		// populating the existing object, so only matching field names are filled.
		JsonConvert.PopulateObject(JsonHelper.Serialize(rec), car.common);
		Db.MakerRecord maker;
		if (db.masterMakerTable.TryGetValue(rec.mst_maker_id, out maker)) car.common.maker_sort_no = maker.sort_no;
		var recs = new List<Db.CarRecord> { rec };
		// The car's own master record always comes first in dress_up_infos. The low-rarity
		// variants follow, and ids missing from the master car table are dropped.
		var lowCars = db.masterCarLowRarityDressUpTable[rec.id];
		if (lowCars != null)
		{
			recs.AddRange(lowCars.Where(l => db.masterCarTable.ContainsKey(l.low_rarity_car_id)).Select(l => db.masterCarTable[l.low_rarity_car_id]));
		}
		car.dress_up_infos = recs.Select(r => { var d = Db.Copy<Car.DressupInfo>(r); d.car_id = r.id; d.model_sub_id = r.sub_model_id; return d; }).ToArray();
		if (car.possession != null)
		{
			car.possession.get_date = Db.Now();
			car.possession.aichaku_level = 1;
			// The slot-size row is chosen by rarity and clamped to the last row. With four rows,
			// rarity 2 takes row index 1 and rarity 5 takes row index 3.
			var sizes = S.parts_slot_sizes[Math.Min(rec.rarity, S.parts_slot_sizes.Length) - 1];
			// Slot types count up from CarSlotType.Engine by position in the size row.
			car.parts_slot = sizes.Select((size, i) => new Car.PartsSlot { type = (int)CarSlotType.Engine + i, size = size }).ToArray();
		}
	}

	Car FindCar(int haveId)
	{
		// Only U.cars is searched here, so a car in the car box is not found.
		return U.cars.Find(c => c.possession.have_id == haveId);
	}

	// 指定の車 (自分の車以外、重複なし)。ひとつでも違えば null
	List<Car> OwnedCars(int[] haveIds)
	{
		// Duplicate ids are dropped first, so [3, 3, 7] asks for two cars. An empty or null list,
		// any unknown id, or the player's own car makes the result null.
		var cars = (haveIds ?? new int[0]).Distinct().Select(FindCar).ToList();
		return cars.Count > 0 && !cars.Contains(null) && !cars.Contains(U.myCar) ? cars : null;
	}

	void RemoveCar(PlayerDataScript p, Car car)
	{
		// Each mounted part is detached first, which returns it to the loose parts and takes its
		// stats off the car, before the car is dropped.
		foreach (var slot in car.parts_slot)
		{
			Mount(car, slot, null);
		}
		U.cars.Remove(car);
		p = Player(p);
		if (p != null)
		{
			p.RemoveHaveCar(car.possession.have_id);
		}
	}

	Car[] Catalog(IEnumerable<int> carIds)
	{
		return carIds.Select(id => GetCarJsonSchema(id, false)).ToArray();
	}

	Db.CarRecord DressUpCar(Car car)
	{
		var id = car.possession.dress_up_car_id;
		// A dress_up_car_id of 0 means no dress-up, and the car's own master id is used.
		return db.masterCarTable[id != 0 ? id : car.common.id];
	}

	// 所持パーツすべて (外してあるもの + 車に付いているもの)
	List<Parts> AllParts()
	{
		var all = new List<Parts>(U.parts);
		foreach (var car in U.cars.Concat(U.carBox))
		{
			// Only occupied slots add parts. Cars in the car box count as well as owned cars.
			all.AddRange(car.parts_slot.Where(s => s.parts != null).Select(s => s.parts));
		}
		return all;
	}

	Car.PartsSlot FindSlot(int partsHaveId, out Car owner)
	{
		// Both owned cars and the car box are searched. owner is set to the car that holds the
		// found slot and is null when nothing is found.
		foreach (var car in U.cars.Concat(U.carBox))
		{
			foreach (var slot in car.parts_slot)
			{
				if (slot.parts != null && slot.parts.possession.have_id == partsHaveId)
				{
					owner = car;
					return slot;
				}
			}
		}
		owner = null;
		return null;
	}

	static bool FitsType(Parts p, int slotType)
	{
		// A part of the Free type also fits the Free2 car slot. Every other part needs an exact
		// type match.
		return p.type == slotType || (p.type == (int)PartsSlotType.Free && slotType == (int)CarSlotType.Free2);
	}

	static int Power(Parts p)
	{
		// The sum leaves out fuel_cost, which Stats still adds and removes.
		return p.power + p.handling + p.dash + p.nitro_level;
	}

	static void Stats(Car car, Parts p, int sign)
	{
		// sign is +1 when mounting and -1 when removing, so mounting a part and then removing it
		// brings the car back to its earlier values.
		car.common.power += sign * p.power;
		car.common.handling += sign * p.handling;
		car.common.dash += sign * p.dash;
		car.common.nitro_level += sign * p.nitro_level;
		car.common.fuel_cost += sign * p.fuel_cost;
	}

	// スロットにパーツを付ける (null なら外す)。外したパーツは所持パーツに戻り、車の性能はパーツの分だけ変わる
	void Mount(Car car, Car.PartsSlot slot, Parts p)
	{
		// The old part is taken off first, so its stats are subtracted and it rejoins U.parts
		// before the new part is placed.
		if (slot.parts != null)
		{
			Stats(car, slot.parts, -1);
			slot.parts.possession.set_car_have_id = 0;
			slot.parts.possession.set_car_name_id = null;
			U.parts.Add(slot.parts);
		}
		slot.parts = p;
		if (p != null)
		{
			// The new part leaves the loose list so it is never both loose and mounted.
			U.parts.Remove(p);
			Stats(car, p, 1);
			p.possession.set_car_have_id = car.possession.have_id;
			p.possession.set_car_name_id = car.common.name_id;
			p.possession.set_date = Db.Now();
			p.possession.activate_flag = false;
			// The attach time restarts with every mount. Activate measures all unactivated parts'
			// activation time from this single point.
			car.possession.parts_attach_at = p.possession.set_date;
		}
	}

	// 付けたパーツのアクティベートを終わらせる。アクティベート中でなければ false
	bool Activate(Car car)
	{
		// Worked example: parts attached at T with activate_time 600 and 300 finish at T + 900.
		// Before that time all of them are flagged as active. At or after that time the method
		// returns false and changes nothing.
		var pending = car.parts_slot.Where(s => s.parts != null && !s.parts.possession.activate_flag).Select(s => s.parts).ToList();
		if (pending.Count == 0 || JalvoDex.Util.ToDateTime(car.possession.parts_attach_at).AddSeconds(pending.Sum(p => p.possession.activate_time)) <= DateTime.UtcNow)
		{
			return false;
		}
		pending.ForEach(p => p.possession.activate_flag = true);
		return true;
	}

	bool VideoAdsLeft()
	{
		// A count saved on an earlier day is treated as 0, so the daily allowance starts over each
		// day.
		return (U.videoAdsDate == Today() ? U.videoAdsCount : 0) < S.video_ads_per_day;
	}

	int TutorialPhase(int phase)
	{
		// The phase never goes down: at phase 30, TutorialPhase(10) leaves 30 and returns it.
		U.tutorialPhase = Math.Max(U.tutorialPhase, phase);
		return U.tutorialPhase;
	}

	#endregion

	#region アカウント

	// api/top/get_api_url
	void IBsConnectionService.TopGetApiUrl(TopGetApiUrl.Request req, AsyncCallback<TopGetApiUrl.Response> callback)
	{
		var game = GARRIREXRacing.instance;
		game.inReview = S.in_review != 0;
		game.inMaintenance = S.maintenance != 0;
		// An update URL is given only when the build's bundle version is older than the app_ver
		// setting. Both strings must parse as Version.
		game.appUpdateUrl = new Version(GARRIREXRacingBuildInfomation.bundleVersion) < new Version(S.app_ver) ? S.update_url : null;
		// During maintenance the flags are still set on the game, and the Maintenance error goes
		// along with the empty response.
		Answer(callback, new TopGetApiUrl.Response(), game.inMaintenance ? AsyncRequestError.Maintenance : Ok);
	}

	// api/users/register
	void IBsConnectionService.UsersRegister(UsersRegister.Request req, AsyncCallback<UsersRegister.Response> callback)
	{
		var res = new UsersRegister.Response();
		// Empty, blank-only or overlong names are refused here. The NG-word check waits for the
		// verify call.
		if (req.name == null || req.name.Trim().Length == 0 || req.name.Length > S.max_name_length)
		{
			Answer(callback, res, AsyncRequestError.APP_USER_NAME_ERROR);
			return;
		}
		res.verifyId = "v" + db.NewId();
		// The whole request is kept under the verify id, and UsersVerify reads the name and
		// language back from it.
		db.pending[res.verifyId] = req;
		res.raw = new R.UsersRegister { verify_id = res.verifyId };
		Answer(callback, res, Ok);
	}

	// api/users/verify
	void IBsConnectionService.UsersVerify(UsersVerify.Request req, AsyncCallback<UsersVerify.Response> callback)
	{
		var res = new UsersVerify.Response();
		object o;
		var reg = db.pending.TryGetValue(req.verifyId ?? string.Empty, out o) ? o as UsersRegister.Request : null;
		if (reg == null || NgWord(reg.name))
		{
			Answer(callback, res, reg == null ? Refused : AsyncRequestError.APP_USER_DUPLICATION_TEXT_ERROR);
			return;
		}
		// The pending registration is removed only on success, so a name refused for NG words
		// leaves its entry in place.
		db.pending.Remove(req.verifyId);
		U.name = reg.name;
		U.locale = reg.language;
		// A new passphrase is made at each verify. It is what LoginUser and the transfer calls
		// later compare against.
		U.passphrase = Guid.NewGuid().ToString("N");
		res.status = UsersVerify.Response.Status.Success;
		res.userId = U.userId;
		res.passphrase = U.passphrase;
		res.raw = new R.UsersVerify { user_id = res.userId, passphrase = res.passphrase };
		Answer(callback, res, Ok);
	}

	// api/top/login の残り (BsConnectionDummyService.cs)
	AsyncRequestError LoginUser(Login.Request req, Login.Response res)
	{
		// A null passphrase means no registration was ever verified, so every login is refused
		// until one is.
		if (U.passphrase == null || req.user_id != U.userId || req.passphrase != U.passphrase)
		{
			return AsyncRequestError.GarrirexIdLoginUserNotFound;
		}
		res.language = U.locale;
		res.tutorial_phase = U.tutorialPhase;
		// The login day is written before Sync so it is saved together with the rest of the reply.
		U.lastLoginDateUtc = Today();
		Sync(req.reference);
		return Ok;
	}

	// api/users/input_invitation_code
	void IBsConnectionService.UsersInputInvitationCode(UsersInputInvitationCode.Request req, AsyncCallback<UsersInputInvitationCode.Response> callback)
	{
		var res = new UsersInputInvitationCode.Response();
		// A code that is not in the master list and a code that was already used both get the same
		// refusal.
		var code = Array.Find(db.masterInvitationCodes, c => c.code == req.invitationCode);
		if (code == null || !UseCode("invitation:" + code.code, code))
		{
			Answer(callback, res, Refused);
			return;
		}
		res.raw = new { status = 0, presents = code.objects };
		Answer(callback, res, Ok);
	}

	// api/top/input_serial_code
	void IBsConnectionService.TopInputSerialCode(TopInputSerialCode.Request req, AsyncCallback<TopInputSerialCode.Response> callback)
	{
		var res = new TopInputSerialCode.Response();
		var code = Array.Find(db.masterSerialCodes, c => c.campaign_id == req.campaignId && c.code == req.serialCode);
		// The end date is compared ordinally with Db.Now(), which holds only while both strings
		// share one fixed-width format. An expired code is refused before UseCode, so it is not
		// marked as used.
		if (code != null && string.CompareOrdinal(Db.Now(), code.end_date) > 0)
		{
			Answer(callback, res, AsyncRequestError.REQ_ERR_SERVER_ERR_SERIAL_CODE_TERM_OUT);
			return;
		}
		// The used-code key holds the campaign id and not the code, so only one code per campaign
		// can ever be used.
		if (code == null || !UseCode("serial:" + code.campaign_id, code))
		{
			Answer(callback, res, AsyncRequestError.REQ_ERR_SERVER_ERR_SERIAL_CODE_ERROR);
			return;
		}
		res.raw = new { status = 0, presents = code.objects };
		Answer(callback, res, Ok);
	}

	// コードは1回だけ使える。報酬はプレゼントボックスへ
	bool UseCode(string key, Db.CodeRecord code)
	{
		if (U.usedCodes.Contains(key))
		{
			return false;
		}
		// The key is recorded before the rewards go out. Rewards always go to the present box,
		// even for items that could be given directly.
		U.usedCodes.Add(key);
		foreach (var o in code.objects)
		{
			db.AddPresent(o.object_type, o.object_id, o.num, o.name_id, o.icon_path);
		}
		return true;
	}

	// api/avatars/select_avatar
	void IBsConnectionService.AvatarsSelectAvatar(AvatarsSelectAvatar.Request req, AsyncCallback<AvatarsSelectAvatar.Response> callback)
	{
		var known = Array.Exists(db.masterAvatars, a => a.avatar_id == req.avatarId);
		if (known)
		{
			U.avatarId = req.avatarId;
		}
		Answer(callback, new AvatarsSelectAvatar.Response(), known ? Ok : Refused);
	}

	// api/push_notification/register
	void IBsConnectionService.PushNotificationRegister(PushNotificationRegister.Request req, AsyncCallback<PushNotificationRegister.Response> callback)
	{
		// Only one device token is kept, and a new registration replaces it.
		U.deviceToken = req.deviceToken;
		Answer(callback, new PushNotificationRegister.Response(), Ok);
	}

	// api/push_notification/unregister
	void IBsConnectionService.PushNotificationUnregister(PushNotificationUnregister.Request req, AsyncCallback<PushNotificationUnregister.Response> callback)
	{
		U.deviceToken = null;
		Answer(callback, new PushNotificationUnregister.Response(), Ok);
	}

	// Webビューからの API (お気に入りの設定のみ)
	void IBsConnectionService.ViewApiCall(ViewApiCall.Request req, AsyncCallback<ViewApiCall.Response> callback)
	{
		var res = new ViewApiCall.Response();
		// Example: "user_cars/set_favorite_car?have_id=12&is_favorite=true" gives path
		// "user_cars/set_favorite_car" and the query pairs have_id=12 and is_favorite=true.
		var url = (req.urlQuery ?? string.Empty).Split('?');
		var query = new Dictionary<string, string>();
		foreach (var kv in url.Length > 1 ? url[1].Split('&') : new string[0])
		{
			var pair = kv.Split('=');
			query[pair[0]] = pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : string.Empty;
		}
		int haveId;
		string value;
		// A missing or non-numeric have_id leaves haveId at 0.
		int.TryParse(query.TryGetValue("have_id", out value) ? value : null, out haveId);
		// Only the exact text "true" sets the favorite. Any other value clears it.
		var favorite = query.TryGetValue("is_favorite", out value) && value == "true";
		var car = url[0] == "user_cars/set_favorite_car" ? FindCar(haveId) : null;
		// Parts are searched across loose and mounted parts, so a favorite can be set on a part
		// that sits on a car.
		var parts = url[0] == "user_parts/set_favorite_parts" ? AllParts().Find(p => p.possession.have_id == haveId) : null;
		if (car == null && parts == null)
		{
			Answer(callback, res, AsyncRequestError.HttpProtocolNotFound);
			return;
		}
		if (car != null)
		{
			car.possession.favorite_flag = favorite;
			// A car change is published to the client, while a parts change is only stored in db.
			Publish(null, car);
		}
		else
		{
			parts.possession.favorite_flag = favorite;
		}
		res.responseJson = JsonHelper.Serialize(new { have_id = haveId, is_favorite = favorite });
		Answer(callback, res, Ok);
	}

	#endregion

	#region アイテム

	R.UserItemsGetGasolinesInfo GasolinesInfo()
	{
		return new R.UserItemsGetGasolinesInfo {
			gasoline = U.gasoline,
			gasoline_max = U.gasolineMax,
			item_gasoline_num = db.Count(Db.ItemType.Gasoline),
			item_gasoline_half_num = db.Count(Db.ItemType.GasolineHalf),
			can_post_twitter = SnsPosted(UserItemsSnsContribution.Request.Type.Twitter) ? 0 : 1,
			can_post_facebook = SnsPosted(UserItemsSnsContribution.Request.Type.Facebook) ? 0 : 1,
		};
	}

	bool SnsPosted(UserItemsSnsContribution.Request.Type type)
	{
		string date;
		return U.snsDates.TryGetValue(type.ToString(), out date) && date == Today();
	}

	// api/user_items/get_gasolines_info
	void IBsConnectionService.UserItemsGetGasolinesInfo(UserItemsGetGasolinesInfo.Request req, AsyncCallback<UserItemsGetGasolinesInfo.Response> callback)
	{
		Sync(req.reference);
		Answer(callback, new UserItemsGetGasolinesInfo.Response { raw = GasolinesInfo() }, Ok);
	}

	// api/user_items/sns_contribution (1日1回、報酬あり)
	void IBsConnectionService.UserItemsSnsContribution(UserItemsSnsContribution.Request req, AsyncCallback<UserItemsSnsContribution.Response> callback)
	{
		var res = new UserItemsSnsContribution.Response();
		if (SnsPosted(req.type))
		{
			Answer(callback, res, Refused);
			return;
		}
		// The day is marked before the rewards are given, so a second post on the same day is
		// refused.
		U.snsDates[req.type.ToString()] = Today();
		foreach (var o in S.sns_rewards)
		{
			GiveOrPresent(o, req.reference);
		}
		res.raw = GasolinesInfo();
		Answer(callback, res, Ok);
	}

	// api/user_items/get_parts_activate_ticket_num
	void IBsConnectionService.UserItemsGetPartsActivateTicketNum(UserItemsGetPartsActivateTicketNum.Request req, AsyncCallback<UserItemsGetPartsActivateTicketNum.Response> callback)
	{
		var res = new UserItemsGetPartsActivateTicketNum.Response();
		res.raw = new R.UserPartsGetPartsActivateTicketNum { ticket_num = db.Count(Db.ItemType.PartsActivateTicket), can_view_video_ads = VideoAdsLeft() ? 1 : 0, can_view_video_ads_date = U.videoAdsDate };
		Answer(callback, res, Ok);
	}

	// api/user_parts/use_parts_activate_ticket: 自分の車のパーツのアクティベートをチケット1枚で終わらせる
	void IBsConnectionService.UserItemsPartsActivateTicket(UserPartsUsePartsActivateTicket.Request req, AsyncCallback<UserPartsUsePartsActivateTicket.Response> callback)
	{
		var res = new UserPartsUsePartsActivateTicket.Response();
		if (db.Count(Db.ItemType.PartsActivateTicket) == 0)
		{
			Answer(callback, res, NotEnough);
			return;
		}
		// Ignore means there was nothing left to activate. The ticket is kept, and the reply still
		// carries Ok.
		res.status = Activate(U.myCar) ? UserPartsUsePartsActivateTicket.Response.Status.Success : UserPartsUsePartsActivateTicket.Response.Status.Ignore;
		if (res.status == UserPartsUsePartsActivateTicket.Response.Status.Success)
		{
			db.Take(Db.ItemType.PartsActivateTicket, 1);
		}
		res.raw = new R.UserPartsUsePartsActivateTicket { status = (int)res.status, mycar = Publish(req.reference, U.myCar)[0] };
		Answer(callback, res, Ok);
	}

	// api/video_ads/apply_parts_activate: 動画広告を見たら自分の車のパーツのアクティベートを終わらせる (1日の回数まで)
	void IBsConnectionService.VideoAdsApplyPartsActivate(VideoAdsApplyPartsActivate.Request req, AsyncCallback<VideoAdsApplyPartsActivate.Response> callback)
	{
		var res = new VideoAdsApplyPartsActivate.Response();
		// VideoAdsLeft is checked first, so Activate, which changes the parts, runs only while
		// views remain for today.
		res.status = VideoAdsLeft() && Activate(U.myCar) ? VideoAdsApplyPartsActivate.Response.Status.Success : VideoAdsApplyPartsActivate.Response.Status.Ignore;
		if (res.status == VideoAdsApplyPartsActivate.Response.Status.Success)
		{
			// The first view on a new day starts the count again at 1.
			U.videoAdsCount = (U.videoAdsDate == Today() ? U.videoAdsCount : 0) + 1;
			U.videoAdsDate = Today();
			Publish(null, U.myCar);
		}
		res.raw = new R.VideoAdsApplyPartsActivate { status = (int)res.status };
		Answer(callback, res, Ok);
	}

	#endregion

	#region チュートリアル (フェーズ: アバター 10, 車 20, レース 30, ガシャ 40, 終了 1000, ルーキー報酬 1001)

	// api/tutorial/get_init_avatar
	void IBsConnectionService.TutorialGetInitAvatar(TutorialGetInitAvatar.Request req, AsyncCallback<TutorialGetInitAvatar.Response> callback)
	{
		Sync(req.reference);
		Answer(callback, new TutorialGetInitAvatar.Response { raw = new R.TutorialGetInitAvatar { tutorial_phase = U.tutorialPhase, avatars = db.masterAvatars } }, Ok);
	}

	// api/tutorial/select_init_avatar
	void IBsConnectionService.TutorialSelectInitAvatar(TutorialSelectInitAvatar.Request req, AsyncCallback<TutorialSelectInitAvatar.Response> callback)
	{
		var res = new TutorialSelectInitAvatar.Response();
		if (!Array.Exists(db.masterAvatars, a => a.avatar_id == req.avatarId))
		{
			Answer(callback, res, Refused);
			return;
		}
		U.avatarId = req.avatarId;
		res.raw = new R.TutorialSelectInitAvatar { tutorial_phase = TutorialPhase(10) };
		Sync(req.reference);
		Answer(callback, res, Ok);
	}

	// api/tutorial/get_init_car
	void IBsConnectionService.TutorialGetInitCar(TutorialGetInitCar.Request req, AsyncCallback<TutorialGetInitCar.Response> callback)
	{
		var cars = Catalog(S.init_car_ids).Select(c => c.common).ToArray();
		Answer(callback, new TutorialGetInitCar.Response { raw = new R.TutorialGetInitCar { tutorial_phase = U.tutorialPhase, cars = cars } }, Ok);
	}

	// api/tutorial/select_init_car: 選んだ車をもらい、自分の車にする
	void IBsConnectionService.TutorialSelectInitCar(TutorialSelectInitCar.Request req, AsyncCallback<TutorialSelectInitCar.Response> callback)
	{
		var res = new TutorialSelectInitCar.Response();
		// A phase of 20 or more means the first car was already chosen, so this grant can happen
		// only once.
		if (!S.init_car_ids.Contains(req.carId) || U.tutorialPhase >= 20)
		{
			Answer(callback, res, Refused);
			return;
		}
		U.myCar = GetCarJsonSchema(req.carId, true);
		U.cars.Add(U.myCar);
		res.raw = new R.TutorialSelectInitCar { tutorial_phase = TutorialPhase(20) };
		Publish(req.reference, U.myCar);
		Answer(callback, res, Ok);
	}

	// api/tutorial/race_end
	void IBsConnectionService.TutorialRaceEnd(TutorialRaceEnd.Request req, AsyncCallback<TutorialRaceEnd.Response> callback)
	{
		var res = new TutorialRaceEnd.Response { raw = new R.TutorialRaceEnd { tutorial_phase = TutorialPhase(30) } };
		Sync(req.reference);
		Answer(callback, res, Ok);
	}

	// api/tutorial/take_gasha: チュートリアルのガシャを無料で1回
	void IBsConnectionService.TutorialTakeGasha(TutorialTakeGasha.Request req, AsyncCallback<TutorialTakeGasha.Response> callback)
	{
		var res = new TutorialTakeGasha.Response();
		// The saved gasha result blocks any second free draw. The same result is what
		// TutorialGetGashaObtainInfo returns later.
		if (U.tutorialGasha != null)
		{
			Answer(callback, res, Refused);
			return;
		}
		U.tutorialGasha = Draw(Gasha(S.tutorial_gasha_id), 1, req.reference);
		res.raw = new R.TutorialTakeGasha { tutorial_phase = TutorialPhase(40) };
		Sync(req.reference);
		Answer(callback, res, Ok);
	}

	// api/tutorial/get_gasha_obtain_info
	void IBsConnectionService.TutorialGetGashaObtainInfo(TutorialGetGashaObtainInfo.Request req, AsyncCallback<TutorialGetGashaObtainInfo.Response> callback)
	{
		Answer(callback, new TutorialGetGashaObtainInfo.Response { raw = U.tutorialGasha }, U.tutorialGasha != null ? Ok : Refused);
	}

	// api/tutorial/tutorial_end
	void IBsConnectionService.TutorialTutorialEnd(TutorialTutorialEnd.Request req, AsyncCallback<TutorialTutorialEnd.Response> callback)
	{
		var res = new TutorialTutorialEnd.Response { raw = new R.TutorialTutorialEnd { tutorial_phase = TutorialPhase(1000) } };
		Sync(req.reference);
		Answer(callback, res, Ok);
	}

	// api/tutorial/rookie_end: ルーキー報酬をプレゼントボックスへ (1回だけ)
	void IBsConnectionService.TutorialRookieEnd(TutorialRookieEnd.Request req, AsyncCallback<TutorialRookieEnd.Response> callback)
	{
		var res = new TutorialRookieEnd.Response();
		// Only phase 1000 is accepted, and the call moves the phase to 1001, so the rookie rewards
		// are given only once.
		if (U.tutorialPhase != 1000)
		{
			Answer(callback, res, Refused);
			return;
		}
		foreach (var o in S.rookie_rewards)
		{
			db.AddPresent(o.object_type, o.object_id, o.num, o.name_id, o.icon_path);
		}
		res.raw = new R.TutorialRookieEnd { tutorial_phase = TutorialPhase(1001) };
		Sync(req.reference);
		Answer(callback, res, Ok);
	}

	#endregion

	#region 文字列の登録と確認 (プロフィール、フレンドチャット、チーム)

	string RegisterText(string kind, string text)
	{
		var id = "t" + db.NewId();
		// The kind is stored with the text, so a verify call must present the same kind to accept
		// it.
		db.pending[id] = new[] { kind, text };
		return id;
	}

	// 0 成功, 2 エラー(不明なID), 3 NGワード, 4 長すぎる (各 Verify.Response.Status の順)
	int VerifyText(string kind, string id, out string text)
	{
		object o;
		var t = db.pending.TryGetValue(id ?? string.Empty, out o) ? o as string[] : null;
		text = t != null ? t[1] : null;
		// A kind mismatch counts as an unknown id. For chat the kind includes the target user, so
		// verifying toward another user fails.
		if (t == null || t[0] != kind)
		{
			return 2;
		}
		// Once the kind matches, the entry is consumed even when the text is then rejected, and a
		// retry needs a new register call.
		db.pending.Remove(id);
		return NgWord(text) ? 3 : text.Length > S.max_text_length ? 4 : 0;
	}

	bool NgWord(string text)
	{
		// Matching is by plain substring, so a text is rejected when any listed word appears
		// anywhere in it.
		return S.ng_words.Any(w => text.Contains(w));
	}

	void IBsConnectionService.ProfileGreetingCommentRegister(ProfileGreetingCommentRegister.Request req, AsyncCallback<ProfileGreetingCommentRegister.Response> callback)
	{
		Answer(callback, new ProfileGreetingCommentRegister.Response { tempMessageId = RegisterText("greeting", req.comment) }, Ok);
	}

	void IBsConnectionService.ProfileGreetingCommentVerify(ProfileGreetingCommentVerify.Request req, AsyncCallback<ProfileGreetingCommentVerify.Response> callback)
	{
		var res = new ProfileGreetingCommentVerify.Response();
		res.status = (ProfileGreetingCommentVerify.Response.Status)VerifyText("greeting", req.tempMessageId, out res.comment);
		if (res.status == ProfileGreetingCommentVerify.Response.Status.Success)
		{
			U.greetingComment = res.comment;
		}
		Answer(callback, res, Ok);
	}

	void IBsConnectionService.FriendChatRegister(FriendChatRegister.Request req, AsyncCallback<FriendChatRegister.Response> callback)
	{
		// The register call hands back the target user id, which must be sent again with the
		// verify call because it is part of the kind.
		Answer(callback, new FriendChatRegister.Response { targetUserId = req.targetUserId, tempMessageId = RegisterText("chat:" + req.targetUserId, req.comment) }, Ok);
	}

	void IBsConnectionService.FriendChatVerify(FriendChatVerify.Request req, AsyncCallback<FriendChatVerify.Response> callback)
	{
		var res = new FriendChatVerify.Response();
		res.status = (FriendChatVerify.Response.Status)VerifyText("chat:" + req.targetUserId, req.tempMessageId, out res.comment);
		if (res.status == FriendChatVerify.Response.Status.Success)
		{
			// Accepted chats are stored as "target:comment" strings.
			U.chats.Add(req.targetUserId + ":" + res.comment);
		}
		Answer(callback, res, Ok);
	}

	void IBsConnectionService.TeamRegister(TeamRegister.Request req, AsyncCallback<TeamRegister.Response> callback)
	{
		Answer(callback, new TeamRegister.Response { tempMessageId = RegisterText("team", req.text), themeIds = req.themeIds }, Ok);
	}

	void IBsConnectionService.TeamVerify(TeamVerify.Request req, AsyncCallback<TeamVerify.Response> callback)
	{
		var res = new TeamVerify.Response();
		string text;
		res.status = (TeamVerify.Response.Status)VerifyText("team", req.tempMessageId, out text);
		if (res.status == TeamVerify.Response.Status.Success)
		{
			U.teamText = text;
			// The theme ids come from the verify request, not from the earlier register call.
			U.teamThemeIds = req.themeIds;
		}
		res.raw = new R.TeamVerify { status = (int)res.status };
		Answer(callback, res, Ok);
	}

	// api/<apiNameRegister> (チームチャット、チーム紹介文、お知らせ)
	void IBsConnectionService.TeamStringRegister(TeamStringRegister.Request req, AsyncCallback<TeamStringRegister.Response> callback)
	{
		// The pending kind is the request's verify API name, so only a verify call naming the same
		// API accepts the text.
		Answer(callback, new TeamStringRegister.Response { tempMessageId = RegisterText(req.apiNameVerify, req.comment), apiNameVerify = req.apiNameVerify }, Ok);
	}

	void IBsConnectionService.TeamStringVerify(TeamStringVerify.Request req, AsyncCallback<TeamStringVerify.Response> callback)
	{
		var res = new TeamStringVerify.Response();
		string text;
		res.status = (TeamStringVerify.Response.Status)VerifyText(req.apiNameVerify, req.tempMessageId, out text);
		if (res.status == TeamStringVerify.Response.Status.Success)
		{
			// Each API name keeps only its latest accepted text.
			U.teamStrings[req.apiNameVerify] = text;
		}
		res.raw = new R.TeamStringVerify { status = (int)res.status, date = Db.Now() };
		Answer(callback, res, Ok);
	}

	#endregion

	#region 引継ぎ

	string NewKantanNumber()
	{
		const string chars = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
		// The number is 16 characters, each picked at random from the 62 letters and digits.
		var number = new char[16];
		for (int i = 0; i < number.Length; i++)
		{
			number[i] = chars[UnityEngine.Random.Range(0, chars.Length)];
		}
		return new string(number);
	}

	string NewRequest(string kind)
	{
		var id = "r" + db.NewId();
		db.pending[id] = kind;
		return id;
	}

	Dictionary<string, object> SucceedInfo(object info)
	{
		// The info object is turned into a plain dictionary through Db.Copy and placed under the
		// "succeed_info" key.
		return new Dictionary<string, object> { { "succeed_info", Db.Copy<Dictionary<string, object>>(info) } };
	}

	// api/transfer/get_info: 引継ぎID (お手軽引継ぎID) を発行する
	void IBsConnectionService.TransferGetInfo(TransferGetInfo.Request req, AsyncCallback<TransferGetInfo.Response> callback)
	{
		var res = new TransferGetInfo.Response();
		if (U.passphrase == null)
		{
			Answer(callback, res, Refused);
			return;
		}
		// An existing transfer number is reused unless the client asks for a new one.
		if (req.isNew || U.kantanNumber == null)
		{
			U.kantanNumber = NewKantanNumber();
		}
		res.requestId = NewRequest("get_info");
		Answer(callback, res, Ok);
	}

	// api/transfer/wait_get_info
	void IBsConnectionService.TransferWaitGetInfo(TransferWaitGetInfo.Request req, AsyncCallback<TransferWaitGetInfo.Response> callback)
	{
		var res = new TransferWaitGetInfo.Response();
		if (!Pending(req.requestId, "get_info"))
		{
			Answer(callback, res, Refused);
			return;
		}
		res.result = TransferWaitGetInfo.Response.Result.Success;
		// The info is also kept in the transferGetInfo field.
		res.succeedInfo = transferGetInfo = new TransferWaitGetInfo.Response.SucceedInfo { player_id = U.playerId, name = U.name, kantan_number = U.kantanNumber, can_new = true };
		res.raw = SucceedInfo(res.succeedInfo);
		Answer(callback, res, Ok);
	}

	// api/transfer/verify: プレイヤーIDと引継ぎIDを確かめる
	void IBsConnectionService.TransferVerify(TransferVerify.Request req, AsyncCallback<TransferVerify.Response> callback)
	{
		var res = new TransferVerify.Response { playerId = req.playerId };
		// A null number means none was issued, or the last one was used up by TransferWaitVerify.
		if (U.kantanNumber == null || req.playerId != U.playerId || req.kantanNumber != U.kantanNumber)
		{
			Answer(callback, res, AsyncRequestError.TransferInputError);
			return;
		}
		res.requestId = NewRequest("verify");
		Answer(callback, res, Ok);
	}

	// api/transfer/wait_verify: ユーザーIDとパスフレーズを渡す。引継ぎIDは使い切り
	void IBsConnectionService.TransferWaitVerify(TransferWaitVerify.Request req, AsyncCallback<TransferWaitVerify.Response> callback)
	{
		var res = new TransferWaitVerify.Response();
		if (!Pending(req.requestId, "verify") || req.playerId != U.playerId)
		{
			Answer(callback, res, Refused);
			return;
		}
		// The number is cleared, so it works for one transfer only. A fresh TransferGetInfo is
		// needed before the next transfer.
		U.kantanNumber = null;
		res.result = TransferWaitVerify.Response.Result.Success;
		res.userId = U.userId;
		res.passphrase = U.passphrase;
		Answer(callback, res, Ok);
	}

	// api/transfer/transfer
	void IBsConnectionService.TransferTransfer(TransferTransfer.Request req, AsyncCallback<TransferTransfer.Response> callback)
	{
		var res = new TransferTransfer.Response { userId = req.userId };
		// The same user id and passphrase check as LoginUser, and it fails with the same error.
		if (U.passphrase == null || req.userId != U.userId || req.passphrase != U.passphrase)
		{
			Answer(callback, res, AsyncRequestError.GarrirexIdLoginUserNotFound);
			return;
		}
		res.requestId = NewRequest("transfer");
		Answer(callback, res, Ok);
	}

	// api/transfer/wait_transfer
	void IBsConnectionService.TransferWaitTransfer(TransferWaitTransfer.Request req, AsyncCallback<TransferWaitTransfer.Response> callback)
	{
		var res = new TransferWaitTransfer.Response { userId = req.userId, requestId = req.requestId };
		if (!Pending(req.requestId, "transfer"))
		{
			Answer(callback, res, Refused);
			return;
		}
		res.result = TransferWaitTransfer.Response.Result.Success;
		// The reply repeats the player id and name from db. The birthday is sent as it is stored.
		res.birthday = U.birthday;
		res.raw = SucceedInfo(new { player_id = U.playerId, name = U.name });
		Answer(callback, res, Ok);
	}

	#endregion
}
