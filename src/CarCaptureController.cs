/*
 * Drives an off-screen batch job that loads car models one at a time through the game's car and
 * wheel factory services and saves PNG screenshots from a fixed set of cameras, or writes an HTML
 * and CSS gallery that links to those image files. Control runs as a state machine: `updateFunc`
 * holds the current step, `Update` calls it once per frame, and each step replaces it with the
 * next one. While an asynchronous request is pending, the step is null, so nothing runs until the
 * callback installs the next step. The flow goes from the settings GUI to the asset-bundle path
 * request and the version check, then to building the car and wheel lists. From there it either
 * loops over cars, patterns, cameras and wheels to capture images, or exports HTML. Both routes
 * end back at the settings screen.
 */
#pragma warning disable 618

using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

public class CarCaptureController : MonoBehaviour
{
    /// <summary>
    /// Put in front of wheel-capture file names, both when the images are saved and when the HTML
    /// refers to them, so the two must stay the same.
    /// </summary>
    private const string WHEEL_FILE_PREFIX = "Wheel_";

    /// <summary>
    /// Frame count after which one camera's shot counts as finished and the loop moves on.
    /// `ExportHtml` also uses this value (10) as the divisor that splits `carType` into a type
    /// index and a generation.
    /// </summary>
    private const int captureNextFrame = 10;
    /// <summary>
    /// Frame on which the screenshot is taken, counted from `ResetCapture`. It must stay below
    /// `captureNextFrame`, or `UpdateCapture` would report the shot as finished before taking it.
    /// </summary>
    private const int captureTimingFrame = 5;

    [System.Serializable]
    public class UserSettings
    {
        public enum CaptureType
        {
            Thumbnail,
            Supervision,
        };
        /// <summary>
        /// Stored as an int and compared against the `CaptureType` values. Thumbnail uses
        /// `thumbnailCameras` and turns light covers off; any other value uses `supervisionCameras`
        /// and captures every pattern and wheel.
        /// </summary>
        public int captureType = 0;
        public string saveDir = @"D:\";
        /// <summary>
        /// Comma-separated IDs. Any negative entry switches to capturing every car between
        /// `minCarId` and `maxCarId`. Entries that do not parse as integers are ignored.
        /// </summary>
        public string captureCarId = "-1";
        public string minCarId = "0";
        public string maxCarId = "999999";
        public bool isAllPattern = false;
        public bool isAllWheel = false;
        public bool isTransparent = false;
        /// <summary>
        /// Base name shared by the generated `.html` and `.css` files in `saveDir`.
        /// </summary>
        public string htmlFilename = string.Empty;
        public string htmlCarName = string.Empty;
        public List<string> htmlCarIdList = new List<string>();
        /// <summary>
        /// Car ID whose wheel images go in the HTML wheel section. When empty, that section is left
        /// out.
        /// </summary>
        public string htmlWheelCarId;
    }
    public UserSettings userSettings = new UserSettings();

    private enum ExportMode
    {
        Capture,
        Html,
    }

    private delegate void UpdateFunc();

    public GameObject[] thumbnailCameras;
    /// <summary>
    /// The HTML export lays out six images per color using camera indices 0 to 5, so it expects
    /// this array to hold six cameras in that order.
    /// </summary>
    public GameObject[] supervisionCameras = new GameObject[6];
    public GameObject[] wheelCameras = new GameObject[2];

    GameObject _guiTextObj;
    GUIText _guiText;

    Camera mainCamera;

    /// <summary>
    /// Clears the asset cache, creates the dummy service whose database supplies car and wheel
    /// records, and starts in the settings state. Every camera in the scene is deactivated, and the
    /// idle state turns the main camera back on.
    /// </summary>
    void Start()
    {
        Caching.CleanCache();
        
        bs = gameObject.AddComponent<BsConnectionDummyService>();

        // DBファイルの置き場所はデバッグ用パスを使用するようにする
        GARRIREXRacing.service.assetBundlePath.isDebugPathUsed = true;

        updateFunc = new UpdateFunc(UpdateSetting);
        mainCamera = Camera.main;
        foreach (var cam in Camera.allCameras)
        {
            cam.gameObject.SetActive(false);
        }

        // TextObject作成
        _guiTextObj = new GameObject("guiTextObj");
        // Viewport-style coordinates that put the resolution label at the top centre of the
        // screen.
        _guiTextObj.transform.localPosition = new Vector3(0.5f, 0.99f, 0);
        _guiText = _guiTextObj.AddComponent<GUIText>();
        _guiText.alignment = TextAlignment.Center;
    }

    void Update()
    {
        // Null while a factory or check request is outstanding. This keeps the step that issued
        // the request from issuing it again on the next frame.
        if (updateFunc != null)
        {
            updateFunc();
        }

        // Refreshed every frame, so the label always shows the current output resolution.
        _guiText.text = Screen.width + " x " + Screen.height;
    }

