/*
 * Loads the text table for one language. It builds the bundle name from the language and, unless
 * the debug path is in use, looks up that name's version and CRC in the table held by
 * AssetBundleVersionCheckService. It then passes the URL to AssetBundleLoadService. On success,
 * the bundle's main asset is parsed from JSON into a string dictionary and passed to the callback.
 * Each early check that fails reports its own error with an empty ResultContext.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// テキストのアセットバンドル.
/// 現状、言語毎に1つのアセットバンドルを想定している.
/// </summary>
public class AssetBundleTextFactoryService : MonoBehaviour, IAsyncRequest<AssetBundleTextFactoryService.RequestContext, AssetBundleTextFactoryService.ResultContext> {
    public class RequestContext
    {
        /// <summary>
        /// ファイル名を作成するための言語.
        /// </summary>
        public GameLanguage.Language language;
    }

    public class ResultContext
    {
        /// <summary>
        /// テキストの辞書.
        /// </summary>
        public Dictionary<string, string> textDic;
    }

    public void Request(RequestContext requestContext, AsyncCallback<ResultContext> callback) {
        AssetBundleLoadService assetBundleLoadService = GetComponent<AssetBundleLoadService>();
        AssetBundleVersionCheckService assetBundleVerCheckService = GetComponent<AssetBundleVersionCheckService>();
        AssetBundlePathService assetBundlePathService = GetComponent<AssetBundlePathService>();
        ResultContext result = new ResultContext();

        // own_xxx, assetbundle_xxx等の紐付けをする必要がある為、assetBundlePathServiceが必要
        if (assetBundlePathService == null) {
            if (callback != null) {
                callback(result, AsyncRequestError.AssetBundlePathServiceNotFound);
            }
            return;
        }

        // バージョン情報を得る
        int version = 0;
        uint crc = 0;
        string filename = null;
        // With the debug path, version and crc stay 0 and the version table is not consulted.
        if (assetBundlePathService.isDebugPathUsed == false) {
            filename = GetFilename(requestContext.language);
            if (assetBundleVerCheckService == null) {
                if (callback != null) {
                    callback(result, AsyncRequestError.AssetBundleVersionCheckServiceNotFound);
                }
                return;
            }

            if (assetBundleVerCheckService.version == null) {
                if (callback != null) {
                    callback(result, AsyncRequestError.AssetBundleVersionCheckFaild);
                }
                return;
            }
            
            // The filename must appear in the version table; PrintVersion runs before this failure
            // is reported.
            if (assetBundleVerCheckService.version.table.ContainsKey(filename) == false) {
                // デバッグ用
                assetBundleVerCheckService.version.PrintVersion();
                if (callback != null) {
                    callback(result, AsyncRequestError.AssetBundleVersionCheckNotFound);
                }
                return;
            }

            version = assetBundleVerCheckService.version.table[filename].version;
            // A crc string that fails to parse leaves crc at 0 instead of failing the request.
            uint.TryParse(assetBundleVerCheckService.version.table[filename].crc, out crc);
        }

        AssetBundleLoadService.RequestContext req = new AssetBundleLoadService.RequestContext();
        req.url				= MakeDownloadURL(requestContext.language); 
        req.assetVersion 	= version;
        req.crc		 		= crc;

        assetBundleLoadService.Request(
            req, (mainContext, mainErr) => {
                if (mainErr == AsyncRequestError.Success) {
                    // ダウンロード成功
                    TextAsset textAsset = (TextAsset)mainContext.assetBundle.mainAsset;
                    result.textDic = JsonHelper.Deserialize<Dictionary<string, string>>(textAsset.text);

                        if (callback != null) {
                            callback(result, mainErr);
                        }
                } else {
                    if (callback != null) {
                        callback(result, mainErr);
                    }
                }
            });
    }

    protected string MakeDownloadURL(GameLanguage.Language lang) {
        string url = null;
        // Uses the global path service rather than the sibling component found in Request, and
        // returns null when there is none.
        if ((GARRIREXRacing.service.assetBundlePath != null))
            url = GARRIREXRacing.service.assetBundlePath.GetAssetBundleURL(GetFilename(lang));

        return url;
    }

    public static string GetPostfix(GameLanguage.Language lang) {
        string postfix = "-" + GameLanguage.GetISO639alpha2Code(lang);

        return postfix;
    }

    public static string GetFilename(GameLanguage.Language lang) {
        // For a language code of "en" this gives "unity-en.unity3d", which is also the key looked
        // up in the version table.
        string postfix = "-" + GameLanguage.GetISO639alpha2Code(lang);
        string filename = "unity" + postfix + ".unity3d";
        return filename;
    }
}
