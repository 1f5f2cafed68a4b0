/*
 * Serializable request naming an apiName, two saved api names for the start and result calls, and
 * a parameters dictionary. The response has the same status, gasoline and NextRaceParameter shape
 * as StoryMissionReady.Response.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using static GARRIREXRacing;

namespace JalvoDex.Protocol {
	public class RaceReady {
		[System.Serializable]
		public class Request {
			public string apiName;
			public string savedApiNameStart;
			public string savedApiNameResult;
			public IDictionary<string, object> parameters;
		}

		[System.Serializable]
		public class Response{
			public int status;
			public int gasoline;
			public NextRaceParameter nextRaceParameter;
		}
	}
}
