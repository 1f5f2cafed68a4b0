/*
 * Plain data for the car box list: the filter and sort settings as strings, plus one flat record
 * per car with its stats and slot usage.
 */
namespace ViewJson.Schema
{
	public class CarBoxCars {
		public string sort;
		public string sort_order;
		public int[] maker_id;
		public Car[] cars;
		public class Car {
			public bool mycar;
			public int have_id, aichaku, aichaku_xp, aichaku_next_xp;
			public bool favorite_flag;
			public string name_id;
			public int maker_id;
			public string maker_name_id, icon_path;
			public int rarity, rp, system, power, dash, handling, nitro_level, fuel_cost, grade_up_car_id, total_slot_size, used_slot_size;
		}
	}
}
