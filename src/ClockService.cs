/*
 * Keeps an estimate of the current server time in UTC by storing the last time the server reported
 * and adding the time measured locally since then. Awake picks a stopwatch: on Android one backed
 * by SystemClock.elapsedRealtime through JNI, elsewhere System.Diagnostics.Stopwatch.
 * SetServerTime stores the reported time plus half the connection delay and restarts the
 * stopwatch, and Update recomputes serverTime every frame.
 */
using System;
using System.Timers;
using System.Diagnostics;
using UnityEngine;

public class ClockService : MonoBehaviour {

	interface IStopWatch
	{
		TimeSpan Elapsed{ get; }
		void Restart();
	}
	/// <summary>
	/// Reports zero until the first Restart; after that it reports the Stopwatch's elapsed time.
	/// </summary>
	class StopWatch : IStopWatch
	{
		bool isRunning;
		public StopWatch()
		{

		}
		public TimeSpan Elapsed
		{
			get{
				if (isRunning == false) {
					return new TimeSpan(0);
				}
				else {
					return Watch.Elapsed;
				}
			}
		}
		public void Restart()
		{
			Watch.Stop();
			Watch.Reset();
			Watch.Start();
			isRunning = true;
		}
		Stopwatch Watch = new Stopwatch();
	}

	/// <summary>
	/// Reads Android's elapsedRealtime, in milliseconds since boot; the class reference and method
	/// id are looked up once in the constructor and reused on every read.
	/// </summary>
	class StopWatchAndroid : IStopWatch
	{
		bool isRunning;			// Restart() すると true になる
		long startTime;			// システムに開始された時刻（単位：ミリ秒）
		IntPtr ptrJavaClass;	// CallStaticLongMethodで使う
		IntPtr ptrMethodID;		// CallStaticLongMethodで使う
		jvalue[] methodArgs;			// CallStaticLongMethodで使う
		
		public StopWatchAndroid()
		{
			//==============================
			// 初回取得の処理を保存しておく
			//==============================
			ptrJavaClass = AndroidJNI.NewGlobalRef(AndroidJNI.FindClass("android/os/SystemClock"));
			ptrMethodID = AndroidJNI.GetStaticMethodID(ptrJavaClass
			                                           ,"elapsedRealtime", "()J");
			
			object[] args = new object[1];
			methodArgs = AndroidJNIHelper.CreateJNIArgArray(args);
		}
		
		/// <summary>
		/// Finalizers run on the garbage collector's thread, so that thread is attached to the JVM
		/// before the global reference is released.
		/// </summary>
		~StopWatchAndroid()
		{
			AndroidJNI.AttachCurrentThread();
			AndroidJNI.DeleteGlobalRef( ptrJavaClass );
			
			object[] args = new object[1];
			AndroidJNIHelper.DeleteJNIArgArray(args, methodArgs);
		}

		long getAndroidLocalTime()
		{
			return AndroidJNI.CallStaticLongMethod( ptrJavaClass, ptrMethodID, methodArgs );
		}
		
		
		public TimeSpan Elapsed
		{
			get
			{
				if (isRunning == false) {
					return new TimeSpan(0);
				}
				else {
					// E.g. a start of 120000 ms and a current reading of 123500 ms give an elapsed
					// time of 3.5 s.
					long t = getAndroidLocalTime() - startTime;	// Elpsed[ミリ秒]
					return TimeSpan.FromMilliseconds( t );
				}
			}
		}
		
		public void Restart()
		{
			startTime = getAndroidLocalTime();			// 現在のミリ秒を startTime に保存する（これが開始時刻となる
			isRunning = true;
		}
	}

	IStopWatch		lastSetServerTimeWatch;
	DateTime		lastSetServerTime = new DateTime();

	/// サーバー時刻（ＵＴＣ）を設定する
	///
	/// @param t                 設定するサーバー時刻？UTC またはＩＳＯ８６０１表記のものを想定している
	/// @param connectionDelay
	public void SetServerTime(String t, TimeSpan connectionDelay)
	{
		// IFormatProvider			: どのカルチャーの書式（“．”が小数点を意味するとか。日付だと「2012年3月18日」が公式な書式だとか）でパースするかを指定できるが、カルチャーの情報は不変(Invariant)であることを明示的に指定したい場合は、DateTimeFormatInfo.InvariantInfo というフィールドを使うことができる。
		// DateTimeStyles.AssumeUniversal		: タイムゾーンの指定がない時刻文字列をUTCとして解釈し、その後 ToUniversalTime() でUTCに変換する。
		DateTime d2 = System.DateTime.Parse( t, System.Globalization.DateTimeFormatInfo.InvariantInfo, System.Globalization.DateTimeStyles.AssumeUniversal ).ToUniversalTime();
		SetServerTime( d2, connectionDelay );
	}
	
	/// サーバー時刻を設定する
	///
	/// @param t                 サーバー時刻
	/// @param connectionDelay   通信の遅れ秒数
	/// 	TimeSpan については…
	/// 		http://msdn.microsoft.com/ja-jp/library/system.timespan.aspx
	/// 	TotalSeconds プロパティ…
	/// 		http://msdn.microsoft.com/ja-jp/library/system.timespan.totalseconds.aspx
	/// 	引数のサーバー時刻は、通信中の遅延などがあるので、数秒ズレることがあるので、通信遅延の差額分足しておくという処理をしている。
	/// 	かならずしも通信遅延がきちんと半分ではないという問題は残ってしまうそうだが、補正しておいたほうがいいだろうということのようだ。
	public void SetServerTime(DateTime t, TimeSpan connectionDelay)
	{
		// 引数で指定されたサーバー時刻 t を保存する
		lastSetServerTime = t;
		
		// 通信遅延の半分を補正として加える
		double msec = connectionDelay.TotalSeconds / 2.0d;	// 通信遅延の半分（秒）
		// The value is in seconds; e.g. a 0.4 s round trip moves the stored time forward by 0.2 s.
		lastSetServerTime = lastSetServerTime.AddSeconds( msec );

		// 設定時点からの経過時間の計測を開始する
		lastSetServerTimeWatch.Restart();
	}

	public DateTime serverTime{  get; private set;  }

	void Update()
	{
		// Before any SetServerTime call the stopwatch reports zero, so serverTime equals the
		// default DateTime.
		serverTime = lastSetServerTime + lastSetServerTimeWatch.Elapsed;
	}

	void Awake()
	{
		// Must run before any SetServerTime call, since that call restarts this stopwatch.
		lastSetServerTimeWatch = Application.platform == RuntimePlatform.Android ? (IStopWatch)new StopWatchAndroid() : new StopWatch();
	}
}
