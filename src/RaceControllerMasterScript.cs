/*
 * Runs the race scene each frame: it swaps in and drives the current RaceControllerComponent
 * phase, then reads the path events the player's car crossed since the last frame to switch
 * cameras, start slow motion, queue tutorial messages and toggle UI hints. It also detects goals
 * and picks the winner, predicts the enemy's goal time, samples the player's progress into a
 * LinearTable for later lookup, and eases Time.timeScale toward a target set through
 * SetGameTimeScale. State is shared through the RaceDatabase on the same object and a few static
 * fields. Phase changes requested with ChangeNext take effect on the next Update.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;

[RequireComponent(typeof(RaceDatabase))]
public class RaceControllerMasterScript : MonoBehaviour
{
	/// <summary>
	/// Minimum gap, in scaled seconds of Time.time, between two samples written to lt while the
	/// player races.
	/// </summary>
	private const float LT_PERIOD = 0.2f;
	/// <summary>
	/// Extra debug text that OnGUI shows only when it is not empty.
	/// </summary>
	static public string optionLabel = string.Empty;
	/// <summary>
	/// When true, Start destroys every GameObject it finds except this one and the GARRIREXRacing
	/// instance's object, before it builds the race UI.
	/// </summary>
	public bool isInitialClean = true;
	public RaceDatabase dataBase;
	/// <summary>
	/// Set after the player goals so that engine sounds are stopped only once.
	/// </summary>
	private bool engineStopped = false;
	/// <summary>
	/// Update compares these two by reference. When nextComponent differs, Update disables the old
	/// phase and enables the new one before updating it.
	/// </summary>
	private RaceControllerComponent nowComponent = null;
	private RaceControllerComponent nextComponent = null;
	/// <summary>
	/// Starts at -1 so the first sample after the race starts is taken at once, because Time.time
	/// minus -1 already exceeds LT_PERIOD.
	/// </summary>
	private float lt_savetime = -1;
	/// <summary>
	/// Set and cleared by the OnJust and OffJust path events. It is static so other scripts can
	/// read it, and Awake resets it because statics outlive a scene.
	/// </summary>
	static public bool justing = false;
	/// <summary>
	/// Progress samples keyed by negated remaining length, so the keys grow as the player nears the
	/// goal. They are read back through GetPlayerInfo and GetLinearTableCount.
	/// </summary>
	private LinearTable lt;

	/// <summary>
	/// Only records the new phase. The switch, with OnDisable on the old phase and OnEnable on the
	/// new one, happens at the start of the next Update.
	/// </summary>
	public void ChangeNext<T>() where T : RaceControllerComponent,new()
	{
		nextComponent = new T();
	}


	public void OnEnable()
	{
		if(RaceDatabase.instance!=null){
		}
	}
	
	public void OnDisable()
	{
		if(RaceDatabase.instance!=null){
		}
	}
	
	public void Awake()
	{
		dataBase = GetComponent<RaceDatabase>();
		// These static hooks let phase components and the slow-motion script reach this controller
		// without a lookup.
		RaceControllerComponent.masterController = this;
		RaceControllerSlowMotionScript.masterController = this;
		RaceControllerMasterScript.justing = false;
	}
	public void Start()
	{
		lt = new LinearTable(600);

		if(isInitialClean){
			// The UI is instantiated below, after this list is taken, so it is not among the
			// destroyed objects.
			GameObject[] delObjects = (GameObject[])FindObjectsOfType(typeof(GameObject));
			foreach(GameObject i in delObjects){
				if(i != GARRIREXRacing.instance.gameObject && i != this.gameObject){
					Destroy(i);
				}
			}
		}

		dataBase.uiMainObject = Instantiate(dataBase.uiMainPrefab) as GameObject;
		RaceUIScript raceUI = dataBase.RaceUI;
		raceUI.distanceUnit = OutGamePlayerPrefs.distanceUnit;
		CarMoveCurveScript.initDebugMsg();
		// The first phase; it becomes active on the first Update.
		ChangeNext<RaceControllerSceneInitScript>();
	}
	public void Update()
	{
		if(nextComponent != nowComponent){
			if(nowComponent != null){
				nowComponent.OnDisable();
			}
			nowComponent = nextComponent;
			if(nowComponent != null){
				nowComponent.OnEnable();
			}
		}
		if(nowComponent != null){
			nowComponent.Update();
		}

		// get player's car
		GameObject playerCarGO = GameObject.FindGameObjectWithTag("Player");
		CarScript playerCarScript = null;
		if(playerCarGO!=null){
			playerCarScript = playerCarGO.GetComponent<CarScript>();
		}

		// Camera and slow-motion events are read before CheckGoal. The goal flag that CheckGoal
		// sets is then used in this same Update by SlowMotionUpdate and by the timer display.
		CheckChangeCamera(playerCarScript);
		CheckGoal();
		UpdateEvent();
		RaceControllerSlowMotionScript.SlowMotionUpdate(dataBase.playerGoaled);
		// After the goal the timer stays on the player's goal time, while raceTime keeps counting.
		if(dataBase.playerGoaled){
			dataBase.RaceUI.setRaceTime(dataBase.playerGoalTime);
		}else{
			dataBase.RaceUI.setRaceTime(dataBase.raceTime);
		}
		// Accumulates scaled deltaTime, so slow motion also slows the race clock.
		if(dataBase.raceStarted){
			dataBase.raceTime += Time.deltaTime;
		}
		if(playerCarScript!=null){
			// Multiplying by 3.6 turns metres per second into km/h. For example, 20 m/s with a
			// SPEEDMAG of 1 shows 72.
			dataBase.RaceUI.updateSpeedMeter((playerCarScript.speed) * RaceCarInformation.SPEEDMAG * 3.6f);
			dataBase.RaceUI.updateTachoMeter(playerCarScript.engine.EngineRpm);
		}

		// エンジン音停止
		if(dataBase.playerGoaled == true && engineStopped == false){
			// Both the Player- and the Enemy-tagged car are silenced; a missing car or CarScript
			// is skipped.
			GameObject enemyCarGO = GameObject.FindGameObjectWithTag("Enemy");
			GameObject[] carArray = {playerCarGO, enemyCarGO};
			foreach(GameObject carGO in carArray){
				if(carGO!=null){
					playerCarScript = carGO.GetComponent<CarScript>();
					if(playerCarScript!=null){
						playerCarScript.StopEngineSound();
					}
				}
			}
			engineStopped = true;
		}
		
		
		// 敵タイムの更新
		if(dataBase.raceStarted && dataBase.enemyGoaled == false){
			// Refreshed every frame until the enemy goals, after which the last prediction is
			// kept.
			dataBase.enemyPredictionGoalTime = CalcPredictionGoalTime(dataBase.enemyCar);
		}
		
		
		// プレイヤーデータの蓄積
		if(dataBase.raceStarted && dataBase.playerGoaled == false){
			float now = Time.time;
			// Sampling is throttled by scaled time, so during slow motion the samples are further
			// apart in real time.
			if(now - lt_savetime > LT_PERIOD){
				lt_savetime = now;
				RaceCarInformation raceCarInformation = dataBase.playerCar.GetComponent<RaceCarInformation>();
				float length = raceCarInformation.GetRemainLength();
				// The length is negated so that later samples get larger keys; GetPlayerInfo
				// negates again for the lookup.
				lt.Add(-length, raceCarInformation.nowSpeed, dataBase.raceTime);
			}
		}

		// Each frame moves gameTimeScale by the fraction gameTimeScaleSlerpSpeed of the remaining
		// gap. For example, going from 1 to 0.2 at 0.5 gives 0.6, 0.4, 0.3 and so on, until the
		// gap is under 0.001 and the value snaps to the target. A speed of 1 closes the gap in one
		// frame, and clamping keeps a step from overshooting.
		float deltaTimeScale = dataBase.targetGameTimeScale - dataBase.gameTimeScale;
		if(deltaTimeScale != 0){
			dataBase.gameTimeScaleSlerpSpeed = Mathf.Clamp01(dataBase.gameTimeScaleSlerpSpeed);
			if(Mathf.Abs(deltaTimeScale) < 0.001f){
				dataBase.gameTimeScale = dataBase.targetGameTimeScale;
			}else{
				dataBase.gameTimeScale += deltaTimeScale * dataBase.gameTimeScaleSlerpSpeed;
			}
			// Assigned only while the gap is non-zero; once the scale has settled, this method
			// leaves Time.timeScale untouched.
			Time.timeScale = dataBase.gameTimeScale;
		}
	}
	/// <summary>
	/// Applies the tutorial, autopilot, handle-hint and checkpoint events the player's car crossed
	/// this frame, then runs the tutorial queue. One message shows at a time, and it ends when its
	/// real-time duration runs out or on a Drift button edge that matches its trigger.
	/// </summary>
	protected void UpdateEvent()
	{
		bool handleStatusChanged = true;

		GameObject playerCarGO = dataBase.playerCar;
		if(playerCarGO!=null){
			RaceCarInformation raceCarInformation = playerCarGO.GetComponent<RaceCarInformation>();
			if(raceCarInformation!=null){
				PathScript pathData = raceCarInformation.path;
				if(pathData != null){
					// Returns the event points between the previous and the current path rate of
					// the car; null means there are none.
					PathDataScript.EventsPoint[] points = pathData.FindPointSubsRateBetween( raceCarInformation.beforeRate, raceCarInformation.nowRate );
					if(points != null){
						foreach(PathDataScript.EventsPoint point in points){
							List<PathDataScript.Event> eventsInPoint = point.events;
							foreach(PathDataScript.Event ev in eventsInPoint){
								switch(ev.id){
								case PathDataScript.EventID.TutorialMessage:{
									TutorialWork tw = new TutorialWork();
									tw.messageNo = ev.tutorialMessageNo;
									tw.tutorialMessageTime = ev.tutorialMessageTime;
									tw.tutorialMessageSlowRatio = ev.tutorialMessageSlowRatio;
									tw.enableTutorialFinger = ev.tutorialDisplayFinger;
									tw.tutorialMessageTrigger = (PathDataScript.Event.ToturialMessageTrigger)ev.tutorialMessageTrigger;


									// The optional arrow object is searched for by name among all
									// children of the Stage-tagged object, inactive ones included.
									// The first match wins, and its current height is saved as the
									// base for the bobbing below.
									if(ev.tutorialMessageEnableAllowName != null && ev.tutorialMessageEnableAllowName.Length != 0){
										// get stage
										GameObject stage = GameObject.FindGameObjectWithTag("Stage");
										if(stage != null){
											Transform[] trArray = stage.GetComponentsInChildren<Transform>(true);
											foreach(Transform tr in trArray){
												if(tr.gameObject.name == ev.tutorialMessageEnableAllowName){
													tw.tutorialAllowObject = tr.gameObject;
													tw.tutorialAllowObjectY = tw.tutorialAllowObject.transform.position.y;
													break;
												}
											}
										}
									}

									// Queued rather than shown at once, so messages reached in the
									// same frame, or while another message is up, appear one after
									// another.
									tutorialQue.Add(tw);
									}break;
								// Disables steering input, shows the autopilot message and turns
								// on the car's AI; TutorialEndPlayerAI reverses all three.
								case PathDataScript.EventID.TutorialBeginPlayerAI:{
									CarMoveRaceScript carMoveRaceScript = playerCarGO.GetComponent<CarMoveRaceScript>();
									dataBase.RaceUI.enableSteeringWheelCollider(false);
									dataBase.RaceUI.displayTutorialAutopilotMessage(true);
									if(carMoveRaceScript!=null){
										carMoveRaceScript.EnableAI();
									}
									}break;
								case PathDataScript.EventID.TutorialEndPlayerAI:{
									CarMoveRaceScript carMoveRaceScript = playerCarGO.GetComponent<CarMoveRaceScript>();
									dataBase.RaceUI.enableSteeringWheelCollider(true);
									dataBase.RaceUI.displayTutorialAutopilotMessage(false);
									if(carMoveRaceScript!=null){
										carMoveRaceScript.DisableAI();
									}
									}break;
								// Handle hints appear only when the next race's parameters enable
								// handleTouch.
								case PathDataScript.EventID.HandleHoldBegin:{
									if(GARRIREXRacing.instance.nextRaceParameter.handleTouch == true){
										dataBase.RaceUI.displayHandleHoldMessage(true);
										dataBase.RaceUI.displayHandleHold(true);
									}
									}break;
								case PathDataScript.EventID.HandleHoldEnd:{
									if(GARRIREXRacing.instance.nextRaceParameter.handleTouch == true){
										dataBase.RaceUI.displayHandleHoldMessage(false);
										dataBase.RaceUI.displayHandleHold(false);
									}
									}break;
								case PathDataScript.EventID.HandleReleaseBegin:{
									if(GARRIREXRacing.instance.nextRaceParameter.handleTouch == true){
										dataBase.RaceUI.displayHandleReleaseMessage(true);
										// Started by name, so the string must match the
										// ReleaseMessage coroutine. It hides the message after 1.8
										// scaled seconds even if HandleReleaseEnd never arrives.
										StartCoroutine("ReleaseMessage");
									}
									}break;
								case PathDataScript.EventID.HandleReleaseEnd:{
									if(GARRIREXRacing.instance.nextRaceParameter.handleTouch == true){
										dataBase.RaceUI.displayHandleReleaseMessage(false);
									}
									}break;
									case PathDataScript.EventID.CheckPoint:{
									CarScript playerCarScript = dataBase.playerCar.GetComponent<CarScript>();
									if(playerCarScript != null){
										playerCarScript.isCheckPoint = true;
										// A checkpoint flags the car and calls ChargeNitro with 3.
										playerCarScript.ChargeNitro(3);
									}
								}break;
								}
							}
						}
					}
				}
			}
		}

		// Starts the next queued message if none is showing, so a message queued above appears in
		// this same frame.
		CheckTutorialQue();
		if(currentTutorialWork != null){
			// The message duration uses realtimeSinceStartup, so the slowed time scale the message
			// applies does not stretch it.
			bool endTutorial = false;

			// time
			endTutorial |= currentTutorialWork.tutorialMessageEndTime < Time.realtimeSinceStartup;
			
			// down or release
			if(beforeHandleOn != dataBase.RaceUI.isOnButton(RaceUIScript.Button.Drift)){
				// beforeHandleOn holds last frame's Drift state, so only an edge counts here: a
				// Down trigger ends on press and a Release trigger ends on let-go. Any other
				// trigger ends only on the timer.
				if(currentTutorialWork.tutorialMessageTrigger == PathDataScript.Event.ToturialMessageTrigger.Down){
					if(dataBase.RaceUI.isOnButton(RaceUIScript.Button.Drift)){
						endTutorial |= handleStatusChanged;
					}
				}else if(currentTutorialWork.tutorialMessageTrigger == PathDataScript.Event.ToturialMessageTrigger.Release){
					if(!dataBase.RaceUI.isOnButton(RaceUIScript.Button.Drift)){
						endTutorial |= handleStatusChanged;
					}
				}
			}
			
			if(endTutorial){
				// The time scale returns to 1 in a single step, because a slerpSpeed of 1 closes
				// the whole gap.
				SetGameTimeScale(1.0f, 1.0f);
				dataBase.RaceUI.displayTutorialMessage(false);
				SoundManager.MuteLoopSe(false);
				if(currentTutorialWork.tutorialAllowObject != null){
					currentTutorialWork.tutorialAllowObject.SetActive(false);
					currentTutorialWork.tutorialAllowObject = null;
				}

				// pressSteeringWheel is called only when the finger display has to change; after
				// that, the display is set to the work item's choice.
				if(dataBase.RaceUI.isDisplayTutorialFinger() != currentTutorialWork.enableTutorialFinger){
					dataBase.RaceUI.pressSteeringWheel(currentTutorialWork.enableTutorialFinger);
				}
				dataBase.RaceUI.displayTutorialFinger(currentTutorialWork.enableTutorialFinger);
				currentTutorialWork = null;
				// Lets the next queued message start immediately instead of a frame later.
				CheckTutorialQue();
			}else{
				// tutorial allow object vibrates
				if(currentTutorialWork.tutorialAllowObject != null){
					Vector3 pos = currentTutorialWork.tutorialAllowObject.transform.position;
					// Bobs around the saved height in real time, with an amplitude of 1/3 unit and
					// a period of 2π/3, about 2.1 seconds.
					pos.y = currentTutorialWork.tutorialAllowObjectY + Mathf.Sin(Time.realtimeSinceStartup * 3) / 3;
					currentTutorialWork.tutorialAllowObject.transform.position = pos;
				}
				
				// slow time
				SetGameTimeScale(currentTutorialWork.tutorialMessageSlowRatio, 1.0f);
			}
		}
		
		// Stored last so the next call can detect a press or release edge.
		beforeHandleOn = dataBase.RaceUI.isOnButton(RaceUIScript.Button.Drift);
	}
	
	/// <summary>
	/// One queued tutorial message with its display settings. CheckTutorialQue fills in
	/// tutorialMessageEndTime when it starts the message.
	/// </summary>
	protected class TutorialWork {
		public int messageNo;
		public float tutorialMessageTime;
		public float tutorialLastRealtimeSinceStartup;
		public GameObject tutorialAllowObject;
		public float tutorialAllowObjectY;
		public bool enableTutorialFinger;
		public PathDataScript.Event.ToturialMessageTrigger tutorialMessageTrigger;
		public float tutorialMessageEndTime;
		/// <summary>
		/// The default of 1 means the game does not slow down while the message shows.
		/// </summary>
		public float tutorialMessageSlowRatio = 1.0f;
	}

	protected List<TutorialWork> tutorialQue = new List<TutorialWork>();
	protected TutorialWork currentTutorialWork = null;
	protected bool beforeHandleOn;

	private IEnumerator ReleaseMessage()
	{
		yield return new WaitForSeconds(1.8f);
		dataBase.RaceUI.displayHandleReleaseMessage(false);
	}

	/// <summary>
	/// When no message is active, takes the oldest queued one, shows it, mutes looping sound
	/// effects, sets its real-time end and activates its arrow object. With an empty queue it does
	/// nothing.
	/// </summary>
	protected void CheckTutorialQue(){
		if(currentTutorialWork == null && tutorialQue.Count != 0){
			// initialize
			currentTutorialWork = tutorialQue[0];
			tutorialQue.Remove(currentTutorialWork);
			
			dataBase.RaceUI.setTutorialMessage(currentTutorialWork.messageNo);
			dataBase.RaceUI.displayTutorialMessage(true);
			SoundManager.MuteLoopSe(true);
			currentTutorialWork.tutorialMessageEndTime = Time.realtimeSinceStartup;
			currentTutorialWork.tutorialMessageEndTime += currentTutorialWork.tutorialMessageTime;

			if(currentTutorialWork.tutorialAllowObject != null){
				currentTutorialWork.tutorialAllowObject.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Scans the same crossed event range as UpdateEvent, but handles the camera, slow-motion and
	/// just-timing events.
	/// </summary>
	protected void CheckChangeCamera(CarScript carScript)
	{
		// find next events
		GameObject playerCarGO = dataBase.playerCar;
		if(playerCarGO!=null){
			RaceCarInformation raceCarInformation = playerCarGO.GetComponent<RaceCarInformation>();
			if(raceCarInformation!=null){
				PathScript pathData = raceCarInformation.path;
				if(pathData != null){
					PathDataScript.EventsPoint[] points = pathData.FindPointSubsRateBetween( raceCarInformation.beforeRate, raceCarInformation.nowRate );
					if(points != null){
						foreach(PathDataScript.EventsPoint point in points){
							List<PathDataScript.Event> eventsInPoint = point.events;
							foreach(PathDataScript.Event ev in eventsInPoint){
								if(ev.id == PathDataScript.EventID.ChangeCamera){
									// Only events without a partner switch the camera here. A
									// camera whose name ends in _goal also hides the navigation.
									if(ev.partner == null){
										if(ev.cameraName.EndsWith("_goal")){
											dataBase.RaceUI.displayNavigation(false);
										}
										changeToProductionCamera(ev);
									}
								}else if(ev.id == PathDataScript.EventID.SlowMotionIn){
									bool isSlowing = false;
									if(carScript != null){
										if(carScript.speed > 0){
											float speedReal = carScript.getRealSpeed();
											// 0.2777778 is 1/3.6 and turns the event's km/h into
											// m/s. For example, 180 km/h is 50 m/s, so at a real
											// speed of 25 m/s SlowMotionIn gets a ratio of 2. A
											// stopped or reversing car skips slow motion.
											float prevSpeedReal = ev.slowMotionInitialSpeed * 0.2777778f;
											if(speedReal > 0){
												// This flag is read before SlowMotionIn and picks
												// the sound below: the slow-mode sound if slow
												// motion is enabled, otherwise the goal-pass sound.
												// Looping sounds are muted either way.
												isSlowing = RaceControllerSlowMotionScript.enable;
												RaceControllerSlowMotionScript.SlowMotionIn(prevSpeedReal / speedReal, ev.slowMotionThrottleRate, ev.slowMotionInEdge);
											}
										}
									}
									SoundManager.MuteLoopSe(true);
									if(isSlowing){
										SoundManager.Play(SoundManager.SoundID.SE_SLOW_MODE);
									}else{
										SoundManager.Play(SoundManager.SoundID.SE_GOAL_PASS);
									}
								}else if(ev.id == PathDataScript.EventID.SlowMotionOut){
									// Ends slow motion and unmutes the looping sounds that were
									// muted on the way in.
									RaceControllerSlowMotionScript.SlowMotionOut(ev.slowMotionOutEdge);
									SoundManager.MuteLoopSe(false);
								}else if(ev.id == PathDataScript.EventID.OnJust){
									RaceControllerMasterScript.justing = true;
								}else if(ev.id == PathDataScript.EventID.OffJust){
									RaceControllerMasterScript.justing = false;
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns false without switching only when debug parameters exist, production cameras are
	/// turned off there and the event uses one. Otherwise it returns true, whatever changeCamera
	/// reports.
	/// </summary>
	public bool changeToProductionCamera(PathDataScript.Event e)
	{
		if(GARRIREXRacing.instance.debugParameters != null && GARRIREXRacing.instance.debugParameters.isUseProductionCamera == false && e.productionCamera == true){
			return false;
		}
		changeCamera(e.cameraName);
		return true;
	}

	/// <summary>
	/// Picks the first camera in raceCameras with this name, makes it the active MainCamera and
	/// deactivates the old one. Returns false if no camera matches or the match is already current.
	/// </summary>
	public bool changeCamera(string cameraName)
	{
		// find camera
		GameObject nextGO = null;
		foreach(GameObject go in dataBase.raceCameras){
			if(go.name == cameraName){
				nextGO = go;
				break;
			}
		}
		if(nextGO == null){
			return false;
		}

		if(dataBase.mainCamera != nextGO.GetComponent<Camera>()){
			if(dataBase.mainCamera != null){
				dataBase.mainCamera.gameObject.SetActive(false);
			}
			nextGO.GetComponent<Camera>().gameObject.SetActive(true);
			nextGO.GetComponent<Camera>().tag = "MainCamera";
			// Receivers get the previous camera, so the message is sent before mainCamera is
			// replaced; no receiver is required.
			nextGO.GetComponent<Camera>().gameObject.SendMessage("OnChangeCamera", dataBase.mainCamera, SendMessageOptions.DontRequireReceiver);
			dataBase.mainCamera = nextGO.GetComponent<Camera>();
			CarEffectLightBlurManager.instance.Clear();
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// A goal time stays at PositiveInfinity until that car finishes, and any other value marks the
	/// car as goaled. The enemy is checked first, so a finish in the same frame compares both
	/// times.
	/// </summary>
	protected void CheckGoal()
	{
		if(dataBase.enemyGoalTime != float.PositiveInfinity){
			if(!dataBase.enemyGoaled){
				dataBase.enemyGoaled = true;
			}
		}
		if(dataBase.playerGoalTime != float.PositiveInfinity){
			if(!dataBase.playerGoaled){
				dataBase.playerGoaled = true;
				// The goal phase takes over on the next Update.
				ChangeNext<RaceControllerGoalScript>();
				
				if(dataBase.enemyGoaled){
					// A tie counts as a player win. If the enemy has not goaled yet, the player
					// wins.
					if(dataBase.playerGoalTime <= dataBase.enemyGoalTime){
						dataBase.playerWon = true;
					}
				}else{
					dataBase.playerWon = true;
				}
			}
		}
	}

	[System.Diagnostics.Conditional("DEBUG")]
	public void OnGUI()
	{
		// Draws only in a debug build with enableRaceDebugDraw on, and lets the current phase draw
		// first.
		if(Debug.isDebugBuild){
			if(GARRIREXRacing.instance.debugParameters != null){
				if(GARRIREXRacing.instance.debugParameters.enableRaceDebugDraw){
					if(nowComponent != null){
						nowComponent.OnGUI();
					}
					
					// get player's car
					GameObject playerCarGO = GameObject.FindGameObjectWithTag("Player");
					GameObject enemyCarGO = GameObject.FindGameObjectWithTag("Enemy");
					CarScript playerCarScript = null;
					if(playerCarGO!=null){
						playerCarScript = playerCarGO.GetComponent<CarScript>();
					}
					

					GUILayout.BeginVertical();
					GUILayout.Label("DeltaTime:"+Time.deltaTime);
					GUILayout.Label("FPS:"+(1/Time.smoothDeltaTime));
					GUILayout.Label("RaceTime:"+dataBase.raceTime);

					if(playerCarScript != null){
						GUILayout.Label("Accel:"+playerCarScript.accel);
						GUILayout.Label("Brake  Drift:" + playerCarScript.driftBrake + " CourseOut:" + playerCarScript.courseOutBrake + " Now:" + playerCarScript.brake );
						// Shows speed times 3.6 in km/h, plus the SPEEDMAG-scaled value the speed
						// meter uses when HALFSPEED is set.
						GUILayout.Label("Speed:"+(playerCarScript.speed * 3.6f).ToString("F2")
						                + (RaceCarInformation.HALFSPEED ? string.Format(" ({0:F2})", playerCarScript.speed * RaceCarInformation.SPEEDMAG * 3.6f) : string.Empty)
						                + "\n nitro:" + (playerCarScript.isInUseNitro ? "ON" : "OFF") + " coeff:" + playerCarScript.speedNitroCoeff.ToString("F3"));
						if(playerCarScript.carInfo != null){
							GUILayout.Label("NosePosRate:"+playerCarScript.carInfo.nowNosePosRate);
						}
						// ShiftPos is shown plus one, so the first gear reads 1.
						GUILayout.Label("ShiftPos:"+(playerCarScript.engine.ShiftPos + 1));
						GUILayout.Label("RPM:"+playerCarScript.engine.EngineRpm);
						GUILayout.Label("ShiftType:"+playerCarScript.engine.ShiftType);
						
						if(dataBase.playerGoaled){
							if(dataBase.playerWon){
								GUILayout.Label("Won");
							}else{
								GUILayout.Label("Lose");
							}
						}
					}

					// odd
					{
						StringBuilder sb = new StringBuilder("nitroOdds rocketStartOdds");
						CarMoveAI carMoveAI = null;

						// player
						sb.Append("\n player: ");
						// carMoveAI is assigned inside the condition and reused for each car; a
						// missing car or CarMoveAI prints a dash.
						if(playerCarGO != null && (carMoveAI = playerCarGO.GetComponent<CarMoveAI>()) != null){
							sb.Append(carMoveAI.getNitroOdds() + " " + carMoveAI.getRocketStartOdds());
						}else{
							sb.Append('-');
						}

						// enemy
						sb.Append("\n enemy: ");
						if(enemyCarGO != null && (carMoveAI = enemyCarGO.GetComponent<CarMoveAI>()) != null){
							sb.Append(carMoveAI.getNitroOdds() + " " + carMoveAI.getRocketStartOdds());
						}else{
							sb.Append('-');
						}

						GUILayout.Label(sb.ToString());
					}

					// ultimate probability
					{
						StringBuilder sb = new StringBuilder("ultimateProbability");
						RaceCarInformation carInfo = null;
						
						// player
						sb.Append("\n ");
						if(playerCarGO != null && playerCarScript != null && (carInfo = playerCarGO.GetComponent<RaceCarInformation>()) != null){
							sb.Append(
								  GARRIREXRacing.instance.nextRaceParameter.player.driftUltimateProbability + " "
								+ playerCarScript.driftUltimateProbability + " "
								+ carInfo.ultimateProbability + "%"
							);

						}else{
							sb.Append('-');
						}

						int sum = CarMoveCurveScript.nUltimateChusen;
						int hit = CarMoveCurveScript.nUltimateHit;
						// Hit rate as a percentage, guarded against zero draws; for example, 3
						// hits out of 12 gives 25.0%.
						float rate = (sum == 0) ? 0f : (float)hit * 100f / (float)sum;
						sb.Append("\n total " + sum + " " + CarMoveCurveScript.charPlusUltimateChusen + " hit=" + hit + " prob=" + (sum == 0 ? "-" : rate.ToString("f1")+"%"));
						sb.Append("\n" + CarMoveCurveScript.UltimateMsg);
						
						GUILayout.Label(sb.ToString());
					}

					{
						string text = optionLabel;
						if(text != string.Empty){
							GUILayout.Label(text);
						}
					}


					GUILayout.EndVertical();
				}
			}
		}
	}

	/// <summary>
	/// Divides the remaining length by the current speed and adds the race time so far. For
	/// example, 300 left at 30 gives raceTime plus 10. Without a target or a RaceCarInformation it
	/// returns PositiveInfinity.
	/// </summary>
	private float CalcPredictionGoalTime(GameObject target)
	{
		if(target!=null){
			RaceCarInformation targetInfo = target.GetComponent<RaceCarInformation>();
			if(targetInfo != null){
				float length = targetInfo.GetRemainLength();
				return length / targetInfo.nowSpeed + dataBase.raceTime;
			}
		}
		return float.PositiveInfinity;
	}

	/// <summary>
	/// Only sets the target and the easing fraction; Update then moves Time.timeScale toward the
	/// target.
	/// </summary>
	public void SetGameTimeScale(float targetScale, float slerpSpeed=1.0f)
	{
		dataBase.targetGameTimeScale = targetScale;
		dataBase.gameTimeScaleSlerpSpeed = slerpSpeed;
	}

	/// <summary>
	/// Looks up the stored samples with the negated length, which matches the keys written in
	/// Update.
	/// </summary>
	public float[] GetPlayerInfo(float remainLength)
	{
		return lt.Get(-remainLength);
	}

	public int GetLinearTableCount()
	{
		return lt.Count;
	}
}
