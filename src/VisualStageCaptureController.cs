/*
 * A debug controller for a car scene. An on-screen GUI edits the car id and part indices, loads
 * that car through the car factory service and applies stage lighting presets, and pressing C
 * writes a screenshot. Awake adds a dummy connection service and starts the asset bundle path and
 * version requests. Update binds the tagged skybox to the main camera every frame. editMode gates
 * the whole GUI: a Load with a known car hides it, and Gesture_onDoubleTapE toggles it.
 */
using UnityEngine;

public class VisualStageCaptureController : MonoBehaviour
{
#region Types

    /// <summary>
    /// 編集モード
    /// 編集では表示可能　表示では編集不可
    /// </summary>
    public enum EditMode
    {
        Edit = 0,
        Hide
    }

#endregion

#region Inspectors

    public EditMode editMode;

    /// <summary>
    /// Replaced in Awake by a newly added component, so a value set in the Inspector is not kept.
    /// </summary>
    [SerializeField]
    private BsConnectionDummyService bs;

    /// <summary>
    /// 車ID
    /// </summary>
    public int carId = 0;

    /// <summary>
    /// 色インデックス
    /// </summary>
    public int carColorIndex = 0;

    /// <summary>
    /// ウィングインデックス
    /// </summary>
    public int wingIndex = 0;

    /// <summary>
    /// エアロインデックス
    /// </summary>
    public int aeroIndex = 0;

    /// <summary>
    /// ホイールID
    /// </summary>
    public int wheelId = 0;

    public bool enableCarLight;

    /// <summary>
    /// ステージのライティングのプリセットインデックス
    /// </summary>
    public int applyStagePreset = 0;

    /// <summary>
    /// スクリーンショットを透明にするかどうか
    /// </summary>
    public bool isTranparentCapture = false;

    /// <summary>
    /// スクリーンショットの出力先
    /// </summary>
    public string captureOutputPath = "D:\\hoge.png";

    /// <summary>
    /// スクリーンショットの拡大率
    /// </summary>
    public int captureOutputScale = 2;

#endregion

    private void Gesture_onDoubleTapE(Vector2 pos)
    {
        // Taps in the left third are ignored. Screen.width / 3 is integer division, so at a width
        // of 1920 any x below 640 is dropped.
        if (pos.x < Screen.width / 3)
        {
            return;
        }

        if (editMode == EditMode.Edit)
        {
            editMode = EditMode.Hide;
        }
        else if(editMode == EditMode.Hide)
        {
            editMode = EditMode.Edit;
        }
    }

    private void Awake()
    {
        // The Load button looks up car parameters through this component.
        bs = gameObject.AddComponent<BsConnectionDummyService>();

        // GARRIREXRacingはテストシーンに置くわけにもいかないのでギミックでDLしとく
        if (GARRIREXRacing.instance != null)
        {
            // データ作るだけでダウンロード開始できない場合、デバッグ用のパスを使う
            GARRIREXRacing.service.assetBundlePath.isDebugPathUsed = true;
            // Both requests pass a null context and a null callback, so their results are not
            // handled here.
            GARRIREXRacing.service.assetBundlePath.Request(null, null);

            GARRIREXRacing.service.assetBundleVersionCheck.Request(null, null);
        }
    }

    // Use this for initialization
    private void Start()
    {

    }

    // Update is called once per frame
    private void Update()
    {
        // Stage_Skyboxにはスクリプトをつけるようにしておく
        GameObject skybox = GameObject.FindGameObjectWithTag("Stage_Skybox");
        // Repeated every frame: the skybox is looked up by tag, given a CustomSkyBox if it has
        // none, and bound to the current main camera.
        if (skybox != null)
        {
            CustomSkyBox csb = skybox.GetComponent<CustomSkyBox>();
            if (csb == null)
            {
                csb = skybox.AddComponent<CustomSkyBox>();
            }

            csb.attachedCamera = Camera.main;
        }

        // GetKeyDown fires once per press, so holding C captures only one image.
        if (Input.GetKeyDown(KeyCode.C))
        {
            if (isTranparentCapture)
            {
                CaptureUtils.TransparentCapture(captureOutputPath, captureOutputScale, Camera.main);
            }
            else
            {
                Application.CaptureScreenshot(captureOutputPath, captureOutputScale);
            }
        }
    }

