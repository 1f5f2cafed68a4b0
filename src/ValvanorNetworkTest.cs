/*
 * Runs game-server API calls from a Unity scene, either one at a time from an on-screen menu or as
 * a fixed scripted sequence. Each call is a nested Module subclass: it builds one request from its
 * text fields, sends it over the shared connection and records a result from the callback. The
 * host keeps one Module array and an index into it, and forwards Start, Update and OnGUI only to
 * the module at that index. Every module shares one Grobal instance loaded from PlayerPrefs, so
 * values one call returns fill the inputs of later calls.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ValvanorNetworkTest : MonoBehaviour {

	/// <summary>
	/// Grobal is stored under this PlayerPrefs key as JSON; with a different key, earlier saved
	/// data is no longer found and Load returns a default instance.
	/// </summary>
	const string prefKey = "=sasdFjdksa1Sefhfn";	// PlayerPrefs key

	/// <summary>
	/// State shared by every module and kept between runs. Callbacks write into it (credentials
	/// after verification, race id after ready, world and stage after stage info). Some modules
	/// read it in OnEnable, so they see only values stored before they became current.
	/// </summary>
	[Serializable]
	public class Grobal {
		public string 	userId 				= string.Empty;
		public string 	passPhrase 			= string.Empty;
		public string 	lastRaceId 			= string.Empty;
		public int		lastStoryMissionWorldId = 0;
		public int		lastStoryMissionStageId = 0;
		
		/// <summary>
		/// With no stored key this returns a fresh instance with empty strings and zero ids;
		/// otherwise it returns whatever the JSON helper produces from the stored string.
		/// </summary>
		public static Grobal Load() {
			Grobal db = new Grobal();
			if (GARRIREXRacing.service.playerPrefs.HasKey(prefKey)) {
				db = JsonHelper.Deserialize<Grobal>(GARRIREXRacing.service.playerPrefs.GetString(prefKey));
			}
			return db;
		}
		
		/// <summary>
		/// Writes the whole instance as one JSON string, replacing the previous value under the
		/// key.
		/// </summary>
		public static void Save(Grobal db) {
			string json = JsonHelper.Serialize(db, false);
			GARRIREXRacing.service.playerPrefs.SetString(prefKey, json);
		}
	}
	
	/// <summary>
	/// GUI waits for button presses in the menu; TEST runs its list in order with no drawing,
	/// because OnGUI returns at once in that mode.
	/// </summary>
	public enum Mode {
		GUI,
		TEST,
	}
	
	/// <summary>
	/// Start reads this once to choose which module list to build. Update and OnGUI check it every
	/// frame, but changing it later does not rebuild the list.
	/// </summary>
	public Mode 			mode = Mode.GUI;

	/// <summary>
	/// Start replaces this with the loaded instance and hands that same reference to every module,
	/// so a change made through any module is seen by all of them.
	/// </summary>
	public Grobal			grobal = new Grobal();
	
	Module[] 				modules;
	/// <summary>
	/// True while the selection list is drawn in place of the current module's inputs.
	/// </summary>
	bool 					moduleSelecting = false;
	/// <summary>
	/// Index of the current module. In TEST mode it only increases; once it equals modules.Length,
	/// currentModule returns null and the sequence is over.
	/// </summary>
	int 					moduleSelectIndex = 0;
	/// <summary>
	/// Scroll offset of the selection list, kept across frames so the list does not jump back to
	/// the top.
	/// </summary>
	Vector2					scrolPosition = Vector2.zero;

	/// <summary>
	/// Builds the menu list with parameterless constructors, so every input starts at its field
	/// default. The array order is the order shown in the selection grid, and index 0 is the module
	/// enabled at startup.
	/// </summary>
	void CreateGuiModeModules() {
		modules = new Module[] {
			new Login(),
			new UsersRegister(),
			new GetBase(),
			new TopInputSerialCode(),
			new UserItemsGetGasolinesInfo(),
			new UserItemsUseGasoline(),
			new UserItemsUseGasolineHalf(),
			new UserItemsGetPartsActivateTicketNum(),
			new UserItemsPartsActivateTicket(),
			new UserCarsGetGarageCars(),
			new UserCarsSetMyCar(),
			new UserCarsGradeUpCarInfo(),
			new UserCarsGradeUpCar(),
			new UserPartsGetSlotParts(),
			new UserPartsGetAllParts(),
			new UserPartsAttachParts(),
			new UserPartsPowerUp(),
			new GashasGetGashasInfo(),
			new GashasGetGashaInfo(),
			new GashasTakeGasha(),
			new GashasGetObjectsRateInfo(),
			new UserPresentsGetPresentsInfo(),
			new UserPresentsReceive(),
			new UserPresentsGetReceivedInfo(),
			new ShopsItemsInfo(),
			new StoryMissionsGetStagesInfo(),
			new StoryMissionsGetMissionsInfo(),
			new StoryMissionsReady(),
			new StoryMissionsStart(),
			new StoryMissionsResult(),
			new CarDressUpsGetDressUpInfo(),
			new CarDressUpsSetColor(),
			new CarDressUpsSetWheel(),
			new CarDressUpsSetNeon(),
			new ViewApiCall(),
			new StoryMissionMarathon(),
			new TutorialGetInitAvatar(),
			new TutorialSelectInitAvatar(),
			new TutorialGetInitCar(),
			new TutorialSelectInitCar(),
			new TutorialRaceEnd(),
			new TutorialTakeGasha(),
			new TutorialGetGashaObtainInfo(),
			new TutorialTutorialEnd(),
			new TutorialRookieEnd(),
		};
		foreach (var module in modules) {module.mode = Mode.GUI;}
	}
	
	/// <summary>
	/// Builds the scripted sequence, which runs strictly in array order. Order matters: Login
	/// copies credentials from grobal in OnEnable, and that runs only after UsersRegister has
	/// stored them. StoryMissionsStart and StoryMissionsResult likewise read the race id that
	/// StoryMissionsReady stored just before them. The avatar, car and mission arguments are fixed,
	/// so no typing is needed.
	/// </summary>
	void CreateTestModeModules() {
		modules = new Module[] {
			new UsersRegister(),
			new Login(),
			new TutorialGetInitAvatar(),
			new TutorialSelectInitAvatar(10),
			new TutorialGetInitCar(),
			new TutorialSelectInitCar(20101),
			new StoryMissionsReady(0, 1, 1), // リストの手動回避
			new StoryMissionsStart(),
			new StoryMissionsResult(),
			new TutorialRaceEnd(),
			new TutorialTakeGasha(),
			new TutorialGetGashaObtainInfo(),
			new TutorialTutorialEnd(),
			new TutorialRookieEnd(),
			new GetBase(),
			new ViewApiCall("my_page/top"),
			new ViewApiCall("top/get_service_notifications"),
			new ViewApiCall("top/read_service_notification?notification_id=1"),
			new ViewApiCall("top/get_serial_campaign_list"),
			new StoryMissionsGetStagesInfo(),
			new StoryMissionsGetMissionsInfo(),
			new ViewApiCall("week_missions/get_stages_info?day_of_week=1"),
			new ViewApiCall("week_missions/get_stages_info?day_of_week=2"),
			new ViewApiCall("week_missions/get_stages_info?day_of_week=3"),
			new ViewApiCall("week_missions/get_stages_info?day_of_week=4"),
			new ViewApiCall("week_missions/get_stages_info?day_of_week=5"),
			new ViewApiCall("week_missions/get_stages_info?day_of_week=6"),
			new ViewApiCall("maker_missions/get_stages_info"),
			new ViewApiCall("system_missions/get_stages_info"),
			new ViewApiCall("races/top"),
		};
		foreach (var module in modules) {module.mode = Mode.TEST;}
	}

	/// <summary>
	/// Returns null when no list exists yet or the index has passed the end. The null checks in
	/// Update and OnGUI treat this as "nothing to run".
	/// </summary>
	Module currentModule { get {
			if (modules != null && modules.Length > moduleSelectIndex) {
				return modules[moduleSelectIndex];
			}
			return null;
		}}

	/// <summary>
	/// Saved state is loaded before the modules are built, so the reference handed out below is the
	/// loaded one. Only the first module is enabled here. In TEST mode it is also started at once;
	/// in GUI mode it waits for the CallAPI button.
	/// </summary>
	void Start () {
		Debug.developerConsoleVisible = true;
		grobal = Grobal.Load();
		
		if (mode == Mode.GUI) {
			CreateGuiModeModules();
		} else if (mode == Mode.TEST) {
			CreateTestModeModules();
		}
		
		// 送信者のセット
		for (int i = 0; i < modules.Length; i++) {
			// Without this assignment grobal is null in every module, and the first OnEnable that
			// reads it, such as Login's, would dereference null.
			modules[i].grobal = grobal;
		}
		
		currentModule.OnEnable();
		if (mode == Mode.TEST) {
			currentModule.Start();
		}
	}
	void OnEnable () {
	}
	void OnDisable () {
	}
	/// <summary>
	/// Each frame goes to the current module so that state-machine modules (registration and the
	/// marathons) can advance. Modules that only send one request leave Update empty.
	/// </summary>
	void Update () {
		if (currentModule != null) {
			currentModule.Update();
		}
		
		// In TEST mode a module ends its step as soon as it records any result. An error does not
		// halt the run: it is logged, and the next module is enabled and started in the same
		// frame.
		if (mode == Mode.TEST) {
			if (currentModule != null) {
				// Execute Test
				currentModule.Update();
				// 終了判定
				if (currentModule.testFinished) {
					Log("Current module finished. name:" + currentModule.GetType().Name + " testResult:" + currentModule.testResult);
					currentModule.OnDisable();
					// 次のテストへ
					moduleSelectIndex++;
					// After the increment this is null once the last module has finished, so the
					// sequence stops and later frames do nothing.
					if (currentModule != null) {
						Log("Found next test module. name:" + currentModule.GetType().Name);
						currentModule.OnEnable();
						currentModule.Start();
					}
				}
			}
		}
	}
	/// <summary>
	/// In GUI mode the single column shows either the selection list or the SelectAPI and CallAPI
	/// buttons followed by the current module's own fields; moduleSelecting decides which.
	/// </summary>
	void OnGUI () {
		if (mode != Mode.GUI) {return;}
		
		// Minimum size shared by the three large navigation buttons so they are easy to press.
		GUILayoutOption[] opts = new GUILayoutOption[]{GUILayout.MinHeight(100), GUILayout.MinWidth(200)};
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();
		if (moduleSelecting) {
			if (GUILayout.Button("Return", opts)) {
				moduleSelecting = false;
			}
			GUILayout.Space(10);
			scrolPosition = GUILayout.BeginScrollView(scrolPosition);

			// The labels are rebuilt every frame from each module's runtime type name, so the menu
			// text always matches the class names.
			var moduleNames = new string[modules.Length];
			for (int i = 0; i < modules.Length; i++) {
				moduleNames[i] = modules[i].GetType().Name;
			}
			
			// The current module is captured before the grid can change the index. A new pick is
			// then detected and the old module is disabled and the new one enabled, which makes
			// modules such as Login and StoryMissionsStart reload their fields from grobal.
			var before = currentModule;
			// One column drawn in the toggle style; the returned index becomes the new selection
			// directly.
			moduleSelectIndex = GUILayout.SelectionGrid(moduleSelectIndex, moduleNames, 1, "toggle");
			
			if (before != currentModule) {
				if (before != null) {
					before.OnDisable();
				}
				currentModule.OnEnable();
			}
			
			GUILayout.EndScrollView();
			
		} else {
			// Picking an entry in the list does not leave selection mode; only the Return button
			// does.
			if (GUILayout.Button("SelectAPI", opts)) {
				moduleSelecting = true;
			}
			GUILayout.Space(10);
			// Each click calls Start again, which builds a new request from the current field
			// values. State-machine modules act only when they are back in their idle state, so
			// clicks while they run are ignored.
			if (GUILayout.Button("CallAPI", opts)) {
				if (currentModule != null) {
					currentModule.Start();
				}
			}
			GUILayout.Space(10);
			if (currentModule != null) {
				currentModule.OnGUI();
			}
		}
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
	}
	
	/// <summary>
	/// Writes to the Unity console; used here for the TEST-mode progress messages.
	/// </summary>
	void Log(string message) {
		Debug.Log(message);
	}

	// Test Modules

	public abstract class Module {
		/// <summary>
		/// None means no callback has arrived yet. Error and Success are set by the helpers below,
		/// and any value other than None counts as finished for the TEST sequence.
		/// </summary>
		public enum TestResult {
			None,
			Error,
			Success,
		}
		public TestResult	testResult = TestResult.None;
		public Mode			mode;
		/// <summary>
		/// The host assigns this in Start before any module hook runs. Every module receives the
		/// same instance.
		/// </summary>
		public Grobal		grobal;
		/// <summary>
		/// Either sends the module's request or, for state-machine modules, moves them out of their
		/// idle state so that Update sends it.
		/// </summary>
		public abstract void Start();
		
		/// <summary>
		/// Draws this module's input fields. It is called only while the module is current and the
		/// selection list is hidden.
		/// </summary>
		public abstract void OnGUI();

		/// <summary>
		/// Called when the module becomes current, either at startup, on a menu pick, or on a
		/// TEST-mode advance. Modules override it to pull values from grobal.
		/// </summary>
		public virtual void OnEnable() {}
		public virtual void OnDisable() {}
		public virtual void Update() {}

		protected void Log(object message) {
			Debug.Log(message);
		}
		
		/// <summary>
		/// Logs at error level and also marks the module finished, because TEST mode advances on
		/// any result, not only on success.
		/// </summary>
		protected void Error(object message) {
			Debug.LogError(message);
			testResult = TestResult.Error;
		}
		
		protected void Success() {
			testResult = TestResult.Success;
		}

		/// <summary>
		/// True once either Success or Error has run.
		/// </summary>
		public bool testFinished { get {
				return testResult != TestResult.None;
			}}
	}
	
	// 指定されたユーザーでログインする
	public class Login : Module {
		/// <summary>
		/// Holds the typed value. Start copies it into grobal, so a user typed here becomes the
		/// shared login for later runs and modules.
		/// </summary>
		public string userId = string.Empty;
		public string passPhrase = string.Empty;
		
		/// <summary>
		/// Overwrites the fields from grobal every time the module is enabled, which discards
		/// anything typed before the module was last deselected.
		/// </summary>
		public override void OnEnable() {
			userId = grobal.userId;
			passPhrase = grobal.passPhrase;
		}

		/// <summary>
		/// The fields are written back to grobal before sending. The callback arrives later, so the
		/// result is recorded asynchronously, and result.name is read only when no error was
		/// reported.
		/// </summary>
		public override void Start () {
			grobal.userId = userId;
			grobal.passPhrase = passPhrase;
			
			var request = new JalvoDex.Protocol.Login.Request();
			request.user_id = grobal.userId;
			request.passphrase = grobal.passPhrase;
			GARRIREXRacing.service.bsConnection.Login(request, (result, err) => {
				if (err != AsyncRequestError.None) {
					Error("Login failed:" + err);
				} else {
					Log("Login user name:" + result.name);
					Success();
				}
			});
		}
		
		public override void OnGUI () {
			GUILayout.Label("UserID");
			userId = GUILayout.TextField(userId);
			GUILayout.Label("Pass");
			passPhrase = GUILayout.TextField(passPhrase);
		}
	}
	
	// 新規ユーザー登録
	public class UsersRegister : Module {
		/// <summary>
		/// Registration is followed by verification. The Wait states keep Update idle while a
		/// callback is pending; VetifyRetryWait counts frames down before asking again.
		/// </summary>
		public enum State {
			None,
			Regist,
			RegistWait,
			Verify,
			VerifyWait,
			VetifyRetryWait,
		}
		
		State state;
		string name = "NAME";
		string verifyId = string.Empty;
		/// <summary>
		/// Update calls remaining before verification is retried.
		/// </summary>
		int verifywaitremain;
		
		public UsersRegister() {}
		
		/// <summary>
		/// Presets the name and verify id. Start still begins at the register step, and a
		/// successful register callback replaces verifyId.
		/// </summary>
		public UsersRegister(string name, string verifyId) {
			this.name = name;
			this.verifyId = verifyId;
		}

		/// <summary>
		/// Acts only when the machine is in None, so presses while a registration is already
		/// running do nothing.
		/// </summary>
		public override void Start () {
			if (state == State.None) {
				state = State.Regist;
			}
		}
		
		public override void Update () {
			switch (state) {
			case State.Regist: {
					// The state changes to the waiting state before the request is sent, so the
					// next Update cannot send a second registration while the first is pending.
					state = State.RegistWait;
					var request = new JalvoDex.Protocol.UsersRegister.Request();
					request.name = name;
					GARRIREXRacing.service.bsConnection.UsersRegister(request, (result, err) => {
						if (err == AsyncRequestError.None) {
							verifyId = result.verifyId;
							state = State.Verify;
						} else {
							state = State.None;
							Error(err);
						}
					});
				} break;
			
			case State.RegistWait:
				break;
				
			// Sends the verify id returned by registration. A call that succeeds but reports a
			// non-success status is not treated as an error: the machine waits and asks again.
			case State.Verify: {
					state = State.VerifyWait;
					var request = new JalvoDex.Protocol.UsersVerify.Request();
					request.verifyId = verifyId;
					GARRIREXRacing.service.bsConnection.UsersVerify(request, (result, err) => {
						if (err == AsyncRequestError.None) {
							if (result.status == JalvoDex.Protocol.UsersVerify.Response.Status.Success) {
								// The new credentials go into grobal, which is how a Login module
								// that follows gets them.
								grobal.userId = result.userId;
								grobal.passPhrase = result.passphrase;
								state = State.None;
								Success();
							} else {
								// The counter is decremented once per Update and the retry fires
								// when it drops below zero: 60, 59, ... 0, -1. That makes 61
								// calls, so the real wait depends on frame rate.
								verifywaitremain = 60;
								state = State.VetifyRetryWait;
							}
						} else {
							state = State.None;
							Error(err);
						}
					});
				} break;
				
			case State.VetifyRetryWait:
				--verifywaitremain;
				if (verifywaitremain < 0) {
					state = State.Verify;	// retry
				}
				break;
			}
		}
		
		public override void OnGUI () {
			GUILayout.Label("RegistName");
			name = GUILayout.TextField(name);
		}
	}
	
	// マスタデータのダウンロード（他のテストを実行するまえに一回実行する必要がある）
	public class GetBase : Module {
		/// <summary>
		/// The request carries the shared player data object as its reference. Only success or
		/// failure is recorded here; the response content is not read.
		/// </summary>
		public override void Start () {
			var request = new JalvoDex.Protocol.GetBase.Request();
			request.reference = GARRIREXRacing.instance.playerData;
			GARRIREXRacing.service.bsConnection.GetBase(request, (result, err) => {
				if (err == AsyncRequestError.None) {
					Success();
				} else {
					Error(err);
				}
			});
		}
		
		public override void OnGUI () {
		}
	}
	
	// シリアルコード入力
	public class TopInputSerialCode : Module {
		string campaignId = string.Empty;
		string code = string.Empty;

		/// <summary>
		/// int.Parse throws when the campaign field is empty or not a number. The field starts
		/// empty, so a campaign id must be typed before calling.
		/// </summary>
		public override void Start () {
			var request = new JalvoDex.Protocol.TopInputSerialCode.Request();
			request.campaignId = int.Parse(campaignId);
			request.serialCode = code;
			GARRIREXRacing.service.bsConnection.TopInputSerialCode(request, (result, err) => {
				if (err == AsyncRequestError.None) {
					Success();
				} else {
					Error(err);
				}
			});
		}
		
		public override void OnGUI () {
			GUILayout.Label("CampaignID");
			campaignId = GUILayout.TextField(campaignId);
			GUILayout.Label("SerialCode");
			code = GUILayout.TextField(code);
		}
	}
	
	// ガソリン情報取得
	public class UserItemsGetGasolinesInfo : Module {
		/// <summary>
		/// Sends a request with no fields set; only whether an error came back is recorded.
		/// </summary>
		public override void Start () {
			var request = new JalvoDex.Protocol.UserItemsGetGasolinesInfo.Request();
			GARRIREXRacing.service.bsConnection.UserItemsGetGasolinesInfo(request, (result, err) => {
				if (err == AsyncRequestError.None) {
					Success();
				} else {
					Error(err);
				}
			});
		}
		
		public override void OnGUI () {
		}
	}
	
	// ガソリン使用
	public class UserItemsUseGasoline : Module {
		/// <summary>
		/// Sends an empty request. As with the other item calls, the result object is not
		/// inspected, only the error code.
		/// </summary>
		public override void Start () {
			var request = new JalvoDex.Protocol.UserItemsUseGasoline.Request();
			GARRIREXRacing.service.bsConnection.UserItemsUseGasoline(request, (result, err) => {
				if (err == AsyncRequestError.None) {
					Success();
				} else {
					Error(err);
				}
			});
		}
		
		public override void OnGUI () {
		}
	}
	
	// ガソリン半回復
	public class UserItemsUseGasolineHalf : Module {
		public override void Start () {
			var request = new JalvoDex.Protocol.UserItemsUseGasolineHalf.Request();
			GARRIREXRacing.service.bsConnection.UserItemsUseGasolineHalf(request, (result, err) => {
				if (err == AsyncRequestError.None) {
					Success();
				} else {
					Error(err);
				}
			});
		}
		
		public override void OnGUI () {
		}
	}
	
	// パーツ起動券取得
	public class UserItemsGetPartsActivateTicketNum : Module {
		/// <summary>
		/// Reads the ticket count from the server but keeps only the success or error outcome.
		/// </summary>
		public override void Start () {
			var request = new JalvoDex.Protocol.UserItemsGetPartsActivateTicketNum.Request();
			GARRIREXRacing.service.bsConnection.UserItemsGetPartsActivateTicketNum(request, (result, err) => {
				if (err == AsyncRequestError.None) {
					Success();
				} else {
					Error(err);
				}
			});
		}
		
		public override void OnGUI () {
		}
	}
	
	// パーツ起動券使用
	public class UserItemsPartsActivateTicket : Module {
		public override void Start () {
			// The request type used here comes from the user-parts protocol namespace, while the
			// connection method is the item one; both are kept as they stand.
			var request = new JalvoDex.Protocol.UserPartsUsePartsActivateTicket.Request();
			GARRIREXRacing.service.bsConnection.UserItemsPartsActivateTicket(request, (result, err) => {
				if (err == AsyncRequestError.None) {
					Success();
				} else {
					Error(err);
				}
			});
		}
		
		public override void OnGUI () {
		}
	}
	
	// 所有中の車情報取得
	public class UserCarsGetGarageCars : Module {
		/// <summary>
		/// Passes the shared player data object as the request's reference, the same object GetBase
		/// uses.
		/// </summary>
		public override void Start () {
			var request = new JalvoDex.Protocol.UserCarsGetGarageCars.Request();
			request.reference = GARRIREXRacing.instance.playerData;
			GARRIREXRacing.service.bsConnection.UserCarsGetGarageCars(request, (result, err) => {
				if (err == AsyncRequestError.None) {
					Success();
				} else {
					Error(err);
				}
			});
		}
		
		public override void OnGUI () {
		}
	}
	
	// 車を切替する
	public class UserCarsSetMyCar : Module {
		/// <summary>
		/// Parsed with int.Parse on each Start, so it must hold a plain integer; the default "0" is
		/// sent unchanged if left alone.
		/// </summary>
		string haveId = "0";
		
		public override void Start () {
			var request = new JalvoDex.Protocol.UserCarsSetMyCar.Request();
			request.haveId = int.Parse(haveId);
			request.reference = GARRIREXRacing.instance.playerData;
			GARRIREXRacing.service.bsConnection.UserCarsSetMyCar(request, (result, err) => {
				if (err == AsyncRequestError.None) {
					Success();
				} else {
					Error(err);
				}
			});
		}

		public override void OnGUI () {
			GUILayout.Label("HaveID");
			haveId = GUILayout.TextField(haveId);
		}
	}
	
	// 車の合成情報取得
	public class UserCarsGradeUpCarInfo : Module {
		public override void Start () {
			var request = new JalvoDex.Protocol.UserCarsGetGradeUpCarInfo.Request();
			GARRIREXRacing.service.bsConnection.UserCarsGetGradeUpCarInfo(request, (result, err) => {
				if (err == AsyncRequestError.None) {
					Success();
				} else {
					Error(err);
				}
			});
		}
		
		public override void OnGUI () {
		}
	}
	
	// 車を合成する
	public class UserCarsGradeUpCar : Module {
		/// <summary>
		/// Both ids are parsed on Start, and the request carries the shared player data as its
		/// reference.
		/// </summary>
		string baseCarHaveId = "0";
		string materialCarHaveId = "0";
		public override void Start() {
			var request = new JalvoDex.Protocol.UserCarsGradeUpCar.Request();
			request.baseHaveId = int.Parse(baseCarHaveId);
			request.materialHaveId = int.Parse(materialCarHaveId);
			request.reference = GARRIREXRacing.instance.playerData;
			GARRIREXRacing.service.bsConnection.UserCarsGradeUpCar(request, (result, err) => {
				if (err == AsyncRequestError.None) {
					Success();
				} else {
					Error(err);
				}
			});
		}
		
		public override void OnGUI () {
			GUILayout.Label("BaseCarHaveID");
			baseCarHaveId = GUILayout.TextField(baseCarHaveId);
			GUILayout.Label("MaterialCarHaveID");
			materialCarHaveId = GUILayout.TextField(materialCarHaveId);
		}
	}
	
	// 指定スロットのパーツ一覧取得
	public class UserPartsGetSlotParts : Module {
		string slotType = "0";
		public override void Start() {
			var request = new JalvoDex.Protocol.UserPartsGetSlotParts.Request();
			// The typed integer is cast directly to the slot enum. C# does not check the value, so
			// a number with no named member is still sent as that raw value.
			request.carSlotType = (JalvoDex.Protocol.CarSlotType)(int.Parse(slotType));
			GARRIREXRacing.service.bsConnection.UserPartsGetSlotParts(request, (result, err) => {
				if (err == AsyncRequestError.None) {
					Success();
				} else {
					Error(err);
				}
			});
		}
		
		public override void OnGUI () {
			GUILayout.Label("SlotType(Number)");
			slotType = GUILayout.TextField(slotType);
		}
	}
	
	// 所持中の全パーツ取得
	public class UserPartsGetAllParts : Module {
		/// <summary>
		/// Requests every owned part; the response is not inspected beyond the error code.
		/// </summary>
		public override void Start() {
			var request = new JalvoDex.Protocol.UserPartsGetAllParts.Request();
			GARRIREXRacing.service.bsConnection.UserPartsGetAllParts(request, (result, err) => {
				if (err == AsyncRequestError.None) {
					Success();
				} else {
					Error(err);
				}
			});
		}
		
		public override void OnGUI () {
		}
	}

	// パーツを装着する
	public class UserPartsAttachParts : Module {
		string slotType = "0";
		string partsHaveId = "0";
		
		public override void Start () {
			var request = new JalvoDex.Protocol.UserPartsAttachParts.Request();
			// Same numeric cast to the slot enum as in UserPartsGetSlotParts, followed by the
			// parts id, with player data as the reference.
			request.carSlotType = (JalvoDex.Protocol.CarSlotType)(int.Parse(slotType));
			request.partsHaveId = int.Parse(partsHaveId);
			request.reference = GARRIREXRacing.instance.playerData;
			GARRIREXRacing.service.bsConnection.UserPartsAttachParts(request, (result, err) => {
				if (err == AsyncRequestError.None) {
					Success();
				} else {
					Error(err);
				}
			});
		}
		
		public override void OnGUI () {
			GUILayout.Label("SlotType(Number)");
			slotType = GUILayout.TextField(slotType);
			GUILayout.Label("PartsHaveID");
			partsHaveId = GUILayout.TextField(partsHaveId);
		}
	}
	
	// パーツを取り外す
	public class UserPartsDetachParts : Module {
		string partsHaveId = "0";
		
		public override void Start () {
			var request = new JalvoDex.Protocol.UserPartsDetachParts.Request();
			// This module is not placed in either module list, so it is reachable only if added to
			// one of them.
			request.partsHaveId = int.Parse(partsHaveId);
			request.reference = GARRIREXRacing.instance.playerData;
			GARRIREXRacing.service.bsConnection.UserPartsDetachParts(request, (result, err) => {
				if (err == AsyncRequestError.None) {
					Success();
				} else {
					Error(err);
				}
			});
		}
		
		public override void OnGUI () {
			GUILayout.Label("PartsHaveID");
			partsHaveId = GUILayout.TextField(partsHaveId);
		}
	}
	
	// パーツ強化
	public class UserPartsPowerUp : Module {
		string basePartsHaveId = "0";
		/// <summary>
		/// Ten material slots. Their elements start as null, and OnGUI turns each one into an empty
		/// string the first time it draws it.
		/// </summary>
		string[] materialPartsHaveId = new string[10];
		public override void Start () {
			var request = new JalvoDex.Protocol.UserPartsPowerUp.Request();
			request.basePartsHaveId = int.Parse(basePartsHaveId);
			// Empty slots are skipped and the others keep their order. If slots 0 and 3 hold "5"
			// and "9" and the rest are empty, the request carries [5, 9].
			List<int> matId = new List<int>();
			for (int i = 0; i < materialPartsHaveId.Length; i++) {
				if (materialPartsHaveId[i] != string.Empty) {
					matId.Add(int.Parse(materialPartsHaveId[i]));
				}
			}
			request.materialPartsHaveIds = matId.ToArray();
			GARRIREXRacing.service.bsConnection.UserPartsPowerUp(request, (result, err) => {
				if (err == AsyncRequestError.None) {
					Success();
				} else {
					Error(err);
				}
			});
		}
		
		public override void OnGUI () {
			GUILayout.Label("BasePartsHaveID");
			basePartsHaveId = GUILayout.TextField(basePartsHaveId);
			GUILayout.Label("MaterialPartsHaveID(EmptyFieldSkip)");
			for (int i = 0; i < materialPartsHaveId.Length; i++) {
				if (materialPartsHaveId[i] == null) { materialPartsHaveId[i] = string.Empty; }
				GUILayout.Label("[" + i + "]");
				materialPartsHaveId[i] = GUILayout.TextField(materialPartsHaveId[i]);
			}
		}
	}
	
	// ガシャ情報取得
	public class GashasGetGashasInfo : Module {
		public override void Start () {
			var request = new JalvoDex.Protocol.GashasGetGashasInfo.Request();
			GARRIREXRacing.service.bsConnection.GashasGetGashasInfo(request, (result, err) => {
				if (err == AsyncRequestError.None) {
					Success();
				} else {
					Error(err);
				}
			});
		}
		
		public override void OnGUI () {
		}
	}
	
	// 指定ガシャ詳細情報取得
	public class GashasGetGashaInfo : Module {
		string gashaId = "0";
		
		public override void Start () {
			var request = new JalvoDex.Protocol.GashasGetGashaInfo.Request();
			request.gashaId = int.Parse(gashaId);
			GARRIREXRacing.service.bsConnection.GashasGetGashaInfo(request, (result, err) => {
				if (err == AsyncRequestError.None) {
					Success();
				} else {
					Error(err);
				}
			});
		}
		
		public override void OnGUI () {
			GUILayout.Label("GashaID");
			gashaId = GUILayout.TextField(gashaId);
		}
	}
	
	// ガシャを引く
	public class GashasTakeGasha : Module {
		/// <summary>
		/// Sent as-is with the request; toggled from the GUI checkbox.
		/// </summary>
		bool freeFlag;
		string takeNum = "0";
		string paymentNo = "0";
		string gashaId = "0";
		
		// テストの入口
		public override void Start () {
			var request = new JalvoDex.Protocol.GashasTakeGasha.Request();
			// All three numeric fields are parsed on each call, and gashaId is drawn first in
			// OnGUI even though it is assigned last here.
			request.takeNum = int.Parse(takeNum);
			request.paymentNo = int.Parse(paymentNo);
			request.gashaId = int.Parse(gashaId);
			request.freeFlag = freeFlag;
			GARRIREXRacing.service.bsConnection.GashasTakeGasha(request, (result, err) => {
				if (err == AsyncRequestError.None) {
					Success();
				} else {
					Error(err);
				}
			});
		}
		
		public override void OnGUI () {
			GUILayout.Label("GashaID");
			gashaId = GUILayout.TextField(gashaId);
			GUILayout.Label("TakeNum");
			takeNum = GUILayout.TextField(takeNum);
			GUILayout.Label("PaymentNo");
			paymentNo = GUILayout.TextField(paymentNo);
			freeFlag = GUILayout.Toggle(freeFlag, "FreeFlag");
		}
	}
	
	// 指定ガシャの排出内容取得
	public class GashasGetObjectsRateInfo : Module {
		/// <summary>
		/// Parsed on Start and sent as the only field of the rate request.
		/// </summary>
		string gashaId = "0";
		
		public override void Start () {
			var request = new JalvoDex.Protocol.GashasGetObjectsRateInfo.Request();
			request.gashaId = int.Parse(gashaId);
			GARRIREXRacing.service.bsConnection.GashasGetObjectsRateInfo(request, (result, err) => {
				if (err == AsyncRequestError.None) {
					Success();
				} else {
					Error(err);
				}
			});
		}
		
		public override void OnGUI () {
			GUILayout.Label("GashaID");
			gashaId = GUILayout.TextField(gashaId);
		}
	}
	
	// プレゼント情報取得
	public class UserPresentsGetPresentsInfo : Module {
		public override void Start () {
			var request = new JalvoDex.Protocol.UserPresentsGetPresentsInfo.Request();
			GARRIREXRacing.service.bsConnection.UserPresentsGetPresentsInfo(request, (result, err) => {
				if (err == AsyncRequestError.None) {
					Success();
				} else {
					Error(err);
				}
			});
		}
		
		public override void OnGUI () {
		}
	}
	
	// プレゼント受け取り
	public class UserPresentsReceive : Module {
		/// <summary>
		/// Ids separated by ';'. For example, "3;7;12" becomes [3, 7, 12]. Every piece must parse,
		/// so an empty piece, such as the one after a trailing ';', throws before anything is sent.
		/// </summary>
		string presentNos = "0";
		
		// テストの入口
		public override void Start () {
			var request = new JalvoDex.Protocol.UserPresentsReceive.Request();
			var presentNoSplit = presentNos.Split(';');
			request.presentNo = new int[presentNoSplit.Length];
			for (int i = 0; i < presentNoSplit.Length; i++) {
				request.presentNo[i] = int.Parse(presentNoSplit[i]);
			}
			
			GARRIREXRacing.service.bsConnection.UserPresentsReceive(request, (result, err) => {
				if (err == AsyncRequestError.None) {
					Success();
				} else {
					Error(err);
				}
			});
		}
		
		public override void OnGUI () {
			GUILayout.Label("PresentNo(separate char=;)");
			presentNos = GUILayout.TextField(presentNos);
		}
	}
	
	// 受け取ったプレゼント情報
	public class UserPresentsGetReceivedInfo : Module {
		public override void Start () {
			var request = new JalvoDex.Protocol.UserPresentsGetReceivedInfo.Request();
			GARRIREXRacing.service.bsConnection.UserPresentsGetReceivedInfo(request, (result, err) => {
				if (err == AsyncRequestError.None) {
					Success();
				} else {
					Error(err);
				}
			});
		}
		
		public override void OnGUI () {
		}
	}
	
    // ショップアイテム情報取得
    public class ShopsItemsInfo : Module {
        /// <summary>
        /// Sends an empty request and records only whether an error came back.
        /// </summary>
        public override void Start () {
            var request = new JalvoDex.Protocol.ShopsItemsInfo.Request();
            GARRIREXRacing.service.bsConnection.ShopsItemsInfo(
                request,
                (result, err)=>{
                    if (err == AsyncRequestError.None) {
                        Success();          
                    } else {
                        Error(err);
                    }                    
                }
            );
        }
        
        public override void OnGUI () {
        }
    }
    
	// ストーリーミッションのステージ情報取得
	public class StoryMissionsGetStagesInfo : Module {
		/// <summary>
		/// Sent as an integer after parsing; the default "-1" is sent unchanged if left alone.
		/// </summary>
		string worldId = "-1";
		
		// テストの入口
		public override void Start () {
			var request = new JalvoDex.Protocol.GetStoryMissionStagesInfo.Request();
			request.world_id = int.Parse(worldId);
			GARRIREXRacing.service.bsConnection.StoryMissionsGetStagesInfo(
				request,
				(result, err)=>{
					if (err == AsyncRequestError.None) {
						// On success this stores the world the server reports as current and
						// resets the stage to 1, which StoryMissionsGetMissionsInfo then uses to
						// prefill its fields.
						grobal.lastStoryMissionWorldId = result.currentWorldId;
						grobal.lastStoryMissionStageId = 1;
						Success();
					} else {
						Error(err);
					}
				}
				);
		}
		
		public override void OnGUI () {
			GUILayout.Label("WorldID");
			worldId = GUILayout.TextField(worldId);
		}
	}
	
	// ストーリーミッションのミッション情報取得
	public class StoryMissionsGetMissionsInfo : Module {
		string worldId = string.Empty;
		string stageId = string.Empty;
		// テストの入口
		public override void OnEnable() {
			if (string.IsNullOrEmpty(worldId)) {
				worldId = grobal.lastStoryMissionWorldId.ToString();
			}
			if (string.IsNullOrEmpty(stageId)) {
				stageId = grobal.lastStoryMissionStageId.ToString();
			}
		}

		public override void Start () {
			var request = new JalvoDex.Protocol.GetStoryMissionMissionsInfo.Request();
			request.world_id = int.Parse(worldId);
			request.stage_id = int.Parse(stageId);
			GARRIREXRacing.service.bsConnection.StoryMissionsGetMissionsInfo(
				request,
				(result, err)=>{
					if (err == AsyncRequestError.None) {
						Success();
					} else {
						Error(err);
					}
				}
				);
		}
		
		public override void OnGUI () {
			GUILayout.Label("WorldID");
			worldId = GUILayout.TextField(worldId);
			GUILayout.Label("StageID");
			stageId = GUILayout.TextField(stageId);
		}
	}
	
	// レース開始準備
	public class StoryMissionsReady : Module {
		string worldId = "0";
		string stageId = "0";
		string missionId = "0";
		
		public StoryMissionsReady() {}
		
		/// <summary>
		/// Used by the TEST list to fix the world, stage and mission ids without typing.
		/// </summary>
		public StoryMissionsReady(int world, int stage, int mission) {
			this.worldId = world.ToString();
			this.stageId = stage.ToString();
			this.missionId = mission.ToString();
		}
		
		// テストの入口
		public override void Start () {
			var request = new JalvoDex.Protocol.StoryMissionReady.Request();
			request.world_id = int.Parse(worldId);
			request.stage_id = int.Parse(stageId);
			request.mission_id = int.Parse(missionId);
			GARRIREXRacing.service.bsConnection.StoryMissionsReady(
				request,
				(result, err)=>{
					if (err == AsyncRequestError.None) {
						// The race id is stored in grobal so that StoryMissionsStart and
						// StoryMissionsResult pick it up in their OnEnable.
						grobal.lastRaceId = result.nextRaceParameter.raceId;
						Success();
					} else {
						Error(err);
					}
				}
				);
		}
		
		public override void OnGUI () {
			GUILayout.Label("WorldID");
			worldId = GUILayout.TextField(worldId);
			GUILayout.Label("StageID");
			stageId = GUILayout.TextField(stageId);
			GUILayout.Label("MissionID");
			missionId = GUILayout.TextField(missionId);
		}
	}
	
	// レースの開始
	public class StoryMissionsStart : Module {
		public string raceId;
		
		/// <summary>
		/// Replaces the field with the stored race id each time the module is enabled, so editing
		/// it is useful only between enabling and pressing CallAPI.
		/// </summary>
		public override void OnEnable() {
			raceId = grobal.lastRaceId;
		}
		// テストの入口
		public override void Start () {
			var request = new JalvoDex.Protocol.StoryMissionsStart.Request();
			request.raceId = raceId;
			GARRIREXRacing.service.bsConnection.StoryMissionsStart(
				request,
				(result, err)=>{
					if (err == AsyncRequestError.None) {
						Success();
					} else {
						Error(err);
					}
				}
				);
		}
		
		public override void OnGUI () {
			GUILayout.Label("RaceId");
			raceId = GUILayout.TextField(raceId);
		}
	}
	
	// レースの結果を送信
	public class StoryMissionsResult : Module {
		/// <summary>
		/// Prefilled from grobal in OnEnable like StoryMissionsStart; the remaining fields are
		/// typed by hand.
		/// </summary>
		public string 		raceId = "0";
		bool		is_win;
		string 		use_nitro = "0";
		bool		rocket_start_succeed;
		string 		ultimate = "0";
		string 		excellent = "0";
		string 		good = "0";
		string 		max_speed = "0";
		string 		max_speed_time_100 = "0";
		string 		time = "0";
		
		public override void OnEnable() {
			raceId = grobal.lastRaceId;
		}
		
		// テストの入口
		public override void Start () {
			var request = new JalvoDex.Protocol.StoryMissionsResult.Request();
			request.race_id = raceId;
			request.is_win = is_win;
			request.use_nitro = int.Parse(use_nitro);
			request.rocket_start_succeed = rocket_start_succeed;
			request.ultimate = int.Parse(ultimate);
			request.excellent = int.Parse(excellent);
			request.good = int.Parse(good);
			request.max_speed = int.Parse(max_speed);
			// float.Parse without a format provider follows the current culture, so the decimal
			// separator accepted here depends on the machine's locale.
			request.max_speed_time_100 = float.Parse(max_speed_time_100);  
			request.time = float.Parse(time);  
			GARRIREXRacing.service.bsConnection.StoryMissionsResult(
				request,
				(result, err)=>{
					if (err == AsyncRequestError.None) {
						Success();
					} else {
						Error(err);
					}
				}
				);
		}
		
		public override void OnGUI () {
			GUILayout.Label("RaceID");
			raceId = GUILayout.TextField(raceId);
			is_win = GUILayout.Toggle(is_win, "IsWin");
			GUILayout.Label("UseNitro");
			use_nitro = GUILayout.TextField(use_nitro);
			rocket_start_succeed = GUILayout.Toggle(rocket_start_succeed, "RocketStartSucceed");
			GUILayout.Label("Ultimate");
			ultimate = GUILayout.TextField(ultimate);
			GUILayout.Label("Excellent");
			excellent = GUILayout.TextField(excellent);
			GUILayout.Label("Good");
			good = GUILayout.TextField(good);
			GUILayout.Label("MaxSpeed");
			max_speed = GUILayout.TextField(max_speed);
			GUILayout.Label("MaxSpeedTime100");
			max_speed_time_100 = GUILayout.TextField(max_speed_time_100);
			GUILayout.Label("Time");
			time = GUILayout.TextField(time);
		}
	}
	
	// マスターチューニング情報取得
	public class CarDressUpsGetDressUpInfo : Module {
		/// <summary>
		/// Fetches the dress-up data; the response is not inspected beyond the error code.
		/// </summary>
		public override void Start () {
			var request = new JalvoDex.Protocol.CarDressUpsGetDressUpInfo.Request();
			GARRIREXRacing.service.bsConnection.CarDressUpsGetDressUpInfo(
				request,
				(result, err)=>{
					if (err == AsyncRequestError.None) {
						Success();
					} else {
						Error(err);
					}
				}
			);
		}
		
		public override void OnGUI () {
		}
	}

	// マスターチューニング_色を変更する
	public class CarDressUpsSetColor : Module {
		string	colorIndex = "0";
		
		public override void Start () {
			var request = new JalvoDex.Protocol.CarDressUpsSetColor.Request();
			// Parsed and sent with the shared player data as the reference, like the wheel and
			// neon modules below.
			request.colorIndex = int.Parse(colorIndex);
			request.reference = GARRIREXRacing.instance.playerData;
			GARRIREXRacing.service.bsConnection.CarDressUpsSetColor(
				request,
				(result, err)=>{
					if (err == AsyncRequestError.None) {
						Success();
					} else {
						Error(err);
					}
				}
			);
		}
		
		public override void OnGUI () {
			GUILayout.Label("ColorIndex");
			colorIndex = GUILayout.TextField(colorIndex);
		}
	}

	// マスターチューニング_ホイールを変更する
	public class CarDressUpsSetWheel : Module {
		/// <summary>
		/// Parsed on Start; must be a plain integer.
		/// </summary>
		string	wheelId = "0";
		
		public override void Start () {
			var request = new JalvoDex.Protocol.CarDressUpsSetWheel.Request();
			request.wheelId = int.Parse(wheelId);
			request.reference = GARRIREXRacing.instance.playerData;
			GARRIREXRacing.service.bsConnection.CarDressUpsSetWheel(
				request,
				(result, err)=>{
					if (err == AsyncRequestError.None) {
						Success();
					} else {
						Error(err);
					}
				}
			);
		}
		
		public override void OnGUI () {
			GUILayout.Label("WheelID");
			wheelId = GUILayout.TextField(wheelId);
		}
	}
    
	// マスターチューニング_ネオンを変更する
	public class CarDressUpsSetNeon : Module {
		/// <summary>
		/// Parsed on Start; must be a plain integer.
		/// </summary>
		string	neonId = "0";
        
		public override void Start () {
			var request = new JalvoDex.Protocol.CarDressUpsSetNeon.Request();
			request.neonId = int.Parse(neonId);
			request.reference = GARRIREXRacing.instance.playerData;
			GARRIREXRacing.service.bsConnection.CarDressUpsSetNeon(
				request,
				(result, err)=>{
					if (err == AsyncRequestError.None) {
						Success();
					} else {
						Error(err);
					}
				}
			);
		}
        
		public override void OnGUI () {
			GUILayout.Label("NeonID");
			neonId = GUILayout.TextField(neonId);
		}
	}

	// ビューAPIを呼び出す
	public class ViewApiCall : Module {
		/// <summary>
		/// A path with an optional query string, passed as-is. The TEST list uses values such as
		/// "week_missions/get_stages_info?day_of_week=1".
		/// </summary>
		string	urlQuery = string.Empty;
		
		public ViewApiCall() {}
		
		public ViewApiCall(string urlQuery) {
			this.urlQuery = urlQuery;
		}
		
		public override void Start () {
			var request = new JalvoDex.Protocol.ViewApiCall.Request();
			request.urlQuery = urlQuery;
			GARRIREXRacing.service.bsConnection.ViewApiCall(
				request,
				(result, err)=>{
					if (err == AsyncRequestError.None) {
						Success();
					} else {
						Error(err);
					}
				}
			);
		}
		
		public override void OnGUI () {
			GUILayout.Label("UrlQuery");
			urlQuery = GUILayout.TextField(urlQuery);
		}
	}
	
	// ストーリーミッションを限界までRedyしつづける
	// Sucsess状態には絶対にできない（いずれ意図せずDropする）ので、ALでレースを消化する用。
	public class StoryMissionMarathon : Module {
		/// <summary>
		/// Idle accepts input, Ready sends a ready request, Result sends a win result, and Wait
		/// holds the machine while a callback is pending.
		/// </summary>
		public enum State {
			Idle,
			Ready,
			Result,
			Wait,
		}
		
		State state;
		string 			raceID;
		string			worldID = "1";
		string			stageID = "1";
		string			missionID = "1";
		string			limitMissionID = "-1";
		
		/// <summary>
		/// Only starts from Idle, so pressing CallAPI while the loop runs has no effect.
		/// </summary>
		public override void Start () {
			if (state == State.Idle) {
				state = State.Ready;
			}
		}

		public override void Update () {
			switch (state) {
			case State.Ready:
				state = State.Wait;
				var reqReady = new JalvoDex.Protocol.StoryMissionReady.Request();
				reqReady.world_id = int.Parse(worldID);
				reqReady.stage_id = int.Parse(stageID);
				reqReady.mission_id = int.Parse(missionID);
				GARRIREXRacing.service.bsConnection.StoryMissionsReady(
					reqReady,
					(res, err)=>{
						// Ready counts as successful only when there is no transport error and the
						// response status equals the no-error code; anything else puts the loop
						// back in Idle.
						if (err == AsyncRequestError.None && res.status == (int)GARRIREXRacing.RaceBattleError.NoError) {
							raceID = res.nextRaceParameter.raceId;
							state = State.Result;
						} else {
							state = State.Idle;
							Error(err);
						}
					}
					);
				break;
			case State.Result:
				state = State.Wait;
				var reqResult = new JalvoDex.Protocol.StoryMissionsResult.Request();
				// Only the win flag and race id are set; every other result field keeps the
				// request object's initial value.
				reqResult.is_win = true;
				reqResult.race_id = raceID;
				GARRIREXRacing.service.bsConnection.StoryMissionsResult(
					reqResult,
					(res, err)=>{
						if (err == AsyncRequestError.None) {
							// After each result the mission id grows by one. With limit 5 and
							// mission 5, the next id is 6, which is above 5, so the loop stops. A
							// limit of zero or below, like the default -1, never stops it, so it
							// runs until a call fails.
							int nextMissionID = int.Parse(missionID);
							nextMissionID++;
							int limit = int.Parse(limitMissionID);
							if (limit > 0 && nextMissionID > limit) {
								state = State.Idle;
							} else {
								missionID = nextMissionID.ToString();
								state = State.Ready;
							}
						} else {
							state = State.Idle;
							Error(err);
						}
					}
					);
				break;
				
			case State.Wait:
				break;
			}
		}
		
		/// <summary>
		/// The inputs can be edited only while idle; during a run only the state name is drawn.
		/// </summary>
		public override void OnGUI () {
			if (state == State.Idle) {
				GUILayout.Label("worldID");
				worldID = GUILayout.TextField(worldID);
				GUILayout.Label("stageID");
				stageID = GUILayout.TextField(stageID);
				GUILayout.Label("missionID");
				missionID = GUILayout.TextField(missionID);
				GUILayout.Label("LimitMissionID");
				limitMissionID = GUILayout.TextField(limitMissionID);
			} else {
				GUILayout.Label(state.ToString());
			}
		}
	}
	
	// チュートリアル_アバター一覧取得API
	public class TutorialGetInitAvatar : Module {
		/// <summary>
		/// Fetches the tutorial avatar list; only the outcome is recorded.
		/// </summary>
		public override void Start () {
			var request = new JalvoDex.Protocol.TutorialGetInitAvatar.Request();
			GARRIREXRacing.service.bsConnection.TutorialGetInitAvatar(
				request,
				(result, err)=>{
					if (err == AsyncRequestError.None) {
						Success();
					} else {
						Error(err);
					}
				}
			);
		}
		
		public override void OnGUI () {
		}
	}
	
	// チュートリアル_初期アバター選択API
	public class TutorialSelectInitAvatar : Module {
		string	avatarId = string.Empty;
		
		public TutorialSelectInitAvatar() {
		}
		
		/// <summary>
		/// Used by the TEST list to choose an avatar without typing. The parameterless constructor
		/// leaves the field empty, so a value must be typed before calling.
		/// </summary>
		public TutorialSelectInitAvatar(int avatarId) {
			this.avatarId = avatarId.ToString();
		}
		
		public override void Start () {
			var request = new JalvoDex.Protocol.TutorialSelectInitAvatar.Request();
			request.avatarId = int.Parse(avatarId);
			GARRIREXRacing.service.bsConnection.TutorialSelectInitAvatar(
				request,
				(result, err)=>{
					if (err == AsyncRequestError.None) {
						Success();
					} else {
						Error(err);
					}
				}
			);
		}
		
		public override void OnGUI () {
			GUILayout.Label("AvatarID");
			avatarId = GUILayout.TextField(avatarId);
		}
	}
	
	// チュートリアル_車一覧取得API
	public class TutorialGetInitCar : Module {
		public override void Start () {
			// Fetches the tutorial car list; only the outcome is recorded.
			var request = new JalvoDex.Protocol.TutorialGetInitCar.Request();
			GARRIREXRacing.service.bsConnection.TutorialGetInitCar(
				request,
				(result, err)=>{
					if (err == AsyncRequestError.None) {
						Success();
					} else {
						Error(err);
					}
				}
			);
		}
		
		public override void OnGUI () {
		}
	}
	
	// チュートリアル_初期車選択API
	public class TutorialSelectInitCar : Module {
		string carID = string.Empty;

		public TutorialSelectInitCar() {
		}
		
		/// <summary>
		/// Used by the TEST list to choose a car without typing. As with the avatar, an empty field
		/// cannot be parsed.
		/// </summary>
		public TutorialSelectInitCar(int carID) {
			this.carID = carID.ToString();
		}
		
		public override void Start () {
			var request = new JalvoDex.Protocol.TutorialSelectInitCar.Request();
			request.carId = int.Parse(carID);
			GARRIREXRacing.service.bsConnection.TutorialSelectInitCar(
				request,
				(result, err)=>{
					if (err == AsyncRequestError.None) {
						Success();
					} else {
						Error(err);
					}
				}
			);
		}
		
		public override void OnGUI () {
			GUILayout.Label("carID");
			carID = GUILayout.TextField(carID);
		}
	}
	
	// チュートリアル_レース完了もらうものAPI
	public class TutorialRaceEnd : Module {
		/// <summary>
		/// Sends an empty request marking the end of the tutorial race.
		/// </summary>
		public override void Start () {
			var request = new JalvoDex.Protocol.TutorialRaceEnd.Request();
			GARRIREXRacing.service.bsConnection.TutorialRaceEnd(
				request,
				(result, err)=>{
					if (err == AsyncRequestError.None) {
						Success();
					} else {
						Error(err);
					}
				}
			);
		}
		
		public override void OnGUI () {
		}
	}
	
	// チュートリアル_ガシャを引くAPI
	public class TutorialTakeGasha : Module {
		/// <summary>
		/// Sends an empty request; the pull's content is not read here.
		/// </summary>
		public override void Start () {
			var request = new JalvoDex.Protocol.TutorialTakeGasha.Request();
			GARRIREXRacing.service.bsConnection.TutorialTakeGasha(
				request,
				(result, err)=>{
					if (err == AsyncRequestError.None) {
						Success();
					} else {
						Error(err);
					}
				}
			);
		}
		
		public override void OnGUI () {
		}
	}
	
	// チュートリアル_ガシャ結果確認API
	public class TutorialGetGashaObtainInfo : Module {
		/// <summary>
		/// Sends an empty request; TEST mode runs it right after TutorialTakeGasha.
		/// </summary>
		public override void Start () {
			var request = new JalvoDex.Protocol.TutorialGetGashaObtainInfo.Request();
			GARRIREXRacing.service.bsConnection.TutorialGetGashaObtainInfo(
				request,
				(result, err)=>{
					if (err == AsyncRequestError.None) {
						Success();
					} else {
						Error(err);
					}
				}
			);
		}
		
		public override void OnGUI () {
		}
	}
	
	// チュートリアル_チュートリアル終了API
	public class TutorialTutorialEnd : Module {
		/// <summary>
		/// Sends an empty request; the TEST list runs it before TutorialRookieEnd.
		/// </summary>
		public override void Start () {
			var request = new JalvoDex.Protocol.TutorialTutorialEnd.Request();
			GARRIREXRacing.service.bsConnection.TutorialTutorialEnd(
				request,
				(result, err)=>{
					if (err == AsyncRequestError.None) {
						Success();
					} else {
						Error(err);
					}
				}
			);
		}
		
		public override void OnGUI () {
		}
	}
	
	// チュートリアル_ルーキーズ終了API
	public class TutorialRookieEnd : Module {
		/// <summary>
		/// Sends an empty request as the last tutorial step in the TEST list.
		/// </summary>
		public override void Start () {
			var request = new JalvoDex.Protocol.TutorialRookieEnd.Request();
			GARRIREXRacing.service.bsConnection.TutorialRookieEnd(
				request,
				(result, err)=>{
					if (err == AsyncRequestError.None) {
						Success();
					} else {
						Error(err);
					}
				}
			);
		}
		
		public override void OnGUI () {
		}
	}
	
	// ガシャを限界まで引く
	public class GashaMarathon : Module {
		public enum State {
			None,
			GetInfos,
			GetInfo,
			TakeGold,
			Wait,
		}
		State state;
		int	paymentNo;
		/// <summary>
		/// Fixed gasha id used by both calls; there is no input field for it.
		/// </summary>
		int	gashaId = 16;

		/// <summary>
		/// Leaves None only when idle, so each Start begins one round.
		/// </summary>
		public override void Start () {
			if (state == State.None) {
				state = State.GetInfos;
			}
		}

		/// <summary>
		/// First fetches the gasha's info to learn its payment number, then takes one pull with
		/// that number. Either outcome of the pull returns the machine to None, so a round performs
		/// at most one pull.
		/// </summary>
		public override void Update () {
			switch (state) {
			case State.GetInfos:
				state = State.Wait;
				var reqGashaInfo = new JalvoDex.Protocol.GashasGetGashaInfo.Request();
				reqGashaInfo.gashaId = gashaId;
				GARRIREXRacing.service.bsConnection.GashasGetGashaInfo(
					reqGashaInfo,
					(result, err)=>{
						if (err == AsyncRequestError.None) {
							// The payment number comes from the info response and is reused
							// unchanged in the pull request.
							paymentNo = result.paymentNo;
							state = State.TakeGold;
						} else {
							state = State.None;
						}
					}
					);
				break;
				
			case State.GetInfo:
				break;
				
			case State.TakeGold:
				state = State.Wait;
				var req = new JalvoDex.Protocol.GashasTakeGoldGasha2.Request();
				req.gashaId = gashaId;
				req.takeNum = 1;
				req.paymentNo = paymentNo;
				GARRIREXRacing.service.bsConnection.GashasTakeGoldGasha2(
					req,
					(result, err)=>{
						if (err == AsyncRequestError.None) {
							state = State.None;
						} else {
							state = State.None;
						}
					}
					);
				break;
			}
		}

		public override void OnGUI () {
		}
	}
}
