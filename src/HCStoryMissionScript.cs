/*
 * Handles the story mission screens: stage selection for a world, mission selection for a stage,
 * and getting a mission race ready. Each handler parses IDs from the page arguments and sends one
 * server request. Its callback closes the packet and then either renders the converted response or
 * passes control to the battle base class. The selected world is kept in playerData.selectWorldID
 * between visits and is cleared to -1 once the server's current world matches it. Getting a race
 * ready stores a fresh RaceResultParameter, saves the outgoing request in it, and may start
 * loading a rewarded video at the same time.
 */
using System.Collections.Generic;
using ViewJson;

public class HCStoryMissionScript : htmlBattleControllerBase
{
    [UIEvent(SMART_PHONE)]
    private const string eventIDShowStageSelect = "OnStoryMissionStageSelect";
    [UIEvent(SMART_PHONE)]
    private const string eventIDShowMissionSelect = "OnStoryMissionMissionSelect";
    [UIEvent(SMART_PHONE)]
    private const string eventIDRaceReady = "OnStoryMissionReady";

    #region	WebViewイベント
    
    private void OnShowStoryMissionStageSelect(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args, true);

        // The world ID falls back to the stored selection. With null args, TryParseInt is skipped
        // and worldID stays at the stored value, and the stored value is also passed to
        // TryParseInt as its default. Only a world_id that parses successfully is written back.
        // Example: stored 2 and world_id 5 in the args request world 5 and store 5.
        int selectWorldID = GARRIREXRacing.instance.playerData.selectWorldID;
        int worldID = selectWorldID;
        if (args != null &&
            TryParseInt(args, "world_id", selectWorldID, out worldID))
        {
            GARRIREXRacing.instance.playerData.selectWorldID = worldID;
        }

