/*
 * Drives a test garage scene with an immediate-mode GUI for loading a car by ID, changing its
 * dress-up parts and wheels, and testing effects and wheel alignment. Awake and Start prepare
 * shared state, clear the scene's other root objects, attach a GarageManager and request wheel
 * asset bundles. Update waits for a loaded car, collects its reflective parts, hooks a double-tap
 * gesture once the garage exists, and applies lens-flare changes. OnGUI switches between the Load,
 * ChangeParam and Hide modes, sends edits to GarageManager, and publishes the panel rectangle to
 * GarageCameraController.guiRect every pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;

public class GarageTuningController : MonoBehaviour
{
	/// <summary>
	/// Extra panel height in ChangeParam mode, added when the AI setting rows are visible, which is
	/// always here: 440 + 30 = 470.
	/// </summary>
	private const int MINHEIGHT = 30;

	/// <summary>
	/// Layout options are built once and reused on every OnGUI pass.
	/// </summary>
	private static readonly GUILayoutOption MaxWid40 = GUILayout.MaxWidth(40);
	private static readonly GUILayoutOption MaxWid70 = GUILayout.MaxWidth(70);
	private static readonly GUILayoutOption MinWid50 = GUILayout.MinWidth(50);
	private static readonly GUILayoutOption MinWid100 = GUILayout.MinWidth(100);

	/// <summary>
	/// When true, Start destroys every root object except the BNGRacing instance, this object and
	/// objects tagged GarageCamera.
	/// </summary>
	public bool isInitialClean = true;

	// ドレスアップ関連
	public int carId;
	public int carColorIndex;
	/// <summary>
	/// Only values of 1000 or more, or negative values, are accepted from the wheel picker; the
	/// default -1 is still added to the wheel request list in Start.
	/// </summary>
	public int wheelId = -1;
	public int[] extraWheelIds = new int[0];
	public int wingIndex;
	public int aeroIndex;
	public bool stickerOn = true;
	public int garageId = 1;
	/// <summary>
	/// Not read anywhere in this class.
	/// </summary>
	public string loadWheelIndex = "0";

	// 車タイプ関連
	public bool overrideCarType;
	/// <summary>
	/// Encodes two numbers: carType / 10 is the number typed in the field and carType % 10 is the
	/// type index cycled by the button, so 53 means 5 and type 3.
	/// </summary>
	public int carType;

	private Rect guiRect = new Rect(0, 0, 0, 0);
	private GarageManager garageManager;
	private bool setedCallback = false;

	/// <summary>
	/// Starts as Load, the first enum value, so the load panel is shown first.
	/// </summary>
	private EditMode _editMode;
	private EditMode editMode
	{
		get { return this._editMode; }
		set { this._editMode = value; }
	}

	/// <summary>
	/// Starts as Current. It keeps its value when the user goes back to Load, so the next
	/// ChangeParam visit reopens the last sub panel.
	/// </summary>
	private ChangeParamSubMode changeParamSubMode;

	private CarParameter currentCarParam;

	// CubemapMakerParameter（キューブマップ生成のパラメータ）
	private static readonly int[] cubesizes = new int[4];
	private static readonly string[] cubesizeStrs = new string[4];

	[Serializable]
	public class CubemapMakerParameter {
		public bool cubemapMaker;
		public string ImageFolder = string.Empty;
		public int cubesizeIndex = 1;
		public bool ShowMirrorBall;
		public GameObject CubemapCamerasPrefab;
		public GameObject MirrorBallPrefab;
	}
	public CubemapMakerParameter cubemapMakerParameter = new CubemapMakerParameter();

	/// <summary>
	/// Holds the first instance's parameter object, so later instances reuse it and keep its values
	/// instead of their own serialized ones.
	/// </summary>
	private static CubemapMakerParameter cubemapMakerParameterStatic = null;

	private BsConnectionDummyService bs;
	/// <summary>
	/// Last lens-flare state sent to GarageManager; Update compares it with enableLensflare to spot
	/// a toggle change.
	/// </summary>
	private bool prevEnableLensflare;
	public bool enableMirrorFloor = true;
	public bool enableLensflare = true;

	private Texture yukaTex;

	private const int cubesize0 = 128;

	void Awake() {

		// Raised for the whole life of this component and lowered again in OnDestroy.
		BNGRacing.isTestGarage = true;

		RaceTuningController.clearNums();

		// Shader.Find returns null for names it cannot find, so these entries may be null.
		this.newRefShaders[0] = Shader.Find("Reflective/Diffuse");
		this.newRefShaders[1] = Shader.Find("Custom/RefRollingCubemap");

		// Synced before the first Update so it doesn't see a false change and call
		// SetLensflareEnable before garageManager exists.
		prevEnableLensflare = this.enableLensflare;

		this.bs = base.gameObject.AddComponent<BsConnectionDummyService>();

		// Worked example: i = 2 gives 128 << 2 = 512, stored as 512 and "512".
		for (int i = 0; i < GarageTuningController.cubesizes.Length; i++) {
			int js = cubesize0 << i;
			GarageTuningController.cubesizes[i] = js;
			GarageTuningController.cubesizeStrs[i] = js.ToString();
		}

		// The first Awake stores this instance's parameters; any later Awake replaces its own with
		// the stored object.
		if (cubemapMakerParameterStatic == null) {
			cubemapMakerParameterStatic = this.cubemapMakerParameter;
		} else {
			this.cubemapMakerParameter = cubemapMakerParameterStatic;
		}
	}

	void Start() {
		// Clears Unity's asset bundle cache before the bundle path and version requests go out.
		Caching.CleanCache();

		BNGRacing.service.assetBundlePath.Request(null, null);
		BNGRacing.service.assetBundleVersionCheck.Request(null, null);

		if (this.isInitialClean) {
			// Runs before GarageManager is added, so the manager's objects are not among those
			// destroyed.
			GameObject[] gos = UtilValsarel.FindTopGameObjects();
			foreach (GameObject go in gos) {
				if (go != BNGRacing.instance.gameObject && go != base.gameObject && go.tag != "GarageCamera") {
					GameObject.Destroy(go);
				}
			}
		}

		garageManager = this.gameObject.AddComponent<GarageManager>();

		this.garageManager.enableDraw = true;
		this.garageManager.enableMirrorFloor = this.enableMirrorFloor;

		//キューブマップ作成のメーカーのためのアセットを設定する
		BNGRacing.instance.CubemapCamerasPrefab = this.cubemapMakerParameter.CubemapCamerasPrefab;
		BNGRacing.instance.MirrorBallPrefab = this.cubemapMakerParameter.MirrorBallPrefab;

		//現在の車が使用しているホイールIDと、選択可能なホイールIDをリストに登録し、
		//UtilMuGUI.initWheel()で必要なアセットバンドルをリクエストする
		List<int> extraWheels = new List<int>();
		// The current wheel goes first, then the extra IDs. With wheelId 12 and extras {1001,
		// 1002} the request is {12, 1001, 1002}.
		extraWheels.Add(this.wheelId);
		extraWheels.AddRange(this.extraWheelIds);
		StartCoroutine(UtilMuGUI.initWheel(extraWheels.ToArray()));
	}

	void Update() {
		// Refreshed every frame because GarageManager may replace its wheels whenever a car loads.
		this.carWheels = this.garageManager.carWheels;

		// The Load button sets this to 2, so one frame passes before polling starts. At 1 it stays
		// at 1 and polls getNormalCar each frame until a car exists, then drops to 0 and scans
		// once.
		if (loadCounter > 1) loadCounter--;
		else if (loadCounter == 1) {
			GameObject car = this.garageManager.getNormalCar();
			if (car != null) {
				loadCounter = 0;

				garageManager.SetLensflareEnable(enableLensflare);

				GameObject[] parts = UtilValsarel.GetFineParts(car, true);
				foreach (GameObject part in parts) {
					Shader shader = part.GetComponent<Renderer>().sharedMaterial.shader;
					// Matches shader names beginning with any of the three prefixes, so
					// "Reflective/Diffuse" matches and "Custom/Other" doesn't.
					if (Regex.IsMatch(shader.name, "^(Custom/RefRollingCubemap|Custom/ReflectiveDiffuse|Reflective/)")) {
						this.refParts.Add(part);
						this.obj2shader.Add(part, shader);
						// Keeps the first reflective shader name found after a load.
						if (this.oldRefShaderName == string.Empty) {
							this.oldRefShaderName = shader.name;
						}
					}
				}
			}
		}

		// setedCallback makes the double-tap handler subscribe only once, on the first frame the
		// garage exists, and sets the Free camera at the same moment.
		if (this.garageManager.garage != null && !this.setedCallback) {
			IT_Gesture.onDoubleTapE += this.Gesture_onDoubleTapE;
			this.setedCallback = true;
			this.garageManager.cameraMode = GarageCameraController.CameraMode.Free;
		}

		if (this.prevEnableLensflare != this.enableLensflare) {
			this.prevEnableLensflare = this.enableLensflare;
			this.garageManager.SetLensflareEnable(this.enableLensflare);
		}
	}

	private void Gesture_onDoubleTapE(Vector2 pos) {
		// Taps in the left third of the screen are ignored. On a 1920-wide screen that means x <
		// 640, using integer division.
		if (pos.x < Screen.width / 3) {
			return;
		}
		// A double tap only brings the panel back from Hide; in the other modes it does nothing.
		if (this.editMode == EditMode.Hide) {
			this.editMode = EditMode.ChangeParam;
		}
	}

	void OnGUI() {
		// GUI.skin is shared by all OnGUI code, so these overrides are set to 0 and true again at
		// the end of this method.
		GUI.skin.button.fixedHeight = 30f;
		GUI.skin.textField.fixedHeight = 30f;
		GUI.skin.toggle.fixedHeight = 30f;
		GUI.skin.button.stretchWidth = false;
		GUI.skin.label.stretchWidth = false;
		GUI.skin.toggle.stretchWidth = false;

		// Reset on each pass so Hide mode publishes an empty rectangle.
		this.guiRect = new Rect(0, 0, 0, 0);

		if (this.editMode == EditMode.Load) {
			// Integer arithmetic: on 1920x1080 the panel is 1152 by 864, placed at (20, 20).
			guiRect = new Rect(20, 20, (Screen.width * 3) / 5, (Screen.height * 4) / 5);
			GUI.BeginGroup(guiRect);

			GUILayout.BeginHorizontal();
			GUILayout.Label("CarID:");
			// parseIntOr keeps the old value while the text can't be parsed.
			this.carId = parseIntOr(GUILayout.TextField(this.carId.ToString(), MaxWid70), this.carId);
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.Label("色インデックス:");
			this.carColorIndex = parseIntOr(GUILayout.TextField(this.carColorIndex.ToString(), MaxWid70), this.carColorIndex);
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.Label("ウィングインデックス:");
			this.wingIndex = parseIntOr(GUILayout.TextField(this.wingIndex.ToString(), MaxWid70), this.wingIndex);
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.Label("エアロインデックス:");
			this.aeroIndex = parseIntOr(GUILayout.TextField(this.aeroIndex.ToString(), MaxWid70), this.aeroIndex);
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			int tmpWheelId = UtilMuGUI.ButtonLRWheel(this.wheelId, "ホイールID:", 18);
			// Wheel IDs from 0 to 999 are ignored and wheelId keeps its value.
			if (1000 <= tmpWheelId || tmpWheelId < 0) {
				this.wheelId = tmpWheelId;
			}
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			GUILayout.Label("車タイプを強制上書き:");
			this.overrideCarType = GUILayout.Toggle(this.overrideCarType, "");
			GUILayout.EndHorizontal();

			// Greys out the car-type row unless the override is on; GUI.enabled is set to true
			// again after the row.
			GUI.enabled = this.overrideCarType;
			GUILayout.BeginHorizontal();
			GUILayout.Label("　車タイプセット:");
			int carTypePartsInCarId = this.carType / 10;
			int carTypeInCarId;
			// When the text can't be parsed, TryParse sets carTypeInCarId to 0, so an empty field
			// makes the tens part 0.
			Int32.TryParse(GUILayout.TextField(carTypePartsInCarId.ToString(), MaxWid40), out carTypeInCarId);
			int tmpCarType = this.carType % 10;
			int carTypeBottom = tmpCarType;
			GUILayout.Space(20);
			// Each press moves the ones digit forward and wraps 9 back to 0. With carType 53, one
			// press gives 54.
			if (GUILayout.Button("車タイプ切替 " + CarColor.CarTypeNames10[carTypeBottom], GUILayout.MaxWidth(160))) {
				carTypeBottom = (carTypeBottom + 1) % 10;
			}

			// The new value is written only when the override is on, because the disabled row
			// still runs this code.
			if (this.overrideCarType) {
				tmpCarType = carTypeBottom;
				this.carType = carTypeInCarId * 10 + tmpCarType;
			}
			GUILayout.EndHorizontal();
			GUI.enabled = true;

			if (GUILayout.Button("Load", MinWid100)) {
				// If no parameter is found for the ID, nothing happens and the panel stays in Load
				// mode.
				this.currentCarParam = this.bs.FindCarParameter(this.carId);
				if (this.currentCarParam != null) {
					this.currentCarParam.colorIndex = this.carColorIndex;
					this.currentCarParam.wingIndex = this.wingIndex;
					this.currentCarParam.aeroIndex = this.aeroIndex;
					this.currentCarParam.wheelIndex = this.wheelId;
					if (this.overrideCarType) {
						this.currentCarParam.carType = this.carType;
					}
					this.currentCarParam.removeSticker = !this.stickerOn;

					// alignEdited turns on once the Align section has been opened;
					// RaceTuningController.fixNums then receives this car's wheelAlign before
					// loading.
					if (this.alignEdited) {
						RaceTuningController.fixNums(this.currentCarParam.wheelAlign);
					}
					garageManager.LoadCar(this.currentCarParam);
					// Lets Update rescan the new car's reflective parts a frame later.
					this.loadCounter = 2;

					this.refParts.Clear();
					this.prevRefShaderNum = this.refShaderNum = 0;

					//ドレスアップ画面へ移行
					this.editMode = EditMode.ChangeParam;
				}
			}

			GUILayout.BeginHorizontal();
			GUILayout.Label("ガレージID:");
			this.garageId = parseIntOr(GUILayout.TextField(this.garageId.ToString(), MaxWid70), this.garageId);
			GUILayout.EndHorizontal();
			if (GUILayout.Button("ガレージロード", MinWid100)) {
				garageManager.LoadGarage(this.garageId);
			}

			GUILayout.Space(20);

			GUILayout.BeginHorizontal();
			this.stickerOn = GUILayout.Toggle(this.stickerOn, "ステッカーON（前もって）");
			GUILayout.EndHorizontal();

			this.showAlign = GUILayout.Toggle(this.showAlign, "Align...");
			if (this.showAlign) {
				// Opening the section marks the alignment as edited until the user goes back from
				// ChangeParam.
				this.alignEdited = true;
				RaceTuningController.showAlignGUI(GUILayout.MaxWidth(50));
			}
			
			GUI.EndGroup();

			GUILayout.Space(40);

		} else if (this.editMode == EditMode.ChangeParam) {

			bool AISettingVisible = true;
			int AISettingAdd = AISettingVisible ? MINHEIGHT : 0;

			int width = 500;
			int height = 440 + AISettingAdd; 
			// Anchored to the bottom-left corner: on a 1080-high screen the 500x470 panel starts
			// at y = 610.
			this.guiRect = new Rect(40, Screen.height - height, width, height);
			GUI.BeginGroup(guiRect);
			// The Current and DressUp panels need a loaded parameter; the AdjustmentTest panel
			// below is outside this check.
			if (this.currentCarParam != null) {
				if (this.changeParamSubMode == ChangeParamSubMode.Current) {

					// Going back also clears both alignment flags, so fixNums is skipped on the
					// next Load unless Align is opened again.
					if (GUILayout.Button("戻る", MinWid100)) {
						this.editMode = EditMode.Load;

						this.showAlign = false;
						this.alignEdited = false;
					}

					if (AISettingVisible) {
						GUILayout.Space(10);
						GUILayout.BeginHorizontal();
						if (GUILayout.Button("UI隠す", MinWid100)) {
							editMode = EditMode.Hide;
						}
						GUILayout.Space(10);
						string carStr = string.Empty;
						GameObject normalCar = garageManager.getNormalCar();
						if (normalCar != null) {
							// With the override on and carType 53 this reads "Car=<id> → 5"
							// followed by CarTypeNames[3].
							carStr = "Car=" + this.currentCarParam.id + (this.overrideCarType ? " → " + carType / 10 + CarColor.CarTypeNames[carType % 10] : "");
						} else {
							carStr = "car==null";
						}
						GUILayout.Label(carStr);
						GUILayout.EndHorizontal();

						if (GUILayout.Button("ドレスアップ", MinWid100)) {
							this.changeParamSubMode = ChangeParamSubMode.DressUp;
						}
						if (GUILayout.Button("調整テスト", MinWid100)) {
							this.changeParamSubMode = ChangeParamSubMode.AdjustmentTest;
						}

						GUILayout.Label("カメラモード");
						GUILayout.BeginHorizontal();
						if (GUILayout.Button("Default")) {
							garageManager.cameraMode = GarageCameraController.CameraMode.Default;
						}
						if (GUILayout.Button("Free")) {
							garageManager.cameraMode = GarageCameraController.CameraMode.Free;
						}
						if (GUILayout.Button("Aero")) {
							garageManager.cameraMode = GarageCameraController.CameraMode.Aero;
						}
						if (GUILayout.Button("Wing")) {
							garageManager.cameraMode = GarageCameraController.CameraMode.Wing;
						}
						if (GUILayout.Button("Wheel")) {
							garageManager.cameraMode = GarageCameraController.CameraMode.Wheel;
						}
						if (GUILayout.Button("MyPage")) {
							garageManager.cameraMode = GarageCameraController.CameraMode.MyPage;
						}
						if (GUILayout.Button("Lock")) {
							garageManager.cameraMode = GarageCameraController.CameraMode.Lock;
						}
						GUILayout.EndHorizontal();
					}

				} else if (this.changeParamSubMode == ChangeParamSubMode.DressUp) {

					if (GUILayout.Button("戻る", MinWid100)) {
						this.changeParamSubMode = ChangeParamSubMode.Current;
					}

					//-------------------ドレスアップ系
					GUILayout.Label("色インデックス変更");
					GUILayout.BeginHorizontal();
					// One button per color, from 0 to maxColorNum - 1; a click also updates
					// carColorIndex, which later dress-up changes reuse.
					for (int colorIndex = 0; colorIndex < this.currentCarParam.maxColorNum; colorIndex++) {
						if (GUILayout.Button(colorIndex.ToString(), MinWid50)) {
							garageManager.ChangeColor(colorIndex);
							this.carColorIndex = colorIndex;
						}
					}
					GUILayout.EndHorizontal();
					GUILayout.Label("エアロパーツ交換");
					GUILayout.BeginHorizontal();
					foreach (var di in this.currentCarParam.dressupInfos) {
						// carType % 10 selects the buttons: types 0 and 1 show one stock button
						// with index 0, types 2 and 3 list wing and aero buttons, and other types
						// show none.
						if (di.carType % 10 == 0) {
							if (GUILayout.Button("純正(通常表示なし)", MinWid50)) {
								this.garageManager.ChangeDressupInfo(di.carId, this.carColorIndex, 0, !this.stickerOn);
							}
						} else if (di.carType % 10 == 1) {
							if (GUILayout.Button("純正", MinWid50)) {
								this.garageManager.ChangeDressupInfo(di.carId, this.carColorIndex, 0, !this.stickerOn);
							}
						} else if (di.carType % 10 == 2 || di.carType % 10 == 3) {
							if (di.maxWingNum > 0) {
								for (int windIndex = 0; windIndex < di.maxWingNum; windIndex++) {
									if (GUILayout.Button("Wing" + windIndex, MinWid50)) {
										// Both the wing and the aero loops pass their loop index
										// as the third argument of ChangeDressupInfo.
										this.garageManager.ChangeDressupInfo(di.carId, this.carColorIndex, windIndex, !this.stickerOn);
									}
								}
							}
							if (di.maxAeroNum > 0) {
								for (int aeroIndex = 0; aeroIndex < di.maxAeroNum; aeroIndex++) {
									if (GUILayout.Button("Aero" + aeroIndex, MinWid50)) {
										this.garageManager.ChangeDressupInfo(di.carId, this.carColorIndex, aeroIndex, !this.stickerOn);
									}
								}
							}
						}
					}
					GUILayout.EndHorizontal();

					GUILayout.Label("車高");
					GUILayout.BeginHorizontal();
					if (GUILayout.Button("-", MinWid50)) {
						// Sends the level next to the one stored in currentCarParam, which is also
						// the value shown in the label.
						garageManager.ChangeVehicleHeightLevel(this.currentCarParam.vehicleHeightLevel - 1);
					}
					GUILayout.Label(this.currentCarParam.vehicleHeightLevel.ToString());
					if (GUILayout.Button("+", MinWid50)) {
						garageManager.ChangeVehicleHeightLevel(this.currentCarParam.vehicleHeightLevel + 1);
					}
					GUILayout.EndHorizontal();
					GUILayout.Label("フロントホイール");
					GUILayout.BeginHorizontal();
					GUILayout.Label("オフセット");
					GUILayout.BeginHorizontal();
					if (GUILayout.Button("-", MinWid50)) {
						garageManager.ChangeFrontWheelOffsetLevel(this.currentCarParam.frontWheelOffsetLevel - 1);
					}
					GUILayout.Label(this.currentCarParam.frontWheelOffsetLevel.ToString());
					if (GUILayout.Button("+", MinWid50)) {
						garageManager.ChangeFrontWheelOffsetLevel(this.currentCarParam.frontWheelOffsetLevel + 1);
					}
					GUILayout.EndHorizontal();
					GUILayout.Label("キャンバー");
					GUILayout.BeginHorizontal();
					if (GUILayout.Button("-", MinWid50)) {
						garageManager.ChangeFrontWheelCamberAngleLevel(this.currentCarParam.frontCamberAngleLevel - 1);
					}
					GUILayout.Label(this.currentCarParam.frontCamberAngleLevel.ToString());
					if (GUILayout.Button("+", MinWid50)) {
						garageManager.ChangeFrontWheelCamberAngleLevel(this.currentCarParam.frontCamberAngleLevel + 1);
					}
					GUILayout.EndHorizontal();
					GUILayout.EndHorizontal();
					GUILayout.Label("リアホイール");
					GUILayout.BeginHorizontal();
					GUILayout.Label("オフセット");
					GUILayout.BeginHorizontal();
					if (GUILayout.Button("-", MinWid50)) {
						garageManager.ChangeRearWheelOffsetLevel(this.currentCarParam.rearWheelOffsetLevel - 1);
					}
					GUILayout.Label(this.currentCarParam.rearWheelOffsetLevel.ToString());
					if (GUILayout.Button("+", MinWid50)) {
						garageManager.ChangeRearWheelOffsetLevel(this.currentCarParam.rearWheelOffsetLevel + 1);
					}
					GUILayout.EndHorizontal();
					GUILayout.Label("キャンバー");
					GUILayout.BeginHorizontal();
					if (GUILayout.Button("-", MinWid50)) {
						garageManager.ChangeRearWheelCamberAngleLevel(this.currentCarParam.rearCamberAngleLevel - 1);
					}
					GUILayout.Label(this.currentCarParam.rearCamberAngleLevel.ToString());
					if (GUILayout.Button("+", MinWid50)) {
						garageManager.ChangeRearWheelCamberAngleLevel(this.currentCarParam.rearCamberAngleLevel + 1);
					}
					GUILayout.EndHorizontal();
					GUILayout.EndHorizontal();
					int wheelIndex = UtilMuGUI.ButtonLRWheel(this.wheelId, "ホイールID", 18);
					// Same ID rule as the Load panel. ChangeWheel is called only when the ID
					// actually changes, not on every OnGUI pass.
					if (1000 <= wheelIndex || wheelIndex < 0) {
						if (this.wheelId != wheelIndex) {
							this.wheelId = wheelIndex;
							this.garageManager.ChangeWheel(this.wheelId);
						}
					}

					bool sticker = GUILayout.Toggle(this.stickerOn, "ステッカーON");
					if (this.stickerOn != sticker) {
						this.stickerOn = sticker;
						// ChangeSticker takes the removal flag, so it is passed the inverse of
						// stickerOn.
						this.garageManager.ChangeSticker(!this.stickerOn);
					}
				}
			}

			// Drawn whenever this sub mode is selected, even if currentCarParam is null.
			if (this.changeParamSubMode == ChangeParamSubMode.AdjustmentTest) {

				if (GUILayout.Button("戻る", MinWid100)) {
					this.changeParamSubMode = ChangeParamSubMode.Current;
				}

				GUILayout.Space(10);
				if (GUILayout.Button("車リロード", GUILayout.MaxWidth(70))) {
					garageManager.LoadCar(currentCarParam);
				}

				if (GUILayout.Button("ニトロON(ドレスアップを行っていたら一度リロードしてください)")) {
					GameObject car = garageManager.getNormalCar();
					if (car != null) {
						CarScript cs = car.GetComponent<CarScript>();
						if (cs != null) {
							// Sets the remaining nitro count to 3 before the request.
							cs.nitroRemainingCount = 3;
							cs.RequestNitro();
						}
					}
				}

				GUILayout.Label("スピリッツ状態");
				GUILayout.BeginHorizontal();
				if (GUILayout.Button("ON")) {
					GameObject obj = garageManager.getNormalCar();
					if (obj != null) {
						CarScript cs = obj.GetComponent<CarScript>();
						if (cs != null) {
							cs.carEffectScript.EnableUltimateAura(true);
						}
					}
				}
				if (GUILayout.Button("OFF")) {
					GameObject obj = garageManager.getNormalCar();
					if (obj != null) {
						CarScript cs = obj.GetComponent<CarScript>();
						if (cs != null) {
							cs.carEffectScript.EnableUltimateAura(false);
						}
					}
				}
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
				// Only the field changes here; Update notices the change and calls
				// SetLensflareEnable.
				this.enableLensflare = GUILayout.Toggle(this.enableLensflare, "レンズフレアON", GUILayout.MaxWidth(120));

				GUILayout.Space(10);
				GUILayout.Label("異方性:");
				TextureBlendScript.anisoLevel = parseIntOr(GUILayout.TextField(TextureBlendScript.anisoLevel.ToString(), MaxWid70), TextureBlendScript.anisoLevel);
				GUILayout.EndHorizontal();

				GUILayout.Space(10);
				GUILayout.BeginHorizontal();
				GUILayout.Space(10);
				GUILayout.Label("　ハンドルを切る");
				GUI.SetNextControlName("slider");
				// The slider runs from -1 to 1 and is applied on every pass to the car's wheels
				// and, when present, the mirror wheels.
				this.steer = GUILayout.HorizontalSlider(steer, -1, 1, GUILayout.Width(150));
				if (this.carWheels != null) {
					this.carWheels.SetSteer(this.steer);
				}
				if (this.garageManager.mirrorWheels != null) {
					this.garageManager.mirrorWheels.SetSteer(this.steer);
				}
				GUILayout.EndHorizontal();

				if (this.carWheels != null) {
					GUILayout.BeginHorizontal();
					GUILayout.Label("　camber前");
					// Camber sliders cover -60 to 60 degrees and write straight into the live
					// wheel alignment.
					this.carWheels.align.camberF = GUILayout.HorizontalSlider(this.carWheels.align.camberF, -60f, 60f, GUILayout.Width(150));
					GUILayout.Label(this.carWheels.align.camberF.ToString("F2") + " 度");
					GUILayout.EndHorizontal();
					GUILayout.BeginHorizontal();
					GUILayout.Label("　camber後");
					this.carWheels.align.camberR = GUILayout.HorizontalSlider(this.carWheels.align.camberR, -60f, 60f, GUILayout.Width(150));
					GUILayout.Label(this.carWheels.align.camberR.ToString("F2") + " 度");
					GUILayout.EndHorizontal();
					GUILayout.BeginHorizontal();
					GUILayout.Label("　offset前");
					// Offsets range from -0.3 to 0.3 and are shown multiplied by 1000 as
					// millimetres, so 0.012 displays as "12.00 mm".
					this.carWheels.align.offsetF = GUILayout.HorizontalSlider(this.carWheels.align.offsetF, -0.3f, 0.3f, GUILayout.Width(150));
					GUILayout.Label((this.carWheels.align.offsetF * 1000).ToString("F2") + " mm");
					GUILayout.EndHorizontal();
					GUILayout.BeginHorizontal();
					GUILayout.Label("　offset後");
					this.carWheels.align.offsetR = GUILayout.HorizontalSlider(this.carWheels.align.offsetR, -0.3f, 0.3f, GUILayout.Width(150));
					GUILayout.Label((this.carWheels.align.offsetR * 1000).ToString("F2") + " mm");
					GUILayout.EndHorizontal();
					GUILayout.BeginHorizontal();
					GUILayout.Label("　車高増分");
					this.carWheels.align.shakou = GUILayout.HorizontalSlider(this.carWheels.align.shakou, -0.3f, 0.3f, GUILayout.Width(150));
					GUILayout.Label((this.carWheels.align.shakou * 1000).ToString("F2") + " mm");
					GUILayout.EndHorizontal();
				}

			}
			GUI.EndGroup();
		}
		// 値を取り出す
		GarageCameraController.guiRect = this.guiRect;

		GUI.skin.button.fixedHeight = 0f;
		GUI.skin.textField.fixedHeight = 0f;
		GUI.skin.toggle.fixedHeight = 0f;
		GUI.skin.button.stretchWidth = true;
		GUI.skin.label.stretchWidth = true;
		GUI.skin.toggle.stretchWidth = true;
	}

	/// <summary>
	/// Strips a leading "Custom/" prefix: "Custom/RefRollingCubemap" becomes "RefRollingCubemap";
	/// other names are returned unchanged.
	/// </summary>
	private string cutCustom(string sname) {
		if (sname.StartsWith("Custom/")) {
			return sname.Substring("Custom/".Length);
		}
		return sname;
	}

	/// <summary>
	/// Returns the parsed number, or current when the text isn't an int. Clearing a field shows ""
	/// for one pass, after which the old value is redrawn, and "12a" keeps the previous number.
	/// </summary>
	private static int parseIntOr(string text, int current) {
		int value;
		return int.TryParse(text, out value) ? value : current;
	}

	//--------------------
	private void GoRace() {
	}

	/// <summary>
	/// Undoes the global state set up by this component: the test-garage flag, the UtilMuGUI
	/// resources and the camera GUI rectangle.
	/// </summary>
	void OnDestroy() {
		BNGRacing.isTestGarage = false;
		UtilMuGUI.dispose();
		GarageCameraController.guiRect = new Rect(0, 0, 0, 0);
	}

	/// <summary>
	/// Load shows the car-selection panel, ChangeParam the editing panels, and Hide shows no panel
	/// until a double tap brings ChangeParam back.
	/// </summary>
	private enum EditMode {
		Load,
		ChangeParam,
		Hide
	}

	/// <summary>
	/// Sub panels of ChangeParam; Current is the menu that leads to the other two.
	/// </summary>
	private enum ChangeParamSubMode {
		Current,
		DressUp,
		AdjustmentTest
	}

	/// <summary>
	/// Reflective parts of the loaded car found in Update, together with each part's shader in
	/// obj2shader; the Load button clears this list.
	/// </summary>
	private List<GameObject> refParts = new List<GameObject>();
	private string oldRefShaderName = string.Empty;
	private string newRefShaderName = string.Empty;
	private Dictionary<GameObject, Shader> obj2shader = new Dictionary<GameObject, Shader>();
	/// <summary>
	/// Filled in Awake by name lookup.
	/// </summary>
	private Shader[] newRefShaders = new Shader[2];
	/// <summary>
	/// Countdown used by Update to wait for a car after LoadCar; 0 means idle.
	/// </summary>
	private int loadCounter = 0;
	private int prevRefShaderNum = 0;
	private int refShaderNum = 0;

	//ホイールの交換用
	private bool showAlign = false;
	private bool alignEdited = false;
	private float steer = 0;
	/// <summary>
	/// Copied from garageManager every Update and used by the steering and alignment sliders.
	/// </summary>
	private CarWheels carWheels;
}
