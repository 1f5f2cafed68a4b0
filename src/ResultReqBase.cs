/*
 * Shared base for the requests made from the result screen. Subclasses build a result or restart
 * request, send it through openSendPacket, and pass their callbacks on to callbackResultCommon or
 * callbackRestartCommon. A successful result response is stored in ResponseResult. A failure shows
 * the error dialog only after isStartPage has been set to true. Disabling the component closes the
 * packet, so a result response that arrives afterwards is ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ViewJson;

public abstract class ResultReqBase : htmlControllerBase {
    public abstract void RequestResult( GARRIREXRacing.RaceResultParameter raceResult );
    public abstract void RequestRestart( object request, bool? full_boost );

    /// <summary>
    /// Stays null while a request is pending or after it has failed.
    /// </summary>
    public string ResponseResult { get; private set; }
    public bool   isStartPage    { private get; set; }
    public bool   BonusAds       { get; protected set; }

    void Awake() {
        ResponseResult = null;
        isStartPage = false;
        BonusAds = false;
    }

    void OnDisable() {
        closeSendPacket();
    }

    protected void requestResultCommon() {
        // Clears any previous result so readers can poll for a non-null value.
        ResponseResult = null;
    }

    protected void callbackResultCommon( string response, AsyncRequestError err ) {
        // A closed packet means the component was disabled or the request was already handled, so
        // a late response is dropped.
        if ( !isOpenSendPacket() ) {
            return;
        }
        
        if ( err == AsyncRequestError.OK ) {
            closeSendPacket();
            ResponseResult = response;
        }
        else {
            // result画面が表示されるまでエラーダイアログ表示を遅延させる
            StartCoroutine( waitResultPageStart(() => {
                handleRequestError( err );
            } ) );
        }
    }

    IEnumerator waitResultPageStart( Action action ) {
        // Checks once per frame until the result page reports that it has started.
        while ( !isStartPage ) {
            yield return null;
        }
        action();
    }

    protected void callbackRestartCommon( int status, GARRIREXRacing.NextRaceParameter nextRaceParameter, AsyncRequestError err ) {
        if ( err == AsyncRequestError.OK ) {
            closeSendPacket();
            // A nonzero status with no transport error goes to the error page, which is shown that
            // status number.
            if ( status == 0 ) {
                GARRIREXRacing.instance.nextRaceParameter = nextRaceParameter;

                htmlControllerBase.webController.NextPage();
                htmlControllerBase.webController.StartRaceScene();
            }
            else {
                htmlControllerBase.webController.ErrorPage( status.ToString() );
            }
        }
        else {
            //build65対応 ResultのWebViewにDialogDataを渡す手段がないためリトライ以外の場合でもHomeではなくダイアログを表示するようにしておく
            handleRequestError( err );
        }
    }

    /// <summary>
    /// Returns true only when video_ad_race_bonus holds a dictionary whose bonus_type is nonzero; a
    /// missing key gives false.
    /// </summary>
    protected bool isBonusAdsFlag( IDictionary<string, object> response ) {
        if ( response.ContainsKey( "video_ad_race_bonus" ) ) {
            var VideoAdRaceBonus = response["video_ad_race_bonus"] as IDictionary<string, object>;
            if ( VideoAdRaceBonus != null ) {                
                int bonus_type = (int) VideoAdRaceBonus["bonus_type"];
                return (bonus_type != 0);
            }
        }

        return false;
    }
}
