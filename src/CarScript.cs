/*
 * Simulates one race car's forward speed each frame and drives its boost timers, effects and 3D
 * sounds. Awake creates the engine, picks the largest box collider and moves the visual offset
 * children under a drift pivot. Start sets the shared shadow height and the player flag, and
 * creates sound sources outside the garage. Update applies drag, passes the wheel speed to the
 * engine for shifting and force, and adds drive minus brake plus an optional slope force. It then
 * caps speed by the current gear's rpm limit and runs the nitro, mini nitro and rocket start
 * timers. The Request methods only arm those timers or a pending shift, which the next Update
 * consumes.
 */
using System;
using UnityEngine;

[Serializable]
public class CarScript : MonoBehaviour
{
    public int powerLevel = 1000;

    public int corneringLevel = 1000;

    public int dashLevel = 1000;

    public int nitroLevel = 1000;

    public int aiLevel = 100;

    public int aiNitroOdds = 10;

    public float mass = 1800f;

    public float dragCoefficient = 0.8f;

    /// <summary>
    /// Lower bound of the id range, up to 80199 inclusive, that isNijiiro tests; cars in that range
    /// skip the after-fire effect on a successful rocket start.
    /// </summary>
    public const int CARID_NIJIIRO = 80100;

    public float engineResponse = 50f;

    public float rocketStartMinRpm = 5000f;

    public float rocketStartMaxRpm = 6500f;

    public int driftUltimateProbability = 5;

    public float dashLevelCoeff;

    public float nitroLevelCoeff;

    /// <summary>
    /// Multiplies brake input by speed squared in Update, so braking grows quadratically: brake 1
    /// at 10 m/s gives 1 * 100 * 15 = 1500.
    /// </summary>
    private const float brakeCoeff = 15f;

    public float driftRatingAtGood;

    public float driftRatingAtJust = 1f;

    public float driftRatingAtExcellent = 0.8f;

    public float corneringAbility;

    public float sideOffsetSpeedCoeff = 0.2f;

    public float rocketStartNitroTime = 0.5f;

    public float rocketStartAddSpeed = 5f;

    public float driftMiniNitroTime = 0.5f;

    public float driftMiniNitroAddSpeed = 5f;

    public float driftUltimateAddSpeed = 10f;

    public float nitroTime = 1.6f;

    public float nitroAccelerationMs = 5f;

    public float nitroOverSpeed = 30f;

    public float startWheelSpinRate = 0.9f;

    public int nitroRemainingCount = 3;

    public float courseOutBrake = 0.75f;

    public float driftBrake = 0.1f;

    public float noseOffset = 2.1f;

    public float wheelRadius = 0.3f;

    public float gravityForSlopeForce = 9.8f;

    /// <summary>
    /// Slope force is only applied while speed is above this, so a car at rest is not pushed by
    /// gravity.
    /// </summary>
    public float slopeForceThresholdSpeed = 8.333333E-06f;

    /// <summary>
    /// Positions from two successive Updates; getFrameSpeed and getRealSpeed measure actual
    /// transform movement from them rather than from the simulated speed.
    /// </summary>
    public Vector3 prevPosi;

    public Vector3 nowPosi;

    public float nowDeltaTime = 0.03f;

    public float speed;

    public float sideOffsetSpeed;

    public float rotationAngle;

    public bool isAxisFlipped;

    public bool isPlayer { get; private set; }

    /// <summary>
    /// Per-second speed gain of the current mini nitro, set in _requestMiniNitro and scaled by
    /// miniNitroDriftRating in UpdateMiniNitro.
    /// </summary>
    private float driftAddSpeed;

    public float driftAngle;

    public float driftAngleSpeed;

    public GameObject driftPivot;

    public float accel;

    public float brake;

    /// <summary>
    /// Pending gear change, passed to the engine on the next Update and then reset to NONE, so each
    /// request is applied once.
    /// </summary>
    protected CarEngine.ShiftState shiftRequest;

    public CarEngine engine { get; private set; }

    [NonSerialized]
    public CarEffect carEffectScript = null;

    public bool isInUseNitro;

