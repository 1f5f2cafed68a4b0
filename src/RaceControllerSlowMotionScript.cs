using UnityEngine;

/// <summary>
/// SlowMotionIn and SlowMotionOut only record a request, and SlowMotionUpdate applies it on its
/// next call through the master controller's time scale. While slow motion is active, each update
/// multiplies the rate by the throttle rate down to the stored floor. Every entry point returns at
/// once when enable is false.
/// </summary>
public sealed class RaceControllerSlowMotionScript
{
	public static RaceControllerMasterScript masterController;
	
	public static bool enable;

	static float slowmotion_rate = 1f;
	static float slowmotion_rate_limit;
	static int slowmotion_req = 0; // +:in -:out
	static float slowmotion_throttlerate;
	static float slowmotion_inedge;
	static float slowmotion_outedge = 0.15f;
	public static bool slowmotion;
	public static bool competing;

	private RaceControllerSlowMotionScript() {}

	//  == スローモーション ==
	//
	// * SlowMotionIn(初期割合, 減速率, インエッジ)
	//  スローモーション開始信号
	//  出力変化は毎フレームで割合が変わる
	//  スローイン中は割合に応じて緩やかに減速(割合×throttleRate)
	//  割合は初期割合の10分の1を下限とする
	//
	// * SlowMotionOut(アウトエッジ)
	//  スローモーション終了信号
	//  終了信号を出すと、出力を元に戻し、等倍へ
	//
	public static void SlowMotionIn(float slowMotionInitialRate, float slowMotionThrottleRate, float slowMotionInEdge)
	{
		if (!enable) return;

		slowmotion_rate = slowMotionInitialRate;
		slowmotion_throttlerate = slowMotionThrottleRate;
		slowmotion_inedge = slowMotionInEdge;
		// Example: initial 0.5 with throttle 0.9 applies 0.5 on the request update, then 0.45,
		// 0.405 and so on, never going below 0.05.
		slowmotion_rate_limit = slowMotionInitialRate * 0.1f;
		slowmotion_req = 1;
	}
	public static void SlowMotionOut(float slowMotionOutEdge)
	{
		if (!enable) return;

		slowmotion_outedge = slowMotionOutEdge;
		slowmotion_req = -1;
	}
	public static void SlowMotionUpdate(bool goaled)
	{
		if (!enable) return;

		if (slowmotion_req > 0)
		{
			slowmotion_req = 0;
			masterController.SetGameTimeScale (slowmotion_rate, slowmotion_inedge);
			slowmotion = true;
			competing = true;
		}
		else if (slowmotion_req < 0)
		{
			slowmotion_req = 0;
			masterController.SetGameTimeScale (1f, slowmotion_outedge);
			slowmotion_rate = 1f;
			slowmotion = competing = false;
		}
		else if (slowmotion)
		{
			// After the goal the rate stops shrinking but is still reapplied on every update.
			if (goaled == false)
			{
				float slwIn = slowmotion_rate * slowmotion_throttlerate;
				slowmotion_rate = Mathf.Max(slwIn, slowmotion_rate_limit);
			}
			masterController.SetGameTimeScale (slowmotion_rate, slowmotion_inedge);
		}
	}
}
