/*
 * Story-mission counterpart of the generic requester. It follows the same result and restart flow,
 * but uses the StoryMissions endpoints and typed request fields. A tutorial race always reports a
 * win. A restart raises revenge_num and turns the ad bonus flag off on the typed request, and the
 * full_boost argument is not used.
 */
using UnityEngine;
using System;
using static JalvoDex.Protocol.StoryMissionsResult;
using StoryMissionReady = JalvoDex.Protocol.StoryMissionReady;

public class ResultReqStoryMission : ResultReqBase {

    public ResultReqStoryMission() {
    }
        
    public override void RequestResult( GARRIREXRacing.RaceResultParameter raceResult ) {
        requestResultCommon();
        
        Request request = new Request();
        request.race_id = GARRIREXRacing.instance.nextRaceParameter.raceId;
        if ( raceResult.raceType == GARRIREXRacing.RaceType.TutorialRace ) {
            // 負け判定レースでも、勝っていたことにする
            request.is_win = true;
        }
        else {
            request.is_win = raceResult.isWin;
        }
        request.use_nitro = raceResult.useNitro;
        request.rocket_start_succeed = raceResult.isRocketStart;
        request.ultimate = raceResult.numUltimate;
        request.excellent = raceResult.numExcellent;
        request.good = raceResult.numGood;
        request.max_ultimate_combo = raceResult.maxUltimateCombo;
        // maxSpeed is truncated toward zero before sending.
        request.max_speed = (int) raceResult.maxSpeed;
        request.max_speed_time_100 = raceResult.timeTo100;
        request.time = raceResult.goalTime;
        request.ghost_data = raceResult.ghostData;
        
        // The request object is kept for retries by openSendPacket.
        openSendPacket( request, sendResultPacket );
    }
    
    void sendResultPacket( Request request ) {
        GARRIREXRacing.service.bsConnection.StoryMissionsResult( request, callbackResultPacket );
    }

    void callbackResultPacket( Response response, AsyncRequestError err ) {
        string jsonResponse = null;
        if ( err == AsyncRequestError.OK ) {
            // BonusAds is read from the raw dictionary before conversion to the older format.
            BonusAds = isBonusAdsFlag( response.raw );
            jsonResponse = ViewJson.Converter.ToStoryMissionResult( response ); // build65以前の方式に変換する
        }
        callbackResultCommon( jsonResponse, err );
    }
    
    public override void RequestRestart( object request, bool? full_boost /* full_boostは未対応 */ ) {
        StoryMissionReady.Request reqtype = request as StoryMissionReady.Request;
        // Changes the caller's request object once; a retry calls the send function directly, so
        // the count is not raised again.
        ++ reqtype.revenge_num;
        // The typed field is set to false, where the generic requester removes a dictionary key
        // instead.
        reqtype.video_ad_bonus_flag = false;
        
        openSendPacket( reqtype, sendRestartPacket );
    }
    
    void sendRestartPacket( StoryMissionReady.Request request ) {
        GARRIREXRacing.service.bsConnection.StoryMissionsReady( request, callbackRestartPacket );
    }
    
    void callbackRestartPacket( StoryMissionReady.Response response, AsyncRequestError err ) {
        GARRIREXRacing.NextRaceParameter nextRaceParameter = null;
        int status = response.status;
        // nextRaceParameter is set only on transport success with status 0.
        if ( err == AsyncRequestError.OK && status == 0 ) {
            nextRaceParameter = response.nextRaceParameter;
        }
        
        callbackRestartCommon( status, nextRaceParameter, err );
    }
}
