/*
 * Holds the car on the grid: Update keeps the brake full every frame while the accel button only
 * sets accel to 1 or 0. Awake clears both shared pivotPosiss entries.
 */
using UnityEngine;
using System;

[Serializable]
[RequireComponent(typeof(RaceCarInformation))]
public class CarMoveReadyScript : CarMoveComponentScript
{
	void Awake()
	{
		CarMoveComponentScript.pivotPosiss[0] = CarMoveComponentScript.pivotPosiss[1] = null;
	}

	public override void OnEnable()
	{
		this.isCurveMode = false;
	}
	
	public override void Update()
	{
		this.carScript.brake = 1.0f;
	}
	
	public override void PostUpdate()
	{
	}
	
	public override void OnAccelButton()
	{
		carScript.accel = 1;
	}

	public override void OffAccelButton()
	{
		carScript.accel = 0;
	}
}
