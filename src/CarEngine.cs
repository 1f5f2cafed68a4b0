/*
 * Simulates one car's engine, clutch and gearbox. ShiftControl and Update share ShiftPos, Clutch,
 * WheelOmega and the rpm state. ShiftControl moves gears and opens the clutch during a shift until
 * wheel and engine speeds agree or ShitTime runs out; AT picks gears from EngineRpm and
 * CalcEngineTorque, while MT follows the input. Update turns accel into torque from the
 * performance table, adds engine braking, then either couples the engine to the wheels through
 * totalGearRatio or lets it rev freely. Both return at once when deltaTime is zero.
 */
using System;
using UnityEngine;

[Serializable()]
public class CarEngine {
    // 押せば押しただけトルクはダイレクトに発生するけど、クラッチ切れてるときはある程度トルクを出さないとダメ
    public const float MinTorque_CluchOff = 5f;

    private readonly CarScript carScript;	// 車（CarParamを使用）

	/// <summary>
	/// Set when the engine reaches maxRpm with the clutch open and accel on. While set, releasing
	/// accel snaps rpm to just under maxRpm, and neutral revving uses the large d_omega_min_piku.
	/// It is cleared when the clutch engages or accel is off.
	/// </summary>
	private bool pikupiku;

	public class ShiftControlInput
	{
		public ShiftControlInput(){}
		public float deltaTime{get;set;}
		// シフトアクション.
		public ShiftState mtShiftState{ get; set; }
		// シフトチェンジにかかるだんじかん
		public float shiftChangeTime{get;set;}
		// 今の車輪のやつ
		public float wheelOmega{get;set;}
	}

	public class UpdateInput
	{
		public UpdateInput(){}
		public float deltaTime{get;set;}
		public float accel{get;set;}
		public float driftAngle{get;set;}
		public float speedMs{get;set;}
		public bool isWheelGround{get;set;}
		public float wheelOmega{get;set;}
		public float wheelWidth{get;set;}
		public float gravity{get;set;}
	}

	public CarEnginePerformance performance = new CarEnginePerformance();
    public CarShiftType ShiftType;

    [SerializeField]
    private ShiftState _shiftChange;

	public class PikuParams
	{
		public bool		enablePikupiku = true;
		public float	d_omega_min_kara = 30f;
		/// <summary>
		/// Minimum angular accelerations, in rad/s², applied when revving in neutral with positive
		/// torque.
		/// </summary>
		public float	d_omega_min_piku = 10000f;
	}

	public static PikuParams pikuParams = new PikuParams();

    public enum CarShiftType {
        MT,
        AT,
    }

    public enum ShiftState {
        NONE,
        /// <summary>
        /// シフトアップ中
        /// </summary>
        UP,
        /// <summary>
        /// シフトダウン中
        /// </summary>
        DOWN,
        /// <summary>
        /// ニュートラル状態
        /// </summary>
        NEUTRAL,
    }

    public ShiftState ShiftChange {
        get { return _shiftChange; }
        protected set { _shiftChange = value; }
    }
    /// <summary>
    /// 現在のギア位置（0が1速）
    /// </summary>
    public int ShiftPos { get; protected set; }
    /// <summary>
    /// クラッチ値 0～1（クラッチ切れ or 繋がれ）
    /// 例）0.5で導電クラッチのもみもみを表現できる。
    /// </summary>
    public float Clutch { get; protected set; }
    /// <summary>
    /// クラッチ伝達効率（修正率）0～1（0が完全に切れている）
    /// </summary>
    public float ClutchRatio { get; protected set; }
    /// <summary>
    /// 変速のかかる時間
    /// </summary>
    public float ShitTime { get; protected set; }

    /// <summary>
    /// エンジン回転数[rpm]
    /// </summary>
    public float EngineRpm { get; protected set; }
    public float EngineOmega { get; protected set; }
    /// <summary>
    /// エンジントルク[Nm]
    /// </summary>
    public float EngineTorque { get; protected set; }
    /// <summary>
    /// エンジンブレーキなど
    /// </summary>
    public float EngineResistanceTorque { get; protected set; }
    /// <summary>
    /// 駆動論への出力トルク[Nm]
    /// </summary>
    public float WheelTorque { get; protected set; }
    /// <summary>
    /// 駆動輪への出力（前後力）[N]
    /// </summary>
    public float WheelForce { get; protected set; }
    /// <summary>
    /// 車体へのトラクション入力[N]
    /// </summary>
    public float WheelOutForce { get; protected set; }
    /// <summary>
    /// 駆動輪の回転速度[rad/sec]
    /// </summary>
    public float WheelOmega { get; protected set; }
    /// <summary>
    /// エンジンと駆動輪の回転差分
    /// </summary>
    public float WheelEngineOmegaDiff { get; protected set; }

