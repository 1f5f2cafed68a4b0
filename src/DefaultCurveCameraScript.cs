/*
 * Drives a camera that trails the player car along its race path and widens the field of view
 * while a boost item is active. LateUpdate looks up the "Player"-tagged object until it finds one
 * with a CarScript, then calls SetupFovByNitro and SetupCameraTransform each frame in that order.
 * The FOV state (fov, targetLeaveLength, the smoothing targets and zoomSpeed) is static, so every
 * instance shares it. SetupCameraTransform reads its parameters through the static `my`, which
 * Awake sets to the most recently awakened instance. OnEnable arms the one-shot mini-nitro trigger
 * and reapplies the stored FOV, and OnDisable resets the shared FOV state to the Awake baseline.
 */
using UnityEngine;


/// <summary>
/// デフォルトタイミング用カメラ
/// 経路ベースで追従するカメラ
/// </summary>
public class DefaultCurveCameraScript : MonoBehaviour, IMonoBehaviorJsonSerializable {
	[System.Serializable]
	public class Parameter {
		public bool isOutsideRateInclude;		/// <summary> outsideRate値を適用する </summary>
		public Vector3 cameraPositionOffset;	/// <summary> カメラ位置の微調整用 </summary>
		public float cameraX = 15;				/// <summary> カメラのX角度調整 </summary>
		public float cameraLength = 8;			/// <summary> カメラの追従位置調整用 </summary>
	}

	public Parameter		parameter			= new Parameter();
    protected Vector3    awakeLocalPosition;
    protected Quaternion awakeLocalRotation;
    protected Vector3    awakeLocalScale;
	protected float slerpRatio = 1.0f;
	/// <summary>
	/// Multiplies the remaining boost time into targetLeaveLength, so 2 seconds of nitro left gives
	/// a length of 6.
	/// </summary>
	private const int nitroDeterm = 3;

	/// <summary> FOVをいじる用の変数 </summary>
	private static float awakeFieldOfView;
    /// <summary> 倍率を制御する変数 </summary>
    protected float miniNitroLeaveLength = 0.0f;

    /// <summary>
    /// OnEnable sets this, and every SetupFovByNitro call clears it, so the mini-nitro extension
    /// only fires on the first FOV update after enabling unless other code sets the flag again.
    /// </summary>
    public static bool miniNitroTrigger = false;
    private static float fov;
    private static float targetLeaveLength = 0.0f;

    public static float zoomSpeed;
    private GameObject player;
    private CarScript playerCar;
    public static DefaultCurveCameraScript my;
    public static float rocketFovCoeff;
    public static float nitroFovCoeff;

    /// <summary>
    /// シリアライズ(独自規格)
    /// </summary>
    string IMonoBehaviorJsonSerializable.Serialize() {
		return JsonHelper.Serialize( parameter, false );
	}

	/// <summary>
	/// デシリアライズ(独自規格)
	/// </summary>
	void IMonoBehaviorJsonSerializable.Deserialize( string json ) {
		parameter = JsonHelper.Deserialize<Parameter>( json );
	}

	/// <summary>
	/// カメラの切り替え時にコールバックされる
	/// </summary>
	/// <param name="beforeCamera">1つ前に使われていたカメラ</param>
	public void OnChangeCamera( Camera beforeCamera ) { }

	private void Awake() {
        if (this.GetComponent<Camera>() != null) {
            // Both fields are static, so the camera that awakened last sets the baseline FOV for
            // every instance.
            fov = awakeFieldOfView = this.GetComponent<Camera>().fieldOfView;
        }
        this.awakeLocalPosition = this.transform.localPosition;
		this.awakeLocalRotation = this.transform.localRotation;
		this.awakeLocalScale    = this.transform.localScale;

        my = this;
    }

	private void Start() {
	}

    void LateUpdate() {
        // The player is cached only once both the tagged object and its CarScript exist; until
        // then the search repeats every frame and the camera does not move.
        if (player == null)
        {
            GameObject obj = GameObject.FindGameObjectWithTag("Player");
            if (obj == null)
            {
                return;
            }

            playerCar = obj.GetComponent<CarScript>();
            if (playerCar == null)
            {
                return;
            }

            player = obj;
        }
        SetupFovByNitro(playerCar, GetComponent<Camera>(), this.GetType().FullName);
        SetupCameraTransform(this.transform, player, this.GetType().FullName);
    }

