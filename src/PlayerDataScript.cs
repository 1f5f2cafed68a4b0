/*
 * Holds the player's client-side state: sort and category enums for the garage, parts, players,
 * teams and presents, the raw player base data from the server, and a dictionary of owned cars
 * keyed by possession.have_id. Server responses refill the dictionary through ReplaceHaveCars, and
 * single entries change through AddUpdateHaveCar and RemoveHaveCar. Readers get lookups, copies or
 * converted CarParameter values. The equipped car is found by taking mycar_have_id from
 * serverRawPlayerBase and looking it up in the same dictionary, so myCar is non-null only when
 * both are filled.
 */
using System;
using System.Collections.Generic;
using ViewJson;

[Serializable]
public class PlayerDataScript {
    #region Garage関連
    /// <summary>
    /// Sort keys for the garage car list; the direction comes separately from SortOrder.
    /// </summary>
    public enum GarageCarSort
    {
        Maker,
        RacingPoint,
        Power,
        StartDash,
        Handling,
        Nitro,
        FuelCost,
        GotDate,
        SlotSize,
        PartsSize,
        AichakuLv,
        Rarity,
        Favorite,
    }
    public enum PartsSort
    {
        CorrectionValue,
        Power,
        Dash,
        Handling,
        Nitro,
        FuelCost,
        GetDate,
        Size,
        Level,
        SetCar,
        Rarity,
        Type,
        Favorite,
		// Build75 部品ごとに種類が違うケースがある（マフラー、ホイールなど）
		Kind,
		// Build75 参戦会議付属パーツの場合にソートキーとして使われる
		PowerupKit,
	}

	public enum PartsPowerUpCategory
	{
		// 全
		All,
        // エンジン
		Engine,
        // ミッション
		Transmission,
        // タイヤ
		Tire,
        // ニトロ
        Nitro,
		// ECU
		Ecu,
		// その他
		Others,
	}

    public enum PlayerSort
    {
        LastLogin,
        ApprovedDate,
        Level,
        RP,
        Investment,
        EntryDate,
    }

    public enum TeamSort
    {
        Level,
        Investment,
        MemberNum,
    }

    public enum UserPresentsCategory
    {
        All,
        Car,
        Parts,
        Item,
    }
    public enum SortOrder
    {
        Descending, //大きい順
        Ascending, //小さい順
    }
    public DateTime lastServerGasolineUpdateTime;           //ガソリンの最終更新時間をサーバから取得する
    public JalvoDex.JsonSchema.Response.GetBase serverRawPlayerBase;
    public string playerId;

    public bool isCarBoxAvailable;           //カーボックスが使用可能かどうか
    public int exchangeItemNum;              //交換する部品数

    /// <summary>
    /// Set only by the response overload of ReplaceHaveCars. Until that runs, carHaveIdArray and
    /// GetHaveCarParameter return null even if cars were added another way.
    /// </summary>
    private bool isCalledGarageCars = false;

    //所有車辞書
    private Dictionary<int, JalvoDex.JsonSchema.Response.Car> haveCarDic = new Dictionary<int, JalvoDex.JsonSchema.Response.Car>();

    public int selectWorldID = -1;           //SMレース対戦のためにSMレースに挑戦時に値が代入される
    public int tutorialPhase = -1;           //（チュートリアルの各フェーズに入るたびに更新する）
    #endregion

    //所有車の台数取得
    public int haveCarCount {
        get {
            return haveCarDic.Count;
        }
    }

    //所有車idで所有車を取得
    public JalvoDex.JsonSchema.Response.Car GetHaveCar(int haveId) {
        // An unknown id gives null rather than an exception.
        if (haveCarDic.ContainsKey(haveId))
            return haveCarDic[haveId];
        return null;
    }

    //所有車の配列を返却
    public JalvoDex.JsonSchema.Response.Car[] GetHaveCarArray() {
        JalvoDex.JsonSchema.Response.Car[] members = new JalvoDex.JsonSchema.Response.Car[haveCarDic.Count];

        // Order is the dictionary's enumeration order; no sorting is applied.
        haveCarDic.Values.CopyTo(members, 0);
        return members;
    }

    //所有車辞書を返却
    public Dictionary<int, JalvoDex.JsonSchema.Response.Car> GetHaveCarDictionary() {
        // Returns a new dictionary, so callers can add or remove entries without touching
        // haveCarDic; the Car objects themselves are shared.
        Dictionary<int, JalvoDex.JsonSchema.Response.Car> copyHaveCarDic = new Dictionary<int, JalvoDex.JsonSchema.Response.Car>(haveCarDic);

        return copyHaveCarDic;
    }

	// haveIdの車を強化合成するために必要な数(自分の車は除く)
	public int GetSyntheticCarNum(int haveId, bool includeMyCar = false)
	{
		// Returns the length of the candidate list from GetSyntheticCarArray, built with the
		// equipped car left out.
		return GetSyntheticCarArray(haveId, false).Length;
	}

