/*
 * Adds a result-request component that matches the race type to the given object. StoryMission and
 * TutorialRace share ResultReqStoryMission, RaceGeneric gets ResultReqRaceGeneric, and any other
 * type adds nothing and returns null.
 */
using UnityEngine;

public class ResultRequestFactory
{

	public static ResultReqBase Create(GameObject obj, GARRIREXRacing.RaceType raceType)
	{

		ResultReqBase reqBase = null;
		switch (raceType)
		{

			case GARRIREXRacing.RaceType.StoryMission:
			case GARRIREXRacing.RaceType.TutorialRace:
                {
                    reqBase = obj.AddComponent<ResultReqStoryMission>();
                    break;
                }
			case GARRIREXRacing.RaceType.RaceGeneric:
					{
						reqBase = obj.AddComponent<ResultReqRaceGeneric>();
						break;
					}
		}

		return reqBase;
	}


	
}