    private void OnEnable()
    {
        miniNitroTrigger = true;
        if (this.GetComponent<Camera>() != null)
        {
            // Reapplies the last FOV that SetupFovByNitro wrote, so switching back to this camera
            // keeps the current zoom instead of jumping to the baseline.
            this.GetComponent<Camera>().fieldOfView = fov;
        }
    }

    private void OnDisable()
    {
        miniNitroTrigger = false;
        targetLeaveLength = 0.0f;
        fov = awakeFieldOfView;
    }

    /// <summary>
    /// カメラがFOVを制御する
    /// </summary>
    /// <param name="playerCar">プレイヤーの車</param>
    /// <param name="camera">制御を行うカメラ</param>
    /// <param name="caller">呼び出し元</param>
    /// <returns>目標のFOV</returns>
    public static float SetupFovByNitro(CarScript playerCar, Camera camera, string caller) {
		// Returns 0 instead of a target FOV, and touches no shared state, when either argument is
		// missing.
		if( playerCar == null || camera == null ) { return 0; }    // nullの時はスルー

		//アイテム使用してるかどうか
		bool isInUseItem = (playerCar.isInUseRocketStartNitro || playerCar.isInUseNitro || playerCar.isInUseMiniNitro);

        float useTimer = Mathf.Max(playerCar.nitroRemainingTime,playerCar.rocketStartNitroRemainingTime);
        
        //アイテム使用中であれば引き伸ばす
        if (useTimer > 0.0f) { targetLeaveLength = useTimer * nitroDeterm; }

        //半ニトロ用
        else if (playerCar.isInUseMiniNitro && miniNitroTrigger )
        {
            float value = 0.5f + playerCar.miniNitroDriftRating * 0.5f;
            // For example, a drift rating of 0.6 gives a value of 0.8 and a length of 4.
            targetLeaveLength = 5.0f * value;
        }
        //それ以外
        else {
			// Once no item applies, the length decays by 3 per second and stops at 0, so a length
			// of 6 takes 2 seconds to fall away.
			targetLeaveLength -= Time.deltaTime * 3f;
			targetLeaveLength = Mathf.Max(targetLeaveLength,0);
		}

        miniNitroTrigger = false;

		// --------------------------------

		float u				= 10;
		if( isInUseItem ) {
			// zoomSpeed is only assigned here. Its static default is 0, so the smoothing below
			// leaves the FOV unchanged until an item has been used once.
			zoomSpeed = 5.0f;
            // アイテム効果倍率を求める
			float coeff		= Mathf.Max(
				playerCar.isInUseRocketStartNitro ? playerCar.dashLevelCoeff / 0.16f * rocketFovCoeff : 0,
				playerCar.isInUseNitro || playerCar.isInUseMiniNitro ? playerCar.nitroLevelCoeff / 0.19f * nitroFovCoeff : 0);
			float mag		= getFovMag( coeff );
			u				*= mag;
		}

		// 最終的なFovを決める
		float vv			= awakeFieldOfView + targetLeaveLength * u;

		// 画角には最大値がある。
		vv					= Mathf.Min( vv, 175f );

		//補完の関係で
		if( prevTargetFieldOfView != vv ) {
			prevTargetFieldOfView = vv;
			// The target overshoots vv by 1% of the remaining gap, so SmoothStep keeps making
			// progress near vv. For example, with vv 120 and a current FOV of 60, the target
			// becomes 120.6.
			targetFieldOfViewEx = vv + (vv - camera.fieldOfView) * 0.01f;
		}

		// The interpolation factor is zoomSpeed × deltaTime, which Mathf.SmoothStep clamps to
		// 0..1. At 5 and 60 fps it is about 0.083 per frame.
		float fieldOfView	= Mathf.SmoothStep( camera.fieldOfView, targetFieldOfViewEx, zoomSpeed * Time.deltaTime );

		// 指数カーブを補正する
		if( (fieldOfView <= vv && vv <= camera.fieldOfView) || (camera.fieldOfView <= vv && vv <= fieldOfView) ) {
			fieldOfView	= vv;
		}

		// Stores the result in the static fov so that OnEnable can reapply it.
		fov = camera.fieldOfView = fieldOfView;
		return vv;
	}

