/*
 * Places a light-blur renderer under a separate effect camera and keeps it posed as this object
 * appears to the race's main camera. Start finds the effect camera by name, creates the renderer
 * from objRendererPrefab, copies edgeList into it and adds a direction node; if the camera is
 * missing, the object is deactivated instead. Each LateUpdate reads the main camera from the race
 * controller and re-poses the renderer. It also clears the renderer when the manager requests it,
 * and fades its alpha by how squarely the light faces the camera and how far the renderer moved
 * since the last frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarEffectLightBlurAnchor : MonoBehaviour
{
	private GameObject						gameController;
	private Camera							mainCamera;
	private Camera							effectCamera;

	private GameObject						objTrail;

	private Vector3							oldPos;

	public bool								draw_handle		= true;
	public List<LightBlurRenderer2.Edge>	edgeList;

	private LightBlurRenderer2				lightBlurRenderer2Script;

	public GameObject						targetADDitaObj;
	private Vector3							normalDir;
	private GameObject						normalNode;

	public GameObject objRendererPrefab{get;set;}
	
	public int edgeCount{
		get{
			return edgeList.Count;
		}
	}

	private Color		baseColor;

	public void SetNormal(Vector3 normal){
		normalDir = normal;
	}

	private static Quaternion QuaternionFromMatrix(Matrix4x4 m) {
		return Quaternion.LookRotation( m.GetColumn( 2 ), m.GetColumn( 1 ) );
	}

	/// <summary>
	/// Expresses this object's transform in main-camera view space and writes it as the target's
	/// local pose, so that under the effect camera the target sits where this object appears to the
	/// main camera. Negating the third row flips view-space z, because Unity view matrices look
	/// down -z. Does nothing while mainCamera is null.
	/// </summary>
	private void UpdateBlurTransform(GameObject target){

		if( mainCamera ){
			Matrix4x4	worldToCameraMatrix	= mainCamera.worldToCameraMatrix;
			Matrix4x4	trailWorldMatrix	= this.transform.localToWorldMatrix;

			worldToCameraMatrix.m20	= -worldToCameraMatrix.m20;
			worldToCameraMatrix.m21	= -worldToCameraMatrix.m21;
			worldToCameraMatrix.m22	= -worldToCameraMatrix.m22;
			worldToCameraMatrix.m23	= -worldToCameraMatrix.m23;
			Matrix4x4	cmWorldMatrix		= worldToCameraMatrix * trailWorldMatrix ;

			// The translation column of the combined matrix gives the position; rotation is
			// rebuilt from its z (forward) and y (up) columns.
			Vector3		headPosition	= new Vector3		( cmWorldMatrix.m03,cmWorldMatrix.m13,cmWorldMatrix.m23 );
			Quaternion	headRotation	= QuaternionFromMatrix( cmWorldMatrix );


			target.transform.localPosition	= headPosition;
			target.transform.localRotation	= headRotation;
		}
	}

	private void CreateLightBlur(){
		// Nothing is created when objRendererPrefab is unset; effectCamera must already be
		// assigned by Start.
		if( objRendererPrefab ){
			objTrail = ((GameObject)Instantiate(objRendererPrefab));
			// 描画用カメラの下にぶら下げる
			objTrail.transform.SetParent(effectCamera.gameObject.transform,false);
			UpdateBlurTransform(objTrail);
			lightBlurRenderer2Script = objTrail.GetComponent<LightBlurRenderer2>();
			// Replaces whatever edges the prefab carried with this anchor's edgeList.
			lightBlurRenderer2Script.edgeList.Clear();
			foreach( var e in edgeList ){
				lightBlurRenderer2Script.edgeList.Add(e);
			}

			normalNode = new GameObject();
			normalNode.name = "LightDirection";
			normalNode.transform.SetParent(objTrail.transform);
			// The new node was created at the world origin and SetParent keeps its world position,
			// so aiming at the point normalDir makes its forward the direction of normalDir.
			// SetNormal must therefore run before Start, and later calls do not re-aim the node.
			normalNode.transform.LookAt(normalDir,Vector3.up);

			// The prefab's original colour is cached so LateUpdate scales alpha from it each frame
			// instead of compounding.
			baseColor = lightBlurRenderer2Script.color;
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		var oldCamObj = GameObject.Find("EffectLightBlurCamera");
		if(oldCamObj != null)
		{
			effectCamera = oldCamObj.GetComponent<Camera>();
			CreateLightBlur();
		}else
		{
			// A deactivated object gets no LateUpdate, so the renderer fields that were never
			// created are not touched.
			gameObject.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	/// <summary>
	/// The controller is cached once found, but mainCamera is re-read every frame so camera
	/// switches are followed.
	/// </summary>
	void LateUpdate() {
		// メインカメラの取得
		if (gameController == null) {
			gameController = GameObject.FindGameObjectWithTag ("GameController");
		} 
		if (gameController != null) {
			RaceControllerMasterScript masterScript = gameController.GetComponent<RaceControllerMasterScript> ();
			if (masterScript != null) {
				mainCamera = masterScript.dataBase.mainCamera;
			}
		}

		if(mainCamera && effectCamera) {
			// The manager raises this flag and lowers it after its own camera renders, so every
			// anchor can see a request within the same frame.
			if(CarEffectLightBlurManager.instance.IsClearRequested()) {
				lightBlurRenderer2Script.Clear();
			}
			UpdateBlurTransform(objTrail);

			// カメラの向きを取得
			Vector3 cameraForward = effectCamera.transform.forward;

			// 光の向き取得
			Vector3 lightDir = normalNode.transform.forward;

			// power is 1 when the light points straight at the camera, 0 when perpendicular and
			// negative when it points away.
			float power = -Vector3.Dot(cameraForward, lightDir);

			float move = (objTrail.transform.position - oldPos).magnitude;
			// A still renderer gets rate 0.1 and a move of 0.1 units or more gets 1; for example,
			// a move of 0.05 gives Lerp(0.1, 1, 0.5) = 0.55.
			float rate = Mathf.Lerp(0.1f, 1.0f, move * 10f);
			rate = Mathf.Clamp(rate, 0f, 1f);
			oldPos = objTrail.transform.position;

			power *= rate;
			// Clamping at zero keeps the alpha from going negative when the light faces away.
			if(power < 0f) {
				power = 0f;
			}
			lightBlurRenderer2Script.color.a = baseColor.a * power;
		}
	}

	/// <summary>
	/// The renderer is parented to the effect camera, not to this object, so it has to be destroyed
	/// explicitly here.
	/// </summary>
	void OnDestroy()
	{
		if( objTrail ){
			DestroyImmediate(objTrail);
		}
	}
}
