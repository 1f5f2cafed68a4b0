/*
 * Finds the point where the in-plane normals of two objects' forward directions cross. This is the
 * centre of a circle-like arc joining the two positions, and it is recomputed every frame from
 * obj[0] and obj[1].
 */
using UnityEngine;


public class CalcTest : MonoBehaviour {
	public GameObject[] obj;

	public Vector3 p0;
	public Vector3 p1;
	public Vector3 slope0;
	public Vector3 slope1;

	// Use this for initialization
	void Start () {
		slope0 = slope0.normalized;
		slope1 = slope1.normalized;
	}

	/// <summary>
	/// A 2D cross product in the XZ plane; the Y components are ignored.
	/// </summary>
	float cross(Vector3 v0, Vector3 v1) {
		return (v0.x * v1.z - v0.z * v1.x);
	}
	
	// Update is called once per frame
	void Update () {
		p0 = obj[0].transform.position;
		p1 = obj[1].transform.position;
		slope0 = obj[0].transform.forward;
		slope1 = obj[1].transform.forward;
		
		CalcCurveOrigin(p0, p1, slope0, slope1);

	}

	
	// *** 2d curvefor test
	private Vector3 CalcCurveOrigin(Vector3 p0, Vector3 p1, Vector3 slope0, Vector3 slope1)
	{
		Vector3 n = Vector3.Cross(slope0, slope1);
		Vector3 s0n = Vector3.Cross(n, slope0);
		Vector3 s1n = Vector3.Cross(n, slope1);
		
		// Solves p0 + rate*s0n lying on the line through p1 along s1n; e.g. p0=(0,0,0),
		// slope0=(0,0,1), p1=(1,0,1), slope1=(1,0,0) gives s0n=(1,0,0), s1n=(0,0,-1), a=1, b=1,
		// result (1,0,0).
		float a = cross(s1n, p1-p0);
		float b = cross(s1n, s0n);
		
		// b is zero when the two normals are parallel, including when the slopes are parallel and
		// n is zero, so there is no single crossing.
		if (b == 0) {
			// 急激な傾斜変更			(80Dの拓道)
			// 後続の動きがどうかんがえても 60Rの右!!って感じになり
			// スライダをちょっと制動するとかで和らぐならがまんできなくもないけど
			// 急激な加速度がかかるので\(^_^/　むり
			return Vector3.zero;
		}

		float rate = a / b;
		Vector3 p = s0n * rate;
		p = p0 + p;

		return p;
	}
}
