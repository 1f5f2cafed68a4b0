/*
 * Shows rewarded video ads when the web view asks for them, and reports whether an ad is
 * available. A view request stores the ad type, then a coroutine waits until the ad load status is
 * no longer LOADING. If the ad loaded successfully it is shown and videoAdState becomes Viewing;
 * otherwise the error page is shown. While the state is Viewing, Update polls every frame until
 * the ad is closed. It then resets the state and acts on adType, either requesting parts
 * activation from the server or advancing the page. The status handler waits the same way, then
 * returns JSON with a video_ads flag.
 */
using System.Collections;
using System.Collections.Generic;
using JalvoDex.Protocol;
using System.Text;
using AdvertiseInterface = AdvertiseService.Interface;

public class HCVideoAdScript : htmlControllerBase
{
	#region --- private variables & method

	private const string eventIDViewVideoAdActivateTicket = "OnViewVideoAdActivateTicket";
	private const string eventIDViewVideoAdRaceBonus = "OnViewVideoAdRaceBonus";
	private const string eventIDGetVideoAdClientStatus = "OnGetVideoAdClientStatus";
	private enum VideoAdState:int
	{
		None = 0,
		Viewing
	}

	#region State
	/// <summary>
	/// Update only checks the ad while this is Viewing.
	/// </summary>
	private VideoAdState videoAdState = VideoAdState.None;
	#endregion
	#region AD Values
	/// <summary>
	/// Set when a view is requested and read in Update after the ad closes. This is how the ad type
	/// reaches the close handling.
	/// </summary>
	private AdvertiseInterface.ADType adType;
	#endregion
	#endregion
	
	#region --- EventHandler
	
	#region OnViewVideoAdActivateTicket
	private void OnViewVideoAdActivateTicket(IDictionary<string, object> args) {

		OnUIEventHandlerBase(args, true);

		requestViewVideoAd(AdvertiseInterface.ADType.PARTS);
	}
	#endregion
	#region OnViewVideoAdRaceBonus
	
	private void OnViewVideoAdRaceBonus(IDictionary<string, object> args) {
		OnUIEventHandlerBase(args, true);
		
		requestViewVideoAd(AdvertiseInterface.ADType.RACEBONUS);
	}
	#endregion

	private void OnGetVideoAdClientStatus(IDictionary<string, object> args) {
		// Passes false to the base, unlike the view handlers. The status JSON is sent only after
		// loading has finished.
		OnUIEventHandlerBase(args, false);

		//FyberLoadStatus確認
		StartCoroutine(waitGetVideoLoadStatus(()=>webController.NextPage(makeVideoAdClientStatusJson())));
	}
	#endregion

	#region AddEventHandler, RemoveEventHandler

	public override void AddEventHandler()
	{
		var ui = UIManagerScript.Instance;
		ui.AddEventHandler(eventIDViewVideoAdActivateTicket, OnViewVideoAdActivateTicket);
		ui.AddEventHandler(eventIDViewVideoAdRaceBonus, OnViewVideoAdRaceBonus);
		ui.AddEventHandler(eventIDGetVideoAdClientStatus, OnGetVideoAdClientStatus);
	}
	
	public override void RemoveEventHandler()
	{
		var ui = UIManagerScript.Instance;
		ui.RemoveEventHandler(eventIDViewVideoAdActivateTicket, OnViewVideoAdActivateTicket);
		ui.RemoveEventHandler(eventIDViewVideoAdRaceBonus, OnViewVideoAdRaceBonus);
		ui.RemoveEventHandler(eventIDGetVideoAdClientStatus, OnGetVideoAdClientStatus);
	}

	#endregion
	
	#region --- Update
	
