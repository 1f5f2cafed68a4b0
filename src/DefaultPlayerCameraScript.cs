/*
 * Provides a camera that rides on the "Player"-tagged object. When cameras switch, OnChangeCamera
 * parents it to the player and either places it at the local pose recorded in Awake or starts it
 * at the previous camera's local pose. In the second case, Update blends the pose back to the
 * Awake pose over half a second.
 */
using UnityEngine;


/// <summary>
/// デフォルトタイミング用プレイヤーカメラ
/// </summary>
public class DefaultPlayerCameraScript : MonoBehaviour, IMonoBehaviorJsonSerializable {
	[System.Serializable]
	public class Parameter {
		public bool	isBeforeCameraLeap;		// true = 1つ前のカメラの位置から補間を開始する
	}

	public Parameter parameter = new Parameter();

	protected Vector3    awakeLocalPosition;
	protected Quaternion awakeLocalRotation;
	protected Vector3    awakeLocalScale;


	/// <summary>
	/// The pose the blend starts from, captured from the previous camera in OnChangeCamera.
	/// </summary>
	protected Vector3 slerpSrcPosition    = Vector3.zero;
	protected Quaternion slerpSrcRotation = Quaternion.identity;
	protected Vector3 slerpSrcScale       = Vector3.zero;
	/// <summary>
	/// A value of 1 means no blend is running; OnChangeCamera sets 0 to start one.
	/// </summary>
	protected float slerpRatio            = 1.0f;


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
		parameter	= JsonHelper.Deserialize<Parameter>( json );
	}


	/// <summary>
	/// カメラの切り替え時にコールバックされる
	/// </summary>
	/// <param name="beforeCamera">1つ前に使われていたカメラ</param>
	public void OnChangeCamera(Camera beforeCamera) {
		GameObject player = GameObject.FindGameObjectWithTag("Player");

		// If no player is found, the transform and the blend state stay as they were.
		if (player != null) {
			this.transform.position = player.transform.position;
			this.transform.rotation = player.transform.rotation;
			// Parenting happens after matching the player's world pose, so the local values set
			// below are relative to the player.
			this.transform.parent   = player.transform;

			// 1つ前のカメラの位置から補間開始するならば
			if (beforeCamera != null && parameter.isBeforeCameraLeap) {
				slerpRatio = 0.0f;
				// The previous camera's local values are copied as they are and applied relative
				// to the player, whatever that camera's parent was.
				slerpSrcPosition = beforeCamera.transform.localPosition;
				slerpSrcRotation = beforeCamera.transform.localRotation;
				slerpSrcScale    = beforeCamera.transform.localScale;

				this.transform.localPosition = slerpSrcPosition;
				this.transform.localRotation = slerpSrcRotation;
				this.transform.localScale    = slerpSrcScale;

			} else {
				slerpRatio = 1.0f;
				this.transform.localPosition = this.awakeLocalPosition;
				this.transform.localRotation = this.awakeLocalRotation;
				this.transform.localScale    = this.awakeLocalScale;
			}
		}
	}


	private void Start() {

	}

	private void Update() {
		// 1つ前のカメラの位置から補間中ならば
		if (slerpRatio < 1.0f) {
			// The blend advances 2 per second and finishes in 0.5 s, which is about 30 frames at
			// 60 fps.
			slerpRatio += Time.deltaTime * 2.0f;
			slerpRatio = Mathf.Clamp(slerpRatio, 0.0f, 1.0f);

			// Vector3.Slerp interpolates the direction and length of the position and scale
			// vectors rather than moving along a straight line.
			Vector3    src = Vector3   .Slerp( slerpSrcPosition, this.awakeLocalPosition, slerpRatio );
			Quaternion qQQ = Quaternion.Slerp( slerpSrcRotation, this.awakeLocalRotation, slerpRatio );
			Vector3    scl = Vector3   .Slerp( slerpSrcScale,    this.awakeLocalScale,    slerpRatio );
			
			this.transform.localPosition = src;
			this.transform.localRotation = qQQ;
			this.transform.localScale    = scl;
		}
	}

	private void Awake() {
		// Captures the prefab pose before any OnChangeCamera call can reparent or move the camera.
		this.awakeLocalPosition = this.transform.localPosition;
		this.awakeLocalRotation = this.transform.localRotation;
		this.awakeLocalScale    = this.transform.localScale;
	}
}
