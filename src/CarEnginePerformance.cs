/*
 * Tunable engine and gearbox numbers read by CarEngine, with constructor defaults so an unassigned
 * instance still works. torques[i] is the torque at i * 500 rpm, and the default 21 entries cover
 * 0 to 10000 rpm with a 420 Nm plateau from 3000 to 4000 rpm. imFree has no default and stays 0
 * until CarEngine clamps it to 0.001.
 */
using System;
using UnityEngine;

/// <summary>
/// エンジン性能情報
/// </summary>
[Serializable()]
public class CarEnginePerformance {
	public float[] torques;          // トルク[Nm]
	public float[] gearRatios;       // ギヤ比
	public float finalGearRatio;	// ファイナルギヤ比
	public float maxRpm;             // 最大回転数[rpm]
	public float minRpm;             // 最小回転数[rpm]
	public float im;                 // 慣性モーメント[kg*m^2]
	// クラッチ切ると、想定外にでかい慣性モーメントが発生するのでなんとかする
	public float imFree;
	public float resistanceTorque;	// 抵抗トルク

    /// <summary>
    /// ShiftPos is clamped to 0 through maxGearNum - 1, so with 5 the trailing 0 ratio is never
    /// reached.
    /// </summary>
    public int maxGearNum = 5;

	public float maxTorqueRpm;
	public float maxPowerRpm;

    public float autoShitDownRpm;

	// クラッチ断時の慣性モーメント補正値
		public float imCUp = 0.4f;
		/// <summary>
		/// Both factors multiply imFree only while revving in neutral, and CarEngine clamps them to
		/// 0.001 through 2.
		/// </summary>
		public float imCDown = 0.7f;

		// 代入してないデータを使ってた時の予防	>_<
		public CarEnginePerformance(){
			// MT420*（-0.5～-0.95）/3600）
			torques = new float[]{
				0f, 50f, 100f, 200f, 
				300f,
				360f,
				420f,
				420f,
				420f, 		

				400f, 375f, 350f, 325f, 300f, 280f, 200f, 100f, 
				75f, 50f, 25f, 0f
			}; 
			// Indexed by ShiftPos and multiplied by finalGearRatio.
			gearRatios = new float[]{
				2.857f, 		
				1.95f, 
				1.444f, 
				1.096f, 
				0.761f, 
				0f
			};
			finalGearRatio = 4.667f;
			maxRpm = 9000;
			minRpm = 1000;
			im = 1.0f;
			resistanceTorque = 200;
			maxTorqueRpm = 4000f;
			maxPowerRpm = 6500;
            autoShitDownRpm = 4000f;
		}
}
