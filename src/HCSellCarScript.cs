/*
 * Handles the web-view events for the car sale, medal purchase and low-car exchange screens,
 * turning each into a server request and answering the page through webController.NextPage. The
 * list handlers follow one pattern: if the event carries no sort arguments they reset the maker id
 * and send a request that first sets a data field to null; they then save the sort settings and
 * start a coroutine that polls each frame until the response callback refills that field, then
 * renders JSON. The sale, purchase and low-car lists share saleCarInfo, so whichever list request
 * came last defines its contents. The lineup screen and the exchange use lowCarRarityInfo instead.
 * Every request goes through openSendPacket with a send method, and every callback either calls
 * closeSendPacket and stores the converted response or hands the error to handleRequestError.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HCSellCarScript : htmlSortControllerBase
{
    /// <summary>
    /// Event ids from the web view; AddEventHandler and RemoveEventHandler pair each of these ten
    /// ids with one handler of this class.
    /// </summary>
    private const string eventIDList = "OnSellCarList";
    private const string eventIDChangeSelect = "OnChangeSellCarSelect";
    private const string eventIDRemoveSelect = "OnRemoveAllSellCar";
    private const string eventIDConfirm = "OnSellCarConfirm";
    private const string eventIDSell = "OnSellCar";
    private const string eventIDBuyList = "OnBuyCarList";
    private const string eventIDBuy = "OnBuyCar";
    private const string eventIDBuyLowCarList = "OnBuyLowCarList";
    private const string eventIDBuyLowCarRarityList = "OnBuyLowCarRarityList";
    private const string eventIDBuyLowCar = "OnBuyLowCar";

    /// <summary>
    /// Null means "not loaded yet": the request methods set it to null before sending, and
    /// waitGetSellCarInfo treats a non-null value as the signal that the response has arrived.
    /// </summary>
    private ViewJson.SaleCar saleCarInfo = null;	// 販売用車情報
    /// <summary>
    /// Follows the same null-until-loaded rule as saleCarInfo, but waitGetBuyLowCarRarityInfo polls
    /// it and the lineup and exchange responses fill it.
    /// </summary>
    private ViewJson.SaleCar lowCarRarityInfo = null; // レアリティ交換用車情報

    /// <summary>
    /// Chosen by the "type" argument of the sell event; coin sends SalesSaleCar and medal sends
    /// SalesSaleMedalCars.
    /// </summary>
    private enum SellType
    {
        coin,
        medal,
    }

    /// <summary>
    /// 所持車一覧取得
    /// </summary>
    private void OnCarList(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);

        // No sort arguments means the screen is being entered, so the data is fetched again. With
        // sort arguments only the order or filter changes, and the data already in saleCarInfo is
        // reused; if it is null, the coroutine waits until some request fills it.
        if (!ContainsCarSortArguments(args))
        {
            resetMakerId();
            requestGetSellCarInfo();
        }
        // Saved settings are merged with the event arguments and written back, so the
        // GetSellCarSort(null) call inside GetSellCarListJson sees the same settings.
        var carSort = GetSellCarSort(args);
        SaveSellCarSort(carSort);

        // If saleCarInfo is already set, Unity runs the coroutine up to its first yield at once,
        // so the page is answered within this call; otherwise it is answered on the first frame
        // after the callback stores the data.
        StartCoroutine(waitGetSellCarInfo(() =>
        {
            htmlControllerBase.webController.NextPage(GetSellCarListJson(false));
        }));
    }

    private void OnCarChangeSelect(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);

        // Selection changes act on the loaded list only, so a null saleCarInfo skips parsing.
        if (saleCarInfo != null)
        {
            int haveId;
            bool selected;
            // ParseInt and ParseBool receive the error codes for a missing key, a bad cast and an
            // overflow; if either throws, the handler returns and no page is sent.
            try
            {
                haveId = ParseInt(args, "have_id", new ParseIntErrorCodes()
                {
                    KeyNotFound = WebViewErrorCode.SellCarSelectHaveIdNotFound,
                    InvalidCast = WebViewErrorCode.SellCarSelectHaveIdInvalidCast,
                    Overflow = WebViewErrorCode.SellCarSelectHaveIdOverflow
                });
                selected = ParseBool(args, "selected", new ParseBoolErrorCodes()
                {
                    KeyNotFound = WebViewErrorCode.SellCarSelectSelectedNotFound,
                    InvalidCast = WebViewErrorCode.SellCarSelectSelectedInvalidCast
                });

            }
            catch (System.Exception)
            {
                return;
            }

            // Select updates the selection state held in saleCarInfo, which OnCarConfirm and
            // OnCarSell later read, and returns the change that is sent back to the page.
            var selectChanged = saleCarInfo.Select(haveId, selected);

            string json = ViewJson.Converter.ToSaleCarSelectChanged(selectChanged);

            htmlControllerBase.webController.NextPage(json);
        }
        else
        {
            showSaleCarInfoNull();
        }
    }

    private void OnCarRemoveSelect(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);

        if (saleCarInfo != null)
        {
            saleCarInfo.ClearAllSelected();
            // The selection is cleared locally with no server call, so the page is moved on
            // without a JSON payload.
            htmlControllerBase.webController.NextPage(null);
        }
        else
        {
            showSaleCarInfoNull();
        }
    }

    private void OnCarConfirm(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);

        if (saleCarInfo != null)
        {
            string json = ViewJson.Converter.ToSaleCarConfirm(saleCarInfo);

            htmlControllerBase.webController.NextPage(json);
        }
        else
        {
            showSaleCarInfoNull();
        }
    }

    private void OnCarSell(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);

        // Coin is the default both when args is null and as the fallback value given to
        // TryParseEnum for a missing or unparseable "type".
        SellType sellType = SellType.coin;
        if (args != null)
        {
            this.TryParseEnum(args, "type", SellType.coin, out sellType);
        }

        if (saleCarInfo != null)
        {
            // The ids come from the selection built up by OnCarChangeSelect; they are sent as one
            // batch.
            int[] ids = saleCarInfo.selectedCarHaveIdArray;
            if (ids.Length > 0)
            {
                // The sound plays when the request is sent, before the server answers.
                htmlControllerBase.webController.PlaySE(WebController.SE.Sell);
                if (sellType == SellType.coin)
                {
                    requestSellCar(ids);
                }
                else
                {
                    requestSellCarMedal(ids);
                }
            }
            else
            {
                // With nothing selected no request is sent, and the list is simply rendered again;
                // passing true also resets the maker id.
                htmlControllerBase.webController.NextPage(GetSellCarListJson(true));
            }
        }
        else
        {
            showSaleCarInfoNull();
        }
    }

    /// <summary>
    /// 売却可能な車一覧リクエストの発信
    /// </summary>
    private void requestGetSellCarInfo()
    {
        // Clearing first keeps waitGetSellCarInfo from rendering the older list while this request
        // is still pending.
        saleCarInfo = null;
        var request = new JalvoDex.Protocol.SalesGetCarInfo.Request();
        request.reference = GARRIREXRacing.instance.playerData;
        // The request is handed to openSendPacket together with the method that performs the
        // actual call, sendGetSellCarInfoPacket.
        openSendPacket(request, sendGetSellCarInfoPacket);
    }
    private void sendGetSellCarInfoPacket(JalvoDex.Protocol.SalesGetCarInfo.Request request)
    {
        GARRIREXRacing.service.bsConnection.SalesGetCarInfo(request, callbackGetSellCarInfoPacket);
    }
    private void callbackGetSellCarInfoPacket(JalvoDex.Protocol.SalesGetCarInfo.Response response, AsyncRequestError err)
    {
        if (err == AsyncRequestError.Success)
        {
            // closeSendPacket is reached only on success; on failure saleCarInfo stays null, so
            // the coroutine waiting on it does not run its action.
            closeSendPacket();

            saleCarInfo = ViewJson.Converter.GetSaleCar(response);
        }
        else
        {
            handleRequestError(err);
        }
    }
    /// <summary>
    /// Polls once per frame and calls the action once, when saleCarInfo is non-null; several list
    /// screens reuse it because they all load into saleCarInfo.
    /// </summary>
    private IEnumerator waitGetSellCarInfo(System.Action action)
    {
        while (saleCarInfo == null)
        {
            yield return null;
        }
        action();
    }

    /// <summary>
    /// 売却リクエストの発信
    /// </summary>
    private void requestSellCar(int[] ids)
    {
        var request = new JalvoDex.Protocol.SalesSaleCar.Request();
        request.haveId = ids;
        request.reference = GARRIREXRacing.instance.playerData;
        openSendPacket(request, sendSellCarPacket);
    }
    private void sendSellCarPacket(JalvoDex.Protocol.SalesSaleCar.Request request)
    {
        GARRIREXRacing.service.bsConnection.SalesSaleCar(request, callbackSellCarPacket);
    }
    private void callbackSellCarPacket(JalvoDex.Protocol.SalesSaleCar.Response response, AsyncRequestError err)
    {
        if (err == AsyncRequestError.Success)
        {
            closeSendPacket();

            // The cars named in lostCarHaveId are removed from waitingCars.
            GARRIREXRacing.service.waitingCars.ForceRemove(response.lostCarHaveId);

            // The sale response replaces the whole list, so sold cars drop out and the old
            // selection is replaced as well.
            saleCarInfo = ViewJson.Converter.GetSaleCar(response);

            // The list is rendered straight from the response without a new info request; true
            // resets the maker id before rendering.
            htmlControllerBase.webController.NextPage(GetSellCarListJson(true));
        }
        else
        {
            handleRequestError(err);
        }
    }

    /// <summary>
    /// 売却メダルリクエストの発信
    /// </summary>
    private void requestSellCarMedal(int[] ids)
    {
        var request = new JalvoDex.Protocol.SalesSaleMedalCars.Request();
        request.carHaveIds = ids;
        request.reference = GARRIREXRacing.instance.playerData;
        openSendPacket(request, sendSellCarMedalPacket);
    }
    private void sendSellCarMedalPacket(JalvoDex.Protocol.SalesSaleMedalCars.Request request)
    {
        GARRIREXRacing.service.bsConnection.SalesSaleMedalCars(request, callbackSellCarMedalPacket);
    }
    private void callbackSellCarMedalPacket(JalvoDex.Protocol.SalesSaleMedalCars.Response response, AsyncRequestError err)
    {
        if (err == AsyncRequestError.Success)
        {
            closeSendPacket();

            // The medal sale follows the same steps as the coin sale: removal from waitingCars,
            // list replaced from the response, page rendered again.
            GARRIREXRacing.service.waitingCars.ForceRemove(response.lostCarHaveId);

            saleCarInfo = ViewJson.Converter.GetSaleCar(response);

            htmlControllerBase.webController.NextPage(GetSellCarListJson(true));
        }
        else
        {
            handleRequestError(err);
        }
    }

    private void OnBuyCarList(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);

        // Same entry or re-sort split as OnCarList, but it fetches the medal purchase list into
        // saleCarInfo and uses the buyCar sort settings.
        if (!ContainsCarSortArguments(args))
        {
            resetMakerId();
            requestGetBuyMedalCarInfo();
        }
        // GetBuyCarSort replaces any sort that the purchase screen does not offer before the
        // settings are saved.
        var carSort = GetBuyCarSort(args);
        SaveBuyCarSort(carSort);

        StartCoroutine(waitGetBuyMedalCarInfo(() =>
        {
            htmlControllerBase.webController.NextPage(GetBuyCarListJson());
        }));
    }

    private void OnBuyCar(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);

        int carID;
        try
        {
            // The car id comes from the "id" key; a parse failure ends the handler with no request
            // and no page.
            carID = ParseInt(args, "id", new ParseIntErrorCodes()
            {
                KeyNotFound = WebViewErrorCode.BuyCarBuyIdNotFound,
                InvalidCast = WebViewErrorCode.BuyCarBuyIdInvalidCast,
                Overflow = WebViewErrorCode.BuyCarBuyIdOverflow
            });

        }
        catch (System.Exception)
        {
            return;
        }
        // The purchase request takes an array, so the single id is wrapped in one.
        requestBuyMedalCar(new int[] { carID });
    }

    /// <summary>
    /// 購入メダルリクエストの発信
    /// </summary>
    private void requestGetBuyMedalCarInfo()
    {
        // Because the purchase list shares saleCarInfo, this request also discards any sale list
        // held there.
        saleCarInfo = null;
        var request = new JalvoDex.Protocol.SalesGetBuyMedalCarInfo.Request();
        request.reference = GARRIREXRacing.instance.playerData;
        openSendPacket(request, sendGetBuyMedalCarInfoPacket);
    }
    private void sendGetBuyMedalCarInfoPacket(JalvoDex.Protocol.SalesGetBuyMedalCarInfo.Request request)
    {
        GARRIREXRacing.service.bsConnection.SalesGetBuyMedalCarInfo(request, callbackGetBuyMedalCarInfoPacket);
    }
    private void callbackGetBuyMedalCarInfoPacket(JalvoDex.Protocol.SalesGetBuyMedalCarInfo.Response response, AsyncRequestError err)
    {
        if (err == AsyncRequestError.Success)
        {
            closeSendPacket();

            saleCarInfo = ViewJson.Converter.GetSaleCar(response);
        }
        else
        {
            handleRequestError(err);
        }
    }
    /// <summary>
    /// Delegates to waitGetSellCarInfo because the purchase list is stored in the same field.
    /// </summary>
    private IEnumerator waitGetBuyMedalCarInfo(System.Action action)
    {
        return waitGetSellCarInfo(action);
    }

    /// <summary>
    /// 購入リクエストの発信
    /// </summary>
    private void requestBuyMedalCar(int[] ids)
    {
        var request = new JalvoDex.Protocol.SalesBuyMedalCars.Request();
        request.carIds = ids;
        request.reference = GARRIREXRacing.instance.playerData;
        openSendPacket(request, sendBuyMedalCarPacket);
    }
    private void sendBuyMedalCarPacket(JalvoDex.Protocol.SalesBuyMedalCars.Request request)
    {
        GARRIREXRacing.service.bsConnection.SalesBuyMedalCars(request, callbackBuyMedalCarPacket);
    }
    private void callbackBuyMedalCarPacket(JalvoDex.Protocol.SalesBuyMedalCars.Response response, AsyncRequestError err)
    {
        if (err == AsyncRequestError.Success)
        {
            closeSendPacket();

            // This GetSaleCar overload receives the current saleCarInfo together with the purchase
            // response, and the purchase list is then rendered from the result.
            saleCarInfo = ViewJson.Converter.GetSaleCar(response, saleCarInfo);

            htmlControllerBase.webController.NextPage(GetBuyCarListJson());
        }
        else
        {
            handleRequestError(err);
        }
    }

    private void OnBuyLowCarList(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);

        // Entering the exchange screen fetches LowCarExchangeInfo into saleCarInfo; the
        // exchangeCar sort settings are parsed and saved.
        if (!ContainsCarSortArguments(args))
        {
            resetMakerId();
            requestGetBuyLowCarInfo();
        }
        var carSort = GetBuyLowCarSort(args);
        SaveBuyLowCarSort(carSort);

        StartCoroutine(waitGetBuyLowCarInfo(() =>
        {
            htmlControllerBase.webController.NextPage(GetLowCarListJson());
        }));
    }

    private void OnBuyLowCarRarityList(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);

        int carID;
        try
        {
            // The id selects which car's lineup is requested; on a parse failure the handler
            // returns before any request or coroutine is started.
            carID = ParseInt(args, "id", new ParseIntErrorCodes()
            {
                KeyNotFound = WebViewErrorCode.BuyLowCarRarityListIdNotFound,
                InvalidCast = WebViewErrorCode.BuyLowCarRarityListIdInvalidCast,
                Overflow = WebViewErrorCode.BuyLowCarRarityListIdOverflow
            });

        }
        catch (System.Exception)
        {
            return;
        }

        // Only the fetch depends on the sort arguments; the rendering always uses the fixed sort
        // from GetLowCarRarityListJson, and no sort settings are saved here.
        if (!ContainsCarSortArguments(args))
        {
            resetMakerId();
            requestGetBuyLowCarRarityInfo(carID);
        }

        // Waits on lowCarRarityInfo rather than saleCarInfo, so a pending or failed lineup request
        // holds this page back.
        StartCoroutine(waitGetBuyLowCarRarityInfo(() =>
        {
            htmlControllerBase.webController.NextPage(GetLowCarRarityListJson());
        }));
    }

    private void OnBuyLowCar(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);

        int carID;
        try
        {
            carID = ParseInt(args, "id", new ParseIntErrorCodes()
            {
                KeyNotFound = WebViewErrorCode.BuyLowCarIdNotFound,
                InvalidCast = WebViewErrorCode.BuyLowCarIdInvalidCast,
                Overflow = WebViewErrorCode.BuyLowCarIdOverflow
            });

        }
        catch (System.Exception)
        {
            return;
        }

        // The exchange sends only the car id; the callback refreshes both lists from the response.
        requestBuyLowCar(carID);
    }

    /// <summary>
    /// 低車両交換可能な車一覧確認リクエストの発信
    /// </summary>
    private void requestGetBuyLowCarInfo()
    {
        // The exchange list also lives in saleCarInfo, so setting it to null makes
        // waitGetBuyLowCarInfo wait for this response.
        saleCarInfo = null;
        var request = new JalvoDex.Protocol.LowCarExchangeInfo.Request();
        request.reference = GARRIREXRacing.instance.playerData;
        openSendPacket(request, sendGetBuyLowCarInfoPacket);
    }
    private void sendGetBuyLowCarInfoPacket(JalvoDex.Protocol.LowCarExchangeInfo.Request request)
    {
        GARRIREXRacing.service.bsConnection.LowCarExchangeInfo(request, callbackGetBuyLowCarInfoPacket);
    }
    private void callbackGetBuyLowCarInfoPacket(JalvoDex.Protocol.LowCarExchangeInfo.Response response, AsyncRequestError err)
    {
        if (err == AsyncRequestError.Success)
        {
            closeSendPacket();

            saleCarInfo = ViewJson.Converter.GetSaleCar(response);
        }
        else
        {
            handleRequestError(err);
        }
    }
    private IEnumerator waitGetBuyLowCarInfo(System.Action action)
    {
        return waitGetSellCarInfo(action);
    }

    /// <summary>
    /// 同車種系譜表示リクエストの発信
    /// </summary>
    private void requestGetBuyLowCarRarityInfo(int id)
    {
        // Only the lineup field is cleared; saleCarInfo keeps the exchange list so the previous
        // screen can be shown again from it.
        lowCarRarityInfo = null;
        var request = new JalvoDex.Protocol.LowCarExchangeCarLineup.Request();
        request.reference = GARRIREXRacing.instance.playerData;
        request.car_id = id;
        // The send method passed here issues LowCarExchangeCarLineup, and its callback stores the
        // result in lowCarRarityInfo.
        openSendPacket(request, sendBuyLowCarPacket);
    }
    /// <summary>
    /// Performs the lineup call and routes its response to callbackBuyLowCarPacket.
    /// </summary>
    private void sendBuyLowCarPacket(JalvoDex.Protocol.LowCarExchangeCarLineup.Request request)
    {
        GARRIREXRacing.service.bsConnection.LowCarExchangeCarLineup(request, callbackBuyLowCarPacket);
    }
    private void callbackBuyLowCarPacket(JalvoDex.Protocol.LowCarExchangeCarLineup.Response response, AsyncRequestError err)
    {
        if (err == AsyncRequestError.Success)
        {
            closeSendPacket();

            lowCarRarityInfo = ViewJson.Converter.GetSaleCar(response);
        }
        else
        {
            handleRequestError(err);
        }
    }
    /// <summary>
    /// Same per-frame polling as waitGetSellCarInfo, but on lowCarRarityInfo.
    /// </summary>
    private IEnumerator waitGetBuyLowCarRarityInfo(System.Action action)
    {
        while (lowCarRarityInfo == null)
        {
            yield return null;
        }
        action();
    }

    /// <summary>
    /// 低車両交換リクエストの発信
    /// </summary>
    private void requestBuyLowCar(int id)
    {
        var request = new JalvoDex.Protocol.LowCarExchangeExecute.Request();
        request.reference = GARRIREXRacing.instance.playerData;
        request.car_id = id;
        // The send method passed here issues LowCarExchangeExecute.
        openSendPacket(request, sendGetBuyLowCarPacket);
    }
    private void sendGetBuyLowCarPacket(JalvoDex.Protocol.LowCarExchangeExecute.Request request)
    {
        GARRIREXRacing.service.bsConnection.LowCarExchangeExecute(request, callbackGetBuyLowCarPacket);
    }
    private void callbackGetBuyLowCarPacket(JalvoDex.Protocol.LowCarExchangeExecute.Response response, AsyncRequestError err)
    {
        if (err == AsyncRequestError.Success)
        {
            closeSendPacket();

            // Both fields are updated from the same exchange response, each through the overload
            // that also receives the current value, so the lineup and the exchange list both
            // reflect the exchange.
            lowCarRarityInfo = ViewJson.Converter.GetSaleCar(response, lowCarRarityInfo);
            saleCarInfo = ViewJson.Converter.GetSaleCar(response, saleCarInfo);

            // After an exchange the lineup page is rendered again, not the exchange list.
            htmlControllerBase.webController.NextPage(GetLowCarRarityListJson());
        }
        else
        {
            handleRequestError(err);
        }
    }

    /// <summary>
    /// 車一覧情報json取得
    /// </summary>
    private string GetSellCarListJson(bool afterSell)
    {
        // Only the post-sell paths pass true, so the maker id is reset after a sale or an empty
        // sell attempt but not when the list is opened.
        if (afterSell)
        {
            resetMakerId();
        }
        // Null args are passed, so the settings come from OutGamePlayerPrefs.sellCar as handled by
        // ParseCarSortArguments, not from the event.
        var carSort = GetSellCarSort(null);
        return ViewJson.Converter.ToSaleCarSelect(saleCarInfo,
            GARRIREXRacing.instance.playerData, carSort.Sort, carSort.Order, carSort.Filter);
    }

    private string GetBuyCarListJson()
    {
        // As in GetSellCarListJson, the sort is read back from the settings saved by the list
        // handler, here from buyCar.
        var carSort = GetBuyCarSort(null);
        return ViewJson.Converter.ToSaleCarSelect(saleCarInfo,
            GARRIREXRacing.instance.playerData, carSort.Sort, carSort.Order, carSort.Filter);
    }
    private string GetLowCarListJson()
    {
        // Reads the exchangeCar settings saved by OnBuyLowCarList and renders saleCarInfo with
        // them.
        var carSort = GetBuyLowCarSort(null);
        return ViewJson.Converter.ToSaleCarSelect(saleCarInfo,
            GARRIREXRacing.instance.playerData, carSort.Sort, carSort.Order, carSort.Filter);
    }

    /// <summary>
    /// 車種系譜表示json取得
    /// </summary>
    private string GetLowCarRarityListJson()
    {
        // The lineup always uses rarity ascending with a newly created filter, whatever the user
        // saved for other screens.
        var carSort = new htmlSortControllerBase.CarSortSet();
        carSort.Sort = PlayerDataScript.GarageCarSort.Rarity;
        carSort.Order = PlayerDataScript.SortOrder.Ascending;
        carSort.Filter = new ViewJson.CarFilter.FilterType();
        return ViewJson.Converter.ToSaleCarSelect(lowCarRarityInfo,
            GARRIREXRacing.instance.playerData, carSort.Sort, carSort.Order, carSort.Filter);
    }

    /// <summary>
    /// 販売画面のソート・フィルター
    /// </summary>
    private CarSortSet GetSellCarSort(IDictionary<string, object> args)
    {
        var car = new CarSortSet();
        // Loads the sell screen settings from OutGamePlayerPrefs.sellCar, then
        // ParseCarSortArguments applies the event arguments to them.
        processLoadCarSort(out car, OutGamePlayerPrefs.sellCar);
        return ParseCarSortArguments(args, car);
    }
    private void SaveSellCarSort(CarSortSet sort)
    {
        // Writes the settings back to OutGamePlayerPrefs.sellCar by reference.
        processSaveCarSort(sort, ref OutGamePlayerPrefs.sellCar);
    }

    /// <summary>
    /// 購入画面のソート・フィルター
    /// </summary>
    private CarSortSet GetBuyCarSort(IDictionary<string, object> args)
    {
        var car = new CarSortSet();
        processLoadCarSort(out car, OutGamePlayerPrefs.buyCar);
        var arguments = ParseCarSortArguments(args, car);
        // If the resolved sort is GotDate, PartsSize or AichakuLv, it is replaced with car.Sort,
        // taken from the object loaded from buyCar and passed into ParseCarSortArguments; any
        // other sort is kept as given.
        switch (arguments.Sort)
        {
            // 取得位置/サイズ/愛着度は購入時に選択不能な為、保存済みの設定を引き継がせる
            case PlayerDataScript.GarageCarSort.GotDate:
            case PlayerDataScript.GarageCarSort.PartsSize:
            case PlayerDataScript.GarageCarSort.AichakuLv:
                arguments.Sort = car.Sort;
                break;
        }
        return arguments;
    }
    private void SaveBuyCarSort(CarSortSet sort)
    {
        // Saves the purchase screen settings to OutGamePlayerPrefs.buyCar.
        processSaveCarSort(sort, ref OutGamePlayerPrefs.buyCar);
    }

    /// <summary>
    /// 低車両交換画面のソート・フィルター
    /// </summary> 
    private CarSortSet GetBuyLowCarSort(IDictionary<string, object> args)
    {
        var car = new CarSortSet();
        // Same rule as GetBuyCarSort, but the settings are loaded from
        // OutGamePlayerPrefs.exchangeCar.
        processLoadCarSort(out car, OutGamePlayerPrefs.exchangeCar);
        var arguments = ParseCarSortArguments(args, car);
        switch (arguments.Sort)
        {
            // 取得位置/サイズ/愛着度は購入時に選択不能な為、保存済みの設定を引き継がせる
            case PlayerDataScript.GarageCarSort.GotDate:
            case PlayerDataScript.GarageCarSort.PartsSize:
            case PlayerDataScript.GarageCarSort.AichakuLv:
                arguments.Sort = car.Sort;
                break;
        }
        return arguments;
    }
    private void SaveBuyLowCarSort(CarSortSet sort)
    {
        // Saves the exchange screen settings to OutGamePlayerPrefs.exchangeCar.
        processSaveCarSort(sort, ref OutGamePlayerPrefs.exchangeCar);
    }



    /// <summary>
    /// 販売・購入可能な車両データがnullの場合の処理
    /// </summary>
    private void showSaleCarInfoNull()
    {
    }

    // シーン終了時に取得データをクリア
    private void OnDisable()
    {
        // Only saleCarInfo is cleared; lowCarRarityInfo keeps its value. Because it is null, the
        // next list event that carries sort arguments waits until a fetch fills it.
        saleCarInfo = null;
    }

    // イベントハンドラ追加
    public override void AddEventHandler()
    {
        // Each event id gets the handler that renders its page; RemoveEventHandler must remove the
        // same id and handler pairs.
        var manager = UIManagerScript.Instance;
        manager.AddEventHandler(eventIDList, OnCarList);
        manager.AddEventHandler(eventIDChangeSelect, OnCarChangeSelect);
        manager.AddEventHandler(eventIDRemoveSelect, OnCarRemoveSelect);
        manager.AddEventHandler(eventIDConfirm, OnCarConfirm);
        manager.AddEventHandler(eventIDSell, OnCarSell);
        manager.AddEventHandler(eventIDBuyList, OnBuyCarList);
        manager.AddEventHandler(eventIDBuy, OnBuyCar);
        manager.AddEventHandler(eventIDBuyLowCarList, OnBuyLowCarList);
        manager.AddEventHandler(eventIDBuyLowCarRarityList, OnBuyLowCarRarityList);
        manager.AddEventHandler(eventIDBuyLowCar, OnBuyLowCar);
    }

    // イベントハンドラ削除
    public override void RemoveEventHandler()
    {
        // Mirrors AddEventHandler pair for pair, so the handlers stop receiving events.
        var manager = UIManagerScript.Instance;
        manager.RemoveEventHandler(eventIDList, OnCarList);
        manager.RemoveEventHandler(eventIDChangeSelect, OnCarChangeSelect);
        manager.RemoveEventHandler(eventIDRemoveSelect, OnCarRemoveSelect);
        manager.RemoveEventHandler(eventIDConfirm, OnCarConfirm);
        manager.RemoveEventHandler(eventIDSell, OnCarSell);
        manager.RemoveEventHandler(eventIDBuyList, OnBuyCarList);
        manager.RemoveEventHandler(eventIDBuy, OnBuyCar);
        manager.RemoveEventHandler(eventIDBuyLowCarList, OnBuyLowCarList);
        manager.RemoveEventHandler(eventIDBuyLowCarRarityList, OnBuyLowCarRarityList);
        manager.RemoveEventHandler(eventIDBuyLowCar, OnBuyLowCar);
    }
}
