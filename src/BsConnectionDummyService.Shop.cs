/*
 * Handles the spending and receiving paths of the dummy server: coin and gold gashas, item packs
 * bought with gold, gold bought through a store receipt, and the present box. Coin or gold
 * purchases must send the stored payment number, and that number is incremented after each
 * success, so a repeated request is refused. Buying gold takes several calls in order.
 * get_golds_info stores the birthday that decides the monthly cap. before_buy_gold checks the cap.
 * buy_gold files a pending entry. verify_buy_gold credits gold once per transaction id.
 * after_verify_buy_gold checks the request registered at credit time. Received presents move from
 * the box to the history list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JalvoDex.Protocol;
using R = JalvoDex.JsonSchema.Response;
using Db = BsConnectionDummyServiceDatabase;

// ダミーサーバーのガシャ・ショップ・プレゼントボックス
public partial class BsConnectionDummyService
{
	#region ガシャ

	Db.GashaRecord Gasha(int id)
	{
		// Returns null when no gasha has the id, and callers answer GashaClosed.
		return Array.Find(db.masterGashas, g => g.id == id);
	}

	// rate の重みで num 回引き、もらう (持てない車はプレゼントボックスへ)
	List<object> Draw(Db.GashaRecord gasha, int num, PlayerDataScript p)
	{
		var results = new List<object>();
		for (int i = 0; i < num; i++)
		{
			// Weighted pick: r is uniform in [0, total), and First subtracts each rate until r
			// drops below zero. Example: rates 5, 3, 2 and r = 6 give 6-5 = 1, then 1-3 = -2, so
			// the second object is picked.
			var r = UnityEngine.Random.Range(0, gasha.objects.Sum(o => o.rate));
			var got = gasha.objects.First(o => (r -= o.rate) < 0);
			// Ownership is checked before GiveOrPresent so that the draw itself does not count.
			// Only object_type 1 can be new.
			var isNew = got.object_type == 1 && !U.cars.Concat(U.carBox).Any(c => c.common.id == got.object_id);
			GiveOrPresent(got, p);
			results.Add(new { got.object_type, got.object_id, got.num, got.name_id, got.icon_path, is_new = isNew });
		}
		return results;
	}

	// コインガシャ (gold = false) とゴールドガシャ (type 3)。payment_no は二重の支払いを防ぐ
	AsyncRequestError TakeGasha(int gashaId, int paymentNo, int num, bool free, bool gold, PlayerDataScript p, out object raw)
	{
		raw = null;
		var gasha = Gasha(gashaId);
		// Type 3 marks a gold gasha; calling it through the coin endpoint, or the reverse, answers
		// GashaClosed.
		if (gasha == null || (gasha.type == 3) != gold)
		{
			return GashaClosed;
		}
		// Allows 1 to 10 draws. A free draw is only accepted for a gasha with price 0 and a single
		// draw.
		if (paymentNo != U.paymentNo || num < 1 || num > 10 || (free && (gasha.price > 0 || num != 1)))
		{
			return Refused;
		}
		// Example: price 300 with 10 draws costs 3000, which is checked against gold or coin
		// depending on the gasha.
		var cost = gasha.price * num;
		if (cost > (gold ? U.gold : U.coin))
		{
			return AsyncRequestError.EXTERNAL_PAYMENT_EXECUTE_FAILED;	// HCAgentScript が見る支払いの失敗
		}
		// Only the currency of this gasha is reduced; the other one is reduced by 0.
		U.gold -= gold ? cost : 0;
		U.coin -= gold ? 0 : cost;
		// Raising the payment number after paying makes a resent identical request fail the check
		// above.
		U.paymentNo++;
		var results = Draw(gasha, num, p);
		raw = new { coin = U.coin, gold = U.gold, results };
		Sync(p);
		return Ok;
	}

	// api/gashas/get_gashas_info
	void IBsConnectionService.GashasGetGashasInfo(GashasGetGashasInfo.Request req, AsyncCallback<GashasGetGashasInfo.Response> callback)
	{
		var raw = new { coin = U.coin, gold = U.gold, gashas = db.masterGashas.Select(g => new { gasha_id = g.id, g.type, g.name_id, g.price }) };
		Answer(callback, new GashasGetGashasInfo.Response { raw = raw }, Ok);
	}

	// api/gashas/get_gasha_info
	void IBsConnectionService.GashasGetGashaInfo(GashasGetGashaInfo.Request req, AsyncCallback<GashasGetGashaInfo.Response> callback)
	{
		var res = new GashasGetGashaInfo.Response();
		var gasha = Gasha(req.gashaId);
		if (gasha == null)
		{
			Answer(callback, res, GashaClosed);
			return;
		}
		res.gashaId = gasha.id;
		res.gashaType = gasha.type;
		res.paymentNo = U.paymentNo;
		// A gasha counts as free exactly when its price is 0.
		res.freeFlag = gasha.price == 0;
		res.raw = Db.Copy<Dictionary<string, object>>(new { gasha_id = gasha.id, gasha.type, gasha.name_id, gasha.price, free_flag = res.freeFlag, coin = U.coin, gold = U.gold });
		Answer(callback, res, Ok);
	}

	// api/gashas/take_gasha
	void IBsConnectionService.GashasTakeGasha(GashasTakeGasha.Request req, AsyncCallback<GashasTakeGasha.Response> callback)
	{
		var res = new GashasTakeGasha.Response();
		Answer(callback, res, TakeGasha(req.gashaId, req.paymentNo, req.takeNum, req.freeFlag, false, req.reference, out res.raw));
	}

	// api/gashas/take_gold_gasha2
	void IBsConnectionService.GashasTakeGoldGasha2(GashasTakeGoldGasha2.Request req, AsyncCallback<GashasTakeGoldGasha2.Response> callback)
	{
		var res = new GashasTakeGoldGasha2.Response();
		Answer(callback, res, TakeGasha(req.gashaId, req.paymentNo, req.takeNum, false, true, req.reference, out res.raw));
	}

	// api/gashas/get_objects_rate_info: 出現率 (%)
	void IBsConnectionService.GashasGetObjectsRateInfo(GashasGetObjectsRateInfo.Request req, AsyncCallback<GashasGetObjectsRateInfo.Response> callback)
	{
		var res = new GashasGetObjectsRateInfo.Response();
		var gasha = Gasha(req.gashaId);
		if (gasha == null)
		{
			Answer(callback, res, GashaClosed);
			return;
		}
		var total = gasha.objects.Sum(o => o.rate);
		// Each rate becomes a percentage of the total in float. Example: rates 5, 3, 2 give 50, 30
		// and 20.
		res.raw = new { gasha_id = gasha.id, objects = gasha.objects.Select(o => new { o.object_type, o.object_id, o.num, o.name_id, o.icon_path, rate = o.rate * 100f / total }) };
		Answer(callback, res, Ok);
	}

	#endregion

	#region ショップ

	// api/shops/get_items_info
	void IBsConnectionService.ShopsItemsInfo(ShopsItemsInfo.Request req, AsyncCallback<ShopsItemsInfo.Response> callback)
	{
		Answer(callback, new ShopsItemsInfo.Response { payment_no = U.paymentNo, raw = new { gold = U.gold, items = db.masterShopItems } }, Ok);
	}

	// api/shops/buy_item2: ゴールドを払ってアイテムパックをもらう
	void IBsConnectionService.ShopsItemBuy2(ShopsBuyItem2.Request req, AsyncCallback<ShopsBuyItem2.Response> callback)
	{
		var item = Array.Find(db.masterShopItems, i => i.id == req.shopItemPackId);
		// An unknown pack or a wrong payment number gives Refused before gold is checked. Too
		// little gold gives NotEnough, and nothing changes unless the result is Ok.
		var err = item == null || req.paymentNo != U.paymentNo ? Refused : item.gold > U.gold ? NotEnough : Ok;
		if (err == Ok)
		{
			U.gold -= item.gold;
			U.paymentNo++;
			foreach (var o in item.objects)
			{
				GiveOrPresent(o, null);
			}
			Sync(null);
		}
		Answer(callback, new ShopsBuyItem2.Response(), err);
	}

	// 生年月日 (YYYY-MM-DD) による月の課金上限 (円)。0 は上限なし。生年月日が不明なら一番低い上限
	int GoldMonthlyLimit()
	{
		DateTime birthday;
		var age = 0;
		if (DateTime.TryParseExact(U.birthday, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out birthday))
		{
			// The year difference drops by one when this year's birthday has not come yet.
			// Example: a difference of 16 with the birthday still ahead gives age 15.
			age = DateTime.UtcNow.Year - birthday.Year - (DateTime.UtcNow.Date < birthday.AddYears(DateTime.UtcNow.Year - birthday.Year) ? 1 : 0);
		}
		// Takes the first entry, in list order, whose age is above the player's. An unparsable
		// birthday leaves age 0, and no match returns 0, meaning no cap.
		var limit = S.gold_monthly_limits.FirstOrDefault(l => age < l.age);
		return limit != null ? limit.limit : 0;
	}

	int MonthlyPayment()
	{
		// The first seven characters of Today() are the month key. A new month resets the running
		// total to 0 before it is read.
		var month = Today().Substring(0, 7);
		if (U.paymentMonth != month)
		{
			U.paymentMonth = month;
			U.monthlyPayment = 0;
		}
		return U.monthlyPayment;
	}

	R.ShopsGetGoldsInfo.Gold Gold(string productId)
	{
		var gold = Array.Find(db.masterGolds, g => g.product_id == productId);
		if (gold != null)
		{
			gold = Db.Copy<R.ShopsGetGoldsInfo.Gold>(gold);
			// can_buy is true with no cap, or when the month's total plus this price stays within
			// the cap. Example: cap 5000, paid 4000, price 1200 gives 5200, so it cannot be
			// bought.
			gold.can_buy = GoldMonthlyLimit() == 0 || MonthlyPayment() + gold.jpy <= GoldMonthlyLimit();
		}
		return gold;
	}

	// api/shops/get_golds_info
	void IBsConnectionService.ShopsGetGoldsInfo(ShopsGetGoldsInfo.Request req, AsyncCallback<ShopsGetGoldsInfo.Response> callback)
	{
		// The birthday stored here is what GoldMonthlyLimit reads in all later gold calls.
		U.birthday = req.birthday;
		var golds = db.masterGolds.Select(g => Gold(g.product_id)).ToArray();
		// Every id comes from the master list itself, so Gold returns a record for each.
		var res = new ShopsGetGoldsInfo.Response { productId = golds.Select(g => g.product_id).ToArray() };
		res.raw = new R.ShopsGetGoldsInfo { golds = golds, monthly_limit = GoldMonthlyLimit(), payment = MonthlyPayment() };
		Answer(callback, res, Ok);
	}

	// api/shops/before_buy_gold: 買えるなら payload を発行する
	void IBsConnectionService.ShopsBeforeBuyGold(ShopsBeforeBuyGold.Request req, AsyncCallback<ShopsBeforeBuyGold.Response> callback)
	{
		var res = new ShopsBeforeBuyGold.Response { productId = req.productId };
		var gold = Gold(req.productId);
		if (gold == null || !gold.can_buy)
		{
			Answer(callback, res, Refused);
			return;
		}
		res.payload = NewRequest("payload");
		Answer(callback, res, Ok);
	}

	// api/shops/buy_gold: ストアの購入 (レシート) を受け付け、確認IDを発行する
	void IBsConnectionService.ShopsBuyGold(ShopsBuyGold.Request req, AsyncCallback<ShopsBuyGold.Response> callback)
	{
		var res = new ShopsBuyGold.Response { productId = req.productId, currency = req.currency, unitPrice = req.unitPrice };
		// Refused for an unknown product, a missing transaction id or receipt, or a transaction
		// that was already credited.
		if (Gold(req.productId) == null || string.IsNullOrEmpty(req.transactionId) || string.IsNullOrEmpty(req.receipt) || U.transactions.Contains(req.transactionId))
		{
			Answer(callback, res, Refused);
			return;
		}
		res.verify_id = res.requestId = "g" + db.NewId();
		res.verify_key = Guid.NewGuid().ToString("N");
		// The pending entry holds product id, verify key and transaction id at indexes 0, 1 and 2,
		// which verify_buy_gold reads by position.
		db.pending[res.verify_id] = new[] { req.productId, res.verify_key, req.transactionId };
		res.raw = new R.ShopsBuyGold { verify_id = res.verify_id, verify_key = res.verify_key, request_id = res.requestId };
		Answer(callback, res, Ok);
	}

	// api/shops/verify_buy_gold: 確認できたらゴールドを渡す
	void IBsConnectionService.ShopsVerifyBuyGold(ShopsVerifyBuyGold.Request req, AsyncCallback<ShopsVerifyBuyGold.Response> callback)
	{
		var res = new ShopsVerifyBuyGold.Response();
		object o;
		// A null verify_id is looked up as an empty string, and a value that is not a string array
		// becomes null.
		var buy = db.pending.TryGetValue(req.verify_id ?? string.Empty, out o) ? o as string[] : null;
		if (buy == null || buy[0] != req.product_id || buy[1] != req.verify_key)
		{
			res.result = ShopsVerifyBuyGold.Response.Result.FaildNotCloseTransaction;
			res.errorCode = ShopsVerifyBuyGold.Response.ErrorCode.VerifyError;
		}
		else if (U.transactions.Contains(buy[2]))
		{
			res.result = ShopsVerifyBuyGold.Response.Result.FaildCanCloseTransaction;
			res.errorCode = ShopsVerifyBuyGold.Response.ErrorCode.ReceiptProcessed;
		}
		else
		{
			var gold = Gold(buy[0]);
			U.transactions.Add(buy[2]);
			U.gold += gold.gold;
			// MonthlyPayment() first applies any month reset, then this price is added to the
			// total that decides can_buy.
			U.monthlyPayment = MonthlyPayment() + gold.jpy;
			res.result = ShopsVerifyBuyGold.Response.Result.Success;
			res.buyGold = gold.gold;
			// The id registered under "bought" here is what after_verify_buy_gold checks with
			// Pending.
			res.afterRequestId = NewRequest("bought");
			Sync(req.reference);
		}
		// The answer is always Ok. The outcome travels in result and error_code, with the gold
		// balance after any credit.
		res.raw = new R.ShopsVerifyBuyGold { result = (int)res.result, error_code = (int)res.errorCode, gold = U.gold, buy_gold = res.buyGold, after_request_id = res.afterRequestId };
		Answer(callback, res, Ok);
	}

	// api/shops/after_verify_buy_gold
	void IBsConnectionService.ShopsAfterVerifyBuyGold(ShopsAfterVerifyBuyGold.Request req, AsyncCallback<ShopsAfterVerifyBuyGold.Response> callback)
	{
		var res = new ShopsAfterVerifyBuyGold.Response();
		res.result = Pending(req.requestId, "bought") ? ShopsAfterVerifyBuyGold.Response.Result.Success : ShopsAfterVerifyBuyGold.Response.Result.Faild;
		res.raw = new R.ShopsAfterVerifyBuyGold { result = (int)res.result };
		Answer(callback, res, Ok);
	}

	#endregion

	#region プレゼントボックス

	// UserPresentsCategory 順の object_type (UserPresntsReceivedInfo と同じ)
	static readonly int[][] presentCategories = { null, new[] { 1 }, new[] { 3, 4, 6 }, new[] { 2, 5, 7, 8 } };

	// api/user_presents/get_presents_info
	void IBsConnectionService.UserPresentsGetPresentsInfo(UserPresentsGetPresentsInfo.Request req, AsyncCallback<UserPresentsGetPresentsInfo.Response> callback)
	{
		var types = presentCategories[(int)req.category];
		var presents = U.presents.Where(p => types == null || types.Contains(p.object_type)).ToArray();
		// present_num counts the whole box, not just the filtered presents.
		var raw = new R.UserPresentsGetPresentsInfo { present_num = U.presents.Count, presents = Db.Copy<R.UserPresentsGetPresentsInfo.Present[]>(presents) };
		Answer(callback, new UserPresentsGetPresentsInfo.Response { raw = raw }, Ok);
	}

	// api/user_presents/receive: もらったものは履歴へ。ないもの・持てない車は失敗 (result 1)
	void IBsConnectionService.UserPresentsReceive(UserPresentsReceive.Request req, AsyncCallback<UserPresentsReceive.Response> callback)
	{
		var results = new List<R.UserPresentsReceive.Result>();
		// A null list of present numbers is treated as empty.
		foreach (var no in req.presentNo ?? new int[0])
		{
			var present = U.presents.Find(p => p.present_no == no);
			// A present that is missing or cannot be given stays in the box and is reported with
			// result 1.
			var received = present != null && Give(present.object_type, present.object_id, present.num, req.reference);
			if (received)
			{
				U.presents.Remove(present);
				present.received_date = Db.Now();
				U.received.Add(present);
			}
			results.Add(new R.UserPresentsReceive.Result { present_no = no, result = received ? (int)R.UserPresentsReceive.Result.RESULT.SUCCESS : 1 });
		}
		var raw = new R.UserPresentsReceive { coin = U.coin, results = results.ToArray() };
		Answer(callback, new UserPresentsReceive.Response { raw = raw }, Ok);
	}

	// api/user_presents/get_received_info
	void IBsConnectionService.UserPresentsGetReceivedInfo(UserPresentsGetReceivedInfo.Request req, AsyncCallback<UserPresentsGetReceivedInfo.Response> callback)
	{
		var raw = new R.UserPresentsGetReceivedInfo { receives = Db.Copy<R.UserPresentsGetReceivedInfo.Receive[]>(U.received) };
		Answer(callback, new UserPresentsGetReceivedInfo.Response { raw = raw }, Ok);
	}

	#endregion
}