	/// <summary>
	/// トータルギア比（トランスミッション*ファイナル）
	/// </summary>
	public float totalGearRatio { get { 
		// For example, first gear gives 2.857 * 4.667 ≈ 13.33. A non-positive product falls back
		// to 1, which keeps the divisions by this ratio in Update finite. ShiftPos must index
		// gearRatios.
		float ret = performance.gearRatios[ShiftPos] * performance.finalGearRatio;
		if(ret <= 0f){
			ret = 1f;
		}
		return ret;
	}}

    /// <summary>
    /// The first Update clamps the inertia parameters so later divisions by them cannot hit zero.
    /// </summary>
    bool firstUpdate = true;
	private bool AccelOn;
	private bool prevAccelOn;
	private float Accel;

	/// <summary>
	/// 車クラスを指定して生成する
	/// </summary>
	public CarEngine( CarScript carScript_ ) {
        this.carScript = carScript_;

		Clutch = 0;
		ClutchRatio = 1.0f;
        ShiftPos = 0;
        ShiftChange = ShiftState.NEUTRAL;

        this.ShiftType = CarShiftType.MT;
	}

	/// <summary>
	/// MTシフト制御
	/// </summary>
	public void ShiftControl(ShiftControlInput input)
	{
		if(input.deltaTime == 0f)
		{
			return;
		}

		// A NEUTRAL input forces gear 0 and an open clutch on every call; the NEUTRAL branch below
		// then ignores it.
		if(input.mtShiftState == ShiftState.NEUTRAL) {
			ShiftChange = ShiftState.NEUTRAL;
			ShiftPos = 0;
			Clutch = 0;
			ShitTime = input.shiftChangeTime;
		}

		if( ShiftChange == ShiftState.UP || ShiftChange == ShiftState.DOWN ) {
			// This compares the input wheel speed with WheelOmega from the last Update, per
			// second. An upshift ends once the value exceeds -20 and a downshift once it is below
			// 20; otherwise ShitTime caps the shift length.
			float wheelEngineOmegaDiff = (input.wheelOmega - WheelOmega) / input.deltaTime;
			if(Mathf.Abs(wheelEngineOmegaDiff) < 20f) {
				ShiftChange = ShiftState.NONE;
				Clutch = 1;
			}
			if(ShiftChange == ShiftState.UP) {
				if(wheelEngineOmegaDiff > -20f) {
					ShiftChange = ShiftState.NONE;
					Clutch = 1;
				}
			} else {
				if(wheelEngineOmegaDiff < 20f) {
					ShiftChange = ShiftState.NONE;
					Clutch = 1;
				}
			}
			ShitTime -= input.deltaTime;
			if(ShitTime <= 0f) {
				ShiftChange = ShiftState.NONE;
				Clutch = 1;
			}
		} else if(ShiftChange == ShiftState.NEUTRAL) {
			// From neutral only an UP input engages, staying in gear 0 with the clutch open for
			// shiftChangeTime.
			if( input.mtShiftState == ShiftState.UP ) {
				ShiftChange = ShiftState.UP;
				Clutch = 0;
				ShitTime = input.shiftChangeTime;
			}
		} else {
			int oldShiftPos = this.ShiftPos;
			if(this.ShiftType == CarShiftType.AT) {
				// オートミッション
				if(ShiftChange == ShiftState.NONE && Clutch > 0.0f) {
					// アクセルONとパワーバンド値からシフトアップ／ダウンの決定
					if(AccelOn) {
						// AT decides only when not shifting and the clutch is engaged. At or above
						// maxPowerRpm it upshifts unless the wheels lag the gearing (diff ≤ -500);
						// at or below autoShitDownRpm it downshifts.
						if(EngineRpm >= performance.maxPowerRpm) {
							// パワーバンド（トルク価値×パワー価値）が最大値から下がるギアに入れる
							if(WheelEngineOmegaDiff > -500) {
								ShiftPos++;
							}
						} else if(EngineRpm <= performance.autoShitDownRpm) {
							// パワーバンド（トルク価値×パワー価値）が最大値から下がるギアに抜く（厳密にやるならその分のギアがあればいいって話か）
							if(WheelEngineOmegaDiff < 500) {
								ShiftPos--;
							}
						}else {
							// 低スリップ：高アクセルの時はシフトアップ、安定状態の時はギアが上がらない
							if(ShiftPos > 0
								&& WheelEngineOmegaDiff < 500) {
								// ハイスリップ：低アクセルの時はシフトダウン
								// スロットルOFF時に現在のパワーバンドとどっち価値高いか
								float wheelOmega = this.WheelOmega * (performance.gearRatios[ShiftPos - 1] * performance.finalGearRatio);
								float wheelRpm = wheelOmega * 60.0f / ( 2 * Mathf.PI ) + performance.minRpm;
								float swichTotal = CalcEngineTorque(wheelRpm);
								if(wheelRpm < performance.maxPowerRpm) {
									// 下げ後のパワーバンドの方が価値が高かったら下げる
									float nowTotal = CalcEngineTorque(EngineRpm);
									if(swichTotal > nowTotal) {
										ShiftPos--;
									}
								}
							}
						}
					}

					// ブレーキ時はダウンのみ
					// シフトダウンしてエンジンブレーキをかける
					// クラッチを早く戻してしまうとエンジン回転数が下がり続けるので戻さないようにする
					if(oldShiftPos == ShiftPos
						&& ClutchRatio > 0.95f){
						// When the accel decision left the gear unchanged and ClutchRatio exceeds
						// 0.95, the same downshift checks run with accel on or off, plus a
						// downshift at or below minRpm.
						if(EngineRpm <= performance.minRpm) {
							// パワーバンド（トルク価値×パワー価値）が最大値から下がるギアに抜く（厳密にやるならその分のギアがあればいいって話か）
							if(WheelEngineOmegaDiff < 500) {
								ShiftPos--;
							}
						} else if(ShiftPos > 0
								&& WheelEngineOmegaDiff < 500) {
							// ハイスリップ：低アクセルの時はシフトダウン
							// スロットルOFF時に現在のパワーバンドとどっち価値高いか
							float wheelOmega = this.WheelOmega * (performance.gearRatios[ShiftPos - 1] * performance.finalGearRatio);
							float wheelRpm = wheelOmega * 60.0f / ( 2 * Mathf.PI ) + performance.minRpm;
							float swichTotal = CalcEngineTorque(wheelRpm);
							if(wheelRpm < performance.maxPowerRpm) {
								// 下げ後のパワーバンドの方が価値が高かったら下げる
								float nowTotal = CalcEngineTorque(EngineRpm);
								if(swichTotal > nowTotal) {
									ShiftPos--;
								}
							}
						}
					}
				}
			} else if(this.ShiftType == CarShiftType.MT) {
				// マニュアルミッション
                if (input.mtShiftState == ShiftState.UP) {
                    ShiftPos++;
                } else if (input.mtShiftState == ShiftState.DOWN) {
                    ShiftPos--;
                }
			}
			// With the default maxGearNum of 5, positions stay 0 to 4; a downshift from 0 clamps
			// back to 0 and registers no change.
			ShiftPos = Mathf.Clamp(ShiftPos, 0, performance.maxGearNum - 1);

			// Any gear change opens the clutch and starts a timed shift that ShiftControl ends on
			// later calls.
			if(oldShiftPos != this.ShiftPos) {
				if(oldShiftPos > this.ShiftPos) {
					ShiftChange = ShiftState.DOWN;
				} else {
					ShiftChange = ShiftState.UP;
				}
				Clutch = 0;
				ShitTime = input.shiftChangeTime;
			}
		}
	}

