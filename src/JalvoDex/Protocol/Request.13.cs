/*
 * Serializable request naming a world_id, with a response that records currentWorldId beside the
 * typed StoryMissionStages payload.
 */
namespace JalvoDex.Protocol {
	public class GetStoryMissionStagesInfo {
		[System.Serializable]
		public class Request{
			public int world_id;
		}

		[System.Serializable]
		public class Response{
			public int currentWorldId;
			public JalvoDex.JsonSchema.Response.StoryMissionStages raw;
		}
	}
}
