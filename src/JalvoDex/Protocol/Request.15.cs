/*
 * Serializable request naming a world, stage and mission. It is answered by status, gasoline and a
 * NextRaceParameter, which comes from the static GARRIREXRacing import.
 */
using static GARRIREXRacing;
using Newtonsoft.Json;
using System.ComponentModel;
namespace JalvoDex.Protocol {
	public class StoryMissionReady {
		[System.Serializable]
		public class Request {
			public int world_id;
			public int stage_id;
			public int mission_id;
			/// <summary>
			/// Json.NET leaves this key out when it equals 0: a revenge_num of 0 sends no key,
			/// while 2 sends revenge_num:2.
			/// </summary>
			[DefaultValue( 0 )]
			[JsonProperty( DefaultValueHandling = DefaultValueHandling.Ignore )]
			public int revenge_num;
			/// <summary>
			/// In the same way, a false flag is omitted and only true is written.
			/// </summary>
			[JsonProperty( DefaultValueHandling = DefaultValueHandling.Ignore ), DefaultValue(false)]
			public bool video_ad_bonus_flag;
		}

		[System.Serializable]
		public class Response{
			public int status;
			public int gasoline;
			public NextRaceParameter nextRaceParameter;
		}
	}
}
