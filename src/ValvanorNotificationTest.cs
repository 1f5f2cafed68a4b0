/*
 * Debug screen for local notifications. Start sets two strings for each of three notification
 * kinds. OnGUI offers buttons to clear player prefs, run the initial confirmation, schedule a
 * max-gasoline notification and clear all local notifications, and it shows the device token.
 */
using UnityEngine;
using JalvoDex.JsonSchema.Response;

public class ValvanorNotificationTest : MonoBehaviour {


    private void Start() {
      GARRIREXRacing.service.notificationService.SetMaxGasolineNotificationMessage("MaxGasoline", "MaxGasoline");
      GARRIREXRacing.service.notificationService.SetNextLoginBonusNotificationMessage("NextLoginBonus", "NextLoginBonus");
      GARRIREXRacing.service.notificationService.SetNotLoginNotificationMessage("NotLogin", "NotLogin");
    }

    private void OnGUI() {
      // The explicit cast throws InvalidCastException if the service is another type.
      NotificationService NS = (NotificationService)GARRIREXRacing.service.notificationService;

      if(GUILayout.Button("ClearPlayerPref", GUILayout.MinHeight(100), GUILayout.MinWidth(200))){
        GARRIREXRacing.service.playerPrefs.DeleteAll();
      }

      if(GUILayout.Button("InitConfirm", GUILayout.MinHeight(100), GUILayout.MinWidth(200))){
        GARRIREXRacing.service.notificationService.InitialConfirm();
      }
      if(GUILayout.Button("RegisterMaxGasoline(delay 10sec)", GUILayout.MinHeight(100), GUILayout.MinWidth(200))){
        PlayerDataScript data = new PlayerDataScript();
        data.serverRawPlayerBase = new GetBase();
        data.serverRawPlayerBase.gasoline = 100;
        // Gasoline sits one below max, with recovery interval 10 and update time now, to match the
        // button's 10-second delay.
        data.serverRawPlayerBase.gasoline_max = 101;
        data.serverRawPlayerBase.gasoline_recover_interval = 10;
        data.lastServerGasolineUpdateTime = System.DateTime.UtcNow;
        NS.RegisterMaxGasoline(data);
      }
      if(GUILayout.Button("ClearAllNotification", GUILayout.MinHeight(100), GUILayout.MinWidth(200))){
        NotificationHandler.ClearLocalNotifications();
      }

      GUILayout.Label("DeviceToken:"+NotificationHandler.deviceToken);
    }

}