	// Update is called once per frame
	private void Update () {
		switch(videoAdState) {
		case VideoAdState.Viewing:
			if(GARRIREXRacing.service.fyberService.IsClosed()) {
				// Reset before branching, so the close is handled exactly once even though Update
				// keeps running.
				videoAdState = VideoAdState.None;
				if(GARRIREXRacing.service.fyberService.IsClosedSuccess()) {
					switch(adType)
					{
					case AdvertiseInterface.ADType.PARTS:
						requestVideoAdPartsActivate();
						break;
					case AdvertiseInterface.ADType.RACEBONUS:
						// A race bonus needs no server call here and advances with a null page. An
						// unknown type, or a close without success, shows the error page.
						webController.NextPage(null);
						break;
					default:
						webController.ErrorPage(null);
						break;
					}
				}
				else {
					webController.ErrorPage(null);
				}
			}
			break;
		}
	}

	#endregion

	#region --- 動画再生、広告リクエスト

	/// <summary>
	/// ビデオ広告リクエスト。
	/// まともにAD成功しないと、課金アイテムを配布しない。
	/// AD通信をやってロード完了って通知が来れば、結果がどうあれwebControllerを起動。
	/// html側にJSONを渡す。
	/// </summary>
	private void requestViewVideoAd(AdvertiseInterface.ADType videoAdType) {
		
		// Stored before the coroutine starts, so both the lambda and Update see this type.
		adType = videoAdType;

		StartCoroutine(waitGetVideoLoadStatus(() => {
			if(isUseVideoAd()) {
				GARRIREXRacing.service.fyberService.ShowRewardedVideo(adType);
				// State changes only after a successful load and show. If the load status is
				// anything other than SUCCESS, the error page is shown instead.
				videoAdState = VideoAdState.Viewing;
			}
			else {
				//CI 指示が無いので、アラートは表示しません
				webController.ErrorPage(null);
			}
		}));
	}

	/// <summary>
	/// Yields one frame per loop while the load status is LOADING. Any other status ends the wait
	/// and runs the callback. If the status stays LOADING, the callback never runs.
	/// </summary>
	private System.Collections.IEnumerator waitGetVideoLoadStatus(System.Action callback) {
		FyberService service = GARRIREXRacing.service.fyberService;
		while(service.HasLoadedRewardedVideo(AdvertiseInterface.ADType.NONE) == AdvertiseInterface.LoadStatus.LOADING) {
			yield return null;
		}
		callback();
	}

	private void requestVideoAdPartsActivate() {
		// Unlike the item requests, no player data reference is set on this request.
		var req = new VideoAdsApplyPartsActivate.Request();
		openSendPacket(req, sendVideoAdPartsActivate);
	}
	private void sendVideoAdPartsActivate(VideoAdsApplyPartsActivate.Request request) {
		GARRIREXRacing.service.bsConnection.VideoAdsApplyPartsActivate(request, callbackVideoAdPartsActivate);
	}
	private void callbackVideoAdPartsActivate(VideoAdsApplyPartsActivate.Response response, AsyncRequestError err) {
		if(err == AsyncRequestError.None) {
			closeSendPacket();
			string trimmedJsonString = ViewJson.Converter.ToVideoAdsApplyPartsActivate(response);
			webController.NextPage(trimmedJsonString);
		}
		else {
			handleRequestError(err, null);
		}
	}

	#endregion

	/// <summary>
	/// Builds {"video_ads":X}, where X is BooleanExtention.ToJsonString of the flag. The flag is
	/// true only if a video has loaded with SUCCESS and the battle-ads preference is on.
	/// </summary>
	private static string makeVideoAdClientStatusJson()
	{
		var sb = new StringBuilder(128);
		var isUseReward = isUseVideoAd() && permitBattleVideoAd();
		
		sb.Append("{");
		sb.Append("\"video_ads\":").Append(BooleanExtention.ToJsonString(isUseReward)); 
		sb.Append("}");
		return sb.ToString();
	}

	private static bool isUseVideoAd()
	{
		return (GARRIREXRacing.service.fyberService.HasLoadedRewardedVideo(AdvertiseInterface.ADType.NONE) == AdvertiseInterface.LoadStatus.SUCCESS);
	}

	private static bool permitBattleVideoAd()
	{
		return OutGamePlayerPrefs.showBattleAds;
	}
}
