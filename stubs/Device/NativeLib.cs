// Stand-in for the game's native Android plug-in NativeLib (not the device): no tampering found (0), country "JP", no bank id,
// no extra storage folders (null), no manifest data (null), device parameters at the caller's default; the alert dialog and
// the clipboard print.
using UnityEngine;

public static class NativeLib
{
	public static uint checkCrackStatus() { return 0; }

	public static void showAlertDialog(string title, string message, string positive, string negative, string neutral, string callbackObject)
	{
		HostLoop.Print("[dialog alert] " + title + ": " + message);
	}

	public static string GetApplicationManifestMetaData(string key) { return null; }
	public static string GetDisplayApplicationName() { return "GARRIREX Racing"; }
	public static string getSaveDataPath() { return null; }
	public static string getAndroidExternalFilesDir() { return null; }
	public static string getCountryCode() { return "JP"; }
	public static string getBankID() { return ""; }
	public static T getDeviceParameter<T>(string key, T defaultValue) { return defaultValue; }
	public static void CopyToClipboard(string text) { HostLoop.Print("[clipboard] " + text); }
}
