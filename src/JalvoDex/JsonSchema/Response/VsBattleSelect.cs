/*
 * Lists opponents with battle stats, gasoline use, xp and coin gains and a car summary, plus a
 * winning streak.
 */
namespace JalvoDex.JsonSchema.Response
{
	public class VsBattleSelect
	{
		public class Opponent
		{
			/// <summary>
			/// Distinct from the shared Car type: holds only a name, icon, string rarity and rp.
			/// </summary>
			public class Car
			{
				public string name_id;
				public string icon_path;
				public string rarity;
				public int rp;
			}
			
			public string user_id;
			public string name;
			public int level;
			public string comment;
			public int battle_count;
			public int win;
			public int use_gasoline;
			public int get_xp;
			public int get_coin;
			public Car car;
		}
		
		public int winning_streak;
		public Opponent[] opponents;
	}
}
