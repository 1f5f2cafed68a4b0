/*
 * Drives a straight section at full throttle with automatic shifting and no side slip. When
 * enabled with the engine at ShiftPos 0, it judges the start once as normal, rocket or wheelspin.
 * A wheelspin switches to manual shifting for one second, holds slipRatio at startWheelSpinRate,
 * and plays smoke, skid sound and body shake. The player's result is published in
 * playerRocketStartResult and reset to -1 on disable.
 */
using UnityEngine;
using System;

[Serializable]
[RequireComponent(typeof(RaceCarInformation))]
public class CarMoveStraightScript : CarMoveComponentScript
{
	public static int playerRocketStartResult = -1;
	public static bool playerAlwaysRocket = false;
	public static bool playerAlwaysWheelspin = false;

	protected float wheelSpinPenaltyRemaingTime;

	public override void Update()
	{
		if (this.path == null) {
			return;
		}

		this.carScript.engine.ShiftType = CarEngine.CarShiftType.AT;
		this.carScript.accel = 1.0f;
		this.carScript.brake = 0.0f;
		
		if (this.carScript.engine.ShiftChange == CarEngine.ShiftState.NEUTRAL) {
			this.carScript.RequestShift(CarEngine.ShiftState.UP);
		}
		
		// The penalty counts down by frame time; once it runs out, the other branch restores
		// automatic shifting and clears slip and effects.
		if (this.wheelSpinPenaltyRemaingTime > 0.0f) {
			this.carScript.engine.ShiftType = CarEngine.CarShiftType.MT;
			this.carScript.slipRatio = this.carScript.startWheelSpinRate;
			this.wheelSpinPenaltyRemaingTime -= Time.deltaTime;
			this.carScript.carEffectScript.EnableWheelspinSmoke(true);
			if (this.carScript.skidSound.source != null) {
				if (this.carScript.skidSound.source.status != CriAtomSource.Status.Playing) {
					this.carScript.skidSound.source.Play();
				}
			}
			
			CarSuspension carSuspension = this.carScript.gameObject.GetComponent<CarSuspension>();
			if (carSuspension != null) {
				carSuspension.SendMessage("EnableBodyShake");
			}
		}
		else {
			this.carScript.slipRatio = 0.0f;
			this.carScript.engine.ShiftType = CarEngine.CarShiftType.AT;
			this.carScript.carEffectScript.EnableWheelspinSmoke(false);
			if (this.carScript.skidSound.source != null) {
				if (this.carScript.skidSound.source.status == CriAtomSource.Status.Playing) {
					this.carScript.skidSound.source.Stop();
				}
			}
		}
		
		this.sideSlipForce = 0.0f;
	}
	
	public override void PostUpdate()
	{
	}
	
	public override void OnNitroButton()
	{
		this.carScript.RequestNitro();
	}
	
	public override void OnEnable()
	{
		this.isCurveMode = false;

		if (this.carScript == null) {
		}
		else if (this.carScript.engine.ShiftPos == 0) {
			int result = JudgeRocketStart();
			
			if (this.carScript.tag == "Player") {
				playerRocketStartResult = result;
			}
			
			this.raceCarInfo.startRpm = this.carScript.engine.EngineRpm;
			switch (result) {
				case 0: {
					this.carScript.RequestRocketStart(false);
					break;
				}
				case 1: {
					this.carScript.RequestRocketStart(true);
					break;
				}
				case 2: {
					this.carScript.RequestRocketStart(false);
					this.wheelSpinPenaltyRemaingTime = 1.0f;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns 0 for normal, 1 for rocket and 2 for wheelspin. The static test switches win for
	/// every car, and AI cars use their planned state. All other cars compare engine rpm: e.g. with
	/// min 5000 and max 7000, 6000 rpm gives 1 and 7500 gives 2.
	/// </summary>
	private int JudgeRocketStart()
	{
		if (playerAlwaysRocket) {
			return 1;
		}

		if (playerAlwaysWheelspin) {
			return 2;
		}
		
		if (this.carMoveAi != null) {
			switch (this.carMoveAi.rocketStartState) {
				case RaceAiRocketStartState.Normal:
					return 0;
				case RaceAiRocketStartState.Success:
					return 1;
				case RaceAiRocketStartState.WheelSpin:
					return 2;
			}
		}
		else {
			if (this.carScript.engine.EngineRpm > this.carScript.rocketStartMaxRpm) {
				return 2;
			}
			else if (this.carScript.engine.EngineRpm > this.carScript.rocketStartMinRpm) {
				return 1;
			}
		}
		
		return 0;
	}

	public override void OnDisable()
	{
		playerRocketStartResult = -1;
	}
}
