/*
 * Adds a distance-based shake to a stationary camera. Start looks up the "Player" and "Enemy"
 * objects once; if either is missing, the failed flag stops all later work for the life of the
 * component. Each LateUpdate measures the distance from the camera to the nearer car and, when
 * shaking is enabled, composes a rotation onto the current local rotation. The rotation's size
 * grows quadratically as that car moves from farDistance in to nearDistance.
 */
using UnityEngine;
using System;


public class FixedCameraScript : MonoBehaviour, IMonoBehaviorJsonSerializable {
	[System.Serializable]
	public class Parameter {
		public bool enableMechanicalQuiver = false;		/// <summary> カメラを震わせる </summary>
		public MechanicalQuiverParameter mechanicalQuiverParameter = new MechanicalQuiverParameter();
	}

	[System.Serializable]
	public class MechanicalQuiverParameter {
		public float speed = 40.0f;					/// <summary> 速さ</summary>
		public float nearDistance = 5.0f;			/// <summary> 揺れが最大になる距離 </summary>
		public float farDistance  = 20.0f;			/// <summary> 揺れなくなる距離 </summary>
		public float nearRateX = 0.05f;				/// <summary> nearDistance の時の揺れ幅。x軸側 </summary>
		public float nearRateY = 0.05f;				/// <summary> nearDistance の時の揺れ幅。y軸側 </summary>
		public float nearRateZ = 0.02f;				/// <summary> nearDistance の時の揺れ幅。z軸側 </summary>
	}

	/// <summary>
	/// Equals farDistance minus nearDistance and is computed once in Start, so parameters
	/// deserialized later do not change it.
	/// </summary>
	private float mechanicalBunbo;		// メカニカルブレの分母

	private GameObject player;
	private GameObject enemy;
	private float distancePE;
	private CameraQuiverMechanical mMechanicalQuiver = new CameraQuiverMechanical();

	public Parameter	parameter	= new Parameter();
	private bool failed = false;				/// <summary> true = プレイヤーか敵がいなくて処理を止めなければならない </summary>


	/// <summary>
	/// シリアライズ(独自規格)
	/// </summary>
	public string Serialize() {
		return JsonHelper.Serialize( parameter, false );
	}

	/// <summary>
	/// デシリアライズ(独自規格)
	/// </summary>
	public void Deserialize( string json ) {
		parameter	= JsonHelper.Deserialize<Parameter>( json );
	}


	private void Start() {
		this.player	= GameObject.FindGameObjectWithTag("Player");
		this.enemy	= GameObject.FindGameObjectWithTag("Enemy");
		if( this.player == null || this.enemy == null ) {
			this.failed		= true;
			return;
		}

		initMechanicalQuiver();
	}

	void LateUpdate() {
		if( this.failed )	return;

		// Uses the distance to whichever car is closer.
		this.distancePE	= Mathf.Min(Vector3.Distance(this.player.transform.position, this.transform.position), Vector3.Distance(this.enemy.transform.position, this.transform.position));

		if( parameter.enableMechanicalQuiver ) {
			this.calculateMechanicalQuiver();
		}
	}

	/// <summary>
	/// カメラ震わせの初期化を行う
	/// </summary>
	private void initMechanicalQuiver() {
		this.mMechanicalQuiver.Init(3);

		MechanicalQuiverParameter mp	= this.parameter.mechanicalQuiverParameter;

		this.mechanicalBunbo			= this.parameter.mechanicalQuiverParameter.farDistance - this.parameter.mechanicalQuiverParameter.nearDistance;
	}

	/// <summary>
	/// カメラを震わせる(メカニカルブレ)
	/// </summary>
	private void calculateMechanicalQuiver() {
		MechanicalQuiverParameter mp	= this.parameter.mechanicalQuiverParameter;

		float bunshi	= mp.farDistance - this.distancePE;
		// A car at or beyond farDistance produces no shake at all.
		if( bunshi <= 0 ) return;

		// For example, with near 5, far 20 and a distance of 8, the rate is 12 / 15 = 0.8.
		// Anything closer than near clamps to 1, and a zero denominator gives 0.
		float rate		= Mathf.Clamp01( this.mechanicalBunbo == 0 ? 0 : bunshi / this.mechanicalBunbo );

		// Squaring the rate makes the fade quadratic; a rate of 0.8 scales the X amplitude to 0.05
		// × 0.64 = 0.032.
		float rateQuad		= rate * rate;
		float rateQuadX		= mp.nearRateX * rateQuad;
		float rateQuadY		= mp.nearRateY * rateQuad;
		float rateQuadZ		= mp.nearRateZ * rateQuad;

		// The speed is expressed per 1/60-second frame, so at 30 fps a speed of 40 advances 80 per
		// frame.
		float speedDelta	= mp.speed * Time.deltaTime * 60f;		// 円運動なので距離的にはさほど変わらない
		Vector3 vRot		= this.mMechanicalQuiver.Exec(speedDelta);

		Quaternion quater	= Quaternion.Euler( vRot.x * rateQuadX, vRot.y * rateQuadY, vRot.z * rateQuadZ );
		// The offset is multiplied onto the existing local rotation rather than onto a stored base
		// pose.
		transform.localRotation *= quater;
	}

}
