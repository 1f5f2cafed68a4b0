/*
 * Unity component that owns a path's data and its center spline, rebuilds the spline from the
 * data's control points, and turns an overall rate plus a side offset into a world position.
 * Enabled or deserialized paths register themselves in the static paths dictionary under their
 * lowercased name, where GetPath finds them. Widths come from the control points and are
 * interpolated per section, and the side offset is applied horizontally at right angles to the
 * spline tangent. In the editor it draws the center line, the edges and the event zones as gizmos,
 * walking the events in rate order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PathScript : MonoBehaviour, IMonoBehaviorJsonSerializable
{	
	//	パス構造
	public	PathDataScript	pathSource = new PathDataScript();
	//	パスの中央ライン
	public	MSplineScript	centerSpline = new MSplineScript();
	
	public	Color		pathColor = Color.green;
	public	Color		leftCurveColor = Color.red;
	public	Color		rightCurveColor = Color.blue;
	public	Color		justCurveColor = Color.white;

	public	string		initialName = string.Empty;
	
	/// <summary>
	/// Registry shared by all instances, keyed by lowercased path name; a later registration under
	/// the same name replaces the earlier one.
	/// </summary>
	public	static	Dictionary<string,PathScript>	paths = new Dictionary<string, PathScript>();
	public	static	PathScript	GetPath( string name )
	{
		// The lookup ignores case because both sides are lowercased. A missing name makes the
		// indexer throw, and that is turned into null.
		string nameLower = name.ToLower();

		try
		{
			return paths[nameLower];
		}
		catch( System.Exception )
		{
			return null;
		}
	}
	
	/// <summary>
	/// Returns the event points whose rate lies in [start,end], both ends included, in
	/// eventsPointList order rather than sorted. Returns null when either bound is outside [0,1] or
	/// the interval is empty.
	/// </summary>
	public	PathDataScript.EventsPoint[] FindPointSubsRateBetween( float start, float end )
	{
		if ( centerSpline == null )
		{
			return null;
		}
		if ( start < 0 || start > 1 )
		{
			return null;
		}
		if ( end < 0 || end > 1 )
		{
			return null;
		}
		if ( start >= end )
		{
			return null;
		}

		List<PathDataScript.EventsPoint> pointList = new List<PathDataScript.EventsPoint>();
		foreach ( PathDataScript.EventsPoint ep in pathSource.eventsPointList )
		{
			if ( ep.rate < start )
			{
				continue;
			}
			if ( ep.rate > end )
			{
				continue;
			}
			
			pointList.Add( ep );
		}
		
		return pointList.ToArray();
	}
	
	/// <summary>
	/// Finds the rate that lies a straight-line distance length away from nowRate at the same side
	/// offset. The first guess is length divided by the total length. Each pass scales the step by
	/// a damped correction until the chord is within 5%, for at most 10 passes. For example, length
	/// 10 on a 100-unit path starts with a step of 0.1; a chord of 8 gives err 1.25, and the step
	/// becomes 0.1*1.1875 = 0.11875. The result is capped at 1.
	/// </summary>
	public float IteratePathPosisionRatio( float nowRate, float sideOffset, float length )
	{
		float iterateAcc = length / centerSpline.Length;
		Vector3 now = GetPoint( nowRate, sideOffset );

		for ( int i = 0; i < 10; i++ )
		{
			Vector3 test = GetPoint( nowRate + iterateAcc, sideOffset );
			Vector3 dist = test - now;
			// A zero chord leaves the step unchanged for the next pass.
			if ( dist.magnitude != 0 )
			{
				float err = length / dist.magnitude;
				float slip = 0.05f;	//	5%ぐらい誤差は出しときます
				if ( Mathf.Abs( err - 1 ) > slip )
				{
					iterateAcc *= ( err - 1 ) * 0.75f + 1;
				}
				else
				{
					break;
				}
			}
		}
		float ret  = ( nowRate + iterateAcc );
		ret = Mathf.Min( 1, ret );

		return ret;
	}
	public void	MakeSpline()
	{
		
		// Control point positions are copied in list order, so pointList index i matches spline
		// point i, which GetWidth relies on.
		if ( pathSource.pointList.Count < 2 )
		{
			//	最低２はないと、定義しようがないです。
			return;
		}


		
		int n = 0;
		Vector3[] list = new Vector3[pathSource.pointList.Count];
		foreach ( PathDataScript.Point v in pathSource.pointList )
		{
			list[n++] = v.GetPosition();
		}
		
		centerSpline.Make( list );
	}
	
	public Vector3 GetPoint( int section, float sectionRate, float sideOffsetRate )
	{
		

		Vector3 point;
		if ( sideOffsetRate == 0 )
		{
			point = centerSpline.GetPoint( section, sectionRate );
		}
		else
		{
			Vector3 slope = centerSpline.GetSlope( section, sectionRate ).normalized;
			
			// Cross(up, tangent) points to the right of the tangent, so positive offsets use
			// widthRight and negative ones use widthLeft, as Point.getWidth does. sideOffsetRate
			// scales the interpolated width, so -1 and 1 reach the two edges.
			Vector3 outer = Vector3.Cross( Vector3.up, slope );
			float width = GetWidth( section, sectionRate, sideOffsetRate ) * sideOffsetRate;
			
			point = outer * width + centerSpline.GetPoint( section, sectionRate );
			
		}
		// Without slope the height is replaced by a constant, which flattens the path. Direct
		// centerSpline.GetPoint calls elsewhere keep the spline's own height.
		if (!pathSource.enableSlope)
		{
			point.y = 0.1f;
		}
		
		return point;
	}

	public Vector3 GetPoint( float rate, float sideOffsetRate )
	{
		int	section;
		float	sectionRate;
		centerSpline.GetAllRateToSectionRate( rate, out section, out sectionRate );
		return GetPoint( section, sectionRate, sideOffsetRate );
	}
	
	public float GetWidth( int section, float rate, float side )
	{
		// Lerps between this control point's width and the next one's by the section rate; the
		// last point has no successor and keeps its own width.
		float width = pathSource.pointList[section].getWidth(side);
		if ( section < ( centerSpline.posTbl.Length-1 ) )
		{
			width = Mathf.Lerp( width, pathSource.pointList[section+1].getWidth(side), rate );
		}
		return width;
	}
	
	public float GetWidth( float rate, float side )
	{
		int	section;
		float	sectionRate;
		centerSpline.GetAllRateToSectionRate( rate, out section, out sectionRate );
		return GetWidth( section, sectionRate, side );
	}
	
	public Vector3 GetSlope( float rate )
	{
		return centerSpline.GetSlope( rate );
	}
	
	public float GetLength()
	{
		return centerSpline.Length;
	}
	
	/// <summary>
	/// Distance from the Start event to the Goal event, defaulting to the two ends of the path. If
	/// several points carry the same event, the last one in list order wins. For example, Start at
	/// 0.1 and Goal at 0.9 on a 200-unit path gives 160.
	/// </summary>
	public float GetLengthOfStartToGoal()
	{
		float start = 0;
		float end = 1;
		
		foreach ( PathDataScript.EventsPoint ep in pathSource.eventsPointList )
		{
			if ( ep.FindEvent( PathDataScript.EventID.Start ) != null )
				start = ep.rate;
			
			if ( ep.FindEvent( PathDataScript.EventID.Goal ) != null )
				end = ep.rate;
		}
		
		return ( end - start ) * centerSpline.Length;
	}
	
	void	Awake()
	{
		MakeSpline();
	}
	
	void	OnEnable()
	{
		MakeSpline();
		RegistPath();
	}
	
	public	string	Serialize()
	{
		string json = JsonHelper.Serialize( pathSource, false );
		
		return json;
	}
	
	public void	Deserialize( string json )
	{
		initialName = "Dummy";
		// Replacing pathSource also discards any cached sorted event list, since that cache lives
		// on the data object.
		pathSource = JsonHelper.Deserialize<PathDataScript>( json );
		
		MakeSpline();
		
		RegistPath();	//	デシリアライズしたらパスの登録を自動でやる
	}
	
	private	void	RegistPath()
	{
		// Removing the name before adding means the last component registered under a name wins.
		// The spline is rebuilt first, so a registered path is ready to query.
		string nameLower = pathSource.name.ToLower();

		MakeSpline();

		if ( paths.ContainsKey( nameLower ) )
		{
			paths.Remove( nameLower );
		}
		try
		{
			paths.Add( pathSource.name.ToLower(), this );
		}
		catch( System.Exception )
		{
		}
	}
	
	void	OnDrawGizmos()
	{
		if ( enabled )
		{
			if ( centerSpline.isMaked == true )
			{
				DrawPathGizmos();
			}	
		}
	}
	
	protected	void	DrawPathGizmos()
	{
		// Each curve start or just-zone start pushes its color and each end pops one, so the line
		// up to the next event is drawn in the color on top. Two base entries mean the final Pop
		// and one unmatched end still find a color.
		Stack<Color>	colorStack = new Stack<Color>();
		
		Gizmos.color = pathColor;
		
		//	左右旋回ゾーンを兼ねた、スティック入力誘導先
		colorStack.Push( pathColor );
		colorStack.Push( pathColor );
		
		float start = 0;
		
		float touchRecStart = 0;
		
		List<PathDataScript.EventsPoint> ESPList = pathSource.sortedEventsPointList;
		foreach ( PathDataScript.EventsPoint vp in ESPList )
		{
			if ( vp.events.Count == 0 )
			{
				continue;
			}
			// Only the first event at a point decides the zone drawing; the other events there
			// only draw ChangeCamera cubes.
			PathDataScript.Event ev = vp.events[0];
			
			foreach ( PathDataScript.Event evx in vp.events )
			{
				switch ( evx.id )
				{
				case PathDataScript.EventID.ChangeCamera:
					Gizmos.DrawCube( centerSpline.GetPoint( vp.rate ), new Vector3( 1, 1, 1 ) );
					break;
				}
			}
			
			switch ( ev.id )
			{
			case PathDataScript.EventID.StartLeftCurve:
				DrawCenterLine( start, vp.rate, colorStack.Peek() );
				colorStack.Push( leftCurveColor );
				start = vp.rate;
				break;
				
			case PathDataScript.EventID.StartRightCurve:
				DrawCenterLine( start, vp.rate, colorStack.Peek() );
				colorStack.Push( rightCurveColor );
				start = vp.rate;
				break;
				
			// Draws the closing curve segment in the popped curve color, which leaves the color
			// beneath on top.
			case PathDataScript.EventID.EndCurveMode:
				DrawCenterLine( start, vp.rate, colorStack.Pop() );
				start = vp.rate;
				break;
				
			case PathDataScript.EventID.OnJust:
				DrawCenterLine( start, vp.rate, colorStack.Peek() );
				DrawDriftArea( vp.rate, ev.goodLength, Color.cyan );
				DrawDriftArea( vp.rate, ev.excellentLength, Color.yellow );
				start = vp.rate;
				colorStack.Push( justCurveColor );
				break;
				
			case PathDataScript.EventID.OffJust:
				DrawCenterLine( start, vp.rate, colorStack.Peek() );
				DrawDriftArea( vp.rate, ev.goodLength, Color.cyan );
				DrawDriftArea( vp.rate, ev.excellentLength, Color.yellow );
				start = vp.rate;
				colorStack.Pop();
				break;
				
				// Hold and release zones are drawn from a Begin event to the next End event.
				// touchRecStart is shared, so the latest Begin of either kind sets the start.
				case PathDataScript.EventID.HandleHoldBegin:
				touchRecStart = vp.rate;
				break;
				
			case PathDataScript.EventID.HandleHoldEnd:
				DrawMessageArea( touchRecStart, vp.rate, Color.magenta );
				break;

			case PathDataScript.EventID.HandleReleaseBegin:
				touchRecStart = vp.rate;
				break;
				
			case PathDataScript.EventID.HandleReleaseEnd:
				DrawMessageArea( touchRecStart, vp.rate, Color.gray );
				break;
					
			}
			
		}
		
		DrawCenterLine( start, 1, colorStack.Pop() );
	}
	
	private	void	DrawCenterLine( float start, float end, Color color )
	{
		Gizmos.color = color;
		Vector3 p0, p1, p2;
		// One step for about every 5 world units: a 200-unit path spanning 0.1 gives 20 units and
		// 4 steps. If this rounds to 0, only the final line from start to end is drawn.
		int iter = Mathf.RoundToInt( centerSpline.Length * ( end - start ) / 5.0f );
		p0 = centerSpline.GetPoint( start );
		
		p1 = GetPoint( start, -1 );
		p2 = GetPoint( start, 1 );
		
		for ( int i = 1; i <= iter; i++ )
		{
			float rate = start + ( end - start ) / iter * i;
			Vector3 p3 = centerSpline.GetPoint( rate );
			
			Vector3 p4 = GetPoint( rate, -1 );
			Vector3 p5 = GetPoint( rate, 1 );
			
			// Each step draws the center line in the zone color, both edges in gray, and crossbars
			// from the center to each edge.
			Gizmos.DrawLine( p0, p3 );
			
			
			Color tmp = Gizmos.color;
			Gizmos.color = Color.gray;
			Gizmos.DrawLine( p1, p4 );
			Gizmos.DrawLine( p2, p5 );
			Gizmos.color = tmp;
			
			p0 = p3;
			p1 = p4;
			p2 = p5;
			
			Vector3 p6 = GetPoint( rate, 0 );
			Vector3 p7 = GetPoint( rate, -1 );
			Vector3 p8 = GetPoint( rate, 1 );
			Gizmos.DrawLine( p6, p7 );
			Gizmos.DrawLine( p6, p8 );
		}
		
		Vector3 p = centerSpline.GetPoint( end );
		Gizmos.DrawLine( p0, p );
	}
	
	//	エッジ両方から、干渉しない長さで領域を作る
	
	private	void	DrawDriftArea( float justPosRate, float length, Color col )
	{
		Vector3 inner = GetPoint( justPosRate, -1 );
		Vector3 outer = GetPoint( justPosRate, +1 );
		
		// Draws a box around the just point, spanning edge to edge and reaching length world units
		// forward and back along the tangent.
		Vector3 sliplen = GetSlope( justPosRate ).normalized * length;
		
		Gizmos.color = col;
		Gizmos.DrawLine( inner - sliplen, outer - sliplen );
		Gizmos.DrawLine( inner + sliplen, outer + sliplen );
		Gizmos.DrawLine( inner - sliplen, inner + sliplen );
		Gizmos.DrawLine( outer - sliplen, outer + sliplen );
	}

	private	void	DrawMessageArea( float start, float end, Color color )
	{
		// Draws a crossbar about every 0.5 units between the two rates; none is drawn at the start
		// rate itself.
		int iter = Mathf.RoundToInt( centerSpline.Length * ( end - start ) / 0.5f );
		
		for ( int i = 1; i <= iter; i++ )
		{
			float rate = start + ( end - start ) / iter * i;
			Vector3 p3 = GetPoint( rate, -1 );
			
			Vector3 p4 = GetPoint( rate, 1 );
			
			Gizmos.color = color;
			Gizmos.DrawLine( p3, p4 );
			
		}
	}

	private void Reset()
	{
	}
}
