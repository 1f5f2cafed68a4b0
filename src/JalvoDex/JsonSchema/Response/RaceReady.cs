/*
 * Race setup holding race and course ids, player and opponent entries that each carry a car and a
 * Race tuning block, optional story or week mission data, team info and a bgm id. Several fields
 * start at values other than 0, null or false, so when the JSON leaves a key out the object keeps
 * those starting values.
 */
namespace JalvoDex.JsonSchema.Response
{
	public class RaceReady
	{
		/// <summary>
		/// Tuning numbers for nitro, drift, rocket start and braking, held separately for the
		/// player and the opponent.
		/// </summary>
		public class Race
		{
			public int dash_level_max;
	
			public float rocket_start_nitro_time;
			public float rocket_start_nitro_speed_min;
			public float rocket_start_nitro_speed_max;
			public float mini_nitro_time;
			public float mini_nitro_add_speed;
			public float drift_ultimate_add_speed;
			public float drift_rating_at_just;
			public float drift_rating_at_excellent;
			public float drift_rating_at_good;
			public int drift_cornering_level_max;
			
			public float nitro_time;
			public float nitro_acceleration_ms;
			public float nitro_over_speed;
			public int nitro_level_max;
			public int nitro_odds;
			
			public float start_wheel_spin_rate;
			public float side_offset_speed_coeff;
			public float course_out_brake;
			public float drift_brake;
			
			public float rocket_start_failed_nitro_rate;
		}
		
		public class TeamInfo
		{
			public class Info
			{
				public string team_name;
				public string emblem_main_icon_path;
				public string emblem_bg_icon_path;
				public string emblem_social_icon_url;
				public int team_role;
				/// <summary>
				/// Starts at -1, so a team entry whose JSON lacks team_rank keeps -1 rather than 0.
				/// </summary>
				public int team_rank = -1;
			}
		
			public Info player;
			public Info opponent;
		}
		
		public int status;
		public int gasoline;
		public string race_id;
		public int course_id;
		public int course_preset_no;
		public int player_side;
		public class Player
		{
			public string name;
			public int level;
			public string achievement_name_id;
			public string avatar_icon_path;
			public string social_icon_url;
			/// <summary>
			/// Starts at -1, as Opponent's ranking_class does.
			/// </summary>
			public int ranking_class = -1;
			public int drift_ultimate_probability;
			public int nitro_num;
			public float stage_best_time;
			public int max_speed;
			public float max_speed_time_100;
			/// <summary>
			/// Created up front, so player.car is non-null even when the JSON has no car key.
			/// </summary>
			public Car car = new Car();
			public Race race;
		}
		/// <summary>
		/// Player and opponent are created up front, so both are non-null when the JSON omits them;
		/// race inside each stays null.
		/// </summary>
		public Player player = new Player();
		
		public class Opponent
		{
			public string name_id;
			public string name;
			public int level;
			public string achievement_name_id;
			public string avatar_icon_path;
			public string social_icon_url;
			public int ranking_class = -1;
			public int drift_ultimate_probability;
			public int nitro_num;
			public string ghost_data;
			public Car car = new Car();
			public Race race;
		}
		public Opponent opponent = new Opponent();
		
		public string scenario_id;
		
		public class StoryMission
		{
			public bool is_tutorial;
			public int boss_flag;
			public string scenario_id;
		}
		public StoryMission story_mission;
		
		public class WeekMission
		{
			public int boss_flag;
			public string scenario_id;
		}
		public WeekMission week_mission;
		
		public int bgm_id;
		public TeamInfo team_info;
		/// <summary>
		/// Starts as true, so a response without unlock_nitro reads as unlocked.
		/// </summary>
		public bool unlock_nitro = true;
	}
}
