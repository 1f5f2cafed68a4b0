/*
 * Data for the car-sale selection screen. It holds the sort settings as PlayerDataScript enums
 * rather than strings, the wallet and sale totals, the holding limits, and per-car records with
 * prices and an is_selected flag.
 */
namespace ViewJson.Schema
{
	public class SaleCarSelect {
		public PlayerDataScript.GarageCarSort sort;
		public PlayerDataScript.SortOrder sort_order;
		public int[] maker_id;
		public int coin, sale_coin, medal, sale_medal, have_cars_num, have_cars_limit, selected_num, exchange_item_num;
		public bool no_sellable_item;
		public Car[] cars;
		public class Car {
			public bool mycar;
			public int have_id, aichaku, aichaku_xp, aichaku_next_xp;
			public bool favorite_flag;
			public int id, maker_id;
			public string name_id, maker_name_id, icon_path;
			public int rarity, rp, system, sale_price, sale_medal, buy_medal, grade_up_car_id, total_slot_size, used_slot_size;
			public bool is_selected;
		}
	}
}
