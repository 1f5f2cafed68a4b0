/*
 * Serializable request carrying a raceId, a brokenGhostData flag and a PlayerDataScript. The
 * response has no fields.
 */
using Newtonsoft.Json;

namespace JalvoDex.Protocol {
	public class StoryMissionsStart {

		[System.Serializable]
		public class Request {
			public string raceId;
			public bool brokenGhostData;
			public PlayerDataScript reference;
		}

		[System.Serializable]
		public class Response{
		}
	}
}
