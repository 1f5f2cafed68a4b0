/*
 * Holds the serializable description of a path: control points with widths for each side, and
 * event lists placed at overall rates along the path. Event points can be searched by event ID.
 * sortedEventsPointList builds, once, a copy ordered by rate, in which ChangeCamera and OnJust
 * events sharing a point are linked as partners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

using OrderedDictionary = System.Collections.Specialized.OrderedDictionary;

[System.Serializable]
public class PathDataScript
{
	[System.Serializable]
	public class Point
	{
		public	float	positionX;
		public	float	positionY;
		public	float	positionZ;
		public	float	widthRight = 3.0f;
		public	float	widthLeft = 3.0f;
		
		public	Point()
		{
		}
		public	Point( Vector3 pos )
		{
			SetPosition( pos );
		}
		
		public	void	SetPosition( Vector3 value )
		{
			positionX = value.x;
			positionY = value.y;
			positionZ = value.z;
		}
		
		public	Vector3	GetPosition(){ return new Vector3( positionX, positionY, positionZ ); }
		
		/// <summary>
		/// A negative side reads the left width; zero or a positive side reads the right width.
		/// </summary>
		public	float	getWidth( float side )
		{
			if ( side < 0 )
			{
				return widthLeft;
			}
			else
			{
				return widthRight;
			}
		}
	}
	
	public	enum	EventID
	{
		None				= 0,
		ChangeCamera		= 10,

		StartLeftCurve		= 20,
		StartRightCurve		= 30,
		EndCurveMode		= 40,
		OnJust				= 50,
		OffJust				= 90,

		Nitro				= 200,

		SlowMotionIn		= 300,
		SlowMotionOut		= 310,
		
		TutorialMessage		= 500,
		TutorialBeginPlayerAI	= 510,
		TutorialEndPlayerAI		= 520,
		
		HandleHoldBegin		= 600,
		HandleHoldEnd		= 610,
		HandleReleaseBegin	= 620,
		HandleReleaseEnd	= 630,

		CheckPoint			= 700,
		
		Start				= 1010,
		Goal				= 1000,
	}
	
	[System.Serializable]
	public class Event
	{
		
		public	enum	Direction
		{
			Left,
			Right
		}

		public	enum	ToturialMessageTrigger
		{
			None,
			Down,
			Release,
		}
		
		
		public	EventID	id;
		
		/// <summary>
		/// Link to the paired event at the same point, set by sortedEventsPointList for
		/// ChangeCamera and OnJust; the two events reference each other.
		/// </summary>
		public	Event	partner;
		
		public	bool	productionCamera;
		public	string	cameraName;
		
		public	int		tutorialMessageNo = 0;
		public	bool	tutorialDisplayFinger = false;
		public	byte	tutorialMessageTrigger = 0;


		public float driftMaxOptimumAngle = 30;
		public float outsideBrakeMax = 0.5f;
		
		public float underSteerCoeff = 0.5f;
		
		public float goodLength = 5;
		public float excellentLength = 2;
		
		
		public float slowMotionInitialSpeed = 30;
		public float slowMotionThrottleRate = 0.975f;
		public float slowMotionInEdge = 1;
		public float slowMotionOutEdge = 0.15f;


		public float tutorialMessageTime = 1;
		public float tutorialMessageSlowRatio = float.Epsilon;
		public string tutorialMessageEnableAllowName = string.Empty;

		public	Event(){}
		public	Event( EventID id )
		{
			this.id = id;
		}
	}
	
	[System.Serializable]
	public class EventsPoint
	{

		/// <summary>
		/// Position along the path as an overall rate; PathScript evaluates it through the spline's
		/// distance-based rate mapping.
		/// </summary>
		public float			rate;
		public List<Event>		events = new List<Event>();
		

		public	EventsPoint(){}
		
		public	EventsPoint( float ratio )
		{
			rate = ratio;
		}
	
		/// <summary>
		/// Returns the first event with this ID in list order, or null if there is none.
		/// </summary>
		public	Event	FindEvent( EventID id )
		{
			if ( events != null )
			{
				foreach ( Event e in events )
				{
					if ( id == e.id )
					{
						return e;
					}
				}
			}
			return null;
		}
		
		public	Event[]	FindEvents( EventID id )
		{
			List<Event> eList = new List<Event>();
			if ( events != null )
			{
				foreach ( Event e in events )
				{
					if ( id == e.id )
					{
						eList.Add( e );
					}
				}
			}
			// When nothing matches, the result is null rather than an empty array, so callers must
			// check for null.
			if ( eList.Count == 0 )
			{
				return null;
			}
			return eList.ToArray();
		}
		
	}
	
	public string			name = string.Empty;
	public List<Point>		pointList = new List<Point>();
	public List<EventsPoint>	eventsPointList = new List<EventsPoint>();
	private	List<EventsPoint>	sortedEventsPointList_ = null;
	
	public	bool			enableSlope;
	
	/// <summary>
	/// Built on the first read and then returned unchanged. This class never clears the cache, so
	/// edits to eventsPointList after that first read do not appear here. The list is a shallow
	/// copy, so the partner links are written onto the same Event objects that eventsPointList
	/// holds.
	/// </summary>
	public	List<EventsPoint>	sortedEventsPointList
	{
		get
		{
			if ( sortedEventsPointList_ != null )
			{
				return sortedEventsPointList_;
			}
			
			if ( eventsPointList == null )
			{
				return null;
			}
			
			List<EventsPoint> list = new List<EventsPoint>(eventsPointList);
			
			list.Sort( new EventsPointRateComparer() );
			
			foreach ( EventsPoint ep in list )
			{
				if ( ep.events.Count > 1 )
				{
					// Only points with two or more events can hold a pair. The scan over a point
					// stops at the first event that already has a partner. An event is linked to
					// the first event of the opposite kind found at the same point.
					foreach ( Event lpev in ep.events )	//ジャスト系で、パートナーが空のイベントだけ調査する
					{
						if ( lpev.partner != null )
						{
							break;
						}
						
						EventID pev = EventID.None;
						if ( lpev.id == EventID.ChangeCamera )
						{
							pev = EventID.OnJust;
						}
						else if ( lpev.id == EventID.OnJust )
						{
							pev = EventID.ChangeCamera;
						}
						
						if ( pev == EventID.None )
						{
							continue;
						}
						
						foreach ( Event pairEvent in ep.events )
						{
							if ( pev == pairEvent.id )
							{
								lpev.partner = pairEvent;
								pairEvent.partner = lpev;
								break;
							}
						}
					}
				}
				
			}
			
			sortedEventsPointList_ = list;	//ソートされたリストを入れる
			
			return list;
			
			
		}
	}
	
	public class EventsPointRateComparer : IComparer<EventsPoint>
	{
		/// <summary>
		/// Null entries sort first. Two non-null points always compare as -1 or 1, never 0, so
		/// equal rates report the first argument as the greater.
		/// </summary>
		public int Compare(EventsPoint x, EventsPoint y)
		{
			if ( x == null && y == null )
			{
				return 0;
			}
			else if ( x == null )
			{
				return -1;
			}
			else if ( y == null )
			{
				return 1;
			}
			
			if ( x.rate - y.rate < 0 )
			{
				return -1;
			}
			else
			{
				return 1;
			}
		}
	
	}
}
