/*
 * Drives one car through a race by holding one move script at a time (ready, straight or curve)
 * and switching between them. Start installs a Ready script and may attach an AI from debug
 * settings, and the race-start event swaps in a Straight script. Each Update maps the active
 * script to an AI state, forwards button input from the AI or the race UI, runs the script's
 * update phases, and then scans the path points passed this frame for curve start/end, section and
 * goal events. Assigning currentMoveScript disables the old script and wires the car, race info
 * and AI into the new one before enabling it. Section and goal times are interpolated between
 * frames from the nose position rate.
 */
using System;
using UnityEngine;

/// <summary>
/// 「Car Move Race Script」コンポーネント.
/// </summary>
[Serializable]
[RequireComponent( typeof( RaceCarInformation ) )]
public class CarMoveRaceScript : MonoBehaviour
{
    //--------
    // attribute
    //--------
    public CarMoveComponentScript currentMoveScript {
        get { return _currentMoveScript; }
        // Switching only when the reference differs stops OnDisable/OnEnable from firing when the
        // same script is assigned again. The new script gets the car, race info and AI before
        // OnEnable so it can use them there.
        protected set {
            if ( _currentMoveScript != value ) {
                var carScript = this.GetComponent<CarScript>();
                var raceParam = this.gameObject.GetComponent<RaceCarInformation>();

                if ( _currentMoveScript != null )
                    _currentMoveScript.OnDisable();

                if ( value != null ) {
                    value.carScript = carScript;
                    value.raceCarInfo = raceParam;
                    // The AI reference is copied at switch time, so a script installed before a
                    // later EnableAI or DisableAI keeps the value it had.
                    value.carMoveAi = this.carAi;

                    value.OnEnable();

                    // In debug builds the three serialized fields mirror the active script. Each
                    // one is cleared and then set only if the cast succeeds, and a failed cast
                    // throws and is swallowed, so at most one of them is non-null.
                    if ( Debug.isDebugBuild ) {
                        try {
                            this.readyScript = null;
                            this.readyScript = (CarMoveReadyScript)value;
                        }
                        catch ( Exception ) { }

                        try {
                            this.straightScript = null;
                            this.straightScript = (CarMoveStraightScript)value;
                        }
                        catch ( Exception ) { }

                        try {
                            this.curveScript = null;
                            this.curveScript = (CarMoveCurveScript)value;
                        }
                        catch ( Exception ) { }
                    }
                }
            }
            _currentMoveScript = value;
        }
    }
    /// <summary>
    /// A CarMoveAI or CarMoveGhostAI added to this object; while null, CheckUIButton reads the race
    /// UI buttons instead.
    /// </summary>
    private ICarMoveAI carAi = null;

    protected CarMoveComponentScript _currentMoveScript;
    [SerializeField]
    protected CarMoveReadyScript readyScript;
    [SerializeField]
    protected CarMoveStraightScript straightScript;
    [SerializeField]
    protected CarMoveCurveScript curveScript;

    /// <summary>
    /// Copied into every move script created here.
    /// </summary>
    public string pathName = string.Empty;

    //--------
    // method
    //--------
    void OnEnable() {
        // Subscribes only if the database exists when the component is enabled; otherwise
        // OnReadyGo is never wired for that enable.
        if ( RaceDatabase.instance != null ) {
            RaceDatabase.instance.onRaceStart += OnReadyGo;
        }
    }

    void OnDisable() {
        if ( RaceDatabase.instance != null ) {
            RaceDatabase.instance.onRaceStart -= OnReadyGo;
        }
    }

    /// <summary>
    /// Race-start handler: replaces the active script with a fresh Straight one and, if a
    /// DataLogger was added in Start, starts it by message.
    /// </summary>
    void OnReadyGo() {
        var moveScr = new CarMoveStraightScript();
        moveScr.pathName = this.pathName;
        this.currentMoveScript = moveScr;

        // 車からのデータログを取得するためのコンポーネント.
        var dataLogger = this.gameObject.GetComponent<DataLogger>();
        if ( dataLogger != null )
            dataLogger.SendMessage( "StartLogging" );
    }

