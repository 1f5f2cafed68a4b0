/*
 * Controls the race result screen. Start creates a request for the current race type through
 * ResultRequestFactory and sends the race result. The page's start event waits for the response
 * JSON and hands it to the page. A restart event resends the saved request. An end event clears
 * the stored result and moves either to a post-result story scene, when a scenario applies and its
 * file exists, or to the next page. When the factory returns null, the start event just advances
 * and the restart event does nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HCResultScript : htmlControllerBase
{
    // call UIManagerScript.sendForm
    private void OnStartResult(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);

        webController.SetInReview(GARRIREXRacing.instance.inReview);
        webController.LoadMyCarObject();
        // A null request means no result request exists for this race type, so the page advances
        // without data.
        if (resultRequest == null)
        {
            webController.NextPage();
            return;
        }
        resultRequest.isStartPage = true;

        // The JSON reaches the page only once the request's response has arrived.
        StartCoroutine(waitDoneSendResult((json)=>{
            webController.NextPage(json);
        }));
    }

    // call UIManagerScript.sendForm
    private void OnRestartRace(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);
        if (resultRequest != null)
        {
            bool? useFullBoost;
            // useFullBoost is passed to RequestRestart as the parse leaves it, which may be null.
            TryParseBoolNullable(args, "use_full_boost", out useFullBoost);
            var param = GARRIREXRacing.instance.raceResultParameter;
            resultRequest.RequestRestart(param.savedRequest, useFullBoost);
        }
    }

    // call UIManagerScript.sendForm
    private void OnEndResult(IDictionary<string, object> args)
    {
        OnUIEventHandlerBase(args);

        var resultParam = GARRIREXRacing.instance.raceResultParameter;
        // The global is cleared while resultParam keeps the reference, so isWin and raceType stay
        // readable below. Clearing savedRequest afterwards means a later restart has no saved
        // request.
        GARRIREXRacing.instance.raceResultParameter = null;
        resultParam.savedRequest = null;

        if (HCStoryScript.CheckStoryScenarioEnable(GARRIREXRacing.instance.nextRaceParameter))
        {
            var id = GARRIREXRacing.instance.nextRaceParameter.scenarioId;
            // The file path depends on the scenario id, the PostResult mode and whether the race
            // was won.
            var filePath = HCStoryScript.GetStoryScenarioFilePath(id, HCStoryScript.Mode.PostResult, resultParam.isWin);

            // The check is asynchronous, so the page moves on only from inside the callback,
            // through one of two transitions.
            webController.CheckExistStoryFileAsync(filePath, (exist) =>
            {
                if (exist)
                {
                    webController.SetupStoryScenario(HCStoryScript.Mode.PostResult, id, resultParam.raceType, resultParam.isWin);
                    webController.NextScene(WebController.Scene.Story);
                }
                else
                {
                    webController.NextPage();
                }
            });
        }
        else
        {
            webController.NextPage();
        }
    }

    private IEnumerator waitDoneSendResult(System.Action<string> action)
    {
        // With no request the coroutine ends without calling action, so the page never receives a
        // result from it.
        if (resultRequest != null)
        {
            while (resultRequest.ResponseResult == null)
            {
                yield return null;
            }
            // A rewarded video is loaded only when both the preference and the request's BonusAds
            // flag are set.
            if (OutGamePlayerPrefs.showBattleAds && resultRequest.BonusAds)
            {
                GARRIREXRacing.service.fyberService.LoadRewardedVideo();
            }
            action(resultRequest.ResponseResult);
        }
    }

    private void CreateResultRequest(GARRIREXRacing.RaceType raceType)
    {
        resultRequest = ResultRequestFactory.Create(gameObject, raceType);
    }

    void Start()
    {
        // Start requires raceResultParameter to be set; OnEndResult clears it again.
        var param = GARRIREXRacing.instance.raceResultParameter;
        CreateResultRequest(param.raceType);
        if (resultRequest != null)
        {
            resultRequest.RequestResult(param);
        }
    }

    void OnEnable()
    {
        // The garage display is turned on each time the result page is enabled.
        webController.displayCarGarage(true);
        AddAllEventHandlersInChildren();
    }

    void OnDisable()
    {
        RemoveAllEventHandlersInChildren();
    }

	#region IUIEventReceivable
    public override void AddEventHandler()
    {
        var ui = UIManagerScript.Instance;
        ui.AddEventHandler(eventIDStartResult, OnStartResult);
        ui.AddEventHandler(eventIDRestartRace, OnRestartRace);
        ui.AddEventHandler(eventIDEndResult, OnEndResult);
    }

    public override void RemoveEventHandler()
    {
        var ui = UIManagerScript.Instance;
        ui.RemoveEventHandler(eventIDStartResult, OnStartResult);
        ui.RemoveEventHandler(eventIDRestartRace, OnRestartRace);
        ui.RemoveEventHandler(eventIDEndResult, OnEndResult);
    }
    #endregion

	#region private members
    private const string eventIDStartResult = "OnStartResult";
    private const string eventIDRestartRace = "OnRestartRace";
    private const string eventIDEndResult = "OnEndResult";

    private ResultReqBase resultRequest;
	#endregion
}
