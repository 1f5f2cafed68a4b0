/*
 * Drives the car through a curve segment and grades when the drift button is pressed and released
 * against two marked points on the path. OnEnable finds the next OnJust and OffJust events ahead
 * of the car. Update then sets accel, brake and the steering force coefficients each frame.
 * PostUpdate measures the signed distance to each point and fixes a grade once per point, the
 * press point first and the release point second. A fixed grade feeds the ultimate lottery, the
 * drift angle target, the path indicator and the nitro requests, and OnDisable grades any point
 * still open as Late.
 */
using UnityEngine;
using System;

[Serializable]
[RequireComponent(typeof(RaceCarInformation))]
public class CarMoveCurveScript : CarMoveComponentScript
{
	/// <summary>
	/// Rate per second at which forceK1 and forceK2 move toward their targets, so a full swing
	/// between 0 and 1 takes one second.
	/// </summary>
	private const float FORCE_CHANGE_SPEED = 1.0f;
	/// <summary>
	/// Frame count below which a Good-after-the-point or Late grade can still be promoted in
	/// FixDriftRatingSub.
	/// </summary>
	private const int KEY_MARGIN = 3;
	/// <summary>
	/// With the sleep test on, each Update sleeps with chance ZOSARI_PROB / 30, about 0.067, for up
	/// to ZOSARI_MAXTIME seconds.
	/// </summary>
	private const float ZOSARI_PROB = 2.0f;
	private const float ZOSARI_MAXTIME = 0.5f;
	
	/// <summary>
	/// Per-enable frame counters: Update frames, frames between the two points, and frames at the
	/// track edge; OnEnable resets all three.
	/// </summary>
	private int nUpdate = 0;
	private int nCourseOut = 0;
	private int nGarigari = 0;
	
	public enum CurveDirection {
		Left,
		Right,
		None,
	}
	public CurveDirection curveDirection;

	/// <summary>
	/// Player-only lottery statistics shared by every instance: draws and hits are counted only
	/// when the chance is below 100, '+' marks a guaranteed draw, and UltimateMsg holds the last
	/// hit message.
	/// </summary>
	public static int nUltimateChusen = 0;
	public static int nUltimateHit = 0;
	public static char charPlusUltimateChusen = ' ';
	public static string UltimateMsg = " ---";

	/// <summary>
	/// Static switches: AntiZosariOn allows the player grade promotions, AntiZosariTestForce skips
	/// their frame checks, and AntiZosariTestSleep injects random sleeps in Update.
	/// </summary>
	public static bool AntiZosariOn = true;
	public static bool AntiZosariTestForce = false;
	public static bool AntiZosariTestSleep = false;

	/// <summary>
	/// Grading state for one point: the path rate of its event, the Good and Excellent half-widths
	/// in distance units, the live distance and grade from the latest PostUpdate, frame counts per
	/// zone, and a result that is fixed once, where a None result means the point is still open.
	/// </summary>
	[Serializable]
	protected class DriftRatingInfo
	{
		public readonly bool isOn;
		public readonly string OnOffStr;
		
		public PathDataScript.Event e;
		public float justRate = 0.0f;
		public float goodLength = 5.0f;
		public float excellentLength = 2.0f;
		
		public float nowDistance = float.PositiveInfinity;
		public float nowDriftRating = 0.0f;
		public RaceCarInformation.DriftTiming nowDriftTiming = RaceCarInformation.DriftTiming.None;
		
		/// <summary>
		/// Frames seen in the Excellent zone, in the Good zone after the point, and past the Good
		/// zone; FixDriftRatingSub uses them to decide promotions.
		/// </summary>
		public int nFrameExcellent = 0;
		public int nFrameGoodPlus = 0;
		public int nFrameLate = 0;
		
		/// <summary>
		/// The stored result distance is half the measured one; infinity and None mark a point that
		/// has not been graded yet.
		/// </summary>
		public float driftDistanceResult = float.PositiveInfinity;
		public float driftRatingResult = 0.0f;
		public RaceCarInformation.DriftTiming driftTimingResult = RaceCarInformation.DriftTiming.None;


		public DriftRatingInfo(bool isOn_)
		{
			this.isOn = isOn_;
			this.OnOffStr = isOn_ ? "DriftOn" : "DriftOff";
		}
		
