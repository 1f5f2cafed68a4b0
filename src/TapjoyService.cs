/*
 * Drives the Tapjoy SDK for the game: the connection state, a cache of four announcement
 * placements, and the offer wall. Awake subscribes to Tapjoy's static events and starts both the
 * connection wait and the announcement preload. The event handlers update _connect_state, the
 * video flags, the announcement cache and the pending offer-wall callback. Announcements load only
 * after the connection succeeds, and each one is reloaded after it is dismissed. The offer wall
 * runs as a coroutine whose outcome reaches the caller through a one-shot callback, fired either
 * from the coroutine or from the placement events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using TapjoyUnity;

public class TapjoyService : MonoBehaviour
{

	// プレースメント
	private const string _placement_offerw = "EARN_FREE_GOLD";
	/// <summary>
	/// Indexed by AnnouncementID, so the order here must match the enum: TITLE = 0 selects
	/// "ANNC_TITLE" and DEALER = 3 selects "ANNC_DEALER".
	/// </summary>
	private       string[] _placementAnnouncements = new string[] {"ANNC_TITLE", "ANNC_MYPAGE", "ANNC_SHOP", "ANNC_DEALER"};

	// コネクト状態
	public enum ConnectState : int {NONE = 0, CONNECTING, SUCCESS, FAILURE};
	// お知らせID
	public enum AnnouncementID : int {TITLE = 0, MYPAGE, SHOP, DEALER};
	// お知らせ状態
	public enum AnnouncementCacheStatus : int {NONE = 0, LOADING, READY};

	// プレイヤー情報
	public enum PlayerInfo : int
	{
		/// <summary>
		/// Values 1 to 5 are passed straight through as cohort variable numbers by the string
		/// overload of SetPlayerInfo.
		/// </summary>
		XXX1 = 1, // ユーザ定義1
		XXX2,     // ユーザ定義2
		XXX3,     // ユーザ定義3
		XXX4,     // ユーザ定義4
		XXX5,     // ユーザ定義5
		LEVEL,    // レベル
		FRIEND,   // 友達数
	};

	/// <summary>
	/// Set by Connect and by the connect event handlers; the wait loops poll it.
	/// </summary>
	private ConnectState _connect_state;
	private bool         _video_completed;
	private bool         _video_failure;
	/// <summary>
	/// Announcement cache keyed by placement name: no key means not loaded, a null value means
	/// loading, and a placement means ready to show.
	/// </summary>
	private Hashtable    _tjpAnnouncement = new Hashtable();
	private TJPlacement  _tjpPlaying;
	private TJPlacement  _tjpVideoRacebonus;
	private TJPlacement  _tjpVideoParts;
	private TJPlacement  _tjpOfferwall;
	private bool         _isLoadingAnnounce;
	/// <summary>
	/// Pending offer-wall callback; callOffersCallback clears it after one call, so later events do
	/// not reach it again.
	/// </summary>
	private System.Action<AsyncRequestError> callback_offers;
	/// <summary>
	/// Non-null while processShowOfferWall runs; isProcessShowOfferWall reads it to tell whether a
	/// request event belongs to an offer-wall request.
	/// </summary>
	private Coroutine offerwallCoroutine;

	/// <summary>
	/// Set by any placement request failure and reset when an offer wall starts.
	/// </summary>
	public bool IsRequestFailure{ get; private set; }
	public bool IsPlacementClosed{ get; private set; }

	//**************************************************
	// オファーウォールのコールバック呼び出し
	//**************************************************
	private void callOffersCallback(AsyncRequestError err)
	{
		// Nulling after the call makes each registered callback fire at most once.
		if(callback_offers != null){
			callback_offers(err);
			callback_offers = null;
		}
	}

	//**************************************************
	// @brief 接続しているか
	//**************************************************
	public bool IsConnected()
	{
		return Tapjoy.IsConnected;
	}

	//**************************************************
	// @brief Tapjoy接続
	//**************************************************
	public void Connect()
	{
		if (Tapjoy.IsConnected)
		{
			// Already connected: record success without starting a wait.
			this._connect_state = ConnectState.SUCCESS;
		}
		else if (this._connect_state != ConnectState.CONNECTING)
		{
			// A second call while CONNECTING starts no new wait.
			this._connect_state = ConnectState.CONNECTING;
			this.StartCoroutine(this.processConnectWait());
		}
		else
		{
		}
	}

	//**************************************************
	// @brief connect成功の確認
	//**************************************************
	private IEnumerator processConnectWait()
	{
		// Only waits, polling once a second; the state itself is changed by HandleOnConnectSuccess
		// and HandleOnConnectFailure.
		for(;;){
			if (this.IsConnectSuccess())
			{
				break;
			}
			if (this.IsConnectFailure())
			{
				yield break;
			}
			yield return new WaitForSeconds(1);
		}
	}

	//**************************************************
	// @brief tapjoyとのconnect成功
	//**************************************************
	public bool IsConnectSuccess()
	{
		if (this._connect_state == ConnectState.SUCCESS)
		{
			return true;
		}
		return false;
	}

	//**************************************************
	// @brief tapjoyとのconnect失敗
	//**************************************************
	public bool IsConnectFailure()
	{
		if (this._connect_state == ConnectState.FAILURE)
		{
			return true;
		}
		return false;
	}

	//**************************************************
	// @brief プレースメント作成
	//**************************************************
	public TJPlacement CreatePlacement(string name)
	{
		TJPlacement plc = TJPlacement.CreatePlacement(name);
		if (plc != null)
		{
			// Every placement created here starts loading its content at once, and
			// IsPlacementClosed is reset so a later dismissal can be told apart.
			plc.RequestContent();
			IsPlacementClosed = false;
		}
		return plc;
	}

	//*********************************************
	// オファーウォール表示
	//*********************************************
	public void ShowOfferWall(System.Action<AsyncRequestError> callback)
	{
		// コールバック
		callback_offers = callback;

		// Replaces any callback not yet fired; the handle is kept so the request event handlers
		// can stop this coroutine.
		offerwallCoroutine = this.StartCoroutine(this.processShowOfferWall());
	}

	//******************************************************
	// オファーウォールを表示する
	//******************************************************
	private IEnumerator processShowOfferWall()
	{
		// 接続成功の確認
		while (true)
		{
			// Checks the SDK's own flag each frame, so the offer wall can start even if
			// _connect_state never became SUCCESS; only a FAILURE state ends the wait with an
			// error.
			if (Tapjoy.IsConnected)
			{
				break;
			}
			if (this._connect_state == ConnectState.FAILURE)
			{
				callOffersCallback(AsyncRequestError.TapjoyConnectFailed);
				yield break;
			}
			yield return null;
		}

		IsRequestFailure = false;
		this._tjpOfferwall = this.CreatePlacement(_placement_offerw);

		// コンテンツの準備ができているか
		while (!this._tjpOfferwall.IsContentReady())
		{
			// Polls each frame with no timeout; a request failure or empty content ends the wait
			// through the event handlers, which stop this coroutine.
			yield return null;
		}
		// Success is reported later, when the placement is dismissed.
		this._tjpOfferwall.ShowContent();

		offerwallCoroutine = null;
	}

	//******************************************************
	//******************************************************
	private void stopOfferwallProcess(){
		StopCoroutine(offerwallCoroutine);
	}

	//******************************************************
	//******************************************************
	private bool isProcessShowOfferWall(){
		return (offerwallCoroutine != null) ? true : false;
	}

	//**************************************************
	//
	//**************************************************
	public string GetSDKVersion()
	{
		return Tapjoy.Version;
	}

	//**************************************************
	//
	//**************************************************
	public void SetAppVersion(string version)
	{
		Tapjoy.SetAppDataVersion(version);
	}

	/*
	  XXX1～XXX5: 固有文字列設定
	  LEVEL     : 固有数値設定
	  FRIEND    : 固有数値設定
	 */

	//**************************************************
	// @bried プレイヤーIDを設定
	//**************************************************
	public void SetPlayerID(string id)
	{
		Tapjoy.SetUserID(id);
	}

	//**************************************************
	// @bried 設定
	//**************************************************
	public void SetPlayerInfo(PlayerInfo key, int value)
	{
		// Only LEVEL and FRIEND are numeric; any other key is ignored by this overload.
		if (key == PlayerInfo.LEVEL)
		{
			Tapjoy.SetUserLevel(value);
		}
		else if (key == PlayerInfo.FRIEND)
		{
			Tapjoy.SetUserFriendCount(value);
		}
	}

	//**************************************************
	// @bried 設定
	//**************************************************
	public void SetPlayerInfo(PlayerInfo key, string value)
	{
		// The enum's numeric value becomes the cohort index, e.g. XXX3 gives 3.
		Tapjoy.SetUserCohortVariable((int)key, value);
	}

	//**************************************************
	// 支払い情報を記録 日本円は必須
	//
	// item_name		: 任意で指定できる商品名(表示されている商品名)
	// item_num			: 任意で指定できる購入個数(Int)
	// item_price_cur   : 購入した通貨の単位（例：USD」）
	// item_price       : 商品の定価(Double)
	// buy_jpy          : JPY(日本円)で購入した場合の金額
	//                    他の通貨で支払いがある場合でも、この金額は必須(Int)
	//**************************************************
	public static void SentPayment(string item_name, int item_num, string item_price_currency, double item_price, int buy_jpy)
	{
		// Only item_name, item_price_currency and item_price reach TrackPurchase, with null as its
		// last argument.
		Tapjoy.TrackPurchase(item_name, item_price_currency, item_price, null);
	}

	//**************************************************
	// 
	//**************************************************
	void Awake()
	{
		// Turns SDK debug logging off.
		Tapjoy.SetDebugEnabled(false); // logレベル
		IsRequestFailure = false;
		IsPlacementClosed = false;
		this._tjpVideoRacebonus = null;
		this._tjpVideoParts = null;
		this._tjpPlaying  = null;

		// コールバック
		Tapjoy.OnConnectSuccess      += this.HandleOnConnectSuccess;
		// The events are static, so OnDestroy removes these same handlers to stop calls into a
		// destroyed component.
		Tapjoy.OnConnectFailure      += this.HandleOnConnectFailure;
		Tapjoy.OnVideoError          += this.HandleOnVideoError;
		Tapjoy.OnVideoComplete       += this.HandleOnVideoComplete;
		TJPlacement.OnRequestSuccess += this.HandleOnPlacementRequestSuccess;
		TJPlacement.OnRequestFailure += this.HandleOnPlacementRequestFailure;
		TJPlacement.OnContentDismiss += this.HandleOnPlacementContentDismiss;

		// 初期化
		this.Init();
	}

	//**************************************************
	// リソースの解放
	//**************************************************
	void OnDestroy()
	{
		// デリゲートは解除しておく
		Tapjoy.OnConnectSuccess      -= this.HandleOnConnectSuccess;
		Tapjoy.OnConnectFailure      -= this.HandleOnConnectFailure;
		Tapjoy.OnVideoError          -= this.HandleOnVideoError;
		Tapjoy.OnVideoComplete       -= this.HandleOnVideoComplete;
		TJPlacement.OnRequestSuccess -= this.HandleOnPlacementRequestSuccess;
		TJPlacement.OnRequestFailure -= this.HandleOnPlacementRequestFailure;
		TJPlacement.OnContentDismiss -= this.HandleOnPlacementContentDismiss;
	}

	//******************************************************
	// @brief connect成功
	//******************************************************
	void HandleOnConnectSuccess()
	{
		this._connect_state = ConnectState.SUCCESS;
	}

	//******************************************************
	// @brief connect失敗
	//******************************************************
	void HandleOnConnectFailure()
	{
		this._connect_state = ConnectState.FAILURE;
	}

	//******************************************************
	// @brief 
	//******************************************************
	void HandleOnVideoError(string error)
	{
		// An error also counts as finished, with the failure flag telling the two outcomes apart.
		this._video_completed = true;
		this._video_failure = true;
	}

	//******************************************************
	// @brief 
	//******************************************************
	void HandleOnVideoComplete()
	{
		this._video_completed = true;
		this._video_failure = false;
	}

	//******************************************************
	// @brief プレースメントの終了
	//******************************************************
	void HandleOnPlacementContentDismiss(TJPlacement p)
	{
		//---------------------------
		// お知らせ
		//---------------------------
		if (p != null && p.GetName().StartsWith("ANNC_"))
		{
			// (bug) ContentDismissコールバックからUnityのSetActiveを呼び出すとコールバック内で呼び出しのスレッドが止まる
			this.StartCoroutine(this.processLoadAnnouncement(p.GetName()));
			this._tjpPlaying = null;
		}
		//---------------------------
		// オファーウォール
		//---------------------------
		else
		{
			// Any placement whose name lacks the "ANNC_" prefix is treated as the offer wall; its
			// dismissal is what reports Success to the offer-wall caller.
			this.IsPlacementClosed = true;
			this.callOffersCallback(AsyncRequestError.Success);
			this._video_completed = true;

			if (this._tjpPlaying != null)
			{
				this._tjpPlaying = null;
			}
		}
	}

	//******************************************************
	// @brief 
	//******************************************************
	void HandleOnPlacementRequestSuccess(TJPlacement p)
	{
		// Compares with the literal offer-wall placement name.
		if ("EARN_FREE_GOLD" == p.GetName())
		{
			// Acts only while the offer-wall coroutine runs; an empty placement stops it and
			// reports TapjoyContentsNotAvailable.
			if (this.isProcessShowOfferWall())
			{ // オファーウォール処理の場合（ゲーム中以外はオファーウォールを表示しない）
				// コンテンツが空の場合、タイムアウト
				if (!p.IsContentAvailable())
				{
					this.stopOfferwallProcess();
					this.callOffersCallback(AsyncRequestError.TapjoyContentsNotAvailable);
				}
			}
		}
	}

	//******************************************************
	// @brief 
	//******************************************************
	void HandleOnPlacementRequestFailure(TJPlacement p, string error)
	{
		// Any placement failure, announcements included, sets this flag; only the offer wall also
		// stops its coroutine and reports TapjoyRequestFailed.
		this.IsRequestFailure = true;

		if (p.GetName() == _placement_offerw)
		{
			this.stopOfferwallProcess();
			this.callOffersCallback(AsyncRequestError.TapjoyRequestFailed);
		}
	}

	//**************************************************
	//
	//**************************************************
	[System.Diagnostics.Conditional("DEBUG")]
	public void ShowMessage(string format, params object[] args)
	{
		string s = string.Format(format, args);
	}

	//**************************************************
	// TapjoyServerからデータを取得する
	//**************************************************
	private void Init()
	{
		this.Connect();
		// Reset before the preload starts, so its guard lets this first run through.
		this._isLoadingAnnounce = false;
		this.StartCoroutine(this.processInitAnnouncement());
	}

	//******************************************************
	// データ初期化
	//******************************************************
	private IEnumerator processInitAnnouncement()
	{
		// Guards against overlapping loads, e.g. ReloadAnnouncement called while the preload
		// started in Awake is still running.
		if (this._isLoadingAnnounce)
		{
			yield break;
		}
		this._isLoadingAnnounce = true;

		// Clearing puts every announcement back to NONE until its own load starts.
		this._tjpAnnouncement.Clear();

		// connect成功
		while (true)
		{
			if (this.IsConnectSuccess())
			{
				break;
			}
			if (this.IsConnectFailure())
			{
				// On connection failure the flag is released so a later reload can try again.
				this._isLoadingAnnounce = false;
				yield break;
			}
			yield return new WaitForSeconds(1);
		}

		foreach (string name in this._placementAnnouncements)
		{
			// Loads the four placements one after another, each waiting up to about 30 seconds if
			// its content never becomes ready.
			yield return this.StartCoroutine(this.processLoadAnnouncement(name));
		}
		this._isLoadingAnnounce = false;
	}

	//******************************************************
	// TJPlacement取得
	//******************************************************
	private IEnumerator processLoadAnnouncement(string name)
	{
		// 一度削除する（プレースメントは一度ShowContentを呼ぶと何もできなくなる）
		if (this._tjpAnnouncement.ContainsKey(name))
		{
			this._tjpAnnouncement.Remove(name);
		}

		// CreatePlacement has already started the content request.
		TJPlacement p = this.CreatePlacement(name);
		if (p == null)
		{
			yield break;
		}

		// A null entry marks the name as LOADING for IsReadyAnnouncement and ShowAnnouncement.
		this._tjpAnnouncement.Add(name, null);

		// 準備完了待ち
		float starttime = Time.time;
		while (!p.IsContentAvailable() || !p.IsContentReady())
		{
			// Checked once a second, so the cut-off falls at 30 seconds or a little after the
			// start; removing the entry reports NONE again.
			if (Time.time - starttime >= 30)
			{ // 30秒以上は中止（永久ループに陥らないように）
				this._tjpAnnouncement.Remove(name);
				yield break;
			}
			yield return new WaitForSeconds(1);
		}

		// Only now does the entry become READY.
		this._tjpAnnouncement[name] = p;
	}

	//******************************************************
	// お知らせ表示
	//******************************************************
	public bool ShowAnnouncement(AnnouncementID id)
	{
		string name = this._placementAnnouncements[(int)id];
		// Returns false both when the announcement was never loaded and while it is still loading.
		if (!this._tjpAnnouncement.ContainsKey(name) || this._tjpAnnouncement[name] == null)
		{
			return false;
		}
		// Kept so the dismiss handler can clear it.
		this._tjpPlaying = (TJPlacement)this._tjpAnnouncement[name];
		this._tjpPlaying.ShowContent();
		return true;
	}

	//******************************************************
	// お知らせの状態を調べる
	//******************************************************
	public AnnouncementCacheStatus IsReadyAnnouncement(AnnouncementID id)
	{
		string name = this._placementAnnouncements[(int)id];

		if (!this._tjpAnnouncement.ContainsKey(name))
		{
			return AnnouncementCacheStatus.NONE;
		}
		if (this._tjpAnnouncement[name] == null)
		{
			return AnnouncementCacheStatus.LOADING;
		}
		return AnnouncementCacheStatus.READY;
	}

	//******************************************************
	// お知らせの再ロード
	//******************************************************
	public void ReloadAnnouncement()
	{
		// Does nothing if a load is already running, because of the guard in
		// processInitAnnouncement.
		this.StartCoroutine(this.processInitAnnouncement());
	}
}
