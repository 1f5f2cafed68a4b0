/*
 * Runs the racing phase after the countdown. OnEnable clears the per-race latches and shows the
 * steering wheel, the navigation and, if unlocked, the nitro button. Each Update reads the player
 * and enemy car components and pushes their state to the race UI. That state covers steering wheel
 * angle, nitro gauges, drift timing evaluations, rocket-start success, checkpoint time gaps
 * against the enemy and course progress. Drift evaluations and rocket-start success are latched so
 * each shows once until reset. Within 30 m of the goal the background music is stopped.
 */
using UnityEngine;


public class RaceControllerRunningScript : RaceControllerComponent
{
    /// <summary>
    /// Last drift-on and drift-off results reported. While one is not None, new results of that
    /// kind are ignored until it is reset to None.
    /// </summary>
    private RaceCarInformation.DriftTiming prevDriftOnTimingResult;
    private RaceCarInformation.DriftTiming prevDriftOffTimingResult;
    /// <summary>
    /// Ensures the rocket-start success message is shown once per race.
    /// </summary>
    private bool rocketStart = false;

	public override void OnEnable()
	{
        prevDriftOnTimingResult = prevDriftOffTimingResult = RaceCarInformation.DriftTiming.None;

        rocketStart = false;
        currentCheckPointId = 0;

        RaceUIScript ui = db.RaceUI;

        ui.displaySteeringWheel(true);

		if (GARRIREXRacing.instance != null && GARRIREXRacing.instance.nextRaceParameter.unlockNitro)
		{
			ui.displayButton (RaceUIScript.Button.Nitro, true);
		}
        ui.displayNavigation(true);
	}


	public override void OnDisable()
	{
	}

    /// <summary>
    /// Index of the next checkpoint whose times are compared between player and enemy.
    /// </summary>
    private int currentCheckPointId = 0;

	public override void Update()
	{
		var playerCarObject = db.playerCar;
		var enemyCarObject = db.enemyCar;

		CarScript playerCarScript = null;
		RaceCarInformation playerRaceInfo = null;
		CarScript enemyCarScript = null;
		RaceCarInformation enemyRaceInfo = null;

        if (playerCarObject != null)
        {
            playerCarScript = playerCarObject.GetComponent<CarScript>();
			playerRaceInfo = playerCarObject.GetComponent<RaceCarInformation>();
        }
		if (enemyCarObject != null)
		{
			enemyCarScript = enemyCarObject.GetComponent<CarScript>();
			enemyRaceInfo = enemyCarObject.GetComponent<RaceCarInformation>();
		}

		if (playerCarScript != null && playerRaceInfo != null)
		{
            RaceUIScript ui = db.RaceUI;
			CarMoveRaceScript moveScript = playerCarScript.GetComponent<CarMoveRaceScript>();

			float handle;
			// In curve mode the wheel turns to twice the drift angle only while Drift is held or
			// AI drives; otherwise it stays centred.
			if (playerRaceInfo.isCurveMode)
			{
				ui.enableButton(RaceUIScript.Button.Drift, true);
				handle = playerRaceInfo.nowDriftAngle * 2f;
                if (ui.isOnButton(RaceUIScript.Button.Drift) || (moveScript.aiEnabled))
                {
                    handle = playerRaceInfo.nowDriftAngle * 2f;
                }
                else
                {
                    handle = 0f;
                }
			}
			else
			{
				ui.enableButton(RaceUIScript.Button.Drift, false);
				handle = 0f;
			}

            ui.updateSteeringWheel(handle);

            if (playerCarScript.isInUseNitro)
            {
                // The count passed to the UI while nitro is active is one higher than
                // nitroRemainingCount.
                ui.enableUseNitro(playerCarScript.nitroRemainingCount + 1, playerCarScript.nitroRemainingTime);
            }
            else
            {
                ui.disableUseNitro(playerCarScript.nitroRemainingCount);
            }

			if(playerCarScript.isCheckPoint)
			{
				ui.chargeNitro(playerCarScript.nitroRemainingCount);
				// The checkpoint flag is cleared after use so the nitro charge is sent once per
				// checkpoint.
				playerCarScript.isCheckPoint = false;
			}

            // The latches reset only when the current move script is not a curve script, so each
            // curve yields at most one drift-on and one drift-off evaluation.
            var CurveMoveScript = moveScript.currentMoveScript as CarMoveCurveScript;
            if (CurveMoveScript != null)
            {
                UpdateDriftTiming(ref prevDriftOnTimingResult, CurveMoveScript.driftOnTimingResult, CurveMoveScript.driftOnDistanceResult);
                UpdateDriftTiming(ref prevDriftOffTimingResult, CurveMoveScript.driftOffTimingResult, CurveMoveScript.driftOffDistanceResult);
            }
            else
            {
                prevDriftOnTimingResult = RaceCarInformation.DriftTiming.None;
                prevDriftOffTimingResult = RaceCarInformation.DriftTiming.None;
            }

			if(playerCarScript.isInUseRocketStartNitro && rocketStart == false) //ロケットスタート成功判定
			{
				ui.successRocketStart();
				rocketStart = true;
			}

            if (enemyCarScript != null)
            {
                ui.setEnemyUseNitro(enemyCarScript.isInUseNitro);
            }

            float[] plCheckPoints = playerRaceInfo.CheckPointTimes;
            // Without enemy info an empty array is used, so the comparison below never runs.
            float[] eneCheckPoints = enemyRaceInfo != null ? enemyRaceInfo.CheckPointTimes : new float[0];

            if (currentCheckPointId < plCheckPoints.Length && currentCheckPointId < eneCheckPoints.Length)
            {
                // A time of 0 means that checkpoint isn't passed yet. The gap is sent only once
                // both cars have a time, then the index advances by one. E.g. player 12.4 and
                // enemy 12.1 send +0.3.
                if ((0f != plCheckPoints[currentCheckPointId]) && (0f != eneCheckPoints[currentCheckPointId]))
                {
                    ui.SetCheckPointTimeDiff(plCheckPoints[currentCheckPointId] - eneCheckPoints[currentCheckPointId]);
                    currentCheckPointId++;
                }
            }

			var startPosRate = playerRaceInfo.startPosRate;
			var goalPosRate = playerRaceInfo.goalPosRate;
			var nosePosRate = playerRaceInfo.nowNosePosRate;

			// Progress from start to goal as a fraction, e.g. start 0.1, goal 0.9, nose 0.5 gives
			// 0.5.
			ui.updateCarPosition((nosePosRate - startPosRate) / (goalPosRate - startPosRate));
		}
        // Runs even when the player checks above failed. Missing info yields float.MaxValue, so
        // music is never stopped then; once under 30 m, StopBGM is called every frame.
        if (GetGoalRemainingDistance(playerRaceInfo) < 30f)
        {   // 最終周回で、ゴール30m前で残り30mとしている
            SoundManager.StopBGM();
        }
    }

