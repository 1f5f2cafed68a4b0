/*
 * Acts as the app's persistent root object. The first instance to wake becomes a static singleton,
 * sets the disk-cache limits and frame rate, starts the social, games and notification SDKs, adds
 * the service components, loads the language data and then survives scene loads. Other code
 * reaches the shared state through instance and through the service getter, which returns the
 * Services bag that StartupServices fills. The nested classes carry data between screens:
 * NextRaceParameter describes the race about to start, RaceResultParameter holds what came back
 * from it, and DebugParameters holds developer toggles. Awake must have run before service is
 * read, and DestroyThis drops both the singleton and the service bag.
 */
global using BNGRacing = GARRIREXRacing;
using UnityEngine;
using P31RestKit;

using JalvoDex.JsonSchema.Response;

using FyberPlugin;

using System;
using System.Security.Cryptography;

public class GARRIREXRacing : MonoBehaviour
{
   
	#region SerializableData
	/// <summary>
	/// Everything the race scene needs to set up one race: the stage with its laps, preset and
	/// music, which side the player starts on, the two drivers with their cars and race settings,
	/// and team info.
	/// </summary>
	[System.Serializable]
	public class NextRaceParameter
	{
		[System.Serializable]
		public class Player
		{
			public string name;
			public string socialIconUrl;
			public string carIconPath = string.Empty;
			public string avatarIconPath = string.Empty;
			public int level;
			public int ranking_class = -1;
			public string achievement_name_id;
			public int driftUltimateProbability;
			public int useNitroNum;
			public float stageBestTime;
			public float maxSpeed;
			public float maxSpeedTime100;
			public CarParameter car = new CarParameter();
			public RaceParameter raceParameter = new RaceParameter();
		}
		
		/// <summary>
		/// Enemy carries nameId and ghostData, which Player lacks. Only Player holds a best stage
		/// time and speed records.
		/// </summary>
		[System.Serializable]
		public class Enemy
		{
			public string nameId;
			public string name;
			public string socialIconUrl;
			public string carIconPath = string.Empty;
			public string avatarIconPath = string.Empty;
			public int level;
			public int ranking_class = -1;
			public string achievement_name_id;
			public int driftUltimateProbability;
			public int useNitroNum;
			public CarParameter car = new CarParameter();
			public RaceParameter raceParameter = new RaceParameter();
			public string ghostData;
		}
		
		public class TeamInfo
		{
			public class Info
			{
				public string teamName;
				public string emblemMainIconPath;
				public string emblemBgIconPath;
				public string emblemSocialIconUrl;
				public int teamRole;
				public int team_rank = -1;
			}
			public Info player;
			public Info opponent;
		}
		
		public string raceId;
		public string scenarioId;
		public int stageId;
		public int stageLaps;
		public int stagePresetNo;
		public int bgmId;
		public PlayerSide playerSide;
		public Player player = new Player();
		public Enemy enemy = new Enemy();
		public bool unlockNitro;
		
		public class Story
		{
			public bool isTutorial = false;
			public int bossFlag;
		}
		/// <summary>
		/// story and weekMission have no initializer and stay null unless set, unlike player, enemy
		/// and teamInfo, which are created with the object, so readers must check them before use.
		/// </summary>
		public Story story;
		
		// Weekly Mission only
		public class WeekMission
		{
			public int bossFlag;
		}
		public WeekMission weekMission;
		public bool handleTouch;
		public TeamInfo teamInfo = new TeamInfo();
		
		/// <summary>
		/// The values are fixed explicitly, so an integer 0 or 1 cast to PlayerSide maps to Left or
		/// Right.
		/// </summary>
		public enum PlayerSide
		{
			Left = 0,
			Right = 1
		}
	}
	#endregion
	
	/// <summary>
	/// The raceResultParameter field that holds this has no initializer, unlike nextRaceParameter,
	/// so it is null until a result is assigned.
	/// </summary>
	public class RaceResultParameter
	{
		public RaceType raceType;
		public object savedRequest;
		public bool isWin;
		public int useNitro;
		public int numUltimate;
		public int numExcellent;
		public int numGood;
		public int maxUltimateCombo;
		public bool isRocketStart;
		public float maxSpeed;
		public float timeTo100;
		public float goalTime;
		public string ghostData;
	}

