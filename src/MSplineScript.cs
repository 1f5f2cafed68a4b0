/*
 * Builds a cubic spline through a list of 3D points and answers position, tangent and arc-length
 * queries on it. Make copies the points, solves for one coefficient vector per point, and fills a
 * per-section length table. GetPoint and GetSlope then evaluate one cubic per section from posTbl,
 * dtbl and ftbl. An overall rate in [0,1] is mapped by arc length to a section and a local rate
 * through GetAllRateToSectionRate, which reads the length table and the cached total Length. Make
 * must run before any query; until then GetPoint returns Vector3.zero.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MSplineScript
{
	
	float length_;
		
	/// <summary>
	/// Integration rule that CalcSectionLength uses to turn speed into section length;
	/// ImprovedEuler is the default.
	/// </summary>
	protected enum Method
	{
		Euler,
		ImprovedEuler,
		RungeKutta,
	}
	
	public Vector3[] posTbl;
	public bool isMaked = false;
	
	/// <summary>
	/// dtbl[i+1] holds posTbl[i+1]-posTbl[i], and ftbl[i] holds the coefficient solved in Make.
	/// Both are sized 2N, so the reads at n+1 for the last point land on entries that stay zero.
	/// </summary>
	protected Vector3[] dtbl;
	protected Vector3[] ftbl;

	/// <summary>
	/// sectionLength[i] is the arc length from point i to point i+1; the entry for the last point
	/// comes out as zero.
	/// </summary>
	protected float[] sectionLength;

	protected Method useMethod = Method.ImprovedEuler;
	/// <summary>
	/// Number of integration steps per section when measuring arc length.
	/// </summary>
	protected int lengthDiv = 8;

	public void Make( Vector3[] points )
	{

		posTbl = new Vector3[points.Length];
		
		points.CopyTo( posTbl, 0 );
		
		Vector3[] u = new Vector3[ points.Length ];
		
		dtbl = new Vector3[2 * points.Length];
		
		ftbl = new Vector3[2 * points.Length];
	
		int N = points.Length;
		int i;


		Vector3[] r = u;
		Vector3[] d = dtbl;
		Vector3[] f = ftbl;
		// Both end coefficients are held at zero, which gives a natural spline.
		f[0].x = f[N-1].x = f[0].y = f[N-1].y = f[0].z = f[N-1].z = 0;
		
		
		for ( i = 0; i < N-1; i++ )
		{
			d[i+1] = ( posTbl[i+1] - posTbl[i] );
		}
		
		// Forward elimination of the tridiagonal system f[i-1]+4f[i]+f[i+1] = d[i+1]-d[i] for the
		// interior points. This equation makes the tangent at the end of one section equal the
		// tangent at the start of the next. r holds the reduced diagonal, which starts at 4.
		f[1] = d[2] - d[1];
		
		r[1].x = r[1].y = r[1].z = 4;
		
		for ( i = 1; i < N-2; i++)
		{
			// t is -1/r[i], the multiplier that removes f[i] from the next row, so the new
			// diagonal is 4+t. For example, r[1]=4 gives t=-0.25 and r[2]=3.75.
			Vector3 t = new Vector3( -1/r[i].x, -1/r[i].y, -1/r[i].z );
			Vector3 s = f[i];
			s.Scale( t );
			f[i+1] = d[i+2] - d[i+1];
			f[i+1] += s;
			r[i+1] = new Vector3( 4, 4, 4 );
			r[i+1] += t;
		}
		
		f[N-2].x -= f[N-1].x;
		f[N-2].y -= f[N-1].y;
		f[N-2].z -= f[N-1].z;
		
		// Back substitution runs from the last interior point down. Because f[N-1] stays zero,
		// f[N-2] becomes its right-hand side divided by r[N-2].
		for ( i = N-2; i > 0; i-- )
		{
			f[i].x = ( f[i].x - f[i+1].x ) / r[i].x;
			f[i].y = ( f[i].y - f[i+1].y ) / r[i].y;
			f[i].z = ( f[i].z - f[i+1].z ) / r[i].z;

		}

		sectionLength = new float[posTbl.Length];

		//	長さテーブル作成スタート
		for ( i = 0; i < posTbl.Length; i++ )
		{
			sectionLength[i] = CalcSectionLength( i );
		}
		isMaked = true;
		// Resetting the cached total makes Length rebuild from the new table on its next read.
		length_ = 0;

	}
	
	/// <summary>
	/// Evaluates by Horner's scheme P(t) = (f[n+1]-f[n])t³ + 3f[n]t² + (d[n+1]-2f[n]-f[n+1])t +
	/// posTbl[n]. At t=1 the terms sum to posTbl[n]+d[n+1], which is posTbl[n+1]. A negative
	/// section throws from the array access. With three or more points, the last point's section
	/// evaluates to that point, because its coefficients are zero.
	/// </summary>
	public Vector3 GetPoint( int section, float rate )
	{
		if ( !isMaked )
		{
			return Vector3.zero;
		}

		if ( section >= posTbl.Length )
		{
			throw new System.IndexOutOfRangeException();	
		}
		if ( ftbl == null )
		{
			return Vector3.zero;
		}

		if ( ftbl.Length == 0 )
		{
			return Vector3.zero;
		}
		int n = section;
		Vector3 s;
		
		Vector3 rate3 = new Vector3( rate, rate, rate );
		
		//	t^3の項
		s = ftbl[n+1] - ftbl[n];
			s.Scale( rate3 );
			
		Vector3 a= Vector3.Scale( ftbl[n], new Vector3( 3.0F, 3.0f, 3.0f ) );
		s = s + a;
		
		s.Scale( rate3 );
		s = s + dtbl[n+1];
		
		a = Vector3.Scale( ftbl[n], new Vector3( 2.0f, 2.0f, 2.0f ) );
		s = s - a;
		
		s = s - ftbl[n+1];

		s.Scale( rate3 );
		
		s = s + posTbl[n];

		return s;
	}
	
	/// <summary>
	/// rate:0～1のレートをセクションに割り当てて取得する
	/// </summary>
	/// <param name="rate"></param>
	/// <returns></returns>
	public Vector3 GetPoint( float rate )
	{
		int section;
		float sectionRate;
		GetAllRateToSectionRate( rate, out section, out sectionRate );
		return GetPoint( section, sectionRate );
	}
	
	/// <summary>
	/// Derivative of the cubic in GetPoint with respect to the local rate: 3(f[n+1]-f[n])t² +
	/// 6f[n]t + d[n+1]-2f[n]-f[n+1]. Its magnitude is a speed in world units per unit of rate, not
	/// a unit vector.
	/// </summary>
	public Vector3 GetSlope( int section, float rate )
	{

		if ( section >= posTbl.Length )
		{
			throw new System.IndexOutOfRangeException();
			
		}
		if ( ftbl == null )
		{
			return Vector3.zero;
		}
		
		if ( ftbl.Length == 0 )
		{
			return Vector3.zero;
		}
		int n = section;
		Vector3 s;
		
		Vector3 rate3 = new Vector3( rate, rate, rate );
		
		//	t^2の項
		s = ftbl[n+1] - ftbl[n];
		s.Scale( Vector3.Scale( rate3, new Vector3( 3.0f, 3.0f, 3.0f ) ) );
		
		Vector3 a= Vector3.Scale( ftbl[n], new Vector3( 6.0f, 6.0f, 6.0f ) );
		s = s + a;
		
		s.Scale( rate3 );
		s = s + dtbl[n+1];
		
		a = Vector3.Scale( ftbl[n] , new Vector3( 2.0f, 2.0f, 2.0f ) );
		s = s - a;
		
		s = s - ftbl[n+1];

		
		return s;
	}
	
	/// <summary>
	/// rate:0～1のレートをセクションに割り当て取得する
	/// </summary>
	/// <param name="rate"></param>
	/// <returns></returns>
	public Vector3 GetSlope( float rate )
	{
		int section;
		float sectionRate;
		GetAllRateToSectionRate( rate, out section, out sectionRate );
		return GetSlope( section, sectionRate );
	}
	
	public float GetSectionLength( int section )
	{
		// Returns 0 before Make has run and for sections past the table.
		if ( sectionLength == null )
		{
			return 0;
		}
		if ( section < sectionLength.Length && sectionLength != null )
		{
			return sectionLength[section];
		}
		return 0;
	}
	
	public int GetSection( float rate )
	{
		int section;
		float sectionRate;
		GetAllRateToSectionRate( rate, out section, out sectionRate );
		return section;
	}
	
	/// <summary>距離ではなく統括レートまで含める</summary>
	/// <param name='rate'>Rate.</param>
	/// <param name='section'>Section.</param>
	/// <param name='sectionRate'>Section rate.</param>
	public void  GetAllRateToSectionRate( float rate, out int section, out float sectionRate )
	{
		// Maps by distance. With section lengths 10 and 30 (total 40), rate 0.5 gives len 20;
		// section 0 ends at 10, so the result is section 1 with sectionRate (20-10)/30 ≈ 0.333.
		// Rate 1 maps to the last point at rate 0, which GetPoint evaluates to that point. If the
		// loop finds no section, both outputs stay 0.
		rate = Mathf.Clamp( rate, 0, 1 );
		
		section = 0;
		sectionRate = 0;
		
		if ( rate <= 0 )
		{
			section = 0;
			sectionRate = 0;
		}
		else if ( rate >= 1 )
		{
			section = posTbl.Length-1;
			sectionRate = 0;
		}
		else	//すり抜け防止
		{
			float maxLen = Length;
			float len = rate * maxLen;
			float now = 0;
			if ( posTbl != null )
			{
				for ( int i = 0; i < posTbl.Length; i++ )
				{
					float sLen = GetSectionLength(i);
					if ( now + sLen > len )
					{
						
						section = i;
						float l = len - now;
						sectionRate = l / sLen;						
						break;
					}
					now += sLen;				
				}
			}
		}
		
	}
	
	public float GetSectionRate( int section )
	{
		
		// Fraction of the total length that one section covers; the last point's index and any
		// index out of range give 0.
		if ( section < 0 || section >= posTbl.Length-1 )
		{
			return 0;
		}
		
		return GetSectionLength(section) / Length;
	}
	
	/// <summary>
	/// Inverse of GetAllRateToSectionRate: adds the fractions of all earlier sections plus rate
	/// times this section's fraction. With lengths 10 and 30, section 1 at rate 0.5 gives
	/// 0.25+0.75*0.5 = 0.625, and 0.625 maps back to section 1 at rate 0.5.
	/// </summary>
	public float GetSectionRateToAllRate( int section, float rate )
	{
		if ( section < 0 )
		{
			return 0;
		}
		if ( section > posTbl.Length-1 )
		{
			return 1;
		}
		
		float ret = 0;
		
		for ( int i = 0; i < posTbl.Length; i++ )
		{
			if ( i < section )
			{
				ret += GetSectionRate(i);
			}
			else
			{
				ret += GetSectionRate(i) * rate;
				break;
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Integrates the speed |GetSlope| over local rates 0 to 1 in lengthDiv steps of width l.
	/// ImprovedEuler is the trapezoid rule: with lengthDiv 8, l is 0.125, and each step adds 0.125
	/// times the mean speed at its two ends, so a constant speed c yields exactly c. The Euler
	/// branch takes lengthDiv+1 samples. The RungeKutta branch shifts each stage's sample rate by
	/// the previous stage's result.
	/// </summary>
	protected float CalcSectionLength( int section )
	{
		int n = section;
	
		Vector3 slope;
		float euranResult;
		float improvedEuranResult;
		float rungeKuttaResult;
		float endResult;
		
		float l = 1.0f / lengthDiv;	//	分割
		
		float h = 0;		

		switch ( useMethod )
		{
		case Method.ImprovedEuler:
			for ( int i = 0; i <= lengthDiv-1; i++ )
			{
				float now = i * l;

				{
					slope = GetSlope( n, now);
					slope.Scale( slope );
					euranResult = Mathf.Sqrt(slope.x + slope.y + slope.z);
				}
				
				{
					slope = GetSlope( n, (i+1) * l );
					slope.Scale( slope );
					improvedEuranResult = Mathf.Sqrt(slope.x + slope.y + slope.z);
				}

				h += l * ( euranResult + improvedEuranResult ) * 0.5f;
			}
			break;
			
		case Method.RungeKutta:
			for ( int i = 0; i <= lengthDiv; i++ )
			{
	

				float now = ( i * l );

				{
					slope = GetSlope( n, now );
					slope.Scale( slope );
					euranResult = ( Mathf.Sqrt(slope.x + slope.y + slope.z)) * l;
				}
				
				{
					slope = GetSlope( n, now + 0.5f * euranResult );
					slope.Scale( slope );
					improvedEuranResult = ( Mathf.Sqrt(slope.x + slope.y + slope.z) ) * l;
				}
				
				{	
					slope = GetSlope( n, now + 0.5f * improvedEuranResult );
					slope.Scale( slope );
					rungeKuttaResult = (Mathf.Sqrt(slope.x + slope.y + slope.z)) * l;
				}
				
				{
					slope = GetSlope( n, now + rungeKuttaResult );
					slope.Scale( slope );
					endResult = (Mathf.Sqrt(slope.x + slope.y + slope.z)) * l;
				}


				h += ( euranResult + 2 * (improvedEuranResult + rungeKuttaResult ) + endResult ) / 6;
			}
			break;
			
		default:
		case Method.Euler:
			for ( int i = 0; i <= lengthDiv; i++ )
			{
				slope = GetSlope( n, i * l );
				slope.Scale( slope );
				euranResult = Mathf.Sqrt(slope.x + slope.y + slope.z);
				
				h += l * euranResult;
			}
			break;
			
		

		}

		return h;
	}
	
	/// <summary>
	/// Total length as the sum of sections 0 through N-2, cached in length_. Outside play mode, or
	/// while the cache is 0, it is recomputed on every read.
	/// </summary>
	public float Length
	{
		get
		{
			if ( !Application.isPlaying || length_ == 0 )
			{
				float l = 0;
				if ( posTbl != null )
				{
					for ( int i = 0; i < posTbl.Length-1; i++ )
					{
						l += GetSectionLength(i);
					}
				}
				length_ = l;
			}
			return length_;
		}
	}
}