		public void clear()
		{
			this.e = null;
			this.justRate = 0.0f;
			this.goodLength = 5.0f;
			this.excellentLength = 2.0f;
			this.nowDistance = float.PositiveInfinity;
			this.nowDriftRating = 0.0f;
			this.nowDriftTiming = RaceCarInformation.DriftTiming.None;
			this.nFrameExcellent = this.nFrameGoodPlus = this.nFrameLate = 0;
			this.driftDistanceResult = float.PositiveInfinity;
			this.driftRatingResult = 0.0f;
			this.driftTimingResult = RaceCarInformation.DriftTiming.None;
		}
		
		public bool isFixed()
		{
			return this.driftTimingResult != RaceCarInformation.DriftTiming.None;
		}
	}

	protected DriftRatingInfo driftOnInfo = new DriftRatingInfo(true);
	protected DriftRatingInfo driftOffInfo = new DriftRatingInfo(false);

	public RaceCarInformation.DriftTiming driftOnTimingResult {get {return this.driftOnInfo.driftTimingResult;}}
	public RaceCarInformation.DriftTiming driftOffTimingResult {get {return this.driftOffInfo.driftTimingResult;}}
	public float driftOnDistanceResult {get {return this.driftOnInfo.driftDistanceResult;}}
	public float driftOffDistanceResult {get {return this.driftOffInfo.driftDistanceResult;}}

	public RaceCarInformation.DriftTiming nowDriftOnTiming {get {return this.driftOnInfo.nowDriftTiming;}}
	public RaceCarInformation.DriftTiming nowDriftOffTiming {get {return this.driftOffInfo.nowDriftTiming;}}
	public float nowDriftOnDistance {get {return this.driftOnInfo.nowDistance;}}
	public float nowDriftOffDistance {get {return this.driftOffInfo.nowDistance;}}

	/// <summary>
	/// Rising edges of the drift button, counted in PostUpdate; OnEnable leaves this count as it
	/// is, so it carries over between segments.
	/// </summary>
	protected int driftButtonTriggerCount = 0;

	/// <summary>
	/// Base target drift angle in degrees; Update adds driftOnAngleOffset and clamps the sum to
	/// 0..90.
	/// </summary>
	public float driftMaxOptimumAngle = 30.0f;

	protected float userInputOptimumDriftRatio;

	protected bool isUserInputLockReady = false;
	
	public float outsideBrakeMax = 0.5f;

	public float underSteerCoeff = 0.5f;

	private bool isPlayer = true;
	
	private bool alwaysTireSmoke = false;
	
	private bool garigariL = false;
	private bool garigariR = false;

	private float forceK1 = 1.0f;
	private float forceK2 = 1.0f;

	/// <summary>
	/// Angle offsets chosen by the press grade. With this table, Early gives +20 and Good gives +10
	/// before the point or -10 after it. Excellent and Ultimate give 0, and Late gives -20.
	/// </summary>
	public static int[] driftOnAngleOffsets = {+20, +10, 0, -10, -20};
	private int driftOnAngleOffset = 0;
	
	/// <summary>
	/// Text appended by FixDriftRatingSub for the player; initDebugMsg clears it.
	/// </summary>
	public static string debugMsg = string.Empty;
	public static void initDebugMsg() {
		CarMoveCurveScript.debugMsg = string.Empty;
	}
	
