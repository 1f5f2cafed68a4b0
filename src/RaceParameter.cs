using UnityEngine;

/// <summary>
/// Serializable tuning values for dash, rocket start, drift rating and boosts, nitro, and course
/// handling; it holds data only and contains no logic.
/// </summary>
[System.Serializable]
public sealed class RaceParameter
{
	public int dashLevelMax;
	public float rocketStartNitroSpeedMin;
	public float rocketStartNitroSpeedMax;
	public float rocketStartNitroTime;
	public float driftMiniNitroTime;
	public float driftMiniNitroAddSpeed;
	public float driftUltimateAddSpeed;
	public float driftRatingAtJust;
	public float driftRatingAtExcellent;
	public float driftRatingAtGood;
	public int corneringLevelMax;
	public float nitroTime;
	public float nitroAccelerationMs;
	public float nitroOverSpeed;
	public int nitroLevelMax;
	public int nitroOdds;
	public float startWheelSpinRate;
	public float sideOffsetSpeedCoeff;
	public float courseOutBrake;
	public float driftBrake;
	public float rocketStartFailedNitroRate;
}
