/*
 * Sends race results and restart requests for ordinary races. RequestResult copies the finished
 * race's stats into a RaceResult request, taking the API name from the saved RaceReady request and
 * the race id from nextRaceParameter. It sends the request through the base class's
 * openSendPacket, which supports retries. A restart reuses the earlier RaceReady request: it
 * removes the ad bonus flag, raises the revenge count, sets or removes the full-boost flag in its
 * parameters dictionary, and sends it. Both callbacks convert the response and hand it to the
 * common handlers in ResultReqBase.
 */
using UnityEngine;
using System.Collections;
using RaceResult = JalvoDex.Protocol.RaceResult;
using RaceReady = JalvoDex.Protocol.RaceReady;
using System.Collections.Generic;
using System;
using ViewJson;

public class ResultReqRaceGeneric : ResultReqBase {

    public ResultReqRaceGeneric() {
    }

    public override void RequestResult( GARRIREXRacing.RaceResultParameter raceResult ) {
        requestResultCommon();

        RaceResult.Request request = new RaceResult.Request();
        // The result request reuses the API name saved on the RaceReady request that started this
        // race.
        var savedRequest = GARRIREXRacing.instance.raceResultParameter.savedRequest as JalvoDex.Protocol.RaceReady.Request;
        request.apiName = savedRequest.savedApiNameResult;
        request.race_id = GARRIREXRacing.instance.nextRaceParameter.raceId;
        request.is_win = raceResult.isWin;
        request.use_nitro = raceResult.useNitro;
        request.rocket_start_succeed = raceResult.isRocketStart;
        request.ultimate = raceResult.numUltimate;
        request.excellent = raceResult.numExcellent;
        request.good = raceResult.numGood;
        request.max_ultimate_combo = raceResult.maxUltimateCombo;
        // maxSpeed is truncated toward zero, so 231.8 is sent as 231.
        request.max_speed = (int) raceResult.maxSpeed;
        request.max_speed_time_100 = raceResult.timeTo100;
        request.time = raceResult.goalTime;
        request.ghost_data = raceResult.ghostData;

        // sendResultPacket is also stored as the retry action, so a retry resends this same
        // request object.
        openSendPacket( request, sendResultPacket );
    }

    void sendResultPacket( RaceResult.Request request ) {
        GARRIREXRacing.service.bsConnection.RaceResult( request, callbackResultPacket );
    }

    void callbackResultPacket( RaceResult.Response response, AsyncRequestError err ) {
        string jsonResponse = null;
        if ( err == AsyncRequestError.OK ) {
            // BonusAds is read from the raw dictionary before conversion.
            BonusAds = isBonusAdsFlag( response.raw );
            // jsonResponse stays null on error, and callbackResultCommon then takes the error
            // branch.
            jsonResponse = ViewJson.Converter.ToRaceResult( response ); // build65以前の方式に変換する
        }
        
        callbackResultCommon( jsonResponse, err );
    }

    public override void RequestRestart( object request, bool? full_boost ) {
        RaceReady.Request reqtype = request as RaceReady.Request;

        // The steps run in order: remove the bonus, raise the revenge count, set or clear full
        // boost, then send. The caller's dictionary is changed in place, so a retry resends the
        // edited dictionary without raising the count again.
        disableRaceBonus( ref reqtype.parameters );
        updateRevengeNum( ref reqtype.parameters );
        // 全開フラグ切替
        if (full_boost != null) {
            ChangeFullBoost( ref reqtype.parameters, (bool) full_boost );
        }
        openSendPacket( reqtype, sendRestartPacket );
    }

    void sendRestartPacket( RaceReady.Request request ) {
        GARRIREXRacing.service.bsConnection.RaceReady( request, callbackRestartPacket );
    }

    void callbackRestartPacket( RaceReady.Response response, AsyncRequestError err ) {
        GARRIREXRacing.NextRaceParameter nextRaceParameter = null;
        int status = response.status;
        // nextRaceParameter is taken only when the transport succeeded and status is 0; otherwise
        // null is passed on.
        if ( err == AsyncRequestError.OK && status == 0 ) {
            nextRaceParameter = response.nextRaceParameter;
        }
        
        callbackRestartCommon( status, nextRaceParameter, err );
    }

    //////// スピードレース・プロフィールから挑戦する時、レース回数加算する
    void updateRevengeNum( ref IDictionary<string, object> param ) {
        int rNum = 0;
        if ( param.ContainsKey("revenge_num") ) {
            // Unboxing requires that the stored value is a boxed int.
            rNum = (int)param["revenge_num"];
        }
        // A missing key becomes 1, and an existing 2 becomes 3.
        rNum ++;
        param["revenge_num"] = rNum;
    }
    //////// スピードレース・プロフィールから挑戦する時、２連続広告ボーナスを外す
    void disableRaceBonus( ref IDictionary<string, object> param ) {
        if ( param.ContainsKey("video_ad_bonus_flag") ) {
            param.Remove("video_ad_bonus_flag");
        }
    }

    // 全開フラグ切替
    protected void ChangeFullBoost( ref IDictionary<string, object> param, bool full_boost ) {
        // false removes the key entirely instead of storing false; true stores true.
        if ( !full_boost ) {
            if ( param.ContainsKey("use_full_boost") ) {
                param.Remove("use_full_boost");
            }
        }
        else {
            param["use_full_boost"] = full_boost;
        }
    }
}