	/// <summary>
	/// Resets per-segment state and scans forward for the drift points, skipping points whose rate
	/// is behind the car's nose rate.
	/// </summary>
	public override void  OnEnable()
	{
		nUpdate = nCourseOut = nGarigari = 0;
		
		this.isPlayer = this.carScript.tag == "Player";
		this.carScript.iCurve ++;
	
		if (GARRIREXRacing.instance.debugParameters != null)
		{
			this.alwaysTireSmoke = this.isPlayer && GARRIREXRacing.instance.debugParameters.alwaysTireSmoke;
		}
		this.forceK1 = this.forceK2 = 1.0f;
		this.isCurveMode = true;
		this.userInputOptimumDriftRatio = 0.0f;
		
		this.driftOnInfo.clear();
		this.driftOffInfo.clear();

		// -1 marks each point as not found until the scan sets it.
		this.driftOnInfo.justRate = this.driftOffInfo.justRate = -1.0f;
		
		foreach (PathDataScript.EventsPoint ep in this.raceCarInfo.path.pathSource.sortedEventsPointList)
		{
			if (ep.rate < this.raceCarInfo.nowNosePosRate) {
				continue;
			}
			
			PathDataScript.Event e;

			// A later point carrying the same event overwrites an earlier one until the loop
			// stops, which happens as soon as both rates are set.
			e = ep.FindEvent(PathDataScript.EventID.OnJust);
			if (e != null) {
				this.driftOnInfo.e = e;
				this.driftOnInfo.justRate = ep.rate;
				this.driftOnInfo.goodLength = e.goodLength;
				this.driftOnInfo.excellentLength = e.excellentLength;
			}
			
			e = ep.FindEvent(PathDataScript.EventID.OffJust);
			if (e != null) {
				this.driftOffInfo.e = e;
				this.driftOffInfo.justRate = ep.rate;
				this.driftOffInfo.goodLength = e.goodLength;
				this.driftOffInfo.excellentLength = e.excellentLength;
			}
			
			if (this.driftOnInfo.justRate >= 0.0f && this.driftOffInfo.justRate >= 0.0f) {
				break;
			}
		}
		
		// If either point is missing, both rates fall to 0. The span test in Update (posRate > 0
		// and posRate < 0) then never holds, so no edge braking applies, and grading measures
		// against rate 0.
		if (this.driftOnInfo.justRate < 0.0f || this.driftOffInfo.justRate < 0.0f)
		{
			this.driftOnInfo.justRate = 0.0f;
			this.driftOffInfo.justRate = 0.0f;
		}
	}
	
	public override void OnDisable()
	{
		// Only one point is graded per disable: the press point if it is still open, otherwise the
		// release point, each as Late with rating 0.
		if (!this.driftOnInfo.isFixed()) {
			this.FixDriftRating_OnDisable(this.driftOnInfo);
		}
		else if (!this.driftOffInfo.isFixed()) {
			this.FixDriftRating_OnDisable(this.driftOffInfo);
		}
		
		if (this.carScript != null)
		{
			// With alwaysTireSmoke the drift smoke is left on.
			if (!this.alwaysTireSmoke) {
				this.carScript.carEffectScript.EnableDriftSmoke(false);
			}
			this.carScript.carEffectScript.EnableWheelspinSmoke(false);
			this.carScript.carEffectScript.EnableSparkle(false, false);
			
			if (this.carScript.skidSound.source != null) {
				this.carScript.skidSound.source.Stop();
			}
		}
	}
	
	/// <summary>
	/// Forces a Late grade with no rating, fixes it, and for the player reports the result to the
	/// race controller.
	/// </summary>
	private void FixDriftRating_OnDisable(DriftRatingInfo info)
	{
		info.nowDriftTiming = RaceCarInformation.DriftTiming.Late;
		info.nowDriftRating = 0.0f;
		this.FixDriftRatingSub(info);
		if (this.isPlayer)
		{
			RaceControllerRunningScript.UpdateDriftTimingPub(info.driftTimingResult, info.driftDistanceResult);
		}
	}
	
	public override void OnDriftButton()
	{
		this.isOnDriftButton = true;
	}
	
	public override void OffDriftButton()
	{
		this.isOnDriftButton = false;
	}
	
	public override void OnNitroButton()
	{
		this.carScript.RequestNitro();
	}
	
	public override void OnAccelButton()
	{
	}

	public override void OffAccelButton()
	{
	}
	
	public override void OnGUI()
	{
		// The overlay draws only in debug builds, with race debug draw enabled, and only for the
		// Player-tagged car.
		if (Debug.isDebugBuild && GARRIREXRacing.instance.debugParameters != null && GARRIREXRacing.instance.debugParameters.enableRaceDebugDraw &&
			this.carScript != null && this.carScript.gameObject.tag == "Player")
		{
			GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
			GUILayout.BeginVertical();
			GUILayout.FlexibleSpace();
			GUILayout.FlexibleSpace();
			GUILayout.Label("onJust:" + this.driftOnInfo.justRate + " - " + this.driftOffInfo.justRate);
			GUILayout.Label("onDist:" + this.driftOnInfo.nowDistance);
			GUILayout.Label("offDist:" + this.driftOffInfo.nowDistance);
			GUILayout.Label("driftOnInfo.nowDriftTiming:" + this.driftOnInfo.nowDriftTiming);
			GUILayout.Label("driftOffInfo.nowDriftTiming:" + this.driftOffInfo.nowDriftTiming);
			GUILayout.Label("OnTiming:" + this.driftOnInfo.driftTimingResult);
			GUILayout.Label("OffTiming:" + this.driftOffInfo.driftTimingResult);
			GUILayout.EndVertical();
			GUILayout.EndArea();
		}
	}
	
