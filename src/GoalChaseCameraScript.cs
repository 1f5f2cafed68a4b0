/*
 * Places a chase camera near the goal based on how far apart the player and enemy are along the
 * race path. Each Update resets the FOV to the stored default, finds both tagged cars, and puts
 * the camera cameraHeight above the player. It then pushes the camera cameraDistance away from a
 * reference point and turns it toward a look target chosen by lookAtType, plus an optional offset.
 * The reference point depends on the difference in path progress. Beyond limitDifferenceRate it is
 * a path point clamped to that difference; inside it, the enemy itself is the reference, and the
 * FOV can narrow for a zoom.
 */
using UnityEngine;
using System;


public class GoalChaseCameraScript : MonoBehaviour, IMonoBehaviorJsonSerializable {
	[System.Serializable]
	public class Parameter {
		public LookAtType lookAtType = LookAtType.Player;		/// <summary> カメラの顔を差す位置の種類 </summary>
		public bool isZoomUp         = false;					/// <summary> true = ズームアップ機能 </summary>
		public Vector3 offset        = new Vector3( 0, 0, 0 );	/// <summary> 座標のオフセット </summary>
		public bool isOffsetUseZoomUpOnly = false;				/// <summary> true = offsetをズームアップ時のみ使う </summary>

		public float cameraDistance		  = 10.0f;			/// <summary> カメラの距離 </summary>
		public float limitDifferenceRate  = 0.008f;			/// <summary> パス割合の限界差 </summary>
		public float cameraHeight		  = 3.0f;			/// <summary> カメラの高さ </summary>
		public float zoomUpDistance		  = 0.01f;			/// <summary> ズームアップするときのパス割合差 </summary>
		public float zoomUpFieldOfView	  = 20.0f;			/// <summary> ズームアップした時のFOV </summary>
	}

	public enum LookAtType {
		Player,		///< プレイヤーの位置を見る
		Enemy,		///< 敵の位置を見る
		Medium,		///< 中点を見る
	}

	public Parameter parameter = new Parameter();

	/// <summary>
	/// Captured in Start and again in OnChangeCamera. Update restores it every frame, so the zoom
	/// FOV lasts only while the zoom case holds.
	/// </summary>
	private float defaultFieldOfView;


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


	void Start() {
		this.defaultFieldOfView = this.GetComponent<Camera>().fieldOfView;
	}

	/// <summary>
	/// カメラの切り替え時にコールバックされる
	/// </summary>
	/// <param name="beforeCamera">1つ前に使われていたカメラ</param>
	public void OnChangeCamera(Camera beforeCamera) {
		this.defaultFieldOfView = this.GetComponent<Camera>().fieldOfView;
	}

	void Update() {
		Vector3 offsetVec			= this.parameter.offset;
		this.GetComponent<Camera>().fieldOfView = this.defaultFieldOfView;	// あとで変更する

		GameObject player	= GameObject.FindGameObjectWithTag("Player");
		GameObject enemy	= GameObject.FindGameObjectWithTag("Enemy");
		// The FOV has already been reset by this point, so a missing car still leaves the default
		// FOV in place.
		if (player == null || enemy == null) { return; }

		// プレイヤーより後方にカメラを置いて座標を入力
		this.transform.position	= player.transform.position;
		this.transform.position	= new Vector3( player.transform.position.x, player.transform.position.y + this.parameter.cameraHeight, player.transform.position.z );

		RaceCarInformation plCarInfo = player.GetComponent<RaceCarInformation>();
		RaceCarInformation enCarInfo = enemy.GetComponent<RaceCarInformation>();
		// The difference is positive when the player's path rate exceeds the enemy's.
		float pERateDiff = plCarInfo.nowRate - enCarInfo.nowRate;

		Vector3 vv				= Vector3.zero;
		Vector3 lookPosition	= Vector3.zero;

        // When the player leads by more than the limit, the reference is clamped. For example,
        // with the player at 0.52, the enemy at 0.50 and a limit of 0.008, the reference is the
        // path point at 0.512.
        if( pERateDiff > this.parameter.limitDifferenceRate ) {
			offsetVec					= this.parameter.isOffsetUseZoomUpOnly ? Vector3.zero : offsetVec;
			vv					= enCarInfo.path.GetPoint( plCarInfo.nowRate - this.parameter.limitDifferenceRate, 0 );
			Vector3 v1			= vv - player.transform.position;
			// Negating the vector puts the camera on the far side of the player from the
			// reference, so the reference lies beyond the player in view.
			v1					= -v1;
			this.transform.position	= this.transform.position + (v1.normalized * this.parameter.cameraDistance);

			lookPosition	= this.getLookAtPosition( player.transform.position, vv );
		} else if( pERateDiff < -this.parameter.limitDifferenceRate ) {
			offsetVec					= this.parameter.isOffsetUseZoomUpOnly ? Vector3.zero : offsetVec;
			// Mirrors the case above for an enemy that leads by more than the limit, sampling the
			// point ahead of the player.
			vv						= enCarInfo.path.GetPoint( plCarInfo.nowRate + this.parameter.limitDifferenceRate, 0 );
			Vector3 v1				= vv - player.transform.position;
			v1						= -v1;
			this.transform.position	= this.transform.position + (v1.normalized * this.parameter.cameraDistance);

			lookPosition	= this.getLookAtPosition( player.transform.position, vv );
		} else if( this.parameter.isZoomUp && pERateDiff < this.parameter.zoomUpDistance ) {
			// ズームアップに入る
			this.GetComponent<Camera>().fieldOfView = this.parameter.zoomUpFieldOfView;

			Vector3 v1	= enemy.transform.position - player.transform.position;
			v1			= -v1;
			this.transform.position	= this.transform.position + (v1.normalized * this.parameter.cameraDistance);

			lookPosition	= this.getLookAtPosition( player.transform.position, enemy.transform.position );
		} else {
			// Outside the zoom case the offset is dropped when isOffsetUseZoomUpOnly is set.
			offsetVec	= this.parameter.isOffsetUseZoomUpOnly ? Vector3.zero : offsetVec;

			Vector3 v1	= enemy.transform.position - player.transform.position;
			v1			= -v1;
			this.transform.position	= this.transform.position + (v1.normalized * this.parameter.cameraDistance);

			lookPosition	= this.getLookAtPosition( player.transform.position, enemy.transform.position );
		}

		// The offset is added in world space to the chosen look target.
		this.transform.LookAt( lookPosition + offsetVec );
	}

	/// <summary>
	/// 顔を向ける先の座標を返す
	/// </summary>
	/// <param name="playerPos">プレイヤー座標</param>
	/// <param name="enemyPos">敵座標</param>
	/// <returns>顔を向ける先の座標</returns>
	private Vector3 getLookAtPosition( Vector3 playerPos, Vector3 enemyPos ) {
		switch( this.parameter.lookAtType ) {
		case LookAtType.Player:						// プレイヤーの位置を見る
			return playerPos;

		case LookAtType.Enemy:						// 敵の位置を見る
			return enemyPos;

		case LookAtType.Medium:						// 中点を見る
			return (playerPos + enemyPos) / 2f;

		default:
			// Only an undefined enum value reaches this branch, which makes the camera look at the
			// world origin.
			return Vector3.zero;
		}
	}
}
