/*
 * Runs an asset bundle download that the web page starts, and reports progress and the result back
 * to the page as JavaScript calls. A start event begins an installer run and sets nowDownloading.
 * While that flag is set, Update polls the installer every frame and pushes progress to the page.
 * On completion it either closes the window with a success result or shows an error dialog whose
 * cancel closes it with a failure result. A clear-cache event uses the same installer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class HCAssetDownloadScript : htmlControllerBase
{	
    // call UIManagerScript.sendForm
    private void OnStartDownload(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);

        // The installer is attached in Start, and OnEnable registers these handlers before Start
        // runs. An event that arrives in that gap starts nothing and leaves nowDownloading false,
        // but the page still advances.
        if (abInstaller != null)
        {
            bool isFirstTime;
            // isFirstTime is read only from the "first_time" entry of args and selects which of
            // the two installer entry points runs.
            TryParseBool(args, "first_time", false, out isFirstTime);
            if (isFirstTime)
            {
                // ダウンロード開始(インストール後初回)
                abInstaller.InstallStartInitial();
            }
            else
            {
                // ダウンロード開始(通信待機中初回)
                abInstaller.InstallStart();
            }
            // ダウンロード処理中に更新
            nowDownloading = true;
        }
        // The page advances right away, whether or not a download started; progress reaches it
        // later through Update.
        webController.NextPage();
    }

    // call UIManagerScript.sendForm
    private void OnClearCache(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);
        // With no installer the cache is left alone, but the page still advances.
        if (abInstaller != null)
        {
            abInstaller.ClearCache();
        }
        webController.NextPage();
    }

    /// <summary>
    /// Keeps an installer already assigned, otherwise adds a new component to this object.
    /// </summary>
    void Start()
    {
        if (abInstaller == null)
        {
            abInstaller = gameObject.AddComponent<AssetBundleInstaller>();
        }
    }

    void Update()
    {
        // The finished branch clears nowDownloading after acting, so the success or error path
        // runs once per download.
        if (nowDownloading)
        {
            if (abInstaller.isFinished)
            {
                if (abInstaller.lastError == AsyncRequestError.None)
                {
                    // ダウンロード成功
                    // ゲーム開始前の初回ダウンロード完了フラグ解除
                    OutGamePlayerPrefs.needInitialDownload = false;
                    closeDownloadWindow(true);
                }
                else
                {
                    // ダウンロード失敗
                    // エラーメッセージ
                    webController.ShowAsyncRequestErrorDialogCancelButton(abInstaller.lastError, () => closeDownloadWindow(false));
                }
                // ダウンロード処理完了に更新
                nowDownloading = false;
            }
            else
            {
                // ダウンロード中
                // プログレスバーを更新
                updateProgressBar(abInstaller.downloadedFileCount, abInstaller.willDownloadFileCount, abInstaller.progressNow, abInstaller.progressAll);
            }
        }
    }

    /// <summary>
    /// Builds one JavaScript call in which total progress comes before file progress, the reverse
    /// of the parameter order. For example, 3, 10, 0.456 and 0.25 give
    /// System.setProgressValues(3,10,25,45); because the int cast truncates 45.6 to 45.
    /// </summary>
    private void updateProgressBar(int file_num, int file_total, float file_progress, float total_progress)
    {
        const string funcname = "System.setProgressValues";
        var tmp = new StringBuilder(128);
        tmp.Append(funcname);
        tmp.Append("(").Append(file_num).Append(",");
        tmp.Append(file_total).Append(",");
        tmp.Append((int)(100.0f * total_progress)).Append(",");
        tmp.Append((int)(100.0f * file_progress));
        tmp.Append(");");
        webController.callJavaScript(tmp.ToString());
    }

    /// <summary>
    /// Sends two calls in one script: success produces
    /// System.closeDownloadingWindow();System.setupResultWindow(1); and failure passes 3 instead of
    /// 1.
    /// </summary>
    private void closeDownloadWindow(bool success)
    {
        const string funcname = "System.closeDownloadingWindow";
        var tmp = new StringBuilder(128);
        tmp.Append(funcname).Append("();");
        const string func_setup = "System.setupResultWindow";
        tmp.Append(func_setup);
        tmp.Append("(");
        tmp.Append(success ? "1" : "3");
        tmp.Append(");");
        webController.callJavaScript(tmp.ToString());
    }

    /// <summary>
    /// The same method groups are added here and removed in OnDisable, so disabling detaches
    /// exactly these handlers.
    /// </summary>
    void OnEnable()
    {
        var ui = UIManagerScript.Instance;
        ui.AddEventHandler(eventIDStartDownload, OnStartDownload);
        ui.AddEventHandler(eventIDClearCache, OnClearCache);
    }

    void OnDisable()
    {
        var ui = UIManagerScript.Instance;
        ui.RemoveEventHandler(eventIDStartDownload, OnStartDownload);
        ui.RemoveEventHandler(eventIDClearCache, OnClearCache);
    }

	#region private members
    /// <summary>
    /// These strings must match the event names the page sends.
    /// </summary>
    private const string eventIDStartDownload = "OnStartDownloadAssetBundle";
    private const string eventIDClearCache = "OnClearAssetBundleCache";

    private AssetBundleInstaller abInstaller;
    // ダウンロード処理中フラグ
    private bool nowDownloading;
	#endregion
}
