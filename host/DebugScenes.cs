// The debug build's scenes: the debug menu, the old debug main menu and the test scenes that have a script.
// Each starts with the persistent GARRIREXRacing object, as the Boot scene makes it.
using UnityEngine;

public static partial class Scenes
{
	// false: not a debug scene
	static bool DebugScene(string name)
	{
		switch (name) {
		case "DebugMenu": Boot(false); new GameObject("DebugMenu").AddComponent<DebugMenuScript>(); return true;
		case "MainMenu": Boot(false); new GameObject("MainMenu").AddComponent<MainMenuScript>(); return true;
		case "StageSelect": Boot(false); new GameObject("StageSelect").AddComponent<StageSelectScript>(); return true;
		case "TestGarage": {
			Boot(false);
			var camera = new GameObject("GarageCamera");
			camera.tag = "GarageCamera";
			camera.AddComponent<Camera>();
			camera.AddComponent<GarageCameraController>();
			Wire(new GameObject("TestGarage").AddComponent<GarageTuningController>(), "carId", 6);	// a car of mst_cars.txt
			return true;
		}
		case "dev-e NetworkTest": {
			bool fresh = GARRIREXRacing.instance == null;
			Boot(false);
			var go = new GameObject("NetworkTest");
			go.SetActive(false);
			Wire(go.AddComponent<ValvanorNetworkTest>(), "mode", NetworkTestMode);
			if (fresh) new GameObject("ServerReady").AddComponent<ServerReady>().scene = go; else go.SetActive(true);
			return true;
		}
		case "dev-e NotificationTest": Boot(false); new GameObject("NotificationTest").AddComponent<ValvanorNotificationTest>(); return true;
		case "TapjoyTest": Boot(false); new GameObject("TapjoyTest").AddComponent<nada_TapjoyTest>(); return true;
		}
		return false;
	}

	// the network test's inspector mode: the fixed TEST scenario, or GUI (pick a module, CallAPI)
	public static ValvanorNetworkTest.Mode NetworkTestMode = ValvanorNetworkTest.Mode.TEST;
}

// Started directly (not from the debug menu), the network test scene finds the in-process dummy server still reading its
// master data (some 20 frames); its object starts when the server is ready, as the real scene found its game server up.
public class ServerReady : MonoBehaviour
{
	public GameObject scene;

	void Update()
	{
		var db = ((BsConnectionDummyService)GARRIREXRacing.service.bsConnection).db;
		if (db == null || !db.isReady) return;
		scene.SetActive(true);
		Destroy(gameObject);
	}
}
