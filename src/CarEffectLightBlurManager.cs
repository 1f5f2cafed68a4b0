/*
 * Keeps the light-blur camera matched to the race's main camera and decides when blur renderers
 * must be cleared. instance lazily finds this component on the EffectLightBlurCamera child of
 * GARRIREXRacing. Each LateUpdate copies the clip planes and scales the transform by the
 * field-of-view ratio. It raises a clear request when the main camera is replaced, turns more than
 * maxCameraRotation degrees, or moves more than maxCameraDistance in one frame. Anchors read that
 * request, and OnPostRender lowers it after this camera renders.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// ライトブラーエフェクト管理クラス
/// </summary>
public class CarEffectLightBlurManager : MonoBehaviour
{
	//--------------------
	// インスタンス
	private static CarEffectLightBlurManager _instance = null;
	public static CarEffectLightBlurManager instance {
		// Only a found component is cached; while the lookup fails it is repeated on every access
		// and null is returned.
		get {
			if(_instance != null)
			{
				return _instance;
			}
			var garrirexRacing = GARRIREXRacing.instance;
			if(garrirexRacing != null)
			{
				var subTrans = garrirexRacing.gameObject.transform.FindChild("EffectLightBlurCamera");
				var subObj = subTrans != null ? subTrans.gameObject : null;
				if(subObj != null)
				{
					CarEffectLightBlurManager script = subObj.GetComponent<CarEffectLightBlurManager>();
					_instance = script;
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// ライトブラーの切り替え
	/// </summary>
	public static CarEffectLightBlurManager SetActive(bool val){
		if(instance != null)
		{
			var gameObj = instance.gameObject;
			if(gameObj != null)
			{
				// Init runs only when the active state actually changes, rebinding the controller
				// and camera before the object is switched.
				if(gameObj.activeSelf != val)
				{
					instance.Init();
					gameObj.SetActive(val);
				}
				return instance;
			}
		}
		return null;
	}




	//--------------------
	// 各車ライトブラープレハブ
	public List<GameObject>		objLightBlurRenderer2Prefabs;

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init()
	{
		// With no GameController-tagged object at this moment, raceMasterScript stays null and
		// LateUpdate does nothing until Init runs again.
		var gameController = GameObject.FindGameObjectWithTag ("GameController");
		if (gameController != null) {
			raceMasterScript = gameController.GetComponent<RaceControllerMasterScript> ();
		} else {
			raceMasterScript = null;
		}
		blurCamera = GetComponent<Camera>();
	}

	private RaceControllerMasterScript	raceMasterScript;
	private Camera 						blurCamera;
	private Camera 						mainCamera;
	private Camera 						mainCameraOld;
	private bool						clearRequest;

	public float						maxCameraDistance = 20f;
	public float						maxCameraRotation = 60f;
	private Vector3						cameraPosOld;
	private Quaternion					cameraRotOld;
	private Vector3						camera_scale;

	public enum Type
	{
		HEAD	= 0,
		TAIL	= 1,
	};

	/// <summary>
	/// ライトブラークリア
	/// </summary>
	public void Clear() {
		clearRequest = true;
	}

	public bool IsClearRequested() {
		return clearRequest;
	}

	void Awake () {
		Init();
	}

	void LateUpdate() {

		mainCamera = null;
		if( raceMasterScript != null ){
			mainCamera = raceMasterScript.dataBase.mainCamera;
		}

		if(mainCamera) {
			// メインカメラからライトブラーのレイヤーを外す
			mainCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("LightBlur"));
			// クリッピングを対応
			blurCamera.nearClipPlane = mainCamera.nearClipPlane;
			blurCamera.farClipPlane = mainCamera.farClipPlane;
			// 画角対応
			float mainHalfTangent = Mathf.Tan(mainCamera.fieldOfView * Mathf.Deg2Rad * 0.5f);
			float selfHalfTangent = Mathf.Tan(blurCamera.fieldOfView * Mathf.Deg2Rad * 0.5f);
			// Scaling the camera transform's x and y by tan(own half-FOV) / tan(main half-FOV)
			// makes children placed in main-camera coordinates project to the same screen point.
			// For example, a main FOV of 60 and a blur FOV of 90 give 1 / 0.577 ≈ 1.73.
			float scale = selfHalfTangent / mainHalfTangent;
			camera_scale.Set(scale, scale, 1.0f);
			transform.localScale = camera_scale;
			// カメラ切り替わったらブラー削除
			if(mainCamera != mainCameraOld) {
				Clear();
			}

			// メインカメラとブラーカメラの角度差分を取る
			Quaternion mainRotation = mainCamera.transform.rotation;
			// Skipped when a clear is already pending or the limit is zero or negative.
			if(!IsClearRequested() && maxCameraRotation > 0.0f) {
				float angleDiff = Quaternion.Angle(cameraRotOld, mainRotation);
				if(Mathf.Abs(angleDiff) > maxCameraRotation){
					Clear();
				}
			}

			// メインカメラとブラーカメラの位置差分を取る
			Vector3 mainPos = mainCamera.transform.position;
			if(!IsClearRequested() && maxCameraDistance > 0.0f) {
				float posDiff = Vector3.Distance(mainPos, cameraPosOld);
				if(posDiff > maxCameraDistance){
					Clear();
				}
			}
			// Stored every frame, so both limits compare consecutive frames rather than drift
			// since the last clear.
			cameraPosOld = mainPos;
			cameraRotOld = mainRotation;
			mainCameraOld = mainCamera;
		}
	}

	/// <summary>
	/// Runs after this camera renders, so a request lasts through one render; anchors whose
	/// LateUpdate runs before this manager's only see requests raised earlier in that frame.
	/// </summary>
	void OnPostRender() {
		// フラグ戻す
		clearRequest = false;
	}
}
