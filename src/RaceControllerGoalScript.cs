/*
 * Runs the race's goal phase. On enable it fades the background and fills the shared race result
 * parameter from the player's race info, including a base64 ghost recording when the player drove
 * without AI. Update waits for the game time scale to return to 1, then, once the fade ends, shows
 * the win or lose panel; when that tween finishes or 5 s pass, it shows the result screen and the
 * Return button. Pressing Return fades the foreground and loads the next scene once that fade is
 * over. On the result screen the enemy time is its real goal time, or a projection if it has not
 * finished.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RaceControllerGoalScript : RaceControllerComponent {

	/// <summary>
	/// Scene loaded after the result screen is left.
	/// </summary>
	private string nextScene = "OutGame";
	/// <summary>
	/// fadeout marks that waiting has started, showResult that the result screen is shown, and
	/// endResult that Return was pressed; together they form a one-way sequence.
	/// </summary>
	private bool fadeout = false;
	private bool showResult = false;
	private bool endResult = false;
    private bool endShare = false;
	
	//for Fade Wait
	private bool beforeIsScreenFade = false;
	/// <summary>
	/// Seconds since the background fade ended. beforeIsScreenFade is set true when waiting starts,
	/// so the panel setup fires exactly once, on the first frame without a fade.
	/// </summary>
	private float fadeAfterTime = 0;

	public RaceControllerGoalScript() {}
	
	/// <summary>
	/// Results are computed here, so db.playerGoalTime and the player's race info must already be
	/// final when this phase is enabled.
	/// </summary>
	public override void OnEnable() {
		fadeout = false;
		
		db.RaceUI.displayButton( RaceUIScript.Button.Drift, false );
		db.RaceUI.displayButton( RaceUIScript.Button.Nitro, false );
		db.RaceUI.ScreenFadeOut( RaceUIScript.FadeLevel.BackStartGoal, 1f );
		
		this.SetupRaceResultParameter();
	}
	
	public override void Update() {
		if( !showResult ) {
			if( !fadeout ) {
				// Waiting starts only once the game runs at normal time scale again.
				if( db.gameTimeScale == 1f ) {
					fadeout = true;
					fadeAfterTime = 0;
					beforeIsScreenFade = true;
				}
			}
			else {
				bool fadeNow = db.RaceUI.isScreenFade( RaceUIScript.FadeLevel.BackStartGoal );
				
				if( !fadeNow ) {
					// Edge check: the panel, sound and result setup run once, on the frame the
					// fade goes from active to finished.
					if( beforeIsScreenFade && !fadeNow ) {
						if( db.playerWon ) {
							SoundManager.Play( SoundManager.SoundID.JNG_GOAL_WIN );
							db.RaceUI.SetGoalPanel( RaceUIScript.Goal.GoalWin );
						}
						else{
							SoundManager.Play( SoundManager.SoundID.JNG_GOAL_LOSE );
							db.RaceUI.SetGoalPanel( RaceUIScript.Goal.GoalLose );
						}
						db.RaceUI.StartGoalPanelTween();
						db.RaceUI.hideRaceUI();
						db.RaceUI.setPanelResult();
					}
					beforeIsScreenFade = fadeNow;
					
					fadeAfterTime += Time.deltaTime;
					// The result appears after 5 s, or sooner once the goal panel tween has
					// stopped.
					if( fadeAfterTime >= 5f || !db.RaceUI.isGoalPanelTween() ) {
						db.RaceUI.displayButton( RaceUIScript.Button.Return, true );
						db.RaceUI.enableButton( RaceUIScript.Button.Return, true );
						
						this.SetRaceUIResult();
						
						showResult = true;
					}

                    // These run every frame between the end of the fade and the result screen, not
                    // only once.
                    GARRIREXRacing.service.everyplayService.StopRecording();

                    if ( GARRIREXRacing.service.everyplayService.isShareGamePlay() ) {
                        db.RaceUI.displayButton( RaceUIScript.Button.Share, true );
                    }
                }
            }
        }
		else {
			if( !endResult ) {
				if( db.RaceUI.isOnButton( RaceUIScript.Button.Return ) ) {
					db.RaceUI.ScreenFadeOut( RaceUIScript.FadeLevel.Foreground, 0.5f );
					endResult = true;
				}
			}
			else {
				// The scene loads only after the foreground fade has finished.
				if( !db.RaceUI.isScreenFade( RaceUIScript.FadeLevel.Foreground ) ) {
					SceneManager.LoadScene( this.nextScene );
				}
			}
		}

		// Share is checked every frame in every phase, and it acts on button release.
		if ( db.RaceUI.isReleaseButton( RaceUIScript.Button.Share ) ) {
            GARRIREXRacing.service.everyplayService.ShowSharingModal();
		}
	}
	
	/// <summary>
	/// Fills the shared result parameter. The ghost string is also kept in the debug parameters,
	/// where CarMoveRaceScript's Ghost mode reads it.
	/// </summary>
	private void SetupRaceResultParameter() {
		var resultParameter = GARRIREXRacing.instance.raceResultParameter;
        var nowRaceParam = db.playerCar.GetComponent<RaceCarInformation>();
        var moveAdapter = db.playerCar.GetComponent<CarMoveRaceScript>();

        string ghostData = null;

        // ゴーストデータを生成する. AIや、前回のゴーストデータで走っている場合は生成しない.
        if ( (moveAdapter != null) && (nowRaceParam != null) && !moveAdapter.aiEnabled ) {
            // aiEnabled false means the player drove, so only player runs are recorded as ghosts.
            var newGhostData = new CarGhostData( nowRaceParam );
            var gdBinary = newGhostData.ExportBinary();
            ghostData = Convert.ToBase64String( gdBinary );

            if ( GARRIREXRacing.instance.debugParameters != null )
                GARRIREXRacing.instance.debugParameters.lastPlayerGhostDataBase64 = ghostData;
        }

        if( resultParameter != null ) {
            resultParameter.isWin = db.playerWon;
            resultParameter.isRocketStart = nowRaceParam.rocketStartResult;
            resultParameter.useNitro = nowRaceParam.nitroUseHistory.Count;

            resultParameter.numUltimate = 0;
            resultParameter.numExcellent = 0;
            resultParameter.numGood = 0;
            resultParameter.maxUltimateCombo = 0;
            // Counts consecutive Ultimate timings, and any other timing resets the run. Ultimate,
            // Ultimate, Good, Ultimate gives numUltimate 3 and maxUltimateCombo 2.
            int comboNow = 0;

            foreach ( var justPos in nowRaceParam.JustPosDataList ) {
                switch ( justPos.driftTiming ) {
                case RaceCarInformation.DriftTiming.Ultimate:
                    resultParameter.numUltimate++;
                    comboNow++;
                    if ( comboNow > resultParameter.maxUltimateCombo )
                        resultParameter.maxUltimateCombo = comboNow;
                    break;
                case RaceCarInformation.DriftTiming.Excellent:
                    resultParameter.numExcellent++;
                    comboNow = 0;
                    break;
                case RaceCarInformation.DriftTiming.Good:
                    resultParameter.numGood++;
                    comboNow = 0;
                    break;
                default:
                    comboNow = 0;
                    break;
                }
            }

            // The factor 3.6 converts m/s to km/h; the displayed value in makeCarResultInfo also
            // applies SPEEDMAG.
            resultParameter.maxSpeed = nowRaceParam.maxSpeed * 3.6f;
            resultParameter.timeTo100 = nowRaceParam.timeTo100kmh;
            resultParameter.goalTime = db.playerGoalTime;
            resultParameter.ghostData = ghostData;
        }
    }

    /// <summary>
    /// Builds the result screen: player time and corners, then an enemy time that is either real or
    /// projected.
    /// </summary>
    private void SetRaceUIResult() {
        var raceResult = new RaceUIScript.ResultInfo();
        this.makeCarResultInfo( db.playerGoalTime, db.playerCar.GetComponent<RaceCarInformation>(), ref raceResult.playerResult );
        this.makeCornerResultInfo( db.playerCar.GetComponent<RaceCarInformation>(), out raceResult.cornerResult );
        //enemy
        float time = ( db.enemyGoaled ) ? db.enemyGoalTime : db.enemyPredictionGoalTime;
        float enemy_time = db.enemyGoalTime;

        // Projection: the player's section time at the enemy's remaining length is subtracted from
        // the player's goal time, then scaled by the player's average speed over the enemy's
        // current speed. Example: goal 60, section 50, so 10 s left; average 40 and enemy speed 20
        // give p = 20; raceTime 55 gives 75, and the shown time is the smaller of 75 and the
        // database prediction.
        if ( !db.enemyGoaled ) {
            var enemyCarInfo = db.enemyCar.GetComponent<RaceCarInformation>();
            var enemyRemainLength = enemyCarInfo.GetRemainLength();
            var enemyNowSpeed = enemyCarInfo.nowSpeed;

            var masterController = RaceControllerComponent.masterController;

            var player_info = masterController.GetPlayerInfo( enemyRemainLength );
            var player_averageSpeed = player_info[ 0 ];
            var player_averageSection = player_info[ 1 ];
            var player_remainGoalTime = db.playerGoalTime - player_averageSection;

            // At zero or negative speed the projection is skipped and the prediction is used.
            if ( enemyNowSpeed > 0 ) {
                float p = player_remainGoalTime * player_averageSpeed / enemyNowSpeed;
                float final = db.raceTime + p;
                enemy_time = Mathf.Min( final, time );
            }
            else {
                enemy_time = time;
            }
        }

        makeCarResultInfo( enemy_time, db.enemyCar.GetComponent<RaceCarInformation>(), ref raceResult.enemyResult );

        db.RaceUI.setupRaceResult( raceResult );
    }

    private void makeCarResultInfo( float time, RaceCarInformation raceCarInfo, ref RaceUIScript.ResultInfo.RaceCarResult result ) {
        result.time = time;
        // Speed scaled by SPEEDMAG and 3.6 for display; time to 100 is copied unchanged.
        result.maxSpeed = raceCarInfo.maxSpeed * RaceCarInformation.SPEEDMAG * 3.6f;
        result.timeTo100 = raceCarInfo.timeTo100kmh;
    }

    /// <summary>
    /// One item per corner: In comes from the drift-on result and Out from the drift-off result,
    /// both written in place through ref into the array elements.
    /// </summary>
    private void makeCornerResultInfo( RaceCarInformation raceCarInfo, out RaceUIScript.CornerResultItem[] cornerResult ) {
        int numberOfCorner = raceCarInfo.GetNumberOfCorner();
        cornerResult = new RaceUIScript.CornerResultItem[ numberOfCorner ];
        for ( int i = 0; i < numberOfCorner; ++i ) {
            makeDriftResultInfo( raceCarInfo.GetDriftOnResult( i ), ref cornerResult[ i ].In );
            makeDriftResultInfo( raceCarInfo.GetDriftOffResult( i ), ref cornerResult[ i ].Out );
        }
    }

    private void makeDriftResultInfo( RaceCarInformation.JustPosData data, ref RaceUIScript.DriftResultItem result ) {
        result.diffDistance = (float)data.distance;
        result.evalution = Conv2EvalDrift( data );
    }

    /// <summary>
    /// One-to-one mapping of timings; any other value becomes None.
    /// </summary>
    private RaceUIScript.EvalDrift Conv2EvalDrift( RaceCarInformation.JustPosData data ) {
        switch ( data.driftTiming ) {
        case RaceCarInformation.DriftTiming.Early:      return RaceUIScript.EvalDrift.Early;
        case RaceCarInformation.DriftTiming.Good:       return RaceUIScript.EvalDrift.Good;
        case RaceCarInformation.DriftTiming.Excellent:  return RaceUIScript.EvalDrift.Excellent;
        case RaceCarInformation.DriftTiming.Ultimate:   return RaceUIScript.EvalDrift.Ultimate;
        case RaceCarInformation.DriftTiming.Late:       return RaceUIScript.EvalDrift.Late;
        default:                                        return RaceUIScript.EvalDrift.None;
        }
    }
}