    /// <summary>
    /// Returns before forwarding anything if the script, database or race UI is missing, even when
    /// an AI is driving. In both branches nitro is only ever pressed, never released.
    /// </summary>
    void CheckUIButton() {
        if ( currentMoveScript == null )
            return;

        if ( RaceDatabase.instance == null )
            return;

        if ( RaceDatabase.instance.RaceUI == null )
            return;

        if ( this.carAi != null ) {
            if ( this.carAi.isOnDriftButton )
                currentMoveScript.OnDriftButton();
            else
                currentMoveScript.OffDriftButton();

            if ( this.carAi.isOnNitroButton )
                currentMoveScript.OnNitroButton();

            if ( this.carAi.isOnAccelButton )
                currentMoveScript.OnAccelButton();
            else
                currentMoveScript.OffAccelButton();
        }
        else {
            if ( RaceDatabase.instance.RaceUI.isOnButton( RaceUIScript.Button.Drift ) )
                currentMoveScript.OnDriftButton();
            else
                currentMoveScript.OffDriftButton();

            if ( RaceDatabase.instance.RaceUI.isOnButton( RaceUIScript.Button.Nitro ) )
                currentMoveScript.OnNitroButton();

            if ( RaceDatabase.instance.RaceUI.isOnButton( RaceUIScript.Button.Accel ) )
                currentMoveScript.OnAccelButton();
            else
                currentMoveScript.OffAccelButton();
        }
    }

    /// <summary>
    /// Any earlier AI is removed first, so at most one AI component is referenced. Setup is called
    /// only when a CarScript is present.
    /// </summary>
    public void EnableAI() {
        DisableAI();

        this.carAi = (ICarMoveAI)this.gameObject.AddComponent<CarMoveAI>();
        var vehicleObject = this.gameObject.GetComponent<CarScript>();
        if ( vehicleObject != null ) {
            this.carAi.Setup( vehicleObject );
        }
    }

    /// <summary>
    /// Decodes a base64 ghost string and enables it the same way as the binary form.
    /// </summary>
    public void EnableGhostAiFromBase64( string ghostData ) {
        var gd = new CarGhostData();
        gd.ImportBase64( ghostData );

        EnableGhostAI( gd );
    }

    public void EnableGhostAI( byte[] ghostData ) {
        var gd = new CarGhostData();
        gd.ImportBinary( ghostData );

        EnableGhostAI( gd );
    }

    /// <summary>
    /// ghostData is set before Setup so that Setup can read the nitro ratings.
    /// </summary>
    public void EnableGhostAI( CarGhostData ghostData ) {
        DisableAI();

        var ghostAI = this.gameObject.AddComponent<CarMoveGhostAI>();
        ghostAI.ghostData = ghostData;
        this.carAi = (ICarMoveAI)ghostAI;

        var vehicleObject = this.gameObject.GetComponent<CarScript>();
        if ( vehicleObject != null ) {
            this.carAi.Setup( vehicleObject );
        }
    }

    /// <summary>
    /// Destroy is deferred by Unity to the end of the frame, but the reference is cleared at once,
    /// so aiEnabled reads false immediately.
    /// </summary>
    public void DisableAI() {
        if ( this.carAi != null ) {
            try {
                UnityEngine.Object.Destroy( this.carAi as UnityEngine.Object );
            }
            catch ( Exception ) { }
            this.carAi = null;
        }
    }

    public bool aiEnabled {
        get { return (this.carAi == null ? false : true); }
    }