    private float GetGoalRemainingDistance(RaceCarInformation raceCarInfo)
    {
        float dist = float.MaxValue;
        if(raceCarInfo)
        {
            // Remaining distance along the course, e.g. rate 0.98 on a 1000 m course gives 20 m.
            dist = (1.0f - raceCarInfo.GetCoursePositionRate()) * raceCarInfo.GetCourceLength();
        }
        return dist;
    }

    private void UpdateDriftTiming(ref RaceCarInformation.DriftTiming prev, RaceCarInformation.DriftTiming current, float dist)
    {
        // Reports only on the change from None to a result, then latches that result.
        if ((prev == RaceCarInformation.DriftTiming.None) && (current != RaceCarInformation.DriftTiming.None))
        {
            UpdateDriftTimingPub(current, dist);
            prev = current;
        }
    }

    static public void UpdateDriftTimingPub(RaceCarInformation.DriftTiming current, float dist)
    {
        if (current != RaceCarInformation.DriftTiming.None)
        {
            RaceUIScript.EvalDrift dr = RaceUIScript.EvalDrift.None;
            // Maps each timing to the matching UI evaluation. Any other value stays EvalDrift.None
            // but is still sent with the distance.
            switch (current)
            {
                case RaceCarInformation.DriftTiming.Early:
                    dr = RaceUIScript.EvalDrift.Early;
                    break;
                case RaceCarInformation.DriftTiming.Good:
                    dr = RaceUIScript.EvalDrift.Good;
                    break;
                case RaceCarInformation.DriftTiming.Excellent:
                    dr = RaceUIScript.EvalDrift.Excellent;
                    break;
                case RaceCarInformation.DriftTiming.Ultimate:
                    dr = RaceUIScript.EvalDrift.Ultimate;
                    break;
                case RaceCarInformation.DriftTiming.Late:
                    dr = RaceUIScript.EvalDrift.Late;
                    break;
            }
            db.RaceUI.SetDriftDiff(dist, dr);
        }
    }
}
