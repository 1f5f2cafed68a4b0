// The scenes the code loads. Scene files are not part of the source; each scene here is the short code that creates
// its objects with the project's real components, named and tagged as the code looks them up.
using System;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	public static void Build(string name)
	{
		switch (name) {
		case "Boot": Boot(); break;
		case "TitleLogo": TitleLogo(); break;
		case "OutGame": OutGame(); break;
		case "Race": Race(); break;
		default:
			if (DebugScene(name)) break; HostLoop.Print("[host] scene " + name + " has no objects here"); break;
		}
	}

	// Sets a [SerializeField] the scene would have wired.
	public static void Wire(object target, string field, object value)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType) {
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f != null) { f.SetValue(target, value); return; }
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}

	static GameObject Child(GameObject parent, string name, bool active = true)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.SetActive(active);
		return go;
	}

	// the car's sounds: SoundManager.InstantiateObj copies the AudioHolder child named as the id (its sid2fn name)
	static readonly string[] Sounds3D = { "SE_ENGINE_1P", "SE_ENGINE_2P", "SE_ROCKET_START", "SE_DRIFT_SKID_1P", "SE_DRIFT_SKID_2P", "SE_NITRO_LOOP", "SE_NITRO_ON_3D" };

	// Boot: the persistent GARRIREXRacing prefab (AudioHolder with the sound sources, EffectLightBlurCamera) and BootScript.
	static void Boot(bool bootScript = true)
	{
		if (GARRIREXRacing.instance == null) {
			var root = new GameObject("GARRIREXRacing");
			root.SetActive(false);
			var audio = Child(root, "AudioHolder", false);
			audio.AddComponent<SoundManager>();
			Child(audio, "Listener");
			var sources = Child(audio, "sources");
			// the cues SoundManager's sid2fn patterns find ("^SE\d\d_CHECKBOX$" for SE_CHECK), jingles included
			foreach (SoundManager.SoundID id in Enum.GetValues(typeof(SoundManager.SoundID))) {
				string s = id == SoundManager.SoundID.SE_CHECK ? "SE_CHECKBOX" : id.ToString();
				var holder = Array.IndexOf(Sounds3D, s) >= 0 ? Child(audio, s) : sources;
				if (s.StartsWith("SE_")) holder.AddComponent<CriAtomSource>().cueName = "SE01_" + s.Substring(3);
				if (s.StartsWith("JNG_")) holder.AddComponent<CriAtomSource>().cueName = "JNG01_" + s.Substring(4);
			}
			var blur = Child(root, "EffectLightBlurCamera");
			blur.AddComponent<Camera>();
			blur.AddComponent<CarEffectLightBlurManager>();
			root.SetActive(true);
			root.AddComponent<GARRIREXRacing>();
		}
		if (bootScript) new GameObject("Boot").AddComponent<BootScript>();
	}

	static void TitleLogo()
	{
		new GameObject("TitleLogo").AddComponent<TitleLogoScript>();
	}

	static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	static void AddAll(GameObject go, params Type[] types)
	{
		foreach (var t in types) go.AddComponent(t);
	}

	// OutGame: OutGameScript and the WebController object, its children named after WebController.Scene values
	// (MainPage with its scene children); the HC scripts that register themselves sit in "_Common" children, the
	// others under MainPage, Result or Tutorial, whose OnEnable registers all children.
	static void OutGame()
	{
		new GameObject("OutGame").AddComponent<OutGameScript>();
		var web = new GameObject("WebController");
		web.SetActive(false);
		var controller = web.AddComponent<WebController>();
		web.AddComponent<WebSoundResourceScript>();
		AddAll(Child(web, "_Common"), typeof(HCApiCallScript), typeof(HCControlSoundScript), typeof(HCAssetDownloadScript));
		Child(web, "Title").AddComponent<HCTitleScript>();
		Child(web, "Maintenance").AddComponent<HCMaintenanceScript>();
		var story = Child(web, "Story").AddComponent<HCStoryScript>();
		Child(web, "Result").AddComponent<HCResultScript>();
		var tutorialObject = Child(web, "Tutorial");
		var tutorial = tutorialObject.AddComponent<HCTutorialScript>();
		tutorialObject.AddComponent<HCTransferScript>();
		Add<HCUserRegistScript>(tutorialObject, "UserRegist");
		var tutorialRace = Add<HCTutorialRaceScript>(tutorialObject, "TutorialRace");
		Wire(tutorialRace, "stageID", TutorialStageID);
		Wire(tutorialRace, "missionID", TutorialMissionID);
		var mainObject = Child(web, "MainPage");
		var main = mainObject.AddComponent<HCMainPageScript>();
		var common = Child(mainObject, "_Common");
		var gasoline = common.AddComponent<HCGasolineScript>();
		var carsActivate = common.AddComponent<HCCarsActivateScript>();
		var myCarActivate = common.AddComponent<HCMyCarActivateTimeScript>();
		AddAll(common, typeof(HCKnowledgeScript), typeof(HCUseItemScript), typeof(HCVideoAdScript), typeof(HCApplicationQuitScript));
		Child(mainObject, "MyPage").AddComponent<HCMyPageScript>();
		var battle = Child(mainObject, "Battle");
		AddAll(battle, typeof(HCBattlePageScript), typeof(HCBattleCarSelectScript), typeof(HCStoryMissionScript),
			typeof(HCRaceGenericScript), typeof(HCVSBattleScript), typeof(HCRankingScript));
		var garageObject = Child(mainObject, "Garage");
		var garage = garageObject.AddComponent<HCGarageScript>();
		AddAll(garageObject, typeof(HCCarBoxScript), typeof(HCCarDressUpScript), typeof(HCCarGradeUpScript), typeof(HCTuneUpScript),
			typeof(HCPartsPowerUpScript), typeof(HCSellCarScript), typeof(HCSellPartsScript));
		Child(mainObject, "Agent").AddComponent<HCAgentScript>();
		AddAll(Child(mainObject, "Shop"), typeof(HCShopScript), typeof(HCGoldShopScript), typeof(HCFreeGoldScript));
		Child(mainObject, "PresentBox").AddComponent<HCPresentBoxScript>();
		AddAll(Child(mainObject, "Option"), typeof(HCOptionScript), typeof(HCOptionVideoAdsScript), typeof(HCSerialCodeScript),
			typeof(HCInvitationCodeScript), typeof(HCShowTransferScript), typeof(HCContactPlayerIDScript),
			typeof(HCGooglePlayGamesAuthScript), typeof(HCAchievementUIScript));
		AddAll(Child(mainObject, "Avatar"), typeof(HCSelectAvatarScript), typeof(HCSNSAvatarScript));
		Child(mainObject, "BuyHistory").AddComponent<HCBuyHistoryScript>();
		Child(mainObject, "Profile").AddComponent<HCProfileScript>();
		AddAll(Child(mainObject, "Friend"), typeof(HCFriendScript), typeof(HCFriendBattleSortScript));
		Child(mainObject, "Team").AddComponent<HCTeamScript>();
		Wire(battle.GetComponent<HCBattleCarSelectScript>(), "garageScript", garage);
		Wire(garage, "carsActivateScript", carsActivate);
		Wire(garageObject.GetComponent<HCTuneUpScript>(), "mycarActivateTimeScript", myCarActivate);
		Wire(controller, "gasolineScript", gasoline);
		Wire(controller, "carsActivateScript", carsActivate);
		Wire(controller, "myCarActivateScript", myCarActivate);
		Wire(controller, "storyScript", story);
		Wire(controller, "mainPageScript", main);
		Wire(controller, "tutorialScript", tutorial);
		Wire(controller, "prefabViewCarUI", ViewCarUIPrefab());
		var garageCamera = new GameObject("GarageCamera");
		garageCamera.tag = "GarageCamera";
		garageCamera.AddComponent<Camera>();
		garageCamera.AddComponent<GarageCameraController>();
		web.SetActive(true);
	}

	public static int TutorialStageID = 1, TutorialMissionID = 1;

	static GameObject ViewCarUIPrefab()
	{
		var prefab = HostLoop.Prefab("ViewCarUI");
		prefab.AddComponent<UIRoot>();
		var ui = prefab.AddComponent<ViewCarUIScript>();
		Child(prefab, "Camera").AddComponent<Camera>();
		Wire(ui, "buttonObject", Child(prefab, "Back"));
		var label = Child(prefab, "CarName");
		label.AddComponent<UILabel>();
		Wire(ui, "carNameLabelObject", label);
		return prefab;
	}

	// press/release of an NGUI button: the object with that name.
	public static void SetButton(string name, bool pressed)
	{
		var go = GameObject.Find(name);
		if (go == null) { HostLoop.Print("[host] no button " + name); return; }
		go.SendMessage("OnPress", pressed);
	}

	// typed `labels`: the text of each active NGUI label and the sprite each active NGUI sprite shows (digits, lamps), by object
	public static void PrintLabels()
	{
		foreach (var widget in UnityEngine.Object.FindObjectsOfType<UIWidget>()) {
			string text = widget is UILabel label ? label.text : (widget as UISprite)?.spriteName;
			if (!widget.enabled || string.IsNullOrEmpty(text)) continue;
			var parent = widget.transform.parent;
			HostLoop.Print((widget is UILabel ? "[label] " : "[sprite] ") + (parent != null ? parent.name + "/" : "") + widget.name + ": " + text);
		}
	}
}
