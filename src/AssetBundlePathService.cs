/*
 * Builds asset bundle URLs from one of three sources: local streaming assets, a debug folder under
 * streaming assets, or a server reached through AssetBundleProxy. Request must run first, because
 * it fills the per-platform base paths and the proxy and then sets isValidDownloadPath. After
 * that, GetAssetBundleURL picks the local, debug or server form. The static helpers return export
 * folder locations under the data and streaming assets paths.
 */
using UnityEngine;
using System;
using System.IO;

public class AssetBundlePathService : MonoBehaviour, IAsyncRequest<object, object> 
{
    public bool isDebugPathUsed = false;
    public bool isValidDownloadPath = false;

    // URL
    private string debugDownloadBasePath; // "テストサーバーダウンロードパス";
    private string localLoadBasePath; // ローカルダウンロードパス

    private AssetBundleProxy proxy;

    static string serverVersion = "00100";
    static string serverKey = "YOUR_SERVER_KEY";

    public static string debugExportPath {
        get {
            return Path.Combine(Application.streamingAssetsPath, "Debug");
        }
    }

    public static string GetDeployExportPath(Region region) {
        return Path.Combine(Application.dataPath, "GARRIREXRacing/AssetBundle/Deploy/" + region.ToString());
    }

    public static string GetVersionCheckExportPath(Region region) {
        return Path.Combine(Application.dataPath, "GARRIREXRacing/AssetBundle/Version/" + region.ToString());
    }

    public static string localExportPath {
        get {
            return Path.Combine(Application.streamingAssetsPath, "AssetBundle");
        }
    }

    public void Request(object req, AsyncCallback<object> callback) {
        debugDownloadBasePath = debugExportPath;

        if (Application.platform == RuntimePlatform.Android) {
            debugDownloadBasePath = Path.Combine(debugDownloadBasePath, platformFolder);
            localLoadBasePath = Path.Combine(localExportPath, platformFolder);
        } else {
            debugDownloadBasePath = "file:///" + Path.Combine(debugDownloadBasePath, platformFolder);
            localLoadBasePath = "file:///" + Path.Combine(localExportPath, platformFolder);
        }

        proxy = new AssetBundleProxy(
            GARRIREXRacingServerPath.assetBundle,
            null, 
            serverVersion,
            serverKey,
            null
        );

        // Set only after the proxy exists, so GetAssetBundleURL cannot reach a null proxy while
        // this is false; before Request it returns null.
        isValidDownloadPath = true;

        if (callback != null) {
            callback(null, AsyncRequestError.Success);
        }
    }

    public string GetAssetBundleURL(string filename, bool local = false) {
        if (!isValidDownloadPath) {
            return null;
        }

        if (local) {
            return localLoadBasePath + "/" + filename;
        }

        if (isDebugPathUsed) {
            return debugDownloadBasePath + "/" + filename;
        }

        // The datetime query comes from DateTime.Now.ToFileTime(), which changes between calls, so
        // each server URL built here differs from the previous one.
        string ret =
            string.Format("{0}?datetime={1}", proxy.GetAssetBundleURL(filename), DateTime.Now.ToFileTime());

        return ret;
    }

    private string platformFolder {
        get {
            // Platforms not listed keep the empty string. Path.Combine with an empty second part
            // returns the base unchanged, so such builds read straight from the base folder.
            string ret = string.Empty;

            switch (Application.platform) {
            case RuntimePlatform.OSXWebPlayer:
            case RuntimePlatform.WindowsWebPlayer:
                ret = "WebPlayer";
                break;
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
                ret = "StandaloneWindows";
                break;
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.OSXEditor:
                ret = "StandaloneOSXIntel";
                break;
            case RuntimePlatform.IPhonePlayer:
                ret = "iOS";
                break;
            case RuntimePlatform.Android:
                ret = "Android";
                break;
            }

            return ret;
        }
    }
}