    /// <summary>
    /// Idle state. `OnGUI` draws the settings form only while `updateFunc` points to this method,
    /// and it keeps the main camera active so the scene stays visible between runs.
    /// </summary>
    void UpdateSetting()
    {
        if (mainCamera != null)
        {
            // 通常カメラのみON
            mainCamera.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// First step after a Start or Export button. It turns the main camera off so only capture
    /// cameras render, then waits on the asset-bundle path request. Success moves to
    /// `VersionCheck`; failure moves to the `Error` state with a message.
    /// </summary>
    void PathCheck()
    {
        if (mainCamera != null)
        {
            // 通常カメラOFF
            mainCamera.gameObject.SetActive(false);
        }

        updateFunc = null;

        GARRIREXRacing.service.assetBundlePath.Request(null, new AsyncCallback<object>((object o, AsyncRequestError err) =>
            {
                if (err == AsyncRequestError.None)
                {
                    updateFunc = new UpdateFunc(VersionCheck);
                }
                else
                {
                    lastErrorMsg = "AssetBUndlePath request faild.";
                    updateFunc = new UpdateFunc(Error);
                }
            }));
    }

    /// <summary>
    /// Second preparation step. The version-check callback chooses either `MakeLoadParameters` or
    /// `Error`, and `updateFunc` stays null until it runs.
    /// </summary>
    void VersionCheck()
    {
        updateFunc = null;

        GARRIREXRacing.service.assetBundleVersionCheck.Request(null, new AsyncCallback<object>((object o, AsyncRequestError err) =>
        {
            if (err == AsyncRequestError.None)
            {
                updateFunc = new UpdateFunc(MakeLoadParameters);
            }
            else
            {
                lastErrorMsg = "AssetBUndlePath request faild.";
                updateFunc = new UpdateFunc(Error);
            }
        }));
    }

    // ロード対象のパラメータを列挙する
    void MakeLoadParameters()
    {
        // Clears the lists and the car cursor, so a second run from the settings screen starts
        // from an empty list.
        loadCarParameterList.Clear();
        wheelIdList.Clear();
        loadCarIndex = 0;

        var captureIdList = new List<int>();
        // Example: "12,-1" sets `isCaptureAll` and uses the min/max range. "12,34" keeps only
        // those two IDs and uses the fixed range 0 to 999999, which lets them through the range
        // check.
        var captureidStringArray = userSettings.captureCarId.Split(',');
        bool isCaptureAll = false;
        foreach (var idStr in captureidStringArray)
        {
            int id;
            if (int.TryParse(idStr, out id))
            {
                if (id < 0)
                {
                    isCaptureAll = true;
                }

                captureIdList.Add(id);
            }
        }
        // `int.Parse` throws on text that is not a number. The min and max fields are therefore
        // only read when a negative ID has switched on range mode.
        int minId = isCaptureAll ? int.Parse(userSettings.minCarId) : 0;
        int maxId = isCaptureAll ? int.Parse(userSettings.maxCarId) : 999999;
        var htmlIdList = new int[userSettings.htmlCarIdList.Count];
        for (int i = 0; i < htmlIdList.Length; i++)
        {
            // An entry that fails to parse, including the blank one added by `Awake`, is left as
            // 0.
            int.TryParse(userSettings.htmlCarIdList[i], out htmlIdList[i]);
        }
        // Cars are added in the order the master table lists its values, not the order the IDs
        // were typed. A car with no `CarParameter` is skipped.
        var beforeArray = new BsConnectionDummyServiceDatabase.CarRecord[bs.db.masterCarTable.Count];
        bs.db.masterCarTable.Values.CopyTo(beforeArray, 0);
        for (int i = 0; i < beforeArray.Length; i++)
        {
            var recordCar = beforeArray[i];

            CarParameter carParam = bs.FindCarParameter(recordCar.id);
            if (carParam != null)
            {
                if (exportMode == ExportMode.Capture)
                {
                    if (minId <= carParam.id && carParam.id <= maxId)
                    {
                        if (isCaptureAll)
                        {
                            loadCarParameterList.Add(carParam);
                        }
                        else
                        {
                            // Every matching entry adds the car, so an ID typed twice is loaded
                            // and captured twice.
                            foreach (var id in captureIdList)
                            {
                                if (id == carParam.id)
                                {
                                    loadCarParameterList.Add(carParam);
                                }
                            }
                        }
                    }
                }
                else if (exportMode == ExportMode.Html)
                {
                    foreach (var id in htmlIdList)
                    {
                        if (carParam.id == id)
                        {
                            loadCarParameterList.Add(carParam);
                        }
                    }
                }
            }
        }

        var wheelArray = new BsConnectionDummyServiceDatabase.WheelRecord[bs.db.masterWheelRecord.Count];
        bs.db.masterWheelRecord.Values.CopyTo(wheelArray, 0);

        // Index 0 stands for "no wheel". `LoadWheel` treats ID 0 as the car's bare state, and the
        // car captures record wheel 000000 in their file names.
        wheelIdList.Add(0);
        for (int i = 0; i < wheelArray.Length; i++)
        {
            wheelIdList.Add(wheelArray[i].id);
        }

        if (exportMode == ExportMode.Capture)
        {
            updateFunc = new UpdateFunc(LoadCar);
        }
        else if (exportMode == ExportMode.Html)
        {
            // HTML export needs no loading, so the state goes straight to `End` after the files
            // are written in this same call.
            updateFunc = new UpdateFunc(End);
            ExportHtml();
        }
    }

    #region 画像取得ステートマシン

    /// <summary>
    /// Picks the camera set for the current capture type, then either finishes when every car has
    /// been processed (this also covers an empty list) or asks the car factory for the next car. On
    /// success it sets up the driver, headlights and the light cover or sticker, points to the
    /// first camera and resets the frame counter before `CaptureCar` runs.
    /// </summary>
    void LoadCar()
    {
        if (userSettings.captureType == (int)UserSettings.CaptureType.Thumbnail)
        {
            captureCameras = thumbnailCameras;
        }
        else
        {
            captureCameras = supervisionCameras;
        }

        updateFunc = null;

        // Runs once per car, after the previous car was destroyed, so its assets can be released
        // before the next load.
        Resources.UnloadUnusedAssets();

        // ロード完了していたら終了
        if (loadCarIndex >= loadCarParameterList.Count)
        {
            updateFunc = new UpdateFunc(End);
            return;
        }

        lastCallRequest = new CarFactoryService.RequestContext();
        lastCallRequest.carParameter = loadCarParameterList[loadCarIndex];
        GARRIREXRacing.service.carFactory.Request(lastCallRequest, new AsyncCallback<CarFactoryService.ResultContext>((CarFactoryService.ResultContext result, AsyncRequestError err) =>
        {
            if (err == AsyncRequestError.None)
            {
                car = result.car;
                GARRIREXRacing.service.carFactory.SetupMan(car, false);
                GARRIREXRacing.service.carFactory.SetupHeadLight(car, -1, null, -999);

                if (userSettings.captureType == (int)UserSettings.CaptureType.Thumbnail)
                {
                    GARRIREXRacing.service.carFactory.SetupLightCover(car, false);
                }
                else
                {
                    GARRIREXRacing.service.carFactory.SetupSticker(car, false);
                }
                updateFunc = new UpdateFunc(CaptureCar);
                ResetCamera();
                ResetCapture();
            }
            else
            {
                updateFunc = new UpdateFunc(Error);
            }
        }));
    }

    /// <summary>
    /// After each camera's shot has had `captureNextFrame` frames, this moves to the next camera.
    /// After the last camera it either steps to the next appearance pattern on the same car or
    /// finishes the car.
    /// </summary>
    void CaptureCar()
    {
        if (UpdateCapture())
        {
            if (NextCamera())
            {
                ResetCapture();
            }
            else
            {
                var loadCarParameter = loadCarParameterList[loadCarIndex];
                var carRecord = bs.db.masterCarTable[loadCarParameter.id];

                bool changeCar = false;
                // Works like an odometer: sticker (0 to 1), then aero, then wing (only if the car
                // has wings, otherwise color), then color. Example with `max_aero_num` 2, no wings
                // and `max_color_num` 2: (color, aero, sticker) goes (0,0,0), (0,0,1), (0,1,0),
                // (0,1,1), (1,0,0) … (1,1,1), then the car is done.
                if (userSettings.isAllPattern)
                {
                    sticker++;
                    if (sticker > 1)
                    {
                        sticker = 0;
                        aeroIndex++;
                        if (aeroIndex >= carRecord.max_aero_num)
                        {
                            if (carRecord.max_wing_num != 0)
                            {
                                wingIndex++;
                            }
                            else
                            {
                                colorIndex++;
                            }
                            aeroIndex = 0;
                        }

                        if (carRecord.max_wing_num != 0 &&
                            wingIndex >= carRecord.max_wing_num)
                        {
                            colorIndex++;
                            wingIndex = 0;
                        }

                        if (colorIndex >= carRecord.max_color_num)
                        {
                            changeCar = true;
                            colorIndex = 0;
                        }
                    }
                }
                else
                {
                    changeCar = true;
                }

                if (changeCar)
                {
                    // Before the wheel pass, the car is reset to pattern 0 with `sticker` set to
                    // 1. The wheel file names, and the HTML that links to them, therefore always
                    // record sticker 01.
                    if (userSettings.isAllWheel)
                    {
                        colorIndex = 0;
                        aeroIndex = 0;
                        wingIndex = 0;
                        sticker = 1;
                        GARRIREXRacing.service.carFactory.SetupWing(car, wingIndex, loadCarParameter.carType);
                        GARRIREXRacing.service.carFactory.SetupAero(car, aeroIndex, loadCarParameter.carType);
                        GARRIREXRacing.service.carFactory.SetupTexBlend(car, loadCarParameter.carType, aeroIndex, colorIndex);

                        if (userSettings.captureType == (int)UserSettings.CaptureType.Thumbnail)
                        {
                            GARRIREXRacing.service.carFactory.SetupLightCover(car, false);
                        }
                        ResetCamera();
                        updateFunc = new UpdateFunc(LoadWheel);
                    }
                    else
                    {
                        // Without the wheel pass the car is finished here. The pattern indices are
                        // reset so the next car starts at its first pattern.
                        DestroyObject(car);
                        colorIndex = 0;
                        aeroIndex = 0;
                        wingIndex = 0;
                        sticker = 0;
                        loadCarIndex++;

                        updateFunc = new UpdateFunc(LoadCar);
                    }
                }
                else
                {
                    // Reapplies the new pattern to the car already loaded instead of reloading it,
                    // then restarts the camera loop from camera 0.
                    GARRIREXRacing.service.carFactory.SetupWing(car, wingIndex, loadCarParameter.carType);
                    GARRIREXRacing.service.carFactory.SetupAero(car, aeroIndex, loadCarParameter.carType);
                    GARRIREXRacing.service.carFactory.SetupSticker(car, sticker != 0);
                    GARRIREXRacing.service.carFactory.SetupTexBlend(car, loadCarParameter.carType, aeroIndex, colorIndex);

                    if (userSettings.captureType == (int)UserSettings.CaptureType.Thumbnail)
                    {
                        GARRIREXRacing.service.carFactory.SetupLightCover(car, false);
                    }
                    ResetCamera();
                    ResetCapture();
                }
            }
        }
    }

    /// <summary>
    /// Switches to the wheel camera set and fits `wheelIdList[wheelIndex]` onto the current car. ID
    /// 0 clears the wheel on the spot. Any other ID is requested from the wheel factory, and the
    /// loaded wheel object is destroyed after `SetupWheel` has applied it to the car.
    /// </summary>
    void LoadWheel()
    {
        captureCameras = wheelCameras;

        var request = new WheelFactoryService.RequestContext();
        request.wheelId = wheelIdList[wheelIndex];

        // ホイール０の場合は、読み込みも何もなし
        if (request.wheelId != 0)
        {
            updateFunc = null;
            GARRIREXRacing.service.wheelFactory.Request(request, new AsyncCallback<WheelFactoryService.ResultContext>((WheelFactoryService.ResultContext result, AsyncRequestError err) =>
            {
                if (err == AsyncRequestError.None)
                {
                    GARRIREXRacing.service.carFactory.SetupWheel(car, result.wheel, null);
                    DestroyObject(result.wheel);
                    ResetCapture();
                    ResetCamera();
                    updateFunc = new UpdateFunc(CaptureCarWheel);

                }
                else
                {
                    updateFunc = new UpdateFunc(Error);
                }
            }));
        }
        else
        {
            GARRIREXRacing.service.carFactory.SetupWheel(car, null, null);
            ResetCapture();
            ResetCamera();
            updateFunc = new UpdateFunc(CaptureCarWheel);
        }
    }

    /// <summary>
    /// Same per-camera loop as `CaptureCar`, with `WHEEL_FILE_PREFIX` on the file names. After the
    /// last camera it moves to the next wheel. Once all wheels are done it destroys the car and
    /// clears every index, including `wheelIndex`, before loading the next car.
    /// </summary>
    void CaptureCarWheel()
    {
        if (UpdateCapture(WHEEL_FILE_PREFIX))
        {
            if (NextCamera())
            {
                ResetCapture();
            }
            else
            {
                bool changeCar = false;
                if (++wheelIndex >= wheelIdList.Count)
                {
                    changeCar = true;
                }

                if (changeCar)
                {
                    DestroyObject(car);
                    colorIndex = 0;
                    aeroIndex = 0;
                    wingIndex = 0;
                    sticker = 0;
                    loadCarIndex++;
                    wheelIndex = 0;

                    updateFunc = new UpdateFunc(LoadCar);
                }
                else
                {
                    updateFunc = new UpdateFunc(LoadWheel);
                }
            }
        }
    }

    /// <summary>
    /// Terminal state. Nothing advances from here, and `OnGUI` shows whatever `lastErrorMsg`
    /// currently holds.
    /// </summary>
    void Error()
    {
    }

    /// <summary>
    /// Returns to the settings screen, so another capture or export can be started without
    /// restarting.
    /// </summary>
    void End()
    {
        updateFunc = new UpdateFunc(UpdateSetting);
    }

    void ResetCapture()
    {
        captureCalled = false;
        captureTimingFrameNow = 0;
    }

    /// <summary>
    /// Called once per frame for the active camera. On frame 5 it writes the image; frames 6 to 9
    /// return false; frame 10 returns true to say the shot is done. `captureCalled` makes sure only
    /// one file is written per camera.
    /// </summary>
    bool UpdateCapture(string fileNamePrefix = "")
    {
        //----------------
        // 画像取得は一定フレームのカウントで行う
        //----------------
        ++captureTimingFrameNow;

        //--------------
        // 現在のフレームを確認
        //--------------

        if (captureTimingFrameNow >= captureTimingFrame && !captureCalled)
        {
            //----------------
            // 指定したフレームなら、スクリーンショットを撮る
            //----------------
            var filePath = GetFilePath(
                                    loadCarParameterList[loadCarIndex].id,
                                    captureCameraIndex,
                                    colorIndex,
                                    wingIndex,
                                    aeroIndex,
                                    wheelIdList[wheelIndex],
                                    sticker,
                                    fileNamePrefix);

            // The resolution label is turned off around the capture call and turned back on
            // afterwards.
            _guiTextObj.SetActive(false);

            // The transparent mode renders through the active camera into a texture. The other
            // mode saves the full screen through `Application.CaptureScreenshot`.
            if (userSettings.isTransparent)
            {
                CaptureByRenderTexture(filePath);
            }
            else
            {
                Application.CaptureScreenshot(filePath);
            }

            _guiTextObj.SetActive(true);

            captureCalled = true;
        }
        else if (captureTimingFrameNow >= captureNextFrame)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only the currently selected capture camera is used. If it has no `Camera` in its children,
    /// no file is written, but `UpdateCapture` still marks the shot as taken.
    /// </summary>
    void CaptureByRenderTexture(string filename)
    {
        // Unityのカメラ機能では透過するようなキャプチャが出来ないため、
        // 黒と白で二回レンダリングを行って差分で透過情報を作成する

        var cam = captureCameras[captureCameraIndex].GetComponentInChildren<Camera>();
        if (cam == null)
        {
            return;
        }

        int width = cam.pixelWidth;
        int height = cam.pixelHeight;
        var count = width * height;
        // Temporary 32-bit render target with a 24-bit depth buffer and 2x antialiasing, sized to
        // the camera's pixel rectangle. `ReadPixels` reads from `RenderTexture.active`, so the
        // target must be active before the renders.
        var renderTexture = RenderTexture.GetTemporary(width, height, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default, 2);
        RenderTexture.active = renderTexture;

        // 通常カメラの設定の退避
        var cameraClearFlags = cam.clearFlags;
        var cameraBackgroundColor = cam.backgroundColor;

        // 透過更新：ここから
        cam.clearFlags = CameraClearFlags.SolidColor;
        cam.targetTexture = renderTexture;

        // 背景色を黒と白でレンダリング
        var bgColorList = new Color[] { new Color(0, 0, 0), new Color(1, 1, 1) };
        var pixelsList = new Color[2][];
        // Pass 0 renders over black and pass 1 over white. The same scene rendered twice differs
        // only where the background shows through.
        for (int i = 0; i < 2; ++i)
        {
            cam.backgroundColor = bgColorList[i];
            cam.Render();

            // 書き出した画像を保持する
            var writeTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
            writeTexture.ReadPixels(new Rect(0, 0, width, height), 0, 0, false);
            writeTexture.Apply();
            pixelsList[i] = writeTexture.GetPixels();

            GameObject.Destroy(writeTexture);
        }

        // 通常の描画を用意
        cam.targetTexture = null;

        // 通常カメラの設定を元に戻す
        cam.clearFlags = cameraClearFlags;
        cam.backgroundColor = cameraBackgroundColor;
        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(renderTexture);

        // ピクセル毎の白黒の情報から透過情報を作成する
        for (int i = 0; i < count; ++i)
        {
            // The alpha comes from the red channel only. An opaque pixel has the same red in both
            // passes, so alpha is 1. Pure background changes from 0 to 1, so alpha is 0. A
            // difference of 0.4 gives alpha 0.6. The color itself is taken from the
            // black-background pass.
            var alpha = Mathf.Clamp01(1 - (pixelsList[1][i].r - pixelsList[0][i].r));
            pixelsList[0][i].a = alpha;
        }
        var alphaTexture = new Texture2D(width, height, TextureFormat.ARGB32, false);
        alphaTexture.SetPixels(pixelsList[0]);
        var texBytes = alphaTexture.EncodeToPNG();
        GameObject.Destroy(alphaTexture);
        File.WriteAllBytes(filename, texBytes);
    }

    void ResetCamera()
    {
        captureCameraIndex = 0;
        ActivateCaptureCamera(captureCameraIndex);
    }

    /// <summary>
    /// Returns false once the index passes the last camera. The index is then left equal to the
    /// array length until `ResetCamera` sets it back to 0.
    /// </summary>
    bool NextCamera()
    {
        if (++captureCameraIndex >= captureCameras.Length)
        {
            return false;
        }
        else
        {
            ActivateCaptureCamera(captureCameraIndex);

            return true;
        }
    }

    /// <summary>
    /// Keeps exactly one camera in the current set active, so each shot comes from a single view.
    /// </summary>
    void ActivateCaptureCamera(int cameraIndex)
    {
        for (int i = 0; i < captureCameras.Length; i++)
        {
            if (i == cameraIndex)
            {
                captureCameras[i].SetActive(true);
            }
            else
            {
                captureCameras[i].SetActive(false);
            }
        }
    }

    #endregion

    #region GUI

    void OnGUI()
    {
        // A new delegate made from the same instance method compares equal to the stored one. This
        // is how the GUI tells which state is current. While a request is pending (`updateFunc` is
        // null), nothing is drawn.
        if (updateFunc == new UpdateFunc(UpdateSetting))
        {
            GUILayout.BeginHorizontal();
            GUILayout.BeginVertical();
            GUILayout.Label("共通設定");
            GUILayout.Label("保存ディレクトリ");
            userSettings.saveDir = GUILayout.TextField(userSettings.saveDir);
            GUILayout.EndVertical();
            GUILayout.BeginVertical();
            GUILayout.Label("キャプチャ設定");
            GUILayout.Label("キャプチャする車ID(-1で全部、カンマ区切りで複数指定可能)");
            userSettings.captureCarId = GUILayout.TextField(userSettings.captureCarId);
            // The range fields are editable only when the ID text starts with "-", which roughly
            // matches the rule in `MakeLoadParameters` that any negative entry switches on range
            // mode.
            GUI.enabled = userSettings.captureCarId.StartsWith("-");
            GUILayout.Label("キャプチャする車IDの下限値");
            userSettings.minCarId = GUILayout.TextField(userSettings.minCarId);
            GUILayout.Label("キャプチャする車IDの上限値");
            userSettings.maxCarId = GUILayout.TextField(userSettings.maxCarId);
            GUI.enabled = true;
            GUILayout.Space(10);
            userSettings.isTransparent = GUILayout.Toggle(userSettings.isTransparent, "透過画像を生成");
            GUILayout.Space(10);
            if (GUILayout.Button("" + "StartCapture"))
            {
                // The thumbnail mode captures a single pattern per car. The other mode forces
                // every pattern and the wheel pass.
                if (userSettings.captureType == (int)UserSettings.CaptureType.Thumbnail)
                {
                    userSettings.isAllPattern = false;
                }
                else
                {
                    userSettings.isAllPattern = true;
                    userSettings.isAllWheel = true;
                }
                exportMode = ExportMode.Capture;

                updateFunc = new UpdateFunc(PathCheck);
            }
            GUILayout.EndVertical();
            GUILayout.BeginVertical();

            GUILayout.Label("HTML出力設定");
            GUILayout.Label("HTMLファイル名");
            userSettings.htmlFilename = GUILayout.TextField(userSettings.htmlFilename);
            GUILayout.Label("車名");
            userSettings.htmlCarName = GUILayout.TextField(userSettings.htmlCarName);
            GUILayout.Label("出力する車ID");
            for (int i = 0; i < userSettings.htmlCarIdList.Count; i++)
            {
                userSettings.htmlCarIdList[i] = GUILayout.TextField(userSettings.htmlCarIdList[i]);
            }
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("+"))
            {
                userSettings.htmlCarIdList.Add(string.Empty);
            }
            // The button is drawn and checked first, so a click on an empty list does nothing.
            if (GUILayout.Button("-") && userSettings.htmlCarIdList.Count > 0)
            {
                userSettings.htmlCarIdList.RemoveAt(userSettings.htmlCarIdList.Count - 1);
            }
            GUILayout.EndHorizontal();
            GUILayout.Label("ホイール出力する車ID(空で出力しない)");
            userSettings.htmlWheelCarId = GUILayout.TextField(userSettings.htmlWheelCarId);

            if (GUILayout.Button("" + "ExportHtml"))
            {
                exportMode = ExportMode.Html;

                updateFunc = new UpdateFunc(PathCheck);
            }
            GUILayout.EndHorizontal();
        }
        else if (updateFunc == new UpdateFunc(Error))
        {
            GUILayout.Label("Error:" + lastErrorMsg);
        }
        else if (updateFunc == new UpdateFunc(LoadCar))
        {
            if (lastCallRequest != null)
            {
                GUILayout.Label("TrayLoadCarId:" + lastCallRequest.carParameter.id);
            }
        }
    }

    #endregion

    #region ファイル操作

    /// <summary>
    /// Joins `saveDir` with the name from `GetFileName`. The directory text is used exactly as
    /// typed.
    /// </summary>
    private string GetFilePath(int carId, int cameraIndex, int colorIndex, int wingIndex, int aeroIndex, int wheelId, int sticker, string fileNamePrefix = "")
    {
        var save_path = Path.Combine(userSettings.saveDir, GetFileName(carId, cameraIndex, colorIndex, wingIndex, aeroIndex, wheelId, sticker, fileNamePrefix));

        return save_path;
    }

    private string GetFileName(int carId, int cameraIndex, int colorIndex, int wingIndex, int aeroIndex, int wheelId, int sticker, string fileNamePrefix = "")
    {
        // Numbers are zero-padded to a fixed width. For example, car 42, camera 3, color 1, wing
        // 0, aero 2, wheel 0, sticker 1 gives
        // `Car000042_Camera03_Color01_Wing00_Aero02_Wheel000000_Sticker01.png`. Values wider than
        // the padding are written in full.
        string file_name = fileNamePrefix + "Car" + carId.ToString("d6") +
            "_Camera" + cameraIndex.ToString("d2") +
            "_Color" + colorIndex.ToString("d2") +
            "_Wing" + wingIndex.ToString("d2") +
            "_Aero" + aeroIndex.ToString("d2") +
            "_Wheel" + wheelId.ToString("d6") +
            "_Sticker" + sticker.ToString("d2") + ".png";

        return file_name;
    }

    #endregion

    #region HTML出力

    /// <summary>
    /// Writes a stylesheet and a page into `saveDir`. The page reuses `GetFileName`, so the images
    /// are expected in the same directory under names built from the same indices. It relies on
    /// `loadCarParameterList` and `wheelIdList`, which `MakeLoadParameters` has just filled.
    /// </summary>
    private void ExportHtml()
    {
        var mousaiFile = Path.Combine(userSettings.saveDir, userSettings.htmlFilename + ".css");
        var mousai =
            @"body
                {
                     margin:0px;          /* ページ全体のmargin */
                     padding:0px;         /* ページ全体のpadding */
                     text-align:center;   /* 下記のautoに未対応用のセンタリング */
                }

                table   {margin-left:auto;margin-right:auto;}
                caption {margin-left:auto;margin-right:auto;}
                hr {page-break-after: always;}

                #maina
                {
                    margin-left:auto;    /* 左側マージンを自動的に空ける */
                    margin-right:auto;   /* 右側マージンを自動的に空ける */
                    text-align:left;     /* 中身を左側表示に戻す */
                    width:930px;         /* 幅を決定する */
                }

                .capture
                {
	                width:300px;
                }
                .capture_wheel 
                {
	                width:225px;
                }";
        // Overwrites any existing file with the same name.
        File.WriteAllText(mousaiFile, mousai);

        var htmlFile = Path.Combine(userSettings.saveDir, userSettings.htmlFilename + ".html");
        var html =
@"<!DOCTYPE html>
                <html>
                <head>
	                <meta charset=""UTF-8"">
	                <link rel=stylesheet type=""text/css"" href=""" + userSettings.htmlFilename + @".css"" />  
	                <title>" + userSettings.htmlCarName + @"</title>
                </head>
                <body><font size=6><div id=""main"">";
        html += "<p>" + userSettings.htmlCarName + "</p>";

        foreach (var carParam in loadCarParameterList)
        {
            //--------
            // サフィックス名（ベーシック、ストライプ、ウィング、レーシング）
            //--------
            var typeNameArray = new string[] { "ベーシック", "ストライプ", "ウィング", "レーシング" };
            var typeSuffixArray = new string[] { " Type-A", " Type-B", " Type-C", " Type-D" };

            //--------
            // エアロ、ウィングを換えて全部のパターンを列挙
            //--------
            var wingIndex = 0;
            var aeroIndex = 0;
            int max;
            // The remainder picks the type. Index 2 steps through wings, index 3 steps through
            // aero parts, and any other type has one pattern. Example: `carType` 12 gives index 2
            // and generation 12 / 10 + 1 = 2.
            switch (carParam.carType % captureNextFrame)
            {
                case 2: // ウィング型
                    max = carParam.maxWingNum;
                    break;
                case 3: // エアロ型
                    max = carParam.maxAeroNum;
                    break;
                default:
                    max = 1;
                    break;
            }
            for (int z = 0; z < max; z++)
            {
                html += "<hr>";
                string typeSuffix = string.Empty;
                // A suffix is added only when the car has aero or wing variants. It is chosen by
                // whichever of the two indices is currently advancing.
                if (carParam.maxAeroNum != 0 || carParam.maxWingNum != 0)
                {
                    typeSuffix = typeSuffixArray[Math.Max(wingIndex, aeroIndex)];
                }

                //--------
                // カラータイプを列挙
                //--------
                for (int color = 0; color < carParam.maxColorNum; color++)
                {
                    // An `<hr>` goes before every even color after the first. Because the
                    // stylesheet sets `hr` to force a page break, each printed page holds two
                    // color tables.
                    if (color != 0 && color % 2 == 0)
                    {
                        html += "<hr>";
                    }

                    var typeName = typeNameArray[carParam.carType % captureNextFrame];

                    string generation = (carParam.carType / captureNextFrame + 1).ToString();

                    string caption = userSettings.htmlCarName + " " +
                                        typeName + generation +
                                        typeSuffix + " カラータイプ" + color.ToString("d2");

                    html += @"
                    <table>
	                    <caption>
		                    <strong>" + caption + @"</strong>
	                    </caption>
	                    <tbody>
	                    <tr>
		                    <th><img class=""capture"" src=""" + GetFileName(carParam.id, 0, color, wingIndex, aeroIndex, 0, 1, string.Empty) + @"""/></th>
		                    <td><img class=""capture"" src=""" + GetFileName(carParam.id, 1, color, wingIndex, aeroIndex, 0, 1, string.Empty) + @"""/></td>
		                    <td><img class=""capture"" src=""" + GetFileName(carParam.id, 2, color, wingIndex, aeroIndex, 0, 1, string.Empty) + @"""/></td>
	                    </tr>
	                    <tr>
		                    <th><img class=""capture"" src=""" + GetFileName(carParam.id, 4, color, wingIndex, aeroIndex, 0, 1, string.Empty) + @"""/></th>
		                    <td><img class=""capture"" src=""" + GetFileName(carParam.id, 5, color, wingIndex, aeroIndex, 0, 1, string.Empty) + @"""/></td>
		                    <td><img class=""capture"" src=""" + GetFileName(carParam.id, 3, color, wingIndex, aeroIndex, 0, 1, string.Empty) + @"""/></td>
	                    </tr>
	                    </tbody>	
                    </table>
                    ";
                }

                //--------
                // インデックスをインクリメントして次のパターンへ
                //--------
                switch (carParam.carType % captureNextFrame)
                {
                    case 2:
                        wingIndex++;
                        break;
                    case 3:
                        aeroIndex++;
                        break;
                }
            }
        }

        //--------
        // ホイールのこと
        //--------
        if (!string.IsNullOrEmpty(userSettings.htmlWheelCarId))
        {
            html += "<hr>";
            int wheelCarId;
            // If the text does not parse, the ID is 0 and the image names use car 000000.
            int.TryParse(userSettings.htmlWheelCarId, out wheelCarId);
            string caption = "ホイール全パターン";

            html += @"<strong>" + caption + @"</strong>";
            html += @"<table><tbody>";
            html += "<tr>";
            // Every fourth image starts a new table row. Every 28th image also closes the table
            // and starts a new one after an `<hr>`, which gives seven rows of four per page.
            for (int i = 0; i < wheelIdList.Count; i++)
            {
                if (i != 0)
                {
                    if (i % 28 == 0)
                    {
                        html += "</tr>";
                        html += @"</tbody></table>";
                    }

                    if (i % 28 == 0)
                    {
                        html += "<hr>";
                        html += @"<table><tbody>";
                        html += "<tr>";
                    }

                    if (i % 4 == 0)
                    {
                        html += "</tr>";
                    }

                    if (i % 4 == 0)
                    {
                        html += "<tr>";
                    }
                }

                html += @"<th><img class=""capture_wheel"" src=""" + GetFileName(wheelCarId, 0, 0, 0, 0, wheelIdList[i], 1, WHEEL_FILE_PREFIX) + @"""/></th>";
            }
            html += "</tr>";
            html += @"</tbody></table>";
        }

        html +=
        @"</div></font></body>
                  </html>";

        File.WriteAllText(htmlFile, html);
    }

    #endregion

    #region 車Load補助

    /// <summary>
    /// Current step of the state machine. It is replaced only by the step methods, their async
    /// callbacks and the GUI buttons.
    /// </summary>
    UpdateFunc updateFunc;
    int loadCarIndex;
    /// <summary>
    /// Kept so `OnGUI` can show which car ID is being loaded while the `LoadCar` state is current.
    /// </summary>
    CarFactoryService.RequestContext lastCallRequest;
    int captureTimingFrameNow;
    bool captureCalled;
    int captureCameraIndex;
    /// <summary>
    /// Points to `thumbnailCameras`, `supervisionCameras` or `wheelCameras`, depending on the
    /// phase. `ResetCamera` and `NextCamera` index into whichever set it currently holds.
    /// </summary>
    GameObject[] captureCameras;
    GameObject car;
    /// <summary>
    /// `colorIndex`, `sticker`, `wingIndex` and `aeroIndex` describe the pattern now applied to
    /// `car` and go straight into the saved file names. They must be reset together whenever a new
    /// car is loaded.
    /// </summary>
    int colorIndex;
    int sticker;
    int wingIndex;
    int aeroIndex;
    /// <summary>
    /// Index into `wheelIdList`, not a wheel ID. It stays 0 during pattern captures, so those files
    /// record wheel 000000.
    /// </summary>
    int wheelIndex;
    BsConnectionDummyService bs;
    ExportMode exportMode;

    string lastErrorMsg = string.Empty;
    List<CarParameter> loadCarParameterList = new List<CarParameter>();
    List<int> wheelIdList = new List<int>();

    #endregion

    /// <summary>
    /// The label object was created separately from this component, so it is destroyed here along
    /// with it.
    /// </summary>
    void OnDestroy()
    {
        if (_guiTextObj != null)
        {
            Destroy(_guiTextObj);
        }
    }

    void Awake()
    {
        // Gives the HTML form one empty ID field from the start. `Awake` runs before `Start` and
        // before the first `OnGUI`.
        userSettings.htmlCarIdList.Add(string.Empty);
    }
}
