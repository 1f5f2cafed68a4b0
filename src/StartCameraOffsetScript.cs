/*
 * Plays the pre-race clips on this object's Animation one after another, then hands control to a
 * StartCameraScript driven from LateUpdate. OnEnable gathers the clips and clears failed only if
 * at least one exists. Start records whether the enemy lies at positive local x of the player,
 * reparents the camera under the enemy in that case, saves the resulting parent and local pose,
 * and plays the first clip. LateUpdate starts the next clip whenever the current one stops; after
 * the last clip it either switches to the start camera or has Update restart the sequence from the
 * saved pose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StartCameraOffsetScript : MonoBehaviour, IMonoBehaviorJsonSerializable
{
	// パラメータクラス
	[System.Serializable]
	public class Parameter
	{
		public float rocketFovCoeff = 0.5f;
		public float nitroFovCoeff = 0.5f;
	}

	public Parameter parameter = new Parameter();


	private GameObject player, enemy;
	private Vector3 initialPosition;
	private Quaternion previousRotate;

	// 初期化
	private	Transform org_parent,
					  start_parent;
	private Vector3 start_localPosition;
	private Quaternion start_localRotation;
	private StartCameraScript start_camera_script;

	private	List<AnimationClip> animclips;
	private int animCount;

	private bool failed;

	public string Serialize() { return JsonHelper.Serialize( parameter ); }
	public void Deserialize(string json){ parameter = JsonHelper.Deserialize<Parameter>(json);}


	// Awakeは常にオブジェクトが有効になる前に呼び出されます。
	// これはフィールドを無効になることを許可する前にすべてのフィールドを初期化することを可能にします。
	void Awake () {
		this.org_parent = this.transform.parent;
		// DefaultCurveCameraScript reads these static values. Awake runs before any Start, so they
		// are in place early.
		DefaultCurveCameraScript.rocketFovCoeff = this.parameter.rocketFovCoeff;
		DefaultCurveCameraScript.nitroFovCoeff  = this.parameter.nitroFovCoeff;
	}

	public void OnChangeCamera( Camera beforeCamera )
	{}

	// Update is called once per frame
	private bool positionChange;	// アニメーションの序盤で、車が移動。中盤でこの関数がTRUEの時、元の位置に変更させるため
	private RaceDatabase db;
	private bool goLoop;
	void Update () {
        if( this.goLoop )
        {
            this.goLoop = false;
            this.transform.parent        = this.start_parent;
            this.transform.localPosition = this.start_localPosition;
            this.transform.localRotation = this.start_localRotation;
            this.animCount = 0;
            this.SetAnim(true);
        }
	}

	void LateUpdate()
	{
		// After a failed setup the clip sequence is skipped and the start camera takes over; later
		// calls return early once it exists.
		if(failed){
			this.ChangeToStartCamera();
		}
		// Clips are only advanced while no start camera exists and the current clip has stopped.
		if( this.start_camera_script == null && GetComponent<Animation>() != null && !GetComponent<Animation>().isPlaying ){
			if( this.animCount < animclips.Count ){
				// When the second clip is about to start and the camera was placed under the
				// enemy, it moves under the player instead.
				if( this.animCount == 1 && this.positionChange && player != null ){
					this.transform.parent = player.transform;
				}
				SetAnim(false);
			}else{
				if( this.start_camera_script == null ){
					// Outside tutorial, and unless skipping is forced, the sequence ends here.
					// Otherwise awaitSkipInLoop hands the restart to Update; with neither flag
					// set, this check repeats next frame.
					if(!RaceControllerReadyScript.awaitSkipAlways && !RaceControllerReadyScript.isTutorial) {
						// 見送りループ待ちをスキップする
						this.ChangeToStartCamera();
					}else if( RaceControllerReadyScript.awaitSkipInLoop ){
						// 見送りループを行う
						this.goLoop = true;
					}
				}
			}
		}
        
		if( this.start_camera_script != null ){
			this.start_camera_script.late_update();
		}
	}

	public void ChangeToStartCamera(){
		// The profile is hidden even when the switch has already happened.
		if(this.db != null) {
			this.db.RaceUI.displayUserProfile( false );
		}
		if( this.start_camera_script != null ){
								// 既に変更しているなら、処理しない。
			return;
		}

		// アニメーション停止
		Animation animation = base.gameObject.GetComponent<Animation>();
		if(animation != null) {
			animation.Stop();
		}

		if( this.positionChange && player != null ){
			this.transform.parent = player.transform;
		}

		// StartCameraScriptに切り替える
		this.start_camera_script = new StartCameraScript();
		// From here on, LateUpdate forwards to this object every frame, and SetAnim refuses to
		// play any more clips.
		this.start_camera_script.init( this, this.org_parent );
	}

	// OnEnableは、オブジェクトが有効になると呼び出されます
	void OnEnable(){
		// Stays true unless at least one clip is collected, so a missing Animation or any
		// exception leaves the component on the start camera path.
		this.failed = true;
		if(GetComponent<Animation>() == null) {
			return;
		}

		try{
			// 停止
			if( GetComponent<Animation>().isPlaying ){
				GetComponent<Animation>().Stop();
			}

			// クリップの取得
			animclips = new List<AnimationClip>();
			foreach (AnimationState item in GetComponent<Animation>() ) {
				if( item != null ){
					AnimationClip clip = item.clip;
					if( clip != null ){
						animclips.Add( clip );
					}
				}
			}
			if(animclips.Count <= 0){
				return;
			}
		}catch( System.Exception ){
			// 終了
			return;
		}

		// アニメパターン利用可
		this.failed = false;
	}

	// Use this for initialization
	void Start () {
		// 立ち位置状態を記録する
		player = GameObject.FindGameObjectWithTag("Player");
		enemy  = GameObject.FindGameObjectWithTag("Enemy" );

		if( player == null || enemy == null ){
			return;
		}

        // 自機が、相手機より前か判定を行う
		Transform p = player.transform;
		Transform e = enemy.transform;
		if( p == null || e ==  null ){
			return;
		}

		// プレイヤーから見て、相手が正面平面より前か`true│false`を検出する
		Vector3 eFromP = p.InverseTransformPoint( e.position );
		// True when the enemy is at positive local x of the player car.
		this.positionChange = (eFromP.x > 0.0f);

		// 自分を基点に相手機を移動させる
        if( this.positionChange ){
       		this.transform.parent = enemy.transform;
		}

		// Saved after any reparenting, so each loop restart reproduces the pose from Start.
		this.start_parent        = this.transform.parent;
		this.start_localPosition = this.transform.localPosition;
		this.start_localRotation = this.transform.localRotation;

		// プロフィール表示用にする
		RaceControllerMasterScript master = RaceControllerComponent.masterController;
		if(master != null) {
			this.db = master.dataBase;
		}

		// アニメーション開始
		animCount = 0;
		this.SetAnim(false);
	}


	/// <summary>
	/// アニメーションに切り替わっているか判定しつつ、animCountの次のポジションに
	/// カメラ位置を切り替える
	/// </summary>
	/// <param name="inLoop">If set to <c>true</c> in loop.</param>
	private void SetAnim(bool inLoop) {

		if( this.failed ){
			return;
		}
		if( this.start_camera_script != null ){
			return;
		}

		try{
			// ループ中の場合、少し時間を飛ばす
			if( inLoop && this.animCount == 0 )
			{
				AnimationState anim_state = GetComponent<Animation>()["RedyAnimation0"];
				if( anim_state != null ){
					// Animationクラスのバグ対策で、ループ時に再生される位置の補正をする
					anim_state.time = 0.2f;
				}
			}

			GetComponent<Animation>().clip = this.animclips[animCount];
			GetComponent<Animation>().Play();

			if( this.db != null ){
				// The profile shows only during the first clip, and only when exactly two clips
				// exist.
				bool display = (this.animCount == 0 && this.animclips.Count == 2);
				this.db.RaceUI.displayUserProfile( display );
			}

			// Incremented only after Play succeeds, so animCount counts clips started. Any
			// exception in this block sets failed instead.
			this.animCount++;
		}catch( System.Exception ){
			this.failed = true;
		}
	}


	// OnDisableは、オブジェクトが無効になると呼び出されます
	void OnDisable () {
		// アニメーションを終了する
		this.animclips = null;
	}

	// オブジェクトが破棄されると呼び出されます。
	void OnDestroy(){}



	// False: StartCameraScriptを使う。
	// レース前演出のアニメーションカメラのフレームの長さを取得する
	// return 0.0:NO
	//        else 0.0 <: OK
	public float GetAnimationLength() {
		if(this.failed){
			return 0.0f;
		}
		// Sum of all clip lengths, where 0 means there is no usable sequence. An exception while
		// summing marks the component failed.
		float len = 0.0f;
		try{
			foreach (AnimationClip clip in animclips) {
				len += clip.length;
			}
		}catch( System.Exception ){
			this.failed = true;
		}

		return len;
	}
}
