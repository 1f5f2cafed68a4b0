/*
 * Hides the car garage, stops the background music and subscribes to the page's restart event,
 * which restarts the application; the subscription is removed on disable.
 */
using UnityEngine;
using System.Collections.Generic;

public class HCMaintenanceScript : htmlBattleControllerBase {
    // call UIManagerScript.sendForm
    private void OnRestart(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);
        webController.RestartApplication();
    }

    void OnEnable()
    {
        webController.displayCarGarage(false);
        webController.StopBGM();

        var ui = UIManagerScript.Instance;
        ui.AddEventHandler(eventIDRestart, OnRestart);
    }
    
    void OnDisable()
    {
        var ui = UIManagerScript.Instance;
        ui.RemoveEventHandler(eventIDRestart, OnRestart);
    }
    #region private member function & variable
    private const string eventIDRestart = "OnRestartApplication";
    #endregion
}