	#region SerializableData
	public class DebugParameters
	{
		public bool alwaysTireSmoke = false;
		public bool alwaysSparkle = false;
		public bool isDispDebugLine = false;
		public bool isDispDebugMesh = false;
		public bool isDispTireSmoke = true;
		public bool isDispHeadLight = true;
		public int playerMode;
		/// <summary>
		/// playerMode is a plain int: 1 and 2 match PlayerModes.Ai and Ghost, and its default of 0
		/// matches neither.
		/// </summary>
		public enum PlayerModes { Ai = 1, Ghost = 2 }
		public bool disableAINitro = false;
		public bool enableDataLogger = false;
		public SoundManager.SoundID bgmID;
	    public bool webviewUseEditorLocal = true;
		public string lastPlayerGhostDataBase64;
		public bool enableSlopeForce = false;
		public bool enableLoopStage = false;
		public bool isUseProductionCamera = true;
		public int playerNitroOdds = -1;	// debug player nitro odds
		public int enemyNitroOdds = -1;		// debug enemy nitro odds
		public bool enableRaceDebugDraw = true;
		public bool enabledAiRocketStart = true;
	}
	#endregion

	#region Private variable
	/// <summary>
	/// Set by the first Awake and cleared by DestroyThis. A second instance that wakes while it is
	/// set destroys its own GameObject.
	/// </summary>
	private static GARRIREXRacing _instance = null;
	/// <summary>
	/// Read only once, in Awake, and handed to Application.targetFrameRate before the services
	/// start.
	/// </summary>
	[SerializeField]
	private int targetFrameRate = 60;
	#endregion
	
	#region Private variable
	/// <summary>
	/// These flags are static, so they are shared across instances and are not reset by
	/// DestroyThis.
	/// </summary>
	public static bool isTestGarage = false;
	public static bool isTestDrive = false;
	#endregion
	
	#region Variable
	public GameLanguage gameLanguage = new GameLanguage();
	public PlayerDataScript playerData = new PlayerDataScript();
	public NextRaceParameter nextRaceParameter = new NextRaceParameter();
	public RaceResultParameter raceResultParameter;
	public DebugParameters debugParameters = new DebugParameters();
	public string appUpdateUrl;
	public bool useShaderHolder = false;
	public bool inReview = false;
	public bool inMaintenance = false;	// Maintenance
	public GameObject CubemapCamerasPrefab;
	public GameObject MirrorBallPrefab;
	public string fontName;
	#endregion
	
	#region Static Variable
	/// <summary>
	/// Null until the first Awake and again after DestroyThis, so callers that may run outside that
	/// window have to check it.
	/// </summary>
	public static GARRIREXRacing instance {
		get
		{
			return _instance;
		}
	}
	#endregion

	
	#region Services
	/// <summary>
	/// Bag of references to the components that StartupServices creates. Several fields are typed
	/// as interfaces and receive Android-specific classes, such as the store, contribution and
	/// cloud backup implementations, so callers that use the interface type do not depend on those
	/// classes.
	/// </summary>
	public class Services
	{
		[System.NonSerialized]
		public AssetBundleLoadService assetBundleLoad;
		[System.NonSerialized]
		public AssetBundlePathService assetBundlePath;
		[System.NonSerialized]
		public AssetBundleVersionCheckService assetBundleVersionCheck;
		[System.NonSerialized]
		public CarFactoryService carFactory;
		[System.NonSerialized]
		public StageFactoryService stageFactory;
		[System.NonSerialized]
		public EffectFactoryService effectFactory;
		[System.NonSerialized]
		public LocalSaveDataService localSaveData;
		public WwwRequestService wwwRequest;
		[System.NonSerialized]
		public IBsConnectionService bsConnection;
		[System.NonSerialized]
		public GarageFactoryService garageFactory;
		[System.NonSerialized]
		public StageModelFactoryService stageModelFactory;
		[System.NonSerialized]
		public WheelFactoryService wheelFactory;
		[System.NonSerialized]
		public WaitingCarsService waitingCars;
		[System.NonSerialized]
		public PlayerPrefsService playerPrefs;
		[System.NonSerialized]
		public TextListService textList;
		[System.NonSerialized]
		public AssetBundleTextFactoryService assetBundleTextFactory;
		[System.NonSerialized]
		public ClockService clockService;
		[System.NonSerialized]
		public IInGameStoreService inGameStore;
		[System.NonSerialized]
		public ErrorDialogService errorDialog;
		[System.NonSerialized]
		public PendingTransactionProcessService pendingTransactionProcess;
		[System.NonSerialized]
		public TOSService termsOfService;
		[System.NonSerialized]
		public IContributionService contributionService;
		[System.NonSerialized]
		public SNSAvatarService snsAvatarService;
		[System.NonSerialized]
		public IAchievementService achievementService;
		[System.NonSerialized]
		public PackageInfomationService packageInfomationService;
		[System.NonSerialized]
		public INotificationService notificationService;
		[System.NonSerialized]
		public IAdvertiseService advertiseService;
		public GCCollectService gccollectService;
        [System.NonSerialized]
        public TapjoyService tapjoyService;
		[System.NonSerialized]
		public EveryplayService everyplayService;
		[System.NonSerialized]
		public AppLovinService appLovinService;
		[System.NonSerialized]
		public AdColonyService adcolonyService;
		[System.NonSerialized]
		public UnityAdsService unityadsService;
		[System.NonSerialized]
		public MediationService mediationService;
		[System.NonSerialized]
		public FyberService fyberService;			// Fyber
		[System.NonSerialized]
		public ICloudBackupService cloudBackupService;
		
