/*
 * Helper driven by StartCameraOffsetScript.LateUpdate once the clip sequence ends. Each frame it
 * reuses DefaultCurveCameraScript to place the camera and set the FOV from the initial 10 degrees,
 * then tilts the view about local x by an angle that shrinks from 2 degrees as the FOV approaches
 * the value that call returns.
 */
using UnityEngine;

public class StartCameraScript
{
	// 変数
	private const float initFov = 10.0f;
	private StartCameraOffsetScript start_script;
	private Transform transform;
	private Camera camera;
	private GameObject player;
	private CarScript playerCar;

	private float tc;
	private float holdTime;

	private Vector3[] cLocalPosis;	// カメラ
	private Vector3[] pLocalPosis;	// 対象
	private Vector2[] vposis;
	private Vector3 lookat;

	private GameObject CameraPosis;
	private GameObject LookatPosis;

	private int nFrame;
	private Vector3  cLocalPosi_0;
	private Vector3  position0;
	private Quaternion localRotation0;

	public void init( StartCameraOffsetScript start_script_, Transform org_parent ) {
		start_script = start_script_;
		transform = start_script.transform;
		camera = start_script.GetComponent<Camera> ();
		camera.fieldOfView = initFov;

		player = GameObject.FindGameObjectWithTag("Player");
		if( player != null ){
			playerCar = player.GetComponent<CarScript>();
		}

		// ズームスピード
		DefaultCurveCameraScript.zoomSpeed = 3.0f;

		//　ライトブラーを消去する
		CarEffectLightBlurManager.instance.Clear();
	}


	public void late_update() {
		nFrame++;

		// ---- デフォルトビュー用機能を使いまわすこと

		DefaultCurveCameraScript.SetupCameraTransform(transform,player,"StartCameraScript");
		float maxFov = DefaultCurveCameraScript.SetupFovByNitro(playerCar,camera,this.GetType().FullName);

		// 使い回しで、高級感の演出
		float bunbo = (maxFov-initFov);
		// FOV progress from 10 toward the returned value. For example, with a value of 50 and a
		// current FOV of 30, progress is 0.5, giving a 1 degree tilt. A zero range counts as done,
		// giving no tilt.
		float time = (bunbo == 0.0f) ? 1.0f : (camera.fieldOfView-initFov) / bunbo;
		Quaternion ra = Quaternion.AngleAxis(Mathf.Lerp(+2,0,time), Vector3.right);
		transform.localRotation *= ra;
	}
}
