/*
 * Builds the list of mesh edges along which light blur is drawn outside a car body. exec copies
 * the target mesh's vertices, moves them to world space relative to offset's position, and feeds
 * every triangle side to sub. sub either counts a repeat of an existing edge, matched by index or
 * by nearly equal position, or adds a new edge. Only edges never repeated survive, and these are
 * filtered by the Option flags on z and x into outlines. Each exec clears earlier results.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * LightBlur を、車ボディの外側に描画するための辺リストを作成するくん！
 * 
 * 使い方：
 * new CarEffectLightBlurEdgeDetection()
 * exec(...)
 * できた outlines を使う
 */
public class CarEffectLightBlurEdgeDetection
{
	/// <summary>
	/// Flags combine bitwise: Head accepts edges touching z &gt; 0, Tail edges touching z &lt; 0,
	/// and IgnoreCenter rejects edges touching the band around x = 0.
	/// </summary>
	public enum Option
	{
		Head			= 1 << 0,
		Tail			= 1 << 1,
		IgnoreCenter	= 1 << 2,
	};

	public GameObject				target;
	public MeshFilter				meshFilter;
	public Mesh						mesh;

	public Vector3[]				vertices;
	public int[]					triangles;

	[Serializable]
	public class Edge
	{
		public Edge( int _i0, int _i1 ) { i0 = _i0; i1 = _i1; times = 0; }
		public int i0;
		public int i1;
		public int times;
	}

	private List<Edge>				edges = new List<Edge>();

	public List<Edge>				outlines = new List<Edge>();

	/*
	 * LightBlur でレンダリングする辺リストを exec() で作って outlines に入れてくれる！
	 */
	public void exec( GameObject target_, Transform offset, Option option )
	{
		target = target_;

		edges.Clear();
		outlines.Clear();

		/*
		 * 取得
		 */
		meshFilter	= target.GetComponent<MeshFilter>();
		// Unity's MeshFilter.mesh returns an instance of the mesh and vertices returns a copied
		// array, so the rewrites below do not move the rendered body.
		mesh		= meshFilter.mesh;
		vertices	= mesh.vertices;
		triangles	= mesh.triangles;

		// 頂点は、ボディのローカル座標からワールド座標になおしてから
		// オフセットのローカル座標でロード系に変換する
		//
		for( int i = 0; i < vertices.Length; i++ )
		{
			vertices[i] = target.transform.TransformPoint(vertices[i]);
			// Only offset's position is removed; its rotation and scale are not applied, so the x
			// and z tests below are along world axes centred on offset.
			vertices[i] = vertices[i] - offset.position;
		}

		/*
		 * 各三角形ごとの辺を作る。同じ辺がないかチェック
		 * 
		 * 結果は edges に入る
		 * 
		 * ※辺がかぶる、というのは、ペーパーなどで、セパレータがかかっていること。その場所にライトブラーが発生しないように
		 * このフィルタをかます
		 */
		for( int i = 0; i < triangles.Length / 3; i++ )
		{
			int offs = i * 3;

			int i0 = triangles[offs + 0];
			int i1 = triangles[offs + 1];
			int i2 = triangles[offs + 2];

			// 辺をつくる。
			// 但し、同じ辺がすでにあれば、俺カウントアップ
			sub(i0, i1, edges);
			// Each triangle registers its three sides, so a side shared by two triangles ends with
			// times 1 and a side used by only one triangle keeps times 0.
			sub(i1, i2, edges);
			sub(i2, i0, edges);
		}

		/*
		 * 辺の取捨選択
		 */
		// 重複がない辺を相互に比較！
		foreach( var e in edges )
		{
			// times == 0 keeps edges used by exactly one triangle, which form the mesh's open
			// boundary; edges duplicated at a seam, even with different indices, are counted as
			// repeats and dropped.
			if( e.times == 0 )
			{
				bool filt = false;

				Vector3 v0 = vertices[e.i0];
				Vector3 v1 = vertices[e.i1];

				// 描画したいZ座標であれば無条件で採用
				if( (option & Option.Head) != 0 )
				{
					if(	(v0.z > 0.0f) || (v1.z > 0.0f) ){
						filt = true;
					}
				}
				if( (option & Option.Tail) != 0 )
				{
					if(	(v0.z < 0.0f) || (v1.z < 0.0f) ){
						filt = true;
					}
				}

				//	センター付近は除外するならし。
				if( (option & Option.IgnoreCenter) != 0 )
				{
					// The edge is rejected if either vertex lies within 0.3 units of x = 0.
					float centerWidth = 0.3f;
					if(	(Mathf.Abs(v0.x) < centerWidth)
					||	(Mathf.Abs(v1.x) < centerWidth) )
					{
						continue;
					}
				}
				// 一番後ろニキはもうやめない？あともうちょっとだからさ！
				{
					float TAIL_OMIT_Z = 0.85f;
					// && binds tighter than ||, so the edge is dropped when either vertex has z in
					// [0, 0.85). For example, z values 1.0 and 0.5 are dropped, while 1.0 and -0.2
					// pass. This applies whatever the options are.
					if( v0.z < TAIL_OMIT_Z && v0.z >= 0.0f || v1.z < TAIL_OMIT_Z && v1.z >= 0.0f )
					{
						continue;
					}
				}

				// 結果
				if( filt )
				{
					// filt is set only by Head or Tail, so with neither flag outlines stays empty.
					outlines.Add(e);
				}
			}
		}
	}

	/*
	 * 同じ辺がないかチェックして、あれば情報を更新、無ければ追加する。
	 * 辺の向きは二つ届く：I0,I1。こういう順番で方向が決まる
	 */
	private void sub( int i0, int i1, List<Edge> edges )
	{
		// Each call scans all edges so far, which makes building the list quadratic in edge count.
		// Every existing edge that matches in either direction is counted, and a new edge is
		// added, in the direction given, only when nothing matched.
		var v0 = vertices[i0];
		var v1 = vertices[i1];

		bool found = false;
		foreach( var e in edges )
		{
			if(	((e.i0 == i0) && (e.i1 == i1))
			 ||	((e.i1 == i0) && (e.i0 == i1)) )
			{
				e.times++;
				found = true;
				continue;
			}

			// 大雑把な実数演算をしているので、辺の比較は若干の許容を設ける
			//
			var ev0 = vertices[e.i0];
			var ev1 = vertices[e.i1];
			// Positions here are already in offset-relative world units, so the tolerance is
			// 0.0001 units.
			var THRESHOLD = 0.0001f;

			//	距離
			if(	(((v0 - ev0).magnitude < THRESHOLD) && ((v1 - ev1).magnitude < THRESHOLD))
			||	(((v1 - ev0).magnitude < THRESHOLD) && ((v0 - ev1).magnitude < THRESHOLD)) )
			{
				e.times++;
				found = true;
				continue;
			}
		}

		if( !found )
		{
			edges.Add(new Edge(i0,i1));
		}
	}

}