		[System.NonSerialized]
		public ResolutionService resolutionService;
	}
	
	public enum RaceType
	{
		StoryMission = 0,
		TutorialRace,
		RaceGeneric,
	}

	public enum RaceBattleError { NoError = 0 }
	
	/// <summary>
	/// Created with the object, so the bag exists but its fields stay null until StartupServices
	/// fills them. DestroyThis sets it to null.
	/// </summary>
	private Services _service = new Services();
	#endregion
	
	// Static getter
	public static Services service {
		// Dereferences instance without a check, so this may only be used while the singleton is
		// set and before DestroyThis has cleared _service.
		get
		{
			return instance._service;
		}
	}

	/// <summary>
	/// Starts the external SDKs first, then adds the service components, activates the AudioHolder
	/// child and keeps the audio middleware's manager object alive across scenes. Awake calls it
	/// once, after _instance is set.
	/// </summary>
	void StartupServices()
	{
		
		//----------------------------------
		// 外部連携系のSDK初期化
		//----------------------------------
		/// Facebookの初期化
		Prime31.FacebookAndroid.init(true);
		
		// InitializeInstance must come before Activate so that the activated platform uses this
		// configuration, which enables saved games.
		GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
			.EnableSavedGames()
			.Build();
		GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
		GooglePlayGames.PlayGamesPlatform.Activate();		
		
		/// Twitterの初期化
		Prime31.TwitterAndroid.init(
			"YOUR_TWITTER_CONSUMER_KEY",
			"YOUR_TWITTER_CONSUMER_SECRET",
			"app-driftspirits"
		);
		
		/// 通知SDK初期化
		NotificationHandler.Initialize();
		
		//----------------------------------
		// サービスの起動順
		//----------------------------------
		/// AssetBundleLoadService              AssetBundlePathService
		///                          |                  |
		///                         AssetBundleVersionCheckService
		///                                     |
		///               ------------------------------------------------
		///               |         |         |               |           |
		///         CarFactory  StageFactory  EffectFactory  ClockService CollectService
		///
		_service.assetBundleLoad = gameObject.AddComponent<AssetBundleLoadService>();
		// On an active GameObject, AddComponent runs each new component's Awake at once, so the
		// order of these lines is the order in which those Awake methods run.
		_service.carFactory = gameObject.AddComponent<CarFactoryService>();
		_service.stageFactory = gameObject.AddComponent<StageFactoryService> ();
		_service.effectFactory = gameObject.AddComponent<EffectFactoryService> ();
		_service.assetBundlePath = gameObject.AddComponent<AssetBundlePathService>();
		_service.assetBundleVersionCheck = gameObject.AddComponent<AssetBundleVersionCheckService>();
		_service.localSaveData = gameObject.AddComponent<LocalSaveDataService>();
		_service.wwwRequest = gameObject.AddComponent<WwwRequestService>();
		_service.bsConnection = gameObject.AddComponent<BsConnectionService>();
		_service.garageFactory = gameObject.AddComponent<GarageFactoryService>();
		_service.stageModelFactory = gameObject.AddComponent<StageModelFactoryService>();
		_service.wheelFactory = gameObject.AddComponent<WheelFactoryService>();
		_service.waitingCars = gameObject.AddComponent<WaitingCarsService>();
		_service.playerPrefs = gameObject.AddComponent<PlayerPrefsService>();
		_service.textList = gameObject.AddComponent<TextListService>();
		_service.assetBundleTextFactory = gameObject.AddComponent<AssetBundleTextFactoryService>();
		_service.clockService = gameObject.AddComponent<ClockService>();
		_service.inGameStore = gameObject.AddComponent<InGameStoreServiceAndroid>();
		_service.contributionService = gameObject.AddComponent<ContributionServiceAndroid>();
		_service.snsAvatarService = gameObject.AddComponent<SNSAvatarFacebookAndroid>();
		_service.achievementService = gameObject.AddComponent<AchievementServiceImpl>();
		_service.cloudBackupService = gameObject.AddComponent<CloudBackupServiceAndroid>();
		_service.errorDialog = gameObject.AddComponent<ErrorDialogService>();
		_service.pendingTransactionProcess = gameObject.AddComponent<PendingTransactionProcessService> ();
		_service.termsOfService = gameObject.AddComponent<TOSService>();
		_service.packageInfomationService = gameObject.AddComponent<PackageInfomationService>();
		_service.notificationService = gameObject.AddComponent<NotificationService>();
		// Added without keeping a reference, so no field in Services points to it.
		gameObject.AddComponent<SmartBeatService>();
		_service.advertiseService = gameObject.AddComponent<AdvertiseServiceJapanese>();
		_service.gccollectService = gameObject.AddComponent<GCCollectService>();
		_service.tapjoyService = gameObject.AddComponent<TapjoyService>();
		
		_service.everyplayService = gameObject.AddComponent<EveryplayService>();
		// The only service in this list whose Init is called right after it is added.
		_service.everyplayService.Init();

		// Fyber
		_service.fyberService = gameObject.AddComponent<FyberService>();		

		// NGUITools creates this as a component on a new child GameObject, not on this object, so
		// it has its own transform under this one.
		_service.resolutionService = NGUITools.AddChild<ResolutionService>(gameObject);
		
		// Checks only direct children and stops at the first one named AudioHolder. If there is
		// none, nothing is activated.
		foreach (Transform child in transform)
		{
			if (child.name == "AudioHolder")
			{
				child.gameObject.SetActive(true);
				break;
			}
		}
		
		// CRI 機種対応（pause時の見通し対応）
		GameObject criwareManagerObject = CriWare.managerObject;
		// A null manager object is skipped, and the component is added only when it is missing, so
		// a repeated call does not add a duplicate.
		if (criwareManagerObject != null && criwareManagerObject.GetComponent<DontDestroyOnLoadBehavior>() == null) {
			criwareManagerObject.AddComponent<DontDestroyOnLoadBehavior>();
		}
	}