    /// <summary>
    /// Keeps the old value when the text is not an integer. Typing "12a" leaves the number
    /// unchanged until the field parses again.
    /// </summary>
    private static int ParseOrKeep(string text, int current)
    {
        int value;
        return int.TryParse(text, out value) ? value : current;
    }

    private void OnGUI()
    {
        // OnGUI redraws and re-parses every field on each call, and nothing is drawn in Hide.
        if (editMode == EditMode.Edit)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("CarID:");
            carId = ParseOrKeep(GUILayout.TextField(carId.ToString()), carId);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("色インデックス:");
            carColorIndex = ParseOrKeep(GUILayout.TextField(carColorIndex.ToString()), carColorIndex);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("ウィングインデックス:");
            wingIndex = ParseOrKeep(GUILayout.TextField(wingIndex.ToString()), wingIndex);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("エアロインデックス:");
            aeroIndex = ParseOrKeep(GUILayout.TextField(aeroIndex.ToString()), aeroIndex);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("ホイールID:");
            wheelId = ParseOrKeep(GUILayout.TextField(wheelId.ToString()), wheelId);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            enableCarLight = GUILayout.Toggle(enableCarLight, "ヘッドライト映り込み:");
            GUILayout.EndHorizontal();

            if (GUILayout.Button("\nLoad\n"))
            {
                // サンプルアプリケーションにひもづく車を取得
                CarParameter cp = bs.FindCarParameter(carId);

                // An unknown id changes nothing and leaves the GUI open.
                if (cp != null)
                {
                    cp.colorIndex = carColorIndex;
                    cp.wingIndex = wingIndex;
                    cp.aeroIndex = aeroIndex;
                    // wheelId is stored as the wheel index.
                    cp.wheelIndex = wheelId;

                    if (GARRIREXRacing.instance != null)
                    {
                        var body_req = new CarFactoryService.RequestContext();
                        body_req.carParameter = cp;

                        // Asynchronous: the car arrives in this callback, after editMode has
                        // already switched to Hide.
                        GARRIREXRacing.service.carFactory.Request(body_req, (CarFactoryService.ResultContext resultContext, AsyncRequestError error) =>
                        {
                            if (error == AsyncRequestError.Success)
                            {
                                CarScript source = resultContext.car.GetComponent<CarScript>();

                                // ライトコンポーネントをアタッチ
                                if (source != null && source.driftPivot != null && enableCarLight)
                                {
                                    CarLighting cl = resultContext.car.AddComponent<CarLighting>();
                                    cl.CreateSpotLight(source.driftPivot, enableCarLight);
                                }
                            }
                        });
                    }

                    // Hides the GUI even when no service instance exists and nothing was
                    // requested.
                    editMode = EditMode.Hide;
                }
            }

            GUILayout.BeginHorizontal();
            GUILayout.Label("適用するモデルプリセット:");
            applyStagePreset = ParseOrKeep(GUILayout.TextField(applyStagePreset.ToString()), applyStagePreset);
            GUILayout.EndHorizontal();

            if (GUILayout.Button("プリセット適用"))
            {
                // Uses the first StageRenderSetting found in the scene. Without one, the button
                // does nothing.
                StageRenderSetting srs = GameObject.FindObjectOfType<StageRenderSetting>();

                if (srs != null)
                {
                    srs.ApplyPresetParameter(applyStagePreset);
                }
            }

            // Read only when C is pressed, to choose between the transparent and the standard
            // capture.
            isTranparentCapture = GUILayout.Toggle(isTranparentCapture, "背景を透過する");

            // デバッグ用キャプチャー指示
            GUILayout.Label("CキーでインスペクタのCaptureOutputPathにスクショが出力できます");
        }
    }
}
