// Host settings: every server address of GARRIREXRacingServerPath points at this machine (folders of this repo),
// never at the names written in the code.
using System.IO;
using UnityEngine;

public static class Settings
{
	/// <summary>
	/// Walks up from the working directory, then from the executable's folder, to the first folder
	/// holding GARRIREXRacing.csproj; if neither walk finds it, the working directory is the root.
	/// </summary>
	public static string FindRepoRoot()
	{
		string dir = Directory.GetCurrentDirectory();
		for (string d = dir; d != null; d = Path.GetDirectoryName(d)) {
			if (File.Exists(Path.Combine(d, "GARRIREXRacing.csproj"))) return d;
		}
		for (string d = System.AppContext.BaseDirectory; d != null; d = Path.GetDirectoryName(d)) {
			if (File.Exists(Path.Combine(d, "GARRIREXRacing.csproj"))) return d;
		}
		return dir;
	}

	public static void Apply(string root, string saveFolder = null)
	{
		string assets = Path.Combine(root, "Assets", "StreamingAssets");
		Application.streamingAssetsPath = assets;
		// A given saveFolder replaces the default host/save; it is created here, so the cache path
		// set beneath it has a parent.
		Application.persistentDataPath = saveFolder ?? Path.Combine(root, "host", "save");
		Directory.CreateDirectory(Application.persistentDataPath);
		Application.temporaryCachePath = Path.Combine(Application.persistentDataPath, "cache");
		// Assets, web view and maintenance bases become file URLs into StreamingAssets; only the
		// game server stays HTTP, on loopback.
		string local = "file://" + assets + "/";
		GARRIREXRacingServerPath.assetBundleBase = local + "AssetBundleServer/";
		GARRIREXRacingServerPath.webViewBase = local + "WebView/";
		GARRIREXRacingServerPath.maintenanceView = local + "Maintenance/";
		GARRIREXRacingServerPath.game = "http://127.0.0.1/game_server/";
	}
}
