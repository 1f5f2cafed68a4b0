// The Race scene: the GameController object (RaceControllerMasterScript with its RaceDatabase) as the scene's only root,
// and the race HUD prefab it instantiates (RaceUIScript with the six buttons and the panels its scripts read by name).
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Builds the race scene's single root; the HUD is not created here but handed over as the
	/// prefab the race database holds.
	/// </summary>
	static void Race()
	{
		// Kept inactive while being set up, so the components' startup code first runs on
		// activation at the end, when uiMainPrefab is already assigned.
		var controller = new GameObject("RaceController");
		controller.tag = "GameController";
		controller.SetActive(false);
		// the scene's value: in Unity FindObjectsOfType also returns the children of GARRIREXRacing (AudioHolder ...)
		controller.AddComponent<RaceControllerMasterScript>().isInitialClean = false;
		// RaceDatabase is fetched, not added: the code relies on adding the master script having
		// put it on the object.
		controller.GetComponent<RaceDatabase>().uiMainPrefab = RaceUIPrefab();
		controller.SetActive(true);
	}

	// a child with a UISprite on each named grandchild
	static GameObject Sprites(GameObject parent, string name, params string[] children)
	{
		// Returns the holder, not the sprites: callers wire the holder into a script field, and
		// the sprites stay reachable under it by their names, such as Meter/100.
		var go = Child(parent, name);
		foreach (var c in children) Add<UISprite>(go, c);
		return go;
	}

	// the race button: holder with the script, its buttonObject a child named as the button (the name `press` finds)
	static T RaceButton<T>(GameObject ui, string name) where T : UIRaceButtonScript
	{
		// For "Accel": the holder AccelButton gets the script and its child Accel gets the
		// UIButton, so a typed `press Accel` finds the child and sends OnPress to the button
		// object.
		var holder = Child(ui, name + "Button");
		var button = Child(holder, name);
		button.AddComponent<UIButton>();
		var script = holder.AddComponent<T>();
		Wire(script, "buttonObject", button);
		return script;
	}

	/// <summary>
	/// Each field name is also the child's name, so Labels(x, p, "labelTitle") makes p/labelTitle
	/// with a UILabel and stores it in x.labelTitle; a name the script lacks makes Wire throw.
	/// </summary>
	static void Labels(object target, GameObject parent, params string[] fields)
	{
		foreach (var f in fields) Wire(target, f, Add<UILabel>(parent, f));
	}

	static GameObject RaceUIPrefab()
	{
		var ui = HostLoop.Prefab("RaceUI");
		var race = ui.AddComponent<RaceUIScript>();
		var wheel = RaceButton<UISteeringWheelScript>(ui, "Drift");
		// GetChild(0) is the button object RaceButton made, the holder's only child so far; the
		// wheel's Background and collider go on it.
		var wheelButton = wheel.transform.GetChild(0).gameObject;
		Child(wheelButton, "Background");
		wheelButton.AddComponent<BoxCollider>();
		var nitro = RaceButton<UIRaceNitroButtonScript>(ui, "Nitro");
		Child(nitro.transform.GetChild(0).gameObject, "Lamp");
		// Six entries in this order: Accel, Drift (the wheel), Nitro, Return, Skip, Share; the
		// wheel entry is the same instance wired to steeringWheel next.
		Wire(race, "listButton", new List<UIRaceButtonScript> { RaceButton<UIRaceButtonScript>(ui, "Accel"), wheel, nitro,
			RaceButton<UIRaceButtonScript>(ui, "Return"), RaceButton<UIRaceButtonScript>(ui, "Skip"), RaceButton<UIRaceButtonScript>(ui, "Share") });
		Wire(race, "steeringWheel", wheel);

		var navigation = Add<UINavigationScript>(ui, "Navigation");
		Wire(navigation, "objectPanel", Child(navigation.gameObject, "Panel"));
		var monitor = Child(navigation.gameObject, "Monitor");
		monitor.AddComponent<UIPanel>();
		Wire(navigation, "objectMonitor", monitor);
		// Add returns the UISprite, so the drift evaluation script lands on the same EvalDrift
		// object as its sprite.
		Wire(navigation, "evalDrift", Add<UISprite>(monitor, "EvalDrift").gameObject.AddComponent<UIEvalDriftScript>());
		Wire(race, "navigation", navigation);

		var speed = Add<UISpeedMeterScript>(ui, "SpeedMeter");
		Wire(speed, "meterObject", Sprites(speed.gameObject, "Meter", "1", "10", "100", "Unit"));
		Wire(race, "speedMeter", speed);

		var result = Add<UIRaceResultScript>(ui, "RaceResult");
		var basic = Child(result.gameObject, "PageBasic");
		Child(basic, "Content");
		Wire(result, "objPageBasic", basic);
		Wire(result, "objPageDetail", Child(result.gameObject, "PageDetail"));
		Wire(result, "objBlockBoth", Child(result.gameObject, "BlockBoth"));
		// Both sides get the same layout; each side name is at once the child's name and the
		// result's field, so it must match a field of UIRaceResultScript.
		foreach (var side in new[] { "resultPlayer", "resultEnemy" }) {
			var player = Add<UIRaceResultPlayerScript>(result.gameObject, side);
			// Unlike Labels, these fields take the label's GameObject, not the UILabel component.
			foreach (var f in new[] { "objectTime", "objectMaxSpeed", "object0_100Accel" }) Wire(player, f, Add<UILabel>(player.gameObject, f).gameObject);
			Wire(player, "userProfileScript", Add<UIUserProfileScript>(player.gameObject, "Profile"));
			Wire(result, side, player);
		}
		var drift = Add<UIRaceResultDriftScript>(result.gameObject, "Drift");
		// Eleven labels; each name must match a field of UIRaceResultDriftScript exactly as
		// spelled, labalTitle included.
		Labels(drift, drift.gameObject, "labelLATE", "labelLATE_value", "labelEARLY", "labelEARLY_value", "labelGOOD", "labelGOOD_value",
			"labelEXCELLENT", "labelEXCELLENT_value", "labelULTIMATE", "labelULTIMATE_value", "labalTitle");
		Wire(result, "resultDrift", drift);
		var detail = Add<UIRaceResultDetailScript>(result.gameObject, "Detail");
		var grid = Child(detail.gameObject, "Grid");
		grid.AddComponent<UIGrid>();
		Wire(detail, "objectGrid", grid);
		// One CornerItem sits inside the grid; it is wired as the detail's item object and carries
		// its own corner script.
		var corner = Child(grid, "CornerItem");
		var cornerScript = corner.AddComponent<UIRaceResultDriftCornerScript>();
		Wire(detail, "objectCornerItem", corner);
		Wire(cornerScript, "labelCornerNo", Add<UILabel>(corner, "CornerNo"));
		foreach (var f in new[] { "objectIn", "objectOut" }) {
			var o = Child(corner, f);
			// Title, Eval and Diff get labels but are wired to nothing; only their parent In or
			// Out object is stored.
			foreach (var n in new[] { "Title", "Eval", "Diff" }) Add<UILabel>(o, n);
			Wire(cornerScript, f, o);
		}
		Wire(result, "resultDetail", detail);
		Labels(result, result.gameObject, "labelButtonDetail", "labelButtonNext", "labelButtonBack", "labelButtonShare", "labelTitleTime",
			"labelTitleMaxSpeed", "labelTitle0_100Accel");
		Wire(race, "raceResult", result);

		var loading = Add<UILoadingPanelScript>(ui, "Loading");
		Wire(loading, "progressBar", Add<UISlider>(loading.gameObject, "Bar"));
		Wire(loading, "progressSubBar", Add<UISlider>(loading.gameObject, "SubBar"));
		var tips = Add<UILoadingTipsScript>(loading.gameObject, "Tips");
		Add<UILabel>(tips.gameObject, "Title");
		Add<UILabel>(tips.gameObject, "Text");
		Wire(loading, "loadingTips", tips);
		Wire(race, "loadingPanel", loading);

		Wire(race, "userProfileL", Add<UIUserProfileScript>(ui, "ProfileL"));
		Wire(race, "userProfileR", Add<UIUserProfileScript>(ui, "ProfileR"));

		var enemy = Add<UIEnemyInfoScript>(ui, "EnemyInfo");
		var panel = Child(enemy.gameObject, "Panel");
		Add<UITexture>(panel, "Avatar");
		// The avatar texture and the four labels are created by name only; just the panel itself
		// is wired.
		foreach (var n in new[] { "UserName", "CarName", "RP", "TeamName" }) Add<UILabel>(panel, n);
		Wire(enemy, "objectPanel", panel);
		var enemyNitro = Child(enemy.gameObject, "NitroInfo");
		enemyNitro.AddComponent<UISprite>();
		enemyNitro.AddComponent<UIEnemyNitroInfoEffectScript>();
		Wire(enemy, "objectNitroInfo", enemyNitro);
		Wire(race, "enemyInfo", enemy);
		Wire(race, "atlasReplacement", Child(ui, "AtlasReplacement"));

		var tutorial = Child(ui, "TutorialMessage");
		Add<UILabel>(tutorial, "MessageLabel");
		// The message list shares the object with UITutorialMessageScript and holds four message
		// IDs.
		tutorial.AddComponent<UITutorialMessageListScript>().messageIDs = new[] { "100012001", "100012002", "100012003", "100012004" };
		Wire(race, "tutorialMessage", tutorial.AddComponent<UITutorialMessageScript>());
		Wire(race, "tutorialAutopilotMessage", Child(ui, "TutorialAutopilot", false));
		// Must run last: Panels reparents SpeedMeter and RaceResult, made above, through Find on
		// the UI root; called earlier, Find would return null and the reparenting would throw.
		Panels(ui, race);
		return ui;
	}

	// a code-driven NGUI tween (disabled until played)
	static void Tween<T>(GameObject go, float duration) where T : UITweener
	{
		var tween = go.AddComponent<T>();
		tween.duration = duration;
		// A disabled UITweener gets no updates, so nothing animates until code enables it; the
		// banner's TweenPosition is added directly and stays enabled.
		tween.enabled = false;
	}

	// The panels UIPanelManagerScript switches: mainPanel (race time, tacho with the rocket-start lamp, nitro tank, checkpoint
	// time gap, rocket-start banner, 3-2-1), startPanel, frontPanel/Result (Win/Lose panel and the result), tutorialPanel;
	// the screen fade in front; the UIRoot and UI camera the rocket-start banner measures the screen with.
	static void Panels(GameObject ui, RaceUIScript race)
	{
		ui.AddComponent<UIRoot>();
		Child(ui, "Camera").AddComponent<Camera>();
		var panels = Child(ui, "Panels");
		var main = Child(panels, "mainPanel");
		Child(panels, "startPanel");
		Child(panels, "tutorialPanel");
		var result = Child(Child(panels, "frontPanel"), "Result");
		Wire(race, "panelManager", panels.AddComponent<UIPanelManagerScript>());

		var time = Add<UIRaceTimeScript>(main, "RaceTime");
		var timeBase = Child(time.gameObject, "Base");
		Wire(time, "objectBase", timeBase);
		Wire(time, "objectNumber", Sprites(timeBase, "Time", "Min1", "Sec10", "Sec1", "DN0", "DN00", "DN000"));
		Wire(race, "raceTime", time);

		var tacho = Add<UITachoMeterScript>(main, "TachoMeter");
		var meter = Sprites(tacho.gameObject, "Meter", "Needle", "WarningLamp");
		meter.transform.Find("WarningLamp").GetComponent<UISprite>().spriteName = "tacho_lamp";
		Wire(tacho, "meterSetObj", meter);
		Wire(tacho, "fadeOutDuration", 0.3f);
		Wire(race, "tachoMeter", tacho);

		var tank = Add<UINitroTankScript>(main, "NitroTank");
		// Three sprites named Nitro1 to Nitro3 (i + 1 for i = 0 to 2), each showing nitro_tank, go
		// to objectsNitro in that order.
		var nitros = new GameObject[3];
		for (int i = 0; i < 3; i++) {
			var sprite = Add<UISprite>(tank.gameObject, "Nitro" + (i + 1));
			sprite.spriteName = "nitro_tank";
			nitros[i] = sprite.gameObject;
		}
		Wire(tank, "objectsNitro", nitros);
		Wire(race, "nitroTank", tank);

		var check = Add<UICheckPointScript>(main, "CheckPoint");
		var checkBase = Child(check.gameObject, "Panel");
		Add<UISprite>(checkBase, "Background");
		Tween<TweenAlpha>(checkBase, 0.25f);
		Wire(check, "objectBase", checkBase);
		Wire(check, "objectNumber", Sprites(checkBase, "TimeDiff", "Sign", "Sec10", "Sec1", "DN0", "DN00", "DN000"));
		Wire(race, "checkPoint", check);

		var rocket = Add<UIRocketStartScript>(main, "RocketStart");
		// The rocket-start object itself is a UIWidget, and the banner is a sprite below it that
		// moves over 1.5 seconds.
		rocket.gameObject.AddComponent<UIWidget>();
		var banner = Add<UISprite>(rocket.gameObject, "Banner");
		banner.spriteName = "rocket_start";
		banner.gameObject.AddComponent<TweenPosition>().duration = 1.5f;
		Wire(rocket, "spriteObject", banner.gameObject);
		Wire(race, "rocketStart", rocket);

		var start = Add<UIStartPanelScript>(main, "StartPanel");
		// The count sprite starts inactive; spriteNames runs from count_3 down to count_go.
		var count = Child(start.gameObject, "Count", false);
		count.AddComponent<UISprite>();
		Wire(start, "objectSprite", count);
		Wire(start, "spriteNames", new[] { "count_3", "count_2", "count_1", "count_go" });
		Wire(race, "startPanel", start);

		var goal = Add<UIGoalPanelScript>(result, "GoalPanel");
		// The goal sprite fades over one second through a disabled tween, with the panel's tweener
		// control script wired beside it.
		var goalSprite = Add<UISprite>(goal.gameObject, "Goal").gameObject;
		Tween<TweenAlpha>(goalSprite, 1f);
		Wire(goal, "objectSprite", goalSprite);
		Wire(goal, "tweenController", goal.gameObject.AddComponent<UITweenerControlScript>());
		Wire(goal, "spriteNames", new[] { "goal_win", "goal_lose" });
		Wire(race, "goalPanel", goal);
		// Both were built as direct children of the UI root; moving them puts the speed meter on
		// mainPanel and the result under frontPanel/Result, the panels the manager switches.
		ui.transform.Find("SpeedMeter").parent = main.transform;
		ui.transform.Find("RaceResult").parent = result.transform;

		var fade = Add<UIFadeRaceScript>(ui, "Fade");
		Wire(fade, "objectPlane", new[] { Add<UISprite>(fade.gameObject, "Foreground").gameObject, Add<UISprite>(fade.gameObject, "BackStartGoal").gameObject });
		Wire(race, "fadeRace", fade);
	}
}
