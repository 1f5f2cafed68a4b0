/*
 * Pushes the player's gasoline to the web page. SyncGasoline copies the server's gasoline and
 * maximum and turns updating on. Each frame, Update compares the current values from
 * Converter.GetNowGasoline with the last ones sent and calls setUpGasoline only when either has
 * changed.
 */
using System;
using UnityEngine;
using ViewJson;
using JalvoDex.JsonSchema.Response;

// ガソリン画面.
public class HCGasolineScript : htmlControllerBase
{
    private int Gasoline;
    private int GasolineMax;
    private bool startUpdate = false;

    // ガソリン情報のシンク
    public void SyncGasoline()
    {
        GetBase rankInfo = GARRIREXRacing.instance.playerData.serverRawPlayerBase;

        if(rankInfo != null) {
            Gasoline = rankInfo.gasoline;
            GasolineMax = rankInfo.gasoline_max;
            startUpdate = true;
        }
    }


    void Start() {
        startUpdate = false;

    }

    void Update()
    {
        if(this.startUpdate) {
            var nowGasolineJson = Converter.GetNowGasoline(GARRIREXRacing.instance.playerData);
            if (nowGasolineJson.gasoline != Gasoline || nowGasolineJson.gasoline_max != GasolineMax ) {
                Gasoline = nowGasolineJson.gasoline;
                GasolineMax = nowGasolineJson.gasoline_max;

                var json = JsonHelper.Serialize(nowGasolineJson, false);
                webController.callJavaScript("setUpGasoline(" + json + ");");
            }
        }
    }
}