	public override void Update()
	{
		nUpdate++;
		
		// Picks the first open point: the press point until it is graded, then the release point;
		// the result is null once both are fixed.
		DriftRatingInfo info = null;
		if (this.driftOnInfo.driftTimingResult == RaceCarInformation.DriftTiming.None) {
			info = this.driftOnInfo;
		} else if (this.driftOffInfo.driftTimingResult == RaceCarInformation.DriftTiming.None) {
			info = this.driftOffInfo;
		}
		
		// Test hook that sleeps the thread for a random time, skipping sleeps under 16 ms. It
		// fires only while the open point has a grade other than None or Late, excluding Early
		// beyond 20 units.
		if (AntiZosariOn && AntiZosariTestSleep) {
			if (UnityEngine.Random.value <= ZOSARI_PROB / 30.0f) {
				if (info != null && info.nowDriftTiming != RaceCarInformation.DriftTiming.None && info.nowDriftTiming != RaceCarInformation.DriftTiming.Late) {
					if (! (info.nowDriftTiming == RaceCarInformation.DriftTiming.Early && Mathf.Abs(info.nowDistance) > 20.0f)) {
						float sec = UnityEngine.Random.value * ZOSARI_MAXTIME;
						int ms = (int)(sec * 1000.0f);
						if (ms >= 16) {
							System.Threading.Thread.Sleep(ms);
						}
					}
				}
			}
		}
		
		if (this.path == null) {
			return;
		}
		
		// On the press edge, the angle offset is reset from driftOnAngleOffsets through
		// UtilValsarel.getMin. isOnDriftButtonOld is only updated in PostUpdate, so the edge is
		// seen here first, and FixDriftRatingSub replaces the offset once the press is graded.
		if (!this.isOnDriftButtonOld && this.isOnDriftButton)
		{
			this.driftOnAngleOffset = UtilValsarel.getMin(driftOnAngleOffsets);
		}


		this.carScript.engine.ShiftType = CarEngine.CarShiftType.AT;
		this.carScript.accel = 1.0f;

		float allForceCoeff = 1.0f;
		
		if (this.carScript.engine.ShiftChange == CarEngine.ShiftState.NEUTRAL) {
			this.carScript.RequestShift(CarEngine.ShiftState.UP);
		}

		// Steers toward a signed target angle, negative for Left and positive for Right or None.
		// Example: offset -20 gives 10 degrees, so in a Left curve with driftAngle -4 the force is
		// (-10 - -4) = -6 times driftOnAngleSpeedCoeff.
		if (this.isOnDriftButton) {
			float direction = this.curveDirection == CurveDirection.Left ? -1.0f : +1.0f;
			float angle = Mathf.Clamp(this.driftMaxOptimumAngle + this.driftOnAngleOffset, 0.0f, 90.0f);
			this.driftAngleForce = (angle * direction - this.carScript.driftAngle) * this.driftOnAngleSpeedCoeff;
		}
		
		float posRate = this.raceCarInfo.nowNosePosRate;
		float outRate = this.raceCarInfo.nowOutRate;
	
		bool isInJusting = RaceControllerMasterScript.justing;
		
		// During justing the drive coefficient is cut by driftBrake, which ends up as brake
		// through 1 - allForceCoeff.
		if (isInJusting) {
			allForceCoeff *= (1.0f - this.carScript.driftBrake);
		}
		
		this.garigariL = this.garigariR = false;

		// With the default underSteerCoeff of 0.5 this factor is 1.
		this.sideSlipForce *= this.underSteerCoeff * 2.0f;
	
		{
			// forceK1 heads to 1 while justing and to 0 otherwise. Both K values start at 1 from
			// OnEnable, so the forces fade out over one second unless their condition holds.
			float coeff = isInJusting ? 1.0f : 0.0f;
			this.forceK1 = Mathf.MoveTowards(this.forceK1, coeff, FORCE_CHANGE_SPEED * Time.deltaTime);
		}
		
		// While the button is held, centering keeps 10% and anti-slip keeps 20%. On the first
		// press anti-slip instead keeps 0.2 + 0.8 times the press rating, e.g. rating 0.5 gives
		// 0.6. The count is raised only in PostUpdate, so the first press frame still sees the
		// earlier value.
		if (this.isOnDriftButton)
		{
			{
				float maxCoeff = 0.2f;
				if (this.driftButtonTriggerCount <= 1) {
					maxCoeff += (1.0f - maxCoeff) * driftOnInfo.driftRatingResult;
				}
				this.antiSlipForce *= maxCoeff;
				this.centeringForce *= 0.1f;
			}
		}
	
		{
			float coeff = this.isOnDriftButton ? 1.0f : 0.0f;
			this.forceK2 = Mathf.MoveTowards(this.forceK2, coeff, FORCE_CHANGE_SPEED * Time.deltaTime);
		}
		
		// Side slip follows only forceK1, while anti-slip and centering follow the smaller of the
		// two.
		float forceKMin = Mathf.Min(this.forceK1, this.forceK2);
		
		this.sideSlipForce *= this.forceK1;
		this.antiSlipForce *= forceKMin;
		this.centeringForce *= forceKMin;

		RaceControllerMasterScript.optionLabel = "----";

		// Edge braking applies only between the press and release points. Brake grows with
		// |outRate|, e.g. 0.5 with outsideBrakeMax 0.5 gives 0.25; beyond ±0.98 the car scrapes on
		// that side and courseOutBrake is used instead.
		if (posRate > this.driftOnInfo.justRate && posRate < this.driftOffInfo.justRate)
		{
			nCourseOut ++;
		
			RaceControllerMasterScript.optionLabel = "gari";
			float outsideBrake = Mathf.Lerp(0.0f, this.outsideBrakeMax, Mathf.Abs(outRate));
		
			this.garigariL = outRate < -0.98f;
			this.garigariR = outRate > +0.98f;
		
			if (this.garigariL || this.garigariR)
			{
				nGarigari ++;
				
				RaceControllerMasterScript.optionLabel = "GARIGARI";
				outsideBrake = this.carScript.courseOutBrake;
			}
		
			// The brake is scaled by |invR| times 100, capped at 1, so it fades out as invR nears
			// 0; e.g. invR 0.005 halves it.
			float okV = Mathf.Clamp01(Mathf.Abs(invR) * 100.0f);
			outsideBrake *= okV;
		
			allForceCoeff *= (1.0f - outsideBrake);
		}

		// brake is the missing share of the drive coefficient: e.g. a 0.25 edge brake outside
		// justing gives allForceCoeff 0.75 and brake 0.25.
		float apply = Mathf.Clamp01(allForceCoeff);
		this.carScript.brake = 1.0f - apply;
		
		UpdateEffectAndSound();
	}
	
