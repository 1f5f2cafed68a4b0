/*
 * Places a wheel model under each suspension node of the car and poses it every frame.
 * AttachWheels removes earlier wheels and instantiates one per tagged node. SetSteer and
 * SetSteerAngle only store an angle. LateUpdate applies offset, ride height, camber and front
 * steering to each wheel's local transform.
 */
using UnityEngine;

/// <summary>
/// 「Car Wheels」コンポーネント. サスペンションのノード (タグ CarParts_Sus*) にホイールモデルを付け、
/// アライメント (キャンバー角, オフセット, 車高) と前輪の舵角を与える.
/// </summary>
public class CarWheels : MonoBehaviour
{
	private static readonly string[] SUS_TAGS = { "CarParts_SusFrontL", "CarParts_SusFrontR", "CarParts_SusRearL", "CarParts_SusRearR" };
	private const float MAX_STEER_ANGLE = 30.0f;	// SetSteer(±1) のときの舵角 (度)

	public CarParameter.WheelAlignParameter align = new CarParameter.WheelAlignParameter();
	private GameObject[] wheels = new GameObject[4];	// SUS_TAGS の順
	private float steerAngle;

	public void AttachWheels(GameObject wheelPrefab)
	{
		for (int i = 0; i < wheels.Length; i++) {
			// Old wheels are destroyed before new ones attach; a null prefab leaves the car
			// without wheels.
			if (wheels[i] != null) {
				Destroy(wheels[i]);
			}
			wheels[i] = null;
		}
		if (wheelPrefab == null) {
			return;
		}
		foreach (Transform t in GetComponentsInChildren<Transform>()) {
			int i = System.Array.IndexOf(SUS_TAGS, t.gameObject.tag);
			// Only the first node found per tag gets a wheel, so duplicate tags are ignored.
			if (i >= 0 && wheels[i] == null) {
				wheels[i] = (GameObject)Instantiate(wheelPrefab);
				// worldPositionStays false keeps the prefab's local pose relative to the node;
				// LateUpdate overwrites position and rotation anyway.
				wheels[i].transform.SetParent(t, false);
			}
		}
	}

	// -1 (左) ～ +1 (右).
	public void SetSteer(float steer)
	{
		SetSteerAngle(steer * MAX_STEER_ANGLE, true);
	}

	// 前輪の舵角 (度).
	public void SetSteerAngle(float angle, bool immediate)
	{
		// The immediate flag is not used; the angle takes effect on the next LateUpdate.
		steerAngle = angle;
	}

	void LateUpdate()
	{
		for (int i = 0; i < wheels.Length; i++) {
			if (wheels[i] == null) {
				continue;
			}
			// Indices 0 and 1 are the front pair in SUS_TAGS order, and even indices are left,
			// giving side -1.
			bool front = i < 2;
			float side = (i % 2 == 0) ? -1.0f : 1.0f;
			float camber = front ? align.camberF : align.camberR;
			float offset = front ? align.offsetF : align.offsetR;
			wheels[i].transform.localPosition = new Vector3(side * offset, -align.shakou, 0.0f);
			// Camber sign flips with side, so left and right wheels tilt as mirror images; rear
			// wheels never steer.
			wheels[i].transform.localRotation = Quaternion.Euler(0.0f, front ? steerAngle : 0.0f, -side * camber);
		}
	}
}
