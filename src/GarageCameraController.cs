using UnityEngine;

// ガレージのカメラ: モードごとに決まった位置から車（ガレージの原点）を見る。Free と Lock は今の位置のまま。
// Sits on (or under) the scene object tagged "GarageCamera"; GarageManager finds it and sets its mode.
public class GarageCameraController : MonoBehaviour
{
	public enum CameraMode { Default, Color, Wing, Aero, Wheel, Height, FrontWheel, RearWheel, Neon, MyPage, Free, Lock }

	// The screen area a debug GUI covers (GarageTuningController): no camera drag starts there (headless: there is no drag).
	public static Rect guiRect;

	// Position and look-at point per mode, Default .. MyPage.
	private static readonly Vector3[] positions = {
		new Vector3(4.5f, 1.6f, 4.5f), new Vector3(-4f, 1.5f, 4f), new Vector3(0f, 2.2f, -5f), new Vector3(3f, 0.8f, 4.5f), new Vector3(3.2f, 0.6f, 1.2f),
		new Vector3(5f, 0.5f, 0f), new Vector3(2.5f, 0.5f, 2.8f), new Vector3(2.5f, 0.5f, -2.8f), new Vector3(3f, 0.3f, 3f), new Vector3(5f, 1.8f, 3f) };
	private static readonly Vector3[] targets = {
		new Vector3(0f, 0.5f, 0f), new Vector3(0f, 0.5f, 0f), new Vector3(0f, 1f, -1.5f), new Vector3(0f, 0.4f, 1.5f), new Vector3(0.8f, 0.35f, 1.3f),
		new Vector3(0f, 0.3f, 0f), new Vector3(0.8f, 0.35f, 1.3f), new Vector3(0.8f, 0.35f, -1.3f), Vector3.zero, new Vector3(0f, 0.6f, 0f) };

	private CameraMode mode = CameraMode.Default;

	public CameraMode cameraMode
	{
		get { return this.mode; }
		set {
			this.mode = value;
			if (value < CameraMode.Free) {
				base.transform.position = positions[(int)value];
				base.transform.LookAt(targets[(int)value]);
			}
		}
	}

	public bool enableDraw
	{
		set {
			foreach (Camera c in base.GetComponentsInChildren<Camera>(true)) {
				c.enabled = value;
			}
		}
	}

	void Start()
	{
		this.cameraMode = this.mode;
	}
}
