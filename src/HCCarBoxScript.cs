/*
 * Drives the car box web page: listing the boxed cars, swapping cars between the box and the
 * garage, previewing a boxed car and leaving. carBoxInfo caches the box contents fetched from the
 * server. OnCarList can request a fresh copy, which first nulls the field, and a coroutine then
 * waits for the callback to fill it before building the page. The other handlers do nothing while
 * carBoxInfo is null. Each list screen loads and saves its sort under its own OutGamePlayerPrefs
 * field, and OnDisable drops the cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using ViewJson;
using JalvoDex.Protocol;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class HCCarBoxScript : htmlSortControllerBase
{
    // Call from Javascript
    private const string eventIDCarList = "OnCarBoxCarList";
    private const string eventIDSwapTop = "OnShowCarBoxSwapTop";
    private const string eventIDSwap = "OnCarBoxSwap";
    private const string eventIDSwapCarBox = "OnShowSwapCarBoxList";
    private const string eventIDSwapGarage = "OnShowSwapGarageList";
    private const string eventIDViewCar = "OnCarBoxViewCar";
    private const string eventIDExitCarBox = "OnExitCarBox";

    /// <summary>
    /// Null means the box is not loaded or a reload is in progress; only callbackGetCarBoxCarInfo
    /// sets it, and requestGetCarBoxCarInfo and OnDisable clear it.
    /// </summary>
    private ViewJson.CarBox carBoxInfo;

    /*************************
     * Call from Javascript 処理
     *************************/
    // 車一覧取得
    private void OnCarList(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);

        bool request;
        // Only a request flag that parses as true triggers a reload; otherwise the list is built
        // from the cached carBoxInfo.
        if (TryParseBool(args, "request", false, out request) && request)
        {
            requestGetCarBoxCarInfo();
        }

        if (!ContainsCarSortArguments(args))
        {
            resetMakerId(); // メーカーIDのリセット
        }

        CarSortSet sort = GetCarListSort(args);

        // The page is built and the sort saved only once carBoxInfo is non-null; until then the
        // coroutine keeps waiting.
        StartCoroutine(waitGetCarBoxCarInfo(()=>
            {
                SaveCarListSort(sort);

                webController.NextPage(Converter.ToCarBoxCarBoxCars(this.carBoxInfo,
                    sort.Sort, sort.Order, sort.Filter));
            }));
    }

    // スワップ画面情報
    private void OnSwapTop(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);

        if (null != this.carBoxInfo)
        {
            webController.NextPage(Converter.ToCarBoxSwap(this.carBoxInfo));
        }
    }

    // スワップ
    private void OnSwap(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);

        // The swap is sent only when a box has been loaded.
        if (null != this.carBoxInfo)
        {
            int[] car_box_cars, garage_cars;
            try
            {
                ParseArrayErrorCodes codes;
                codes.KeyNotFound = WebViewErrorCode.CarBoxSwapCarBoxCarsNotFound;
                codes.InvalidCast = WebViewErrorCode.CarBoxSwapCarBoxCarsInvalidCast;
                // Both id arrays must parse; if either throws, no swap request is sent.
                car_box_cars = ParseArray<int>(args, "car_box_cars", codes);

                codes.KeyNotFound = WebViewErrorCode.CarBoxSwapGarageCarsNotFound;
                codes.InvalidCast = WebViewErrorCode.CarBoxSwapGarageCarsInvalidCast;
                garage_cars = ParseArray<int>(args, "garage_cars", codes);
            }
            catch (Exception)
            {
                return;
            }

            requestSwapCarBox(car_box_cars, garage_cars);
        }
    }

    // スワップ画面始車一覧取得
    private void OnSwapCarBoxList(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);

        if (null != this.carBoxInfo)
        {
            if (!ContainsCarSortArguments(args))
            {
                resetMakerId(); // メーカーIDのリセット
            }

            CarSortSet sort = GetSwapCarBoxListSort(args);
            SaveSwapCarBoxListSort(sort);

            webController.NextPage(Converter.ToCarBoxCarBoxCars(this.carBoxInfo,
                sort.Sort, sort.Order, sort.Filter));
        }
    }

    // スワップ画面車庫車一覧取得
    private void OnSwapGarageList(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);

        if (null != this.carBoxInfo)
        {
            if (!ContainsCarSortArguments(args))
            {
                resetMakerId(); // メーカーIDのリセット
            }

            CarSortSet sort = GetSwapGarageListSort(args);
            SaveSwapGarageListSort(sort);

            webController.NextPage(Converter.ToCarBoxGarageCars(this.carBoxInfo,
                sort.Sort, sort.Order, sort.Filter));
        }
    }

    // 車体情報表示
    private void OnViewCar(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);

        if (null != this.carBoxInfo)
        {
            int haveId;
            try
            {
                ParseIntErrorCodes codes;
                codes.KeyNotFound = WebViewErrorCode.CarBoxViewCarHaveIdNotFound;
                codes.InvalidCast = WebViewErrorCode.CarBoxViewCarHaveIdInvalidCast;
                codes.Overflow = WebViewErrorCode.CarBoxViewCarHaveIdOverflow;
                haveId = ParseInt(args, "have_id", codes);
            }
            catch (Exception)
            {
                return;
            }

            // The preview loads the car with the parameters of the boxed car found by have_id.
            CarParameter carParameter = this.carBoxInfo.GetCarBoxCarParameter(haveId);
            webController.LoadOtherCarObject(haveId, carParameter);
        }
    }

    // 戻るボタン
    private void OnExitCarBox(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args, false);

        // Leaving the box restores the player's own car model.
        webController.LoadMyCarObject();
    }
    
    /************************
     * 通信・コールバック処理
     ************************/
    // 箱入り車情報要求
    private void requestGetCarBoxCarInfo()
    {
        // Nulling the field first makes waitGetCarBoxCarInfo wait for this response rather than
        // use the previous box.
        this.carBoxInfo = null;

        UserCarsGetCarBoxCars.Request request = new UserCarsGetCarBoxCars.Request();
        openSendPacket(request, sendGetCarBoxCarInfo);
    }
    // 箱入り車情報送信
    private void sendGetCarBoxCarInfo(UserCarsGetCarBoxCars.Request request)
    {
        GARRIREXRacing.service.bsConnection.UserCarsGetCarBoxCars(request, callbackGetCarBoxCarInfo);
    }
    // 箱入り車情報受信
    private void callbackGetCarBoxCarInfo(UserCarsGetCarBoxCars.Response response, AsyncRequestError err)
    {
        if (err == AsyncRequestError.OK)
        {
            closeSendPacket();
            // Setting the field lets a waiting coroutine continue on its next frame check.
            this.carBoxInfo = Converter.GetCarBox(response);
        }
        else
        {
            // On error, carBoxInfo stays null, so the waiting list page is not built.
            handleRequestError(err);
        }
    }
    // 箱入り車情報要求待ち
    private IEnumerator waitGetCarBoxCarInfo(Action action)
    {
        // Checks once per frame, because yield return null resumes on the next frame.
        while (null == this.carBoxInfo)
        {
            yield return null;
        }
        action();
    }

    // スワップ要求
    private void requestSwapCarBox(int[] carbox_cars, int[] garage_cars)
    {
        UserCarsSwapCars.Request request = new UserCarsSwapCars.Request();
        request.carBoxCarIds = carbox_cars;
        request.garageCarIds = garage_cars;
        
        openSendPacket(request, sendSwapCarBox);
    }
    // スワップ送信
    private void sendSwapCarBox(UserCarsSwapCars.Request request)
    {
        GARRIREXRacing.service.bsConnection.UserCarsSwapCars(request, callbackSwapCarBox);
    }
    // スワップ受信
    private void callbackSwapCarBox(UserCarsSwapCars.Response response, AsyncRequestError err)
    {
        if (err == AsyncRequestError.OK)
        {
            closeSendPacket();
            // Updates the cached box from the response so the swap page shows the new arrangement
            // without a refetch.
            this.carBoxInfo.SwapCars(response);

            foreach(var wc in response.garageCarIds)
            {
                // ガレージ内の車がキャンセルキューに含まれていた場合は削除する
                GARRIREXRacing.service.waitingCars.ForceRemove(wc);
            }
            
            webController.NextPage(Converter.ToCarBoxSwap(this.carBoxInfo));
        }
        else
        {
            handleRequestError(err);
        }
    }

    // 車一覧ソート情報取得
    private CarSortSet GetCarListSort(IDictionary<string, object> args)
    {
        // Each Get/Save pair uses one prefs field, here carboxCar, so each screen remembers its
        // own sort.
        CarSortSet sortCar;
        processLoadCarSort(out sortCar, OutGamePlayerPrefs.carboxCar);

        return ParseCarSortArguments(args, sortCar);
    }
    // 車一覧ソート情報受け渡し
    private void SaveCarListSort(CarSortSet sort)
    {
        processSaveCarSort(sort, ref OutGamePlayerPrefs.carboxCar);
    }

    // スワップ画面車一覧ソート情報取得
    private CarSortSet GetSwapCarBoxListSort(IDictionary<string, object> args)
    {
        CarSortSet sortCar;
        processLoadCarSort(out sortCar, OutGamePlayerPrefs.carboxSwapCarBox);

        return ParseCarSortArguments(args, sortCar);
    }
    // スワップ画面車一覧ソート情報受け渡し
    private void SaveSwapCarBoxListSort(CarSortSet sort)
    {
        processSaveCarSort(sort, ref OutGamePlayerPrefs.carboxSwapCarBox);
    }

    // スワップ画面車庫内車一覧ソート情報取得
    private CarSortSet GetSwapGarageListSort(IDictionary<string, object> args)
    {
        CarSortSet sortCar;
        processLoadCarSort(out sortCar, OutGamePlayerPrefs.carboxSwapGarage);
        
        return ParseCarSortArguments(args, sortCar);
    }
    // スワップ画面車庫内車一覧ソート情報受け渡し
    private void SaveSwapGarageListSort(CarSortSet sort)
    {
        processSaveCarSort(sort, ref OutGamePlayerPrefs.carboxSwapGarage);
    }

    [Conditional("DEBUG")]
    private void showErrorCarBoxInfoNull()
    {
    }


    /**************
     * イベント処理
     **************/
    private void OnDisable()
    {
        // After the page is disabled, every handler that needs the box does nothing until it is
        // fetched again.
        this.carBoxInfo = null;
    }

    /// <summary>
    /// Registers seven handlers; RemoveEventHandler removes the same seven.
    /// </summary>
    public override void AddEventHandler()
    {
        UIManagerScript ui = UIManagerScript.Instance;
        ui.AddEventHandler(eventIDCarList, OnCarList);
        ui.AddEventHandler(eventIDSwapTop, OnSwapTop);
        ui.AddEventHandler(eventIDSwap, OnSwap);
        ui.AddEventHandler(eventIDSwapCarBox, OnSwapCarBoxList);
        ui.AddEventHandler(eventIDSwapGarage, OnSwapGarageList);
        ui.AddEventHandler(eventIDViewCar, OnViewCar);
        ui.AddEventHandler(eventIDExitCarBox, OnExitCarBox);
    }

    public override void RemoveEventHandler()
    {
        UIManagerScript ui = UIManagerScript.Instance;
        ui.RemoveEventHandler(eventIDCarList, OnCarList);
        ui.RemoveEventHandler(eventIDSwapTop, OnSwapTop);
        ui.RemoveEventHandler(eventIDSwap, OnSwap);
        ui.RemoveEventHandler(eventIDSwapCarBox, OnSwapCarBoxList);
        ui.RemoveEventHandler(eventIDSwapGarage, OnSwapGarageList);
        ui.RemoveEventHandler(eventIDViewCar, OnViewCar);
        ui.RemoveEventHandler(eventIDExitCarBox, OnExitCarBox);
    }
}