        requestGetStageInfoPacket(worldID);
    }

    /// <summary>
    /// The world ID is the only field this request carries.
    /// </summary>
    private void requestGetStageInfoPacket(int world_id)
    {
        JalvoDex.Protocol.GetStoryMissionStagesInfo.Request request = new JalvoDex.Protocol.GetStoryMissionStagesInfo.Request();
        request.world_id = world_id;

        openSendPacket(request, sendGetStagesInfoPacket);
    }
    
    private void sendGetStagesInfoPacket(JalvoDex.Protocol.GetStoryMissionStagesInfo.Request request)
    {
        GARRIREXRacing.service.bsConnection.StoryMissionsGetStagesInfo(request, callbackGetStagesInfoPacket);
    }

    private void callbackGetStagesInfoPacket(JalvoDex.Protocol.GetStoryMissionStagesInfo.Response response, AsyncRequestError err)
    {
        if (err == AsyncRequestError.NoError)
        {
            closeSendPacket();
            
            //ストーリーのIDを優先する
            if (GARRIREXRacing.instance.playerData.selectWorldID == response.currentWorldId)
            {
                // Example: selectWorldID 3 and currentWorldId 3 reset the stored value to -1. With
                // 2 and 3, the stored 2 is kept for the next visit.
                GARRIREXRacing.instance.playerData.selectWorldID = -1;
            }

            webController.NextPage(Converter.ToStoryMissionStages(response));
        }
        else
        {
            handleRequestError(err);
        }
    }

    private void OnStoryMissionMissionsSelect(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args, true);
        
        int world_id, stage_id;
        
        try
        {
            // One error-code value is reused by overwriting all three fields before each ParseInt
            // call, so each key reports its own codes. Any parse exception ends the handler
            // without a request.
            ParseIntErrorCodes intErrors;
            intErrors.KeyNotFound = WebViewErrorCode.StoryMissionSelectWorldIdNotFound;
            intErrors.InvalidCast = WebViewErrorCode.StoryMissionSelectWorldIdInvalidCast;
            intErrors.Overflow = WebViewErrorCode.StoryMissionSelectWorldIdOverflow;
            world_id = ParseInt(args, "world_id", intErrors, true);
            intErrors.KeyNotFound = WebViewErrorCode.StoryMissionSelectStageIdNotFound;
            intErrors.InvalidCast = WebViewErrorCode.StoryMissionSelectStageIdInvalidCast;
            intErrors.Overflow = WebViewErrorCode.StoryMissionSelectStageIdOverflow;
            stage_id = ParseInt(args, "stage_id", intErrors, true);
        }
        catch (System.Exception)
        {
            return;
        }

        requestMissionsInfoPacket(world_id, stage_id);
    }

    private void requestMissionsInfoPacket(int world_id, int stage_id)
    {
        JalvoDex.Protocol.GetStoryMissionMissionsInfo.Request request = new JalvoDex.Protocol.GetStoryMissionMissionsInfo.Request();
        request.world_id = world_id;
        request.stage_id = stage_id;

        openSendPacket(request, sendMissionsInfoPacket);
    }
    
    private void sendMissionsInfoPacket(JalvoDex.Protocol.GetStoryMissionMissionsInfo.Request request)
    {
        GARRIREXRacing.service.bsConnection.StoryMissionsGetMissionsInfo(request, callbackGetMissionsInfoPacket);
    }

    private void callbackGetMissionsInfoPacket(JalvoDex.Protocol.GetStoryMissionMissionsInfo.Response response, AsyncRequestError err)
    {
        if (err == AsyncRequestError.NoError)
        {
            closeSendPacket();
            
            // The mission list is rendered straight from the response, and nothing is cached in
            // this class.
            webController.NextPage(Converter.ToStoryMissionMissions(response));
        }
        else
        {
            handleRequestError(err);
        }
    }
    
    private void OnStoryMissionReady(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args, true);
        
        int world_id, stage_id, mission_id;
        
        try
        {
            ParseIntErrorCodes intErrors;
            intErrors.KeyNotFound = WebViewErrorCode.StoryMissionReadyWorldIdNotFound;
            intErrors.InvalidCast = WebViewErrorCode.StoryMissionReadyWorldIdInvalidCast;
            intErrors.Overflow = WebViewErrorCode.StoryMissionReadyWorldIdOverflow;
            world_id = ParseInt(args, "world_id", intErrors, true);
            intErrors.KeyNotFound = WebViewErrorCode.StoryMissionReadyStageIdNotFound;
            intErrors.InvalidCast = WebViewErrorCode.StoryMissionReadyStageIdInvalidCast;
            intErrors.Overflow = WebViewErrorCode.StoryMissionReadyStageIdOverflow;
            stage_id = ParseInt(args, "stage_id", intErrors, true);
            intErrors.KeyNotFound = WebViewErrorCode.StoryMissionReadyMissionIdNotFound;
            intErrors.InvalidCast = WebViewErrorCode.StoryMissionReadyMissionIdInvalidCast;
            intErrors.Overflow = WebViewErrorCode.StoryMissionReadyMissionIdOverflow;
            mission_id = ParseInt(args, "mission_id", intErrors, true);
        }
        catch (System.Exception)
        {
            return;
        }
        
        bool adFlag;
        // The ad bonus flag is optional and defaults to false, and the parse result is ignored.
        TryParseBool(args, "video_ad_bonus_flag", false, out adFlag);

        // A new RaceResultParameter replaces any left from an earlier race before the request is
        // built. requestStoryMissionReady then stores the request in it.
        GARRIREXRacing.instance.raceResultParameter = new GARRIREXRacing.RaceResultParameter();
        GARRIREXRacing.instance.raceResultParameter.raceType = GARRIREXRacing.RaceType.StoryMission;
        requestStoryMissionReady(world_id, stage_id, mission_id, adFlag, GARRIREXRacing.instance.raceResultParameter);

        // The rewarded video starts loading right after the ready request is handed off, without
        // waiting for its response.
        if (OutGamePlayerPrefs.showBattleAds)
        {
            GARRIREXRacing.service.fyberService.LoadRewardedVideo();
        }
    }

	private void requestStoryMissionReady(int world_id, int stage_id, int mission_id, bool video_ads_bonus,
                                          GARRIREXRacing.RaceResultParameter resultParam)
    {
        //save 
		JalvoDex.Protocol.StoryMissionReady.Request request = new JalvoDex.Protocol.StoryMissionReady.Request();
		request.world_id = world_id;
		request.stage_id = stage_id;
		request.mission_id = mission_id;
		request.video_ad_bonus_flag = video_ads_bonus;
        // The request object is kept on the shared result parameter, so code that reads
        // raceResultParameter later can reach it.
        resultParam.savedRequest = request;

        //send
        openSendPacket(request, sendStoryMissionReadyPacket);
	}

    private void sendStoryMissionReadyPacket(JalvoDex.Protocol.StoryMissionReady.Request request)
    {
        GARRIREXRacing.service.bsConnection.StoryMissionsReady(request, callbackStoryMissonReadyPacket);
	}

    private void callbackStoryMissonReadyPacket(JalvoDex.Protocol.StoryMissionReady.Response response, AsyncRequestError err)
    {
        if (err == AsyncRequestError.NoError)
        {
            closeSendPacket();

            // A transport-level success can still carry a game-level failure in status. Only
            // RaceBattleError.NoError moves on to readyNextRaceBattle, and any other status is
            // passed to cancelNextRaceBattle.
            if (response.status == (int)GARRIREXRacing.RaceBattleError.NoError)
            {
                readyNextRaceBattle(response.nextRaceParameter);
            }
            else
            {
                cancelNextRaceBattle(response.status);
            }
        }
        else
        {
            handleRequestError(err);
        }
    }
    
    #endregion
    
    /// <summary>
    /// Registration mirrors RemoveEventHandler pair for pair, so a handler added here must also be
    /// removed there.
    /// </summary>
    public override void AddEventHandler()
 	{
        UIManagerScript uiManager = UIManagerScript.Instance;
        uiManager.AddEventHandler(eventIDShowStageSelect, OnShowStoryMissionStageSelect);
        uiManager.AddEventHandler(eventIDShowMissionSelect, OnStoryMissionMissionsSelect);
        uiManager.AddEventHandler(eventIDRaceReady, OnStoryMissionReady);
 	}
    
    public override void RemoveEventHandler()
    {
        UIManagerScript uiManager = UIManagerScript.Instance;
        uiManager.RemoveEventHandler(eventIDShowStageSelect, OnShowStoryMissionStageSelect);
        uiManager.RemoveEventHandler(eventIDShowMissionSelect, OnStoryMissionMissionsSelect);
        uiManager.RemoveEventHandler(eventIDRaceReady, OnStoryMissionReady);
    }
}
