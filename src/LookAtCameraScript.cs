/*
 * Aims a race camera at the player car in each LateUpdate, optionally at a point framing both
 * cars, and layers zoom, shake and look-ahead on top. Start finds the Player- and Enemy-tagged
 * objects. Only if a Camera is attached and both are found does it set ready and run every init
 * step once, so choices such as competing and isLookAtMediumPosition are fixed when Start runs.
 * Each frame the aim point becomes a camera-relative vector, is rotated by air and move shake, is
 * shifted along the player's forward axis, and is then looked at. Mechanical shake is added
 * afterwards as an extra local rotation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class LookAtCameraScript : MonoBehaviour, IMonoBehaviorJsonSerializable
{

	// パラメータクラス
	[System.Serializable]
	public class Parameter {
		public Vector3 offset = Vector3.zero;		// カメラのプレイヤーから見た座標

		// 中間距離
		public float LookAtMediumPositionDistance = 0.0f;

		// 中間距離
		public bool isLookAtMediumPosition = false;

		// トップノーズ注目
		public bool isLookAtTop = false;

		// 遠近ズーム
		public bool enableZoomAdjustment = false;
		public ZoomParameter zoomAdjustment = new ZoomParameter();	// ズーム設定

		// 競合ズーム
		public bool enableCompeteZoomAdjustment = false;
		public float competeCarDistance = 0.0f;					// 競合判定距離
		/// <summary>
		/// The compete preset is near 5, far 30, FOV 15 at near and 30 at far. So, unlike the
		/// default (80 narrowing to 30), it widens the view as distance grows.
		/// </summary>
		public ZoomParameter competeZoomAdjustment = new ZoomParameter(5, 30, 15, 30);	// 競合ズーム（一定以下なら、反応を強め、最大にして、エンドに突入）

		// 空力ブレ
		public bool enableAirQuiver = false;
		public AirQuiverParameter airQuiverParameter = new AirQuiverParameter();	// 空気ブレ

		// 移動ブレ
		public bool enableMoveQuiver = false;
		public MoveQuiverParameter moveQuiverParameter = new MoveQuiverParameter();	// 移動ブレ

		// 機械ブレ
		public bool enableMechanicalQuiver = false;
		public MechanicalQuiverParameter mechanicalQuiverParameter = new MechanicalQuiverParameter();	// 機械ブレ

		// 先読み
		public bool enableMotionPrediction = false;
		public PredictionParameter predictionParameter = new PredictionParameter();		// 先読み
	}

	[System.Serializable]
	public class ZoomParameter {
		public float	nearDistance = 30.0f;			// 近くと判断する距離
		public float	farDistance = 200.0f;			// 遠くと判断する距離
		public float	nearFOV = 80.0f;				// 最近距離でのFOV
		public float	farFOV = 30.0f;					// 最遠距離でのFOV
		public ZoomParameter() {}
		public ZoomParameter(float nearDistance_, float farDistance_, float nearFOV_, float farFOV_) {
			nearDistance = nearDistance_;
			farDistance = farDistance_;
			nearFOV = nearFOV_;
			farFOV = farFOV_;
		}
	}

	[System.Serializable]
	public class AirQuiverParameter {
		public float	speed = 1.0f;					// 揺れ速度
		public float	rateX = 1.0f;					// X方向への影響係数
		public float	rateY = 1.0f;					// Y方向への影響係数
	}

	[System.Serializable]
	public class MoveQuiverParameter {
		public float	speed = 1.0f;					// 揺れ速度
		public float	rateX = 1.0f;					// X方向への影響係数
		public float	rateY = 1.0f;					// Y方向への影響係数
		public float	limiter = 2.0f;					// カメラからターゲットまでの移動量Max(見た目)
	}

	[System.Serializable]
	public class MechanicalQuiverParameter {
		public float	speed = 40.0f;					// 揺れ速度
		public float	nearDistance = 5.0f;			// 近くと判断する距離
		public float	farDistance = 20.0f;			// 遠くと判断する距離
		public float	nearRateX = 0.05f;				// X方向への影響係数
		public float	nearRateY = 0.05f;				// Y方向への影響係数
		public float	nearRateZ = 0.02f;				// Z方向への影響係数
	}

	[System.Serializable]
	public class PredictionParameter {
		public float	nearDistance = 20.0f;			// 近くと判断する距離
		public float	farDistance = 40.0f;			// 遠くと判断する距離
		public float	nearPrediction = -1.0f;			// 近時の予測mをZで加算
		/// <summary>
		/// A negative value moves the aim point behind the player along its forward axis when the
		/// camera is close.
		/// </summary>
		public float	farPrediction = 5.0f;			// 遠時の予測mをZで加算
	}

	public Parameter parameter = new Parameter();

	private CameraQuiver			mAirQuiver = new CameraQuiver();					// 空気によるブレ
	private CameraQuiver			mMoveQuiver = new CameraQuiver();					// 移動量によるブレ
	private CameraQuiverMechanical	mMechanicalQuiver = new CameraQuiverMechanical();	// 機械によるブレ

	private GameObject lookAtPlayer;
	private GameObject lookAtEnemy;

	private float	distanceP;		// カメラ-ターゲット距離
	private float	distancePE;		// カメラ-近い車距離

	/// <summary>
	/// quiverWeight ramps from 0 to 1 over this many seconds, fading in the move shake. For
	/// example, after 0.25 s the weight is 0.5.
	/// </summary>
	const float	QUIVER_EDGE = 0.5f;	// ブレエッジ時間
	bool		ready = false;

	public string Serialize() { return JsonHelper.Serialize( parameter );}
	public void Deserialize(string json){ parameter = JsonHelper.Deserialize<Parameter>(json);}

	/// <summary>
	/// プレイヤーまたはエネミーのオブジェクトを獲得する
	/// </summary>
	/// <param name="isEnemy">敵（プレイヤーは'false'とする）</param>
	/// <returns></returns>
	protected GameObject FindLookAtObject( bool isEnemy )
	{
		// FindGameObjectWithTag gives null when nothing has the tag, and Start treats that as not
		// ready. With isLookAtTop, the aim target becomes the NoseOffset part found under the car.
		GameObject obj = GameObject.FindGameObjectWithTag( isEnemy ? "Enemy" : "Player" );
		if( this.parameter.isLookAtTop ){
			obj = UtilValsarel.FindPartByName( obj, "NoseOffset", true, false, false );
		}
		return obj;
	}

	/// <summary>
	/// 中間距離を考慮したレース車であるプレイヤーの位置を取得する。
	/// </summary>
	/// <returns>
	/// The look at position.
	/// </returns>
	private Vector3 GetLookAtPosition()
	{
		Vector3 targetPosition = Vector3.zero;
		if( this.parameter.isLookAtMediumPosition ){
			targetPosition = getMidiumPos();
		}else{
			// The offset is in the player car's local space, so the aim point turns with the car.
			targetPosition = lookAtPlayer.transform.TransformPoint( this.parameter.offset );
		}
		return targetPosition;
	}

	/// <summary>
	/// カメラから一番画面に収まる中間ベクトルを割り出す
	/// </summary>
	/// <returns>The midium position.</returns>
	private Vector3 getMidiumPos() {
		// The camera is turned toward the midpoint for a moment so the child ptrObj measures
		// angles from that heading. The saved rotation is put back before returning.
		Quaternion backCameraRot = transform.localRotation;

		Vector3 mid = (lookAtPlayer.transform.position + lookAtEnemy.transform.position)/2;
		this.transform.LookAt( mid );
		// ptrObj is created in OnEnable, which runs before Start, so it exists by the time
		// LateUpdate calls this.
		Transform checker = this.ptrObj.transform;
		checker.localRotation = Quaternion.identity;

		// Per axis (0 is pitch, 1 is yaw), minLook ends up holding the largest angle and maxLook
		// the smallest over all points. The midpoint itself is in the list, so the range is never
		// empty.
		float[] minLook = {Single.MinValue,Single.MinValue};
		float[] maxLook = {Single.MaxValue,Single.MaxValue};

		List<Vector3> pointList = new List<Vector3>();
		pointList.Add(mid);

		foreach( CarBoundingVolume i in RaceControllerComponent.carvols ){

			Transform anthor = i.LensFlareCollider.transform;

			foreach( Vector3 point in i.verteces ) {
				// Corners are placed in the world by rotation and position only, ignoring scale,
				// which CarBoundingVolume already folded into the stored corners.
				Vector3 point_pos = (anthor.rotation * point) + anthor.position;
				pointList.Add( point_pos );
			}
		}


		foreach( Vector3 point_pos in pointList ){
			checker.LookAt( point_pos );
			Vector3 rot = checker.localEulerAngles;

			for( int i = 0; i <2; i++ ) {
				// Euler angles come back in 0..360. Folding values above 180 to negative keeps the
				// range continuous, e.g. 350 becomes -10 so it sits next to 5 instead of 355 away.
				if(rot[i] > 180) {
					rot[i] -= 360;
				}
			}
			for( int i = 0; i <2; i++ ) {
				if(minLook[i] < rot[i])	minLook[i] = rot[i];
				if(maxLook[i] > rot[i])	maxLook[i] = rot[i];
			}
		}

		// Center of the angular spread. Aiming along it puts every collected point as evenly as
		// possible around the view direction.
		Vector3 middleRot = new Vector3((minLook[0]+maxLook[0])/2,(minLook[1]+maxLook[1])/2,0);

		checker.localRotation = Quaternion.identity;
		checker.Rotate(middleRot);
		// Pushes out to the same range as the midpoint, but along the centered direction.
		float middleDistance = Vector3.Distance(checker.position, mid);
		Vector3 finalPosi = checker.TransformPoint(Vector3.forward * middleDistance);

		transform.localRotation = backCameraRot;

		return finalPosi;
	}


	// Use this for initialization
	void Start()
	{
		// On any early return ready stays false, so LateUpdate does nothing and none of the init
		// steps run.
		this.ready = false;

		// カメラ使用チェック
		if (GetComponent<Camera> () == null) {
			return;
		}

		// 自車情報を獲得する
		this.lookAtPlayer = FindLookAtObject(false);
		if( this.lookAtPlayer == null ){
			return;
		}
		// 相手車両情報を獲得する
		this.lookAtEnemy = FindLookAtObject(true);
		if( this.lookAtEnemy == null ){
			return;
		}

		// 準備完了
		this.ready = true;

		// Order matters: beginMoveQuiver calls GetLookAtPosition, which reads the
		// isLookAtMediumPosition flag set here.
		initLookAtMediumPosition();						// 中間距離プレイヤー座標初期化

		initZoom();										// ズーム初期化
		initAirQuiver();								// 空力ブレ初期化
		beginAirQuiver();								// 空力ブレ開始
		initMoveQuiver();								// 移動ブレ初期化
		beginMoveQuiver();								// 移動ブレ開始
		initMechanicalQuiver();							// 機械ブレ初期化
		initPrediction();								// 先行視初期化

		// Restarts the fade-in, so move shake eases in from zero.
		quiverTime = quiverWeight = 0.0f;
	}


	// Update is called once per frame
	void LateUpdate () {
		// The finally block advances the fade-in timer even when not ready or when a step throws.
		try {
			// 準備が完了していなかったら、更新を行わない
			if( !this.ready ){
				return;
			}

			// 見つめる先の車の位置を取得する
			Vector3 wposi = GetLookAtPosition();

			// カメラからレース車の位置を追従する
			this.distanceP = Vector3.Distance( wposi, transform.position );
			// This is the distance to whichever car is nearer the camera, and it drives mechanical
			// shake. distanceP, the distance to the aim point, drives zoom and prediction.
			this.distancePE = Mathf.Min( Vector3.Distance(lookAtPlayer.transform.position, transform.position), Vector3.Distance(lookAtEnemy.transform.position,transform.position) );

			// ズーム処理を行う
			adjustZoom( wposi );

			// 注視点のカメラ相対ベクトルを登録
			Vector3 cposiTarget = transform.InverseTransformPoint( wposi );

			float				moveRate = 0;
			if(this.parameter.enableMoveQuiver){
				// Runs before the air shake rotates cposiTarget, so the movement it measures is of
				// the unshaken direction. It also updates mTargetVecLast, so it must be called
				// only once per frame.
				moveRate = preCalculateMoveQuiver(cposiTarget);
			}

			// クォータニオンブレ算出
			if(this.parameter.enableAirQuiver){
				cposiTarget = calculateAirQuiver(cposiTarget,this.parameter.airQuiverParameter);
			}

			// 移動量ブレを自前で行う
			if(this.parameter.enableMoveQuiver){
				Vector3 would = calculateMoveQuiver(cposiTarget,this.parameter.moveQuiverParameter,moveRate);
				cposiTarget = Vector3.Lerp(cposiTarget, would, quiverWeight);			// Not a quiver destiny vector but final result(includes quiver weight )
			}

			// 新しい視点位置へ移動
			Vector3 cposiQ = transform.TransformPoint(cposiTarget);
			// Prediction shifts the already shaken world point along the player car's facing.
			Vector3 targetQ = prediction (wposi, cposiQ);		// 先読み
			transform.LookAt(targetQ);

			// 機械揺れ
			if(this.parameter.enableMechanicalQuiver && !this.competing){
				calculateMechanicalQuiver();
			}

		} finally {
			quiverTime += Time.deltaTime;
			quiverWeight = Mathf.Clamp01( quiverTime / QUIVER_EDGE );
		}

	}

	public void OnChangeCamera( Camera beforeCamera )
	{}

	/// <summary>
	/// 注目点とカメラプレイヤーの距離を図り、一定以下だったら注目点を
	/// 中間にする
	/// </summary>
	private void initLookAtMediumPosition(){
		float	dist = Vector3.Distance( this.lookAtPlayer.transform.position, this.lookAtEnemy.transform.position );
		// This overwrites the serialized flag at Start. A distance of 0 only enables it when the
		// two cars are at the same point.
		this.parameter.isLookAtMediumPosition = (dist <= this.parameter.LookAtMediumPositionDistance);
	}

	#region ズーム

	private bool				competing;
	private bool				zoomEnable;

	private ZoomParameter		zoomParam;
	private float				zoomBunbo;

	private void initZoom()
	{
		// 処理必要か
		competing = false;
		float dist = 0.0f;
		// A competeCarDistance of 0 or less turns compete mode off entirely.
		if(parameter.competeCarDistance > 0.0f) {
			dist = Vector3.Distance( lookAtPlayer.transform.position, lookAtEnemy.transform.position );
			competing = (dist <= this.parameter.competeCarDistance);
		}

		// パラメータ取得
		RaceControllerSlowMotionScript.enable = competing;
		this.zoomParam   = competing ? parameter.competeZoomAdjustment : parameter.zoomAdjustment;
		this.zoomEnable = competing ? parameter.enableCompeteZoomAdjustment : parameter.enableZoomAdjustment;
		this.zoomBunbo  = this.zoomParam.farDistance - this.zoomParam.nearDistance;
	}

	private void adjustZoom( Vector3 wposi)
	{
		if( this.zoomEnable )
		{
			// ズーム
			float ratio = (this.zoomBunbo == 0.0f) ? 0.0f : Mathf.Clamp01( (this.distanceP - this.zoomParam.nearDistance) / this.zoomBunbo );
			float fov = Mathf.Lerp( this.zoomParam.nearFOV, this.zoomParam.farFOV, ratio );
			setFov(fov);
		}
	}

	private void setFov( float fov )
	{
		GetComponent<Camera>().fieldOfView = fov;
	}

	#endregion

	#region 空気の揺れ

	/// <summary>
	/// 空気揺れの初期化
	/// </summary>
	private void initAirQuiver()
	{
		mAirQuiver.Init();
	}

	/// <summary>
	/// 空気揺れ開始
	/// </summary>
	private void beginAirQuiver()
	{
		if( parameter.enableAirQuiver){
			mAirQuiver.Begin ();
		}
	}

	/// <summary>
	/// 空気揺れを行います
	/// </summary>
	private Vector3 calculateAirQuiver(Vector3 vTargetVec,AirQuiverParameter adj)
	{
		// Scaling by deltaTime*60 makes speed a per-frame step at 60 fps, so the shake advances at
		// the same rate at other frame rates.
		Vector3 vQuiver = mAirQuiver.Exec( adj.speed * Time.deltaTime * 60.0f );
		// Strength is the fixed quiverFixCoefficient. Unlike move shake, it is not faded in by
		// quiverWeight.
		Quaternion qQuiver = calcQuiverRotate(vQuiver, adj.rateX, adj.rateY,quiverFixCoefficient);
		return qQuiver * vTargetVec;
	}

	#endregion

	#region 移動の揺れ
	// 距離で揺れ強さを変えるのではなく、チラつきをおさえるために、移動量はカメラから注視車の移動量により調整する

	private float mMoveQuiverCoefficient;		// 移動ブレの強さ係数
	private Vector3 mTargetVecLast;				// 目標点へのベクトル情報(一つ前)

	/// <summary>
	/// 移動の揺れの初期化
	/// </summary>
	private void initMoveQuiver()
	{
		mMoveQuiver.Init ();
	}

	/// <summary>
	/// 移動の揺れ開始
	/// </summary>
	private void beginMoveQuiver()
	{
		if(parameter.enableMoveQuiver){
			mMoveQuiver.Begin ();
			mMoveQuiverCoefficient = 0.0f;				// ブレ係数を初期化

			Vector3 wposi = GetLookAtPosition();
			// Seeds the previous direction, so the first frame's movement is measured against the
			// aim at Start.
			mTargetVecLast = wposi - transform.position;	// 正規化しない
		}
	}

	/// <summary>
	/// 移動量の算出
	/// </summary>
	private float preCalculateMoveQuiver( Vector3 vTargetVec )
	{
		// Distance between consecutive unit directions: a 90 degree swing gives about 1.41, and no
		// movement gives 0.
		Vector3 vFromCamera = Vector3.Normalize(vTargetVec);
		Vector3 vFromCameraLast = Vector3.Normalize(mTargetVecLast);
		mTargetVecLast = vTargetVec ;
		// 移動ブレ計算に必要なのは : カメラ視点からの移動量だけ
		return (vFromCamera - vFromCameraLast).magnitude;
	}

	/// <summary>
	/// 移動の揺れを行います
	/// </summary>
	/// <returns>drift by air resistance rand noise</returns>
	private Vector3 calculateMoveQuiver(Vector3 vTargetVec,MoveQuiverParameter adj,float moveRate)
	{
		float	limiter = Mathf.Max(adj.limiter, Mathf.Epsilon);

		float coefficient = moveRate;
		// Movement is scaled against 0.03*limiter and capped at 1. With the default limiter of 2,
		// a movement of 0.03 gives 0.5, which SCurveFunc also maps to 0.5.
		if(coefficient > 0.03f * limiter) coefficient = 1;
		else							  coefficient /= (0.03f * limiter);
		// mMoveQuiverCoefficient is read before it is raised, so the first call has zero strength
		// and full strength arrives on the sixth call, in steps of 0.2.
		coefficient = SCurveFunc(coefficient) * mMoveQuiverCoefficient * quiverFixCoefficient;

		mMoveQuiverCoefficient = Mathf.Min( mMoveQuiverCoefficient+0.2f, 1.0f);		// ブレ 開始後、係数を増加させる

		// 重ちさによる回転方法の算出
		Vector3 vQuiver = mMoveQuiver.Exec(adj.speed * Time.deltaTime * 60.0f);
		Quaternion qQuiver = calcQuiverRotate(vQuiver, adj.rateX, adj.rateY, coefficient);
		return qQuiver * vTargetVec;
	}

	#endregion

	#region 機械揺れ

	private float mechanicalBunbo;		// 機械ブレの境界距離幅

	/// <summary>
	/// 機械揺れ初期化
	/// </summary>
	private void initMechanicalQuiver()
	{
		// 3Dなおす
		mMechanicalQuiver.Init( 3 );

		MechanicalQuiverParameter adj = parameter.mechanicalQuiverParameter;
		mechanicalBunbo = adj.farDistance - adj.nearDistance;
	}

	/// <summary>
	/// 機械揺れを行います
	/// </summary>
	private void calculateMechanicalQuiver()
	{
		MechanicalQuiverParameter adj = parameter.mechanicalQuiverParameter;

		// Positive only when the nearer car is inside farDistance. Beyond that range, no shake is
		// added.
		float tooNear = adj.farDistance - this.distancePE;
		if( tooNear <= 0.0f ){
			return;
		}

		// 機械ブレ係数
		float ratio = Mathf.Clamp01( (this.mechanicalBunbo == 0.0f) ? 0.0f : (tooNear / this.mechanicalBunbo) );
		       ratio = ratio * ratio;
		float xrate = adj.nearRateX * ratio;
		float yrate = adj.nearRateY * ratio;
		float zrate = adj.nearRateZ * ratio;

		// 機械ブレ量算出
		float increment  = adj.speed * Time.deltaTime * 60.0f;
		Vector3 v = mMechanicalQuiver.Exec (increment);
		Quaternion q = Quaternion.Euler( v.x * xrate, v.y * yrate, v.z * zrate );

		// 前後左右回転軸すべてを考慮して
		transform.localRotation *= q;
	}

	#endregion


	// ----------------------------------
    // 変換用カーブ関数
	// ----------------------------------

	/// <summary>
	/// Ｓカーブ変換を行います
	/// </summary>
	float SCurveFunc(float input) {
		// Maps 0..1 to 0..1 along a sine ease with flat ends: 0 gives 0, 0.5 gives 0.5 and 1 gives
		// 1.
		input = Mathf.Clamp01(input);
		input -= 0.5f;
		return Mathf.Sin(input * Mathf.PI) * 0.5f + 0.5f;
	}

	// ----------------------------------
	// 式部品
	// ----------------------------------

	/// <summary>
	/// 式部品
	/// </summary>
	float							quiverTime;		// 演出開始時間
	const float						quiverFixCoefficient = 0.0015339808f;	// ブレ補正係数
	float							quiverWeight;	// 演出の強さ係数
	/// <summary>
	/// ブレ回転用のクォータニオン算出
	/// </summary>
	Quaternion calcQuiverRotate(Vector3 vQuiver, float rateX, float rateY,float coefficient)
	{
		// vQuiver.x drives pitch and vQuiver.y drives yaw, with rateY and rateX crossed onto them.
		// The product is converted from radians to degrees.
		float pitch = rateY * vQuiver.x * coefficient * (180.0f / Mathf.PI);
		float yaw   = rateX * vQuiver.y * coefficient * (180.0f / Mathf.PI);
		return Quaternion.Euler(pitch, yaw, 0.0f);
	}

	#region 先行視

	private PredictionParameter			prepara;			// 先行視パラメータ
	private float						deltaDistance;		// 近遠距離距離差
	private GameObject ptrObj;
	void OnEnable(){
		// Helper child used by getMidiumPos for measuring angles. It is destroyed in OnDisable, so
		// each enable makes a fresh one.
		this.ptrObj = new GameObject("ptrObj");
		this.ptrObj.transform.parent = this.transform;
		UtilValsarel.resetTransform(this.ptrObj);
	}

	/// <summary>
	/// 先行視初期化
	/// </summary>
	private void initPrediction()
	{
		prepara = parameter.predictionParameter;
		// A zero range would divide by zero in the middle branch of prediction. That branch needs
		// near < distance < far, which cannot happen when the two are equal.
		deltaDistance = prepara.farDistance - prepara.nearDistance;
	}

	/// <summary>
	/// 先行視を行います
	/// 2m後を予測して、センター位置からどれくらいあるか(外積)を出して、一定以上移動しているなら
	/// </summary>
	/// <returns>先行視の場所</returns>
	private Vector3 prediction( Vector3 wposi0, Vector3 wposiQ)
	{
		// 先行視無効
		if( !parameter.enableMotionPrediction ){
			return wposiQ;
		}

		float offset = 0.0f;
		if( this.distanceP <= prepara.nearDistance ){
			// 最近
			offset = prepara.nearPrediction;
		}else if( prepara.farDistance <= this.distanceP){
			// 最遠
			offset = prepara.farPrediction;
		}else{
			// 中間
			offset = Mathf.Lerp( prepara.nearPrediction, prepara.farPrediction, (this.distanceP - prepara.nearDistance) / deltaDistance );
		}
		Vector3 offsetVec = new Vector3(0,0,offset);
		// The offset follows the player car's forward axis, not the camera's.
		Vector3 moveVec = this.lookAtPlayer.transform.rotation * offsetVec;
		Vector3 rpoint = wposiQ + moveVec;

		return rpoint;
	}

	#endregion


	void OnDisable(){
		// Clears the slow-motion flag that initZoom may have set.
		RaceControllerSlowMotionScript.enable = false;
		if(this.ptrObj != null){
			GameObject.Destroy(this.ptrObj);
		}
	}

}
