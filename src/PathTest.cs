/*
 * Drives this object along the "PlayerPath" path: Start builds a mesh from the path points and, if
 * a LineRenderer is attached, traces the path, while Update places the object at currentRate and
 * lateral offsetRate, rolls chassis from the path slope and moves currentRate with the mouse
 * buttons.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathTest : MonoBehaviour {

	public GameObject chassis;

	public Mesh blurMesh;

	public PathScript path;

	public List<PathDataScript.Point> pointList;

	public float speed=1.0f/3600f;

	public float currentRate;

	public float offsetRate;

	// Use this for initialization
	void Start () {
		path = PathScript.GetPath( "PlayerPath" );
		pointList = path.pathSource.pointList;

		// Each point gets three vertices at the same position; the triangle indices, colors and
		// UVs are left at defaults.
		int vertSize = pointList.Count*3;
		int triSize = pointList.Count*4;

		Vector3[] vertices = new Vector3[vertSize];
		for (int i = 0; i < pointList.Count; ++i){
			var p = pointList[i];
			vertices[i*3].Set( p.positionX, p.positionY, p.positionZ );
			vertices[i*3+1].Set( p.positionX, p.positionY, p.positionZ );
			vertices[i*3+2].Set( p.positionX, p.positionY, p.positionZ );
		}

		// メッシュの生成
		blurMesh = new Mesh();
		blurMesh.name = "RoadMesh";
		blurMesh.vertices = vertices;
		blurMesh.triangles = new int[(triSize)*3];
		blurMesh.colors = new Color[vertSize];
		blurMesh.uv = new Vector2[vertSize];

		LineRenderer lr = this.gameObject.GetComponent<LineRenderer>();
		if( lr != null )
		{
			float length = path.GetLength();
			float step = 2.0f;
			// Samples every 2 units including both ends, e.g. a length of 10 gives 6 points at
			// rates 0, 0.2 … 1.
			int num = (int)(length/step)+1;
			lr.SetVertexCount(num);

			float offset = 0;
			for( int i=0; i<num; ++i )
			{
				float r = offset/length;
				if( r <= 0 ) { r = 0; }
				if( r >= 1 ) { r = 1; }
				lr.SetPosition( i, path.GetPoint( r, 0 ) );
				offset += step;
			}
		}
	}

	// Update is called once per frame
	void Update () {

		if( offsetRate < -1 ){ offsetRate = -1; }
		if( offsetRate > 1 ){ offsetRate = 1; }

		// 車体の配置
		Vector3 pos = path.GetPoint( currentRate, offsetRate );
		// 車体の回転
		Vector3 axis;
		float angle;
		GetAxisAndAngleOfPath( currentRate, out axis, out angle );

		this.transform.localPosition = pos;
		chassis.transform.localRotation = Quaternion.AngleAxis( angle, axis );

		if( Input.GetMouseButton(1) )
		{
			currentRate -= speed;
		}
		else if( Input.GetMouseButton(0) )
		{
			currentRate += speed;
		}
		// Wraps around, so stepping past either end jumps to the other.
		if( currentRate < 0 ) { currentRate = 1.0f; }
		if( currentRate > 1 ) { currentRate = 0.0f; }
	}

	protected void GetAxisAndAngleOfPath( float rate, out Vector3 axis, out float angle )
	{
		// 傾斜（roll）を取り出す
		Vector3 slope = path.GetSlope( rate );
		if( slope.magnitude < 0.001f )
		{
			axis = Vector3.up;
			angle = 0.0f;
			return;
		}

		Quaternion rot = Quaternion.LookRotation( slope );
		rot.ToAngleAxis( out angle, out axis );
		// Flipping both axis and angle keeps the same rotation while making the axis point upward,
		// e.g. 90° about down becomes 270° about up.
		if( axis.y < 0 )
		{
			axis.Scale( new Vector3(-1,-1,-1) );
			angle = 360.0f - angle;
		}
	}

}
