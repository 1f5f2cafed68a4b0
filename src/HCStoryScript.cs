/*
 * Drives the story scene shown in a web view. Enabling the component loads the story page and
 * registers handlers for the page's start, load-end and end events. On start, the scenario file
 * name is built from scenarioID, mode and isWin and sent to the page with the player name, and
 * Loading stays true until load-end arrives. On end, PreRace starts the race, while PostResult
 * returns to the main page, or after the tutorial race first reports the tutorial end to the
 * server.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

public class HCStoryScript : htmlControllerBase {
	const string htmlName = "story-scene.html";
	const string mainpageHtmlName = "mainpage.html";
	const string tutorialHtmlName = "tutorial.html";
	const string eventIDStart = "OnStorySceneStart";
	const string eventIDLoadEnd = "OnStorySceneLoadEnd";
	const string eventIDEnd = "OnStorySceneEnd";

	// 初期化用入力
	[HideInInspector] public Mode mode = Mode.PreRace;
	/// <summary>
	/// Becomes the prefix of the scenario file name, before the underscore.
	/// </summary>
	[HideInInspector] public string scenarioID;
	/// <summary>
	/// Read only in PostResult mode, where it picks the 'w' or 'l' suffix.
	/// </summary>
	[HideInInspector] public bool isWin = false;
	/// <summary>
	/// Checked only in PostResult mode, to choose between the main page and the tutorial-end
	/// request.
	/// </summary>
	[HideInInspector] public GARRIREXRacing.RaceType raceType;

	public enum Mode
	{
		PreRace,
		PostResult
	}

	bool Loading = false;	// html版ストーリー再生中

	void OnStoryStart(IDictionary<string,object> args)
	{
		OnUIEventHandlerBase(args, true);
		webController.SetInReview(GARRIREXRacing.instance.inReview);
		
		var p = new ViewJson.Schema.StoryScenarioStart();

		// No "story/" prefix here. For example, scenarioID "a01" in PostResult with isWin false
		// gives "a01_l.json".
		p.story = GetStoryScenarioFileName(this.scenarioID, this.mode, this.isWin);

		p.playername = GARRIREXRacing.instance.playerData.serverRawPlayerBase.name;

		// Set before the page is asked to load, so a resume from pause before OnStoryLoadEnd
		// clears it shows the load-failed dialog.
		Loading = true;
		webController.NextPage(ViewJson.Converter.ToStoryScenarioStart(p));
	}

	void OnStoryLoadEnd(IDictionary<string,object> args)
	{
		OnUIEventHandlerBase(args, false);		// 処理重なると厄介なので、他の入力は止めておく
		Loading = false;
	}

	void OnStoryEnd(IDictionary<string,object> args)
	{
		OnUIEventHandlerBase(args, true);

		switch (this.mode)
		{
		case Mode.PreRace:
			// レース開始
			webController.StartRaceScene();
			break;
		case Mode.PostResult:
			// Every race type except TutorialRace goes straight back to the main page in the
			// Battle scene.
			if (raceType != GARRIREXRacing.RaceType.TutorialRace)
			{
				// ｍメインページに戻る
				webController.LoadHtml(mainpageHtmlName);
				webController.NextScene(WebController.Scene.Battle);
			}
			else
			{
				// The scene changes only after the server answers. On success,
				// callbackTutorialEndPacket sets Login and opens the main page; on failure
				// handleRequestError runs instead.
				requestTutorialEnd();
			}
			break;
		}
	}

	/// <summary>
	/// True only for a non-null, non-empty scenarioId. Its content is not checked here.
	/// </summary>
	public static bool CheckStoryScenarioEnable(GARRIREXRacing.NextRaceParameter param)
	{
		var scenarioid = param.scenarioId;
		if (scenarioid != null && scenarioid.Length > 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// For example, id "a01" in PreRace gives "story/a01_s.json".
	/// </summary>
	public static string GetStoryScenarioFilePath(string id, Mode mode, bool win)
	{
		var sb = new StringBuilder(64);
		sb.Append("story/");
		MakeStoryScenarioFileName(ref sb, id, mode, win);
		return sb.ToString();
	}

	public static string GetStoryScenarioFileName(string id, Mode mode, bool win)
	{
		var sb = new StringBuilder(64);
		MakeStoryScenarioFileName(ref sb, id, mode, win);
		return sb.ToString();
	}

	/// <summary>
	/// Appends id and '_', then 's' for PreRace or 'w'/'l' by win, then ".json". Any mode value
	/// other than PreRace takes the default branch and is named like PostResult. A null id appends
	/// nothing, giving "_s.json".
	/// </summary>
	static void MakeStoryScenarioFileName(ref StringBuilder sb, string id, Mode mode, bool win)
	{
		sb.Append(id).Append('_');
		switch (mode)
		{
		case Mode.PreRace:
			sb.Append('s');
			break;
		case Mode.PostResult:
		default:
			if (win)
				sb.Append('w');
			else
				sb.Append('l');
			break;
		}
		sb.Append(".json");
	}

	void requestTutorialRaceEnd()
	{
		var request = new JalvoDex.Protocol.TutorialRaceEnd.Request();
		request.reference = GARRIREXRacing.instance.playerData;
		openSendPacket(request, sendTutorialRaceEndPacket);
	}

	void sendTutorialRaceEndPacket(JalvoDex.Protocol.TutorialRaceEnd.Request request)
	{
		GARRIREXRacing.service.bsConnection.TutorialRaceEnd(request, callbackTutorialRaceEndPacket);
	}

	void callbackTutorialRaceEndPacket(JalvoDex.Protocol.TutorialRaceEnd.Response response, AsyncRequestError err)
	{
		// Only success closes the send packet and moves to the tutorial scene, starting from the
		// phase held in playerData; any error goes to handleRequestError.
		if (err == AsyncRequestError.Success)
		{
			closeSendPacket();
			webController.SetTutorialStartPhase(GARRIREXRacing.instance.playerData.tutorialPhase);
			webController.LoadHtml(tutorialHtmlName);
			webController.NextScene(WebController.Scene.Tutorial);
			return;
		}

		handleRequestError(err);
	}

	public void requestTutorialEnd()
	{
		var request = new JalvoDex.Protocol.TutorialTutorialEnd.Request();
		request.reference = GARRIREXRacing.instance.playerData;
		openSendPacket(request, sendTutorialEndPacket);
	}

	void sendTutorialEndPacket(JalvoDex.Protocol.TutorialTutorialEnd.Request request)
	{
		GARRIREXRacing.service.bsConnection.TutorialTutorialEnd(request, callbackTutorialEndPacket);
	}

	void callbackTutorialEndPacket(JalvoDex.Protocol.TutorialTutorialEnd.Response response, AsyncRequestError err)
	{
		if (err == AsyncRequestError.Success)
		{
			closeSendPacket();
			GARRIREXRacing.service.advertiseService.SendFinishTutorial();
			webController.Login = true;
			webController.LoadHtml(mainpageHtmlName);
			webController.NextScene(WebController.Scene.Battle);
			return;
		}

		handleRequestError(err);
	}

	void OnEnable()
	{
		webController.displayCarGarage(false);
		webController.StopBGM();
		// Handlers are registered before the page is loaded, so events the page raises while
		// starting find them.
		AddEventHandler();
		webController.LoadHtml(htmlName);
	}

	void OnDisable()
	{
		RemoveEventHandler();
	}

	void OnApplicationPause(bool pause)
	{
		if (pause == false)
		{
			// Checked only on resume. If the page never reported load-end, Retry reloads it, which
			// raises the start event again; any other button returns to the title.
			if (Loading == true)
			{
				webController.ShowWebViewErrorDialog(WebViewErrorCode.StorySceneLoadFailed, (btn) =>
				{
					if (btn == ErrorDialogService.ButtonResult.Retry)
					{
						webController.LoadHtml(htmlName);
					}
					else
					{
						webController.TitlePage();
					}
				});
			}
		}
	}

	public override void AddEventHandler()
	{
		var eventManager = UIManagerScript.Instance;
		eventManager.AddEventHandler(eventIDStart, OnStoryStart);
		eventManager.AddEventHandler(eventIDLoadEnd, OnStoryLoadEnd);
		eventManager.AddEventHandler(eventIDEnd, OnStoryEnd);
	}

	/// <summary>
	/// Removes the same delegates that AddEventHandler registered, so the scene stops reacting once
	/// disabled.
	/// </summary>
	public override void RemoveEventHandler()
	{
		var eventManager = UIManagerScript.Instance;
		eventManager.RemoveEventHandler(eventIDStart, OnStoryStart);
		eventManager.RemoveEventHandler(eventIDLoadEnd, OnStoryLoadEnd);
		eventManager.RemoveEventHandler(eventIDEnd, OnStoryEnd);
	}
}
