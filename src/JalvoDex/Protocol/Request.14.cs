/*
 * Serializable request for a world_id and stage_id pair, whose response keeps the reply untyped in
 * raw.
 */
namespace JalvoDex.Protocol {
	public class GetStoryMissionMissionsInfo {

		[System.Serializable]
		public class Request{
			public int world_id;
			public int stage_id;
		}

		[System.Serializable]
		public class Response{
			public object raw;
		}
	}
}
