/*
 * Serializable race result request with a win flag, nitro use, rocket start, counts per hit grade,
 * top speed figures, time and a ghost_data string. The response keeps the reply as a string-keyed
 * dictionary in raw. RaceResult.Request has the same fields plus apiName.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace JalvoDex.Protocol {
	public class StoryMissionsResult {
		[System.Serializable]
		public class Request {
			public string race_id;
			public bool is_win;
			public int use_nitro;
			public bool rocket_start_succeed;
			public int ultimate;
			public int excellent;
			public int good;
			public int max_ultimate_combo;
			public int max_speed;
			public float max_speed_time_100;
			public float time;
			public string ghost_data;
		}

		[System.Serializable]
		public class Response{
			public Dictionary<string, object> raw;
		}
	}
}
