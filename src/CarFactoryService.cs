/*
 * Builds a playable car GameObject from a car model id through a chain of asynchronous loads: the
 * chassis asset bundle, then a fixed set of effect prefabs, then a wheel model when one is
 * selected, each step started from the previous step's callback. When the loads succeed,
 * InstantiateCar clones the chassis and adds performance, suspension, wheel, aero, wing, sticker,
 * texture-blend, effect, headlight and light-blur setup, and the loaded wheel and effect objects
 * are then destroyed before the caller's callback runs. Each in-flight request is tracked in
 * requestList through a WorkContext so Cancel can stop its sub-requests and free what was loaded.
 * Static helpers build the bundle and prefab file names, and setRenderQueues assigns render queues
 * to glass, lamp and shadow parts of a normal car and its mirror copy.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Unity adds an AssetBundleLoadService to the same GameObject when this component is added, and
/// Request and Cancel fetch it with GetComponent.
/// </summary>
[RequireComponent(typeof(AssetBundleLoadService))]
public class CarFactoryService : MonoBehaviour, IAsyncRequest<CarFactoryService.RequestContext, CarFactoryService.ResultContext>
{
    /// <summary>
    /// Picks which headlight effect prefab is requested and later matched by name; any value other
    /// than Garage, Race included, maps to the race headlight.
    /// </summary>
    public enum EffectType
    {
        Race = 0,
        Garage,
    }

    public class RequestContext
    {
        public CarParameter carParameter;
        public RaceParameter raceParameter;

        public EffectType effectType;
    }

    public class ResultContext
    {
        public GameObject car;
    }

    /// <summary>
    /// State for one in-flight Request; Cancel is passed the same sub-request contexts that Request
    /// handed to the loaders, so it can cancel exactly those, and it destroys whatever loaded
    /// objects are still recorded here.
    /// </summary>
    protected class WorkContext
    {
        public RequestContext request;
        public AssetBundleLoadService.RequestContext chassisLoadRequest;
        public WheelFactoryService.RequestContext wheelLoadRequest;
        public EffectFactoryService.RequestContext effectLoadRequest;
        public GameObject loadedChassisGameObject;
        public GameObject loadedWheelGameObject;
        public GameObject[] loadedEffectGameObjects;
    }

    /// <summary>
    /// Membership in this list marks a request as still live; Request adds the WorkContext before
    /// any load starts, and both the completion paths and Cancel remove it.
    /// </summary>
    List<WorkContext> requestList = new List<WorkContext>();

    /// <summary>
    /// Matches names such as "Glass", "Glass2" or "Glass_Colored" exactly, but not "Glass_A" or
    /// "FrontGlass".
    /// </summary>
    public const string GlassPat = @"^Glass(|\d+|_Colored)$";
    /// <summary>
    /// Matches any name that starts with "O_OBJ_"; setCarRenderQueues only re-queues such parts
    /// when their shared material's name also starts with "Glass".
    /// </summary>
    public const string IrrPat = @"^O_OBJ_";

    public static Regex NumberPlateRegex;
    /// <summary>
    /// The regexes are static but only built here, so they stay null until some instance's Awake
    /// has run; setCarRenderQueues relies on AlphaitaRegex and AdditaRegex. NumberPlateRegex
    /// matches "number_plate", "NumberPlate" or "plate 3", ignoring case.
    /// </summary>
    void Awake()
    {
        NumberPlateRegex = new Regex(@"number_*plate|^plate *\d*$", RegexOptions.IgnoreCase);
        AlphaitaRegex = new Regex(@"_Alphaita$", RegexOptions.IgnoreCase);
        AdditaRegex = new Regex(@"_lightADDita$", RegexOptions.IgnoreCase);
    }

    void Update()
    {
    }

    void OnDestroy()
    {
    }

    /// <summary>
    /// Validates the request, looks up the bundle's version and CRC, then chains chassis load,
    /// effect load and optional wheel load; the callback is called once, with result.car set only
    /// when every load succeeded, and the error from whichever step ended the chain.
    /// </summary>
    public void Request(RequestContext req, AsyncCallback<ResultContext> callback)
    {
        AssetBundleLoadService loadService = GetComponent<AssetBundleLoadService>();
        AssetBundleVersionCheckService checkService = GetComponent<AssetBundleVersionCheckService>();
        AssetBundlePathService pathService = GetComponent<AssetBundlePathService>();
        WheelFactoryService wheelService = BNGRacing.service.wheelFactory;

        ResultContext result = new ResultContext();

        // With the debug path in use the version table is skipped, so the chassis is requested
        // with version 0 and CRC 0.
        int version = 0;
        uint crc = 0;
        string urlFileName = null;
        // Each failed precondition reports its own error code with an empty result and stops
        // before anything is registered in requestList.
        if (req == null && callback != null) { callback(result, AsyncRequestError.CarFactoryRequestNull); return; }
        if (req.carParameter == null && callback != null) { callback(result, AsyncRequestError.CarFactoryRequestCarParameterNull); return; }
        if (pathService == null && callback != null) { callback(result, AsyncRequestError.AssetBundlePathServiceNotFound); return; }
        if (wheelService == null && callback != null) { callback(result, AsyncRequestError.CarFactoryWheelFactoryServiceNotFound); return; }

        if (!pathService.isDebugPathUsed)
        {
            urlFileName = CarFactoryService.MakeAssetBundleFilename(req.carParameter.modelId);
            if (checkService == null && callback != null) { callback(result, AsyncRequestError.AssetBundleVersionCheckServiceNotFound); return; }
            if (checkService.version == null && callback != null) { callback(result, AsyncRequestError.AssetBundleVersionCheckFaild); return; }
            // The version table is keyed by the bundle file name, e.g. model id 42 gives
            // "Car000042.unity3d"; when the key is missing the whole table is printed for
            // diagnosis.
            if (!checkService.version.table.ContainsKey(urlFileName))
            {
                checkService.version.PrintVersion();
                if (callback != null) { callback(result, AsyncRequestError.AssetBundleVersionCheckNotFound); return; }
            }
            version = checkService.version.table[urlFileName].version;
            // TryParse writes 0 when the CRC string is not a valid unsigned integer, so a
            // malformed entry results in CRC 0.
            uint.TryParse(checkService.version.table[urlFileName].crc, out crc);
        }

        // Registered before the first load starts so a Cancel issued while the chassis is
        // downloading can find this work.
        WorkContext work = new WorkContext();
        requestList.Add(work);
        work.request = req;

        work.chassisLoadRequest = new AssetBundleLoadService.RequestContext();
        work.wheelLoadRequest = new WheelFactoryService.RequestContext();
        work.effectLoadRequest = new EffectFactoryService.RequestContext();

        AssetBundleLoadService.RequestContext req2 = work.chassisLoadRequest;
        req2.url = MakeDownloadURL(req.carParameter.modelId);
        req2.assetVersion = version;
        req2.crc = crc;
        // First stage; every later stage is started from inside this callback, so nothing else is
        // loaded until the chassis bundle is available.
        loadService.Request(req2, delegate (AssetBundleLoadService.ResultContext chassisResult, AsyncRequestError carErr)
        {
            // A cancelled request has already been removed from requestList, so a late chassis
            // result is dropped without calling back.
            if (!requestList.Contains(work))
            {
                return;
            }
            if (carErr == AsyncRequestError.None)
            {
                {
                    // The bundle's main asset is kept as an uninstantiated source; InstantiateCar
                    // clones it rather than using it directly.
                    work.loadedChassisGameObject = (GameObject)chassisResult.assetBundle.mainAsset;

                    EffectFactoryService.RequestContext req3 = work.effectLoadRequest;
                    // Eight effects are requested every time; only the headlight name depends on
                    // effectType, and InstantiateCar matches the returned objects by name, so
                    // their order here does not matter.
                    req3.instanceEffectNames = new string[] {
                    GetHeadLightEffectName(req.effectType),
                    nitroEffectPrefabName, miniNitroEffectPrefabName, afterFireEffectName, sparkleEffectName, driftSmokeEffectName, wheelspinSmokeEffectName,
                    ultimateAura0EffectName,
                    };
                    BNGRacing.service.effectFactory.Request(req3, delegate (EffectFactoryService.ResultContext effectResult, AsyncRequestError effectErr)
                    {
                        if (effectErr == AsyncRequestError.None)
                        {
                            work.loadedEffectGameObjects = effectResult.effectObjects;
                            // The effect objects only serve as sources for the car's setup, so
                            // they are deactivated until InstantiateCar has used them and they are
                            // destroyed.
                            foreach (GameObject effectObj in work.loadedEffectGameObjects)
                            {
                                effectObj.SetActive(false);
                            }

                            //車体ができたタイミングで、各パーツの設定
                            if (req.carParameter.wheelIndex > 0)
                            {
                                // A positive wheelIndex loads a separate wheel model; zero or
                                // below skips this stage and InstantiateCar receives a null wheel.
                                WheelFactoryService.RequestContext req4 = work.wheelLoadRequest;
                                req4.wheelId = req.carParameter.wheelIndex;
                                BNGRacing.service.wheelFactory.Request(req4, delegate (WheelFactoryService.ResultContext wheelResult, AsyncRequestError wheelErr)
                                {
                                    if (wheelErr == AsyncRequestError.None)
                                    {
                                        work.loadedWheelGameObject = wheelResult.wheel;
                                        // Deactivated like the effect objects, since it is only a
                                        // source for InstantiateCar.
                                        work.loadedWheelGameObject.SetActive(false);
                                        result.car = InstantiateCar(
                                            req.carParameter,
                                            req.raceParameter,
                                            work.loadedChassisGameObject,
                                            work.loadedWheelGameObject,
                                            effectResult.effectObjects,
                                            req.effectType
                                            );
                                        // Destroyed once InstantiateCar has returned, and the
                                        // field is cleared so a later Cancel does not try to
                                        // destroy it again.
                                        GameObject.Destroy(work.loadedWheelGameObject);
                                        work.loadedWheelGameObject = null;
                                    }
                                    // Runs whether or not the wheel load succeeded, so the effect
                                    // objects are freed on both outcomes of this stage.
                                    foreach (GameObject effectObj in effectResult.effectObjects)
                                    {
                                        GameObject.Destroy(effectObj);
                                    }
                                    // The work is removed before the callback so a Cancel issued
                                    // from inside the callback finds nothing; wheelErr is None on
                                    // success and result.car is null on failure.
                                    if (callback != null) { requestList.Remove(work); callback(result, wheelErr); return; }
                                });
                            }
                            else
                            {
                                // No-wheel path: the car is built straight after the effects, with
                                // loadedWheelGameObject still null.
                                result.car = InstantiateCar(
                                    req.carParameter,
                                    req.raceParameter,
                                    work.loadedChassisGameObject,
                                    work.loadedWheelGameObject,
                                    effectResult.effectObjects,
                                    req.effectType
                                    );
                                foreach (GameObject effectObj in effectResult.effectObjects)
                                {
                                    GameObject.Destroy(effectObj);
                                }
                                if (callback != null) { requestList.Remove(work); callback(result, effectErr); return; }
                            }
                        }
                        else
                        {
                            // Effect load failed: the chassis was loaded but no car is
                            // instantiated, so result.car stays null.
                            if (callback != null) { requestList.Remove(work); callback(result, effectErr); return; }
                        }
                    });
                }
            }
            else
            {
                // Chassis load failed: no later stage was started.
                if (callback != null) { requestList.Remove(work); callback(result, carErr); return; }
            }
        });
    }

    /// <summary>
    /// Looks up the work for req, cancels all three sub-requests, destroys recorded effect and
    /// wheel objects and drops the work; it returns true whether or not a matching request was
    /// found.
    /// </summary>
    public bool Cancel(RequestContext req)
    {
        AssetBundleLoadService loadService = GetComponent<AssetBundleLoadService>();
        WheelFactoryService wheelService = BNGRacing.service.wheelFactory;
        EffectFactoryService effectService = BNGRacing.service.effectFactory;

        WorkContext work = null;
        // Matching is by reference to the caller's RequestContext, and the loop does not stop, so
        // if the same context was submitted twice the last entry wins.
        foreach (WorkContext w in requestList)
        {
            if (w.request == req)
            {
                work = w;
            }
        }
        if (work != null)
        {
            // All three loaders are told to cancel even if their stage never started, since the
            // contexts were created up front in Request.
            if (loadService != null) { loadService.Cancel(work.chassisLoadRequest); }
            if (wheelService != null) { wheelService.Cancel(work.wheelLoadRequest); }
            if (effectService != null) { effectService.Cancel(work.effectLoadRequest); }
            if (work.loadedEffectGameObjects != null)
            {
                foreach (GameObject effectObj in work.loadedEffectGameObjects)
                {
                    GameObject.Destroy(effectObj);
                }
            }
            if (work.loadedWheelGameObject != null) { GameObject.Destroy(work.loadedWheelGameObject); }
            requestList.Remove(work);
        }

        return true;
    }

    //carParameterFileの内容をもとに、車の走行性能を調整
    public void CarPerformanceSetting(GameObject carObject, CarParameter carParam, RaceParameter raceParamter)
    {
        // Copies tuning values from carParam onto a new CarScript, derives the engine's torque
        // curve and peaks, and always adds a CarSuspension afterwards, even when carParam is null.
        CarScript carScript = carObject.AddComponent<CarScript>();
        if (carScript != null && carParam != null)
        {
            carScript.id = carParam.id;
            carScript.powerLevel = carParam.powerLevel;
            carScript.corneringLevel = carParam.corneringLevel;
            carScript.dashLevel = carParam.dashLevel;
            carScript.nitroLevel = carParam.nitroLevel;

            //レーススクリプトから引く
            int dashLevelMax = 15000;
            // Without a RaceParameter the dash cap stays at its default of 15000, which feeds the
            // torque scaling below.
            if (raceParamter != null)
            {
                dashLevelMax = raceParamter.dashLevelMax;
            }

            carScript.dragCoefficient = carParam.dragCoefficient;
            carScript.rocketStartMinRpm = carParam.rocketStartMinRpm;
            carScript.rocketStartMaxRpm = carParam.rocketStartMaxRpm;
            carScript.mass = carParam.mass;

            // gearRatios must hold at least gearNum entries; e.g. gearNum 6 copies gear[0] to
            // gear[5].
            carScript.engine.performance.maxGearNum = (int)carParam.gearNum;
            carScript.engine.performance.finalGearRatio = carParam.finalGear;
            for (int i = 0; i < carParam.gearNum; i++)
            {
                carScript.engine.performance.gearRatios[i] = carParam.gear[i];
            }
            // E.g. powerLevel 3 with dashLevelMax 15000 gives 3 * 1000 / 15001, about 0.2; the +1
            // keeps the divisor non-zero when dashLevelMax is 0.
            float torqueScaleRatio = carParam.powerLevel * (1000f / (dashLevelMax + 1));
            carScript.engine.performance.maxTorqueRpm = 0f;
            carScript.engine.performance.maxPowerRpm = 0f;
            float maxTorque = 0f;
            float maxPower = 0f;
            // Table entry i is taken as the torque at i * 500 rpm, and power is compared as torque
            // times rpm. E.g. [0, 100, 120, 110] gives peak torque 120 at 1000 rpm but peak power
            // 110 * 1500 = 165000 at 1500 rpm. Ties keep the lower rpm because the comparisons are
            // strict.
            for (int i = 0; i < carParam.torqueTable.Length; i++)
            {
                float rpm = ((float)i) * 500f;
                if (maxTorque < carParam.torqueTable[i])
                {
                    maxTorque = carParam.torqueTable[i];
                    carScript.engine.performance.maxTorqueRpm = rpm;
                }
                if (maxPower < carParam.torqueTable[i] * rpm)
                {
                    maxPower = carParam.torqueTable[i] * rpm;
                    carScript.engine.performance.maxPowerRpm = rpm;
                }
            }
            // The peaks above use the unscaled table; only the stored curve is multiplied by
            // torqueScaleRatio, and torques must be at least as long as torqueTable.
            for (int i = 0; i < carParam.torqueTable.Length; i++)
            {
                carScript.engine.performance.torques[i] = carParam.torqueTable[i] * torqueScaleRatio;
            }

            float engineResponse = Mathf.Clamp(carParam.engineResponse, 0, 100);

            carScript.engine.performance.im = 0.84f;
            // Response is clamped to 0..100 before interpolation, e.g. 50 gives 0.95 and 150 is
            // treated as 100, giving 0.4.
            carScript.engine.performance.imFree = Mathf.Lerp(1.5f, 0.4f, engineResponse / 100f);
        }

        CarSuspension carSuspension = carObject.AddComponent<CarSuspension>();
        if (carParam != null)
        {
            carSuspension.virtualMass = 1.0f;
        }
    }

    /// <summary>
    /// Names returned here must equal the effect objects' names, because InstantiateCar finds the
    /// headlight prefab by comparing with this same method.
    /// </summary>
    public string GetHeadLightEffectName(EffectType type)
    {
        switch (type)
        {
            default:
            case EffectType.Race: return "EffectHeadLightPrefab";
            case EffectType.Garage: return "EffectHeadLightGaragePrefab";
        }
    }

    /// <summary>
    /// Each of these names is both requested from the effect factory in Request and used by
    /// InstantiateCar to identify the returned object.
    /// </summary>
    public string nitroEffectPrefabName { get { return "EffectCarNitro3Prefab"; } }
    public string miniNitroEffectPrefabName { get { return "EffectCarBackfirePrefab_fireBreathBase"; } }
    public string afterFireEffectName { get { return "EffectCarNitro2Prefab"; } }
    public string sparkleEffectName { get { return "EffectCarDriftOutsideFlare"; } }
    public string driftSmokeEffectName { get { return "EffectCarDriftSmokePrefab"; } }
    public string wheelspinSmokeEffectName { get { return "EffectCarWheelspinSmokePrefab"; } }
    public string ultimateAura0EffectName { get { return "EffectUltimateAura2Prefab"; } }

    public void SetupCubemap(GameObject carObject, Color reflectionColor)
    {
        CubemapRoller cubeRoller = carObject.GetComponent<CubemapRoller>();
        if (cubeRoller == null)
        {
            cubeRoller = carObject.AddComponent<CubemapRoller>();
        }
        if (cubeRoller)
        {
        }
    }

    /// <summary>
    /// Reuses or adds a CarWheels component, attaches the given wheel model, which is null when no
    /// wheel was selected, and then applies the alignment.
    /// </summary>
    public void SetupWheel(GameObject carObject, GameObject wheelPrefab, CarParameter.WheelAlignParameter align = null)
    {
        List<string> exceptionWheelModels = new List<string>();

        foreach (string name in exceptionWheelModels)
        {
            if (carObject.name.IndexOf(name) >= 0)
            {
                wheelPrefab = null;
                break;
            }
        }

        CarWheels wheelsScript = carObject.GetComponent<CarWheels>();
        if (wheelsScript == null)
        {
            wheelsScript = carObject.AddComponent<CarWheels>();
        }
        if (wheelsScript)
        {
            wheelsScript.AttachWheels(wheelPrefab);

            SetupWheelAlign(carObject, align);
        }
    }

    /// <summary>
    /// A null align leaves whatever alignment the CarWheels component already has.
    /// </summary>
    public void SetupWheelAlign(GameObject carObject, CarParameter.WheelAlignParameter align)
    {
        CarWheels wheelsScript = carObject.GetComponent<CarWheels>();
        if (wheelsScript == null)
        {
            wheelsScript = carObject.AddComponent<CarWheels>();
        }
        if (wheelsScript && align != null)
        {
            wheelsScript.align = align;
        }
    }

    /// <summary>
    /// A negative aeroId skips both the parts and the headlight setup; the headlight step runs only
    /// on an existing CarHeadLight and never for an object named "mirrorCar", and it passes no
    /// effect prefab.
    /// </summary>
    public void SetupAero(GameObject carObject, int aeroId, int carType)
    {
        if (aeroId >= 0)
        {
            CarParts carParts = carObject.GetComponent<CarParts>();
            if (carParts == null)
            {
                carParts = carObject.AddComponent<CarParts>();
            }
            if (carParts)
            {
                carParts.SelectAero(aeroId, carType);
            }

            if (carObject.name != "mirrorCar")
            {
                CarHeadLight headLight = carObject.GetComponent<CarHeadLight>();
                if (headLight != null)
                {
                    headLight.Setup_HeadLight(aeroId, null, carType);
                }
            }
        }
    }

    /// <summary>
    /// Unlike SetupAero, the wing id is passed to SelectWing without any range or sign check.
    /// </summary>
    public void SetupWing(GameObject carObject, int wingId, int carType)
    {
        CarParts carParts = carObject.GetComponent<CarParts>();
        if (carParts == null)
        {
            carParts = carObject.AddComponent<CarParts>();
        }
        if (carParts)
        {
            carParts.SelectWing(wingId, carType);
        }
    }

    /// <summary>
    /// Negative color ids leave the car's colour untouched.
    /// </summary>
    public void SetupColor(GameObject carObject, int colorId)
    {
        if (colorId >= 0)
        {
            CarColor carColor = carObject.GetComponent<CarColor>();
            if (carColor == null)
            {
                carColor = carObject.AddComponent<CarColor>();
            }
            if (carColor)
            {
                carColor.ChangeColor(colorId, -1);
            }
        }
    }

    public void SetupTexBlend(GameObject carObject, int carType, int aeroId, int colorId)
    {
        CarColor carColor = carObject.GetComponent<CarColor>();
        if (carColor == null)
        {
            carColor = carObject.AddComponent<CarColor>();
        }
        if (carColor)
        {
            carColor.ChangeTexBlend(carType, aeroId, colorId);
        }
    }

    public void SetupSticker(GameObject carObject, bool enable)
    {
        CarColor carColor = carObject.GetComponent<CarColor>();
        if (carColor == null)
        {
            carColor = carObject.AddComponent<CarColor>();
        }
        if (carColor)
        {
            carColor.EnableSticker(enable);
        }
    }

    public void SetupMan(GameObject carObject, bool enable)
    {
        SetupManRecursive(carObject, enable);
    }

    /// <summary>
    /// The search stops descending at the first object named exactly "man", so a "man" nested
    /// inside another "man" is not visited separately.
    /// </summary>
    void SetupManRecursive(GameObject parent, bool enable)
    {
        if (parent.name == "man")
        {
            parent.SetActive(enable);
        }
        else
        {
            for (int i = 0; i < parent.transform.childCount; i++)
            {
                Transform t = parent.transform.GetChild(i);
                GameObject childObj = t.gameObject;
                if (childObj != null)
                {
                    SetupManRecursive(childObj, enable);
                }
            }
        }
    }

    public void SetupLightCover(GameObject carObject, bool enable)
    {
        SetupSetupLightCoverRecursive(carObject, enable);
    }

    void SetupSetupLightCoverRecursive(GameObject parent, bool enable)
    {
        // Matches when "_lightADDita" appears after the first character of the name, so a name
        // starting with it is not toggled; as in SetupManRecursive, a matched object's children
        // are not searched.
        if (parent.name.IndexOf("_lightADDita") > 0)
        {
            parent.SetActive(enable);
        }
        else
        {
            for (int i = 0; i < parent.transform.childCount; i++)
            {
                Transform t = parent.transform.GetChild(i);
                GameObject childObj = t.gameObject;
                if (childObj != null)
                {
                    SetupSetupLightCoverRecursive(childObj, enable);
                }
            }
        }
    }

    /// <summary>
    /// The lens flare is enabled only when a headlight effect prefab is supplied, so a null prefab
    /// turns it off.
    /// </summary>
    public void SetupHeadLight(GameObject carObject, int aeroId, GameObject effectHeadLightPrefab, int carType = -999)
    {
        CarHeadLight headLight = carObject.GetComponent<CarHeadLight>();
        if (headLight == null)
        {
            headLight = carObject.AddComponent<CarHeadLight>();
        }
        if (headLight)
        {
            headLight.Setup_HeadLight(aeroId, effectHeadLightPrefab, carType);
            headLight.SetLensflareEnable(effectHeadLightPrefab != null);
        }
    }

    /// <summary>
    /// Effect prefabs not found among the loaded objects arrive here as null and are passed through
    /// unchanged to InitNitroEffect.
    /// </summary>
    void SetupEffect(
        GameObject carObject,
        int aeroId, int carType,
        GameObject effectNitro,
        GameObject effectMiniNitro,
        GameObject effectAfterFire,
        GameObject effectSparkle,
        GameObject effectDriftSmoke,
        GameObject effectWheelspinSmoke,
        GameObject effectUltimateAura0
    )
    {
        CarEffect carEffect = carObject.GetComponent<CarEffect>();
        if (carEffect == null)
        {
            carEffect = carObject.AddComponent<CarEffect>();
        }
        if (carEffect)
        {
            carEffect.InitNitroEffect(
                aeroId, carType,
                effectNitro,
                effectMiniNitro,
                effectAfterFire,
                effectSparkle,
                effectDriftSmoke,
                effectWheelspinSmoke,
                effectUltimateAura0
                );
        }
    }

    void SetupLightBlur(GameObject carObject, bool head_lamp, bool tail_lamp)
    {
        CarEffectLightBlur light_blur = carObject.GetComponent<CarEffectLightBlur>();
        if (light_blur == null)
        {
            light_blur = carObject.AddComponent<CarEffectLightBlur>();
        }
        if (light_blur)
        {
            light_blur.SetupLightBlur(carObject, head_lamp, tail_lamp);
        }
    }





    /// <summary>
    /// Clones the chassis, normalises the names and active state of every descendant, then applies
    /// performance, parts, texture, effects, headlight and light blur; the wheel and effect
    /// arguments are only used as sources.
    /// </summary>
    GameObject InstantiateCar(
        CarParameter carParameter,
        RaceParameter raceParameter,
        GameObject carModel,
        GameObject wheelModel,
        GameObject[] effectModelArray,
        EffectType effectType
        )
    {
        GameObject car = GameObject.Instantiate(carModel) as GameObject;

        // When the shader holder is used, the HyokaOpen/HyokaClose pair and the name2shader cache
        // bracket the per-object changeShader pass; the counters are reset for each car.
        bool useShaderHolder = (BNGRacing.instance != null && BNGRacing.instance.useShaderHolder);
        nChangeShader = 0;
        nHoryu = 0;
        if (useShaderHolder)
        {
            ShaderHolder.HyokaOpen();
            name2shader = new Dictionary<string, Shader>();
        }
        // Passing true includes inactive children, so every descendant is activated; names are
        // trimmed so exact-name lookups such as "Chassis" and "man" match names that carry stray
        // spaces.
        Transform[] transforms = car.GetComponentsInChildren<Transform>(true);
        foreach (Transform t in transforms)
        {
            GameObject go = t.gameObject;
            go.name = go.name.Trim();
            go.SetActive(true);
            if (useShaderHolder)
            {
                changeShader(go);
            }
        }
        if (useShaderHolder)
        {
            ShaderHolder.HyokaClose();
            name2shader = null;
        }

        // A null carParameter returns null after the clone has already been made.
        if (carParameter == null) { return null; }
        if (car != null)
        {
            CarPerformanceSetting(car, carParameter, raceParameter);
            int carType = carParameter.carType;
            // In test drive or test garage every index is used as given; otherwise out-of-range
            // indices fall back to 0, e.g. wingIndex 5 with maxWingNum 3 becomes 0.
            bool isPremium = BNGRacing.isTestDrive || BNGRacing.isTestGarage;
            int wingIndex = (isPremium || carParameter.wingIndex < carParameter.maxWingNum) ? carParameter.wingIndex : 0;
            int aeroIndex = (isPremium || carParameter.aeroIndex < carParameter.maxAeroNum) ? carParameter.aeroIndex : 0;
            int colorIndex = (isPremium || carParameter.colorIndex < carParameter.maxColorNum) ? carParameter.colorIndex : 0;
            Color reflectionColor = Color.white;

            GameObject effectHeadLightPrefab = null;
            GameObject effectNitroPrefab = null;
            GameObject effectMiniNitroPrefab = null;
            GameObject effectAfterFirePrefab = null;
            GameObject effectSparklePrefab = null;
            GameObject effectDriftSmokePrefab = null;
            GameObject effectWheelspinSmokePrefab = null;
            GameObject effectUltimateAura0Prefab = null;

            // Objects whose names match none of the expected effects are ignored, and for a
            // repeated name the later object wins.
            foreach (GameObject effectModel in effectModelArray)
            {
                if (effectModel.name == GetHeadLightEffectName(effectType))
                {
                    effectHeadLightPrefab = effectModel;
                }
                else if (effectModel.name == nitroEffectPrefabName)
                {
                    effectNitroPrefab = effectModel;
                }
                else if (effectModel.name == miniNitroEffectPrefabName)
                {
                    effectMiniNitroPrefab = effectModel;
                }
                else if (effectModel.name == afterFireEffectName)
                {
                    effectAfterFirePrefab = effectModel;
                }
                else if (effectModel.name == sparkleEffectName)
                {
                    effectSparklePrefab = effectModel;
                }
                else if (effectModel.name == driftSmokeEffectName)
                {
                    effectDriftSmokePrefab = effectModel;
                }
                else if (effectModel.name == wheelspinSmokeEffectName)
                {
                    effectWheelspinSmokePrefab = effectModel;
                }
                else if (effectModel.name == ultimateAura0EffectName)
                {
                    effectUltimateAura0Prefab = effectModel;
                }
            }

            // SetupAero may configure an existing headlight without a prefab; SetupHeadLight runs
            // later and adds a CarHeadLight if needed, then calls Setup_HeadLight again with the
            // matched prefab.
            SetupCubemap(car, reflectionColor);
            SetupWheel(car, wheelModel, carParameter.wheelAlign);
            SetupAero(car, aeroIndex, carType);
            SetupWing(car, wingIndex, carType);
            SetupSticker(car, !carParameter.removeSticker);
            SetupTexBlend(car, carType, aeroIndex, colorIndex);

            SetupEffect(car,
                aeroIndex, carType,
                effectNitroPrefab,
                effectMiniNitroPrefab,
                effectAfterFirePrefab,
                effectSparklePrefab,
                effectDriftSmokePrefab,
                effectWheelspinSmokePrefab,
                effectUltimateAura0Prefab
            );

            SetupHeadLight(car, aeroIndex, effectHeadLightPrefab, carType);

            // LightBlur
            bool blur_head = true;
            bool blur_tail = true;
            var stagesetting = UnityEngine.Object.FindObjectOfType<StageRenderSetting>();
            // Light blur is set up only when the player preference is on and the current stage
            // preset enables car lights; otherwise the shared blur manager is switched off.
            if (OutGamePlayerPrefs.tailLampBlur && stagesetting != null && stagesetting.currentPresetParameter != null
                && stagesetting.currentPresetParameter.enableCarLight)
            {
                CarEffectLightBlurManager.SetActive(true);

                CarEffectLightBlurManager.instance.Init();

                SetupLightBlur(car, blur_head, blur_tail);
            }
            else
            {
                CarEffectLightBlurManager.SetActive(false);

            }
        }

        return car;
    }

    /// <summary>
    /// Exists only while InstantiateCar's shader pass runs; it is created after HyokaOpen and set
    /// back to null after HyokaClose.
    /// </summary>
    static Dictionary<string, Shader> name2shader;
    public static int nChangeShader;
    public static int nHoryu;
    /// <summary>
    /// Returns false for every object without changing it.
    /// </summary>
    public static bool changeShader(GameObject obj)
    {
            return false;
    }

    static public Regex AlphaitaRegex;
    static public Regex AdditaRegex;


    /// <summary>
    /// Returns a one-element array holding the car itself.
    /// </summary>
    public static Object[] Disassemble(GameObject car)
    {
        Object[] objs = new Object[1];
        objs[0] = car;
        return objs;
    }

    /// <summary>
    /// Returns null when no asset bundle path service is available; otherwise the URL comes from
    /// the same bundle file name used as the version table key.
    /// </summary>
    protected string MakeDownloadURL(int modelId)
    {
        string url = null;
        if (BNGRacing.service.assetBundlePath != null)
        {
            url = BNGRacing.service.assetBundlePath.GetAssetBundleURL(CarFactoryService.MakeAssetBundleFilename(modelId), false);
        }
        return url;
    }
    protected static string filenamePrefix { get { return "Car"; } }
    /// <summary>
    /// The id is zero-padded to six digits, e.g. 42 gives "Car000042"; ids of seven or more digits
    /// are written in full.
    /// </summary>
    public static string MakeFilename(int modelId)
    {
        return filenamePrefix + modelId.ToString("d6");
    }
    public static string MakeAssetBundleFilename(int modelId)
    {
        return MakeFilename(modelId) + ".unity3d";
    }
    public static string MakePrefabFilename(int modelId)
    {
        return MakeFilename(modelId) + ".prefab";
    }

    /// <summary>
    /// A negative id gives a pattern for any six-digit car prefab name, and any other id gives a
    /// pattern for that car's prefab name only.
    /// </summary>
    public static string MakePrefabFilenameRegex(int modelId = -1)
    {
        if (modelId < 0)
        {
            return filenamePrefix + @"\d{6}.prefab$";
        }
        else
        {
            return MakeFilename(modelId) + @".prefab$";
        }
    }

    /*#BNGR-1618 車のマテリアルのオフセット処理*/
    /// <summary>
    /// 車のモデルにカスタムのRenderQueueを適用する
    /// </summary>
    /// <param name="normalCar">CarFactoryServiceから返されるGameObject</param>
    public static void setRenderQueues(GameObject normalCar, GameObject mirrorCar)
    {
        setCarRenderQueues(normalCar, false);
        //影への適用
        GameObject offsetShadow = UtilValsarel.FindPartByName(normalCar, "OffsetShadow", true, false, false);
        if (offsetShadow != null)
        {
            GameObject[] fineParts = UtilValsarel.GetFineParts(offsetShadow, true);
            foreach (GameObject fine in fineParts)
            {
                Material fmat = fine.GetComponent<Renderer>().material;
                // Each fine part of the offset shadow with a _Color property gets a fixed alpha
                // before the whole shadow is given its queue.
                if (fmat.HasProperty("_Color"))
                {
                    Color c = fmat.color;
                    c.a = 0.29296875f;
                    fmat.color = c;
                }
            }
            // Unity draws lower render queues first, so on the normal car the shadow at 2997 is
            // drawn before glass at 2998 and lamps at 2999.
            RenderQueues.setRenderQueue(offsetShadow, 2997);
        }

        setCarRenderQueues(mirrorCar, true);
    }

    /// <summary>
    /// Re-queues glass, lamp and additive lamp parts found under the car's "Chassis" child; the
    /// mirror copy gets its own set of values so the two cars' transparent parts do not share
    /// queues.
    /// </summary>
    private static void setCarRenderQueues(GameObject car, bool isMirror)
    {
        if (car == null)
        {
            return;
        }
        //ボディ
        GameObject parts = UtilValsarel.FindPartByName(car, "Chassis", false, false, false);
        if (parts != null)
        {
            int tq;
            // Glass uses 2998 on the normal car and 2993 on the mirror.
            tq = (isMirror) ? 2993 : 2998;
            GameObject[] glassParts = UtilValsarel.FindPartsByName(parts, GlassPat, false, true, true);
            foreach (GameObject glass in glassParts)
            {
                RenderQueues.setRenderQueue(glass, tq);
            }
            GameObject[] glassPartsIrr = UtilValsarel.FindPartsByName(parts, IrrPat, false, true, true);
            foreach (GameObject glass in glassPartsIrr)
            {
                if (glass.GetComponent<Renderer>() != null)
                {
                    var mtr = glass.GetComponent<Renderer>().sharedMaterial;
                    if (mtr != null && mtr.name.StartsWith("Glass"))
                    {
                        RenderQueues.setRenderQueue(glass, tq);
                    }
                }
            }

            // Parts whose names end in "_Alphaita" use 2999 on the normal car and 2994 on the
            // mirror.
            tq = (isMirror) ? 2994 : 2999;
            GameObject[] lampParts = UtilValsarel.FindPartsByName(parts, AlphaitaRegex, false);
            foreach (GameObject lamp in lampParts)
            {
                RenderQueues.setRenderQueue(lamp, tq);
            }
            // Parts ending in "_lightADDita" use 2500 on the normal car, earlier than the glass,
            // and 2995 on the mirror.
            tq = (isMirror) ? 2995 : 2500;
            GameObject[] additaParts = UtilValsarel.FindPartsByName(parts, AdditaRegex, false);
            foreach (GameObject additaLamp in additaParts)
            {
                RenderQueues.setRenderQueue(additaLamp, tq);
            }

        }
    }
    /*#BNGR-1618 車のマテリアルのオフセット処理*/
}
