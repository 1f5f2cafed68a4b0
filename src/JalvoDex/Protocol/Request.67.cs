/*
 * Serializable request matching StoryMissionsStart.Request with an added apiName. The response has
 * no fields.
 */
using Newtonsoft.Json;

namespace JalvoDex.Protocol {
	public class RaceStart {

		[System.Serializable]
		public class Request {
			public string apiName;
			public string raceId;
			public bool brokenGhostData;
			public PlayerDataScript reference;
		}

		[System.Serializable]
		public class Response{
		}

	}
}