	/// <summary>
	/// Both points' distances are refreshed every frame, even after they are graded, but a grade is
	/// fixed only while its point is open.
	/// </summary>
	public override void PostUpdate()
	{
		float posRate = this.raceCarInfo.nowNosePosRate;
		float outRate = this.raceCarInfo.nowOutRate;
		Vector3 carPos = this.path.GetPoint(posRate, outRate);
		
		this.UpdateDriftRatingSub(this.driftOnInfo, posRate, outRate, carPos);
		this.UpdateDriftRatingSub(this.driftOffInfo, posRate, outRate, carPos);

		// Edge bookkeeping comes after Update has already used the old flag this frame.
		if (!this.isOnDriftButtonOld && this.isOnDriftButton) {
			driftButtonTriggerCount ++;
		}
		this.isOnDriftButtonOld = this.isOnDriftButton;
		
		// Holding the button fixes the press point at the current distance, wherever the car is.
		// For the player, a grade at or beyond Excellent in the enum order lets a partner
		// ChangeCamera event switch to the production camera.
		if (this.isOnDriftButton)
		{
			if (this.driftOnInfo.driftTimingResult == RaceCarInformation.DriftTiming.None) {
				this.FixDriftRatingSub(this.driftOnInfo);
			
				if (this.isPlayer && this.driftOnInfo.driftTimingResult >= RaceCarInformation.DriftTiming.Excellent) {
					PathDataScript.Event callback = this.driftOnInfo.e.partner;
					if (callback != null && callback.id == PathDataScript.EventID.ChangeCamera) {
						RaceControllerComponent.masterController.changeToProductionCamera(callback);
					}
				}
			}
		}
		else
		{
			// Releasing fixes the release point only after the press point is fixed and at least
			// one press has been seen.
			if (this.driftOffInfo.driftTimingResult == RaceCarInformation.DriftTiming.None && this.driftOnInfo.isFixed()) {
				if (this.driftButtonTriggerCount > 0) {
					this.FixDriftRatingSub(this.driftOffInfo);
				}
			}
		}
	
		// goodLength over path length turns the Good half-width into a rate, e.g. 5 units on a
		// 500-unit path is 0.01. Once the car is that far past an open point, the lottery chance
		// returns to the car's base value and the aura is turned off.
		if (this.raceCarInfo.nowRate > this.driftOnInfo.justRate + this.driftOnInfo.goodLength / this.path.GetLength() && !this.driftOnInfo.isFixed()) {
			this.raceCarInfo.ultimateProbability = this.carScript.driftUltimateProbability;
			this.carScript.carEffectScript.EnableUltimateAura(false);
		}

		if (this.raceCarInfo.nowRate > this.driftOffInfo.justRate + this.driftOffInfo.goodLength / this.path.GetLength() && this.driftOffInfo.driftTimingResult == RaceCarInformation.DriftTiming.None) {
			this.raceCarInfo.ultimateProbability = this.carScript.driftUltimateProbability;
			this.carScript.carEffectScript.EnableUltimateAura(false);
		}
	}
	