    /// <summary>
    /// A Ready script is installed first so that Update and the AI mapping always have a script
    /// before the race-start event arrives.
    /// </summary>
    void Start()
    {
        var car = this.GetComponent<CarScript>();

        // 最初はReadyでスタート.
        var moveScr = new CarMoveReadyScript();
        moveScr.pathName = this.pathName;
        this.currentMoveScript = moveScr;

        // Debug player mode can attach the plain AI, or a ghost of the last saved player run when
        // a base64 string is stored.
        if ( GARRIREXRacing.instance.debugParameters != null ) {
            switch ( (GARRIREXRacing.DebugParameters.PlayerModes)GARRIREXRacing.instance.debugParameters.playerMode ) {
            case GARRIREXRacing.DebugParameters.PlayerModes.Ai:
                this.EnableAI();
                break;
            case GARRIREXRacing.DebugParameters.PlayerModes.Ghost:
                if ( GARRIREXRacing.instance.debugParameters.lastPlayerGhostDataBase64 != null )
                    this.EnableGhostAiFromBase64( GARRIREXRacing.instance.debugParameters.lastPlayerGhostDataBase64 );
                break;
            }
        }

        // 車のデータログを取得するためのコンポーネント.
        if ( Debug.isDebugBuild
            && this.gameObject.tag == "Player"
            && GARRIREXRacing.instance.debugParameters != null
            && GARRIREXRacing.instance.debugParameters.enableDataLogger )
        {
            // Added only in debug builds, for the Player-tagged car and when enabled in the debug
            // parameters; logging itself starts in OnReadyGo.
            this.gameObject.AddComponent<DataLogger>();
        }

        // For an AI enabled just above, this is its second Setup call with the same car.
        if ( this.carAi != null ) {
            this.carAi.Setup( car );
        }
    }

