/*
 * Runs the garage screen of a web-view UI. Handlers registered with UIManagerScript receive
 * argument dictionaries from the page, parse them, and then either reply at once with NextPage or
 * send a server request. Enabling the component clears a flag and requests the player's garage car
 * list. The page and car-list handlers then wait in a coroutine until that request's callback sets
 * the flag, and only then build their JSON from player data and the stored parts campaign.
 * Selecting a car and setting a favorite each pass through openSendPacket, a send method and a
 * callback that closes the packet window and answers the page, or passes the error to
 * handleRequestError.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using playerCars = ViewJson.Schema.PlayerCars;
using JalvoDex.Protocol;

// guarages画面.
public class HCGarageScript : htmlSortControllerBase
{
    private const string eventIDGaragePage   = "OnShowGaragePage";
    private const string eventIDShowCarList  = "OnGarageCarSelectList";
    private const string eventIDSelectCar    = "OnGarageSelectCar";
    private const string eventIDSetFavoriteCar = "OnSetFavoriteCar";
    private const string eventIDViewCar = "OnGarageViewCar";

    private const string pathSetFavoriteCar = "user_cars/set_favorite_car";

    /// <summary>
    /// Cleared by requestGetCarList and set only by a successful car-list callback; every
    /// waitGetCarList coroutine keeps polling while it is false, so a failed request leaves those
    /// handlers pending.
    /// </summary>
    private bool isGetCarList = false;
    /// <summary>
    /// Taken from the car-list response and used only in the header built by OnShowGaragePage; the
    /// header sent after changing cars passes null instead.
    /// </summary>
    private Dictionary<string, object> partsCampaign = null;
    /// <summary>
    /// Built before the favorite request is sent, then delivered to the page and cleared in the
    /// success callback.
    /// </summary>
    private string favoriteResponseJson = null;

    [SerializeField]
    private HCCarsActivateScript carsActivateScript = null;

    void OnShowGaragePage(IDictionary<string, object> args)
    {
        this.OnUIEventHandlerBase(args, true);

        // サーバからゲームプレイ画面サイズの取得
        if(args != null) {
            // Both sizes default to -1 when missing or unparsable, so the view is adjusted only
            // when both are positive; only the height is passed on.
            int height, width;
            TryParseInt(args, "width",  -1, out width);
            TryParseInt(args, "height", -1, out height);
            if(width > 0 && height > 0) {
                webController.adjustViewCarUIScreenSize(height);
            }
        }

        // Deferred until the car list has arrived so that the header includes the parts campaign
        // from that response.
        this.StartCoroutine(waitGetCarList(() => {
            webController.NextPage(ViewJson.Converter.MakeGarageHeader(GARRIREXRacing.instance.playerData, this.partsCampaign));
        }));

        // Preloads a rewarded video only while battle ads are enabled.
        if(OutGamePlayerPrefs.showBattleAds) {
            GARRIREXRacing.service.fyberService.LoadRewardedVideo();
        }
    }

    void OnShowCarList(IDictionary<string, object> args)
    {
        this.OnUIEventHandlerBase(args, true);

        // A request with no sort arguments resets the maker id instead of keeping the earlier one.
        if(!this.ContainsCarSortArguments(args)) {
            this.resetMakerId();
        }

        // The sort is resolved now but saved only once the car list is ready, together with
        // building the sorted list.
        var sort = this.GetCarSort(args);
        this.StartCoroutine(waitGetCarList(() => {
            this.SaveCarSort(sort);
            var playerCars = this.GetSortedUserCars(GARRIREXRacing.instance.playerData, sort, false);
            this.updateCarsActivate(playerCars);
            webController.NextPage(ViewJson.Converter.ToUserCars(playerCars));
        }));
    }

    void OnSelectCar(IDictionary<string, object> args)
    {
        this.OnUIEventHandlerBase(args, true);

        int haveId;
        try {
            var errorCodes = new ParseIntErrorCodes() {
                KeyNotFound = WebViewErrorCode.MyCarSelectHaveIdNotFound,
                InvalidCast = WebViewErrorCode.MyCarSelectHaveIdInvalidCast,
                Overflow = WebViewErrorCode.MyCarSelectHaveIdOverflow
            };
            // Any parse failure ends the handler here with no page reply; each failure kind has
            // its own error code.
            haveId = this.ParseInt(args, "have_id", errorCodes, true);
        }
        catch (Exception) { return; }

        // Choosing the car that is already current replies with a null page and skips the server
        // call.
        if(GARRIREXRacing.instance.playerData.myCarHaveId == haveId) {
            webController.NextPage(null);
            return;
        }

        this.requestSetMyCar(haveId);
    }

    void OnSetFavoriteCar(IDictionary<string, object> args)
    {
        this.OnUIEventHandlerBase(args, true);

        int haveId;
        bool isFavorite;
        try {
            var haveIdErrorCodes = new ParseIntErrorCodes() {
                KeyNotFound = WebViewErrorCode.FavoriteCarSetIdNotFound,
                InvalidCast = WebViewErrorCode.FavoriteCarSetIdInvalidaCast,
                Overflow = WebViewErrorCode.FavoriteCarSetIdOverflow
            };
            haveId = this.ParseInt(args, "have_id", haveIdErrorCodes, true);

            var favoriteErrorCodes = new ParseBoolErrorCodes() {
                KeyNotFound = WebViewErrorCode.FavoriteCarSetFavoriteNotFound,
                InvalidCast = WebViewErrorCode.FavoriteCarSetFavoriteInvalidCast
            };
            // Both values must parse before anything is sent.
            isFavorite = this.ParseBool(args, "favorite", favoriteErrorCodes, true);
        }
        catch (Exception) { return; }

        this.requestSetFavoriteCar(haveId, isFavorite);
    }

    private void OnViewCar(IDictionary<string, object> args)
    {
        this.OnUIEventHandlerBase(args, true);

        string carName = null;
        if(args != null) {
            // carName stays null when args is null or the key can't be read.
            this.TryParseString(args, "car_name", null, out carName);
        }

        webController.setViewCarUICarName(carName);
        webController.changeViewCarMode(true);
        return;
    }

    private CarSortSet GetCarSort(IDictionary<string, object> args)
    {
        CarSortSet sort;
        // Starts from the saved garage sort and lets the arguments override it.
        base.processLoadCarSort(out sort, OutGamePlayerPrefs.garageCar);

        return base.ParseCarSortArguments(args, sort);
    }

    private void SaveCarSort(CarSortSet sort)
    {
        base.processSaveCarSort(sort, ref OutGamePlayerPrefs.garageCar);
    }

    public void updateCarsActivate(playerCars cars) =>
        this.carsActivateScript.updateCarDisplayInfo(cars);

    // ユーザー車リストを取得するAPIを送信.
    private void requestGetCarList()
    {
        // Clearing the flag first makes waiting handlers block until this new response, not an
        // earlier one.
        this.isGetCarList = false;

        var request = new UserCarsGetGarageCars.Request();
        request.reference = GARRIREXRacing.instance.playerData;

        this.openSendPacket<UserCarsGetGarageCars.Request>(request, this.sendGetCarListPacket);
    }

    // ユーザー車リストを取得するAPIを送信.
    private void sendGetCarListPacket(UserCarsGetGarageCars.Request request)
    {
        GARRIREXRacing.service.bsConnection.UserCarsGetGarageCars(request, callbackGetCarListPacket);
    }

    // ユーザー車リストを取得するAPIのコールバック.
    private void callbackGetCarListPacket(UserCarsGetGarageCars.Response response, AsyncRequestError err)
    {
        if(err == AsyncRequestError.None) {
                    // パケット送信ウィンドウを削除.
            this.closeSendPacket();

            // APIのリクエストが終了.
            this.isGetCarList = true;
            // The flag and the campaign are set in the same callback, so a coroutine resuming on a
            // later frame sees both.
            this.partsCampaign = response.partsCampaign;
        }
        else {
            // On error the flag stays false and any waiting coroutine keeps polling.
            this.handleRequestError(err, null);
        }
    }

    private IEnumerator waitGetCarList(Action action)
    {
        // Checks once per frame.
        while(!this.isGetCarList) {
            yield return null;
        }
        action.Invoke();
    }

    private void requestSetMyCar(int id)
    {
        var request = new UserCarsSetMyCar.Request();
        request.haveId = id;
        request.reference = GARRIREXRacing.instance.playerData;

        this.openSendPacket<UserCarsSetMyCar.Request>(request, this.sendSetMyCarPacket);
    }

    private void sendSetMyCarPacket(UserCarsSetMyCar.Request request)
    {
        GARRIREXRacing.service.bsConnection.UserCarsSetMyCar(request, callbackSetMyCarPacket);
    }

    private void callbackSetMyCarPacket(UserCarsSetMyCar.Response response, AsyncRequestError err)
    {
        if(err == AsyncRequestError.None) {
            this.closeSendPacket();
            // The car object is refreshed before the page gets the new header.
            webController.ChangeMyCarObject();
            webController.NextPage(ViewJson.Converter.MakeGarageHeader(GARRIREXRacing.instance.playerData, null));
        }
        else {
            this.handleRequestError(err, null);
        }
    }

    private void requestSetFavoriteCar(int id, bool favorite)
    {
        var request = new ViewApiCall.Request();
        request.urlQuery = this.GetQueryPathSetFavoriteCar(id, favorite);

        // The reply to the page is made from the requested id and flag, not from the server
        // response.
        this.favoriteResponseJson = htmlSortControllerBase.makeSetFavoriteResponseJson(id, favorite);
        this.openSendPacket<ViewApiCall.Request>(request, this.sendSetFavoriteCarPacket);
    }

    private string GetQueryPathSetFavoriteCar(int id, bool favorite)
    {
        // For id 12 and favorite true this gives
        // "user_cars/set_favorite_car?have_id=12&is_favorite=" followed by ToJsonString(true).
        var query = new StringBuilder(128);
        query.Append(pathSetFavoriteCar).Append('?');
        query.Append("have_id").Append('=').Append(id);
        query.Append('&');
        query.Append("is_favorite").Append('=').Append(BooleanExtention.ToJsonString(favorite));
        return query.ToString();
    }

    private void sendSetFavoriteCarPacket(ViewApiCall.Request request)
    {
        GARRIREXRacing.service.bsConnection.ViewApiCall(request, callbackSetFavoriteCarPacket);
    }

    private void callbackSetFavoriteCarPacket(ViewApiCall.Response response, AsyncRequestError err)
    {
        if(err == AsyncRequestError.None) {
            this.closeSendPacket();
            webController.NextPage(this.favoriteResponseJson);
            this.favoriteResponseJson = null;
        }
        else {
            this.handleRequestError(err, null);
        }
    }

    private void OnEnable()
    {
        // Each enable fetches the list again, so handlers always wait for fresh data.
        this.requestGetCarList();
        webController.displayCarGarage(true);
        webController.PlayBGM(WebController.BGM.MenuMain);
    }

    /// <summary>
    /// Registers the same five event-ID and handler pairs that RemoveEventHandler removes.
    /// </summary>
    public override void AddEventHandler()
    {
        UIManagerScript uim = UIManagerScript.Instance;
        uim.AddEventHandler(eventIDGaragePage, OnShowGaragePage);
        uim.AddEventHandler(eventIDShowCarList, OnShowCarList);
        uim.AddEventHandler(eventIDSelectCar, OnSelectCar);
        uim.AddEventHandler(eventIDViewCar, OnViewCar);
        uim.AddEventHandler(eventIDSetFavoriteCar, OnSetFavoriteCar);
    }

    public override void RemoveEventHandler()
    {
        UIManagerScript uim = UIManagerScript.Instance;
        uim.RemoveEventHandler(eventIDGaragePage, OnShowGaragePage);
        uim.RemoveEventHandler(eventIDShowCarList, OnShowCarList);
        uim.RemoveEventHandler(eventIDSelectCar, OnSelectCar);
        uim.RemoveEventHandler(eventIDViewCar, OnViewCar);
        uim.RemoveEventHandler(eventIDSetFavoriteCar, OnSetFavoriteCar);
    }

}
