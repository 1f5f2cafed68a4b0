/*
 * Answers the battle car selection page's list request. It loads the saved battle-car sort,
 * applies any sort arguments sent from JavaScript on top of it, saves the result and sends the
 * sorted player cars to the page. The same sorted list goes to garageScript through
 * updateCarsActivate before the page advances.
 */
using System;
using System.Collections.Generic;
using ViewJson;

public class HCBattleCarSelectScript : htmlSortControllerBase
{
    // Call From Javascript
    private const string eventIDBattleCarList = "OnBattleCarSelectList";

    // Unity Interface
    [UnityEngine.SerializeField]
    private HCGarageScript garageScript;

    private void OnBattleCarList(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);

        // When the request carries no sort arguments, the maker id is reset before the saved sort
        // is read.
        if (!ContainsCarSortArguments(args))
        {
            resetMakerId(); // メーカーIDのリセット
        }

        CarSortSet sort = GetCarSort(args);
        SaveCarSort(sort);

        ViewJson.Schema.PlayerCars userCars = GetSortedUserCars(GARRIREXRacing.instance.playerData, sort, true);
        this.garageScript.updateCarsActivate(userCars);
        

        webController.NextPage(Converter.ToUserCars(userCars));
    }

    /// <summary>
    /// Starts from the sort stored under OutGamePlayerPrefs.battleCar; ParseCarSortArguments then
    /// applies the request's arguments over it.
    /// </summary>
    private CarSortSet GetCarSort(IDictionary<string, object> args)
    {
        CarSortSet sortCar;
        processLoadCarSort(out sortCar, OutGamePlayerPrefs.battleCar);

        return ParseCarSortArguments(args, sortCar);
    }

    private void SaveCarSort(CarSortSet sort)
    {
        // Writes back to the same prefs field that GetCarSort reads.
        processSaveCarSort(sort, ref OutGamePlayerPrefs.battleCar);
    }

    /**************
     * イベント処理
     **************/
    public override void AddEventHandler()
    {
        UIManagerScript ui = UIManagerScript.Instance;
        ui.AddEventHandler(eventIDBattleCarList, OnBattleCarList);
    }

    public override void RemoveEventHandler()
    {
        UIManagerScript ui = UIManagerScript.Instance;
        ui.RemoveEventHandler(eventIDBattleCarList, OnBattleCarList);
    }
}