	/// <summary>
	/// The point is sampled at the car's own outRate so the lateral offset matches; the distance is
	/// negative before the point and positive after it.
	/// </summary>
	private void UpdateDriftRatingSub(DriftRatingInfo info, float carPosRate, float carOutRate, Vector3 carPos)
	{
		Vector3 justPos = this.path.GetPoint(info.justRate, carOutRate);
		float dist = (justPos - carPos).magnitude;
		float signedDist = carPosRate < info.justRate ? -dist : +dist;
		this.UpdateDriftRatingInfo(info, signedDist, dist);
	}
	
	/// <summary>
	/// Zones by distance d: Early below -goodLength, Late above +goodLength, Good when |d| is
	/// beyond excellentLength, and Excellent within it. Ratings interpolate linearly: with good 5
	/// and excellent 2, d = +3.5 gives rate 0.5, halfway between driftRatingAtExcellent and
	/// driftRatingAtGood.
	/// </summary>
	private void UpdateDriftRatingInfo(DriftRatingInfo info, float signedDistFromJust, float unsignedDistFromJust)
	{
		info.nowDistance = signedDistFromJust;
		
		if (signedDistFromJust < -info.goodLength) {
			info.nowDriftTiming = RaceCarInformation.DriftTiming.Early;
			info.nowDriftRating = 0.0f;
		}
		else if (signedDistFromJust > info.goodLength) {
			info.nowDriftTiming = RaceCarInformation.DriftTiming.Late;
			info.nowDriftRating = 0.0f;
			info.nFrameLate ++;
		}
		else if (unsignedDistFromJust > info.excellentLength && info.goodLength != info.excellentLength) {
			info.nowDriftTiming = RaceCarInformation.DriftTiming.Good;
			float min = this.carScript.driftRatingAtExcellent;
			float max = this.carScript.driftRatingAtGood;
			float rate = (unsignedDistFromJust - info.excellentLength) / (info.goodLength - info.excellentLength);
			info.nowDriftRating = Mathf.Lerp(min, max, rate);
			// Only Good frames after the point count as GoodPlus.
			if (info.nowDistance > 0.0f) {
				info.nFrameGoodPlus ++;
			}
		}
		else if (unsignedDistFromJust <= info.excellentLength) {
			info.nowDriftTiming = RaceCarInformation.DriftTiming.Excellent;
			float min = this.carScript.driftRatingAtJust;
			float max = this.carScript.driftRatingAtExcellent;
			float rate = Mathf.Abs(info.nowDistance) / info.excellentLength;
			info.nowDriftRating = Mathf.Lerp(min, max, rate);
			info.nFrameExcellent ++;
		}
	}

