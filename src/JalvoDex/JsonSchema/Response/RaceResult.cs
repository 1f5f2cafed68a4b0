/*
 * Race outcome: a win flag, reward and bonus amounts, xp, level, aichaku, ranking and cp changes,
 * gasoline levels, a presents array and a story mission flag.
 */
namespace JalvoDex.JsonSchema.Response
{
	public class RaceResult
	{
		public class Presents
		{
			public string name_id;
			public string icon_path;
			public int object_type;
			public int rarity;
			public int num;
			public bool is_new;
		}
		
		/// <summary>
		/// Groups three nested shapes: an icon path, an array of entries with have flags, and a
		/// parts entry with a get flag.
		/// </summary>
		public class Otakara
		{
			public class GetOtakara
			{
				public string icon_path;
			}
			
			public class Otakara_
			{
				public bool have;
				public string icon_path;
			}
			
			public class GetOtakaraParts
			{
				public bool get;
				public string name_key;
				public string icon_path;
			}
			
			public GetOtakara get_otakara;
			public Otakara_[] otakara;
			public GetOtakaraParts get_otakara_parts;
		}
	
		public bool is_win;
		public int race_reward;
		public int rocket_bonus;
		public int drift_bonus;
		public int nitro_bonus;
		
		public int get_xp;
		public int level;
		public bool level_up;
		public int get_aichaku;
		public int aichaku_level;
		public bool aichaku_level_up;
		public int get_ranking;
		public int total_ranking;
		
		public int get_cp;

		/// <summary>
		/// Current and maximum gasoline; use_gasoline below is reported separately.
		/// </summary>
		public int now_gasoline;
		public int max_gasoline;

		public int use_gasoline;
		
		public Presents[] presents;
		
		public class StoryMission
		{
			public bool is_tutorial;
		}
		public StoryMission story_mission;
	}
}
