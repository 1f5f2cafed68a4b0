/// <summary>
/// Gives web controllers helpers to start or abandon the next race. Starting a race stores the race
/// parameters globally. When the story scenario is enabled and its pre-race file exists, it goes to
/// the story scene; otherwise it starts the race scene directly. Cancelling clears the saved result
/// request and result parameter, then shows an error page with the status.
/// </summary>
public class htmlBattleControllerBase : htmlControllerBase
{

	#region --- Battle

	protected void readyNextRaceBattle(GARRIREXRacing.NextRaceParameter nextRaceParameter) {
		webController.PlaySE(WebController.SE.StartBattle);

		GARRIREXRacing.instance.nextRaceParameter = nextRaceParameter;

		if(HCStoryScript.CheckStoryScenarioEnable(nextRaceParameter))
		{
			var filePath = HCStoryScript.GetStoryScenarioFilePath(nextRaceParameter.scenarioId, HCStoryScript.Mode.PreRace, false);
			// The file check is asynchronous, so the scene change happens inside the callback. A
			// missing file falls back to starting the race, as when the scenario is disabled.
			webController.CheckExistStoryFileAsync(filePath, (exist) =>{
			    if (exist)
			    {
			        webController.SetupStoryScenario(
			            HCStoryScript.Mode.PreRace,
			            nextRaceParameter.scenarioId,
			            GARRIREXRacing.instance.raceResultParameter.raceType,
			            false);
			        webController.NextScene(WebController.Scene.Story);
			    }
			    else
			    {
					webController.StartRaceScene();	
			    }
			});
		}
		else
		{
			webController.StartRaceScene();
		}
    }

    protected void cancelNextRaceBattle(int status) {
		// raceResultParameter must be non-null here, or this line throws. The saved request is
		// cleared before the parameter itself is dropped.
		GARRIREXRacing.instance.raceResultParameter.savedRequest = null;
		GARRIREXRacing.instance.raceResultParameter = null;
		webController.ErrorPage(status.ToString());
	}
	#endregion
}