	/// <summary>
	/// For AI cars the measured distance is replaced by the scheduled one, while the player's grade
	/// may be promoted. An Excellent can then turn Ultimate by lottery. The result is stored,
	/// applied to the angle offset, shown on the indicator and passed to nitro.
	/// </summary>
	private void FixDriftRatingSub(DriftRatingInfo info)
	{
		if (this.carMoveAi != null)
		{
			// A press point with a NaN scheduled press distance falls through to the scheduled
			// release distance; if both are NaN the live grade stands.
			if (info.isOn && !float.IsNaN(this.carMoveAi.scheduledDriftOnDist))
			{
				this.UpdateDriftRatingInfo(info, this.carMoveAi.scheduledDriftOnDist, Mathf.Abs(this.carMoveAi.scheduledDriftOnDist));
			}
			else if (!float.IsNaN(this.carMoveAi.scheduledDriftOffDist))
			{
				this.UpdateDriftRatingInfo(info, this.carMoveAi.scheduledDriftOffDist, Mathf.Abs(this.carMoveAi.scheduledDriftOffDist));
			}
		}
		else if (this.isPlayer)
		{
			bool forced = false;
			bool forced2 = false;
			
			string debugPrefix = "\ncorner=" + this.carScript.iCurve + " " + info.OnOffStr + " ";
			
			// A Good grade after the point becomes Excellent if it had fewer than KEY_MARGIN such
			// frames and no Excellent frame. A Late grade with fewer than KEY_MARGIN late frames
			// and no GoodPlus frame becomes Excellent if no Excellent frame was seen, and Good
			// otherwise. The test switch skips these checks and clears the Excellent count half
			// the time.
			if (AntiZosariOn) {
				if (info.nowDriftTiming == RaceCarInformation.DriftTiming.Good && info.nowDistance > 0.0f) {
					if (AntiZosariTestForce || (info.nFrameGoodPlus < KEY_MARGIN && info.nFrameExcellent == 0)) {
						forced = true;
						debugMsg += debugPrefix + "★ Good+ → Excellentに昇格";
					}
				}
				else if (info.nowDriftTiming == RaceCarInformation.DriftTiming.Late) {
					if (AntiZosariTestForce || (info.nFrameLate < KEY_MARGIN && info.nFrameGoodPlus == 0)) {
						if (AntiZosariTestForce && UnityEngine.Random.value > 0.5f) {
							info.nFrameExcellent = 0;
						}
						
						if (info.nFrameExcellent == 0) {
							forced = true;
							debugMsg += debugPrefix + "★ Late → Excellentに昇格";
						}
						else {
							forced2 = true;
							debugMsg += debugPrefix + "★ Late → Goodに昇格";
						}
					}
				}
		
				// A promoted grade takes its zone's edge distance and edge rating.
				if (forced) {
					info.nowDriftTiming = RaceCarInformation.DriftTiming.Excellent;
					info.nowDistance = info.excellentLength;
					info.nowDriftRating = this.carScript.driftRatingAtExcellent;
				}
				else if (forced2) {
					info.nowDriftTiming = RaceCarInformation.DriftTiming.Good;
					info.nowDistance = info.goodLength;
					info.nowDriftRating = this.carScript.driftRatingAtGood;
				}
			}
			
			if (!forced && !forced2) {
				debugMsg += debugPrefix + info.nowDriftTiming;
			}
		}

		if (info.nowDriftTiming == RaceCarInformation.DriftTiming.Excellent)
		{
			bool isLottery = true;
			bool hit = false;
			
			// AI cars either follow their own lottery flag or get a forced hit;
			// forceUltimateDriftOff also applies to the press point when forceUltimateDriftOn is
			// false.
			if (this.carMoveAi != null) {
				isLottery = this.carMoveAi.isUltimateLottery;
				if (info.isOn && this.carMoveAi.forceUltimateDriftOn) {
					hit = true;
					isLottery = false;
				}
				else if (this.carMoveAi.forceUltimateDriftOff) {
					hit = true;
					isLottery = false;
				}
			}

			if (isLottery) {
				float rnd = 0.0f;
				// The integer Range excludes 99, so rnd is 0..98: a chance of 100 always hits,
				// which is what guaranteed marks, and a chance of 0 never does.
				rnd = UnityEngine.Random.Range(0, 99);
				hit = rnd < this.raceCarInfo.ultimateProbability;

				bool guaranteed = (this.raceCarInfo.ultimateProbability == 100);

				// Guaranteed draws are left out of the counts; a guaranteed hit appends its
				// message, while other hits replace it.
				if (this.isPlayer) {
					if (!guaranteed) {
						nUltimateChusen ++;
					}
					charPlusUltimateChusen = guaranteed ? '+' : ' ';
					if (hit) {
						if (!guaranteed) {
							nUltimateHit ++;
						}
						string msg = "  last " + nUltimateChusen + charPlusUltimateChusen + " rnd=" + rnd + " prob=" + this.raceCarInfo.ultimateProbability + "%";
						if (guaranteed) {
							UltimateMsg += "\n" + msg;
						}
						else {
							UltimateMsg = msg;
						}
					}
				}
			}
			
			// A hit upgrades the grade to Ultimate with full rating.
			if (hit)
			{
				info.nowDriftTiming = RaceCarInformation.DriftTiming.Ultimate;
				info.nowDriftRating = 1.0f;
				if (this.isPlayer) {
					debugMsg += " → Spirits";
				}
			}
		}
		
		info.driftTimingResult = info.nowDriftTiming;
		info.driftRatingResult = info.nowDriftRating;
		// The stored distance is half the measured one, e.g. 3 units after the point is stored as
		// 1.5.
		info.driftDistanceResult = info.nowDistance * 0.5f;

		// Only the press grade sets the drift angle offset; the Good case reads the sign of the
		// halved distance.
		if (info.isOn) {
			switch (info.driftTimingResult) {
				case RaceCarInformation.DriftTiming.Early: {
					this.driftOnAngleOffset = driftOnAngleOffsets[0];
					break;
				}
				case RaceCarInformation.DriftTiming.Good: {
					this.driftOnAngleOffset = driftOnAngleOffsets[info.driftDistanceResult < 0.0f ? 1 : 3];
					break;
				}
				case RaceCarInformation.DriftTiming.Excellent: {
					this.driftOnAngleOffset = driftOnAngleOffsets[2];
					break;
				}
				case RaceCarInformation.DriftTiming.Ultimate: {
					this.driftOnAngleOffset = driftOnAngleOffsets[2];
					break;
				}
				case RaceCarInformation.DriftTiming.Late: {
					this.driftOnAngleOffset = driftOnAngleOffsets[4];
					break;
				}
			}
		}
		this.raceCarInfo.JustPosIndicator_SetPlayerTiming(info.justRate, info.driftTimingResult, info.driftRatingResult, info.driftDistanceResult);
		
		this.MiniNitroControlSub(info.driftTimingResult, info.driftRatingResult);
	}
	
