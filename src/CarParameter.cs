/*
 * Holds one car's performance values, customization indices and wheel-alignment levels, plus
 * per-model dressup limits chosen by dressUpCarId. The model-related properties read and write
 * through currentDressupInfo and fall back to 0, or do nothing, when no entry matches.
 * ReloadWheelAlign turns the signed alignment levels into offsets in wheelAlign by scaling the
 * selected model's min or max limit. The constructor fills the gear and torque tables with nonzero
 * values and seeds one default dressup entry.
 */
using UnityEngine;
using System;

#pragma warning disable 0169

// カーパーツの性能値.
[System.Serializable]
public sealed class CarParameter
{
	public int id;
	public string nameId;
	public string makerNameId;
	public int driveSystem; //0…AWD 1…FF 2…FR 3…MR
	public float dragCoefficient; //空気抵抗
	public float engineResponse;//エンジン応答性
    public float[] torqueTable = new float[21]; //なぜか20＋１になっている
	public float rocketStartMinRpm;
	public float rocketStartMaxRpm;
	
	
	public float mass = 1000; // 重量・単位：kg.
	public float gearNum;
	public float finalGear;
	/// <summary>
	/// Six ratios, each set to 1 by the constructor.
	/// </summary>
	public float[] gear = new float[6];
	
	public int powerLevel;
	public int corneringLevel;
	public int dashLevel;
	public int nitroLevel;
	public int rp;
	public int rarity;
	
	//カスタマイズ用パラメータ
	public int wingIndex;//リアウイング
	public int aeroIndex;//フロントスポイラー
	public int colorIndex;
	public int wheelIndex;//ホイール
    public int neonIndex;   // ネオン.
    public bool removeSticker;	// ステッカー

    // wheelalignment.
    public int vehicleHeightLevel;
    public int frontWheelOffsetLevel;
    public int frontCamberAngleLevel;
    public int rearWheelOffsetLevel;
    public int rearCamberAngleLevel;
    /// <summary>
    /// The instance is never replaced; ReloadWheelAlign rewrites its fields in place.
    /// </summary>
    public readonly WheelAlignParameter wheelAlign = new WheelAlignParameter();

    public DressupInfo[] dressupInfos;
    /// <summary>
    /// 0 selects the first dressup entry whatever its carId; any other value must equal an entry's
    /// carId.
    /// </summary>
    public int dressUpCarId;

    // for Is37.
    public int modelId {
        // Like the properties below it, reads 0 and ignores writes when currentDressupInfo is
        // null.
        get {
            if ( this.currentDressupInfo != null )
                return this.currentDressupInfo.modelId;
            else
                return 0;
        }
        set {
            if ( this.currentDressupInfo != null )
                this.currentDressupInfo.modelId = value;
        }
    }
    public int carType {
        get {
            if ( this.currentDressupInfo != null )
                return this.currentDressupInfo.carType;
            else
                return 0;
        }
        set {
            if ( this.currentDressupInfo != null )
                this.currentDressupInfo.carType = value;
        }
    }
    // sub model. this.currentDressupInfoからコピー.
    public int maxWingNum {
        get {
            if ( this.currentDressupInfo != null )
                return this.currentDressupInfo.maxWingNum;
            else
                return 0;
        }
        set {
            if ( this.currentDressupInfo != null )
                this.currentDressupInfo.maxWingNum = value;
        }
    }
    public int maxAeroNum {
        get {
            if ( this.currentDressupInfo != null )
                return this.currentDressupInfo.maxAeroNum;
            else
                return 0;
        }
        set {
            if ( this.currentDressupInfo != null )
                this.currentDressupInfo.maxAeroNum = value;
        }
    }
    public int maxColorNum {
        get {
            if ( this.currentDressupInfo != null )
                return this.currentDressupInfo.maxColorNum;
            else
                return 0;
        }
        set {
            if ( this.currentDressupInfo != null )
                this.currentDressupInfo.maxColorNum = value;
        }
    }

    /// <summary>
    /// Returns the first entry whose carId matches, so later duplicates are never reached, and
    /// returns null when the array is null or nothing matches.
    /// </summary>
    public DressupInfo currentDressupInfo {
        get {
            if ( dressupInfos != null ) {
                // 指定している車IDが0の場合は配列の先頭を無条件で使用する.
                if ( this.dressUpCarId == 0 )
                    return this.dressupInfos[ 0 ];

                foreach ( var info in this.dressupInfos ) {
                    if ( this.dressUpCarId == info.carId )
                        return info;
                }
                return null;
            }
            else
                return null;
        }
    }

	/// <summary>
	/// The default single entry lets currentDressupInfo resolve with dressUpCarId 0 right after
	/// construction.
	/// </summary>
	public CarParameter () {
		for( int i=0; i<gear.Length;i++) {
			this.gear[i] = 1; //0での割り算を防ぐ
		}
        for ( int i = 0; i < torqueTable.Length; i++ ) {
            this.torqueTable[ i ] = 1000;      //0での割り算を防ぐ
        }
        dressupInfos = new DressupInfo[ 1 ];
        dressupInfos[ 0 ] = new DressupInfo();
	}
	
