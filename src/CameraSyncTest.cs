using UnityEngine;

public class CameraSyncTest : MonoBehaviour {
	public Camera[] cameras;
	public GameObject[] cubes;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		cubes[1].transform.localPosition = cubes[0].transform.localPosition;
		float tan0 = Mathf.Tan(cameras[0].fieldOfView*Mathf.Deg2Rad*0.5f);
		float tan1 = Mathf.Tan(cameras[1].fieldOfView*Mathf.Deg2Rad*0.5f);
		// Ratio of half-angle tangents, e.g. FOV 60 and 90 give 1/0.577 ≈ 1.73.
		float scale = tan1/tan0;
		cameras[1].transform.localScale = new Vector3(scale,scale,1);
	}
}
