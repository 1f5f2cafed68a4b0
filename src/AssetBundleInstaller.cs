/*
 * Downloads each asset bundle in the server version table that is not already cached at its listed
 * version, one file at a time, through a state machine advanced in Update. InstallStart or
 * InstallStartInitial arms the VersionCheck state. Update then requests the table and builds
 * downloadList, then cycles Download and Downloading until the list is done or a request fails,
 * ending in Finished with lastError set. Request callbacks move the state forward, while Update
 * polls progress into the byte counters behind progressAll and the remaining-time estimate.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// アセットバンドル一斉ダウンロード処理のサービスです。
/// </summary>
public class AssetBundleInstaller : MonoBehaviour {
	private enum State {
		VersionCheck,
		Download,
		Downloading,
		Wait,
		Finished,  // standby
	}
	
	private enum InstallMode {
		All,  // 全てのアセットバンドルをインストールする。
		Initial  // 初回起動時に一部のアセットバンドルのみをインストールする。
	}
	
	
	// private
	private State		state = State.Finished;
	/// <summary>
	/// Consulted only in Initial mode; a name must match a version table key exactly to be
	/// downloaded.
	/// </summary>
	private HashSet<string> initialInstallFileHash = new HashSet<string>( new string[]{
		"Car010101.unity3d",
		"Car020101.unity3d",
		"Car030101.unity3d",
		"Car040101.unity3d",
		"Car040201.unity3d",
		"Car050201.unity3d",
		"Car060101.unity3d",
		"Car060501.unity3d",
		"Car060801.unity3d",
		"Car130101.unity3d",
		"Stage001000.unity3d",
		"Stage000010.unity3d",
		"StageModel_Stage_W1_normal_Model.unity3d"
	});
	
	/// <summary>
	/// 最後に発生したエラー。
	/// </summary>
	public			AsyncRequestError		lastError;
	/// <summary>
	/// 現在の進行度(%)
	/// </summary>
	public			float					progressNow;
	/// <summary>
	/// Estimated seconds left, recomputed in Update from progressAll and installTimeSeconds.
	/// </summary>
	public			float					remaingTime;
	public			float					installTimeSeconds;
	private InstallMode				installMode;  // 今回のインストールタイプ
	private AssetBundleLoadService.RequestContext	currentRequestContext;  // 現在進行中のリクエスト
	// size
	private long	allDonwloadSize;
	/// <summary>
	/// Size of the file in flight; currendDonwloadedSize is the part of it estimated as downloaded,
	/// and completeDonwloadedSize is the sum of finished files.
	/// </summary>
	private long	currentDownloadSize;
	private long	completeDonwloadedSize;
	private long	currendDonwloadedSize;
	//
	private List<KeyValuePair<string,AssetBundleVersionScript.Version>>	downloadList = new List<KeyValuePair<string, AssetBundleVersionScript.Version>>();
	private int downloadingFileIndex;

	/// <summary>
	/// インストールが終了していればTrue。それ以外はFalse。
	/// </summary>
	public bool isFinished {
		get { return this.state == State.Finished; }
	}

	/// <summary>
	/// 現在の進行状況を0.0～1.0で示します。
	/// </summary>
	public float progressAll {
		get {
			float ret = 0f;
			if( this.allDonwloadSize != 0 ) {
				// Counts finished files plus the estimated share of the current one: 300 done plus
				// 50 of the current file, out of 1000, gives 0.35.
				long downloadSize = this.completeDonwloadedSize + this.currendDonwloadedSize;
				ret = downloadSize / (float)this.allDonwloadSize;
			}
			return ret;
		}
	}

	/// <summary>
	/// ダウンロードを行うファイルの数
	/// </summary>
	public int willDownloadFileCount {
		get { return this.downloadList.Count; }
	}
	
	/// <summary>
	/// ダウンロードを行ったファイルの数
	/// </summary>
	public int downloadedFileCount {
		get {
			// ダウンロードを終えたタスクと、現在ダウンロードしているタスク
			int ret = this.downloadingFileIndex;
			// Adds one in every state but VersionCheck, so the file in flight is counted.
			if( this.state != State.VersionCheck ) {
				ret ++;
			}
			return ret;
		}
	}

	public void InstallStart() {
		this.InstallStartInternal( InstallMode.All );
	}

	public void InstallStartInitial() {
		this.InstallStartInternal( InstallMode.Initial );
	}

	private void InstallStartInternal(InstallMode mode) {
		// Finishedでなければインストール処理を中断(すでに実行中）
		if( this.isFinished == false ) {
			return ;
		}

		this.installMode = mode;
		this.installTimeSeconds = 0;
		this.allDonwloadSize = 0;
		this.currentDownloadSize = 0;
		this.completeDonwloadedSize = 0;
		this.currendDonwloadedSize = 0;
		this.lastError = AsyncRequestError.Success;

		// インストール処理開始
		this.state = State.VersionCheck;
	}

	public void ClearCache() {
		AssetBundleVersionCheckService.ClearCache();
	}

	void Start () {
	}
	
	void Update () {
		// 残り時間推測
		if( this.progressAll > 0 ) {
			float progressRemaing = 1.0f - this.progressAll;
			// Linear extrapolation: at 0.25 progress after 10 seconds, 0.75 / 0.25 * 10 gives 30
			// seconds left.
			this.remaingTime = progressRemaing / this.progressAll * this.installTimeSeconds;
		}
		
		AssetBundlePathService assetPath = GARRIREXRacing.service.assetBundlePath;
		AssetBundleLoadService assetLoad = GARRIREXRacing.service.assetBundleLoad;
		if( this.state != State.Finished ) {
			this.installTimeSeconds += Time.deltaTime;
		}
		switch( this.state ) {
		case State.VersionCheck:
			// Switching to Wait before the request stops later frames from issuing it again. Wait
			// has no case, so Update idles until the callback sets Download or Finished.
			this.state = State.Wait;
			GARRIREXRacing.service.assetBundleVersionCheck.Request( null, ( object c, AsyncRequestError err ) => {
				if( err != AsyncRequestError.Success ) {
					this.lastError = err;
					this.state = State.Finished;
					return ;
				}
				
				// ダウンロードするファイルのリストを作る。
				this.downloadingFileIndex = 0;
				this.downloadList.Clear();
				foreach( KeyValuePair<string,AssetBundleVersionScript.Version> pair in GARRIREXRacing.service.assetBundleVersionCheck.version.table ) {
					// Only entries not cached at their listed version for their URL are queued,
					// and their sizes add up to allDonwloadSize.
					if( !Caching.IsVersionCached( assetPath.GetAssetBundleURL( pair.Key, false ), pair.Value.version ) ) {
						if( this.installMode == InstallMode.Initial ) {
							// 初回インストールは特定のファイルのみ。
							if( this.initialInstallFileHash.Contains( pair.Key ) ) {
								this.allDonwloadSize += pair.Value.size;
								this.downloadList.Add( pair );
							}
						} else {
							// オールインストールは全ファイルを検査する。
							this.allDonwloadSize += pair.Value.size;
							this.downloadList.Add( pair );
						}
					}
				}

				if( this.downloadList.Count == 0 ) {
					// 何もインストールするものはない。
					this.state = State.Finished;
					return ;
				}

				this.state = State.Download;
			} );
			break;
		case State.Download:
			{
				KeyValuePair<string,AssetBundleVersionScript.Version> dlTask = this.downloadList[ this.downloadingFileIndex ];
				uint crc;
				// A crc string that fails to parse leaves crc at 0.
				uint.TryParse( dlTask.Value.crc, out crc );

				// Set before the request so later frames only poll progress, and so a callback
				// that runs before Request returns is not overwritten.
				this.state = State.Downloading;
				this.currentDownloadSize = dlTask.Value.size;
				this.currentRequestContext = new AssetBundleLoadService.RequestContext();
				this.currentRequestContext.url = assetPath.GetAssetBundleURL( dlTask.Key, false );
				this.currentRequestContext.assetVersion = dlTask.Value.version;
				this.currentRequestContext.crc = crc;
				assetLoad.Request( this.currentRequestContext, ( AssetBundleLoadService.ResultContext c, AsyncRequestError err )=> {
					// Cleared before the error check so progressAll does not count a file twice
					// once its full size joins completeDonwloadedSize.
					this.currentDownloadSize = 0;
					this.currendDonwloadedSize = 0;
					if( err != AsyncRequestError.Success ) {
						this.lastError = err;
						this.state = State.Finished;
						return ;
					}
					
					// 次のファイルへ
					this.downloadingFileIndex++;
					this.completeDonwloadedSize += dlTask.Value.size;
					
					// 全部ダウンロードし終わったなら、Finish
					if( this.downloadingFileIndex == this.downloadList.Count ) {
						this.state = State.Finished;
						return ;
					}
					
					// ファイルを整理
					Resources.UnloadUnusedAssets();
					
					// 次のファイルのダウンロードを開始
					this.state = State.Download;
				} );
			}
			break;
		case State.Downloading:
			if( this.currentRequestContext != null ) {
				this.progressNow = assetLoad.GetProgress( this.currentRequestContext );
				this.currendDonwloadedSize = (long)( this.currentDownloadSize * this.progressNow );
			}
			break;
		}
		
	}
}