	/// <summary>
	/// Ultimate sets the player's chance to 100, so a lottery draw made before the chance is
	/// restored hits, and requests the ultimate nitro. Any other grade restores the car's base
	/// chance. A mini nitro is requested only for Excellent (counter-steer flag set) or Good, and
	/// only when the rating is above 0.
	/// </summary>
	private void MiniNitroControlSub(RaceCarInformation.DriftTiming timing, float driftRating)
	{ 
		if (timing == RaceCarInformation.DriftTiming.Ultimate) {
			if (this.isPlayer) {
				this.raceCarInfo.ultimateProbability = 100;
			}
			this.carScript.RequestUltimateNitro();
			this.carScript.carEffectScript.EnableUltimateAura(true);
		}
		else {
			this.raceCarInfo.ultimateProbability = this.carScript.driftUltimateProbability;
			this.carScript.carEffectScript.EnableUltimateAura(false);
			
			bool counterSteerFlag = (timing == RaceCarInformation.DriftTiming.Excellent);
			bool mixTaicho = (timing == RaceCarInformation.DriftTiming.Good);
			if (counterSteerFlag || mixTaicho) {
				if (driftRating > 0.0f) {
					this.carScript.RequestMiniNitro(counterSteerFlag, driftRating);
				}
			}
		}
	}
	
	/// <summary>
	/// Smoke and skid sound follow a drift angle above 5 degrees, and the sound is only started or
	/// stopped when its state differs. Sparks show on whichever side Update flagged.
	/// </summary>
	private void UpdateEffectAndSound()
	{
		if (Mathf.Abs(this.carScript.driftAngle) > 5.0f) {
			if (!this.alwaysTireSmoke) {
				this.carScript.carEffectScript.EnableDriftSmoke(true);
			}
			if (this.carScript.skidSound.source != null) {
				if (this.carScript.skidSound.source.status != CriAtomSource.Status.Playing) {
					this.carScript.skidSound.source.Play();
				}
			}
		}
		else {
			if (!this.alwaysTireSmoke) {
				this.carScript.carEffectScript.EnableDriftSmoke(false);
			}
			if (this.carScript.skidSound.source != null) {
				if (this.carScript.skidSound.source.status == CriAtomSource.Status.Playing) {
					this.carScript.skidSound.source.Stop();
				}
			}
		}
		
		this.carScript.carEffectScript.EnableSparkle(this.garigariL, this.garigariR);
	}
}
