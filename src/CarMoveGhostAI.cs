/*
 * Replays a recorded ghost run by turning stored ghost data into button states every frame. Setup
 * queues the ghost's nitro rates and records the car's current nitro count. ChangeState is called
 * from outside as the driving mode changes: on Ready it works out the rocket-start result, and on
 * each Curve it reads the next two corner entries as the drift-on and drift-off distances. Update
 * then sets the accel, drift and nitro flags, which the owning component reads through ICarMoveAI.
 * SetCurrentMoveScript must be given the active move script so that curve drift distances can be
 * compared with the ghost's schedule.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 「Car Move Ghost AI」コンポーネント.
/// </summary>
public class CarMoveGhostAI : MonoBehaviour, ICarMoveAI
{
    /// <summary>
    /// Ghost recording to replay; while null, Setup stops after storing the car, the Curve branch
    /// does nothing and the rocket start stays Normal.
    /// </summary>
    public CarGhostData ghostData;
    private CarScript carScript;
    private CarMoveComponentScript currentMoveScript;
    private RaceAiState currentState;

    private float racingEngineTime = 0;
    /// <summary>
    /// Nitro count seen at the previous check near the front nitro point; a count below it means
    /// the last press fired.
    /// </summary>
    private int lastNitroRemaingCount = 0;
    /// <summary>
    /// Nitro trigger rates in ghost-data order, consumed from the front as each one is used.
    /// </summary>
    private List<NitroPoint> scheduledNitroPointList = new List<NitroPoint>();
    /// <summary>
    /// Read position in the ghost's corner list; each new Curve state reads up to two entries, the
    /// first as drift-on and the second as drift-off.
    /// </summary>
    private int currentCornerIndex = 0;

    public bool isOnDriftButton { get; private set; }
    public bool isOnAccelButton { get; private set; }
    public bool isOnNitroButton { get; private set; }
    public RaceAiRocketStartState rocketStartState { get; private set; }
    /// <summary>
    /// Ghost replay never asks for an ultimate lottery.
    /// </summary>
    public bool isUltimateLottery {
        get { return false; }
    }
    public float scheduledDriftOnDist { get; private set; }
    public bool forceUltimateDriftOn { get; private set; }
    public float scheduledDriftOffDist { get; private set; }
    public bool forceUltimateDriftOff { get; private set; }

    [Serializable]
    private class NitroPoint : ComparableByRate
    {
        public NitroPoint(float r) : base(r) { }
    }

    // Use this for initialization
    void Start()
    {
    }

    public void Setup( CarScript _carScript ) {
        carScript = _carScript;

        if ( ghostData == null )
            return;

        scheduledNitroPointList.Clear();   // Setup は 2 回呼ばれる (EnableGhostAI と Start)
        foreach ( float r in ghostData.internalData.nitroRatings ) {
            scheduledNitroPointList.Add( new NitroPoint( r ) );
        }

        // Baseline for the decrease check in Update, taken once the car is known so the first
        // nitro point is compared with the starting count.
        lastNitroRemaingCount = carScript.nitroRemainingCount;
    }

    /// <summary>
    /// The branch runs only on an actual change of state, so the same state passed again every
    /// frame keeps the scheduled distances. States other than Ready and Curve are only recorded.
    /// </summary>
    public void ChangeState( RaceAiState newState ) {
        if ( currentState != newState ) {
            this.currentState = newState;

            switch ( newState ) {
            case RaceAiState.Ready:
                if ( (carScript != null) && (ghostData != null) ) {
                    // Success only when the recorded start rpm lies strictly between the car's min
                    // and max. For example, with min 4000 and max 6000, a recorded 5000 gives
                    // Success, 6000 gives WheelSpin and 4000 gives Normal.
                    if ( carScript.rocketStartMaxRpm > ghostData.internalData.startRpm ) {
                        if ( ghostData.internalData.startRpm > carScript.rocketStartMinRpm )
                            rocketStartState = RaceAiRocketStartState.Success;
                        else
                            rocketStartState = RaceAiRocketStartState.Normal;
                    }
                    else
                        rocketStartState = RaceAiRocketStartState.WheelSpin;
                }
                else
                    rocketStartState = RaceAiRocketStartState.Normal;
                break;

            case RaceAiState.Curve:
                if ( ghostData == null )
                    break;
                // The first unread entry becomes the drift-on point; once the list is used up, the
                // previous distance and flag stay.
                if ( currentCornerIndex < ghostData.internalData.corners.Length ) {
                    scheduledDriftOnDist = ghostData.internalData.corners[currentCornerIndex].dist;
                    if ( ghostData.internalData.corners[currentCornerIndex].driftTiming == (int)RaceAiGhostDataParameter.DriftTiming.Ultimate )
                        forceUltimateDriftOn = true;
                    else
                        forceUltimateDriftOn = false;
                    
                    ++currentCornerIndex;
                }
                // The entry after it becomes the drift-off point; with an odd count, the last
                // curve only updates drift-on.
                if ( currentCornerIndex < ghostData.internalData.corners.Length ) {
                    scheduledDriftOffDist = ghostData.internalData.corners[currentCornerIndex].dist;
                    if ( ghostData.internalData.corners[currentCornerIndex].driftTiming == (int)RaceAiGhostDataParameter.DriftTiming.Ultimate )
                        forceUltimateDriftOff = true;
                    else
                        forceUltimateDriftOff = false;
                    
                    ++currentCornerIndex;
                }
                break;
            }
        }
    }

    public void SetCurrentMoveScript( CarMoveComponentScript scr ) {
        this.currentMoveScript = scr;
    }

    // Update is called once per frame
    void Update()
    {
        // Looked up every frame; Update relies on Setup having supplied carScript and on this
        // component being present.
        var nowRaceParam = carScript.gameObject.GetComponent<RaceCarInformation>();

        switch ( currentState ) {
        case RaceAiState.Ready:
            UpdateStateReady();
            break;

        case RaceAiState.Curve:
            UpdateStateCurve();
            break;
        }

        // 途中でニトロができなくなっていたらリストから削除.
        this.isOnNitroButton = false;
        // Only the front point is examined. Nitro is held while the nose is past its rate and the
        // count has not dropped, and the point is removed once a drop shows the press was used.
        // Example: point 0.3, count 3; at rate 0.31 the count is still 3, so the button is on; the
        // next frame the count is 2, so the point is removed and the baseline becomes 2.
        if ( scheduledNitroPointList.Count > 0 ) {
            var firstPointNitro = scheduledNitroPointList[0];
            if ( nowRaceParam.nowNosePosRate > firstPointNitro.rate ) {
                if ( carScript.nitroRemainingCount >= lastNitroRemaingCount )
                    this.isOnNitroButton = true;
                else
                    scheduledNitroPointList.RemoveAt( 0 );

                lastNitroRemaingCount = carScript.nitroRemainingCount;
            }
        }
    }

    /// <summary>
    /// Revs the engine before the start. Accel is pressed again every 0.5 to 1.5 s (random), and
    /// because the timer starts at 0 the first press comes on the first frame. It is released
    /// whenever rpm goes above max minus 1000, so the engine pulses just under that line.
    /// </summary>
    private void UpdateStateReady() {
        if ( carScript ) {
            racingEngineTime -= Time.deltaTime;
            if ( racingEngineTime <= 0 ) {
                // Slide.
                this.isOnAccelButton = true;
                racingEngineTime = UnityEngine.Random.Range( 0.5f, 1.5f );
            }

            if ( carScript.engine.EngineRpm > carScript.engine.performance.maxRpm - 1000 )
                this.isOnAccelButton = false;
        }
    }

    /// <summary>
    /// Drift is cleared at the start of every frame, so it is held only on frames where the
    /// on-window check below passes.
    /// </summary>
    private void UpdateStateCurve() {
        this.isOnDriftButton = false;

        // コーナー以外の場合はドリフトボタン溜めるの処理は行わない.
        if ( currentMoveScript == null || currentMoveScript.GetType() != typeof( CarMoveCurveScript ) )
            return;

        CarMoveCurveScript curveScript = currentMoveScript as CarMoveCurveScript;

        // Two frames of travel; at speed 30 and a deltaTime of 1/60 it is 1, so each threshold
        // fires one unit early.
        float BUFF_TIME = carScript.speed * Time.deltaTime * 2.0f;   // 無理にポインタを通そうとして曲がりきれずに外に弾き出されるのを防止する.
        // Drift-off is tested first, so once the off point is near the button stays released even
        // if the on condition still holds.
        if ( curveScript.nowDriftOffDistance > this.scheduledDriftOffDist - BUFF_TIME ) {
            this.isOnDriftButton = false;
        }
        else if ( curveScript.nowDriftOnDistance > this.scheduledDriftOnDist - BUFF_TIME ) {
            this.isOnDriftButton = true;
        }
    }
}