	/// <summary>
	///  エンジンの状態、タイヤへの出力を更新する
	/// </summary>
	public void Update(UpdateInput input){
		if(input.deltaTime == 0f)
		{
			return;
		}

		// Clutch is set only to 0 or 1 in this class, so this splits the coupled and free-revving
		// paths.
		bool isClutch = this.Clutch > 0.1f;

		Accel = input.accel;
		AccelOn = this.Accel >= 0.01f;
		// パラメータ修正.
		if(firstUpdate) {
			firstUpdate = false;
			this.prevAccelOn = AccelOn;
			performance.im = Mathf.Clamp(performance.im,0.001f,999f);
			performance.imFree = Mathf.Clamp(performance.imFree,0.001f,999f);
			performance.imCUp = Mathf.Clamp(performance.imCUp,0.001f,2f);
			performance.imCDown = Mathf.Clamp(performance.imCDown,0.001f,2f);
		}

		// True only on the call where accel drops below 0.01.
		bool accelOff = prevAccelOn && !AccelOn;
		prevAccelOn = AccelOn;
		if(pikupiku && pikuParams.enablePikupiku) {
			if( !isClutch ){
				if( accelOff ){
					// ここのアルゴリズムをこの辺にしておく
					float newRPM = performance.maxRpm - 0.01f;
					EngineRpm = newRPM;
				}
			}
		}

		// エンジントルク計算.
		EngineTorque = CalcEngineTorque(EngineRpm);

		// At or above maxRpm, table torque is cut to zero.
		if(EngineRpm >= performance.maxRpm){
			EngineTorque = 0f;
		}

		// エンジンブレーキをかける。
		// 最大回転でも行う
		if( !isClutch ){
			// With the clutch open, at least 5 Nm is produced before accel scaling.
			EngineTorque = Mathf.Max( MinTorque_CluchOff, EngineTorque );
		}

		if(EngineRpm > 0.0f) {
			// Engine braking is (minRpm - EngineRpm) * 0.003 * resistanceTorque; for example, 5000
			// rpm with the defaults gives -4000 * 0.003 * 200 = -2400 Nm.
			if(!AccelOn || EngineRpm >= performance.maxRpm) {
				// 最小回転数以上、且つアクセルを離したらエンジンブレーキ.
				EngineResistanceTorque = -((EngineRpm - performance.minRpm) * 0.003f * this.performance.resistanceTorque);

				// Neutral below maxRpm keeps 10% of the braking. Otherwise, below 20 m/s, it is
				// scaled by speed * 0.025 + 0.5 * (1 - Clutch * 0.5); for example, 10 m/s with
				// Clutch 1 gives 0.5.
				if(ShiftChange == ShiftState.NEUTRAL && EngineRpm < performance.maxRpm) {
					// ニュートラルのときは抜けていると仮定して、抵抗を弱くするべ
					EngineResistanceTorque *= 0.1f;
				}else if( input.speedMs < 20f ){
					// スピード落ちたら、抵抗も落とす。「こかす」が始まったら、スピーをそんなに落とさずに、メリハリいれる
					EngineResistanceTorque *= (input.speedMs * 0.025f) + ( 0.5f * ( 1f-Clutch*0.5f ) );
				}

				// 逆流しちゃうから直そうず
				if( ClutchRatio > 0.9f ){
					// クラッチつながってるとき
					if( input.speedMs > 1f && Mathf.Abs(input.driftAngle) > Mathf.PI/2.0f ){
						// The sign flips when the car moves with a drift angle above 90 degrees.
						EngineResistanceTorque = -EngineResistanceTorque;
					}
				}else{
					// クラッチつながってないと、速度が小さくても逆回転に入る。
					// アゲて判定するしかないべ
					if( input.speedMs > 0.001f && Mathf.Abs(input.driftAngle) > Mathf.PI/2.0f ){
						EngineResistanceTorque = -EngineResistanceTorque;
					}
				}

				// 最大回転時はほぼ 1/60 に減らす。
				// 微調整は 0.016666668 をちょっと変えればいいべ
				if(EngineRpm >= performance.maxRpm) {
					// Multiplying by (1/60) / deltaTime makes the rpm drop per step at the limiter
					// the same at any step length, because EngineOmega later grows by torque *
					// deltaTime.
					EngineResistanceTorque *= 0.016666668f/input.deltaTime;
				}

			} else {
				EngineResistanceTorque = 0.0f;
			}
		} else {
			EngineResistanceTorque = 0.0f;
		}

		// アクセル抜いたときの抵抗が小さいときは、エンジンブレーキにさせる
		EngineTorque *= this.Accel;
		// Braking is added after accel scaling, so it still acts at full throttle when at the
		// limiter.
		EngineTorque += EngineResistanceTorque;

		// エンジントルク
		// クラッチをON -> OFF / OFF -> ON へ切り替えるときに何気にやっかい。いきなりやると、回転数が亜急速は降下
		// ON ⇔ OFFの状態で車輪へ出力する
		WheelTorque = EngineTorque * this.totalGearRatio;
		WheelForce = WheelTorque * input.gravity * input.wheelWidth;

		if (isClutch) {
			// クラッチ接続時
			float wheelEOmega = input.wheelOmega * this.totalGearRatio;

			WheelOutForce = this.WheelForce;

			if(input.isWheelGround) {
				// clu is at most 0.95, so at least 5% of engine torque still revs the engine
				// freely while the rest of the response pulls it toward the wheel-driven speed.
				float clu = Clutch * ClutchRatio * 0.95f;
				// 想定角加速度
				// deltaTimeはどれをとるか気をつけてみるよ？
				float d_omega = (wheelEOmega - EngineOmega) / input.deltaTime;

				// 現在のエンジン回転数に、加速度を計算
				// クラッチで接続されている分（10%はクラッチを戻すのを抑える）はクラッチで入力される分を使って補正加速度を算出
				float diffAccel = ((EngineTorque * (1-clu)) / performance.im);
				// d_omega is the acceleration that would reach the wheel-driven engine speed in
				// one step; weighting it by clu blends the engine toward the wheels.
				diffAccel += d_omega * clu;// 慣性を足して戻しちゃう（回し過ぎ防止）

				EngineOmega += diffAccel * input.deltaTime;
				EngineOmega = Mathf.Max(0, EngineOmega);

                // EngineOmega 0 corresponds to minRpm, and 60 / 2π converts rad/s to rpm.
                EngineRpm = (EngineOmega * 60f / (2 * Mathf.PI)) + performance.minRpm;

				WheelOutForce = WheelForce * Clutch;

				WheelOmega = EngineOmega / this.totalGearRatio;	// 駆動輪はギアによって決まっているよ
				// ホントはエンジンを伝わって返ってくる力も考えないとダメだけど
				WheelEngineOmegaDiff = (input.wheelOmega - WheelOmega) / input.deltaTime;
			} else {
				// 未接地のとき
				WheelOutForce = 0f;
				// Airborne, the engine revs against inertia plus 0.03 and sends no force to the
				// body.
				float diffAccel = (EngineTorque / (performance.im+0.03f));
				EngineOmega = ((EngineRpm - performance.minRpm) / 60f * 2 * Mathf.PI);
				EngineOmega += diffAccel * input.deltaTime;

				EngineRpm = (EngineOmega * 60f / (2 * Mathf.PI)) + performance.minRpm;

				WheelOmega = EngineOmega / this.totalGearRatio;	// 駆動輪はギアによって決まっているよ
				// ホントはエンジンを伝わって返ってくる力も考えないとダメだけど
				WheelEngineOmegaDiff = (input.wheelOmega - WheelOmega) / input.deltaTime;
			}
		} else {
			// クラッチ非接続のとき
			float free_im = performance.imFree;
			WheelOutForce = 0f;

			// クラッチ非接続時のエンジントルク計算.
			float de;
			// In neutral, rising revs use the reduced inertia imFree * imCUp and at least
			// d_omega_min, and falling revs use imFree * imCDown.
			if(ShiftChange == ShiftState.NEUTRAL) {
				if(EngineTorque > 0) {
					float d_omega_min = pikuParams.enablePikupiku ? (pikupiku ? pikuParams.d_omega_min_piku : pikuParams.d_omega_min_kara) : 0f;
					de = Mathf.Max( EngineTorque / (free_im * performance.imCUp),d_omega_min );
				} else {
					de = EngineTorque / (free_im * performance.imCDown);
				}
			} else {
				de = EngineTorque / free_im;
			}

            EngineOmega = ((EngineRpm - performance.minRpm) / 60f * 2 * Mathf.PI);
			EngineOmega = Mathf.Max( 0, EngineOmega);
			EngineOmega += de * input.deltaTime;

			EngineRpm = (EngineOmega * 60f / (2 * Mathf.PI)) + performance.minRpm;

			// With the clutch open, the wheels keep their own speed from the input.
			WheelOmega = input.wheelOmega;	// 回転数調整がエンジン回転じゃないときは、車輪で調整やで
			float emageOmega = EngineOmega / this.totalGearRatio;
			WheelEngineOmegaDiff = (input.wheelOmega - emageOmega) / input.deltaTime;
		}

		// Hitting the limiter with the clutch open and accel on arms pikupiku.
		if(EngineRpm > performance.maxRpm) {
			EngineRpm = performance.maxRpm;
			EngineOmega = ((EngineRpm - performance.minRpm) / 60f * 2 * Mathf.PI);
			if(!isClutch && AccelOn) {
				pikupiku = true;
			}
		}
		if( EngineRpm < performance.minRpm) {
			EngineRpm = performance.minRpm;
		}
		if(isClutch || !AccelOn) {
			pikupiku = false;
		}
    }

	/// <summary>
	/// 回転数に対してのトルク取得
	/// </summary>
	protected float CalcEngineTorque(float rpm) {
		// 500rpm単位で計算してるよ
		float binSize = 500;

		// The table is sampled every 500 rpm and linearly interpolated; for example, 1250 rpm
		// gives ri 2 and rate 0.5, so Lerp(100, 200, 0.5) = 150. At or above the last bin, the
		// last entry is returned.
		int tnum = performance.torques.Length-1;
		int ri = (int)Mathf.Min(tnum, rpm / binSize);
		int rri = Mathf.Min(tnum, ri+1);

		float s = binSize * ri;
		float rate = (rpm - s) / binSize;
		float torque = Mathf.Lerp(performance.torques[ri],performance.torques[rri],rate);
		return torque;
	}
}
