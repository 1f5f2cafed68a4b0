/*
 * Runs the pre-race phase of a race. On enable it sets the countdown length, which is longer in
 * tutorials. It also reattaches the ReadyCamera to the player car, reads that camera's animation
 * length and puts the UI into its pre-start state with a Skip button. Each Update first decides
 * whether the countdown phase is active; on the frame it becomes active, the race HUD appears and
 * Skip is hidden. The remaining camera animation time must reach zero before readyTime drains, and
 * the 3-2-1 panels are keyed off readyTime. At zero it marks the race started and hands over to
 * RaceControllerRunningScript via ChangeNext.
 */
using UnityEngine;

public class RaceControllerReadyScript : RaceControllerComponent
{
	/// <summary>
	/// スタート前時間
	/// </summary>
	protected const float StartReadyTime = 5f; 

	/// <summary>
	/// チュートリアル時の追加時間
	/// </summary>
	protected const float StartTutorialTime = 8f; 

	/// <summary>
	/// 次のシーケンスまでの時間
	/// </summary>
	protected float readyTime = 0; 

	/// <summary>
	/// カメラアニメーション時間
	/// </summary>
	protected float animTime = 0; 


	/// <summary>
	/// Last count panel shown (3, 2 or 1), so each panel and its sound are triggered once instead
	/// of every frame.
	/// </summary>
	int countDown = 0;
	/// <summary>
	/// Countdown state of the previous frame, used to detect the single frame on which the
	/// countdown begins.
	/// </summary>
	bool prevInCoundDown = false;


	StartCameraOffsetScript camScr;

	bool skipped = false;
	/// <summary>
	/// While set, or in a tutorial, the countdown starts only after Skip is pressed; otherwise it
	/// starts when the camera animation runs out.
	/// </summary>
	public static bool awaitSkipAlways = true;
	public static bool awaitSkipInLoop = true;

	public static bool isTutorial
	{
		get
		{
			if (GARRIREXRacing.instance == null || GARRIREXRacing.instance.nextRaceParameter == null)
			{
				return false;
			}
			if (GARRIREXRacing.isTestDrive)
			{
				return GARRIREXRacing.instance.nextRaceParameter.stageId == 10;
			}
			else if (GARRIREXRacing.instance.nextRaceParameter.story == null)
			{
				return false;
			}
			else return GARRIREXRacing.instance.nextRaceParameter.story.isTutorial;
		}

	
	}
	
	public override void OnEnable()
	{	
		skipped = false;

		if (isTutorial)
		{
			// Tutorial total is 13 seconds: the first 8 carry tutorial messages, the last 5 match
			// the normal start.
			readyTime = StartReadyTime + StartTutorialTime;
		}
		else
		{
			readyTime = StartReadyTime;
		}

		foreach (GameObject carCam in db.raceCameras)
		{
			Camera readyCamera = carCam.GetComponent<Camera>();
			if (readyCamera == null)
			{
				continue;
			}
			
			if (readyCamera.name == "ReadyCamera")
			{
				// Local pose is saved and restored so the camera keeps the same offset relative to
				// the player car as it had under its old parent.
				var pos = carCam.transform.localPosition;
				var rot = carCam.transform.localRotation;
				carCam.transform.parent = db.playerCar.transform;
				carCam.transform.localPosition = pos;
				carCam.transform.localRotation = rot;
				db.mainCamera = readyCamera;
				camScr = carCam.GetComponent<StartCameraOffsetScript>();
				if (camScr != null)
				{
					animTime = camScr.GetAnimationLength();
				}
				break;
			}
		}
		
		// UIの設定
		db.RaceUI.ScreenFadeIn(RaceUIScript.FadeLevel.BackStartGoal, 1.0f);
		
		// スキップボタンを有効化
		db.RaceUI.displayButton(RaceUIScript.Button.Skip, true);
		db.RaceUI.enableButton(RaceUIScript.Button.Skip, true);
		db.RaceUI.showTutorial(isTutorial);

		db.RaceUI.setPanelBeforeStart();
	}
	
