/*
 * Drives an AI car by setting button flags instead of replaying a recording. ChangeState runs on
 * each phase change and rolls that phase's random decisions once: rocket start success on Ready,
 * whether to use nitro on a Straight, and drift on/off offsets on a Curve. Update then turns the
 * current state and those decisions into accel, drift and nitro button values each frame, exposed
 * through the ICarMoveAI properties.
 */
using UnityEngine;

/// <summary>
/// 「Car Move AI」コンポーネント. CarMoveGhostAI の記録の代わりに、aiLevel (0～100) でロケットスタートの確率とドリフトの
/// タイミングのずれが、aiNitroOdds (%) で直線ごとにニトロを使う確率が決まる.
/// </summary>
public class CarMoveAI : MonoBehaviour, ICarMoveAI
{
    private const float DRIFT_DIST_ERROR_MAX = 10.0f;   // aiLevel 0 のときのドリフト位置のずれ幅 (m).

    private CarScript carScript;
    private CarMoveComponentScript currentMoveScript;
    private RaceAiState currentState;
    /// <summary>
    /// Countdown in seconds until the next throttle blip while waiting at the start.
    /// </summary>
    private float racingEngineTime = 0;
    /// <summary>
    /// Set when a nitro use is decided and kept across state changes until the remaining count
    /// drops.
    /// </summary>
    private bool nitroScheduled = false;
    /// <summary>
    /// Nitro count at decision time; a lower count later means the nitro was used and the button
    /// can be released.
    /// </summary>
    private int nitroCountAtSchedule = 0;

    public bool isOnDriftButton { get; private set; }
    public bool isOnAccelButton { get; private set; }
    public bool isOnNitroButton { get; private set; }
    public RaceAiRocketStartState rocketStartState { get; private set; }
    public bool isUltimateLottery {
        get { return true; }
    }
    public float scheduledDriftOnDist { get; private set; }
    public bool forceUltimateDriftOn {
        get { return false; }
    }
    public float scheduledDriftOffDist { get; private set; }
    public bool forceUltimateDriftOff {
        get { return false; }
    }

    public void Setup( CarScript _carScript ) {
        carScript = _carScript;
    }

    // ニトロの確率 (%). デバッグ指定 (-1 以外) があればそちら.
    public int getNitroOdds() {
        var debug = GARRIREXRacing.instance.debugParameters;
        // Debug odds are picked by the car's tag, player or enemy. A negative debug value falls
        // back to the car's own aiNitroOdds.
        int odds = debug == null ? -1 : (carScript.tag == "Player" ? debug.playerNitroOdds : debug.enemyNitroOdds);
        return odds >= 0 ? odds : carScript.aiNitroOdds;
    }

    // ロケットスタート成功の確率 (%).
    public int getRocketStartOdds() {
        // aiLevel doubles as a percentage: level 70 gives a 70 percent rocket start, and
        // out-of-range levels clamp to 0 or 100.
        return Mathf.Clamp( carScript.aiLevel, 0, 100 );
    }

    public void ChangeState( RaceAiState newState ) {
        // Repeating the same state does nothing, so each phase gets only one random roll.
        if ( currentState == newState )
            return;
        this.currentState = newState;
        var debug = GARRIREXRacing.instance.debugParameters;

        switch ( newState ) {
        case RaceAiState.Ready:
            bool enabled = debug == null || debug.enabledAiRocketStart;
            // Integer Random.Range(0, 100) returns 0 to 99, so odds of 0 never succeed and odds of
            // 100 always do.
            rocketStartState = (enabled && Random.Range( 0, 100 ) < getRocketStartOdds()) ? RaceAiRocketStartState.Success : RaceAiRocketStartState.Normal;
            break;

        case RaceAiState.Straight:
            bool disabled = debug != null && debug.disableAINitro;
            // No new roll while a nitro is still pending, so a later straight cannot queue a
            // second one before the first is used.
            if ( !disabled && !nitroScheduled && carScript.nitroRemainingCount > 0 && Random.Range( 0, 100 ) < getNitroOdds() ) {
                nitroScheduled = true;
                nitroCountAtSchedule = carScript.nitroRemainingCount;
            }
            break;

        case RaceAiState.Curve:
            // ジャスト位置 (0) からのずれ. aiLevel 100 で 0.
            float error = DRIFT_DIST_ERROR_MAX * (1.0f - Mathf.Clamp01( carScript.aiLevel / 100.0f ));
            scheduledDriftOnDist = Random.Range( -error, error );
            scheduledDriftOffDist = Random.Range( -error, error );
            break;
        }
    }

    public void SetCurrentMoveScript( CarMoveComponentScript scr ) {
        this.currentMoveScript = scr;
    }

    void Update() {
        switch ( currentState ) {
        case RaceAiState.Ready:
            UpdateStateReady();
            break;

        case RaceAiState.Curve:
            UpdateStateCurve();
            break;
        }

        // 使えるまで押し続け、減ったら離す.
        if ( nitroScheduled && carScript.nitroRemainingCount < nitroCountAtSchedule )
            nitroScheduled = false;
        this.isOnNitroButton = nitroScheduled;
    }

    // CarMoveGhostAI と同じ空ぶかし.
    private void UpdateStateReady() {
        racingEngineTime -= Time.deltaTime;
        if ( racingEngineTime <= 0 ) {
            this.isOnAccelButton = true;
            racingEngineTime = Random.Range( 0.5f, 1.5f );
        }

        // Releasing once revs pass maxRpm minus 1000 ends each blip; the countdown then waits 0.5
        // to 1.5 s before pressing again.
        if ( carScript.engine.EngineRpm > carScript.engine.performance.maxRpm - 1000 )
            this.isOnAccelButton = false;
    }

    // CarMoveGhostAI と同じく、予定の距離に来たらドリフトを押し、離す.
    private void UpdateStateCurve() {
        // Cleared first, so a frame with no curve script or with no threshold passed leaves drift
        // released.
        this.isOnDriftButton = false;

        CarMoveCurveScript curveScript = currentMoveScript as CarMoveCurveScript;
        if ( curveScript == null )
            return;

        // Lead distance equal to two frames of travel, so the press lands before the scheduled
        // point rather than a frame late; at 30 m/s and 1/60 s this is 1 m.
        float BUFF_TIME = carScript.speed * Time.deltaTime * 2.0f;
        // Release is checked first, so once past the off distance the button stays released even
        // though the on distance is also passed.
        if ( curveScript.nowDriftOffDistance > this.scheduledDriftOffDist - BUFF_TIME ) {
            this.isOnDriftButton = false;
        }
        else if ( curveScript.nowDriftOnDistance > this.scheduledDriftOnDist - BUFF_TIME ) {
            this.isOnDriftButton = true;
        }
    }
}
