namespace ViewJson.Schema
{
	/// <summary>
	/// cars is null until set; a Car's six stats share one int declaration, each 0.
	/// </summary>
	public class TutorialInitCar {
		public string name;
		public Car[] cars;
		public class Car {
			public int select_car_id;
			public string name_id;
			public string maker_name_id;
			public string icon_path;
			public int rp, power, dash, handling, nitro_level, fuel_cost;
		}
	}
}