	/// <summary>
	/// Copies the text of each stored crash report into an array of the same length, then clears
	/// all reports. A slot whose report is null stays null, so callers must skip null entries. With
	/// no reports, it returns an empty array.
	/// </summary>
	public string[] GetAndRemoveCrashReports()
	{
		string[] buff = new string[CrashReport.reports.Length]; 
		for (int i = 0; i < CrashReport.reports.Length; i++)
		{
			if (CrashReport.reports[i] == null)
				continue;
			buff[i] = CrashReport.reports[i].text;
		}
		CrashReport.RemoveAll();
		return buff;
	}

	//---------------------------------
	// MonoBehaivor method
	//---------------------------------
	public void Awake()
	{
		if (_instance != null) {
			Destroy(this.gameObject);
			return;
		}
		// _instance is set before StartupServices, so any service Awake reached through
		// AddComponent that reads instance or service already finds this object.
		_instance = this;
		
		/// [MEMO]キャッシュの設定。キャッシュを使わないものも、変な挙動しちゃった場合のデバッグ用に入れている
		/// [MEMO]マージン込みで２ＧＢ
		Caching.maximumAvailableDiskSpace = 2147483648;
		
		// [MEMO] Expire: 30 days
		Caching.expirationDelay = 2592000;
		
		Application.targetFrameRate = targetFrameRate;
		
		StartupServices();
		
		// Runs after StartupServices, so the services already exist when the language data loads.
		gameLanguage.Load();
		
		// Passing the component keeps its whole GameObject, with every service component added
		// above, alive across scene loads.
		DontDestroyOnLoad(_instance);
	}

	/// <summary>
	/// Clears the singleton and the service bag before destroying the GameObject, so the next
	/// instance to Awake becomes the new singleton and builds fresh services. service must not be
	/// read in between.
	/// </summary>
	public void DestroyThis()
	{
		_instance = null;
		_service = null;
		Destroy(this.gameObject);
	}
}

// @DebugSettings { begin
public static class GARRIREXRacingBuildInfomation {
	public static string bundleVersion="2.6.0";
	public static string date="08/01/2016 14:34:31";
	public static string buildProfile="Release";
	public static string buildUser="build_agent";
	/// <summary>
	/// Has no initializer, so it holds Region's default value until it is assigned.
	/// </summary>
	public static Region region;
}
// @DebugSettings }
