/*
 * Keeps two snapshots of one car's state, the previous and the current sample, and
 * UpdateInformation shifts them on each call so callers can compare consecutive frames. The same
 * update also records the peak speed before this car's side has goaled, and interpolates the
 * moment speed first crosses a threshold. JustPosIndicator_Init reads start and goal rates from
 * the assigned path and builds a course-ordered list of drift-on and drift-off points. Later calls
 * fill those entries with timing results and passed times, and corner lookups index into them by
 * order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RaceCarInformation : MonoBehaviour {
	
	public static bool HALFSPEED = true;
	/// <summary>
	/// Computed once from HALFSPEED when the type is initialized, so assigning HALFSPEED later
	/// leaves SPEEDMAG unchanged.
	/// </summary>
	public static float SPEEDMAG = HALFSPEED ? 0.75f : 1f;
	public const float Kmph2Mps = 1f/3.6f;
	public const float Mps2Kmph = 3.6f;

	public float beforeRate { get { return beforeData.rate; } }
	public float nowRate { get { return nowData.rate; } }
	public float beforeNosePosRate { get { return beforeData.nosePosRate; } }
	public float nowNosePosRate { get { return nowData.nosePosRate; } }
	public float beforeOutRate { get { return beforeData.outRate; } }
	public float nowOutRate { get { return nowData.outRate; } }
	public float beforeDriftAngle { get { return beforeData.driftAngle; } }
	public float nowDriftAngle { get { return nowData.driftAngle; } }
	public float beforeTime { get { return beforeData.time; } }
	public float nowTime { get { return nowData.time; } }
	public float nowSpeed { get { return nowData.speed; } }
	public float goalPosRate = 1f;
	public PathScript path;
	public float startPosRate = 0f;
	public bool isCurveMode = false;
	private int ultimateProbability_ = 5;
	public int ultimateProbability
	{
		get
		{
			return this.ultimateProbability_;
		}
		set
		{
			// The flag is read only at assignment time, so a value set before the next race
			// parameter changes is not re-evaluated.
			bool isBossRaceInCareer = GARRIREXRacing.instance != null && GARRIREXRacing.instance.nextRaceParameter != null && GARRIREXRacing.instance.nextRaceParameter.story != null && GARRIREXRacing.instance.nextRaceParameter.story.isTutorial == false && GARRIREXRacing.instance.nextRaceParameter.story.bossFlag != 0;
			// In a non-tutorial story race with a nonzero bossFlag, positive values rise by 5 and
			// are capped at 100: 40 becomes 45 and 97 becomes 100, while 0 or negatives are stored
			// as given.
			this.ultimateProbability_ = ( isBossRaceInCareer && value > 0 ) ? Mathf.Min( value + 5, 100 ) : value;
		}
	}
	public bool rocketStartResult = false;
	public float startRpm = 0;
	public float maxSpeed = 0;
	private int nbCorner = 0;

	public float timeTo100kmh = -1f;

	public List<float> nitroUseHistory = new List<float>();

	/// <summary>
	/// Seeds both snapshots with the same values, so the first UpdateInformation moves these start
	/// values into the before slot; the zero time and speed there become the lower end of the
	/// threshold interpolation.
	/// </summary>
	public void InitInformation(float startRate, float nosePosRate)
	{
		beforeData.time = 0;
		nowData.time = 0;
		beforeData.rate = startRate;
		nowData.rate = startRate;
		beforeData.nosePosRate = nosePosRate;
		nowData.nosePosRate = beforeData.nosePosRate;
		beforeData.outRate = 0;
		nowData.outRate = 0;
		beforeData.driftAngle = 0;
		nowData.driftAngle = 0;
		beforeData.speed = 0;
		nowData.speed = 0;
	}

	public void UpdateInformation(PathScript path, float time, float rate, float noseRate, float outRate, float driftAngle, bool isCurveMode, float speed)
	{
		this.path = path;
		this.isCurveMode = isCurveMode;

		// The before slot must be copied from now before now is overwritten, or both snapshots
		// would hold the new sample.
		beforeData.time = nowData.time;
		beforeData.rate = nowData.rate;
		beforeData.nosePosRate = nowData.nosePosRate;
		beforeData.outRate = nowData.outRate;
		beforeData.driftAngle = nowData.driftAngle;
		beforeData.speed = nowData.speed;
		
		nowData.time = time;
		nowData.rate = rate;
		nowData.nosePosRate = noseRate;
		nowData.outRate = outRate;
		nowData.driftAngle = driftAngle;
		nowData.speed = speed;

		// Peak speed is kept only while this car's side, chosen by its "Player" tag, has not
		// goaled, and only when a RaceDatabase instance exists.
		if (maxSpeed < speed) {
			RaceDatabase db = RaceDatabase.instance;
			if (db != null) {
				bool isPlayer = this.tag == "Player";
				bool goaled = isPlayer ? db.playerGoaled : db.enemyGoaled;
				if (goaled == false)
					maxSpeed = speed;
			}
		}

		if (timeTo100kmh < 0) {
			// With HALFSPEED the threshold is 60/0.75 = 80 km/h (about 22.2 in the Kmph2Mps unit);
			// otherwise it is 100 km/h (about 27.8).
			float speedKmph = HALFSPEED ? 60f/SPEEDMAG : 100f;
			float speedKg = speedKmph * Kmph2Mps;
			if (nowData.speed >= speedKg) {
				// k is the fraction of the last step at which the threshold was reached: from 20
				// at t=3.0 to 24 at t=3.2 with a threshold of 22.22 gives k≈0.555 and a time of
				// ≈3.111. Once set, the value is non-negative and is never recomputed.
				float k = (speedKg - beforeData.speed) / (nowData.speed - beforeData.speed);
				timeTo100kmh = Mathf.Lerp(beforeData.time,nowData.time,k);
			}
		}
	}

	public float GetCoursePositionRate()
	{
		// Progress normalized so the start point is 0 and the goal is 1: with start 0.1, goal 0.9
		// and nose 0.5 this gives 0.5.
		return (nowNosePosRate - startPosRate) / (goalPosRate - startPosRate);
	}
	
	public float GetCourceLength()
	{
		if(path != null)
		{
			// Full path length scaled by the share between start and goal; 0 when no path is
			// assigned.
			return path.GetLength() * (goalPosRate - startPosRate);
		}
		return 0;
	}

	public float GetRemainLength()
	{
		return GetCourceLength() * (1 - GetCoursePositionRate());
	}

	public PathDataScript.EventsPoint[] passSubPoints
	{
		get {
			if (path != null) {
				// When the nose rate went backward, for example on a wrap, no sub-points are
				// reported.
				if (beforeNosePosRate > nowNosePosRate) {
					return null;
				} else {
					return path.FindPointSubsRateBetween(beforeNosePosRate, nowNosePosRate);
				}
			}
			return null;
		}
	}

	[System.Serializable]
	public class Data
	{
		public float time;
		public float rate;
		public float nosePosRate;
		public float outRate;
		public float driftAngle;
		public float speed;
	}

	[System.Serializable]
	public class JustPosData
	{
		public float justRate;
		public TriggerType type;
		public bool dirtyFlag = false;
		public float playerRating = 0f;
		public float distance = 0f;
		public DriftTiming driftTiming = DriftTiming.None;
		public float passedTime = 0f;
		public enum TriggerType
		{
			DriftOn,
			DriftOff
		}
		public JustPosData( float rate, TriggerType type_id)
		{
			this.justRate = rate;
			this.type = type_id;
			this.playerRating = 0f;
			this.distance = 0f;
			this.dirtyFlag = false;
			this.driftTiming = DriftTiming.None;
			this.passedTime = 0f;
		}
	}
	public class JustPosDataComparer : IComparer<JustPosData>
	{
		/// <summary>
		/// Sorts ascending by justRate and places null entries last.
		/// </summary>
		public int Compare(JustPosData x, JustPosData y) {
			if(x == null) { return 1; }
			else if(y == null) { return -1; }
			return (x.justRate - y.justRate) < 0 ? -1 : 1;
		}
	}
	public enum DriftTiming : int
	{
		None = 0,
		Early,
		Late,
		Good,
		Excellent,
		Ultimate,
	}
	private Data nowData = new Data();
	private Data beforeData = new Data();

	public List<JustPosData> JustPosDataList = new List<JustPosData>();
	public void JustPosIndicator_Init(){
		if (path) {
			// Start/Goalの位置取得
			var pathPointList = path.FindPointSubsRateBetween(0f, 1f);
			foreach(var pathPoint in pathPointList){
				if ( pathPoint.FindEvent( PathDataScript.EventID.Start ) != null ) {
					this.startPosRate = pathPoint.rate;
				}
				if ( pathPoint.FindEvent( PathDataScript.EventID.Goal ) != null ) {
					this.goalPosRate = pathPoint.rate;
				}
			}
			
			// ジャスト検知対象の取得
			this.nbCorner = 0;
			foreach(var pathPoint in pathPointList){
				// Only points inside the start–goal range, bounds included, produce entries, and
				// nbCorner counts OnJust events only.
				if ( this.startPosRate <= pathPoint.rate && pathPoint.rate <= this.goalPosRate ) {
					foreach(var pathEvent in pathPoint.events) {
						switch(pathEvent.id) {
						case PathDataScript.EventID.OnJust:
							this.JustPosDataList.Add(new JustPosData( pathPoint.rate, JustPosData.TriggerType.DriftOn));
							nbCorner++;
							break;
						case PathDataScript.EventID.OffJust:
							this.JustPosDataList.Add(new JustPosData( pathPoint.rate, JustPosData.TriggerType.DriftOff));
							break;
						}
					}
				}
			}
			// Sorting puts entries in course order, which GetCroneringResult depends on when it
			// counts corners by position.
			this.JustPosDataList.Sort(new JustPosDataComparer());
		}
	}
	public JustPosData JustPosIndicator_SetPlayerTiming( float justPosRate, DriftTiming timing, float playerRating, float dist )
	{
		// Takes the first entry not yet marked whose rate equals the argument exactly, so callers
		// must pass a rate taken from the same path point. Marking it dirty means a repeat call
		// goes to a later duplicate or returns null.
		foreach( var data in this.JustPosDataList){
			if ( !data.dirtyFlag ) {
				if ( data.justRate == justPosRate ) {
					data.dirtyFlag = true;
					data.driftTiming = timing;
					data.playerRating = playerRating;
					data.distance = dist;
					return data;
				}
			}
		}
		return null;
	}
	public JustPosData JustPosIndicator_SetPassedTime( float justPosRate, float passedTime )
	{
		// Unlike the timing setter this ignores dirtyFlag, so repeated calls overwrite the first
		// matching entry.
		foreach( var data in this.JustPosDataList){
			if ( data.justRate == justPosRate ) {
				data.passedTime = passedTime;
				return data;
			}
		}
		return null;
	}
	public float[] CheckPointTimes
	{
		get {
			List<float> rcd = new List<float>();
			// Yields the passed times of DriftOff entries in course order.
			foreach( var data in this.JustPosDataList){
				if ( data.type == JustPosData.TriggerType.DriftOff) {
					rcd.Add(data.passedTime);
				}
			}
			return rcd.ToArray();
		}
	}

	public int GetNumberOfCorner()
	{
		return this.nbCorner;
	}
	public JustPosData GetDriftOnResult( int cornerId )
	{
		return this.GetCroneringResult(cornerId, JustPosData.TriggerType.DriftOn);
	}
	public JustPosData GetDriftOffResult( int cornerId )
	{
		return this.GetCroneringResult(cornerId, JustPosData.TriggerType.DriftOff);
	}
	private JustPosData GetCroneringResult(int cornerId, JustPosData.TriggerType type)
	{
		// cornerId counts only entries of the requested type: for On, Off, On, Off, a DriftOff
		// lookup with id 1 returns the fourth entry. Out-of-range ids return null.
		int iCount = 0;
		foreach( var data in this.JustPosDataList){
			if ( data.type == type) {
				if ( iCount == cornerId ) {
					return data;
				}
				iCount++;
			}
		}
		return null;
	}
}
