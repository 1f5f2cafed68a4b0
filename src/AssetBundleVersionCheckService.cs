/*
 * Downloads the version bundle abver.unity3d through AssetBundleLoadService and parses its text
 * into the public version field. It then compares the server's bundle version with the app's own
 * by major and minor number. AssetBundleTextFactoryService and TouchChachedAssetBundle read
 * version for per-bundle versions, so Request must have finished before they run. The static
 * helpers clear the Unity cache and the UnityCache folders under storage paths reported by
 * NativeLib, doing so when the stored format version is below the current one.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using P31RestKit;
using System;

/// <summary>
/// 静的アセット(アセットバンドル)バージョンチェックを実行するリクエストハンドラ.
/// </summary>
public class AssetBundleVersionCheckService : MonoBehaviour, IAsyncRequest<object, object>
{
    private const int nowAssetBundleFormatVersion = 1;

    public AssetBundleVersionScript version;

    /// <summary> アセットバージョン情報をダウンロードし、アプリのバンドルバージョンと照合する </summary>
    public void Request(object req, AsyncCallback<object> callback) {
        string url = null;
        if (GARRIREXRacing.service.assetBundlePath != null) {
            if (!GARRIREXRacing.service.assetBundlePath.isValidDownloadPath) {
                if (callback != null) {
                    callback(null, AsyncRequestError.AssetBundlePathServiceNotValid);
                }
                return;
            }

            string filename = "abver.unity3d";
            url = GARRIREXRacing.service.assetBundlePath.GetAssetBundleURL(filename);
        } else {
            if (callback != null) {
                callback(null, AsyncRequestError.AssetBundlePathServiceNotFound);
            }
            return;
        }


        AssetBundleLoadService assetBundleLoadService = GetComponent<AssetBundleLoadService>();
        if (assetBundleLoadService != null) {
            AssetBundleLoadService.RequestContext request = new AssetBundleLoadService.RequestContext();
            request.url				= url;
            request.assetVersion 	= 0;
            // isCaching false makes AssetBundleLoadService use a plain WWW, so the version file is
            // fetched fresh and not stored in the cache.
            request.isCaching = false;

            assetBundleLoadService.Request(
                request, (context, err) => {
                    if (err == AsyncRequestError.Success) {
                        // ダウンロード成功
                        TextAsset textAsset = context.assetBundle.mainAsset as TextAsset;
                        // version is assigned before the comparison, so the parsed table stays in
                        // place even when the versions do not match.
                        version = AssetBundleVersionScript.Import(textAsset.text);
                        int thisVersion = ApplicationVersion.ToIntMajor(GARRIREXRacingBuildInfomation.bundleVersion);
                        int thisMinorVer = ApplicationVersion.ToIntMinor(GARRIREXRacingBuildInfomation.bundleVersion);
                        int serverVersion = ApplicationVersion.ToIntMajor(version.bundleVersion);
                        int serverMinorVer = ApplicationVersion.ToIntMinor(version.bundleVersion);

                        // Both major and minor parts must match; a difference in either turns
                        // success into AssetBundleVersionCheckBundleVersionMissmatch.
                        if (thisVersion != serverVersion || thisMinorVer != serverMinorVer) {
                            err = AsyncRequestError.AssetBundleVersionCheckBundleVersionMissmatch;
                        }
                    }

                    if (callback != null) {
                        callback(null, err);
                    }
                });
        } else {
            if (callback != null) {
                callback(null, AsyncRequestError.AssetBundleLoadServiceNotFound);
            }
            return;
        }
    }

    /// <summary>
    /// キャッシュの保存日時を現在に変更する.
    /// </summary>
    public void TouchChachedAssetBundle() {
        // Needs Request to have filled version. Each entry cached at its listed version has its
        // last-used time set to now through Caching.MarkAsUsed, and uncached entries are skipped.
        foreach(KeyValuePair<string, AssetBundleVersionScript.Version> pair in version.table) {
            string url = GARRIREXRacing.service.assetBundlePath.GetAssetBundleURL(pair.Key);
            if (Caching.IsVersionCached(url, pair.Value.version)) {
                Caching.MarkAsUsed(url, pair.Value.version);
            }
        }
    }

    public static void CheckAssetBundleFormatVersion() {
        // A missing key reads as 0, so the first run clears the cache: 1 > 0 clears and stores 1.
        // Later runs compare 1 > 1 and do nothing until the constant is raised.
        int tmp = PlayerPrefs.GetInt("AssetBundleFormatVersion", 0);
        if (nowAssetBundleFormatVersion > tmp) {
            ClearCache();
            PlayerPrefs.SetInt("AssetBundleFormatVersion", nowAssetBundleFormatVersion);
        }
    }

    /// <summary>
    /// 内部・外部ストレージのキャッシュ削除
    /// </summary>
    public static void ClearCache() {
        Caching.CleanCache();

        ClearIntenalStorageCache();
    }

    /// <summary> 8-16対応実機にだけ存在する、内部ストレージの隠しキャッシュを削除 </summary>
    private static void ClearIntenalStorageCache() {
        string sdcardpath = NativeLib.getSaveDataPath();
        // Skipped when the native path is null or is the same as persistentDataPath.
        if (sdcardpath != null && Application.persistentDataPath != sdcardpath) {
            string path = sdcardpath + "/UnityCache";
            try {
                // Deletes recursively. A missing folder, an IO error or any other exception is
                // swallowed, so clearing goes on to the next path.
                Directory.Delete(path, true);
            } catch (DirectoryNotFoundException) {
                // ディレクトリが無い
            } catch (IOException) {
                // ファイルの占有や、権限がない
            } catch (Exception) {
            }
        }
        // The same removal is repeated for the directory returned by getAndroidExternalFilesDir.
        sdcardpath = NativeLib.getAndroidExternalFilesDir();
        if (sdcardpath != null && Application.persistentDataPath != sdcardpath) {
            string path = sdcardpath + "/UnityCache";
            try {
                Directory.Delete(path, true);
            } catch (DirectoryNotFoundException) {
                // ディレクトリが無い
            } catch (IOException) {
                // ファイルの占有や、権限がない
            } catch (Exception) {
            }
        }
    }
}