	/// <summary>
	/// 作用係数からFOV倍率を計算する
	/// </summary>
	/// <param name="coeff">作用係数</param>
	/// <returns>FOV倍率</returns>
	private static float getFovMag( float coeff ) {
		if( coeff < 1 ) {
			// Below 1 the coefficient is used directly as the multiplier, so a coefficient of 0.5
			// halves u to 5.
			return coeff;
		} else {
			// Above 1, the excess is mapped along the quadratic Bezier defined by fovBezier; a
			// coefficient of exactly 1 gives t = 0, and any coefficient above 4.3 pushes t past 1.
			float t			= (coeff - 1) / fovXMax;
			Vector2 vv		= UtilValsarel.QuadraticBezier2( fovBezier, t );
			return 1 + vv.y;
		}
	}



    // カメラスクリプトとプレイヤーが必要
    /// <summary>
    /// カメラを追従位置に移動させる
    /// </summary>
    /// <param name="camTra">カメラトランスフォーム</param>
    /// <param name="player">プレイヤーオブジェクト</param>
    /// <param name="caller">呼び出し元</param>
    public static void SetupCameraTransform( Transform camTra, GameObject player, string caller ) {
		// This needs `my` to be set, so it throws if no instance has run Awake.
		Parameter p			= my.parameter;

		RaceCarInformation r	= player.GetComponent<RaceCarInformation>();
		if( r == null ) { return; }			// 車がなければおしまい

		PathScript	path	= r.path;
		if( path == null ) { return; }		// パスがなければおしまい

		Vector3 vA;			// プレイヤー車前方位置
		if( p.isOutsideRateInclude ) {
			// vA is the path point at the car's current progress, shifted sideways by the car's
			// out rate only when isOutsideRateInclude is set.
			vA				= path.GetPoint( r.nowRate, r.nowOutRate );
		} else {
			vA				= path.GetPoint( r.nowRate,				0 );
		}

		float length		= p.cameraLength;
		// Converts cameraLength into the path rate that lies that distance behind the car along
		// the path.
		float b				= path.IteratePathPosisionRatio( r.nowRate, 0, -length );	// 後方にlength距離移動した位置を調整する

		Vector3 vB;			// 後方位置
		if( p.isOutsideRateInclude ) {
			vB				= path.GetPoint( b, r.nowOutRate );
		} else {
			vB				= path.GetPoint( b,              0 );
		}

		// The offset moves the rear sample before the direction is measured, so it tilts the
		// viewing direction as well as the position.
		vB					= vB + p.cameraPositionOffset;

		// 計算結果を代入する
		if( path.pathSource.enableSlope ) {
			// On sloped paths the vertical component of the direction is kept, and cameraX is
			// added on top of the path's own pitch.
			vA.y			+= p.cameraPositionOffset.y;
			Vector3 vD		= vA - vB;
			// If the two samples coincide, the direction is undefined and the transform is left
			// unchanged this frame.
			if( vD != Vector3.zero ) {
				vD.Normalize();

				// The camera ends up exactly length units behind vA along the normalised
				// direction, replacing the sampled rear point.
				vB			= Vector3.Scale( vD, new Vector3( -length, -length, -length ) ) + vA;
				Quaternion qY	= Quaternion.LookRotation( vD );
				qY				= Quaternion.Euler( new Vector3( p.cameraX + qY.eulerAngles.x, qY.eulerAngles.y, 0 ) );

				camTra.position	= vB;
				camTra.rotation	= qY;
			}

		} else {
			// On flat paths vA is lowered or raised to vB's height, so the direction is horizontal
			// and the pitch is cameraX alone.
			vA.y			= vB.y;
			Vector3 vD		= vA - vB;
			if( vD != Vector3.zero ) {
				vD.Normalize();

				vB				= Vector3.Scale( vD, new Vector3( -length, -length, -length ) ) + vA;
				Quaternion qY	= Quaternion.LookRotation( vD );
				qY				= Quaternion.Euler( new Vector3( p.cameraX, qY.eulerAngles.y, 0 ) );

				camTra.position	= vB;
				camTra.rotation	= qY;
			}
		}
	}

    /// <summary>
    /// fovXMax is the x extent of the correction curve and also divides the coefficient excess in
    /// getFovMag.
    /// </summary>
    private const float fovXMax = 3.3f;
    private const float fovYMax = 1f;

    /// <summary>
    /// Static smoothing state shared by every caller of SetupFovByNitro; the target is recomputed
    /// only when the desired FOV changes.
    /// </summary>
    private static float targetFieldOfViewEx = 0f;
    private static float prevTargetFieldOfView = 0f;

    // 画角の補正カーブ
    private static readonly Vector2[] fovBezier = new Vector2[] {
		new Vector2( 0, 0 ),
		new Vector2( 1, 1 ),
		new Vector2( fovXMax, fovYMax )
	};

}