    public float nitroRemainingTime;

    public bool isCheckPoint;

    public bool isInUseMiniNitro;

    public float miniNitroRemainingTime;

    public float miniNitroDriftRating;

    public bool isInUseRocketStartNitro;

    private float _rocketStartNitroRemainingTime;

    /// <summary>
    /// Reports zero unless a successful rocket start is active; after a failed start the private
    /// timer still runs and adds speed, but this stays 0.
    /// </summary>
    public float rocketStartNitroRemainingTime
    {
        get
        {
            if (!isInUseRocketStartNitro)
            {
                return 0f;
            }
            return _rocketStartNitroRemainingTime;
        }
    }

    /// <summary>
    /// Multiplier on rocketStartAddSpeed: 1 after a successful start, rocketStartFailedNitroRate
    /// after a failed one.
    /// </summary>
    private float rocketStartNitroRatio = 1f;

    public float rocketStartFailedNitroRate;

    public RaceCarInformation carInfo;

    [NonSerialized]
    public float speedNitroCoeff;

    public bool enableEngineSound = true;

    /// <summary>
    /// Resets the shared shadow height so that the next car's Start checks again for a stage
    /// object. Each sound child whose name starts with SE_ goes to SoundManager.remove3D before its
    /// container is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        offsetShadowY = offsetShadowY_NAN;
        if (sound3ds != null)
        {
            foreach (Transform sound3d in sound3ds.transform)
            {
                if (sound3d.name.StartsWith("SE_"))
                {
                    SoundManager.remove3D(sound3d.gameObject);
                }
            }
            UnityEngine.Object.Destroy(sound3ds);
        }
    }

    [NonSerialized]
    public GameObject colliderObj;

    [NonSerialized]
    public Vector3 colliderScale;

    private CarScript.AudioDataSet engineSound = new CarScript.AudioDataSet();

    public CarScript.AudioDataSet skidSound = new CarScript.AudioDataSet();

    private CarScript.AudioDataSet nitroStartSound = new CarScript.AudioDataSet();

    private CarScript.AudioDataSet nitroSound = new CarScript.AudioDataSet();

    private CarScript.AudioDataSet rocketStartSound = new CarScript.AudioDataSet();

    private float orgEnginePitch;

    /// <summary>
    /// Kept in the same order as the sound id array in Start, so index i of both refers to the same
    /// sound.
    /// </summary>
    private CarScript.AudioDataSet[] audioDataSets;

    /// <summary>
    /// Container for this car's sound objects; it stays null when a Garage-tagged object exists,
    /// and then every sound source stays null.
    /// </summary>
    private GameObject sound3ds;

    [NonSerialized]
    public int iCurve;

    private float _slipRatio;

    public float slipRatio
    {
        get
        {
            return _slipRatio;
        }
        set
        {
            _slipRatio = value;
        }
    }

    private const float offsetShadowY_NAN = -999f;

    private const float offsetShadowY_Stage = 0.05f;

    private const float offsetShadowY_Garage = 0.01f;

    /// <summary>
    /// Shared by all cars; -999 means it is still undecided, and the first Start of a car not named
    /// mirrorCar decides it from whether a Stage-tagged object exists.
    /// </summary>
    private static float offsetShadowY = -999f;
    /// <summary>
    /// While set, Update zeroes speed at the end of every frame; each Start clears it.
    /// </summary>
    public static bool paused;

    public static void switchOffsetShadowY(bool onStage)
    {
        // 0.05 on a stage, 0.01 in the garage.
        CarScript.offsetShadowY = ((!onStage) ? offsetShadowY_Garage : offsetShadowY_Stage);
    }

    public bool isNijiiro()
    {
        // True for ids 80100 through 80199 inclusive.
        return CARID_NIJIIRO <= this.id && this.id <= 80199;
    }

    private void Awake()
    {
        this.engine = new CarEngine(this);
        foreach (Transform transform in base.GetComponentsInChildren<Transform>())
        {
            GameObject gameObject = transform.gameObject;
            // Every transform returned, including the car's own, is checked, so the widest box
            // collider wins at any depth.
            this.checkColliderObj(gameObject);
            switch (gameObject.tag)
            {
                case "CarLocator_NoseOffset":
                    {
                        // Distance ahead of the car origin that CalcNoseOffset projects along the
                        // path.
                        noseOffset = gameObject.transform.localPosition.z;
                        break;
                    }
                case "CarLocator_DriftPivot":
                    {
                        this.driftPivot = gameObject;
                        break;
                    }
                case "CarParts_SusFrontL":
                    {
                        wheelRadius = 0.3f;
                        break;
                    }
            }
        }
        // Without an authored pivot, one is created at the car's world position and rotation,
        // parented to the car and put on its layer.
        if (this.driftPivot == null)
        {
            this.driftPivot = new GameObject("DriftPivot");
            this.driftPivot.tag = "CarLocator_DriftPivot";
            this.driftPivot.transform.localPosition = new Vector3(0f, 0f, 0.5f);
            this.driftPivot.transform.position = base.gameObject.transform.position;
            this.driftPivot.transform.rotation = base.gameObject.transform.rotation;
            this.driftPivot.transform.parent = base.gameObject.transform;
            this.driftPivot.transform.localScale = Vector3.one;
            this.driftPivot.layer = base.gameObject.layer;
        }
        // The chassis, neon and shadow offsets move under the pivot, so they follow the pivot's
        // transform rather than the car's directly.
        if (this.driftPivot != null)
        {
            foreach (Transform transform in base.GetComponentsInChildren<Transform>())
            {
                GameObject gameObject = transform.gameObject;
                switch (gameObject.name)
                {
                    case "OffsetChassis":
                    case "OffsetNeon":
                    case "OffsetShadow":
                        {
                            gameObject.transform.parent = this.driftPivot.transform;
                            break;
                        }
                }
            }
        }
    }

    private void Start()
    {
        // Any car not tagged Enemy counts as the player; this picks the 1P engine and skid sounds
        // and enables the drift sound cues.
        this.isPlayer = (base.tag != "Enemy");
        // The mirror car neither decides nor applies the shared shadow height.
        if (base.name != "mirrorCar")
        {
            if (CarScript.offsetShadowY == offsetShadowY_NAN)
            {
                GameObject gameObject = UtilValsarel.FindTopGameObjectWithTag("Stage");
                CarScript.switchOffsetShadowY(gameObject != null);
            }
            Transform transform = UtilValsarel.FindPartTransformByName(base.gameObject, "OffsetShadow", false, false, false);
            if (transform != null)
            {
                Vector3 localPosition = transform.localPosition;
                localPosition.y = CarScript.offsetShadowY;
                transform.localPosition = localPosition;
            }
        }
        paused = false;
        this.carEffectScript = base.gameObject.GetComponent<CarEffect>();
        // A probability of 100 or more turns on the ultimate aura from the start.
        if (this.driftUltimateProbability >= 100)
        {
            this.carEffectScript.EnableUltimateAura(true);
        }
        // Sound objects are only created when no Garage-tagged object exists.
        GameObject[] array = GameObject.FindGameObjectsWithTag("Garage");
        if (array == null || array.Length == 0)
        {
            this.sound3ds = new GameObject();
            this.sound3ds.name = "sound3ds";
            this.sound3ds.transform.parent = base.gameObject.transform;
            UtilValsarel.resetTransform(this.sound3ds);
            this.audioDataSets = new CarScript.AudioDataSet[]
            {
                this.engineSound,
                this.skidSound,
                this.nitroStartSound,
                this.nitroSound,
                this.rocketStartSound
            };
            SoundManager.SoundID[] ids = new SoundManager.SoundID[]
            {
                (!this.isPlayer) ? SoundManager.SoundID.SE_ENGINE_2P : SoundManager.SoundID.SE_ENGINE_1P,
                (!this.isPlayer) ? SoundManager.SoundID.SE_DRIFT_SKID_2P : SoundManager.SoundID.SE_DRIFT_SKID_1P,
                SoundManager.SoundID.SE_NITRO_ON_3D,
                SoundManager.SoundID.SE_NITRO_LOOP,
                SoundManager.SoundID.SE_ROCKET_START
            };
            // If SoundManager returns null for an id, that slot's source stays null, and the null
            // checks elsewhere skip it.
            for (int i = 0; i < ids.Length; i++)
            {
                SoundManager.SoundID id = ids[i];
                GameObject soundObject = SoundManager.InstantiateObj(id);
                if (soundObject != null)
                {
                    soundObject.transform.parent = this.sound3ds.transform;
                    UtilValsarel.resetTransform(soundObject);
                    this.audioDataSets[i].source = soundObject.GetComponent<CriAtomSource>();
                }
            }
            if (this.engineSound.source != null)
            {
                // The base pitch is kept so that Update can scale it with engine rpm.
                this.orgEnginePitch = this.engineSound.source.pitch;
            }
        }
        // Both positions start equal, so the first getFrameSpeed is zero.
        this.prevPosi = (this.nowPosi = base.transform.position);
        this.carInfo = base.gameObject.GetComponent<RaceCarInformation>();
    }

    private AudioClip GetAudioClip(string prefabName)
    {
        GameObject gameObject = Resources.Load(prefabName) as GameObject;
        if (gameObject == null)
        {
            return null;
        }
        AudioSource audioSource = gameObject.GetComponent<AudioSource>();
        if (audioSource == null)
        {
            return null;
        }
        return audioSource.clip;
    }

    /// <summary>
    /// Keeps the BoxCollider with the largest x*z lossy scale, and on equal area keeps the first
    /// one found; for example, a 2x4 collider (8) replaces a 2x3 one (6).
    /// </summary>
    private void checkColliderObj(GameObject obj)
    {
        if (obj.GetComponent<Collider>() == null)
        {
            return;
        }
        if (!(obj.GetComponent<Collider>() is BoxCollider))
        {
            return;
        }
        Vector3 lossyScale = obj.transform.lossyScale;
        if (this.colliderObj == null)
        {
            this.colliderObj = obj;
            this.colliderScale = lossyScale;
        }
        else
        {
            float colliderArea = this.colliderScale.x * this.colliderScale.z;
            float area = lossyScale.x * lossyScale.z;
            if (area > colliderArea)
            {
                this.colliderObj = obj;
                this.colliderScale = lossyScale;
            }
        }
    }

    public int id;

    private void Update()
    {
        // The whole step is skipped while time is frozen, so timers, sounds and recorded positions
        // are not updated either.
        if (Time.deltaTime == 0f)
        {
            return;
        }
        float airDensity = 1.225f;
        float frontalArea = 2.25f;
        // Quadratic drag with a fixed air density and frontal area. At 30 m/s with coefficient 0.8
        // this gives 0.5 * 1.225 * 900 * 2.25 * 0.8 ≈ 992 N. For 1800 kg, that removes about 0.55
        // m/s each second.
        float dragForce = 0.5f * airDensity * (this.speed * this.speed) * frontalArea * this.dragCoefficient;
        this.speed -= dragForce / this.mass * Time.deltaTime;
        // Clamped so that drag never pushes speed below zero.
        this.speed = Mathf.Max(0f, this.speed);
        // Road speed over wheel radius (10 m/s at 0.3 m gives about 33 rad/s), plus an extra spin
        // term from engine speed scaled by slipRatio, so the engine sees wheelspin when slip is
        // nonzero.
        float wheelOmega = this.speed / this.wheelRadius + Mathf.Abs(this.engine.EngineOmega / this.engine.totalGearRatio * this.slipRatio);
        CarEngine.ShiftControlInput shiftControlInput = new CarEngine.ShiftControlInput();
        shiftControlInput.mtShiftState = this.shiftRequest;
        shiftControlInput.deltaTime = Time.deltaTime;
        shiftControlInput.shiftChangeTime = 1f;
        shiftControlInput.wheelOmega = wheelOmega;
        this.engine.ShiftControl(shiftControlInput);
        // The request is cleared after it has been handed over, so one RequestShift call is passed
        // to the engine once.
        this.shiftRequest = CarEngine.ShiftState.NONE;
        CarEngine.UpdateInput updateInput = new CarEngine.UpdateInput();
        updateInput.accel = this.accel;
        updateInput.deltaTime = Time.deltaTime;
        updateInput.gravity = 9.8f;
        updateInput.wheelWidth = 0.38f;
        updateInput.isWheelGround = true;
        updateInput.wheelOmega = wheelOmega;
        updateInput.speedMs = this.speed;
        this.engine.Update(updateInput);
        // Slip removes a share of the wheel force: slipRatio 0.2 keeps 80%.
        float driveForce = this.engine.WheelOutForce * (1f - this.slipRatio);
        float brakeForce = this.brake * Mathf.Pow(this.speed, 2f) * CarScript.brakeCoeff;
        float slopeForce = 0f;
        // Slope force needs the debug switch, the path's slope flag and speed above the threshold;
        // otherwise it stays zero.
        if (GARRIREXRacing.instance.debugParameters.enableSlopeForce)
        {
            if (this.carInfo.path.pathSource.enableSlope)
            {
                if (this.speed > this.slopeForceThresholdSpeed)
                {
                    Vector3 gravityForce = Vector3.down * this.gravityForSlopeForce * this.mass;
                    // Gravity projected onto the car's forward axis: with the nose pointing
                    // downhill the result is positive, and uphill it is negative.
                    slopeForce = Vector3.Dot(gravityForce, base.gameObject.transform.forward);
                }
            }
        }
        float totalForce = driveForce - brakeForce + slopeForce;
        this.speed += totalForce / this.mass * Time.deltaTime;
        // Top speed for the current gear: rpm over the gear and final ratios gives wheel rpm,
        // times the wheel circumference gives metres per minute, and dividing by 60 gives m/s. For
        // example, 6000 rpm with ratios 1.0 and 4.0 and radius 0.3 gives 1500 * 1.885 / 60 ≈ 47
        // m/s.
        float maxSpeed = this.engine.EngineRpm / (this.engine.performance.gearRatios[this.engine.ShiftPos] * this.engine.performance.finalGearRatio) * (2f * this.wheelRadius * Mathf.PI) / 60f;
        maxSpeed += ((!this.isInUseNitro) ? 0f : this.nitroOverSpeed);
        this.speed = Mathf.Clamp(this.speed, 0f, maxSpeed);
        // The boost updates run after the clamp, so this frame's boost gain can exceed maxSpeed
        // until the next frame clamps it.
        this.UpdateNitro();
        this.UpdateMiniNitro();
        this.UpdateRocketStart();
        if (this.engineSound.source != null)
        {
            if (this.enableEngineSound)
            {
                if (this.engineSound.source.status != CriAtomSource.Status.Playing)
                {
                    this.engineSound.source.Play();
                }
            }
            else if (this.engineSound.source.status == CriAtomSource.Status.Playing)
            {
                this.engineSound.source.Stop();
            }
            // The pitch ratio grows linearly with rpm from an offset of 0.2 and is converted to
            // cents as 1200 * log2. With orgEnginePitch 1 at 3500 rpm, the ratio is 1.2, about 316
            // cents.
            float pitchRatio = 0.2f + this.orgEnginePitch * (this.engine.EngineRpm / 3500f);
            float pitchCents = 1200f * Mathf.Log(pitchRatio) / Mathf.Log(2f);
            this.engineSound.source.pitch = pitchCents;
        }
        if (this.isInUseNitro)
        {
            CarSuspension suspension = base.gameObject.GetComponent<CarSuspension>();
            if (suspension != null)
            {
                // Shake is requested on every nitro frame, because CarSuspension clears the flag
                // after each use.
                suspension.SendMessage("EnableBodyShake");
            }
        }
        DataLogger dataLogger = base.gameObject.GetComponent<DataLogger>();
        if (dataLogger != null)
        {
            dataLogger.current.accel = driveForce;
            dataLogger.current.brake = brakeForce;
            dataLogger.current.rpm = this.engine.EngineRpm;
        }
        // The positions are recorded after everything else, so getRealSpeed reflects the movement
        // between two successive Updates.
        this.prevPosi = this.nowPosi;
        this.nowPosi = base.transform.position;
        this.nowDeltaTime = Time.deltaTime;
        if (paused)
        {
            // Pause overrides every speed change made above in this frame.
            this.speed = 0f;
        }
    }

    public float getRealSpeed()
    {
        // Distance moved over the last recorded frame time, or 0 when no frame time is recorded.
        return (this.nowDeltaTime != 0f) ? (this.getFrameSpeed() / this.nowDeltaTime) : 0f;
    }

    public float getFrameSpeed()
    {
        return Vector3.Distance(this.prevPosi, this.nowPosi);
    }

    public void RequestShift(CarEngine.ShiftState shift)
    {
        this.shiftRequest = shift;
    }

    public void RequestNeutral()
    {
        this.shiftRequest = CarEngine.ShiftState.NEUTRAL;
    }

    public float CalcNoseOffset(float rate, float outRate, float driftAngle)
    {
        // The offset shrinks with the cosine of the drift angle, so 60 degrees halves 2.1 to 1.05,
        // before the path iterates by it. Without path information the input rate is returned
        // unchanged.
        RaceCarInformation raceCarInformation = base.gameObject.GetComponent<RaceCarInformation>();
        if (raceCarInformation && raceCarInformation.path)
        {
            float driftNoseOffset = Mathf.Cos(Mathf.Deg2Rad * driftAngle) * this.noseOffset;
            return raceCarInformation.path.IteratePathPosisionRatio(rate, outRate, driftNoseOffset);
        }
        return rate;
    }

    public void RequestNitro()
    {
        // Ignored while nitro is active or no charges remain; otherwise one charge is used, the
        // nitroTime timer starts and the nose position is added to the use history.
        if (!this.isInUseNitro && this.nitroRemainingCount > 0)
        {
            this.nitroRemainingCount--;
            this.nitroRemainingTime = this.nitroTime;
            this.isInUseNitro = true;
            this.carEffectScript.EffectNitro();
            if (this.nitroStartSound.source != null)
            {
                this.nitroStartSound.source.Play();
            }
            if (this.carInfo)
            {
                this.carInfo.nitroUseHistory.Add(this.carInfo.nowNosePosRate);
            }
        }
    }

    public void ChargeNitro(int NitroNum)
    {
        // Replaces the remaining count rather than adding to it.
        this.nitroRemainingCount = NitroNum;
    }

    public void RequestMiniNitro(bool exellent, float driftRating)
    {
        this._requestMiniNitro(false, exellent, driftRating);
    }

    public void RequestUltimateNitro()
    {
        this._requestMiniNitro(true, false, 1f);
    }

    private void _requestMiniNitro(bool ultimate, bool exellent, float driftRating)
    {
        // Only non-Enemy cars play the cue sounds. A new request restarts the timer and replaces
        // the rating, even while a mini nitro is running.
        if (base.tag != "Enemy")
        {
            if (ultimate)
            {
                SoundManager.Play(SoundManager.SoundID.SE_DRIFT_ULTIMATE);
            }
            else
            {
                SoundManager.Play((!exellent) ? SoundManager.SoundID.SE_DRIFT_GOOD : SoundManager.SoundID.SE_DRIFT_EXCELENT);
            }
        }
        this.miniNitroDriftRating = driftRating;
        this.miniNitroRemainingTime = this.driftMiniNitroTime;
        // The ultimate boost multiplies rather than adds: with the defaults it gives 5 * 10 = 50
        // per second, against 5 for a normal mini nitro.
        this.driftAddSpeed = ((!ultimate) ? this.driftMiniNitroAddSpeed : (this.driftMiniNitroAddSpeed * this.driftUltimateAddSpeed));
        if (this.driftMiniNitroTime > 0f)
        {
            this.carEffectScript.EffectMiniNitro();
        }
        this.isInUseMiniNitro = true;
        DefaultCurveCameraScript.miniNitroTrigger = true;
    }

    public void RequestRocketStart(bool isSuccess)
    {
        // Ignored while a successful rocket start is active. Both outcomes arm the timer; a
        // failure only lowers the ratio and leaves the flag false, so a later request can rearm
        // it.
        if (!this.isInUseRocketStartNitro)
        {
            this._rocketStartNitroRemainingTime = this.rocketStartNitroTime;
            if (isSuccess)
            {
                if (!this.isNijiiro())
                {
                    this.carEffectScript.EnableAfterFire(this.rocketStartNitroTime);
                }
                if (this.carInfo != null && this.rocketStartSound.source != null)
                {
                    this.rocketStartSound.source.Play();
                    this.carInfo.rocketStartResult = true;
                }
                this.isInUseRocketStartNitro = true;
                this.rocketStartNitroRatio = 1f;
            }
            else
            {
                this.rocketStartNitroRatio = this.rocketStartFailedNitroRate;
            }
        }
    }

    private void UpdateNitro()
    {
        if (this.isInUseNitro)
        {
            // Nitro ends on the first frame its timer is at or below zero, and acceleration below
            // is still applied on that frame.
            if (this.nitroRemainingTime <= 0f)
            {
                if (this.nitroStartSound.source != null)
                {
                    this.nitroStartSound.source.Stop();
                }
                if (this.nitroSound.source != null)
                {
                    this.nitroSound.source.Stop();
                }
                this.isInUseNitro = false;
            }
            else
            {
                this.nitroRemainingTime -= Time.deltaTime;
                if (this.nitroSound.source != null)
                {
                    // The loop sound starts only once the start sound has stopped or has played
                    // past one second, so the two don't begin together.
                    if (this.nitroSound.source.status != CriAtomSource.Status.Playing)
                    {
                        if (this.nitroStartSound.source != null)
                        {
                            if (this.nitroStartSound.source.status != CriAtomSource.Status.Playing)
                            {
                                this.nitroSound.source.Play();
                            }
                            else if (this.nitroStartSound.source.time > 1f)
                            {
                                this.nitroSound.source.Play();
                            }
                        }
                        else
                        {
                            this.nitroSound.source.Play();
                        }
                    }
                }
            }
            // Acceleration scales with displayed km/h (m/s * 3.6 * SPEEDMAG), capped at 100. At 50
            // km/h the coefficient is 0.5, so nitro adds half of nitroAccelerationMs per second.
            this.speedNitroCoeff = Mathf.Min(this.speed * 3.6f * RaceCarInformation.SPEEDMAG, 100f) / 100f;
            this.speed += this.nitroAccelerationMs * this.speedNitroCoeff * Time.deltaTime;
        }
    }

    private void UpdateMiniNitro()
    {
        // The gain per second is driftAddSpeed times the rating: 5 * 0.8 = 4 m/s over 0.5 s adds
        // about 2 m/s in total. The flag clears on the first frame after the timer runs out.
        if (this.miniNitroRemainingTime > 0f)
        {
            this.miniNitroRemainingTime -= Time.deltaTime;
            this.speed += this.driftAddSpeed * Time.deltaTime * this.miniNitroDriftRating;
        }
        else
        {
            this.isInUseMiniNitro = false;
        }
    }

    private void UpdateRocketStart()
    {
        // With the defaults, a successful start adds 5 * 1 per second for 0.5 s, about 2.5 m/s in
        // total; a failed start scales this by rocketStartFailedNitroRate.
        if (this._rocketStartNitroRemainingTime > 0f)
        {
            this._rocketStartNitroRemainingTime -= Time.deltaTime;
            this.speed += this.rocketStartAddSpeed * this.rocketStartNitroRatio * Time.deltaTime;
        }
        else
        {
            this.isInUseRocketStartNitro = false;
        }
    }

    public void StopEngineSound()
    {
        // The next Update stops the engine sound if it is playing, and keeps it from restarting.
        this.enableEngineSound = false;
    }

    private void MPRINT(string s)
    {
    }

    private void MWARN(string s)
    {
    }

    /// <summary>
    /// The source is excluded from serialization and is only assigned at runtime in Start.
    /// </summary>
    [Serializable]
    public class AudioDataSet
    {
        [NonSerialized]
        public CriAtomSource source;
    }
}
