/*
 * Downloads one asset bundle per request. Requests wait in requestList and run one at a time from
 * Update: the head entry goes from Idle to Process when LoadCoroutine starts, and is removed once
 * the coroutine marks it Finished. For a fresh load, LoadCoroutine picks a WWW source from the
 * caching flag and the platform, waits for it, and maps the outcome to an AsyncRequestError. It
 * then invokes the caller's callback with the bundle and unloads the bundle right after. Cancel,
 * GetProgress and GetProgressCurrent read or change the same queue, and they match requests by
 * RequestContext reference.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// アセットバンドル一つのDLとコールバックのみ.
/// このサービスは、AssetBundleがキャッシュされているか調べはしないので
/// 必要に応じて、AssetBundleVersionCheckServiceの協力を仰ぐこと.
/// </summary>
public class AssetBundleLoadService : MonoBehaviour, IAsyncRequest<AssetBundleLoadService.RequestContext,AssetBundleLoadService.ResultContext>
{
    /// <summary>
    /// Compared against the seconds since download or upload progress last rose; at int.MaxValue a
    /// stall would have to last about 68 years before it counts as a timeout.
    /// </summary>
    private const int timeoutSeconds = int.MaxValue;

    /// <summary>
    /// Instances also act as the key for Cancel and GetProgress, which compare by reference, so
    /// callers must keep and pass the same object they gave to Request.
    /// </summary>
    public class RequestContext
    {
        /// <summary>
        /// アセットバンドルのURL.
        /// </summary>
        public string url;

        /// <summary>
        /// アセットバンドルのバージョン.
        /// </summary>
        public int assetVersion;

        /// <summary>
        /// アセットバンドルのCrc.
        /// </summary>
        public uint crc;

        /// <summary>
        /// WWW.LoadFromCacheを使うかどうか.
        /// </summary>
        public bool isCaching = true;
    }

    public class ResultContext
    {
        /// <summary>
        /// アセットバンドル.
        /// </summary>
        public AssetBundle assetBundle;		
    }

    /// <summary>
    /// Holds the bookkeeping for one request around the caller's RequestContext. It stays in
    /// requestList from Request until UpdateRequestLoad removes it after Finished, or until Cancel
    /// removes it.
    /// </summary>
    protected class WorkContext
    {
        public enum State
        {
            /// <summary>
            /// 待機中.
            /// </summary>
            Idle = 0,

            /// <summary>
            /// 処理中.
            /// </summary>
            Process,

            /// <summary>
            /// 処理完了.
            /// </summary>
            Finished,
        }

        /// <summary>
        /// リクエストコンテキスト.
        /// </summary>
        public RequestContext requestContext = new RequestContext();

        /// <summary>
        /// アセットバンドル取得用のwww.
        /// </summary>
        public WWW www;

        /// <summary>
        /// ダウンロードエラーの文字列.
        /// </summary>
        public string error;

        /// <summary>
        /// 完了通知.
        /// </summary>
        public AsyncCallback<ResultContext> complateFunc;

        /// <summary>
        /// 現在の処理状態.
        /// </summary>
        public State state = State.Idle;

        /// <summary>
        /// タイムアウトの調査結果.
        /// </summary>
        public AsyncRequestError timeOutCheckError;

        /// <summary>
        /// ロード中のコルーチン.
        /// </summary>
        public Coroutine coroutine;
    }

    /// <summary>
    /// 取り込み待ちリスト.
    /// </summary>
    protected List<WorkContext> requestList = new List<WorkContext>();

    /// <summary>
    /// ロード済みアセットバンドル.
    /// </summary>
    protected Dictionary<string, AssetBundle> loadedAssetBundle = new Dictionary<string, AssetBundle>();

    /// <summary>
    /// ロード開始.
    /// </summary>
    /// <param name="request">Request.</param>
    /// <param name="callback">Callback.</param>
    public void Request(RequestContext request, AsyncCallback<ResultContext> callback) {
        WorkContext work = new WorkContext();

        work.requestContext		= request;
        work.complateFunc 		= callback;

        // Request only queues the work. The download starts from Update when this entry reaches
        // the head of requestList, so nothing runs before the next frame or while the component is
        // disabled.
        requestList.Add(work);
    }

    /// <summary>
    /// リクエストをキャンセル
    /// </summary>
    /// <returns>Cancelするとtrueが帰ってくるよ.</returns>
    /// <param name="request">request.</param>
    public bool Cancel(RequestContext request) {
        WorkContext find = null;
        // The loop does not stop at the first match, so if the same RequestContext was queued
        // twice, the last matching entry is the one cancelled.
        foreach (WorkContext work in requestList) {
            if (work.requestContext == request) {
                find = work;
            }
        }

        if (find != null) {
            if (find.state == WorkContext.State.Process) {
                if (find.coroutine != null) {
                    StopCoroutine(find.coroutine);
                    find.coroutine = null;
                }
                if (find.www != null) {
                    find.www.Dispose();
                    find.www = null;
                }
            }

            requestList.Remove(find);
        }

        // Returns true whether or not a match was found, and Cancel itself never invokes the
        // request's callback.
        return true;
    }

    /// <summary>
    /// 進捗度を取得.
    /// </summary>
    /// <returns>The progress current.</returns>
    public float GetProgress(RequestContext request) {
        // A request not in the list, whether finished and removed or never queued, reports 1. One
        // still waiting with no WWW yet reports 0.
        foreach (WorkContext work in requestList) {
            if (work.requestContext == request) {
                if (work.www != null) {
                    return work.www.progress;
                }

                return 0.0f;
            }
        }

        return 1.0f;
    }

    /// <summary>
    /// 進捗度を拾ってくる.
    /// </summary>
    /// <returns>The progress current.</returns>
    public float GetProgressCurrent() {
        // Averages over the entries that have a WWW; for example, progress values of 0.5 and 1.0
        // give 0.75. With no such entry it returns 1, as if everything were done.
        float total = 0.0f;
        int count = 0;
        foreach (WorkContext work in requestList) {
            if (work.www != null) {
                total += work.www.progress;
                count ++;
            }
        }

        if (count > 0) {
            return total / count;
        }

        return 1.0f;
    }

    private void UnloadLoadedAssetBundle(bool unloadAllLoadedObjects) {
        foreach (KeyValuePair<string, AssetBundle> pair in loadedAssetBundle) {
            pair.Value.Unload(unloadAllLoadedObjects);
        }

        loadedAssetBundle.Clear();
    }

    private void UnloadLoadedAssetBundle(AssetBundle assetBundle, bool unloadAllLoadedObjects) {
        foreach (KeyValuePair<string, AssetBundle> pair in loadedAssetBundle) {
            if (pair.Value == assetBundle) {
                loadedAssetBundle.Remove(pair.Key);
                break;
            }
        }

        if (assetBundle != null) {
            assetBundle.Unload(unloadAllLoadedObjects);
        }
    }

    void Update() {
        UpdateRequestLoad();
    }

    /// <summary>
    /// Looks only at the head of requestList, so requests run in the order they were queued and
    /// never overlap.
    /// </summary>
    private void UpdateRequestLoad() {
        if (requestList.Count == 0) {
            return;
        }

        WorkContext work = requestList[0];
        if (work == null) {
            return;
        }

        switch(work.state) {
            case WorkContext.State.Idle:
            {
                // Process makes later frames skip this entry until the coroutine sets Finished, so
                // the coroutine is started only once.
                work.state = WorkContext.State.Process;
                work.coroutine = StartCoroutine(LoadCoroutine(work));
                break;
            }
            case WorkContext.State.Process:
            {
                // 更新しない
                break;
            }
            default:
            {
                // Removing the finished head lets the next request start on the following frame,
                // so consecutive loads begin at least one frame apart.
                requestList.Remove(work);
                break;
            }
        }
    }

    IEnumerator LoadCoroutine(WorkContext context) {
        AsyncRequestError err = AsyncRequestError.Success;
        ResultContext result = new ResultContext();

        bool isUseCacheSystem = true;
        // IndexOf("http") != 0 means the URL does not start with http. On Android such a URL is
        // read with a plain WWW instead of LoadFromCacheOrDownload.
        if (Application.platform == RuntimePlatform.Android && context.requestContext.url.IndexOf("http") != 0) {
            // Androidのローカルファイルはキャッシュシステムを使わない.
            isUseCacheSystem = false;
        }

        // A bundle already held under this exact URL is reused, and no WWW is created for it.
        if (loadedAssetBundle.ContainsKey(context.requestContext.url)) {
            result.assetBundle = loadedAssetBundle[context.requestContext.url];
        } else {
            bool isCheckTimeoutAndPause = false;

            bool isCached = false;
            if (context.requestContext.isCaching) {
                // キャッシュシステムに対応.
            while (Caching.ready == false) {
                yield return null;
            }

                if (isUseCacheSystem) {
                    // ダウンロード
                    context.www = WWW.LoadFromCacheOrDownload(context.requestContext.url, context.requestContext.assetVersion, context.requestContext.crc);
                } else {
                    context.www = new WWW(context.requestContext.url);
                }

                    // isCached only selects between the cache-failure and plain-failure error
                    // codes below, and decides whether the whole cache is cleaned after an
                    // unfinished load.
                    if (Caching.IsVersionCached(context.requestContext.url, context.requestContext.assetVersion)) {
                        //キャッシュにManifestはあった(AssetBundleが消されている状態も、「~.manifest」としてキャッシュに残っていた)
                        isCached = true;
                    }
            } else {
                context.www = new WWW(context.requestContext.url);
            }

            if (isCheckTimeoutAndPause) {
                yield return StartCoroutine(CheckTimeoutAndPauseCotoutine(context));
            } else {
                // Yielding a WWW resumes the coroutine once the download has completed, whether it
                // succeeded or failed.
                yield return context.www;
            }

            if (context.www != null) {
                context.error = context.www.error;

                if (context.www.isDone) {
                    if (string.IsNullOrEmpty(context.error)) {
                        // Exceptionが発生しない場合
                        if (context.www.assetBundle == null) {
                            // A download with no error that still yields no bundle, such as a file
                            // that is not a bundle, is reported this way, and result.assetBundle
                            // stays null.
                            err = AsyncRequestError.AssetBundleLoadDownloadNotAssetBundle;
                        } else {
                            if (err == AsyncRequestError.Success) {
                                result.assetBundle = context.www.assetBundle;
                            }
                        }
                    } else {
                        if (isCached) {
                            err = AsyncRequestError.AssetBundleLoadFaildFromCache;
                        } else {
                            err = AsyncRequestError.AssetBundleLoadFaild;
                        }
                    }
                } else {
                    // Reached only when the wait ended before the WWW was done, as after a timeout
                    // break in CheckTimeoutAndPauseCotoutine. The WWW is disposed, and a recorded
                    // timeout error takes precedence over the cache-based codes.
                    context.www.Dispose();
                    context.www = null;

                    if (context.timeOutCheckError != AsyncRequestError.Success) {
                        err = context.timeOutCheckError;
                    } else if (isCached) {
                        // cacheそのものが怪しい可能性がある
                        err = AsyncRequestError.AssetBundleLoadFaildFromCache;
                        // CleanCache wipes every cached bundle, not just this URL, so later
                        // requests will download again.
                        Caching.CleanCache();
                    } else {
                        err = AsyncRequestError.AssetBundleLoadFaild;
                    }
                }
            }

            // Finished lets UpdateRequestLoad remove this entry on a later frame and move on to
            // the next one.
            context.state = WorkContext.State.Finished;

            if (context.complateFunc != null) {
                // The callback runs while the bundle is still loaded. Callers must take the assets
                // they need before returning, because the bundle is unloaded right afterwards.
                context.complateFunc(result, err);
            }
        

            result.assetBundle = null; // 参照を解除してゴミにしておく。参照されてる間は破棄されず残る
            if (context.www != null && context.www.assetBundle != null) {
                // Unload(false) frees the bundle but keeps the objects already loaded from it, so
                // assets taken in the callback remain usable.
                context.www.assetBundle.Unload(false);
            }
        }
    }

    /// <summary>
    /// 進捗度が変わらなく一定値が過ぎたらAssetBundleLoadTimeoutが出る.
    /// </summary>
    /// <param name="work"></param>
    /// <returns></returns>
    IEnumerator CheckTimeoutAndPauseCotoutine(AssetBundleLoadService.WorkContext work) {
        // t holds the time progress was last seen to rise. Any rise in download or upload progress
        // resets it, so only a stall longer than timeoutSeconds counts as a timeout.
        float t = Time.time;
        float lastProgress = work.www.progress;
        float lastUploadProgress = work.www.uploadProgress;

        while(work.www.isDone == false) {
            if (lastProgress < work.www.progress) {
                t = Time.time;
                lastProgress = work.www.progress;
            }

            if (lastUploadProgress < work.www.uploadProgress) {
                t = Time.time;
                lastUploadProgress = work.www.uploadProgress;
            }

            if (Time.time - t < timeoutSeconds) {
                yield return null;
            } else {
                // タイムアウト
                work.timeOutCheckError = AsyncRequestError.AssetBundleLoadTimeout;
            }

            // Breaking ends the wait with the WWW still running. LoadCoroutine sees it as not done
            // and reports timeOutCheckError.
            if (work.timeOutCheckError != AsyncRequestError.Success) {
                break;
            }
        }

        yield return null;
    }
}