    /// <summary>
    /// Frame order: AI state update, input plus the four script phases, then path events. A switch
    /// caused by an event therefore takes effect in the next frame's update.
    /// </summary>
    void Update()
    {
        var car = this.GetComponent<CarScript>();
        var raceParam = this.gameObject.GetComponent<RaceCarInformation>();

        if ( car == null )
            return;

        if ( carAi != null ) {
            // Once the course rate reaches 1.0, Goal overrides whatever the active script would
            // map to.
            if ( raceParam.GetCoursePositionRate() >= 1.0 )
                carAi.ChangeState( RaceAiState.Goal );
            else if ( this.currentMoveScript.GetType() == typeof( CarMoveReadyScript ) )
                carAi.ChangeState( RaceAiState.Ready );
            else if ( this.currentMoveScript.GetType() == typeof( CarMoveStraightScript ) )
                carAi.ChangeState( RaceAiState.Straight );
            else if ( this.currentMoveScript.GetType() == typeof( CarMoveCurveScript ) )
                carAi.ChangeState( RaceAiState.Curve );
            
            // Passed every frame so the ghost AI can read the curve script's drift distances.
            carAi.SetCurrentMoveScript( this.currentMoveScript );
        }

        // Skipped while deltaTime is 0, for example at time scale 0. Input is applied before the
        // phases, which always run in this fixed order.
        if ( currentMoveScript != null && Time.deltaTime != 0.0f ) {
            CheckUIButton();

            currentMoveScript.PreUpdate();
            currentMoveScript.Update();
            currentMoveScript.CommonUpdate();
            currentMoveScript.PostUpdate();
        }

        #region コーナリング, 区間チェック

        if ( raceParam.path != null ) {
            var passPoints = raceParam.passSubPoints;
            if ( passPoints != null ) {
                // One passed point can carry several events. A right curve start on the same point
                // as a left one wins, because it is checked second.
                foreach ( var events in passPoints ) {
                    PathDataScript.Event eventData;

                    //---- 左カーブチェック ----
                    PathDataScript.Event curveStartEvent = null;
                    var curveDir = CarMoveCurveScript.CurveDirection.None;

                    eventData = events.FindEvent( PathDataScript.EventID.StartLeftCurve );
                    if ( eventData != null ) {
                        curveStartEvent = eventData;
                        curveDir = CarMoveCurveScript.CurveDirection.Left;
                    }

                    //---- 右カーブチェック ----
                    eventData = events.FindEvent( PathDataScript.EventID.StartRightCurve );
                    if ( eventData != null ) {
                        curveStartEvent = eventData;
                        curveDir = CarMoveCurveScript.CurveDirection.Right;
                    }

                    // カーブイベントがあった場合はここ(true)に入る.
                    if ( curveStartEvent != null ) {
                        // A curve start while already in a curve keeps the current curve script
                        // and its parameters.
                        CarMoveCurveScript newCurveScript = null;

                        // 現在のが直線状態の時のみ、新規インスタンス生成.
                        if ( currentMoveScript.GetType() != typeof( CarMoveCurveScript ) )
                            newCurveScript = new CarMoveCurveScript();

                        if ( newCurveScript != null ) {
                            newCurveScript.pathName = this.pathName;
                            newCurveScript.curveDirection = curveDir;
                            newCurveScript.driftMaxOptimumAngle = curveStartEvent.driftMaxOptimumAngle;
                            newCurveScript.outsideBrakeMax = curveStartEvent.outsideBrakeMax;
                            newCurveScript.underSteerCoeff = curveStartEvent.underSteerCoeff;

                            currentMoveScript = newCurveScript;
                        }
                    }
                    
                    //---- 直線終了 ----
                    eventData = events.FindEvent( PathDataScript.EventID.EndCurveMode );
                    // Any non-straight script, including Ready, is replaced. Because this runs
                    // after the curve check, a point with both a start and an end leaves the car
                    // in a straight.
                    if ( eventData != null ) {
                        // カーブから切り替わるのは、直線のみ.
                        if ( this.currentMoveScript.GetType() != typeof( CarMoveStraightScript ) ) {
                            CarMoveStraightScript newStraightScript = new CarMoveStraightScript();
                            newStraightScript.pathName = this.pathName;
                            currentMoveScript = newStraightScript;
                        }
                    }

                    // Section and goal times are checked for every passed point, independently of
                    // the mode switches.
                    CheckSectionTime( events );
                    CheckGoalTime( events );
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// On an OffJust point, stores the interpolated pass time against that point's rate in the race
    /// info.
    /// </summary>
    private void CheckSectionTime( PathDataScript.EventsPoint events ) {
        float time;

        if ( GetAccurateEventTime( events, PathDataScript.EventID.OffJust, out time ) ) {
            var raceParam = this.gameObject.GetComponent<RaceCarInformation>();
            raceParam.JustPosIndicator_SetPassedTime( events.rate, time );
        }
    }

    /// <summary>
    /// Writes the interpolated goal time to the player or enemy slot, depending on which car this
    /// is.
    /// </summary>
    private void CheckGoalTime( PathDataScript.EventsPoint events ) {
        float time;

        if ( GetAccurateEventTime( events, PathDataScript.EventID.Goal, out time ) ) {
            var db = RaceDatabase.instance;

            if ( RaceDatabase.isPlayer( this.gameObject ) )
                db.playerGoalTime = time;
            else
                db.enemyGoalTime = time;
        }
    }

    // 1/1000(ms)の精度でイベントを取得する処理.
    private bool GetAccurateEventTime( PathDataScript.EventsPoint events, PathDataScript.EventID eventId, out float time ) {
        // Linear interpolation over the frame: before 10.0 s at rate 0.40, now 10.1 s at 0.50,
        // point at 0.45 gives 10.05 s.
        if ( events.FindEvent( eventId ) != null ) {
            var raceParam = this.gameObject.GetComponent<RaceCarInformation>();
            var tBefore = raceParam.beforeTime;
            var tNow = raceParam.nowTime;
            var rBefore = raceParam.beforeNosePosRate;
            var rNow = raceParam.nowNosePosRate;

            // 対象ポイントを通過した時間を取得.
            var rateTarget = events.rate;
            // The result is truncated to whole milliseconds and 0.25 ms is added; 10.0503 becomes
            // floor(10050.3) = 10050, then 10050.25 / 1000 = 10.05025.
            time = Mathf.Lerp( tBefore, tNow, ( rateTarget - rBefore ) / ( rNow - rBefore ) );

            // 0.25ms起点に丸め.
            time = (( Mathf.Floor( time * 1000 ) + 0.25f ) / 1000);

            return true;
        }

        // The out value is 0 when the event is not on this point.
        time = 0;
        return false;
    }

    /// <summary>
    /// Forwards immediate-mode GUI drawing to the active move script.
    /// </summary>
    void OnGUI() {
        if ( currentMoveScript != null )
            currentMoveScript.OnGUI();
    }
}