	/// <summary>
	/// Negative levels scale the min limit and zero or positive levels scale the max, by |level| /
	/// 10; height and offset limits are also divided by 1000. Example: vehicleHeightMax 50 at level
	/// 3 gives 50 / 1000 / 10 × 3 = 0.015, and camberAngleMin −20 at level −2 gives −20 / 10 × 2 =
	/// −4. Because Abs is applied, the sign comes from the limit. Leaves the old values when no
	/// dressup entry matches.
	/// </summary>
	public void ReloadWheelAlign()
	{
        if ( currentDressupInfo == null )
            return;
        if ( vehicleHeightLevel < 0 )
            wheelAlign.shakou = ( currentDressupInfo.vehicleHeightMin / 1000f ) / 10f * System.Math.Abs( vehicleHeightLevel );
        else
            wheelAlign.shakou = ( currentDressupInfo.vehicleHeightMax / 1000f ) / 10f * System.Math.Abs( vehicleHeightLevel );




        if ( frontWheelOffsetLevel < 0 )
            wheelAlign.offsetF = ( currentDressupInfo.wheelOffsetMin / 1000f ) / 10f * System.Math.Abs( frontWheelOffsetLevel );
        else
            wheelAlign.offsetF = ( currentDressupInfo.wheelOffsetMax / 1000f ) / 10f * System.Math.Abs( frontWheelOffsetLevel );



        if ( frontCamberAngleLevel < 0 )
            wheelAlign.camberF = (float)currentDressupInfo.camberAngleMin / 10f * System.Math.Abs( frontCamberAngleLevel );
        else
            wheelAlign.camberF = (float)currentDressupInfo.camberAngleMax / 10f * System.Math.Abs( frontCamberAngleLevel );



        if ( rearWheelOffsetLevel < 0 )
            wheelAlign.offsetR = ( currentDressupInfo.wheelOffsetMin / 1000f ) / 10f * System.Math.Abs( rearWheelOffsetLevel );
        else
            wheelAlign.offsetR = ( currentDressupInfo.wheelOffsetMax / 1000f ) / 10f * System.Math.Abs( rearWheelOffsetLevel );



        if ( rearCamberAngleLevel < 0 )
            wheelAlign.camberR = (float)currentDressupInfo.camberAngleMin / 10f * System.Math.Abs( rearCamberAngleLevel );
        else
            wheelAlign.camberR = (float)currentDressupInfo.camberAngleMax / 10f * System.Math.Abs( rearCamberAngleLevel );
	}

	/// <summary>
	/// Offsets derived from the alignment levels: camber angles, wheel-offset changes and a
	/// ride-height change.
	/// </summary>
	public class WheelAlignParameter 
	{   
		public float camberF;//キャンバー角
		public float camberR;//キャンバー角
		
		public float offsetF;//オフセットの変化量
		public float offsetR;//オフセットの変化量
		
		public float shakou;//車高の変化量
		
		/// <summary>
		/// Copies all five values; a null source leaves this unchanged.
		/// </summary>
		public void load(WheelAlignParameter param) 
		{
			if (param == null) {
				return;
			}
			
			this.camberF = param.camberF;
			this.camberR = param.camberR;
			this.offsetF = param.offsetF;
			this.offsetR = param.offsetR;
			this.shakou  = param.shakou;
			
		}
		
		/// <summary>
		/// Exact float comparison of all five fields. As an overload rather than an override of
		/// object.Equals, it is chosen only when the argument is typed as WheelAlignParameter.
		/// </summary>
		public bool Equals ( WheelAlignParameter param ) 
		{
			if ( param == null ) {
				return false;
			}
			
			return camberF == param.camberF && camberR == param.camberR && offsetF == param.offsetF && offsetR == param.offsetR && shakou == param.shakou;
		}

        /// <summary>
        /// True only when all five values are exactly 0, as after ReloadWheelAlign with every level
        /// at 0.
        /// </summary>
        public bool isZero()
        {
            return ( this.camberF == 0 && this.camberR == 0 && this.offsetF == 0 && this.offsetR == 0 && this.shakou == 0 ); 
        }
	}

    /// <summary>
    /// Per-model limits read by ReloadWheelAlign, and part counts defaulting to 5, selected by
    /// carId.
    /// </summary>
    public class DressupInfo
    {
        // Is37は共通数値のみ取得するように変更.
	    public int carId;
	    public int modelId;
	    public int carType; //0…sport 1…sedan 2…mini 3…suv
	    public int maxWingNum = 5;
	    public int maxAeroNum = 5;
	    public int maxColorNum = 5;

	    public int vehicleHeightMax;
	    public int vehicleHeightMin;
	    public int wheelOffsetMax;
	    public int wheelOffsetMin;
	    public int camberAngleMax;
        public int camberAngleMin;
    }
}