	//////// 合成の最大数 ////////
	public JalvoDex.JsonSchema.Response.Car[] GetSyntheticCarArray(int haveId, bool includeMyCar = false)
	{
		List<JalvoDex.JsonSchema.Response.Car> synthList = new List<JalvoDex.JsonSchema.Response.Car>();
		// The result is empty when haveId is unknown, when the target car is not fully activated
		// (CalcPartsActivateTimeAll above 0), or when its grade_up_car_id is 0 or less.
		if ( haveCarDic.ContainsKey(haveId) ) {
			JalvoDex.JsonSchema.Response.Car carB = haveCarDic[haveId];
			if( ViewJson.Converter.CalcPartsActivateTimeAll(carB) <= 0 &&		//Full状態
					carB.common.grade_up_car_id > 0 ) {								//強化合成可能
				foreach ( JalvoDex.JsonSchema.Response.Car car in haveCarDic.Values ) {
					if( car.possession.have_id == haveId ) {
						continue;												//自分
					}
					if( !includeMyCar && car.possession.have_id == myCarHaveId ) {	//自分
						continue;
					}
					// A candidate must be the model named by the target's material_car_id and must
					// itself be fully activated. For example, with material_car_id 12 only cars
					// whose common.id is 12 qualify.
					if( car.common.id == carB.common.material_car_id && ViewJson.Converter.CalcPartsActivateTimeAll(car) <= 0 ) {
						synthList.Add( car );
					}
				}
			}
		}
		
		return synthList.ToArray();
	}

	//サーバーから受け取った所有車群辞書で所有車情報更新
	public void ReplaceHaveCars(JalvoDex.JsonSchema.Response.UserCaersGetGarageCars response) {
        // A null response, or a response whose cars is null, leaves both the dictionary and the
        // flag unchanged.
        if (response == null)
		{ 
		}
		else if (response.cars != null)
		{
			isCalledGarageCars = true;
            // Clearing before the refill drops cars that are missing from the response. If two
            // cars share a have_id, the later one wins.
            haveCarDic.Clear();

			foreach (JalvoDex.JsonSchema.Response.Car car in response.cars)
			{
				AddUpdateHaveCar(car);
			}
		}
    }

	/// <summary>
	/// Same replacement from a plain array; a null array changes nothing, and isCalledGarageCars is
	/// not touched.
	/// </summary>
	public void ReplaceHaveCars(JalvoDex.JsonSchema.Response.Car[] cars)
	{
		if(cars == null)
		{
		}
		else
		{
			haveCarDic.Clear();

			foreach (JalvoDex.JsonSchema.Response.Car car in cars)
			{
				AddUpdateHaveCar(car);
			}
		}
	}
    #region MyCar関連

    public CarParameter myCarParameter {
        get {
            if (myCar == null)
                return null;
            // Converts again on every access, so each read builds a new CarParameter.
            return JalvoDex.Converter.CarJsonSchemaToCarParameter(myCar, false);
        }   
    }

    public JalvoDex.JsonSchema.Response.Car myCar {
        get {
            // myCarHaveId is -1 when there is no server base data, which makes this null.
            if (myCarHaveId < 0) {
                return null;
            }
            return GetHaveCar(myCarHaveId);
        }
    }

    public int myCarHaveId {
        get {
            if(serverRawPlayerBase != null)
                return serverRawPlayerBase.mycar_have_id;
            return -1;
        }
    }

    #endregion
    #region 所有車関連
    public int[] carHaveIdArray
    {
        get
        {
            if (!isCalledGarageCars)
                return null;
            // Keys are copied in the dictionary's enumeration order.
            int[] array = new int[haveCarDic.Keys.Count];
            haveCarDic.Keys.CopyTo(array, 0);
            return array;
        }
    }

    public CarParameter GetHaveCarParameter( int haveId ) {
        if( !isCalledGarageCars )
        {
            return null;
        }

        CarParameter car = null;
        int car_have_id = haveId;
        if( haveCarDic.ContainsKey( car_have_id ) ) {
            // Stays null when haveId is not owned.
            car = JalvoDex.Converter.CarJsonSchemaToCarParameter( haveCarDic[haveId], false );
        }
        return car;
    }

    //車のがれーじでの所有車情報を返却（すでにあればupdate、なければ追加する）
    public void AddUpdateHaveCar( JalvoDex.JsonSchema.Response.Car car ) {
		// Null cars are ignored; a car whose have_id is already present replaces the existing
		// entry.
		if (car == null) return;

		// 追加・更新
		int haveId = car.possession.have_id;
		if ( haveCarDic.ContainsKey(haveId) ) {
			haveCarDic[haveId] = car;
		}
		else {
			haveCarDic.Add( haveId, car );
		}
    }

    //指定haveIdの所有車削除
    public void RemoveHaveCar(int haveId)
    {
        int car_have_id = haveId;
        // Removing an unknown haveId does nothing.
        if (haveCarDic.ContainsKey(car_have_id))
        {
            haveCarDic.Remove(car_have_id);
        }
    }
    #endregion
}
