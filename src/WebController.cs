/*
 * Drives the in-app web view and the native objects around it: it loads pages, calls page
 * JavaScript for transitions, shows error dialogs, switches which child UI objects are active per
 * scene, and relays garage car display, sound and video-ad setup. Awake publishes this instance as
 * htmlControllerBase.webController so page-event scripts can reach it, and OnDestroy clears it. A
 * scene can be applied at once with NextScene or reserved with ReserveNextScene and applied at the
 * next NextPage. Update pushes the garage and web-view visibility flags each frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System;
using System.Text;
using JalvoDex.Protocol;

public class WebController : MonoBehaviour {
	private const string RaceSceneName = "Race";
	private const string ApplicationRestartName = "TitleLogo";

	/// <summary>
	/// Web-view error codes are shown as error-dialog message ids shifted by this amount; code 5
	/// becomes message 20005.
	/// </summary>
	public const int offsetWebViewError = 20000;

	private const string titleHtmlName = "title.html";
	[SerializeField] private bool editorLocal = false;
	[SerializeField] public Scene startScene = Scene.Title;
	[HideInInspector] public bool Login = false;

	[SerializeField] HCGasolineScript gasolineScript = null;
	[SerializeField] HCCarsActivateScript carsActivateScript = null;
	[SerializeField] HCMyCarActivateTimeScript myCarActivateScript = null;
	[SerializeField] HCStoryScript storyScript = null;
	[SerializeField] HCMainPageScript mainPageScript = null;
	[SerializeField] HCTutorialScript tutorialScript = null;

	[SerializeField] GameObject prefabViewCarUI = null;

	public enum BGM
	{
		None = -1,
		MenuMain,
		MenuBattle,
	}

	public enum SE
	{
		Decide,
		Cancel,
		Next,
		Check,
		Touch,
		Sell,
		PartsEngine,
		PartsTransmission,
		PartsTire,
		PartsNitroKit,
		PartsECU,
		PartsFree,
		ShortCutMenu,
		UseGasoline,
		UsePartsTicket,
		StartBattle,
		Dealer1,
		Dealer3,
		Dealer5,
		DealerGet,
		Truck,
		Scroll,
		Fanfare,
		LevelUp,
		Information,
	}

	public enum Scene
	{
		Title,			// タイトルページ
		Result,			// リザルトページ
		Story,			// ストーリーページ
		Tutorial,		// チュートリアルページ
		Maintenance,	// メンテナンスページ
		MyPage,			// マイページ
		Battle,			// バトルページ
		Garage,			// ガレージページ
		Agent,			// エージェントページ
		Shop,			// ショップページ
		PresentBox,		// プレゼント
		Option,			// オプション
		Avatar,			// アバター
		BuyHistory,		// 購買履歴
		Profile,		// プロフィール
		Friend,			// フレンド
		Team,			// チーム
		None = -1,
	}

	ViewCarUIScript viewCarUI;
	WebSoundResourceScript soundResource;
	/// <summary>
	/// Scene applied by the next NextPage; None means no pending change.
	/// </summary>
	Scene reserveScene = Scene.None;
	GarageManager garageManager;
	bool isGarageDisplay = false;
	bool isWebViewDisplay = true;
	/// <summary>
	/// loadCarHaveId holds the have_id of the car loaded in the garage, 0 when none; loadMyCar
	/// tells whether that car is the player's own.
	/// </summary>
	bool loadMyCar = false;
	int loadCarHaveId = 0;
	/// <summary>
	/// Camera mode saved on entering car-view mode and restored on leaving it.
	/// </summary>
	GarageCameraController.CameraMode recordGarageCamera;

	[System.Diagnostics.Conditional("DEBUG")]
	public void SetEditorLocal(bool flag) {
		// Takes effect only in the editor, and the whole call is dropped unless DEBUG is defined.
		if (Application.isEditor) {
			this.editorLocal = flag;
		}
	}
		
	/**
	 * Webviewを基本起動
	 */
	public void StartWebView() {
		string path;

		// WebView起動
		switch (startScene) {
			case Scene.Result:
				path = "result.html";
				mainPageScript.SetStartPage(HCMainPageScript.StartPage.Battle);
				break;
			case Scene.Maintenance:
				MaintenancePage();
				return;
			default:
				path = titleHtmlName;
				mainPageScript.SetStartPage(HCMainPageScript.StartPage.MyPage);
				break;
		}
		// The scene's child objects are activated before the page starts loading.
		ChangeScene(startScene);
		LoadHtml(path);
	}

	public void LoadHtml(string path) {
		// Webview Url
		string url = getURL(path);
		LoadURL(url);
	}
		
	private void LoadURL(string url) {
		StartCoroutine(LoadURLInternal(url));
	}

	/// <summary>
	/// Starts the load, sets zero margins and transparency, then yields once.
	/// </summary>
	private IEnumerator LoadURLInternal(string url) {
		var webview = UIWebViewScript.Instance;
		webview.LoadURL( url );
		webview.SetMargins(0, 0, 0, 0);
		webview.SetTransparent(true);
		yield return null;
	}
		
	private string getURL(string path) {
		string server = GARRIREXRacingServerPath.webView;
		return server + path;
	}

	private string getMaintenanceURL() {
		string server = GARRIREXRacingServerPath.maintenanceView;
		return server + "maintenance.html";
	}
		
	/**
	 * 次のページへ遷移処理
	 */
	public void NextPage(string json = null) {
		// A reserved scene is applied and cleared before the page is told to move on. A null json
		// gives PageTransition.Next(); since concatenating null adds nothing.
		if (this.reserveScene != Scene.None) {
			this.ChangeScene(this.reserveScene);
			this.reserveScene = Scene.None;
		}
		this.callJavaScript("PageTransition.Next(" + json + ");");
	}
		
	/**
	 * エラーページへ遷移処理
	 */
	public void ErrorPage(string json = null) {
		this.callJavaScript("PageTransition.Error(" + json + ");");
	}
		
	/**
	 * タイトルページへ遷移処理
	 */
	public void TitlePage() {
		// When the app started in maintenance, returning to the title shows the maintenance page
		// instead.
		if (startScene == Scene.Maintenance) {
			this.MaintenancePage();
		} else {
			mainPageScript.SetStartPage(HCMainPageScript.StartPage.MyPage);
			this.NextScene(Scene.Title);
			this.LoadHtml(titleHtmlName);
		}
	}

	/**
	 * メンテナンスページへ遷移処理
	 */
	public void MaintenancePage() {
		mainPageScript.SetStartPage(HCMainPageScript.StartPage.MyPage);
		// The scene switches before knowing whether the page exists; if the check fails the app
		// restarts from the TitleLogo scene.
		this.NextScene(Scene.Maintenance);
		var url = getMaintenanceURL();
		WebCheckURL check = this.GetComponent<WebCheckURL>();
		check.IsExistUrlAsync(url, (result) => {
			if (result) {
				this.LoadURL(url);
			} else {
				this.RestartApplication();
			}
		});
	}

	public void RestartApplication() {
		var webview = UIWebViewScript.Instance;
		webview.LoadBlankHTML(true);
		webview.SetMargins(0, 0, 0, 0);
		webview.SetTransparent(true);
		// Waits for the blank page to finish loading before reloading the TitleLogo scene.
		StartCoroutine(this.waitForWebViewLoadFinish(() => {
			SceneManager.LoadScene(ApplicationRestartName);
		}));
	}

	/**
	 * アプリケーション審査用情報の設定
	 */
	public void SetInReview(bool inReview) {
		StringBuilder sb = new StringBuilder(128);
		sb.Append("setInReview(");
		// Builds a call such as setInReview(true); from the flag's JSON form.
		sb.Append(inReview.ToJsonString());
		sb.Append(");");
		this.callJavaScript(sb.ToString());
	}
		
	private IEnumerator waitForWebViewLoadFinish(Action action) {
		while (UIWebViewScript.Instance.IsLoading) {
			yield return null;
		}
		action();
	}

	public void CheckExistStoryFileAsync(string filepath, Action<bool> callback) {
		string url = this.getURL(filepath);
		WebCheckURL check = this.GetComponent<WebCheckURL>();
		// When the check itself errors, a dialog offers Retry, which runs the whole check again
		// with the same callback, and any other button returns to the title page; otherwise the
		// callback gets true only for Exist.
		check.IsExistUrlAsync(
			url,
			(result) => {
				if (result == WebCheckURL.ExistResult.Error) {
					this.ShowWebViewErrorDialog(WebViewErrorCode.StoryFileCheckError, (btn) => {
						if (btn == ErrorDialogService.ButtonResult.Retry) {
							this.CheckExistStoryFileAsync(filepath, callback);
						} else {
							this.TitlePage();
						}
					});
				} else {
					callback(result == WebCheckURL.ExistResult.Exist);
				}
			},
			20
		);
	}
		
	public void WebViewFatalError(WebViewErrorCode err, bool title = true)
	{
		// None shows nothing; otherwise the dialog appears and the title flag decides whether
		// closing it returns to the title page.
		if (err != WebViewErrorCode.None)
		{
			ShowWebViewErrorDialog(err, (btn) =>
			{
				if (title)
				{
					TitlePage();
				}
			});
		}
	}

	public void ShowWebViewErrorDialog(WebViewErrorCode err, Action<ErrorDialogService.ButtonResult> callback) {
		int messageID = offsetWebViewError + (int)err;
		GARRIREXRacing.service.errorDialog.ShowErrorMessage(messageID, callback);
	}

	public void ShowAsyncRequestErrorDialog(AsyncRequestError err, Action<ErrorDialogService.ButtonResult> callback) {
		// AsyncRequestError values are used directly as message ids, without the web-view offset.
		GARRIREXRacing.service.errorDialog.ShowErrorMessage((int)err, callback);
	}

	public void ShowAsyncRequestErrorDialogCancelButton(AsyncRequestError err, Action callback) {
		// Single-button variant whose only button reports Cancel.
		GARRIREXRacing.service.errorDialog.ShowErrorMessageOneButton((int)err, callback, ErrorDialogService.ButtonResult.Cancel);
	}

	public void ShowErrorDialog(string title, string message, Action callback) {
		GARRIREXRacing.service.errorDialog.ShowErrorMessage(title, message, callback);
	}

	public void webviewErrorHandler(int code)
	{
		// Same offset as ShowWebViewErrorDialog; any button returns to the title page.
		var webViewErrorCode = WebController.offsetWebViewError + code;
		GARRIREXRacing.service.errorDialog.ShowErrorMessage(webViewErrorCode, (btn) => {
			TitlePage();
		});
	}

	private static Scene ConvertSceneString(string str) {
		// Matches an enum member name such as "Shop"; unknown names throw, and the callers catch
		// that.
		return (Scene)System.Enum.Parse( typeof(Scene), str );
	}
		
	public void NextScene(string str) {
		// An unknown name is ignored and leaves both the current scene and any reservation
		// unchanged.
		try {
			Scene scene = ConvertSceneString(str);
			NextScene(scene);
		}
		catch (Exception) {
		}
	}

	public void NextScene(Scene scene) {
		ChangeScene(scene);
		// An immediate change also cancels any scene reserved for the next NextPage.
		this.reserveScene = Scene.None;
	}
		
	public void ReserveNextScene(string str) {
		Scene scene;
		try {
			scene = ConvertSceneString(str);
		}
		catch (Exception) {
			// An unknown name stores None, which cancels a pending reservation.
			scene = Scene.None;
		}

		ReserveNextScene(scene);
	}
		
	public void ReserveNextScene(Scene scene) {
		this.reserveScene = scene;
	}
		
	private void ChangeScene(Scene scene) {
		string name = scene.ToString();
		// Relies on declaration order: scenes from MyPage onward live under the MainPage child.
		// For Shop, MainPage's children are switched so only Shop is on, then the top-level
		// children are switched with the name MainPage; earlier scenes such as Title switch
		// top-level children directly.
		if (scene >= Scene.MyPage){
			var mainpage = transform.FindChild("MainPage");
			foreach (Transform child in mainpage) {
				SetChildObjectActive(child, name);
			}
			name = "MainPage";
		}
		foreach (Transform child in this.transform) {
			SetChildObjectActive(child, name);
		}
	}
		
	private void SetChildObjectActive(Transform child, string name) {
		// Children whose names start with an underscore stay active in every scene; all others are
		// active only when their name matches.
		if (child.name [0] == '_') {
			child.gameObject.SetActive (true);
		} else {
			child.gameObject.SetActive (child.name == name);
		}
	}
		
	public void SetupStoryScenario(HCStoryScript.Mode mode, string scenarioID, GARRIREXRacing.RaceType raceType, bool isWin = false) {
		storyScript.mode = mode;
		storyScript.scenarioID = scenarioID;
		storyScript.raceType = raceType;
		storyScript.isWin = isWin;
	}

	public void SetTutorialForceEnd() {
		storyScript.requestTutorialEnd();
	}

	public void SetTutorialStartPhase(int phase) {
		tutorialScript.startPhase = phase;
	}

	public HCTransferScript GetTransferScript() {
		return tutorialScript.gameObject.GetComponent<HCTransferScript>();
	}

	/**
	 * 競技シーンへ遷移
	 */
	public void StartRaceScene(){
		StopBGM();
		// Waits until the engine-start sound stops, then loads the race scene and blanks the web
		// view.
		StartCoroutine(this.waitEndRaceStartSE(() => {
			SceneManager.LoadScene(RaceSceneName);
			UIWebViewScript.Instance.LoadBlankHTML(true);
		}));
	}
	private IEnumerator waitEndRaceStartSE(Action action) {
		while (SoundManager.isPlaying(SoundManager.SoundID.SE_IGNITION_START_ENGINE)) {
			yield return null;
		}
		action();
	}

	public void callJavaScript(string js) {
		UIWebViewScript.Instance.CallJavaScript(js);
	}

	public void SyncGasoline() {
		gasolineScript.SyncGasoline();
	}
		
	public bool EnableCarPartsResultWindow(bool enable) {
		// Returns the previous setting so a caller can restore it.
		var enablePrev = carsActivateScript.enableWindow;
		carsActivateScript.enableWindow = enable;
		return enablePrev;
	}

	public void EnableUpdateCallJavascript(bool enable) {
		gasolineScript.enabled = enable;
		carsActivateScript.enabled = enable;
		myCarActivateScript.enabled = enable;
	}
		
	public void displayCarGarage(bool display) {
		isGarageDisplay = display;
	}
		
	public void ChangeMyCarObject() {
		// Reloads only when the player's selected car differs from the one shown.
		if (loadCarHaveId != GARRIREXRacing.instance.playerData.myCarHaveId) {
			this.loadMyCar = false;
			this.LoadMyCarObject();
		}
	}

	public void LoadMyCarObject() {
		// Does nothing if the own car is already loaded or the player has no car parameters;
		// otherwise records the car's have_id.
		if (!loadMyCar) {
			var param = GARRIREXRacing.instance.playerData.myCarParameter;
			if (param != null) {
				garageManager.LoadCar(param);
				loadMyCar = true;
				loadCarHaveId = GARRIREXRacing.instance.playerData.myCarHaveId;
			}
		}
	}

	public void LoadOtherCarObject(int have_id, CarParameter carparam) {
		// Skips reloading the same car and ignores null parameters; loadMyCar is cleared so
		// GetLoadCarHaveId reports this id.
		if (loadCarHaveId != have_id && carparam != null) {
			garageManager.LoadCar(carparam);
			loadMyCar = false;
			loadCarHaveId = have_id;
		}
	}

	public int GetLoadCarHaveId() {
		// Returns 0 while the player's own car is shown, so callers get a nonzero id only for
		// another car.
		if (loadMyCar) {
			return 0;
		} else {
			return loadCarHaveId;
		}
	}

	public void UnloadMyCarObject() {
		// Unloads only the player's own car; a car loaded by LoadOtherCarObject stays.
		if (loadMyCar) {
			garageManager.UnloadCar();
			loadMyCar = false;
			loadCarHaveId = 0;
		}
	}

	public void ChangeGarageCamera(GarageCameraController.CameraMode camera) {
		if (garageManager != null && garageManager.cameraMode != camera) {
			garageManager.cameraMode = camera;
		}
	}
		
	public void ChangeCarObjectColor(int index) {
		this.changeCarObjectMethod<int>(garageManager.ChangeColor, index);
	}

	public void ChangeCarWingObject(int index) {
		this.changeCarObjectMethod<int>(garageManager.ChangeWing, index);
	}

	public void ChangeCarAeroObject(int index) {
		this.changeCarObjectMethod<int>(garageManager.ChangeAero, index);
	}

	public void ChangeCarWheelObject(int id) {
		this.changeCarObjectMethod<int>(garageManager.ChangeWheel, id);
	}

	public void ChangeCarSticker(bool remove) {
		this.changeCarObjectMethod<bool>(garageManager.ChangeSticker, remove);
	}

	public void ChangeCarWingAero(int dressUpCarId, int colorIndex, int wingAeroIndex, bool removeSticker) {
		if (garageManager != null) {
			garageManager.ChangeDressupInfo(dressUpCarId, colorIndex, wingAeroIndex, removeSticker);
		}
	}

	public void ChangeCarHeightLevel(int height) {
		this.changeCarObjectMethod<int>(garageManager.ChangeVehicleHeightLevel, height);
	}

	/// <summary>
	/// A null offset or camber leaves that value unchanged.
	/// </summary>
	public void ChangeCarFrontWheelAlignment(int? offset, int? camber) {
		this.changeWheelAlignment(garageManager.ChangeFrontWheelOffsetLevel, offset, garageManager.ChangeFrontWheelCamberAngleLevel, camber);
	}

	public void ChangeCarRearWheelAlignment(int? offset, int? camber) {
		this.changeWheelAlignment(garageManager.ChangeRearWheelOffsetLevel, offset, garageManager.ChangeRearWheelCamberAngleLevel, camber);
	}

	private void changeWheelAlignment(Action<int> actionOffset, int? offset, Action<int> actionCamber, int? camber) {
		if (garageManager != null) {
			if (offset != null) {
				actionOffset((int)offset);
			}
			if (camber != null) {
				actionCamber((int)camber);
			}
		}
	}

	/// <summary>
	/// Each car-change call is dropped while no garage manager exists, which is the case before
	/// Start runs.
	/// </summary>
	private void changeCarObjectMethod<Type>(Action<Type> action, Type obj) {
		if (garageManager != null) {
			action(obj);
		}
	}

	private void updateGarageDisplay() {
		// Assigns only when the value differs, so enableDraw isn't rewritten every frame.
		if (isGarageDisplay != garageManager.enableDraw) {
			garageManager.enableDraw = isGarageDisplay;
		}
	}
		
	private void addCarGarage() {
		// Reuses an existing GarageManager on this object; only a newly added one gets the error
		// handler attached, and that handler ignores errors.
		var garage = gameObject.GetComponent<GarageManager>();
		if (garage == null) {
			garage = gameObject.AddComponent<GarageManager> ();
			garage.onError += this.callbackGarageError;
		}
		garageManager = garage;
	}
		
	private void callbackGarageError(AsyncRequestError err) {
	}
		
	public void PlayBGM(WebController.BGM bgm) {
		// None stops the music instead of being looked up in the sound table.
		if (bgm == WebController.BGM.None) {
			this.StopBGM();
		} else {
			SoundManager.SoundID soundID = this.soundResource.GetSoundID(bgm);
			SoundManager.Play(soundID);
		}
	}

	public void StopBGM(){
		SoundManager.StopBGM();
	}

	public void PauseBGM(bool pause){
		SoundManager.MuteBGM(pause);
	}

	public void PlaySE(WebController.SE se) {
		SoundManager.SoundID soundID = this.soundResource.GetSoundID(se);
		SoundManager.Play(soundID);
	}

	public void SetupVolumeBGM(int volume){
		SoundManager.BGMMasterVolume = convertFloatSoundVolume(volume);
	}

	public void SetupVolumeSE(int volume){
		SoundManager.SEMasterVolume = convertFloatSoundVolume(volume);
	}

	private float convertFloatSoundVolume(int volume) {
		// Converts a 0–100 percentage: 50 gives 0.5, 150 is clamped to 1 and -10 to 0.
		var v = volume * 0.01f;
		return Mathf.Clamp (v, 0f, 1f);
	}

	private void updateWebViewDisplay() {
		var webview = UIWebViewScript.Instance;
		if (isWebViewDisplay != webview.IsVisible) {
			webview.SetVisibility(isWebViewDisplay);
		}
	}

	public void changeViewCarMode(bool viewcar) {
		viewCarUI.display = viewcar;
		// The web view is hidden while the car is viewed; Update applies this on the next frame.
		this.isWebViewDisplay = !viewcar;
		if (viewcar) {
			// Saves the current camera before switching to Free so that leaving the mode restores
			// it.
			recordGarageCamera = garageManager.cameraMode;
			ChangeGarageCamera( GarageCameraController.CameraMode.Free );
		} else {
			ChangeGarageCamera( recordGarageCamera );
		}
	}

	private void initViewCarUI() {
		var ui = UnityEngine.Object.Instantiate<GameObject>(prefabViewCarUI);
		viewCarUI = ui.GetComponent<ViewCarUIScript>();
		viewCarUI.webController = this;
		viewCarUI.display = false;
	}

	public void adjustViewCarUIScreenSize(int height) {
		viewCarUI.screenHeight = height;
	}

	public void setViewCarUICarName(string name) {
		viewCarUI.carName = name;
	}

	public bool InitVideoAds() {
		var playerID = GetPlayerID();
		// Video ads start only when a player id exists; the return value tells whether they were
		// set up.
		if (string.IsNullOrEmpty(playerID) == false) {
			GARRIREXRacing.service.fyberService.SetPlayerID(playerID);
			GARRIREXRacing.service.fyberService.Init();
			return true;
		}
		return false;
	}

	public string GetPlayerID() {
		var playerID = GARRIREXRacing.instance.playerData.playerId;
		if (string.IsNullOrEmpty(playerID) == false) {
			// Parsing to int and back drops leading zeros, so "00123" becomes "123".
			return Convert.ToInt32(GARRIREXRacing.instance.playerData.playerId).ToString();
		} else {
			return null;
		}
	}

	void Start() {
		this.addCarGarage();
		this.initViewCarUI();
	}

	void Update() {
		this.updateGarageDisplay();
		this.updateWebViewDisplay();
	}

	void Awake()
	{
		// The static flag survives scene reloads, so the blank start page is loaded only until
		// IsInitCompleted has seen a finished first load.
		if (!WebController.isInitCompleted) {
			UIWebViewScript webView = UIWebViewScript.Instance;
			webView.LoadBlankHTML(false);
			webView.SetMargins(0, 0, 0, 0);
			webView.SetTransparent(true);
		}

		var ui = UIManagerScript.Instance;
		ui.ErrorHandler += webviewErrorHandler;
		htmlControllerBase.webController = this;
		// All children start inactive; ChangeScene turns the needed ones on.
		foreach (Transform child in transform) {
			child.gameObject.SetActive(false);
		}
		soundResource = GetComponent<WebSoundResourceScript>();

		// Added here because MaintenancePage and CheckExistStoryFileAsync fetch it with
		// GetComponent.
		if (GetComponent<WebCheckURL>() == null) {
			gameObject.AddComponent<WebCheckURL>();
		}
	}

	private static bool isInitCompleted = false;
	public bool IsInitCompleted() {
		var webView = UIWebViewScript.Instance;
		// Latches once the web view reports Finished, and switches hardware acceleration only at
		// that moment.
		if (false == WebController.isInitCompleted
			&& null != webView
			&& webView.State == UIWebViewScript.WebViewState.Finished) {
			WebController.isInitCompleted = true;
			webView.SwitchHWAccelerated();
		}
		return WebController.isInitCompleted;
	}

	void OnDestroy(){
		var ui = UIManagerScript.Instance;
		// Undoes Awake's registrations and hides the web view.
		ui.ErrorHandler -= webviewErrorHandler;
		htmlControllerBase.webController = null;
		UIWebViewScript.Instance.SetVisibility(false);
	}
}
