using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ライトの光跡 (ライトブラー) の描画. 描画は無い (空の絵) ので、辺と色を持つだけ.
/// </summary>
public class LightBlurRenderer2 : MonoBehaviour
{
	[System.Serializable]
	public class Edge
	{
		public Vector3 v0;
		public Vector3 v1;
	}

	public List<Edge> edgeList = new List<Edge>();
	public Color color = Color.white;

	// たまった光跡を消す (描画が無いので消すものも無い).
	public void Clear()
	{
	}
}