	public override void Update()
	{
		// Evaluated before the Skip check below, so a Skip press is picked up by the edge
		// detection on the next frame.
		var inCountDown = inCoundDown();

		// Rising edge of the countdown: shows the race HUD, sets the rocket-start rpm window on
		// the tachometer, turns on drift guide lines and hides Skip.
		if (!prevInCoundDown && inCountDown)
		{
			db.RaceUI.displayButton(RaceUIScript.Button.Accel, true);
			db.RaceUI.displayTachoMeter(true);
            db.RaceUI.displayRaceTime(true);
			db.RaceUI.displayEnemyInfo(true);

			var playerCarScript = db.playerCar.GetComponent<CarScript>();
			if (playerCarScript != null)
			{
				db.RaceUI.setupTachoMeterWarningLamp(playerCarScript.rocketStartMinRpm, playerCarScript.rocketStartMaxRpm);
				//nitroが始まる前にcarScriptから取得していたnitroのパラメータをUIに送る（コード汚いけど）
				db.RaceUI.initNitro(playerCarScript.nitroRemainingCount,playerCarScript.nitroTime);
			}

			foreach (GameObject Line in db.driftGuideLineList)
			{
				Line.SetActive(true);
			}
			db.RaceUI.displayButton(RaceUIScript.Button.Skip, false);
			db.RaceUI.enableButton(RaceUIScript.Button.Skip, false);
		}
		prevInCoundDown = inCountDown;

		if (animTime > 0)
		{
			animTime -= Time.deltaTime;
		}
		else if(inCountDown)
		{
			// Here animTime is zero or slightly negative, so the frame's overshoot is also taken
			// off. E.g. animTime -0.01 and deltaTime 0.016 drop readyTime by 0.026, clamped at 0;
			// animTime is then cleared, so later frames drop by deltaTime only.
			readyTime = Mathf.Max(readyTime - (Time.deltaTime - animTime), 0);
			animTime = 0;
		}

		// Skip only counts before the countdown. It jumps the camera to its start view and zeroes
		// animTime, so readyTime drains from the next countdown frame.
		if (!inCountDown && db.RaceUI.isOnButton(RaceUIScript.Button.Skip))
		{
			skipped = true;

			if (camScr != null)
			{
				camScr.ChangeToStartCamera();
			}
			animTime = 0f;
			GARRIREXRacing.service.everyplayService.StartRecording();
            db.RaceUI.setPanelRaceMain();
		}

		if (inCountDown)
		{
			// raceStarted is set on the same frame the GO panel shows and the running phase takes
			// over.
			if (readyTime <= 0)
			{
				SoundManager.Play(SoundManager.SoundID.SE_SIGNAL_START);
				db.raceStarted = true;
				db.RaceUI.displayButton(RaceUIScript.Button.Accel, false);
				db.RaceUI.SetStartPanel(RaceUIScript.StartCountDown.StartGo);
				ChangeNext<RaceControllerRunningScript>();

				foreach (GameObject carCam in db.raceCameras)
				{
					Camera readyCamera = carCam.GetComponent<Camera>();
					if (readyCamera == null)
					{
						continue;
					}
				}
			}
			else
			{
				if (isTutorial)
				{
					// With 13 s total: message 0 while readyTime is above 9 (first 4 s), message 1
					// plus arrow while above 5 (next 4 s), then both hidden.
					if (readyTime > 5f + 4f) // race遷移から4秒間
					{
						db.RaceUI.displayTutorialMessage(true);
						db.RaceUI.setTutorialMessage(0);
					}
					else if (readyTime > 5f) // race遷移から8秒間
					{
						db.RaceUI.displayTutorialMessage(true);
						db.RaceUI.setTutorialMessage(1);
						db.RaceUI.displayTutorialArrowTopRight(true);
					}
					else
					{
						db.RaceUI.displayTutorialMessage(false);
						db.RaceUI.displayTutorialArrowTopRight(false);
					}
				}

				// readyTime <= 3f => タイマー全時間が3.0sならば、"3"　表示から
				bool changedRednerer = false;
				// No count panel is set above 3 s. Each step fires once thanks to the countDown
				// guard, and the countdown sound plays only on that change.
				if (readyTime <= 1)
				{
					if (countDown != 1)
					{
						db.RaceUI.SetStartPanel(RaceUIScript.StartCountDown.Start1);
						countDown = 1;
						changedRednerer = true;
					}
				}
				else if (readyTime <= 2)
				{
					if (countDown != 2)
					{
						db.RaceUI.SetStartPanel(RaceUIScript.StartCountDown.Start2);
						countDown = 2;
						changedRednerer = true;
					}
				}
				else if (readyTime <= 3)
				{
					if (countDown != 3)
					{
						db.RaceUI.SetStartPanel(RaceUIScript.StartCountDown.Start3);
						countDown = 3;
						changedRednerer = true;
					}
				}
				if (changedRednerer)
				{
					SoundManager.Play(SoundManager.SoundID.SE_SIGNAl_COUNTDOWN);
				}
			}
		}
	}

	private bool inCoundDown()
	{
		if (awaitSkipAlways || isTutorial)
		{
			return skipped;
		}
		else
		{
			return (animTime <= 0);
		}
	}

}
