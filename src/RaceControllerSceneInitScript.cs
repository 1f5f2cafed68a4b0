/*
 * Runs the loading sequence before a race as a chain of per-frame states held in updateFunction.
 * Update calls the current state every frame. Each state either finishes at once and names the
 * next state, or starts an async request, parks on an idle state and lets the request callback
 * pick the next state or StateError. Along the way it checks the asset bundle path and version,
 * starts BGM, loads text, builds the stage, and spawns and configures both cars. It then downloads
 * avatar and emblem images, fills the UI profiles, tells the server the race is starting and hands
 * over to RaceControllerReadyScript. loadingStep drives the main progress bar, Update shows asset
 * bundle download progress on a sub bar, and any request error ends in a dialog offering a Race
 * scene reload or a return to Boot.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class RaceControllerSceneInitScript : RaceControllerComponent
{
    /// <summary>
    /// The state that runs this frame; Update invokes it while it is non-null. A state that starts
    /// an async request first sets it to null or an idle state, so later frames do not send the
    /// request again while the callback is pending.
    /// </summary>
    private UpdateFunction updateFunction;
    public StageRenderSetting stageRenderSetting;

    delegate void UpdateFunction();
    /// <summary>
    /// Number of increments that fill the main bar; the setter clamps to it, so any increment past
    /// 11 leaves the bar full.
    /// </summary>
    int MAX_LOADING_STEP = 11;
    /// <summary>
    /// Assigning the step recomputes loadingRatio as step / MAX_LOADING_STEP; step 5 gives 5/11 ≈
    /// 0.4545. Because ++ on this property goes through the setter, every increment refreshes the
    /// bar and overwrites any sub-progress bonus that Update added to loadingRatio.
    /// </summary>
    int loadingStep
    {
        set
        {
            _loadingStep = value;
            _loadingStep = System.Math.Min(_loadingStep, MAX_LOADING_STEP);
            // With no RaceUI the step is still stored, but loadingRatio keeps its previous value.
            if (RaceControllerComponent.db.RaceUI != null)
            {
                    this.loadingRatio = (1f / MAX_LOADING_STEP) * _loadingStep;
                    RaceControllerComponent.db.RaceUI.setLoadingProgressBar(this.loadingRatio);
            }
        }
        get
        {
            return this._loadingStep;
        }
    }
    /// <summary>
    /// Downloaded profile images. Each stays null when its download fails or is skipped, and
    /// StateSetupUIProfile passes them on as they are.
    /// </summary>
    private Texture2D					playerAvatarIcon;
    private Texture2D					enemyAvatarIcon;
	/// <summary>
	/// Struct fields, so the emblem states assign Main and BG in place on the stored value;
	/// CreateRaceUITeamInfo receives a copy.
	/// </summary>
	private TeamEmblemTexture			playerEmblem;
	private TeamEmblemTexture			enemyEmblem;
    public GameObject CubemapCamerasPrefab;

    private float loadingTime = 0f;
    /// <summary>
    /// Main bar fill from 0 to 1, written both by the loadingStep setter and by Update's completion
    /// bonus.
    /// </summary>
    private float loadingRatio = 0f;
    private int _loadingStep = 0;
    /// <summary>
    /// True while a partial asset bundle download is on screen; it ensures the completion bonus in
    /// Update is added only once per displayed download.
    /// </summary>
    private bool isSubProgressDisplay = false;
    /// <summary>
    /// Error code shown by the dialog; every failing callback sets it just before switching to
    /// StateError.
    /// </summary>
    private AsyncRequestError lastError = AsyncRequestError.None;
    /// <summary>
    /// Set when the enemy ghost string fails to import; StateRaceStart sends it to the server with
    /// the start request.
    /// </summary>
    private bool isGhostDataBroken = false;
    /// <summary>
    /// First StageScript found among the loaded stage objects; its GameObject is the root searched
    /// for race cameras.
    /// </summary>
    protected StageScript instanceStageScript = null;

    public override void OnEnable()
    {
        // Switches to the loading screen and clears both bounding volume slots, which the player
        // and enemy car states refill as index 0 and 1. The sequence then starts at
        // StatePathCheck.
        RaceControllerComponent.db.RaceUI.ScreenFadeOut(RaceUIScript.FadeLevel.BackStartGoal, 0f);
        RaceControllerComponent.db.RaceUI.displayLoadingPanel(true);
        RaceControllerComponent.carvols[0] = RaceControllerComponent.carvols[1] = null;
        this.updateFunction = this.StatePathCheck;
    }

    public override void OnDisable()
    {
        // Hides the loading panel that OnEnable showed.
        RaceControllerComponent.db.RaceUI.displayLoadingPanel(false);
    }

    /// <summary>
    /// Puts obj on the named path at normalized position rate, with lateral offset 0, and turns it
    /// to face along the path slope at that point. An unknown path name leaves the transform
    /// untouched.
    /// </summary>
    void SetInitPathTransform(GameObject obj, string pathName, float rate)
    {
        var path = PathScript.GetPath(pathName);
        if (path == null)
        {
            return;
        }
        obj.transform.position = path.GetPoint(rate, 0);
        var direction = path.GetSlope(rate).normalized;
        var rot = Quaternion.LookRotation(direction);
        obj.transform.rotation = rot;
    }

    /// <summary>
    /// Prepares a freshly built car for racing. It adjusts chassis scales, adds lighting and a
    /// CarMoveRaceScript bound to pathName, gives RaceCarInformation the path, and places the car
    /// at its start. It then copies race parameters into CarScript, turning level values into 0..1
    /// coefficients. A null object returns at once; a car without CarScript returns after the
    /// chassis step, so it gets no movement script, a case StateLoadEnemyCar checks for.
    /// </summary>
    void SetupCar(GameObject obj, string pathName, RaceParameter raceParam, int driftUltimateProbability, int ai_level, int nitro_odds, int nitroNum)
    {
        if (obj == null)
        {
            return;
        }
        SetupAntiPakatsuki(obj);
        var script = obj.GetComponent<CarScript>();
        if (script == null)
        {
            return;
        }
        PathScript path = PathScript.GetPath(pathName);
        script.aiLevel = ai_level;
        script.aiNitroOdds = nitro_odds;
        CarLighting light = obj.AddComponent<CarLighting>();
        light.CreateCarLight();
        // The spot light starts enabled only when three things hold: the headlight preference is
        // on, an active stage preset enables car lights, and the car has a drift pivot to attach
        // to. In every other case it is created disabled.
        bool enableSpotLight = false;
        if (OutGamePlayerPrefs.headLight)
        {
            if (this.stageRenderSetting != null && this.stageRenderSetting.currentPresetParameter != null)
            {
                if (script.driftPivot != null)
                {
                    if (this.stageRenderSetting.currentPresetParameter.enableCarLight)
                    {
                        enableSpotLight = true;
                    }
                }
            }
        }
        light.CreateSpotLight(script.driftPivot, enableSpotLight);

        // Added to both cars; StateLoadEnemyCar later looks it up to choose AI or ghost control.
        CarMoveRaceScript move = obj.AddComponent<CarMoveRaceScript>();
        move.pathName = pathName;

        script.enableEngineSound = true;
        RaceCarInformation info = obj.GetComponent<RaceCarInformation>();
        if (info != null)
        {
            info.path = path;
            info.ultimateProbability = driftUltimateProbability;
            info.JustPosIndicator_Init();
        }

        // The start rate is the car's stored rate moved back by its nose offset, converted to a
        // fraction of the path, then clamped to 0..1. For example, rate 0.1, nose offset 2 and
        // spline length 400 give 0.1 − 2/400 = 0.095. The length check prevents a division by
        // zero, and a car without info starts at rate 0.
        float startPosRate = 0;
        if (info != null)
        {
            startPosRate = info.startPosRate;

            if (path != null)
            {
                if (path.centerSpline.Length != 0)
                {
                    startPosRate -= script.noseOffset / path.centerSpline.Length;
                }
            }
            startPosRate = Mathf.Clamp(startPosRate, 0.0f, 1.0f);
            info.InitInformation(startPosRate,
                script.CalcNoseOffset(startPosRate, 0f, 0f));
        }

        // Runs even when info or the path is missing; with an unknown path name
        // SetInitPathTransform returns without moving the car.
        SetInitPathTransform(obj, pathName, startPosRate);

        script.rocketStartNitroTime = raceParam.rocketStartNitroTime;
        // Each coefficient is level / max clamped to 0..1, and a max of 0 means full strength.
        // With dashLevel 3 and dashLevelMax 10 the coefficient is 0.3, so the rocket start boost
        // lies 30% of the way from the minimum to the maximum speed.
        if (raceParam.dashLevelMax != 0)
        {
            script.dashLevelCoeff = Mathf.Clamp01((float)(script.dashLevel) / (float)(raceParam.dashLevelMax));
        } else {
            script.dashLevelCoeff = 1.0f;
        }
        if (raceParam.dashLevelMax != 0)
        {
            script.rocketStartAddSpeed = Mathf.Lerp(raceParam.rocketStartNitroSpeedMin, raceParam.rocketStartNitroSpeedMax, script.dashLevelCoeff);
        } else {
            script.rocketStartAddSpeed = raceParam.rocketStartNitroSpeedMax;
        }
        script.rocketStartFailedNitroRate = raceParam.rocketStartFailedNitroRate;

        script.driftMiniNitroTime = raceParam.driftMiniNitroTime;
        script.driftMiniNitroAddSpeed = raceParam.driftMiniNitroAddSpeed;
        script.driftUltimateAddSpeed = raceParam.driftUltimateAddSpeed;
        script.driftUltimateProbability = driftUltimateProbability;
        script.driftRatingAtJust = raceParam.driftRatingAtJust;
        script.driftRatingAtExcellent = raceParam.driftRatingAtExcellent;
        script.driftRatingAtGood = raceParam.driftRatingAtGood;

        if (raceParam.corneringLevelMax != 0)
        {
            script.corneringAbility = Mathf.Clamp01((float)(script.corneringLevel) / (float)(raceParam.corneringLevelMax));
        } else {
            script.corneringAbility = 1.0f;
        }

        script.sideOffsetSpeedCoeff = raceParam.sideOffsetSpeedCoeff;

        script.nitroTime = raceParam.nitroTime;
        if (raceParam.nitroLevelMax != 0)
        {
            script.nitroLevelCoeff = Mathf.Clamp01((float)(script.nitroLevel) / (float)(raceParam.nitroLevelMax));
        } else {
            script.nitroLevelCoeff = 1.0f;
        }
        // Nitro acceleration scales linearly with the coefficient, so nitro level 0 against a
        // nonzero max gives no added acceleration.
        script.nitroAccelerationMs = raceParam.nitroAccelerationMs * script.nitroLevelCoeff;
        script.nitroOverSpeed = raceParam.nitroOverSpeed;
        // The charge count comes from the caller's useNitroNum, not from raceParam.
        script.nitroRemainingCount = nitroNum;

        script.startWheelSpinRate = raceParam.startWheelSpinRate;
        script.courseOutBrake = raceParam.courseOutBrake;
        script.driftBrake = raceParam.driftBrake;
        CarFactoryService.setRenderQueues(obj, null);
    }

    /// <summary>
    /// Lengthens some parts of the car along the Chassis part's local z axis. It touches only
    /// active transforms under that part that sit near its origin and whose names match one of
    /// three CarFactoryService patterns. Number plates and the second pattern grow by 0.02% and the
    /// third pattern by 0.5%. A car without a Chassis part is left unchanged.
    /// </summary>
    void SetupAntiPakatsuki(GameObject carObject)
    {
        var parts = UtilValsarel.FindPartByName(carObject, "Chassis");
        if (parts == null)
        {
            return;
        }
        var partsTransforms = parts.GetComponentsInChildren<Transform>(false);
        foreach (var transform in partsTransforms)
        {
            // 高さ0.5未満のもののみが対象
            float partHeight = parts.transform.InverseTransformPoint(transform.position).z;
            // Height is the z of the transform's position in the part's local space, taken as a
            // magnitude, so anything from −0.5 to 0.5 inclusive qualifies. The part's own
            // transform sits at height 0 and is scanned too.
            if (Mathf.Abs(partHeight) > 0.5f)
            {
                continue;
            }

            // −1 marks a name that matched no pattern; only a positive coefficient is applied.
            float coeff = -1;
            if (CarFactoryService.NumberPlateRegex.IsMatch(transform.name))
            {
                // ナンバープレート
                coeff = 1.0002f;
            }
            else if (CarFactoryService.AlphaitaRegex.IsMatch(transform.name))
            {
                coeff = 1.0002f;
            }
            else if (CarFactoryService.AdditaRegex.IsMatch(transform.name))
            {
                coeff = 1.005f;
            }

            // 補正する
            if (coeff > 0)
            {
                // The current local z scale is multiplied, so the stretch compounds with any scale
                // the part already has.
                var extendScale = transform.localScale;
                extendScale.z *= coeff;
                transform.localScale = extendScale;
            }
        }
    }

    /// <summary>
    /// Runs the current state, then mirrors the asset bundle loader's progress. A value of 0 or
    /// less hides the sub bar, a value between 0 and 1 shows it, and reaching 1 adds a quarter of
    /// one main step once if the sub bar was showing. With 11 steps that bonus is (1/11)/4 ≈
    /// 0.0227, and the next loadingStep change recomputes the ratio without it.
    /// </summary>
    public override void Update()
    {
        this.loadingTime += Time.deltaTime;
        if (this.updateFunction != null)
        {
            this.updateFunction();
        }
        // Without a loader, isSubProgressDisplay keeps its last value, and the visibility call at
        // the end still applies it.
        if (GARRIREXRacing.service.assetBundleLoad != null)
        {
            float current = GARRIREXRacing.service.assetBundleLoad.GetProgressCurrent();
            if (current <= 0f)
            {
                this.isSubProgressDisplay = false;
            }
            else
            {
                if (current >= 1f)
                {
                    // 完了したならメインゲージに少し足してサブ表示を終了
                    if (this.isSubProgressDisplay  == true)
                    {
                        this.loadingRatio += (1f / MAX_LOADING_STEP) / 4f;
                        RaceControllerComponent.db.RaceUI.setLoadingProgressBar(this.loadingRatio);
                    }
                    this.isSubProgressDisplay = false;
                }
                else
                {
                    this.isSubProgressDisplay = true;
                    RaceControllerComponent.db.RaceUI.setLoadingSubProgressBar(GARRIREXRacing.service.assetBundleLoad.GetProgressCurrent());
                }
            }
        }
        RaceControllerComponent.db.RaceUI.displayLoadingSubProgressBar(this.isSubProgressDisplay);
    }

    /// <summary>
    /// A stretch of path as normalized rates; −1 means unset.
    /// </summary>
    public class Control2RoadLinePair
    {
        public float startRate = -1;
        public float endRate = -1;
    }
    /// <summary>
    /// Walks the path's event points in list order and emits one pair each time an end event
    /// follows a recorded start. End events before any start are ignored through the −1 sentinel,
    /// and a null path gives an empty array. The start is first moved toward the end by
    /// startOffsetRatio, then the remaining length is scaled by lengthRatio. For example, start
    /// 0.2, end 0.6, offset 0.25 and length 0.5 give start 0.3 and end 0.3 + 0.3 × 0.5 = 0.45.
    /// </summary>
    public static Control2RoadLinePair[] GetControl2RoadLines(PathScript path,
                                                            PathDataScript.EventID startEvent, PathDataScript.EventID endEvent,
                                                            float startOffsetRatio, float lengthRatio)
    {
        List<Control2RoadLinePair> rv = new List<Control2RoadLinePair>();
        if (path != null)
        {
            float Rate = -1;
            foreach (PathDataScript.EventsPoint eventsPoint in path.pathSource.eventsPointList)
            {
                // コントロール開始区間
                PathDataScript.Event ev = eventsPoint.FindEvent(startEvent);
                if (ev != null)
                {
                    // Only the most recent start is kept, so a second start before an end replaces
                    // the first.
                    Rate = eventsPoint.rate;
                }
                // コントロール終了区間
                ev = eventsPoint.FindEvent(endEvent);
                // The start lookup runs first on each point, so a point that holds both events
                // yields a zero-length pair.
                if (ev != null)
                {
                    if (Rate >= 0f)
                    {
                        Control2RoadLinePair one = new Control2RoadLinePair();
                        float rateEnd = eventsPoint.rate;
                        // Rate is overwritten with the shifted start and is not reset after a
                        // pair, so a later end event with no new start measures from this shifted
                        // value.
                        Rate = Rate + ((rateEnd - Rate) * startOffsetRatio);
                        float len = (rateEnd - Rate) * lengthRatio;
                        rateEnd = Rate + len;
                        one.startRate = Rate;
                        one.endRate = rateEnd;
                        rv.Add(one);
                    }
                }
            }
        }
        return rv.ToArray();
    }

    /// <summary>
    /// Turns each pair on the player path into a 0.5-wide LineRenderer with the debug road line
    /// material, left inactive and stored in driftGuideLineList. It does nothing when that material
    /// or the path is missing.
    /// </summary>
    protected void CreateControl2RoadLine(PathDataScript.EventID startEvent, PathDataScript.EventID endEvent, Color color, float startOffsetRatio, float lengthRatio)
    {
        if (RaceControllerComponent.db.debugRoadLineMaterial == null)
        {
            return;
        }
        PathScript path = PathScript.GetPath(RaceControllerComponent.db.playerPathName);
        if (path != null)
        {
            Control2RoadLinePair[] all = GetControl2RoadLines(path, startEvent, endEvent, startOffsetRatio, lengthRatio);
            foreach (Control2RoadLinePair one in all)
            {

                LineRenderer lr = null;
                lr = new GameObject("ControlLine" + startEvent + "to" + endEvent).AddComponent<LineRenderer>();
                lr.SetWidth(0.5f, 0.5f);
                lr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                lr.receiveShadows = false;
                lr.material = RaceControllerComponent.db.debugRoadLineMaterial;
                lr.SetColors(color, color);
                // Local space on a parentless new object at the origin, so spline points land at
                // their world positions.
                lr.useWorldSpace = false;

                float rateStart = one.startRate;
                float rateEnd = one.endRate;
                // Vertices are spaced in 3 m steps of rate. With spline length 1000 and rates 0.3
                // to 0.45, the line is 150 m, SplitLen is 0.003, ControlLen is 50 and segment is
                // 52. That gives points at 0.3, 0.303, … 0.45, plus a final vertex set exactly at
                // rateEnd to cover the remainder that the integer division drops.
                float rateWidth = one.endRate - one.startRate;
                float lineLen = path.centerSpline.Length * rateWidth;
                float ControlLineLen = 3;		// ライン描画単位(3m単位で描画)
                float SplitLen = ControlLineLen / path.centerSpline.Length;
                int ControlLen = (int)(lineLen / ControlLineLen);
                int segment = ControlLen + 1 + 1;
                lr.SetVertexCount(segment);
                for (int i = 0; i < segment - 1; i++)
                {
                    lr.SetPosition(i, path.centerSpline.GetPoint(rateStart + (i * SplitLen)));
                }
                lr.SetPosition(segment - 1, path.centerSpline.GetPoint(rateEnd));	// 終点を終点にしている

                // Created inactive; driftGuideLineList holds the reference.
                lr.gameObject.SetActive(false);
                RaceControllerComponent.db.driftGuideLineList.Add(lr.gameObject);
            }
        }
    }

    /// <summary>
    /// First state. It resets the main bar to zero and clears updateFunction so the path request is
    /// sent once. On success it reaches step 1 and moves to StateVersionCheck.
    /// </summary>
    private void StatePathCheck()
    {
        this.loadingStep = 0;
        this.updateFunction = null;
        GARRIREXRacing.service.assetBundlePath.Request(null, (object o, AsyncRequestError err) =>
        {
            if (err == AsyncRequestError.None)
            {
                this.loadingStep++;
                this.updateFunction = this.StateVersionCheck;
            }
            else
            {
                this.lastError = err;
                this.updateFunction = this.StateError;
            }
        });
    }

    private void StateVersionCheck()
    {
        // Cleared while the version check runs. On success, cached bundles are marked through
        // TouchChachedAssetBundle, step 2 is reached and BGM setup follows.
        this.updateFunction = null;
        GARRIREXRacing.service.assetBundleVersionCheck.Request(null, (object o, AsyncRequestError err) =>
        {
            if (err == AsyncRequestError.None)
            {
                GARRIREXRacing.service.assetBundleVersionCheck.TouchChachedAssetBundle();
                this.loadingStep++;
                this.updateFunction = this.StateSetupBGM;
            }
            else
            {
                this.lastError = err;
                this.updateFunction = this.StateError;
            }
        });
    }


    /// <summary>
    /// Builds a debug mesh of the player path. For each of 10 sub-steps per path point (offsets 0,
    /// 0.1 … 0.9) it samples three positions, with third argument 0, −1 and 1, and stores them as
    /// three consecutive vertex blocks. It then joins the 0 block to each of the other two with two
    /// triangles per pair of neighbouring samples, and hangs the mesh on a new GameObject with a
    /// Standard-shader material.
    /// </summary>
    protected void CreatePathMesh()
    {
        PathScript path = PathScript.GetPath(RaceControllerComponent.db.playerPathName);
        int faceDevide = 10;
        Vector3[] left = new Vector3[path.pathSource.pointList.Count * faceDevide];
        Vector3[] center = new Vector3[path.pathSource.pointList.Count * faceDevide];
        Vector3[] right = new Vector3[path.pathSource.pointList.Count * faceDevide];
        for (int i = 0; i < path.centerSpline.posTbl.Length; i++)
        {
            for (int f = 0; f < faceDevide; f++)
            {
                float offset = 0.0f + (0.1f * f);
                left[i * faceDevide + f] = path.GetPoint(i, offset, 0f);
                center[i * faceDevide + f] = path.GetPoint(i, offset, -1f);
                right[i * faceDevide + f] = path.GetPoint(i, offset, 1f);
            }
        }
        List<Vector3> vertices = new List<Vector3>();
        vertices.AddRange(left);
        vertices.AddRange(center);
        vertices.AddRange(right);

        Mesh mesh = new Mesh();
        mesh.vertices = vertices.ToArray();
        List<int> triangles = new List<int>();
        int start0 = left.Length;
        int start1 = start0 + center.Length;
        // point starts at −1, so k = point + 1 runs from 0 to N − 2 and joins samples k and k + 1.
        // For 50 path points N is 500, which gives 1500 vertices and 499 × 12 triangle indices.
        for (int point = -1; point < left.Length - 2; point++)
        {
            triangles.AddRange(new int[] {
            (point + 1),start0 + (point + 2),(point + 2),
            (point + 1),start0 + (point + 1),start0 + (point + 2),
            (point + 1),start1 + (point + 2),start1 + (point + 1),
            (point + 1),(point + 2),start1 + (point + 2)
        });
        }
        mesh.triangles = triangles.ToArray();

        GameObject test = new GameObject();
        MeshFilter mf = test.AddComponent<MeshFilter>();
        mf.sharedMesh = mesh;

        MeshRenderer mr = test.AddComponent<MeshRenderer>();
        Material material = new Material(Shader.Find("Standard"));
        mr.sharedMaterial = material;
    }

	/// <summary>
	/// Main and background images of a team emblem; either may stay null.
	/// </summary>
	private struct TeamEmblemTexture
	{
		public Texture2D	Main;
		public Texture2D	BG;
	}

    /// <summary>
    /// Returns baseUrl unchanged, so social icon URLs are requested exactly as given.
    /// </summary>
    private string MakeSocialIconUrl(string baseUrl)
    {
        string url = baseUrl;
        return url;
    }

    /// <summary>
    /// Accepts the downloaded texture only when the response has a CONTENT-TYPE header whose value
    /// is not image/gif. Otherwise it returns null, leaving that avatar or emblem empty. The header
    /// key is matched exactly as written.
    /// </summary>
    private Texture2D CheckSocialIconResponse(WWW www)
    {
        Texture2D texture = null;
        if (www.responseHeaders.ContainsKey("CONTENT-TYPE") && www.responseHeaders["CONTENT-TYPE"] != "image/gif")
        {
            texture = www.texture;
        }
        return texture;
    }

    // =========================================================
    // --------------------State Functions----------------------
    private void StateSetupBGM()
    {
        // Completes in one frame: starts the music, reaches step 3 and moves to text loading on
        // the next frame.
        StartBGM();
        this.loadingStep++;
        this.updateFunction = this.StartLoadText;
    }

    // BGM準備
    private void StartBGM()
    {
        SoundManager.audioListnerTransform.position = new Vector3(0, 10000, 0);
        SoundManager.SoundID bgmId;
        
        // A debug bgmID other than NONE wins outright. Otherwise the boss track plays only in a
        // story race that is not a tutorial and has a nonzero bossFlag, and every other case gets
        // the story track. A nonzero nextRaceParameter.bgmId then replaces that choice if it names
        // a defined SoundID; an undefined number is ignored rather than cast.
        if (GARRIREXRacing.instance.debugParameters != null && GARRIREXRacing.instance.debugParameters.bgmID != SoundManager.SoundID.NONE)
        {
            bgmId = GARRIREXRacing.instance.debugParameters.bgmID;
        }
        else
        {
            if (GARRIREXRacing.instance.nextRaceParameter.story != null)
            {
                if (GARRIREXRacing.instance.nextRaceParameter.story.isTutorial == true)
                {
                    bgmId = SoundManager.SoundID.BGM_RACE_STORY;
                }
                else
                {
                    if (GARRIREXRacing.instance.nextRaceParameter.story.bossFlag == 0)
                    {
                        bgmId = SoundManager.SoundID.BGM_RACE_STORY;
                    }
                    else
                    {
                        bgmId = SoundManager.SoundID.BGM_RACE_BOSS;
                    }
                }
            }
            else
            {
                bgmId = SoundManager.SoundID.BGM_RACE_STORY;
            }

            if (GARRIREXRacing.instance.nextRaceParameter.bgmId != 0)
            {
                if (Enum.IsDefined(typeof(SoundManager.SoundID), GARRIREXRacing.instance.nextRaceParameter.bgmId))
                {
                    var tempBGMId = (SoundManager.SoundID)GARRIREXRacing.instance.nextRaceParameter.bgmId;
                    bgmId = tempBGMId;
                }
            }
        }
        SoundManager.Play(bgmId);

    }

    // Text 初期化開始、これはボタン系テキストの初期化
    void StartLoadText()
    {
        // LoadText is called once, then polling starts on the next frame.
        GARRIREXRacing.service.textList.LoadText();
        this.updateFunction = this.WaitLoadText;
    }
    void WaitLoadText()
    {
        // Uninitialized means the load is still running, so this state repeats every frame. Any
        // result other than Success is an error. Success reaches step 4, initializes UI text and
        // moves on to the stage.
        if (GARRIREXRacing.service.textList.lastLoadError != AsyncRequestError.Uninitialized)
        {
            if (GARRIREXRacing.service.textList.lastLoadError != AsyncRequestError.Success)
            {
                this.lastError = GARRIREXRacing.service.textList.lastLoadError;
                this.updateFunction = this.StateError;
                return;
            }
            this.loadingStep++;
            RaceControllerComponent.db.RaceUI.InitText();
            this.updateFunction = this.StateLoadStage;
        }
    }

    private void StateLoadStage()
    {
        // Set before the request, so a callback that fires inside Request keeps the state it
        // assigns. On success the state reaches step 5, keeps the first stage object carrying
        // StageScript and applies the race's preset to the scene's StageRenderSetting. It also
        // gathers race cameras under the stage. This runs before the car states because SetupCar
        // and StateRaceStart read stageRenderSetting.
        this.updateFunction = this.StateLoadingWait;
        StageFactoryService.RequestContext context = new StageFactoryService.RequestContext();
        context.id = GARRIREXRacing.instance.nextRaceParameter.stageId;
        GARRIREXRacing.service.stageFactory.Request(context, (result, err) =>
        {
            if (err == AsyncRequestError.None)
            {
                this.loadingStep++;
                GameObject[] objs = result.stageObjects;

                if (objs != null)
                {
                    foreach (GameObject obj in objs)
                    {
                        // Stops at the first match; if no object has a StageScript, the field
                        // stays null.
                        this.instanceStageScript = obj.GetComponent<StageScript>();
                        if (this.instanceStageScript != null)
                        {
                            break;
                        }
                    }
                }
                this.stageRenderSetting = GameObject.FindObjectOfType<StageRenderSetting>();
                if (this.stageRenderSetting != null)
                {
                    this.stageRenderSetting.ApplyPresetParameter(GARRIREXRacing.instance.nextRaceParameter.stagePresetNo);
                }
                RaceControllerComponent.db.raceCameras = this.SetupCamera(this.instanceStageScript.gameObject);

                this.updateFunction = this.StateLoadPlayerCar;
            }
            else
            {
                this.lastError = err;
                this.updateFunction = this.StateError;
            }
        });
    }

    // tagに"RaceCamera"のついたCameraを探して返します
    private GameObject[] SetupCamera(GameObject parent)
    {
        List<GameObject> cameraObjects = new List<GameObject>();
        // Searches depth-first, parent before children. Each tagged object is deactivated with its
        // Camera component enabled, so it renders as soon as something activates the object. An
        // untagged object still has its whole subtree searched.
        if (parent.tag == "RaceCamera")
        {
            Camera camera = parent.GetComponent<Camera>();
            cameraObjects.Add(parent);
            parent.SetActive(false);
            camera.enabled = true;
        }
        for (int i = 0; i < parent.transform.childCount; i++)
        {
            Transform childTransform = parent.transform.GetChild(i);
            GameObject[] childCameraObjects = SetupCamera(childTransform.gameObject);
            if (childCameraObjects != null)
            {
                cameraObjects.AddRange(childCameraObjects);
            }
        }
        return cameraObjects.ToArray();
    }

    private void StateLoadPlayerCar()
    {
        // Builds the player car from its car and race parameters. Release builds fix the AI level
        // at 100 and nitro odds at 10, while debug builds take the player's level and nitroOdds.
        // On success the car is tagged Player, fills bounding volume slot 0 and reaches step 6.
        this.updateFunction = this.StateLoadingWait;
        CarFactoryService.RequestContext context = new CarFactoryService.RequestContext();
        context.carParameter = GARRIREXRacing.instance.nextRaceParameter.player.car;
        context.raceParameter = GARRIREXRacing.instance.nextRaceParameter.player.raceParameter;
        GARRIREXRacing.service.carFactory.Request(context, (result, err) =>
        {
            if(err == AsyncRequestError.None)
            {
                GameObject obj = result.car;
                obj.tag = "Player";
                int ai_level = 100;
                int nitroOdds = 10;
                int nitroNum = GARRIREXRacing.instance.nextRaceParameter.player.useNitroNum;
                if (Debug.isDebugBuild)
                {
                    ai_level = GARRIREXRacing.instance.nextRaceParameter.player.level;
                    nitroOdds = GARRIREXRacing.instance.nextRaceParameter.player.raceParameter.nitroOdds;
                }
                SetupCar(obj, RaceControllerComponent.db.playerPathName, GARRIREXRacing.instance.nextRaceParameter.player.raceParameter, GARRIREXRacing.instance.nextRaceParameter.player.driftUltimateProbability, ai_level, nitroOdds, nitroNum);
                RaceControllerComponent.carvols[0] = new CarBoundingVolume(obj);

                this.loadingStep++;
                this.updateFunction = this.StateLoadEnemyCar;
            }
            else
            {
                this.lastError = err;
                this.updateFunction = this.StateError;
            }
        });
    }

    private void StateLoadEnemyCar()
    {
        // Builds the enemy car, which is tagged Enemy and fills slot 1. An empty ghost string
        // gives normal AI. A string that ImportBase64 accepts enables ghost driving from that same
        // string, and a rejected one sets isGhostDataBroken and falls back to AI. A car without
        // CarMoveRaceScript gets neither.
        this.updateFunction = this.StateLoadingWait;
        CarFactoryService.RequestContext context = new CarFactoryService.RequestContext();
        context.carParameter = GARRIREXRacing.instance.nextRaceParameter.enemy.car;
        context.raceParameter = GARRIREXRacing.instance.nextRaceParameter.enemy.raceParameter;
        GARRIREXRacing.service.carFactory.Request(context, (result, err) =>
        {
            if (err == AsyncRequestError.None)
            {
                GameObject obj = result.car;
                obj.tag = "Enemy";
                int ailevel = GARRIREXRacing.instance.nextRaceParameter.enemy.level;
                int nitroOdds = GARRIREXRacing.instance.nextRaceParameter.enemy.raceParameter.nitroOdds;
                int nitroNum = GARRIREXRacing.instance.nextRaceParameter.enemy.useNitroNum;

                SetupCar(obj, RaceControllerComponent.db.enemyPathName, GARRIREXRacing.instance.nextRaceParameter.enemy.raceParameter, GARRIREXRacing.instance.nextRaceParameter.enemy.driftUltimateProbability, ailevel, nitroOdds, nitroNum);

                CarMoveRaceScript carMoveRaceScript = obj.GetComponent<CarMoveRaceScript>();
                if (carMoveRaceScript != null)
                {
                    if (String.IsNullOrEmpty(GARRIREXRacing.instance.nextRaceParameter.enemy.ghostData))
                    {
                        carMoveRaceScript.EnableAI();
                    }
                    else
                    {
                        CarGhostData ghostData = new CarGhostData();
                        if (ghostData.ImportBase64(GARRIREXRacing.instance.nextRaceParameter.enemy.ghostData))
                        {
                            carMoveRaceScript.EnableGhostAiFromBase64(GARRIREXRacing.instance.nextRaceParameter.enemy.ghostData);
                        }
                        else
                        {
                            this.isGhostDataBroken = true;
                            carMoveRaceScript.EnableAI();
                        }
                    }
                }
                RaceControllerComponent.carvols[1] = new CarBoundingVolume(obj);

                // This is step 7. The skip path jumps past all four image states to the profile
                // state and adds 2, arriving there at 9. The download path increments at the enemy
                // avatar and both enemy emblem states and arrives at 11.
                this.loadingStep++;
                // アバターイメージの読み込みをスキップする
                if (OutGamePlayerPrefs.skipLoadAvatar)
                {
                    this.updateFunction = this.StateSetupUIProfile;
                    this.loadingStep += 2;
                }
                else
                {
                    this.updateFunction = this.StateLoadPlayerAvatar;
                }
            }
            else
            {
                this.lastError = err;
                this.updateFunction = this.StateError;
            }
        });
    }

    private void StateLoadPlayerAvatar()
    {
        // Uses the player's social icon URL when set, otherwise the avatar icon path. A failed
        // download is not an error: the icon stays null, and the chain still reaches step 8 and
        // moves to the player emblem.
        this.updateFunction = this.StateLoadingWait;
        WwwRequestService.RequestContext context = new WwwRequestService.RequestContext();

        bool useSocialIcon = false;
        if (!string.IsNullOrEmpty(GARRIREXRacing.instance.nextRaceParameter.player.socialIconUrl))
        {
            context.url = MakeSocialIconUrl(GARRIREXRacing.instance.nextRaceParameter.player.socialIconUrl);
            useSocialIcon = true;
        }
        else
        {
            context.url = RaceUIScript.GetAvatarIconURLFullPath(GARRIREXRacing.instance.nextRaceParameter.player.avatarIconPath);
        }

        GARRIREXRacing.service.wwwRequest.Request(context, (result, err) =>
        {
            if (err == AsyncRequestError.None)
            {
                if (useSocialIcon)
                {
                    this.playerAvatarIcon = CheckSocialIconResponse(result.www);
                }
                else
                {
                    this.playerAvatarIcon = result.www.texture;
                }
            }
            this.loadingStep++;
            this.updateFunction = this.StateLoadPlayerTeamEmblemMain;
        });
    }

	private void StateLoadPlayerTeamEmblemMain()
	{
		// Fetches the player team's main emblem. With no player team the request is skipped and
		// the next state runs on the following frame. A failed download leaves Main null. Neither
		// player emblem state advances loadingStep.
		Action nextStep = ()=> {
			this.updateFunction = this.StateLoadPlayerTeamEmblemBG;
		};

		GARRIREXRacing.NextRaceParameter.TeamInfo.Info	teamInfo = GARRIREXRacing.instance.nextRaceParameter.teamInfo.player;
		if (teamInfo == null)
		{
			nextStep();
			return;
		}
			
		this.updateFunction = this.StateLoadingWait;
		WwwRequestService.RequestContext context = new WwwRequestService.RequestContext();
		context.url = RaceUIScript.GetEmblemIconURLFullPath(teamInfo.emblemMainIconPath);
		GARRIREXRacing.service.wwwRequest.Request(context, (result, err) =>
		{
			if (err == AsyncRequestError.None)
			{
				this.playerEmblem.Main = result.www.texture;
			}
			nextStep();
		});
	}

	private void StateLoadPlayerTeamEmblemBG()
	{
		// A team social icon URL takes priority over the background icon path and passes the GIF
		// check. The chain moves on to the enemy avatar whatever the outcome.
		Action nextStep = ()=> {
			this.updateFunction = this.StateLoadEnemyAvatar;
		};

		GARRIREXRacing.NextRaceParameter.TeamInfo.Info	teamInfo = GARRIREXRacing.instance.nextRaceParameter.teamInfo.player;
		if (teamInfo == null)
		{
			nextStep();
			return;
		}
			
		this.updateFunction = this.StateLoadingWait;
		WwwRequestService.RequestContext context = new WwwRequestService.RequestContext();

		bool useSocialIcon = false;
		if (!string.IsNullOrEmpty(teamInfo.emblemSocialIconUrl))
		{
			context.url = MakeSocialIconUrl(teamInfo.emblemSocialIconUrl);
			useSocialIcon = true;
		}
		else
		{
			context.url = RaceUIScript.GetEmblemIconURLFullPath(teamInfo.emblemBgIconPath);
		}

		GARRIREXRacing.service.wwwRequest.Request(context, (result, err) =>
		{
			if (err == AsyncRequestError.None)
			{
				if (useSocialIcon)
				{
					this.playerEmblem.BG = CheckSocialIconResponse(result.www);
				}
				else
				{
					this.playerEmblem.BG = result.www.texture;
				}
			}
			nextStep();
		});
	}
		
    private void StateLoadEnemyAvatar()
    {
        // Mirrors the player avatar state for the enemy side, then reaches step 9 and moves to the
        // enemy main emblem.
        this.updateFunction = this.StateLoadingWait;
        WwwRequestService.RequestContext context = new WwwRequestService.RequestContext();

        bool useSocialIcon = false;
        if (!string.IsNullOrEmpty(GARRIREXRacing.instance.nextRaceParameter.enemy.socialIconUrl))
        {
            context.url = MakeSocialIconUrl(GARRIREXRacing.instance.nextRaceParameter.enemy.socialIconUrl);
            useSocialIcon = true;
        }
        else
        {
            context.url = RaceUIScript.GetAvatarIconURLFullPath(GARRIREXRacing.instance.nextRaceParameter.enemy.avatarIconPath);
        }

        GARRIREXRacing.service.wwwRequest.Request(context, (result, err) =>
        {
            if (err == AsyncRequestError.None)
            {
                if (useSocialIcon)
                {
                    this.enemyAvatarIcon = CheckSocialIconResponse(result.www);
                }
                else
                {
                    this.enemyAvatarIcon = result.www.texture;
                }
            }
            this.loadingStep++;
            this.updateFunction = this.StateLoadEnemyTeamEmblemMain;
        });
    }

	private void StateLoadEnemyTeamEmblemMain()
	{
		// Unlike the player side, nextStep advances loadingStep whether or not a team or a
		// download exists, reaching step 10.
		Action nextStep = ()=> {
			this.loadingStep++;
			this.updateFunction = this.StateLoadEnemyTeamEmblemBG;
		};

		GARRIREXRacing.NextRaceParameter.TeamInfo.Info	teamInfo = GARRIREXRacing.instance.nextRaceParameter.teamInfo.opponent;
		if (teamInfo == null)
		{
			nextStep();
			return;
		}

		this.updateFunction = this.StateLoadingWait;
		WwwRequestService.RequestContext context = new WwwRequestService.RequestContext();
		context.url = RaceUIScript.GetEmblemIconURLFullPath(teamInfo.emblemMainIconPath);
		GARRIREXRacing.service.wwwRequest.Request(context, (result, err) =>
		{
			if (err == AsyncRequestError.None)
			{
				this.enemyEmblem.Main = result.www.texture;
			}
			nextStep();
		});
	}

	private void StateLoadEnemyTeamEmblemBG()
	{
		// Chooses its source as the player background state does, and ends at step 11 before the
		// profile state.
		Action nextStep = ()=> {
			this.loadingStep++;
			this.updateFunction = this.StateSetupUIProfile;
		};

		GARRIREXRacing.NextRaceParameter.TeamInfo.Info	teamInfo = GARRIREXRacing.instance.nextRaceParameter.teamInfo.opponent;
		if (teamInfo == null)
		{
			nextStep();
			return;
		}
			
		this.updateFunction = this.StateLoadingWait;
		WwwRequestService.RequestContext context = new WwwRequestService.RequestContext();
		bool useSocialIcon = false;
		if (!string.IsNullOrEmpty(teamInfo.emblemSocialIconUrl))
		{
			context.url = MakeSocialIconUrl(teamInfo.emblemSocialIconUrl);
			useSocialIcon = true;
		}
		else
		{
			context.url = RaceUIScript.GetEmblemIconURLFullPath(teamInfo.emblemBgIconPath);
		}
		GARRIREXRacing.service.wwwRequest.Request(context, (result, err) =>
		{
			if (err == AsyncRequestError.None)
			{
				if (useSocialIcon)
				{
					this.enemyEmblem.BG = CheckSocialIconResponse(result.www);
				}
				else
				{
					this.enemyEmblem.BG = result.www.texture;
				}
			}
			nextStep();
		});
	}
		
    private void StateSetupUIProfile()
    {
        // Builds both profile panels from race parameters and the downloaded images. Achievement
        // names go through the text list, and a side without team info gets a null TeamInfo.
        // playerSide is handed to the UI together with both profiles.
        RaceUIScript.UserProfile playerProfile = new RaceUIScript.UserProfile();
        GARRIREXRacing.NextRaceParameter.Player player = GARRIREXRacing.instance.nextRaceParameter.player;
        playerProfile.userName = player.name;
        playerProfile.avatarIcon = this.playerAvatarIcon;
        playerProfile.driverLevel = player.level;
        playerProfile.achievementName = this.ConvertAchievementName(player.achievement_name_id);
        playerProfile.ranking_class = player.ranking_class;
        this.SetUIProfileFromCarParameter(ref playerProfile, player.car);
        playerProfile.teamInfo = this.CreateRaceUITeamInfo(GARRIREXRacing.instance.nextRaceParameter.teamInfo.player, this.playerEmblem);

        RaceUIScript.UserProfile enemyProfile = new RaceUIScript.UserProfile();
        GARRIREXRacing.NextRaceParameter.Enemy enemy = GARRIREXRacing.instance.nextRaceParameter.enemy;
		// A null enemy name falls back to the text list entry for nameId.
		if (enemy.name != null)
		{
	        enemyProfile.userName = enemy.name;
		}
		else
		{
	        enemyProfile.userName = GARRIREXRacing.service.textList.GetText(enemy.nameId);
		}
        enemyProfile.avatarIcon = this.enemyAvatarIcon;
        enemyProfile.driverLevel = enemy.level;
        enemyProfile.achievementName = this.ConvertAchievementName(enemy.achievement_name_id);
        enemyProfile.ranking_class = enemy.ranking_class;
        this.SetUIProfileFromCarParameter(ref enemyProfile, enemy.car);
        enemyProfile.teamInfo = this.CreateRaceUITeamInfo(GARRIREXRacing.instance.nextRaceParameter.teamInfo.opponent, this.enemyEmblem);

        RaceControllerComponent.db.RaceUI.SetUserProfileInfo(playerProfile, enemyProfile, GARRIREXRacing.instance.nextRaceParameter.playerSide);
        this.loadingStep++;
        this.updateFunction = this.StateRaceStart;
    }

    /// <summary>
    /// Switches to the idle StateRaceStartWawit first, so nothing repeats while the server call is
    /// pending, and picks the UI atlas by whether the preset enables car lights. Test drives skip
    /// the server and go to StateNext without a step increment. Story missions and tutorials call
    /// StoryMissionsStart, and generic races call RaceStart with the API name saved on the earlier
    /// RaceReady request. Both calls send the broken-ghost flag, and any other race type fails with
    /// RaceStartStart.
    /// </summary>
    private void StateRaceStart() {
        string raceId = GARRIREXRacing.instance.nextRaceParameter.raceId;
        this.updateFunction = this.StateRaceStartWawit;

        if (this.stageRenderSetting != null && this.stageRenderSetting.currentPresetParameter != null)
        {
            RaceControllerComponent.db.RaceUI.AtlasReplacement(this.stageRenderSetting.currentPresetParameter.enableCarLight);
        }

        if (GARRIREXRacing.isTestDrive) {
            this.updateFunction = this.StateNext;
            return;
        }

        switch (GARRIREXRacing.instance.raceResultParameter.raceType) {
            case GARRIREXRacing.RaceType.StoryMission:
            case GARRIREXRacing.RaceType.TutorialRace: {
                JalvoDex.Protocol.StoryMissionsStart.Request startReq = new JalvoDex.Protocol.StoryMissionsStart.Request();
                startReq.raceId = raceId;
                startReq.brokenGhostData = isGhostDataBroken;
                startReq.reference = GARRIREXRacing.instance.playerData;
                GARRIREXRacing.service.bsConnection.StoryMissionsStart(startReq, (context, err) =>
                {
                    if (err == AsyncRequestError.None) {
                        this.loadingStep++;
                        this.updateFunction = this.StateNext;
                    } else {
                        this.lastError = err;
                        this.updateFunction = this.StateError;
                    }
                });
                break;
            }
            case GARRIREXRacing.RaceType.RaceGeneric: {
                JalvoDex.Protocol.RaceStart.Request startReq = new JalvoDex.Protocol.RaceStart.Request();
                startReq.raceId = raceId;
                startReq.brokenGhostData = isGhostDataBroken;
                startReq.reference = GARRIREXRacing.instance.playerData;
                JalvoDex.Protocol.RaceReady.Request req = (GARRIREXRacing.instance.raceResultParameter.savedRequest as JalvoDex.Protocol.RaceReady.Request);
                startReq.apiName = req.savedApiNameStart;
                GARRIREXRacing.service.bsConnection.RaceStart(startReq, (context, err) =>
                {
                    if (err == AsyncRequestError.None) {
                        this.loadingStep++;
                        this.updateFunction = this.StateNext;
                    } else {
                        this.lastError = err;
                        this.updateFunction = this.StateError;
                    }
                });
                break;
            }
            default: {
                this.lastError = AsyncRequestError.RaceStartStart;
                this.updateFunction = this.StateError;
                break;
            }
        }
    }

    /// <summary>
    /// Idle while the server start call is pending.
    /// </summary>
    private void StateRaceStartWawit()
    {

    }

    /// <summary>
    /// Writes car fields into the caller's profile: names resolved through the text list, rp and
    /// rarity as stored.
    /// </summary>
    private void SetUIProfileFromCarParameter(ref RaceUIScript.UserProfile profile, CarParameter carParam)
    {
        profile.carName = GARRIREXRacing.service.textList.GetText(carParam.nameId);
        profile.makerName = GARRIREXRacing.service.textList.GetText(carParam.makerNameId);
        profile.carRP = carParam.rp;
        profile.carRarity = carParam.rarity;
    }

    private string ConvertAchievementName(string name_id)
    {
        // A null id gives an empty string instead of a lookup.
        if (name_id != null) {
            return GARRIREXRacing.service.textList.GetText(name_id);
        } else {
            return string.Empty;
        }
    }

    private RaceUIScript.TeamInfo CreateRaceUITeamInfo(GARRIREXRacing.NextRaceParameter.TeamInfo.Info teamInfo, TeamEmblemTexture emblem)
    {
        // Stays null when the side has no team. Otherwise the name and emblem textures, which may
        // be null, are copied, and the numeric role and rank are cast to the UI enums.
        RaceUIScript.TeamInfo info = null;
        if (teamInfo != null)
        {
            info = new RaceUIScript.TeamInfo();
            info.teamName = teamInfo.teamName;
            info.emblemMain = emblem.Main;
            info.emblemBg = emblem.BG;
            info.teamRole = (RaceUIScript.TeamRole)teamInfo.teamRole;
            info.team_rank = (RaceUIScript.TeamRank)teamInfo.team_rank;
        }
        return info;
    }

    private void StateNext()
    {
        // When debug parameters exist, the OnJust-to-OffJust guide lines are optionally drawn in
        // yellow over the whole section (offset 0, length 1), and the path mesh is optionally
        // built. Control then passes to RaceControllerReadyScript.
        if (GARRIREXRacing.instance.debugParameters != null)
        {
            if (GARRIREXRacing.instance.debugParameters.isDispDebugLine == true)
            {
                CreateControl2RoadLine(PathDataScript.EventID.OnJust, PathDataScript.EventID.OffJust, Color.yellow, 0, 1f);
            }
            if (GARRIREXRacing.instance.debugParameters.isDispDebugMesh == true)
            {
                CreatePathMesh();
            }
        }

        this.ChangeNext<RaceControllerReadyScript>();
    }

    private void StateError()
    {
        // The dialog is shown once while the state parks on StateErrorDialogWait. Retry reloads
        // the Race scene; any other button stops BGM, drops raceResultParameter and loads the Boot
        // scene.
        this.updateFunction = this.StateErrorDialogWait;
        GARRIREXRacing.service.errorDialog.ShowErrorMessage((int)lastError, (btn) =>
        {
            if (btn == ErrorDialogService.ButtonResult.Retry)
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene("Race");
            }
            else
            {
                SoundManager.StopBGM();
                GARRIREXRacing.instance.raceResultParameter = null;
                UnityEngine.SceneManagement.SceneManager.LoadScene("Boot");
            }
        });
    }

    /// <summary>
    /// Idle states that keep Update from repeating work while a dialog or a request callback
    /// decides the next state.
    /// </summary>
    private void StateErrorDialogWait() { }

    private void StateLoadingWait() { }
}
