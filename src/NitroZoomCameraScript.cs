/*
 * Eases the camera field of view toward targetFieldOfView while the Player-tagged car's nitro is
 * in use, and back to the value read in Awake otherwise. It moves at a constant targetSpeed
 * degrees per second and is clamped between the two values.
 */
using UnityEngine;

/// <summary>
/// ナイトロ時のカメラズームを行うクラス
/// </summary>
public class NitroZoomCameraScript : MonoBehaviour, IMonoBehaviorJsonSerializable {

	public float		targetFieldOfView = 50;		// 目標値
	public float		targetSpeed = 10.0f;		// ズーム速度
	private float		awakeFieldOfView;			// 初期値

	public string Serialize() { return string.Empty; }
	public void   Deserialize( string json ){}

	void Awake() {
		Camera c = GetComponent<Camera>();
		if( c != null ){
			awakeFieldOfView = c.fieldOfView;
		}
	}

	void Update() {
		GameObject goPlayer = GameObject.FindGameObjectWithTag("Player");
		CarScript player = null;
		if( goPlayer != null ){
			player = goPlayer.GetComponent<CarScript>();
		}

		Camera camera = this.gameObject.GetComponent<Camera>();
		if( player != null && camera != null ){
			float tarFovVal = this.awakeFieldOfView;
			if( player.isInUseNitro ){
				tarFovVal = targetFieldOfView;
			}

			// CompareTo is an exact comparison, so the clamp is what lands the value on the
			// target. For example, a speed of 10 at 60 fps moves about 0.17 per frame.
			if( 0 != tarFovVal.CompareTo(camera.fieldOfView) ){
				// 値を目標値まで変更する
				float v = tarFovVal - camera.fieldOfView;
				      v = (v < 0) ? -1 : 1;
				      v *= targetSpeed;

				camera.fieldOfView += v * Time.deltaTime;

				if( targetFieldOfView > this.awakeFieldOfView ){
					camera.fieldOfView = Mathf.Clamp( camera.fieldOfView, awakeFieldOfView, targetFieldOfView );
				}else{
					camera.fieldOfView = Mathf.Clamp( camera.fieldOfView, targetFieldOfView, awakeFieldOfView );
				}
			}
		}
	}
}
